/*
 * Builds a background layer of muted, looping videos, one MediaPlayerElement per distinct file
 * path among the bound item's children, and registers each one in VideoIdx.mp4file_itemui_dict
 * under its path. ScrollToUp, ScrollToDn and ScrollToFirst find a target index in the children's
 * uicode list, wrapping at both ends, and queue ScrollToItem on the UI queue. ScrollToItem records
 * the new uicode and stops every video. It then fades out the outgoing video and slides out the
 * previous image, loads the child's second sub-item into one of two alternating Image elements and
 * slides it in, and fades in and starts the new video. SltInto and SltIntoCurr instead stop the
 * videos, shrink and fade page elements and run the chosen child's click events. new_uicode,
 * ele_mp4_curr and ele_img_curr carry the current selection from one call to the next.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotoApp.Interface;
using PhotoApp;
using PhotoApp.Branch;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Composition;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Hosting;
using Windows.Media.Core;
using System;
using Windows.Foundation;
using System.Numerics;
using Windows.Media.Playback;
using Windows.Storage;

namespace PhotoApp.UC
{
    /// <summary>
    /// Canvas-based control positioned from its uiitem_base model. The list of children is read
    /// from curr_uiitem.ele_childs, and the video elements are looked up through the shared
    /// VideoIdx dictionary, not through Children.
    /// </summary>
    internal class UC_BG_List_Video_Uwp : BaseEleCanvas
    {

        /// <summary>
        /// 对象模型
        /// </summary>
        uiitem_base curr_uiitem = null;

        bool loadFirst = true;
        /// <summary>
        /// Vertical distance used by show_fade and hide_fade. An incoming video starts 10 units
        /// lower and rises to 0, and an outgoing one sinks from 0 to 10.
        /// </summary>
        int media_offset_v = 10;


        /// <summary>
        /// 新的选中的样式 unicode
        /// </summary>
        string new_uicode = string.Empty;

        /// <summary>
        /// Video shown by the last ScrollToItem. The next call keeps it visible so it can fade out,
        /// then replaces it with the new one.
        /// </summary>
        MediaPlayerElement ele_mp4_curr = null;
        /// <summary>
        /// Image slid in by the last ScrollToItem, or null when that child had no image. It decides
        /// which of the two Image slots the next call uses.
        /// </summary>
        Image ele_img_curr = null;

        ScalarKeyFrameAnimation animation = null;
        float targetOffsetOld = 0f;


        /// <summary>
        /// The model is passed through Ext_Before_EleCreate_UC_BG_List_Uwp before it is stored, and
        /// all sizing uses that returned item.
        /// </summary>
        public UC_BG_List_Video_Uwp(uiitem_base item)
            : base(item)
        {
            try
            {
                item = ItemExtHelper.Ext_Before_EleCreate_UC_BG_List_Uwp(item);
                curr_uiitem = item;

                // Control width is the model width times scale_x. The video elements created later
                // use the unscaled width and height.
                Width = curr_uiitem.width * curr_uiitem.scale_x;
                Height = curr_uiitem.height * curr_uiitem.scale_x;
                Canvas.SetLeft(this, curr_uiitem.left);
                Canvas.SetTop(this, curr_uiitem.top);
                Background = item.bg_color.ToBrush_Uwp();

                // Video elements are created once here. Call load_view_dynamic again to rebuild
                // them after the model's children change.
                load_view_dynamic();
            }
            catch (Exception ex)
            {
                // A failure is logged and swallowed, so the control can exist with no videos and
                // with whatever properties were set before the throw.
                Loger.error(ex);
            }
        }



        #region 更新界面

        /// <summary>
        /// Passing a model replaces curr_uiitem. Passing nothing rebuilds from the current model.
        /// </summary>
        internal void load_view_dynamic(uiitem_base uitem = null)
        {
            try
            {
                if (uitem != null) curr_uiitem = uitem;

                // Guarantees ele_childs is a list, so the later methods' null checks only matter
                // if something else clears it.
                if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();

                List<uiitem_base> lst_cut_feitems = curr_uiitem.ele_childs;
                if (lst_cut_feitems == null || lst_cut_feitems.Count == 0)
                {
                    // With no children, every existing video element is removed and nothing is
                    // registered.
                    Children.Clear();
                    return;
                }

                // Old children are removed before rebuilding. The VideoIdx dictionary is only
                // added to or overwritten here and never pruned, so paths from an earlier model
                // stay in it.
                Children.Clear();


                // Each child's first sub-item holds the video path. ToList runs the whole
                // projection before any element is added, so a child with no sub-items throws here
                // and leaves the control empty. Distinct merges repeats: children with paths a, b,
                // a give two elements.
                List<string> newlib_mp4_path = lst_cut_feitems.Select(a => StaticTool.ValStr(a.ele_childs[0].file_path))
                .Distinct()
                .ToList();
                foreach (string f in newlib_mp4_path)
                {
                    // Blank paths get no element. ScrollToItem looks the path up with the
                    // dictionary indexer, so selecting such a child throws there and is logged.
                    if (string.IsNullOrWhiteSpace(f)) continue;

                    // Files missing on disk are skipped in the same way, with the same effect on a
                    // later ScrollToItem.
                    if (!File.Exists(f)) continue;

                    // AutoPlay is off, so a video plays only when ScrollToItem or ContinueCurr
                    // calls Play. UniformToFill fills the unscaled item size and crops the
                    // overflow.
                    MediaPlayerElement me_from_pool = new MediaPlayerElement
                    {
                        Stretch = Windows.UI.Xaml.Media.Stretch.UniformToFill,
                        Width = curr_uiitem.width,
                        Height = curr_uiitem.height,
                        Source = MediaSource.CreateFromUri(new Uri(f.absolutePath())),
                        AutoPlay = false
                    };
                    // Looping and muting can only be set once the element has a MediaPlayer, so
                    // they are applied on Loaded.
                    me_from_pool.Loaded += Me_from_pool_Loaded;
                    // Every video starts collapsed. ScrollToItem decides which ones become
                    // visible.
                    me_from_pool.Visibility = Visibility.Collapsed;

                    // The last element created for a path wins, so a rebuild repoints the shared
                    // entry to the new element.
                    VideoIdx.mp4file_itemui_dict[f] = me_from_pool;


                    Children.Add(me_from_pool);

                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Static handler shared by every created element. It does nothing if the sender has no
        /// MediaPlayer yet.
        /// </summary>
        static void Me_from_pool_Loaded(object sender, RoutedEventArgs e)
        {
            MediaPlayerElement mediaElement = sender as MediaPlayerElement;
            if (mediaElement?.MediaPlayer != null)
            {
                mediaElement.MediaPlayer.IsLoopingEnabled = true;
                mediaElement.MediaPlayer.IsMuted = true;
            }
        }
        #endregion 更新界面


        /// <summary>
        /// Selects the child model stored in the sender's DataContext. Senders whose DataContext is
        /// not a uiitem_base are ignored.
        /// </summary>
        private void Cv_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                FrameworkElement fe = sender as FrameworkElement;
                uiitem_base feitem = fe.DataContext as uiitem_base;
                if (feitem == null) return;
                SltInto(feitem);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Selects whichever child matches new_uicode. Before any ScrollToItem has run, nothing
        /// matches and SltInto returns at once.
        /// </summary>
        internal void SltIntoCurr()
        {
            uiitem_base feitem = curr_uiitem.ele_childs.FirstOrDefault(a => a.uicode == new_uicode);
            SltInto(feitem);
        }

        /// <summary>
        /// The whole selection runs on the UI queue in this order: stop all videos, start the page
        /// animation, run the click events.
        /// </summary>
        private void SltInto(uiitem_base feitem)
        {
            if (feitem == null) return;

            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                VideoIdx.StopAllMp4();

                // FirstOrDefault gives null for an empty registry list.
                // hide_fade_pagestyle_disappear then animates whichever element exists, or
                // nothing.
                FrameworkElement ele_page_style = UI_INST_Uwp.uielement_uiitem_uicode_fe["ai1-page_slt_comic_style"].FirstOrDefault();
                FrameworkElement ele_content = UI_INST_Uwp.uielement_uiitem_uicode_fe["content_group_container"].FirstOrDefault();
                hide_fade_pagestyle_disappear(ele_page_style, ele_content, 801);

                // Events come from the first sub-item, the same entry that holds the video path.
                // They run right after the animations start, not when they finish.
                UI_INST.do_events(feitem.ele_childs[0].events_after_click);
            });
        }

        /// <summary>
        /// Steps back one child, wrapping. With three children and the current one at index 0, the
        /// index becomes -1 and wraps to 2. If new_uicode is not found, IndexOf gives -1, the step
        /// gives -2, and the last child is chosen.
        /// </summary>
        internal void ScrollToUp()
        {
            try
            {
                if (curr_uiitem == null) return;
                if (curr_uiitem.ele_childs == null) return;
                if (curr_uiitem.ele_childs.Count == 0) return;

                List<string> lst_uicodes = curr_uiitem.ele_childs.Select(a => a.uicode).ToList();
                int idx_curr = lst_uicodes.IndexOf(new_uicode);

                idx_curr--;
                if (idx_curr < 0) idx_curr = lst_uicodes.Count - 1;


                // The closure captures the list and the index computed now, so later changes to
                // the children do not affect this queued call.
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    ScrollToItem(lst_uicodes[idx_curr]);
                });


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Resumes the current video. If nothing is selected yet, it instead steps through the list
        /// to make a selection.
        /// </summary>
        internal void ContinueCurr()
        {
            try
            {
                if (curr_uiitem == null) return;
                if (curr_uiitem.ele_childs == null) return;
                if (curr_uiitem.ele_childs.Count == 0) return;

                List<string> lst_uicodes = curr_uiitem.ele_childs.Select(a => a.uicode).ToList();
                int idx_curr = lst_uicodes.IndexOf(new_uicode);
                // With nothing selected, ScrollToDn goes from -1 to index 0. After delay 1000,
                // ScrollToUp goes from 0 to the last child. After delay 2000, ScrollToDn wraps
                // back to 0. So with three children, once the queued scrolls have run, the first
                // child ends up selected again.
                if (idx_curr == -1)
                {
                    ScrollToDn();

                    StaticTool.begin_do_ui(this, () =>
                    {
                        ScrollToUp();
                    }, 1000);
                    StaticTool.begin_do_ui(this, () =>
                    {
                        ScrollToDn();
                    }, 2000);
                    return;
                }

                //显示效果

                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    // The match is looked up again inside the queued action, so it reflects
                    // new_uicode at the time the action runs.
                    uiitem_base feitem = curr_uiitem.ele_childs.FirstOrDefault(a => a.uicode == new_uicode);
                    if (feitem == null) return;

                    // The file path comes from the first sub-item, as in load_view_dynamic.
                    string f = StaticTool.ValStr(feitem.ele_childs[0].file_path);

                    // Unlike ScrollToItem, a path with no registered video is skipped quietly
                    // here.
                    if (!VideoIdx.mp4file_itemui_dict.ContainsKey(f)) return;

                    MediaPlayerElement me_from_pool = VideoIdx.mp4file_itemui_dict[f];

                    MediaPlayerElement existingMediaElement = me_from_pool;
                    if (existingMediaElement != null)
                    {


                        // Only Play is called. Visibility and animations are left as the last
                        // ScrollToItem set them. Play is skipped while the player or its
                        // PlaybackSession is missing.
                        StaticTool.begin_do_ui(this, () =>
                        {
                            if (existingMediaElement.MediaPlayer != null && existingMediaElement.MediaPlayer.PlaybackSession != null)
                                existingMediaElement.MediaPlayer.Play();
                        }
                        );
                    }
                });


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Steps forward one child, wrapping. With three children and the current one at index 2,
        /// the index becomes 3 and wraps to 0. An unknown new_uicode gives -1 plus 1, which selects
        /// the first child.
        /// </summary>
        internal void ScrollToDn()
        {
            try
            {
                if (curr_uiitem == null) return;
                if (curr_uiitem.ele_childs == null) return;
                if (curr_uiitem.ele_childs.Count == 0) return;

                List<string> lst_uicodes = curr_uiitem.ele_childs.Select(a => a.uicode).ToList();
                int idx_curr = lst_uicodes.IndexOf(new_uicode);

                idx_curr++;
                if (idx_curr >= lst_uicodes.Count) idx_curr = 0;
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    ScrollToItem(lst_uicodes[idx_curr]);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Always targets the first child, whatever new_uicode holds.
        /// </summary>
        internal void ScrollToFirst()
        {
            try
            {
                if (curr_uiitem == null) return;
                if (curr_uiitem.ele_childs == null) return;
                if (curr_uiitem.ele_childs.Count == 0) return;

                List<string> lst_uicodes = curr_uiitem.ele_childs.Select(a => a.uicode).ToList();
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    ScrollToItem(lst_uicodes[0]);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Uses composition animations over dur milliseconds. ele_disappear's visual fades from
        /// opacity 1 to 0. ele_scale's visual moves from offset (0,0) to (150,295) and scales from
        /// (1,1) to (0.71,0.596). Only the visuals change; the XAML Opacity and layout properties
        /// keep their values.
        /// </summary>
        private void hide_fade_pagestyle_disappear(UIElement ele_disappear, UIElement ele_scale, int dur)
        {
            if (ele_disappear == null && ele_scale == null)
                return;

            try
            {
                // Either element's visual supplies the compositor, which is why the method only
                // needs one of the two to be non-null.
                var compositor = ele_disappear != null ?
                    ElementCompositionPreview.GetElementVisual(ele_disappear).Compositor :
                    ElementCompositionPreview.GetElementVisual(ele_scale).Compositor;

                // The batch groups every animation started before End is called.
                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 淡出部分（ele_disappear）
                if (ele_disappear != null)
                {
                    var disappearVisual = ElementCompositionPreview.GetElementVisual(ele_disappear);
                    disappearVisual.CompositeMode = CompositionCompositeMode.SourceOver;
                    disappearVisual.StopAnimation("Opacity");
                    // The offset is reset so the fade always starts from the unshifted position.
                    disappearVisual.Offset = new Vector3(0f, 0f, 0f);

                    var fadeOutCurve = compositor.CreateCubicBezierEasingFunction(
                        new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));

                    var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                    opacityAnimation.InsertKeyFrame(0f, 1f, fadeOutCurve);
                    opacityAnimation.InsertKeyFrame(1f, 0f, fadeOutCurve);
                    opacityAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                    disappearVisual.StartAnimation("Opacity", opacityAnimation);
                }

                // 缩小部分（ele_scale）- 使用 Windows Runtime 兼容的方式
                if (ele_scale != null)
                {
                    // Translation is enabled, and any earlier Translation animation is stopped
                    // below, so a slide left on this element does not add to the new offset.
                    ElementCompositionPreview.SetIsTranslationEnabled(ele_scale, true);
                    var scaleVisual = ElementCompositionPreview.GetElementVisual(ele_scale);
                    scaleVisual.CompositeMode = CompositionCompositeMode.SourceOver;

                    // 清除之前的动画
                    scaleVisual.StopAnimation("Scale");
                    scaleVisual.StopAnimation("Offset");
                    scaleVisual.StopAnimation("Translation");

                    // 使用 Windows Runtime 支持的 CubicBezierEasing（缩小效果）
                    var scaleCurve = compositor.CreateCubicBezierEasingFunction(
                        new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1f));

                    // 设置目标位置 (150, 295)
                    Vector3 targetOffset = new Vector3(150f, 295f, 0f);
                    // Scale is uneven, 0.71 horizontally and 0.596 vertically, and is applied
                    // around the visual's CenterPoint as it is at the time.
                    Vector3 targetScale = new Vector3(0.71f, 0.596f, 1f);

                    var offsetAnimation = compositor.CreateVector3KeyFrameAnimation();
                    offsetAnimation.InsertKeyFrame(0f, new Vector3(0f, 0f, 0f), scaleCurve);
                    offsetAnimation.InsertKeyFrame(1f, targetOffset, scaleCurve);
                    offsetAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                    var scaleAnimation = compositor.CreateVector3KeyFrameAnimation();
                    scaleAnimation.InsertKeyFrame(0f, new Vector3(1f, 1f, 1f), scaleCurve);
                    scaleAnimation.InsertKeyFrame(1f, targetScale, scaleCurve);
                    scaleAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                    scaleVisual.StartAnimation("Offset", offsetAnimation);
                    scaleVisual.StartAnimation("Scale", scaleAnimation);
                }

                batch.Completed += (s, e) =>
                {
                };
                batch.End();
            }
            catch (Exception ex)
            {
                Loger.error($"hide_fade_pagestyle_disappear 动画失败: {ex}");
            }
        }
        /// <summary>
        /// 隐藏指定元素 - UWP XAML 版本
        /// 基于图片显示动画的反向逻辑实现
        /// </summary>
        /// <param name="ele">需要动画的XAML元素</param>
        /// <param name="dur">动画持续时间（毫秒）</param>
        private void hide_fade(UIElement ele, int dur)
        {
            // Fades the visual from opacity 1 to 0 while moving it from offset 0 to
            // media_offset_v. With dur 801, the element ends invisible and 10 units lower after
            // 801 ms. It stays there until show_fade resets it.
            if (ele == null) return;

            try
            {
                ElementCompositionPreview.SetIsTranslationEnabled(ele, true);
                var visual = ElementCompositionPreview.GetElementVisual(ele);
                var compositor = visual.Compositor;

                // 设置合成模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 清除之前的动画
                visual.StopAnimation("Opacity");
                // Stopping the running animations first lets a new fade start cleanly even if a
                // previous one is still in progress.
                visual.StopAnimation("Offset");

                // 初始状态：完全可见且位置正常
                visual.Offset = new Vector3(0f, 0f, 0f);

                // 创建与图片显示动画相同的动画曲线（async easing）
                var curve = compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.4f, 0f), // async 类型的控制点
                    new Vector2(0.6f, 1f)
                );

                // 透明度动画（与show_fade相反：1.0f → 0.0f）
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.InsertKeyFrame(0f, 1f, curve);  // 开始：完全可见
                opacityAnimation.InsertKeyFrame(1f, 0f, curve);  // 结束：完全透明
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                // 位置动画（与show_fade相反：0f → media_offset_v）
                var offsetAnimation = compositor.CreateVector3KeyFrameAnimation();
                offsetAnimation.InsertKeyFrame(0f, new Vector3(0f, 0f, 0f), curve);  // 开始：正常位置
                offsetAnimation.InsertKeyFrame(1f, new Vector3(0f, media_offset_v, 0f), curve);  // 结束：下移media_offset_v
                offsetAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                // 创建动画批次
                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 启动动画
                visual.StartAnimation("Opacity", opacityAnimation);
                visual.StartAnimation("Offset", offsetAnimation);

                batch.Completed += (s, e) =>
                {
                };
                batch.End();
            }
            catch (Exception ex)
            {
                Loger.error($"hide_fade动画失败: {ex}");
            }
        }

        /// <summary>
        /// 显示指定元素 - UWP XAML 版本
        /// 基于with_image_visible_load的动画逻辑实现
        /// </summary>
        /// <param name="ele">需要动画的XAML元素</param>
        /// <param name="dur">动画持续时间（毫秒）</param>
        private void show_fade(UIElement ele, int dur)
        {
            // Mirror of hide_fade. The visual starts at opacity 0 and offset media_offset_v, then
            // ends at opacity 1 and offset 0 after dur milliseconds.
            if (ele == null) return;

            try
            {
                ElementCompositionPreview.SetIsTranslationEnabled(ele, true);
                var visual = ElementCompositionPreview.GetElementVisual(ele);
                var compositor = visual.Compositor;

                // 设置合成模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 清除之前的动画
                visual.StopAnimation("Opacity");
                // Stopping a running hide_fade matters when the same element is both outgoing and
                // incoming, as when ScrollToItem reselects the current child.
                visual.StopAnimation("Offset");

                // 初始状态：透明且位置偏移
                visual.Offset = new Vector3(0f, media_offset_v, 0f);

                // 创建与with_image_visible_load相同的动画曲线（async easing）
                var curve = compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.4f, 0f), // async 类型的控制点
                    new Vector2(0.6f, 1f)
                );

                // 透明度动画（0% opacity: 0, 100% opacity: 1）
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.InsertKeyFrame(0f, 0f, curve);  // 开始：透明
                opacityAnimation.InsertKeyFrame(1f, 1f, curve);  // 结束：完全可见
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                // 位置动画（0% 下移media_offset_v，100% 回到原位）
                var offsetAnimation = compositor.CreateVector3KeyFrameAnimation();
                
                // The first keyframe repeats the start offset set just above, so no jump occurs
                // when the animation begins.
                offsetAnimation.InsertKeyFrame(0f, new Vector3(0f, media_offset_v, 0f));// 开始：下移media_offset_v
                offsetAnimation.InsertKeyFrame(1f, new Vector3(0f, 0f, 0f), curve);  // 结束：正常位置
                
                offsetAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                // 创建动画批次
                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 启动动画
                visual.StartAnimation("Opacity", opacityAnimation);
                visual.StartAnimation("Offset", offsetAnimation);

                batch.Completed += (s, e) =>
                {
                   
                };
                batch.End();
            }
            catch (Exception ex)
            {
                Loger.error($"show_fade动画失败: {ex}");
            }
        }


        /// <summary>
        /// Slides the element in from the left over dur milliseconds. XAML Visibility and Opacity
        /// are forced on first so the visual is not hidden by them.
        /// </summary>
        private void show_slide(UIElement ele, int dur)
        {
            if (ele == null) return;

            try
            {
                ele.Visibility = Visibility.Visible;
                ele.Opacity = 1d;// 先设置最终透明度

                var visual = ElementCompositionPreview.GetElementVisual(ele);
                var compositor = visual.Compositor;

                // 设置合成模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 启用 CSS transform 兼容性（关键）
                ElementCompositionPreview.SetIsTranslationEnabled(ele, true);

                // 获取 ele 的 Width
                var width = ((ele as FrameworkElement).Width); // 假设 ele 是 FrameworkElement 类型

                // DataContext must be a uiitem_base. Otherwise this throws, and the error is
                // caught and logged with no animation.
                var left = ((ele as FrameworkElement).DataContext as uiitem_base).left;

                // Travel distance is width plus left, enough to start beyond the canvas's left
                // edge. For example, with Width 400 and left 50, Translation.X runs from -450 to
                // 0.
                width = width + left;

                // 停止已有动画（避免冲突）
                visual.StopAnimation("Translation.X");
                visual.StopAnimation("Translation");

                // 创建与前端匹配的贝塞尔曲线（进入动画）
                var easingEnter = compositor.CreateCubicBezierEasingFunction(
                    new System.Numerics.Vector2(0.25f, 0.1f),   // 控制点1
                    new System.Numerics.Vector2(0.25f, 1f)      // 控制点2
                );

                // 创建关键帧动画（横向位移）
                var translateXAnimation = compositor.CreateScalarKeyFrameAnimation();
                // Starts the element fully off to the left and eases it into its laid-out
                // position.
                translateXAnimation.InsertKeyFrame(0f, -(float)width, easingEnter);
                translateXAnimation.InsertKeyFrame(1f, 0f, easingEnter);
                translateXAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 启动动画（横向平移）
                visual.StartAnimation("Translation.X", translateXAnimation);

                batch.Completed += (s, e) =>
                {
                };
                batch.End();


            }
            catch (Exception ex)
            {
                Loger.error($"show_slide动画失败: {ex}");
            }
        }

        /// <summary>
        /// Reverse of show_slide. Translation.X goes from 0 to -(width + left), so the element ends
        /// off to the left while still Visible.
        /// </summary>
        private void hide_slide(UIElement ele, int dur)
        {
            if (ele == null) return;

            try
            {
                // The element stays visible during the slide, so the exit can be seen. Afterwards
                // it is still offset and is only reused through show_slide, which restarts from
                // the left.
                ele.Visibility = Visibility.Visible;
                ele.Opacity = 1d;// 先设置最终透明度

                var visual = ElementCompositionPreview.GetElementVisual(ele);
                var compositor = visual.Compositor;

                // 设置合成模式
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 启用 CSS transform 兼容性（关键）
                ElementCompositionPreview.SetIsTranslationEnabled(ele, true);

                // 获取 ele 的 Width
                var width = ((ele as FrameworkElement).Width); // 假设 ele 是 FrameworkElement 类型

                var left = ((ele as FrameworkElement).DataContext as uiitem_base).left;

                width = width + left;
                // 停止已有动画（避免冲突）
                visual.StopAnimation("Translation.X");
                visual.StopAnimation("Translation");

                // 创建与前端匹配的贝塞尔曲线（退出动画）
                var easingEnter = compositor.CreateCubicBezierEasingFunction(
                    new System.Numerics.Vector2(0.25f, 0.1f),   // 控制点1
                    new System.Numerics.Vector2(0.25f, 1f)      // 控制点2
                );

                // 创建关键帧动画（横向位移）
                var translateXAnimation = compositor.CreateScalarKeyFrameAnimation();
                translateXAnimation.InsertKeyFrame(0f, 0f, easingEnter);
                // Example: with Width 400 and left 50, the image ends at Translation.X -450.
                translateXAnimation.InsertKeyFrame(1f, -(float)width, easingEnter);
                translateXAnimation.Duration = TimeSpan.FromMilliseconds(dur);

                var batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 启动动画（横向平移）
                visual.StartAnimation("Translation.X", translateXAnimation);

                batch.Completed += (s, e) =>
                {
                };
                batch.End();


            }
            catch (Exception ex)
            {
                Loger.error($"hide_slide动画失败: {ex}");
            }
        }

        /// <summary>
        /// Static, so it is shared by every instance. It only covers the synchronous body of
        /// ScrollToItem, not the 801 ms animations, and a call made while it is set is dropped, not
        /// queued.
        /// </summary>
        static bool ScrollToItemGoing = false;
        /// <summary>
        /// 平滑滚动到指定项目，并显示对应的透视化图片
        /// </summary>
        /// <param name="p_uicode">目标项目的唯一标识符</param>
        internal void ScrollToItem(string p_uicode)
        {
            // A blank uicode leaves the current selection unchanged.
            if (string.IsNullOrWhiteSpace(p_uicode)) return;
            if (ScrollToItemGoing) return;

            try
            {
                // new_uicode is updated below before any lookup can fail, so a failed call still
                // moves the selection that the navigation methods step from.
                ScrollToItemGoing = true;
                // 更新当前活动项目的标识符
                new_uicode = p_uicode;


                // 查找目标项目的图片子项
                uiitem_base feitem_swp = find_item_img(new_uicode);


                //带特效播放mp4
                uiitem_base feitem_mp4 = curr_uiitem.ele_childs.FirstOrDefault(a => a.uicode == new_uicode);
                // An unknown uicode makes feitem_mp4 null and throws here, and a child with no
                // sub-items throws on ele_childs[0]. Either is caught and logged with no visual
                // change.
                string f = StaticTool.ValStr(feitem_mp4.ele_childs[0].file_path);




                // Indexer lookup: a path that load_view_dynamic skipped or never registered throws
                // KeyNotFoundException here.
                MediaPlayerElement ele_mp4_new = VideoIdx.mp4file_itemui_dict[f];
                // All videos are stopped before visibility changes. The new one is restarted by
                // the delayed Play at the end.
                VideoIdx.StopAllMp4();
                // Only the outgoing and incoming videos stay visible during the crossfade; every
                // other registered element is collapsed. If the same child is reselected, the
                // first branch matches, and show_fade later restarts its fade from opacity 0.
                foreach (MediaPlayerElement me_from_pool in VideoIdx.mp4file_itemui_dict.Values)
                {
                    if (me_from_pool == ele_mp4_curr)
                    {
                        me_from_pool.Visibility = Visibility.Visible;

                        continue;
                    }
                    else if (me_from_pool == ele_mp4_new)
                    {
                        me_from_pool.Visibility = Visibility.Visible;

                        // The incoming video's visual starts fully transparent so show_fade can raise
                        // its opacity from 0 to 1 without a one-frame flash.
                        me_from_pool.Opacity = 1d;
                        ElementCompositionPreview.GetElementVisual(me_from_pool).Opacity = 0f;
                        continue;
                    }
                    else
                    {
                        me_from_pool.Visibility = Visibility.Collapsed;
                    }
                }





                //透明度下降动画
                if (ele_mp4_curr != null)
                    hide_fade(ele_mp4_curr, 801);

                // The previous image slides out while the new image slides in.
                if (ele_img_curr != null)
                    hide_slide(ele_img_curr, 801);



                // 生成目标项目的图片并加载到UI控件
                Image img = (System.Linq.Enumerable.First(UI_INST_Uwp.uielement_uiitem_uicode_fe["img-lg-style-lt-1"])) as Image;
                // Two Image elements alternate. If the current image is the lt-1 element, lt-2 is
                // used; otherwise lt-1 is used, so the outgoing and incoming images never share an
                // element.
                if (ele_img_curr != null)
                {
                    uiitem_base ele_currpos = ele_img_curr.DataContext as uiitem_base;
                    if (ele_currpos.uicode == "img-lg-style-lt-1") img = (System.Linq.Enumerable.First(UI_INST_Uwp.uielement_uiitem_uicode_fe["img-lg-style-lt-2"])) as Image;
                    else img = (System.Linq.Enumerable.First(UI_INST_Uwp.uielement_uiitem_uicode_fe["img-lg-style-lt-1"])) as Image;

                }

                // feitem_swp is null when the entry has fewer than two children; no image is shown
                // then.
                if (feitem_swp != null)
                {
                    // The image bytes come from the second sub-item's file_path, which is found by
                    // find_item_img.
                    UI_INST_Uwp.ToBitmapImg_Static_Bytes_uwp(img, feitem_swp.file_path);
                    show_slide(img, 801);
                }


                //显示效果 mp4 - 淡入动画
                show_fade(ele_mp4_new, 801);

                // 更新当前显示效果的mp4
                ele_mp4_curr = ele_mp4_new;
                // Storing null means the next call skips hide_slide and starts again from the lt-1
                // image.
                ele_img_curr = feitem_swp != null ? img : null;

                // 在UI线程直接开始播放目标视频
                if (ele_mp4_new != null)
                {
                    // Play is deferred with delay argument 61, and only runs once a MediaPlayer
                    // and PlaybackSession exist.
                    StaticTool.begin_do_ui(this, () =>
                   {
                       if (ele_mp4_new?.MediaPlayer != null && ele_mp4_new.MediaPlayer.PlaybackSession != null)
                       {
                           ele_mp4_new.MediaPlayer.Play();
                       }
                   }, 61);
                }




            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            finally
            {
                // Cleared in finally so that an exception does not block every later ScrollToItem
                // call.
                ScrollToItemGoing = false;
            }



        }

        /// <summary>
        /// Returns the second sub-item of the child whose uicode matches. A child with [video,
        /// image] yields the image; a child with only [video] yields null, and so does a missing or
        /// unknown uicode.
        /// </summary>
        private uiitem_base find_item_img(string uicode)
        {
            if (string.IsNullOrWhiteSpace(uicode)) return null;
            if (curr_uiitem.ele_childs == null || curr_uiitem.ele_childs.Count == 0) return null;
            uiitem_base item = curr_uiitem.ele_childs.FirstOrDefault(a => { return a.uicode == uicode; });
            if (item == null) return null;
            if (item.ele_childs == null) return null;
            if (item.ele_childs.Count < 2) return null;

            return item.ele_childs[1];
        }


        internal void ScrollToTop()
        {
        }


        private void ScrollToPosition(double targetFrom, double targetOffset)
        {
        }
    }
}
