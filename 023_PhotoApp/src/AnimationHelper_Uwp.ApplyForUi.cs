/*
 * Drives UI element animations through the Windows Composition layer of a XAML app.
 * apply_animation_for_ui is the entry point. A request whose animation type is None only applies
 * the final visibility and fires the follow-up events. Any other request is passed to GetAnimation
 * with a completion action. That action, dispatched back to the UI thread, applies visibility,
 * clears the element's in-progress flag, runs the queued events and then calls the caller's
 * callback. The static dictionaries are shared by every caller, and the in-progress flag is only
 * read or written under animation_locker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.UI.Composition;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media.Animation;
using Point = Windows.Foundation.Point;
using Rect = Windows.Foundation.Rect;
using Size = Windows.Foundation.Size;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        /// <summary>
        /// Default screen dimensions, 1080 wide by 1920 high, which hold until something assigns
        /// new values.
        /// </summary>
        public static int Screen_Curr_Width = 1080;
        public static int Screen_Curr_Height = 1920;
        /// <summary>
        /// Shared compositor used by both shake methods, which return without animating while it is
        /// null; the apply path instead takes the compositor from the element's own Visual.
        /// </summary>
        public static Compositor Compositor = null;
        //防止并发线程导致锁冲突
        static object ele_effect_init_locker = new object();
        /// <summary>
        /// Guards ele_animation_going_dict, because the flag is set here but cleared later from a
        /// dispatched UI callback.
        /// </summary>
        static object animation_locker = new object();
        //控制每一个元素完成动画前先不做新动画，防止arrange时候position恢复动画执行后为初始位置导致抖动；
        internal static Dictionary<int, bool> ele_animation_going_dict = new Dictionary<int, bool>();
        internal static Dictionary<Storyboard, bool> animation_stop_dict = new Dictionary<Storyboard, bool>();
        internal static Dictionary<Storyboard, UIElement> ele_animation_going_dict_ele = new Dictionary<Storyboard, UIElement>();
        internal static Dictionary<FrameworkElement, Visual> fe_ani_dict = new Dictionary<FrameworkElement, Visual>();
        /// <summary>
        /// Maps each animated element to its DataContext as uiitem_base, which is null when the
        /// DataContext is another type; a new animation of the same element overwrites the entry.
        /// </summary>
        internal static Dictionary<FrameworkElement, uiitem_base> fe_item_dict = new Dictionary<FrameworkElement, uiitem_base>();

        #region "a.Animation for Element 比暂时仅对uwp环境有效的动画方式"
        /// <summary>
        /// Stops every animation on the element's Visual through the Visual overload. When the
        /// element also has an entry in epho_effect_lst, Tool.EPhoAnimation is asked to stop its
        /// extra animations as well.
        /// </summary>
        public static void StopAnimationAll(this FrameworkElement fe)
        {
            Visual v = ElementCompositionPreview.GetElementVisual(fe);
            StopAnimationAll(v);
            if (epho_effect_lst.ContainsKey(fe))
                Tool.EPhoAnimation.StopAnimationAllExt(v, fe);
        }
        /// <summary>
        /// Passes the element together with its Visual, because the overload that restores the
        /// initial state needs both.
        /// </summary>
        public static void StopAnimationAll_And_BackToInitState(this FrameworkElement fe)
        {
            Visual v = ElementCompositionPreview.GetElementVisual(fe);
            StopAnimationAll_And_BackToInitState(v, fe);
        }
        /// <summary>
        /// Shortcut that the helpers below use to reach an element's composition Visual.
        /// </summary>
        public static Visual ToVisual(this FrameworkElement fe)
        {
            return ElementCompositionPreview.GetElementVisual(fe);
        }
        static Dictionary<string, CacheInitInfoBeforeAni> ele_offset_init_dict = new Dictionary<string, CacheInitInfoBeforeAni>();
        static bool set_init_before_animation = false;//根据动画策略判断是否需要重置：根据最终属性值重置|或者动画后赋值
        static bool stop_ani_after_animation_complete = false;//动画执行完毕后自动清除动画，控件回到初始状态|或保持最终动画状态，但不允许其他动画执行
        static bool backstate_after_animation_complete = true;//依赖于XAML动画或第三方骨、骼动画（每次换页面需要StopAnimationAll_And_BackToInitState）
        /// <summary>
        /// Parses "key:value" pairs separated by semicolons, trimming both parts. For example, "a:
        /// 1; b:2;c" yields a→"1" and b→"2"; "c" is dropped because it splits into one part, and
        /// "x:1:2" would be dropped because it splits into three. A later duplicate key overwrites
        /// an earlier one, and null or whitespace input gives an empty dictionary.
        /// </summary>
        private static Dictionary<string, string> get_keyvalue_lst(string str)
        {
            var keyvalues = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(str))
                return keyvalues;

            foreach (var kv in str.Split(';'))
            {
                var sp = kv.Split(':').Select(a => a.Trim()).ToArray();
                if (sp.Length == 2)
                {
                    keyvalues[sp[0]] = sp[1];
                }
            }
            return keyvalues;
        }
        /// <summary>
        /// Scales the element about its center, and optionally fades it, over dur milliseconds.
        /// Each center coordinate falls back from the Actual size to the set size to RenderSize
        /// whenever the earlier value is not positive. For example, ActualWidth 0 with Width 200
        /// gives center_x 100. An unset Width is NaN, which fails the &gt; 0 test, so it falls
        /// through to RenderSize.
        /// </summary>
        static void animation_scalecenter_to(FrameworkElement ele_scale, int dur, double from_scale, double from_opa, double to_scale, double to_opa, bool enable_opa = true)
        {
            if (ele_scale == null) return;
            try
            {
                var visual = ele_scale.ToVisual();
                float center_x = 0, center_y = 0;
                if (ele_scale.ActualWidth > 0)
                    center_x = (float)(ele_scale.ActualWidth / 2);
                else if (ele_scale.Width > 0)
                    center_x = (float)(ele_scale.Width / 2);
                else
                    center_x = (float)(ele_scale.RenderSize.Width / 2);
                if (ele_scale.ActualHeight > 0)
                    center_y = (float)(ele_scale.ActualHeight / 2);
                else if (ele_scale.Height > 0)
                    center_y = (float)(ele_scale.Height / 2);
                else
                    center_y = (float)(ele_scale.RenderSize.Height / 2);
                // Setting CenterPoint makes Scale grow and shrink from the middle rather than from
                // the top-left corner.
                visual.CenterPoint = new Vector3(center_x, center_y, 0);
                var compositor = visual.Compositor;
                // Animations started between here and End below belong to this batch.
                var scopedBatch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                if (ele_scale != null)
                {
                    ElementCompositionPreview.SetIsTranslationEnabled(ele_scale, true);
                    //获取FrameworkElement的Visual
                    var sprite = ElementCompositionPreview.GetElementVisual(ele_scale);
                    //设置Visual的穿透模式，不影响点击事件的穿透性
                    sprite.CompositeMode = CompositionCompositeMode.SourceOver;
                    //清除Scale、Opacity的动画
                    sprite.StopAnimation("Scale");            //缩放
                    // Running Scale and Opacity animations are stopped first, so the new key
                    // frames replace them instead of competing with them.
                    sprite.StopAnimation("Opacity");          //透明度
                    //获取动画的Curve
                    var easingFunction = compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

                    //创建Scale动画
                    var scaleAnim = compositor.CreateVector3KeyFrameAnimation();
                    // One factor drives both x and y, with Z held at 1. For example, from 0.8 to
                    // 1.0 grows the element uniformly from 80% to full size.
                    scaleAnim.InsertKeyFrame(0, new Vector3((float)from_scale, (float)from_scale, 1), easingFunction);
                    scaleAnim.InsertKeyFrame(1, new Vector3((float)to_scale, (float)to_scale, 1), easingFunction);
                    scaleAnim.Duration = TimeSpan.FromMilliseconds(dur);

                    //创建Opacity动画
                    var fadeAnim = compositor.CreateScalarKeyFrameAnimation();
                    fadeAnim.InsertKeyFrame(0, (float)from_opa, easingFunction);
                    fadeAnim.InsertKeyFrame(1, (float)to_opa, easingFunction);
                    fadeAnim.Duration = TimeSpan.FromMilliseconds(dur);

                    //开始动画
                    if (enable_opa)
                        sprite.StartAnimation("Opacity", fadeAnim);
                    // Scale always starts; when enable_opa is false, Opacity keeps whatever value
                    // it already had.
                    sprite.StartAnimation("Scale", scaleAnim);
                }
                scopedBatch.Completed += (s, e) =>
                {
                };

                scopedBatch.End();
            }
            catch (Exception ee)
            {
                // Any exception from the composition calls is logged and swallowed, so the caller
                // sees no error.
                Loger.error($"hide_fade_pagestyle_disappear 动画失败: {ee}");
            }
        }
        /// <summary>
        /// Moves the element's Offset and Scale from one pair of values to another, with an
        /// optional fade, all over dur milliseconds. No CenterPoint is set here, so scaling uses
        /// whatever CenterPoint the Visual already has.
        /// </summary>
        static void animation_rect_to(FrameworkElement ele_scale, int dur, double from_x, double from_y, double from_w, double from_h, double from_opa, double to_x, double to_y, double to_w, double to_h, double to_opa, bool enable_opa = true)
        {
            if (ele_scale == null) return;
            try
            {
                var visual = ele_scale.ToVisual();

                var compositor = visual.Compositor;

                var scopedBatch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                if (ele_scale != null)
                {
                    ElementCompositionPreview.SetIsTranslationEnabled(ele_scale, true);
                    //获取FrameworkElement的Visual
                    var sprite = ElementCompositionPreview.GetElementVisual(ele_scale);
                    //设置Visual的穿透模式，不影响点击事件的穿透性
                    sprite.CompositeMode = CompositionCompositeMode.SourceOver;
                    //清除Scale、Opacity的动画
                    sprite.StopAnimation("Scale");            //缩放
                    sprite.StopAnimation("Offset");
                    // Offset and Translation are stopped as well as Scale and Opacity, because
                    // this method drives position too.
                    sprite.StopAnimation("Translation");
                    sprite.StopAnimation("Opacity");          //透明度
                    //获取动画的Curve
                    var easingFunction = compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));


                    var from_offset = new Vector3((float)from_x, (float)from_y, 0);
                    // The width and height arguments become the components of a Scale vector, so
                    // they act as multipliers rather than pixel sizes: to_w 2 draws the element
                    // twice as wide.
                    var fromscale = new Vector3((float)from_w, (float)from_h, 1);
                    var to_offset = new Vector3((float)to_x, (float)to_y, 0);
                    var toscale = new Vector3((float)to_w, (float)to_h, 1);
                    //创建Offset动画
                    var offsetAnim = compositor.CreateVector3KeyFrameAnimation();
                    offsetAnim.InsertKeyFrame(0, from_offset, easingFunction);
                    offsetAnim.InsertKeyFrame(1, to_offset, easingFunction);
                    offsetAnim.Duration = TimeSpan.FromMilliseconds(dur);
                    //创建Scale动画
                    var sizeAnim = compositor.CreateVector3KeyFrameAnimation();
                    sizeAnim.InsertKeyFrame(0, fromscale, easingFunction);
                    sizeAnim.InsertKeyFrame(1, toscale, easingFunction);
                    sizeAnim.Duration = TimeSpan.FromMilliseconds(dur);

                    //创建Opacity动画
                    var fadeAnim = compositor.CreateScalarKeyFrameAnimation();
                    fadeAnim.InsertKeyFrame(0, (float)from_opa, easingFunction);
                    fadeAnim.InsertKeyFrame(1, (float)to_opa, easingFunction);
                    fadeAnim.Duration = TimeSpan.FromMilliseconds(dur);

                    //开始动画
                    if (enable_opa)
                        sprite.StartAnimation("Opacity", fadeAnim);
                    // Offset and Scale share the same duration and easing, so position and size
                    // move in step.
                    sprite.StartAnimation("Offset", offsetAnim);
                    sprite.StartAnimation("Scale", sizeAnim);
                }
                scopedBatch.Completed += (s, e) =>
                {
                };

                scopedBatch.End();
            }
            catch (Exception ee)
            {
                Loger.error($"hide_fade_pagestyle_disappear 动画失败: {ee}");
            }
        }
        /// <summary>
        /// Resolves the compositor from the element's own Visual and forwards the request, events
        /// and callback to the overload below.
        /// </summary>
        public static void apply_animation_for_ui(do_event_info d_info, UIElement uc_new, List<condition_event_info> event_after_done = null, Action callback = null, string param_text = "")
        {
            Visual visual = ElementCompositionPreview.GetElementVisual(uc_new);
            Compositor compositor = visual.Compositor;
            apply_animation_for_ui(compositor, d_info, uc_new, event_after_done, callback);
        }
        /// <summary>
        /// Runs one animation request for the element. The completion work is wrapped in an action
        /// that GetAnimation receives and is expected to call when the animation ends. The element
        /// is then recorded in fe_item_dict and flagged as animating.
        /// </summary>
        public static void apply_animation_for_ui(Compositor Compositor, do_event_info d_info, UIElement uc_new, List<condition_event_info> event_after_done = null, Action callback = null)
        {
            var pinfo = d_info.do_event_param;
            var uc_new_container = uc_new;
            var ani_type = pinfo.animation_type;
            // A do_animation event with type None needs no animation: final visibility, follow-up
            // events and callback all run synchronously, in that order.
            if (d_info.do_event == eventtype.do_animation && ani_type == ShaderEffectType.None)
            {
                set_visible_after_animation(uc_new_container as FrameworkElement, pinfo);
                UI_INST.do_events(event_after_done);
                callback?.Invoke();
            }
            else
            {
                // The in-progress flag is keyed by the element's hash code rather than by the
                // element reference.
                int ele_hashcode = uc_new.GetHashCode();
                bool going = false;
                lock (animation_locker)
                {
                    // The ContainsKey check makes an element that was never seen before read as
                    // not animating.
                    going = ele_animation_going_dict.ContainsKey(ele_hashcode) && ele_animation_going_dict[ele_hashcode];
                }
                if (going)
                {
                    // itemid is null when the DataContext is not a uiitem_base; it is only used in
                    // the log line.
                    var itemid = (uc_new as FrameworkElement).DataContext is uiitem_base ui_i ? ui_i.id : null;
                    Loger.ev("※※※动画param_info:" + pinfo.id + "的目标元素(itemid:" + itemid + ")正在执行动画，不同时处理其他动画，跳过");
                }


                //如果希望动画完成后可见：动画开始时强制可见
                if (pinfo.visible_after_event == true && uc_new_container.Visibility != Visibility.Visible)
                {
                    // When the element should end up visible but is not visible now, it is made
                    // Visible through a queued UI call, using the 100 argument that
                    // StaticTool.begin_do_ui takes, so the animation can be seen while it runs.
                    StaticTool.begin_do_ui(uc_new_container as FrameworkElement, () =>
                    {
                        uc_new_container.Visibility = Visibility.Visible;
                    }, 100, CoreDispatcherPriority.Normal);
                }
                // GetAnimation receives the completion action, the compositor, the request, the
                // element and the duration in milliseconds from the request parameters.
                GetAnimation(new Action(() =>
                {

                    // Completion is dispatched to the element's UI thread. Visibility is applied
                    // before the flag is cleared, and both happen before the follow-up events and
                    // the callback, so those handlers see the final visibility and a cleared flag.
                    StaticTool.begin_do_ui(uc_new_container as FrameworkElement, () =>
                    {
                        //动画结束后事件
                        set_visible_after_animation(uc_new_container as FrameworkElement, pinfo);
                        lock (animation_locker)
                        {
                            ele_animation_going_dict[ele_hashcode] = false;
                        }
                        UI_INST.do_events(event_after_done);
                        callback?.Invoke();
                    }, 0, CoreDispatcherPriority.Normal);


                }), Compositor, d_info, uc_new as FrameworkElement, pinfo.animation_dur_millsec);
                //记录动画过程中的fe，结束时候更新visibility
                var fe_new = (uc_new as FrameworkElement);

                // uc_new is treated as a FrameworkElement here and is used as the dictionary key.
                fe_item_dict[fe_new] = fe_new.DataContext as uiitem_base;



                lock (animation_locker)
                {
                    // Marks the element as animating; the completion action above sets the flag
                    // back to false.
                    ele_animation_going_dict[ele_hashcode] = true;
                }

            }
        }
        /// <summary>
        /// visible_after_event has three states. With false, the element is Collapsed and its
        /// uiitem_base model is marked not visible. With true, only the model is marked visible,
        /// because apply_animation_for_ui already forced Visibility at the start. When it is
        /// neither, the model is marked visible and Visibility is left as it is.
        /// </summary>
        private static void set_visible_after_animation(FrameworkElement uc_new_container, param_info pinfo)
        {
            if (pinfo.visible_after_event == false)
            {
                uc_new_container.Visibility = Visibility.Collapsed;
                if (uc_new_container.DataContext is uiitem_base um)
                {
                    um.visible = false;
                }
            }
            else if (pinfo.visible_after_event == true)
            {
                if (uc_new_container.DataContext is uiitem_base um)
                {
                    um.visible = true;
                }
            }
            else
            {
                // Neither true nor false: the element's Visibility is left alone, but a
                // uiitem_base model is still marked visible.
                if (uc_new_container.DataContext is uiitem_base um) um.visible = true;
            }
        }

        /// <summary>
        /// 播放左右摇摆的自定义动画
        /// </summary>
        /// <param name="element">要播放动画的UI元素</param>
        /// <param name="amplitude">摇摆幅度倍数（默认1倍）</param>
        /// <param name="durationSeconds">动画总时长（默认0.85秒）</param>
        public static void PlayShakeAnimation(this UIElement element,
            float amplitude = 1.0f,
            double durationSeconds = 0.85,
            Action animationCompleteCallback = null)
        {
            // The key frames sit at odd multiples of 1/17 of the duration: 1/17≈0.059, 3/17≈0.176,
            // up to 15/17≈0.882. With the default 0.85 s, the first swing peaks at 50 ms and each
            // later swing follows 100 ms after the previous one. The swings go left and right by
            // 30, 30, 30, 30, 20, 20, 10 and 10 pixels times amplitude, so amplitude 2 peaks 60 px
            // left first.
            try
            {
                // 安全性检查
                if (element == null || Compositor == null) return;

                //获取FrameworkElement的Visual
                var sprite = ElementCompositionPreview.GetElementVisual(element);
                // Returns quietly when the element yields no Visual.
                if (sprite == null) return;

                // 获取基础位置（保留原始Y轴和Z轴的位置）
                Vector3 baseOffset = sprite.Offset;

                // 创建关键帧动画（用于控制左右摇摆轨迹）
                var shakeAnimation = Compositor.CreateVector3KeyFrameAnimation();
                shakeAnimation.Duration = TimeSpan.FromSeconds(durationSeconds);

                // 创建两种缓动曲线：起点快→突然慢→突然快→再慢
                var fastToSlow = Compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.45f, 0.05f),  // 初始快
                    new Vector2(0.55f, 0.95f)); // 后段慢

                var slowToFast = Compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.25f, 0.46f),  // 初始慢
                    new Vector2(0.45f, 0.94f)); // 后段快

                // Every frame is built from the Offset read once at the start, so the shake
                // centers on where the element was at call time. The first frame has no easing and
                // the final frame returns exactly to that position.
                shakeAnimation.InsertKeyFrame(0.0f, new Vector3(baseOffset.X + 0, baseOffset.Y, baseOffset.Z));


                // 第1次摇摆（向左，幅度-30 * amplitude）
                shakeAnimation.InsertKeyFrame(0.059f,
                    new Vector3(baseOffset.X - 30 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第2次摇摆（向右）
                shakeAnimation.InsertKeyFrame(0.176f,
                    new Vector3(baseOffset.X + 30 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第3次摇摆（向左）
                shakeAnimation.InsertKeyFrame(0.294f,
                    new Vector3(baseOffset.X - 30 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第4次摇摆（向右）
                shakeAnimation.InsertKeyFrame(0.412f,
                    new Vector3(baseOffset.X + 30 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第5次摇摆（向左，幅度减小）
                shakeAnimation.InsertKeyFrame(0.529f,
                    new Vector3(baseOffset.X - 20 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第6次摇摆（向右，幅度减小）
                shakeAnimation.InsertKeyFrame(0.647f,
                    new Vector3(baseOffset.X + 20 * amplitude, baseOffset.Y, baseOffset.Z),
                    fastToSlow); // 初始快→后段慢

                // 第7次摇摆（向左，幅度最小）
                shakeAnimation.InsertKeyFrame(0.765f,
                    new Vector3(baseOffset.X - 10 * amplitude, baseOffset.Y, baseOffset.Z),
                    slowToFast); // 初始慢→后段快

                // 第8次摇摆（向右，幅度最小）
                shakeAnimation.InsertKeyFrame(0.882f,
                    new Vector3(baseOffset.X + 10 * amplitude, baseOffset.Y, baseOffset.Z),
                    slowToFast); // 初始慢→后段快

                // 最终回到中心（确保动画结束位置正确）
                shakeAnimation.InsertKeyFrame(1.0f,
                    new Vector3(baseOffset.X + 0, baseOffset.Y, baseOffset.Z),
                    slowToFast); // 初始慢→后段快

                // 3. 添加完成回调机制
                if (animationCompleteCallback != null)
                {
                    // 创建动画批处理器以监听完成事件
                    var batch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                    // The batch is created before StartAnimation and ended after it, so the shake
                    // is in its scope and Completed fires when the shake finishes. The callback
                    // runs only from that event.
                    batch.Completed += (sender, args) =>
                    {
                        // 动画完成后执行回调
                        animationCompleteCallback?.Invoke();
                    };

                    // 4. 应用动画到UI元素
                    sprite.StartAnimation("Offset", shakeAnimation);

                    // 5. 结束批处理以触发动画
                    batch.End();
                }
                else
                {
                    // 如果没有回调，则直接应用动画
                    sprite.StartAnimation("Offset", shakeAnimation);
                }

            }
            catch (Exception ex)
            {
                // On an exception the error is logged and the completion callback is never called.
                Loger.error(ex);
            }

            // 注意：此动画执行完成后会自动结束，UI元素位置固定在中心点（无需手动清除动画）
        }

        // 上下摇摆动画版本
        public static void PlayShakeAnimationVertical(this UIElement element,
            float amplitude = 1.0f,
            double durationSeconds = 0.85,
            Action animationCompleteCallback = null)
        {
            // Mirrors the horizontal shake on the Y axis, with the same timings, amplitudes and
            // easing curves. Negative Y moves the element up, because XAML's Y axis points down.
            try
            {
                // 安全性检查
                if (element == null || Compositor == null) return;

                //获取FrameworkElement的Visual
                var sprite = ElementCompositionPreview.GetElementVisual(element);
                if (sprite == null) return;


                // 获取基础位置（保留原始X轴和Z轴的位置）
                Vector3 baseOffset = sprite.Offset;

                // 创建关键帧动画（用于控制上下摇摆轨迹）
                var shakeAnimation = Compositor.CreateVector3KeyFrameAnimation();
                // With the default 0.85 s, the first upward peak is reached at about 50 ms (0.059
                // × 0.85).
                shakeAnimation.Duration = TimeSpan.FromSeconds(durationSeconds);

                // 创建两种缓动曲线：起点快→突然慢→突然快→再慢
                var fastToSlow = Compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.45f, 0.05f),  // 初始快
                    new Vector2(0.55f, 0.95f)); // 后段慢

                // The curve for the last three key frames, used as the swings shrink to 10 px and
                // return to center.
                var slowToFast = Compositor.CreateCubicBezierEasingFunction(
                    new Vector2(0.25f, 0.46f),  // 初始慢
                    new Vector2(0.45f, 0.94f)); // 后段快
                // 垂直方向关键帧插入
                shakeAnimation.InsertKeyFrame(0.0f,
                    new Vector3(baseOffset.X, baseOffset.Y + 0, baseOffset.Z));

                // 第1次上下摇摆
                shakeAnimation.InsertKeyFrame(0.059f,
                    new Vector3(baseOffset.X, baseOffset.Y - 30 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第2次返回
                shakeAnimation.InsertKeyFrame(0.176f,
                    new Vector3(baseOffset.X, baseOffset.Y + 30 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第3次摇摆
                shakeAnimation.InsertKeyFrame(0.294f,
                    new Vector3(baseOffset.X, baseOffset.Y - 30 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第4次返回
                shakeAnimation.InsertKeyFrame(0.412f,
                    new Vector3(baseOffset.X, baseOffset.Y + 30 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第5次摇摆
                shakeAnimation.InsertKeyFrame(0.529f,
                    new Vector3(baseOffset.X, baseOffset.Y - 20 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第6次摇摆
                shakeAnimation.InsertKeyFrame(0.647f,
                    new Vector3(baseOffset.X, baseOffset.Y + 20 * amplitude, baseOffset.Z),
                    fastToSlow);

                // 第7次摇摆
                shakeAnimation.InsertKeyFrame(0.765f,
                    new Vector3(baseOffset.X, baseOffset.Y - 10 * amplitude, baseOffset.Z),
                    slowToFast);

                // 第8次摇摆
                shakeAnimation.InsertKeyFrame(0.882f,
                    new Vector3(baseOffset.X, baseOffset.Y + 10 * amplitude, baseOffset.Z),
                    slowToFast);

                // 最终回到中心
                shakeAnimation.InsertKeyFrame(1.0f,
                    new Vector3(baseOffset.X, baseOffset.Y + 0, baseOffset.Z),
                    slowToFast);

                // 3. 添加完成回调机制
                if (animationCompleteCallback != null)
                {
                    // 创建动画批处理器以监听完成事件
                    var batch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                    // As in the horizontal version, the callback runs only when the batch
                    // completes, and only if a callback was supplied.
                    batch.Completed += (sender, args) =>
                    {
                        // 动画完成后执行回调
                        animationCompleteCallback?.Invoke();
                    };

                    // 4. 应用动画到UI元素
                    sprite.StartAnimation("Offset", shakeAnimation);

                    // 5. 结束批处理以触发动画
                    batch.End();
                }
                else
                {
                    // 如果没有回调，则直接应用动画
                    sprite.StartAnimation("Offset", shakeAnimation);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed shake never invokes the callback.
                Loger.error(ex);
            }

            // 注意：此动画执行完成后会自动结束，UI元素位置固定在中心点（无需手动清除动画）
        }
        #endregion
        /// <summary>
        /// Reads the explicit Width and Height, not the Actual sizes; either component is NaN when
        /// that dimension was never set.
        /// </summary>
        private static Vector2 get_ele_size(FrameworkElement ele)
        {
            return new Vector2((float)ele.Width, (float)ele.Height);
        }

        /// <summary>
        /// Elements listed here get the extra stop handling in StopAnimationAll; both the key and
        /// the value are FrameworkElements.
        /// </summary>
        static Dictionary<FrameworkElement, FrameworkElement> epho_effect_lst = new Dictionary<FrameworkElement, FrameworkElement>();
    }
}
