/*
 * Extension methods that drive Composition animations on a XAML element's backing Visual: sliding
 * hide and show with fade and scale, spring-based press and pop-in effects, and resets of animated
 * properties. Each animating method gets the element's Visual and sets CenterPoint to the
 * element's middle so scaling stays centred. It then stops earlier animations on the same
 * properties, starts new ones inside a scoped batch and reacts to the batch's Completed event. The
 * hide and show pair write fixed end values after completion and then call the caller's callback;
 * the press-style methods call the callback first and then, depending on two class-level flags,
 * stop animations and restore saved state through BackToInitState, which reads per-item values
 * keyed by the DataContext's id from a shared dictionary.
 */
using System;
using System.Linq;
using Windows.UI;
using Windows.UI.Xaml;
using System.Numerics;
using Windows.Foundation;
using Windows.UI.Composition;
using Windows.UI.Xaml.Hosting;
using System.Diagnostics;
using Windows.UI.Xaml.Media;
using Windows.UI.Core;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.Storage.Streams;
using Windows.UI.Xaml.Media.Media3D;
using Shazzam;
using Shazzam.Shaders;
using System.Linq.Expressions;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        // 向底部隐藏动画（带透明度+缩放效果）- 广告弹窗专用
        public static void Hide_ToBottom_With_Opacity_Scale(this FrameworkElement fe, double offsetDistance = 80, int duration = 600, float scaleFrom = 1.0f, float scaleTo = 0.8f, Action onCompleted = null)
        {
            // Hides fe by sliding it down offsetDistance pixels while fading it out and shrinking
            // it from scaleFrom to scaleTo, then collapses it and resets its Visual once the batch
            // completes. A null element returns at once and onCompleted is not called. With the
            // defaults the element moves 80 px down, opacity goes 1→0 and scale 1→0.8 over 600 ms.
            if (fe == null) return;

            // Any exception before the batch ends falls to the catch block, which collapses the
            // element and calls onCompleted straight away so the caller is not left waiting.
            try
            {
                // 添加详细日志
                Loger.info("Hide_ToBottom_With_Opacity_Scale", $"开始动画 - 元素: {fe.GetType().Name}, 偏移: {offsetDistance}, 缩放: {scaleFrom}→{scaleTo}, 时长: {duration}");

                // 确保元素可见
                fe.Visibility = Visibility.Visible;

                // 获取元素的视觉对象
                var visual = ElementCompositionPreview.GetElementVisual(fe);
                var compositor = visual.Compositor;

                // 记录初始状态
                Loger.info("Hide_ToBottom_With_Opacity_Scale", $"初始状态 - Opacity: {visual.Opacity}, Offset: {visual.Offset}, Scale: {visual.Scale}");

                // 设置复合模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 强制更新布局
                fe.UpdateLayout();

                // 获取元素尺寸
                var width = (float)(fe.RenderSize.Width > 0 ? fe.RenderSize.Width : fe.ActualWidth);
                // RenderSize is preferred and the Actual size is used only when RenderSize is
                // zero; e.g. a RenderSize of 0×0 with ActualWidth 300 and ActualHeight 200 gives
                // width 300 and height 200.
                var height = (float)(fe.RenderSize.Height > 0 ? fe.RenderSize.Height : fe.ActualHeight);

                // 设置中心点为元素中心
                visual.CenterPoint = new Vector3(width / 2, height / 2, 0);
                // CenterPoint is set before the scale animation starts, so a 300×200 element
                // scales around (150, 100) rather than its top-left corner.
                Loger.info("Hide_ToBottom_With_Opacity_Scale", $"元素尺寸: {width}x{height}, CenterPoint: ({width/2}, {height/2}, 0)");

                // 确保初始状态
                visual.Opacity = 1;
                // These values match the first keyframes below (opacity 1, scale scaleFrom), so
                // nothing jumps between these writes and the first animated frame.
                visual.Scale = new Vector3(scaleFrom, scaleFrom, 1f);

                // 停止可能的动画
                visual.StopAnimation("Offset.Y");
                visual.StopAnimation("Opacity");
                visual.StopAnimation("Scale.X");
                visual.StopAnimation("Scale.Y");

                // 创建入批次
                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 创建自定义贝塞尔曲线：0.4, 0, 0.6, 1
                var cubicBezier = compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.4f, 0f),
                    new Vector2(0.6f, 1f));

                // 创建向下的动画
                var animation = compositor.CreateScalarKeyFrameAnimation();
                // All three animations share this duration and the same cubic Bezier easing with
                // control points (0.4, 0) and (0.6, 1), a symmetric ease-in-out, so the slide,
                // fade and shrink start and finish together.
                animation.Duration = TimeSpan.FromMilliseconds(duration);
                // Offset.Y keyframes start at 0 rather than the Visual's current Offset.Y;
                // positive Y moves the element down, so the end keyframe places it offsetDistance
                // pixels below its layout position.
                animation.InsertKeyFrame(0f, 0f, cubicBezier);
                animation.InsertKeyFrame(1f, (float)offsetDistance, cubicBezier);

                // 创建淡出动画
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                opacityAnimation.InsertKeyFrame(0f, 1f, cubicBezier);
                opacityAnimation.InsertKeyFrame(1f, 0f, cubicBezier);

                // 创建缩放动画（按参数缩放）
                var scaleAnimation = compositor.CreateScalarKeyFrameAnimation();
                // Scale.X and Scale.Y are both driven by this one animation so the element shrinks
                // uniformly; Z stays at 1 from the earlier assignment.
                scaleAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                scaleAnimation.InsertKeyFrame(0f, scaleFrom, cubicBezier);
                scaleAnimation.InsertKeyFrame(1f, scaleTo, cubicBezier);

                Loger.info("Hide_ToBottom_With_Opacity_Scale", "准备启动三维度动画（位移+透明度+缩放）...");

                // 应用动画
                visual.StartAnimation("Offset.Y", animation);
                // These StartAnimation calls come after CreateScopedBatch and before batch.End,
                // which is what puts them in the batch; Completed is raised only after all of them
                // finish.
                visual.StartAnimation("Opacity", opacityAnimation);
                visual.StartAnimation("Scale.X", scaleAnimation);
                visual.StartAnimation("Scale.Y", scaleAnimation);

                Loger.info("Hide_ToBottom_With_Opacity_Scale", "三维度动画已启动");

                // 监听动画完成
                batch.Completed += (sender, args) =>
                {
                    // The reset runs through the element's Dispatcher at Normal priority; the
                    // returned operation is discarded, so this handler does not wait and
                    // onCompleted runs later from the dispatcher.
                    Loger.info("Hide_ToBottom_With_Opacity_Scale", "动画完成");

                    // 动画完成后重置状态
                    _ = fe.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        Loger.info("Hide_ToBottom_With_Opacity_Scale", $"最终状态 - Opacity: {visual.Opacity}, Offset.Y: {visual.Offset.Y}, Scale: {visual.Scale}");

                        // 停止动画
                        visual.StopAnimation("Offset.Y");
                        // Animations are stopped before the reset values are written, since
                        // stopping leaves a property at its last animated value and would
                        // otherwise overwrite the values set below.
                        visual.StopAnimation("Opacity");
                        visual.StopAnimation("Scale.X");
                        visual.StopAnimation("Scale.Y");

                        // 恢复原始状态
                        fe.Visibility = Visibility.Collapsed;
                        // After collapsing, the Visual is put back to offset 0, opacity 1 and
                        // scale 1 rather than left at scaleTo, so a later show or layout starts
                        // from the neutral state.
                        visual.Offset = new Vector3(0, 0, 0);
                        visual.Opacity = 1;
                        visual.Scale = new Vector3(1f, 1f, 1f);

                        Loger.info("Hide_ToBottom_With_Opacity_Scale", "属性已重置");

                        // 调用完成回调
                        onCompleted?.Invoke();
                    });
                };

                // 结束批次
                batch.End();
            }
            catch (Exception ex)
            {
                Loger.error($"Hide_ToBottom_With_Opacity_Scale 动画执行失败：{ex.Message}");
                // 出错时直接隐藏元素
                fe.Visibility = Visibility.Collapsed;
                // In the error path the callback runs synchronously on the calling thread, unlike
                // the success path where it runs from the dispatcher after the reset.
                onCompleted?.Invoke();
            }
        }

        // 从底部向上出现动画（带透明度+缩放效果）- 广告弹窗专用
        public static void Show_FromBottom_With_Opacity_Scale(this FrameworkElement fe, double offsetDistance = 80, int duration = 600, float scaleFrom = 0.8f, float scaleTo = 1.0f, Action onCompleted = null)
        {
            // Shows fe by the reverse path: it is placed offsetDistance pixels below, transparent
            // and at scaleFrom, then slides up to 0 while fading in and growing to scaleTo. With
            // defaults that is 80 px to 0, opacity 0→1 and scale 0.8→1 over 600 ms. A null element
            // returns without calling onCompleted.
            if (fe == null) return;

            try
            {
                // 添加详细日志
                Loger.info("Show_FromBottom_With_Opacity_Scale", $"开始出现动画 - 元素: {fe.GetType().Name}, 偏移: {offsetDistance}, 缩放: {scaleFrom}→{scaleTo}, 时长: {duration}");

                // 确保元素可见
                fe.Visibility = Visibility.Visible;

                // 获取元素的视觉对象
                var visual = ElementCompositionPreview.GetElementVisual(fe);
                var compositor = visual.Compositor;

                // 记录初始状态
                Loger.info("Show_FromBottom_With_Opacity_Scale", $"初始状态 - Opacity: {visual.Opacity}, Offset: {visual.Offset}, Scale: {visual.Scale}");

                // 设置复合模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 强制更新布局
                fe.UpdateLayout();

                // 获取元素尺寸
                var width = (float)(fe.RenderSize.Width > 0 ? fe.RenderSize.Width : fe.ActualWidth);
                var height = (float)(fe.RenderSize.Height > 0 ? fe.RenderSize.Height : fe.ActualHeight);

                // 设置中心点为元素中心
                visual.CenterPoint = new Vector3(width / 2, height / 2, 0);
                Loger.info("Show_FromBottom_With_Opacity_Scale", $"元素尺寸: {width}x{height}, CenterPoint: ({width/2}, {height/2}, 0)");

                // 设置初始状态：在下方且透明
                visual.Offset = new Vector3(0, (float)offsetDistance, 0);
                // These starting values match the first keyframes below, so the element does not
                // flash at its final position and full opacity before the first animated frame.
                visual.Opacity = 0;
                visual.Scale = new Vector3(scaleFrom, scaleFrom, 1f);

                // 停止可能的动画
                visual.StopAnimation("Offset.Y");
                visual.StopAnimation("Opacity");
                visual.StopAnimation("Scale.X");
                visual.StopAnimation("Scale.Y");

                // 创建入批次
                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 创建自定义贝塞尔曲线：0.4, 0, 0.6, 1
                var cubicBezier = compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.4f, 0f),
                    new Vector2(0.6f, 1f));

                // 创建向上回弹的动画
                var animation = compositor.CreateScalarKeyFrameAnimation();
                // Same duration and (0.4, 0)-(0.6, 1) easing as the hide path; Offset.Y runs from
                // offsetDistance up to 0.
                animation.Duration = TimeSpan.FromMilliseconds(duration);
                animation.InsertKeyFrame(0f, (float)offsetDistance, cubicBezier);
                animation.InsertKeyFrame(1f, 0f, cubicBezier);

                // 创建淡入动画
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                opacityAnimation.InsertKeyFrame(0f, 0f, cubicBezier);
                opacityAnimation.InsertKeyFrame(1f, 1f, cubicBezier);

                // 创建缩放动画（恢复原始大小）
                var scaleAnimation = compositor.CreateScalarKeyFrameAnimation();
                // scaleTo is only the animated end; the completion handler writes scale 1
                // regardless, so with a scaleTo other than 1 the element snaps to 1 when the batch
                // completes.
                scaleAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                scaleAnimation.InsertKeyFrame(0f, scaleFrom, cubicBezier);
                scaleAnimation.InsertKeyFrame(1f, scaleTo, cubicBezier);

                Loger.info("Show_FromBottom_With_Opacity_Scale", "准备启动三维度出现动画（位移+透明度+缩放）...");

                // 应用动画
                visual.StartAnimation("Offset.Y", animation);
                visual.StartAnimation("Opacity", opacityAnimation);
                visual.StartAnimation("Scale.X", scaleAnimation);
                visual.StartAnimation("Scale.Y", scaleAnimation);

                Loger.info("Show_FromBottom_With_Opacity_Scale", "三维度出现动画已启动");

                // 监听动画完成
                batch.Completed += (sender, args) =>
                {
                    Loger.info("Show_FromBottom_With_Opacity_Scale", "出现动画完成");

                    // 动画完成后重置状态
                    _ = fe.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        Loger.info("Show_FromBottom_With_Opacity_Scale", $"最终状态 - Opacity: {visual.Opacity}, Offset.Y: {visual.Offset.Y}, Scale: {visual.Scale}");

                        // 停止动画
                        visual.StopAnimation("Offset.Y");
                        visual.StopAnimation("Opacity");
                        visual.StopAnimation("Scale.X");
                        visual.StopAnimation("Scale.Y");

                        // 确保最终状态正确
                        visual.Offset = new Vector3(0, 0, 0);
                        // The end state is written explicitly after stopping the animations:
                        // offset 0, opacity 1, scale 1 and Visible, before onCompleted runs on the
                        // dispatcher.
                        visual.Opacity = 1;
                        visual.Scale = new Vector3(1f, 1f, 1f);
                        fe.Visibility = Visibility.Visible;

                        Loger.info("Show_FromBottom_With_Opacity_Scale", "出现动画属性已确认");

                        // 调用完成回调
                        onCompleted?.Invoke();
                    });
                };

                // 结束批次
                batch.End();
            }
            catch (Exception ex)
            {
                Loger.error($"Show_FromBottom_With_Opacity_Scale 动画执行失败：{ex.Message}");
                // 出错时直接显示元素
                fe.Visibility = Visibility.Visible;
                // 确保状态正确
                var visual = ElementCompositionPreview.GetElementVisual(fe);
                // On failure the element is shown in its neutral state at once (offset 0, opacity
                // 1, scale 1) and onCompleted runs synchronously.
                visual.Offset = new Vector3(0, 0, 0);
                visual.Opacity = 1;
                visual.Scale = new Vector3(1f, 1f, 1f);
                onCompleted?.Invoke();
            }
        }

        // UWP动画 按钮点击
        public static void animation_btn_click(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 500)
        {
            // Plays a press effect: scale springs from 0.85 back to 1 while opacity climbs from
            // 0.7 to 1 over durMillSec. do_measure_ele runs first for elements without an explicit
            // width, before get_ele_size is read for the centre point.
            MyElement.do_measure_ele();

            Visual visual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = visual.Compositor;

            visual.StopAnimation(nameof(visual.Scale));
            visual.StopAnimation(nameof(visual.Opacity));

            var ele_size = get_ele_size(MyElement);
            // The centre point is half of the measured size; e.g. a size of (120, 40) gives (60,
            // 20).
            visual.CenterPoint = new Vector3(ele_size.X / 2f, ele_size.Y / 2f, 0);


            // A DampingRatio of 0.5 is underdamped, so scale overshoots past 1 and swings briefly
            // before settling; Period 0.1 s sets how quick each swing is. The spring's length
            // comes from these settings, not from durMillSec.
            SpringVector3NaturalMotionAnimation scaleAnimation = compositor.CreateSpringVector3Animation();
            scaleAnimation.Period = TimeSpan.FromSeconds(0.1);
            scaleAnimation.DampingRatio = 0.5f;
            scaleAnimation.InitialValue = new Vector3(0.85f, 0.85f, 1f);
            scaleAnimation.FinalValue = new Vector3(1f);



            var animation = compositor.CreateScalarKeyFrameAnimation();
            animation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            // The second control point has y 1.6, above 1, so the eased progress rises past the
            // end value before coming back; the opacity curve overshoots 1 before ending at 1. The
            // first keyframe at 0.7 uses no easing.
            var pathEasingFunction = compositor.CreateCubicBezierEasingFunction(new Vector2(0.0f, 0.0f), new Vector2(0.6f, 1.6f));

            animation.InsertKeyFrame(0f, 0.7f);
            animation.InsertKeyFrame(1f, 1f, pathEasingFunction);

            visual.StopAnimation(nameof(visual.Scale));
            visual.StopAnimation(nameof(visual.Opacity));

            // Created after the stops and before the StartAnimation calls, so only the two new
            // animations belong to it.
            CompositionScopedBatch batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

            



            visual.StartAnimation(nameof(visual.Scale), scaleAnimation);
            visual.StartAnimation(nameof(visual.Opacity), animation);
            batch.Completed += (s, e) =>
            {

                Debug.Print("The animation completed except it is scale...");
                // The caller's callback runs before the optional stop and restore, so it sees the
                // Visual as the animations left it. stop_ani_after_animation_complete and
                // backstate_after_animation_complete are class-level settings read by every press
                // and pop-in method.
                animationCompleteCallback?.Invoke();

                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation(nameof(visual.Scale));
                    visual.StopAnimation(nameof(visual.Opacity));
                }

                if (backstate_after_animation_complete)
                {
                    // BackToInitState returns without changes unless the element's item opts in
                    // through its ext_1 text.
                    BackToInitState(visual, MyElement);

                }


            };




            // End follows both StartAnimation calls, so the batch tracks exactly those two
            // animations.
            batch.End();

        }

        /// <summary>
        /// Pops the element in: it is made Visible, scale springs from 0.7 to 1 (period 0.05 s,
        /// damping 0.8, so only a small overshoot) and opacity rises from 0 to 1 over durMillSec.
        /// Completion follows the same callback, stop and restore order as animation_btn_click.
        /// </summary>
        public static void animation_show_opacity_centerscaletonormal(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 500)
        {
            MyElement.do_measure_ele();

            Visual visual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = visual.Compositor;

            visual.StopAnimation(nameof(visual.Scale));
            visual.StopAnimation(nameof(visual.Opacity));

            var ele_size = get_ele_size(MyElement);
            visual.CenterPoint = new Vector3(ele_size.X / 2f, ele_size.Y / 2f, 0);

            MyElement.Visibility = Visibility.Visible;

            SpringVector3NaturalMotionAnimation scaleAnimation = compositor.CreateSpringVector3Animation();
            scaleAnimation.Period = TimeSpan.FromSeconds(0.05);
            scaleAnimation.DampingRatio = 0.8f;
            scaleAnimation.InitialValue = new Vector3(0.7f, 0.7f, 1f);
            scaleAnimation.FinalValue = new Vector3(1f);



            var animation = compositor.CreateScalarKeyFrameAnimation();
            animation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var pathEasingFunction = compositor.CreateLinearEasingFunction();

            // Opacity eases linearly, so with the default 500 ms it is 0.5 at 250 ms.
            animation.InsertKeyFrame(0f, 0f);
            animation.InsertKeyFrame(1f, 1f, pathEasingFunction);

            CompositionScopedBatch batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);






            visual.StartAnimation(nameof(visual.Scale), scaleAnimation);
            visual.StartAnimation(nameof(visual.Opacity), animation);
            batch.Completed += (s, e) =>
            {

                Debug.Print("The animation completed except it is scale...");
                animationCompleteCallback?.Invoke();

                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation(nameof(visual.Scale));
                    visual.StopAnimation(nameof(visual.Opacity));
                }

                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);

                }


            };

            batch.End();

        }

        /// <summary>
        /// Gives an element with automatic (NaN) or zero Width a layout pass: it is measured with
        /// unlimited space and arranged at its desired size from (0, 0). Elements with an explicit
        /// non-zero Width are left alone. The work is handed to begin_do_ui.
        /// </summary>
        private static void do_measure_ele(this FrameworkElement MyElement)
        {
            // https://stackoverflow.com/questions/26524190/get-center-point-from-framework-element

            MyElement.begin_do_ui(() =>
            {
                if (double.IsNaN(MyElement.Width) || MyElement.Width == 0)
                {
                    // Measuring against infinity lets DesiredSize be the content's natural size,
                    // e.g. content that needs 90×32 yields a DesiredSize of 90×32, which Arrange
                    // then applies.
                    MyElement.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                    MyElement.Arrange(new Rect(0, 0, MyElement.DesiredSize.Width, MyElement.DesiredSize.Height));
                }
            });

        }

        /// <summary>
        /// Same as animation_btn_click except the spring starts from scale 0.3, so the swing back
        /// to 1 is far larger; period, damping, opacity curve and completion handling are
        /// identical.
        /// </summary>
        public static void animation_btn_click_slow(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 500)
        {
            MyElement.do_measure_ele();

            Visual visual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = visual.Compositor;

            visual.StopAnimation(nameof(visual.Scale));
            visual.StopAnimation(nameof(visual.Opacity));

            var ele_size = get_ele_size(MyElement);
            visual.CenterPoint = new Vector3(ele_size.X / 2f, ele_size.Y / 2f, 0);


            SpringVector3NaturalMotionAnimation scaleAnimation = compositor.CreateSpringVector3Animation();
            scaleAnimation.Period = TimeSpan.FromSeconds(0.1);
            scaleAnimation.DampingRatio = 0.5f;
            scaleAnimation.InitialValue = new Vector3(0.3f, 0.3f, 1f);
            scaleAnimation.FinalValue = new Vector3(1f);



            var animation = compositor.CreateScalarKeyFrameAnimation();
            animation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var pathEasingFunction = compositor.CreateCubicBezierEasingFunction(new Vector2(0.0f, 0.0f), new Vector2(0.6f, 1.6f));

            animation.InsertKeyFrame(0f, 0.7f);
            animation.InsertKeyFrame(1f, 1f, pathEasingFunction);

            visual.StopAnimation(nameof(visual.Scale));
            visual.StopAnimation(nameof(visual.Opacity));

            CompositionScopedBatch batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

           



            visual.StartAnimation(nameof(visual.Scale), scaleAnimation);
            visual.StartAnimation(nameof(visual.Opacity), animation);
            batch.Completed += (s, e) =>
            {

                Debug.Print("The animation completed except it is scale...");
                animationCompleteCallback?.Invoke();

                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation(nameof(visual.Scale));
                    visual.StopAnimation(nameof(visual.Opacity));
                }

                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);

                }


            };




            batch.End();
        }

        /// <summary>
        /// Shorthand for animation_btn_click with a fixed 500 ms opacity duration; the callback may
        /// be null.
        /// </summary>
        public static void Ani_When_Btn_Click(this FrameworkElement fe, Action animationCompleteCallback = null)
        {
            fe.animation_btn_click(animationCompleteCallback, 500);
        }

        /// <summary>
        /// Stops animations on the whole Opacity, Offset, Scale and RotationAngleInDegrees
        /// properties; each stopped property keeps the value it had when stopped.
        /// </summary>
        public static void StopAnimationAll(this Visual v)
        {
            v.StopAnimation(nameof(v.Opacity));
            v.StopAnimation(nameof(v.Offset));
            v.StopAnimation(nameof(v.Scale));
            v.StopAnimation(nameof(v.RotationAngleInDegrees));
        }
        /// <summary>
        /// Stops everything and then restores the Visual: first the common properties, then, for
        /// elements listed in epho_effect_lst, the extra effects through
        /// EPhoAnimation.StopAnimationAllExt. Values saved for the item's id in
        /// ele_offset_init_dict take priority; without an entry, opacity, scale and rotation go
        /// back to defaults.
        /// </summary>
        public static void StopAnimationAll_And_BackToInitState(this Visual v, FrameworkElement fe)
        {
            string id = "";

            // id is taken from the DataContext only when it is a uiitem_base; otherwise it stays
            // as initialised for the lookup below.
            if (fe.DataContext is uiitem_base uib)
            {
                id = uib.id;
            }

            v.StopAnimationAll();

            if (epho_effect_lst.ContainsKey(fe))
                PhotoApp.Tool.EPhoAnimation.StopAnimationAllExt(v, fe);

            // With a saved entry all four properties come from it; Clip is removed in both
            // branches.
            if (ele_offset_init_dict.ContainsKey(id))
            {

                var ele_value = ele_offset_init_dict[id];

                v.Opacity = ele_value.Opacity;
                v.Offset = ele_value.Offset;
                v.Scale = ele_value.Scale;
                v.RotationAngleInDegrees = ele_value.RotationAngleInDegrees;


                v.Clip = null;
            }
            else
            {
                // Without an entry Offset is not touched, so any offset the stopped animations
                // left in place remains.
                v.Opacity = 1;
                v.Scale = new Vector3(1f, 1f, 1f);
                v.RotationAngleInDegrees = 0;
                v.Clip = null;

            }
        }

        /// <summary>
        /// Restores a Visual's saved state without stopping animations; the completion handlers
        /// call it after their animations end. Only items whose ext_1 text contains
        /// "uwp:need_backstate_after_ani" are restored; any other DataContext returns at once.
        /// </summary>
        public static void BackToInitState(this Visual v, FrameworkElement fe)
        {
            bool need_change_offset_opacity = false;
            string id = "";


            if (fe.DataContext is uiitem_base uib)
            {
                id = uib.id;
                // ext_1 goes through ValStr before Contains, and the marker may appear anywhere in
                // the text, e.g. "a;uwp:need_backstate_after_ani;b" matches.
                need_change_offset_opacity = uib.ext_1.ValStr().Contains("uwp:need_backstate_after_ani");
            }

            if (!need_change_offset_opacity) return;



            // Same restore rule as StopAnimationAll_And_BackToInitState: saved opacity, offset,
            // scale and rotation when the id has an entry, otherwise defaults with Offset left
            // unchanged; Clip is cleared in both cases.
            if (ele_offset_init_dict.ContainsKey(id))
            {

                var ele_value = ele_offset_init_dict[id];

                v.Opacity = ele_value.Opacity;
                v.Offset = ele_value.Offset;
                v.Scale = ele_value.Scale;
                v.RotationAngleInDegrees = ele_value.RotationAngleInDegrees;
                v.Clip = null;


            }
            else
            {
                v.Opacity = 1;
                v.Scale = new Vector3(1f, 1f, 1f);
                v.RotationAngleInDegrees = 0;
                v.Clip = null;

            }
        }
    }
}
