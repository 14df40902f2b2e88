/*
 * A Canvas control that shows a front layer (d3ForeBg, holding a still image or a looping muted
 * video) over a back image. The front layer is clipped from the left edge to a given width, with a
 * divider line (gridLine) and a handle (vb_ell) that mark the clip edge. set_animation stores the
 * reveal width (wd_new) and sets a static clip. start_animation then plays the reveal: the clip,
 * the divider and the handle move together. While animation is enabled, the user can drag the
 * divider: do_mousedn and vb_ell_PointerPressed start the drag, do_mousemove follows the pointer,
 * and do_mouseup flings the edge by a distance based on how fast the pointer moved.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Security.Cryptography.Certificates;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Documents;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Media.Media3D;
using Windows.UI.Xaml.Shapes;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;

namespace PhotoApp.UC
{
    public partial class UC_PrintAni_Uwp : Canvas
    {
        /// <summary>
        /// Keeps the layered children the same size as this control, handling both WidthProperty
        /// and HeightProperty despite the name. The values come from this, not from sender, so
        /// sender only has to be a FrameworkElement for the update to run. gridLine follows the
        /// height only and keeps its own width.
        /// </summary>
        private void OnWidthChanged(DependencyObject sender, DependencyProperty dp)
        {
            try
            {
                if (dp == FrameworkElement.WidthProperty)
                {
                    FrameworkElement? b = sender as FrameworkElement;
                    if (b != null)
                    {
                        gridroot.Width = this.Width;
                        d3ForeBg.Width = this.Width;
                        d3Fore_border.Width = this.Width;
                        d3BackBorder.Width = this.Width;
                        // The player only exists after SetDetailVideo has been given a usable
                        // video, so it may still be null here.
                        if (detailVideoPlayer != null) detailVideoPlayer.Width = this.Width;
                    }
                }

                if (dp == FrameworkElement.HeightProperty)
                {
                    FrameworkElement? f = sender as FrameworkElement;
                    if (f != null)
                    {
                        gridroot.Height = this.Height;
                        gridLine.Height = this.Height;
                        d3ForeBg.Height = this.Height;
                        d3Fore_border.Height = this.Height;
                        d3BackBorder.Height = this.Height;
                        if (detailVideoPlayer != null) detailVideoPlayer.Height = this.Height;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// When true, SetAniEnable forces ani_enable to false whatever it is passed.
        /// </summary>
        public bool disable_ani = false;
        internal Grid gridroot = null;
        ImageBrush d3Back = null;
        internal Grid d3ForeBg = null;
        internal Image d3Fore = null;
        internal Image d3Fore_border = null;
        internal Grid gridLine = null;
        internal Viewbox vb_ell = null;
        ScaleTransform stf = null;
        Border d3BackBorder = null;
        MediaElement detailVideoPlayer = null;
        bool ani_enable = true;  // Whether animations are allowed.
        bool whitebg_enable = false;
        double location = 0;
        double _angle = 0;
        /// <summary>
        /// Full reveal width: the clip target for start_animation and the upper bound for dragging
        /// and flinging. It is replaced by set_animation.
        /// </summary>
        double wd_new = 600;
        /// <summary>
        /// The geometry whose Size.X the clip animations drive. Each animated clip creates a new
        /// one, and ApplyClip installs a different geometry, which takes the animated one off the
        /// visual.
        /// </summary>
        private CompositionRoundedRectangleGeometry roundedRectangle = null;
        /// <summary>
        /// Width and Height are set before do_init runs. Any exception is logged and swallowed, so
        /// a failed init leaves a partly built control rather than throwing.
        /// </summary>
        public UC_PrintAni_Uwp(int ui_width, int ui_height, bool disable_ani)
        {
            try
            {
                this.disable_ani = disable_ani;
                Width = ui_width; Height = ui_height;
                do_init(ui_width, ui_height);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Same as the constructor above, but disable_ani keeps its default of false.
        /// </summary>
        public UC_PrintAni_Uwp(int ui_width, int ui_height)
        {
            try
            {
                Width = ui_width; Height = ui_height;
                do_init(ui_width, ui_height);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// True from a press on the handle until do_mouseup or the delayed reset in
        /// UC_PrintAni_Uwp_PointerReleased. It gates both do_mousemove and do_mouseup.
        /// </summary>
        bool is_ell_pt_mouse_down = false;
        /// <summary>
        /// Pointer position stored by do_mousedn, truncated to whole numbers. Every drag delta is
        /// measured from this point.
        /// </summary>
        Point pt_mouse_down = new Point();
        /// <summary>
        /// The divider's composition offset at the moment of the press. Dragging adds the pointer
        /// delta to its X.
        /// </summary>
        Vector3 pt_ell_when_mousedown = new Vector3();
        /// <summary>
        /// Pointer X samples taken during a drag, keyed by DateTime.Now, so two moves in the same
        /// clock tick keep only the later X. do_mouseup reads the last second of samples to
        /// estimate speed.
        /// </summary>
        Dictionary<DateTime, int> time_locx_dict = new Dictionary<DateTime, int>();

        /// <summary>
        /// The clip width last applied by ApplyClip, after its minimum of 1 is enforced.
        /// </summary>
        double bdcut_last_Width = 0;
        DateTime is_ell_pt_mouse_down_falsetime = DateTime.Now;

        /// <summary>
        /// A path counts as a video only if it is non-blank, the file exists and it ends in .mp4
        /// (case-insensitive). Any other input hides the player and brings back the still-image
        /// layers.
        /// </summary>
        public void SetDetailVideo(string videoPath)
        {
            try
            {
                bool hasVideo = !string.IsNullOrWhiteSpace(videoPath)
                    && File.Exists(videoPath)
                    && videoPath.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase);

                if (!hasVideo)
                {
                    if (detailVideoPlayer != null)
                    {
                        detailVideoPlayer.Stop();
                        detailVideoPlayer.Source = null;
                        detailVideoPlayer.Visibility = Visibility.Collapsed;
                    }

                    d3ForeBg.Visibility = Visibility.Visible;
                    d3Fore.Visibility = Visibility.Visible;
                    d3Fore_border.Visibility = Visibility.Visible;
                    gridLine.Visibility = ani_enable ? Visibility.Visible : Visibility.Collapsed;
                    return;
                }

                if (detailVideoPlayer == null)
                {
                    // The player is created once and reused for later paths. It is muted and does
                    // not hit-test, so pointer input passes through it.
                    detailVideoPlayer = new MediaElement
                    {
                        Width = this.Width,
                        Height = this.Height,
                        Stretch = Stretch.UniformToFill,
                        AutoPlay = true,
                        Volume = 0,
                        IsHitTestVisible = false
                    };
                    // Loops the video by rewinding and replaying whenever it reaches the end.
                    detailVideoPlayer.MediaEnded += (sender, args) =>
                    {
                        detailVideoPlayer.Position = TimeSpan.Zero;
                        detailVideoPlayer.Play();
                    };
                    detailVideoPlayer.MediaFailed += (sender, args) =>
                        Loger.error("历史相册详情视频播放失败：" + args.ErrorMessage + "，文件：" + videoPath);
                    // Index 1 (or 0 when the grid is empty) places the player just above the first
                    // child and below the rest. With three children, it draws over child 0 and
                    // under the other two.
                    d3ForeBg.Children.Insert(Math.Min(1, d3ForeBg.Children.Count), detailVideoPlayer);
                }

                d3ForeBg.Visibility = Visibility.Visible;
                // The still front image is hidden so the video shows in its place; the border
                // overlay stays visible on top.
                d3Fore.Visibility = Visibility.Collapsed;
                d3Fore_border.Visibility = Visibility.Visible;
                gridLine.Visibility = ani_enable ? Visibility.Visible : Visibility.Collapsed;
                detailVideoPlayer.Visibility = Visibility.Visible;
                UI_INST_Uwp.SetSourceLocal(detailVideoPlayer, videoPath);
                // Rewinds on every call, so switching to another path starts that video from the
                // beginning.
                detailVideoPlayer.Position = TimeSpan.Zero;
                detailVideoPlayer.Play();
            }
            catch (Exception ex)
            {
                Loger.error($"历史相册详情设置视频异常：{ex}");
            }
        }

        /// <summary>
        /// Replaces the element's clip with a new geometry sized (wd, control Height), anchored at
        /// the left edge. Widths below 1 become 1, so a request of 0 leaves a 1-pixel strip.
        /// Installing a new clip also drops any running clip animation, because the animated
        /// geometry is no longer attached.
        /// </summary>
        private void ApplyClip(UIElement element, double wd)
        {
            try
            {
                wd = Math.Max(1, wd);
                this.bdcut_last_Width = wd;
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;

                var rect = compositor.CreateRoundedRectangleGeometry();
                rect.Size = new Vector2((float)wd, (float)Height);

                var clip = compositor.CreateGeometricClip(rect);
                visual.Clip = clip;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// disable_ani overrides the argument. Both branches clip to the full wd_new; the only
        /// difference is whether the divider is shown. The work is passed to StaticTool.begin_do_ui
        /// rather than done inline.
        /// </summary>
        public void SetAniEnable(bool enable)
        {
            try
            {
                if (disable_ani) enable = false;
                ani_enable = enable;

                StaticTool.begin_do_ui(this, () =>
                {
                    if (enable)
                    {
                        ApplyClip(d3ForeBg, wd_new);
                        gridLine.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ApplyClip(d3ForeBg, wd_new);
                        gridLine.Visibility = Visibility.Collapsed;
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Switches d3ForeBg between the two brushes built by StaticToolUwp.ToBrush_Uwp from the
        /// strings below. The flag is stored before the UI work is queued.
        /// </summary>
        public void SetWhiteBgEnable(bool enable)
        {
            whitebg_enable = enable;
            StaticTool.begin_do_ui(this, () =>
            {
                if (enable)
                    d3ForeBg.Background = StaticToolUwp.ToBrush_Uwp("255,255,255,255");
                else
                    d3ForeBg.Background = StaticToolUwp.ToBrush_Uwp("0,255,255,255");
            });
        }

        /// <summary>
        /// The border image is optional; passing null clears any border that was set earlier.
        /// </summary>
        public void set_image(BitmapSource img_back, BitmapSource img_front, BitmapSource img_front_border = null)
        {
            try
            {
                d3Back.ImageSource = img_back;
                d3Fore.Source = img_front;
                d3Fore_border.Source = img_front_border;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Sets only the border. The slide-in animation plays only for a non-null image; null just
        /// clears the border.
        /// </summary>
        public void set_image_border(BitmapSource img_front_border = null)
        {
            try
            {
                d3Fore_border.Source = img_front_border;
                if (img_front_border != null)
                {
                    AnimationHelper_Uwp.Show_Slide_From_Bottom_Opacity(d3Fore_border, null, 500);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// The automatic reveal. The clip starts 1 pixel wide and runs for 3 s, overshooting and
        /// then settling. For a target of 600: it reaches 600 at 0.9 s, drops back to 550 at 1.5 s,
        /// and ends at 560. The final width is always targetWidth - 40.
        /// </summary>
        public void AnimateClipWidth(FrameworkElement element, float targetWidth)
        {
            try
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var oldWidth = 1;
                var oldHeight = (float)element.Height;

                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;
                roundedRectangle = compositor.CreateRoundedRectangleGeometry();
                roundedRectangle.Size = new Vector2(oldWidth, oldHeight);
                var clip = compositor.CreateGeometricClip(roundedRectangle);
                visual.Clip = clip;

                var animation = compositor.CreateScalarKeyFrameAnimation();

                animation.Target = "Size.X";

                var ease1 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.55f, 0.0f), new Vector2(0.55f, 1.0f)); // 第一阶段快进
                var ease2 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.0f, 0.0f), new Vector2(0.4f, 1.0f));  // 中段惯性
                var ease3 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.3f, 0.0f), new Vector2(0.3f, 1.0f));  // 稳定终点
                animation.InsertKeyFrame(0f, oldWidth);
                animation.InsertKeyFrame(0.3f, targetWidth, ease1);              // 快加速
                animation.InsertKeyFrame(0.5f, targetWidth - 50, ease2);        // 稍慢 + 惯性
                animation.InsertKeyFrame(1f, targetWidth - 50 + 10, ease3);     // 最稳减速停止
                animation.Duration = TimeSpan.FromSeconds(3);

                roundedRectangle.StopAnimation("Size.X");
                roundedRectangle.StartAnimation("Size.X", animation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// A single eased segment of the clip width, from one width to another over millsecDur.
        /// do_mouseup uses it for the fling. A fresh geometry and clip replace whatever clip was
        /// there.
        /// </summary>
        public void AnimateClipWidth_Manual(FrameworkElement element, int millsecDur, float from, float to)
        {
            try
            {
                element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var oldWidth = from;
                var oldHeight = (float)element.Height;

                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;

                roundedRectangle = compositor.CreateRoundedRectangleGeometry();
                roundedRectangle.Size = new Vector2(oldWidth, oldHeight);

                var clip = compositor.CreateGeometricClip(roundedRectangle);
                visual.Clip = clip;

                var animation = compositor.CreateScalarKeyFrameAnimation();
                animation.Target = "Size.X";

                // These control points are the standard ease-in-out cubic Bézier curve.
                var ease1 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.42f, 0.0f), new Vector2(0.58f, 1.0f)); // 快速启动 + 自然缓冲

                animation.InsertKeyFrame(0f, from);
                animation.InsertKeyFrame(1f, to, ease1);
                animation.Duration = TimeSpan.FromMilliseconds(millsecDur);

                roundedRectangle.StartAnimation("Size.X", animation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Animates the whole Offset vector, so Y and Z are forced to 0. Because oldLocx is 0, from
        /// and to are absolute X offsets, not offsets relative to the current position.
        /// </summary>
        public void AnimateLocX_Manual(UIElement element, int millsecDur, float from, float to)
        {
            try
            {
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;
                var ease1 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.42f, 0.0f), new Vector2(0.58f, 1.0f)); // 快速启动 + 自然缓冲

                int oldLocx = 0;

                var animation = compositor.CreateVector3KeyFrameAnimation();
                animation.InsertKeyFrame(0f, new Vector3(oldLocx + from, 0, 0)); // 起始位置
                animation.InsertKeyFrame(1f, new Vector3(oldLocx + to, 0, 0), ease1);   // 移动方向向左/右
                animation.Duration = TimeSpan.FromMilliseconds(millsecDur); // 动画持续时间
                visual.StopAnimation("Offset");
                visual.StartAnimation("Offset", animation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Uses the same keyframe times, values and easings as AnimateClipWidth, so the divider's X
        /// follows the clip edge: starting at 0 and ending at targetWidth - 40 after 3 s.
        /// </summary>
        public void AnimateLocX(UIElement element, float targetWidth)
        {
            try
            {
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;

                var ease1 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.55f, 0.0f), new Vector2(0.55f, 1.0f)); // 第一阶段快进
                var ease2 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.0f, 0.0f), new Vector2(0.4f, 1.0f));  // 中段惯性
                var ease3 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.3f, 0.0f), new Vector2(0.3f, 1.0f));  // 稳定终点
                int oldLocx = 0;

                var animation = compositor.CreateVector3KeyFrameAnimation();
                animation.InsertKeyFrame(0f, new Vector3(oldLocx, 0, 0)); // 起始位置
                animation.InsertKeyFrame(0.3f, new Vector3(oldLocx + targetWidth, 0, 0), ease1);              // 快加速
                animation.InsertKeyFrame(0.5f, new Vector3(oldLocx + targetWidth - 50, 0, 0), ease2);        // 稍慢 + 惯性
                animation.InsertKeyFrame(1f, new Vector3(oldLocx + targetWidth - 50 + 10, 0, 0), ease3);     // 最稳减速停止

                animation.Duration = TimeSpan.FromSeconds(3); // 动画持续时间

                visual.StopAnimation("Offset");
                visual.StartAnimation("Offset", animation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// The CenterPoint assumes a 60×60 element, so the scaling grows from its middle. The 3.1 s
        /// timeline keeps the handle invisible until 0.4838 × 3.1 ≈ 1.5 s, which is when the 3 s
        /// clip and divider animations reach their 50% keyframe.
        /// </summary>
        public void AnimateEllShow(UIElement element)
        {
            try
            {
                Windows.UI.Composition.Visual visual = ElementCompositionPreview.GetElementVisual(element);
                Windows.UI.Composition.Compositor compositor = visual.Compositor;

                // 缩放和透明度动画的关键帧
                Vector2 size = new Vector2(60, 60);

                visual.CenterPoint = new Vector3(size.X / 2, size.Y / 2, 0);
                visual.Scale = new Vector3(0.7f, 0.7f, 1.0f);
                visual.Opacity = 0f;

                var ease = compositor.CreateCubicBezierEasingFunction(new Vector2(0.0f, 0.0f), new Vector2(0.6f, 1.6f));

                var scaleAnimation = compositor.CreateVector3KeyFrameAnimation();
                scaleAnimation.Duration = TimeSpan.FromSeconds(3.1); // 动画总时长

                scaleAnimation.InsertKeyFrame(0.0f, new Vector3(0.3f, 0.3f, 1.0f));
                scaleAnimation.InsertKeyFrame(0.4838f, new Vector3(0.3f, 0.3f, 1.0f));
                // At 0.556 × 3.1 ≈ 1.72 s the scale pops to 1.2. The easing's 1.6 control point
                // overshoots, giving a springy feel. It settles to 1.0 at about 2.03 s.
                scaleAnimation.InsertKeyFrame(0.556f, new Vector3(1.2f, 1.2f, 1.0f), ease); // 突然放大到1.2
                scaleAnimation.InsertKeyFrame(0.656f, new Vector3(1.0f, 1.0f, 1.0f), ease); // 回到1.0

                Windows.UI.Composition.ScalarKeyFrameAnimation opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.Duration = TimeSpan.FromSeconds(3.1); // 动画总时长

                opacityAnimation.InsertKeyFrame(0.0f, 0.0f);  // 开始透明
                opacityAnimation.InsertKeyFrame(0.4838f, 0.0f);
                // Opacity jumps almost instantly to 0.7 and then eases to full at 0.516 × 3.1 ≈
                // 1.6 s. The last keyframe values hold until the 3.1 s timeline ends.
                opacityAnimation.InsertKeyFrame(0.4839f, 0.7f); // 渐显到0.7
                opacityAnimation.InsertKeyFrame(0.516f, 1.0f, ease); //渐显到1.0


                visual.StopAnimation("Scale");
                visual.StopAnimation("Opacity");
                visual.StartAnimation("Scale", scaleAnimation);
                visual.StartAnimation("Opacity", opacityAnimation);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Prepares the static state before start_animation, which reads the wd_new stored here.
        /// With animation enabled, the front layer is clipped to 1 pixel, ready to be revealed.
        /// With it disabled, the front layer is clipped to the full width and the divider is
        /// hidden.
        /// </summary>
        public void set_animation(double wd_new)
        {
            try
            {
                // Hide the divider line and apply a static mask.
                stop_animation();

                this.wd_new = wd_new;

                var elementVisual = ElementCompositionPreview.GetElementVisual(d3ForeBg);

                // Clear the existing clip.
                elementVisual.Clip = null;
                // Puts back the opacity that stop_animation just set to 0, so the divider's
                // visibility then depends only on the Visibility set below.
                gridLine.Opacity = 1d;

                // Apply the static mask for the current animation setting.
                if (ani_enable)
                {
                    ApplyClip(d3ForeBg, 1);
                    gridLine.Visibility = Visibility.Visible;
                }
                else
                {
                    ApplyClip(d3ForeBg, wd_new);
                    gridLine.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Does nothing when animation is disabled. Otherwise it starts the clip, divider and
        /// handle animations together, all measured from the wd_new stored by set_animation.
        /// </summary>
        public void start_animation()
        {
            try
            {
                if (!ani_enable) return;

                float targetWidth = (float)wd_new;
                // Animate the clipping region width
                AnimateClipWidth(d3ForeBg, targetWidth);
                gridLine.Opacity = 1d;
                AnimateLocX(gridLine, targetWidth);
                AnimateEllShow(vb_ell);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }
        /// <summary>
        /// Only sets the divider's opacity to 0; the clip and offset animations already running are
        /// left as they are.
        /// </summary>
        public void stop_animation()
        {
            gridLine.Opacity = 0;
        }

        /// <summary>
        /// Starts a handle drag unless one is already in progress. The front layer is re-clipped to
        /// the divider's current X, so the clip edge and the divider start from the same place. The
        /// old speed samples are then cleared.
        /// </summary>
        private void vb_ell_PointerPressed(object sender, object e)
        {
            if (!ani_enable) return;
            try
            {
                if (!is_ell_pt_mouse_down)
                {
                    gridLineVisual = ElementCompositionPreview.GetElementVisual(gridLine);
                    var gridlinenewLocx = gridLineVisual.Offset;
                    this.pt_ell_when_mousedown = gridlinenewLocx;

                    gridLine.Opacity = 1;
                    vb_ell.Opacity = 1;
                    ApplyClip(this.d3ForeBg, pt_ell_when_mousedown.X);
                    time_locx_dict.Clear();
                    this.is_ell_pt_mouse_down = true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void UC_PrintAni_Uwp_PointerMoved(object sender, object e)
        {
        }
        /// <summary>
        /// New divider X = X at the press + (pointer X − pt_mouse_down.X), clamped to [1, wd_new −
        /// 1]. Example: divider at 300, press at 400, pointer now at 450 gives 350; with wd_new
        /// 600, dragging far right stops at 599. The clip is set to the same X, and a speed sample
        /// is recorded.
        /// </summary>
        public void do_mousemove(double curr_x, double curr_y)
        {

            try
            {
                if (!ani_enable) return;
                if (is_ell_pt_mouse_down)
                {
                    double x_delt = curr_x - pt_mouse_down.X;

                    var new_xy = gridLineVisual.Offset;
                    new_xy.X = (float)Math.Max(1, Math.Min(wd_new - 1, pt_ell_when_mousedown.X + x_delt));
                    gridLineVisual.Offset = new_xy;
                    ApplyClip(d3ForeBg, Math.Max(0, gridLineVisual.Offset.X));
                    time_locx_dict[DateTime.Now] = (int)curr_x;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Only records where the press happened. vb_ell_PointerPressed must also run for dragging
        /// to start, because it sets the pressed flag.
        /// </summary>
        public void do_mousedn(double curr_x, double curr_y)
        {
            if (!ani_enable) return;
            this.pt_mouse_down = new Point((int)curr_x, (int)curr_y);
        }
        /// <summary>
        /// Ends a drag and flings the edge. The fling distance starts at 100. If samples from the
        /// last second span more than zero time, speed = (max X − min X) / span, and distance =
        /// round(min(1.5, speed / 1000) × 200). Example: X from 300 to 500 over 0.25 s gives 800
        /// px/s, ratio 0.8, distance 160. The ratio is capped at 1.5, so the largest fling is 300.
        /// </summary>
        public void do_mouseup(double curr_x, double curr_y)
        {
            try
            {
                if (!ani_enable) return;
                if (is_ell_pt_mouse_down)
                {
                    is_ell_pt_mouse_down = false;
                    double x_delt = curr_x - pt_mouse_down.X;

                    double wdd = 100;
                    if (time_locx_dict.Any())
                    {
                        DateTime dtnow = DateTime.Now.AddSeconds(-1);
                        // 获取1秒内的数据
                        var times = time_locx_dict.Where(a => a.Key >= dtnow).ToList();
                        if (times.Any())
                        {
                            var locxlist = times.Select(a => a.Value).ToList();
                            int locxdt = (locxlist.Max() - locxlist.Min());
                            double timedt = (times.Max(a => a.Key) - times.Min(a => a.Key)).TotalSeconds;
                            if (timedt > 0)
                            {
                                int speed = (int)Math.Round(locxdt / timedt);
                                int maxspeed = 200;
                                var radio = Math.Min(1.5, speed / 1000d);
                                wdd = (int)Math.Round(radio * maxspeed);
                            }
                        }
                    }
                    float oldWidth = this.gridLineVisual.Offset.X;
                    double newWidth_new = 0;
                    // The direction comes from the net movement since the press, not from the last
                    // samples. A zero net delta moves the edge left.
                    if (x_delt > 0)
                    {
                        newWidth_new = oldWidth + wdd;
                    }
                    else
                    {
                        newWidth_new = oldWidth - wdd;
                    }
                    // 动画的最大限度和最小限度
                    newWidth_new = Math.Max(0, newWidth_new);
                    newWidth_new = Math.Min(wd_new, newWidth_new);


                    var animdur = 2000;
                    // Both animations last 2 s and start from the divider's current offset. The
                    // clip start is raised to at least 1, matching ApplyClip's minimum.
                    AnimateClipWidth_Manual(d3ForeBg, animdur, (float)Math.Max(1, oldWidth), (float)newWidth_new);
                    AnimateLocX_Manual(gridLine, animdur, (float)oldWidth, (float)newWidth_new);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Clears the pressed flag after 50 ms on a thread-pool task. A do_mouseup that arrives
        /// within that window still sees the drag as active and performs the fling.
        /// </summary>
        private void UC_PrintAni_Uwp_PointerReleased(object sender, object e)
        {
            if (!ani_enable) return;

            Task.Run(async () =>
            {
                await Task.Delay(50);
                is_ell_pt_mouse_down = false;
            });
        }
        private void gridroot_PointerPressed(object sender, object e)
        {

        }
        /// <summary>
        /// Caches the composition visuals for the divider and the handle. do_mousemove and
        /// do_mouseup read gridLineVisual, which is set here or refreshed when the handle is
        /// pressed.
        /// </summary>
        private void api_init()
        {
            gridLineVisual = ElementCompositionPreview.GetElementVisual(gridLine);
            vbEllVisual = ElementCompositionPreview.GetElementVisual(vb_ell);
        }

        private Visual gridLineVisual = null;
        private Visual vbEllVisual = null;
        private Visual bdcutVisual = null;
    }
}
