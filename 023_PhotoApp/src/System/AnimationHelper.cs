/*
 * Drives the WPF animations of the app's UI elements. A configured animation type is turned into a
 * Storyboard, usually one that animates a property of a pixel-shader effect from Shazzam.Shaders
 * placed on the element, and that storyboard is then started, tracked and cleaned up.
 * apply_animation_for_ui is the main path: it finds the previous view, asks GetAnimation for a
 * storyboard and starts it. On completion it restores the element's first recorded effect, settles
 * visibility and runs follow-up events and a callback. GetAnimation caches one effect per
 * animation type and element, and hands key-frame construction to get_storyboard_shader. Static
 * dictionaries, partly guarded by two lock objects, carry shared state between calls.
 */
using PhotoApp.Enums;
using PhotoApp.Models;
using Shazzam.Shaders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Effect = System.Windows.Media.Effects.Effect;
using Point = System.Windows.Point;

namespace System
{
    /// <summary>
    /// Static, so all state lives in the dictionaries at the end of the class and is shared by
    /// every caller in the process. Effects, storyboards and elements are WPF dependency objects
    /// tied to the UI thread. The Do_Local_Animation_* methods marshal onto
    /// Application.Current.Dispatcher themselves. Every other member that touches them must be
    /// called on that thread.
    /// </summary>
    public static class AnimationHelper
    {
        //启动动态效果
        public static void apply_animation_for_ui(param_info pinfo, UIElement uc_new, List<condition_event_info> event_after_done = null, Action callback = null, bool old_view_null = false, string param_text = "")
        {
            // Runs one configured animation on uc_new and reports its end. event_after_done goes
            // to UI_INST.do_events, and callback is invoked either at once (type None, or no
            // storyboard) or from the Completed handler attached below. old_view_null skips the
            // search for a previous view, so transition shaders then sample uc_new itself.
            // param_text is passed to GetAnimation, where it names a local storyboard or carries
            // Local_LocX offsets.
            Storyboard storyboard;
            int ele_hashcode;
            // Visibility changes go to the container returned here. The effect, the storyboard and
            // the tracking dictionaries all use uc_new. The two may be different objects, so a
            // maintainer changing visibility logic must keep using uc_new_container for it.
            var uc_new_container = UI_INST.try_get_container(uc_new);//可能会被替换
            var effect_get = pinfo.animation_type;
            // The None type finishes synchronously. The after-animation visibility rule is
            // applied, follow-up events run and the callback fires before returning, so callers
            // see the same completion order whether or not anything animated. Nothing is written
            // to the tracking dictionaries on this path, and the container is not forced Visible
            // first.
            if (effect_get == ShaderEffectType.None)
            {
                set_visible_after_animation(uc_new_container, pinfo);
                // Follow-up events run before the callback on every completion path in this
                // method; keeping that order means a callback can rely on the linked events having
                // been dispatched already.
                UI_INST.do_events(event_after_done);
                callback?.Invoke();
                return;
            }

            // The element's hash code keys both ele_effect_init and ele_animation_going_dict. The
            // completion handler uses this stored value for the running flag and recomputes
            // uc_new.GetHashCode() for the effect lookup; both give the same key as long as the
            // element's hash code does not change between start and completion.
            ele_hashcode = uc_new.GetHashCode();
            // Only the first call for an element stores its Effect, so what is kept is the effect
            // the element had before this method first touched it. Later calls may find a shader
            // from an earlier run still attached; they never overwrite the stored value. The
            // completion handler always restores this first value, so repeated animations cannot
            // leave a shader behind as the element's baseline.
            lock (ele_effect_init_locker)
            {
                if (!ele_effect_init.ContainsKey(ele_hashcode))
                    ele_effect_init[ele_hashcode] = uc_new.Effect;
            }

            // going is true only while a storyboard started here for this element has not yet had
            // its completion handler clear the flag. It is read under animation_locker, the same
            // lock used when the flag is set and cleared.
            bool going = false;
            lock (animation_locker)
            {
                going = ele_animation_going_dict.ContainsKey(ele_hashcode) && ele_animation_going_dict[ele_hashcode];
            }
            // When the flag is set, the element id from its uiitem_base DataContext is written to
            // the log; execution then continues with the lines below.
            if (going)
            {
                // uc_new is cast to FrameworkElement here and again when the storyboard is
                // started, so it is expected to be one. A DataContext that is not a uiitem_base
                // gives a null id in the log text rather than an exception, thanks to the
                // null-conditional access.
                var item_id = (((uc_new as FrameworkElement)).DataContext as uiitem_base)?.id;
                Loger.ev($"※※※动画param_info:{pinfo.id}的目标元素(itemid:{item_id})正在执行动画，不同时处理其他动画，跳过");
            }

            // The container is shown before the storyboard begins so the effect is visible from
            // its first frame. Whether it stays visible is decided by set_visible_after_animation
            // when the animation ends; a hide animation therefore plays on a visible element and
            // only then disappears.
            uc_new_container.Visibility = Visibility.Visible; //动画开始时必须显示

            storyboard = null;
            // Milliseconds to seconds: an animation_dur_millsec of 800 gives 0.8, which
            // GetAnimation uses as the time of the last key frame. get_storyboard_shader sets
            // SpeedRatio 0.8 on each animation, so the run on screen lasts 0.8 / 0.8 = 1 second in
            // this example, not 0.8.
            var animation_dur_sec = (pinfo.animation_dur_millsec * 0.001);


            // ue_old is the element that transition shaders paint through a VisualBrush as the
            // outgoing image; it stays null when old_view_null is set, and GetAnimation then
            // substitutes uc_new.
            UIElement ue_old = null;
            if (!old_view_null)
            {
                // The old view is first looked up by pinfo.animation_viewold_code, converted with
                // StaticTool.ValStr. The key is tested in uielement_uiitem_uicode_item but the
                // element is read from uielement_uiitem_uicode_fe under the same key, so both
                // dictionaries are expected to hold that key together. An empty list there leaves
                // ue_old null and falls through to the page lookup.
                if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(StaticTool.ValStr(pinfo.animation_viewold_code))) //上一个页面动画， apply_animation_for_ui之后执行了 CleanAllUiElement才会有老数据
                {
                    ue_old = UI_INST.uielement_uiitem_uicode_fe[StaticTool.ValStr(pinfo.animation_viewold_code)].FirstOrDefault();//这个有可能是最后一个，画布页面本身的页面切换 如果是最后一个才走后面的逻辑 
                }
                // Fallback: the most recent entry of GlobalInfo.uipage_last whose hash code
                // differs from uc_new, so the new element is never picked as its own predecessor.
                // If every page matches or the list is empty, ue_old stays null.
                if (ue_old == null) ue_old = GlobalInfo.uipage_last.LastOrDefault(a => a.GetHashCode() != uc_new.GetHashCode());
            }
            // GetAnimation assigns the shader for this type to uc_new.Effect, except for Local,
            // Local_LocX and the two sharpen X/Y types. The storyboard it returns has property
            // paths that start at the element rather than explicit targets, which is why Begin
            // below receives the element as containing object.
            storyboard = GetAnimation(uc_new, effect_get, animation_dur_sec, ue_old, param_text);
            // A null storyboard means the type is Local with a blank or unknown param_text, or a
            // type GetAnimation has no case for. Completion is reported immediately so a chain
            // waiting on this animation keeps moving. The running flag is not set on this path,
            // and the container gets its after-animation visibility right away.
            if (storyboard == null)
            {
                Loger.ev($"※※※动画param_info:{pinfo.id}初始化失败，可能不存在该动画，跳过");
                set_visible_after_animation(uc_new_container, pinfo); //动画完成时才隐藏
                UI_INST.do_events(event_after_done);
                callback?.Invoke(); //异常时立即触发  否则可能不触发了
            }
            else
            {
                // Stopping first ends any earlier run of the same storyboard object. This matters
                // for Local storyboards, which come from the shared key_storyboard_local_dict and
                // may still be running from a previous call.
                storyboard.Stop();
                var fe = uc_new as FrameworkElement;
                // A frozen storyboard cannot take event handlers, so none is attached for one. In
                // that case this method never invokes callback or event_after_done for it, and the
                // element's running flag set below is not cleared here.
                if (!storyboard.IsFrozen)
                {
                    // The handler is declared before it is assigned so the lambda can refer to
                    // itself and unsubscribe on its first run. A storyboard object reused by later
                    // calls, as cached Local storyboards are, therefore never replays an older
                    // call's callback or restores an older container.
                    EventHandler on_completed = null;
                    on_completed = new EventHandler((a, b) =>
                    {
                        storyboard.Completed -= on_completed;
                        storyboard.Stop();//动画完成时再次停止动画
                        // Flipping the entry to true pairs with the false written when the
                        // storyboard started. A storyboard whose entry is still false has begun
                        // but its completion handler has not yet run.
                        animation_stop_dict[storyboard] = true;
                        // Visibility is settled only after the last frame, so a hide animation
                        // plays out fully before the container is hidden.
                        set_visible_after_animation(uc_new_container, pinfo); //动画完成时才隐藏
                        // The effect restored is the one recorded for this element on its first
                        // animation, or null when nothing is recorded, which strips the shader
                        // GetAnimation attached. The shader instance itself stays cached in
                        // type_effect_dict for the next run of the same type on the same element.
                        Effect effect_init = null;
                        lock (ele_effect_init_locker)
                        {
                            if (ele_effect_init.ContainsKey(uc_new.GetHashCode())) effect_init = ele_effect_init[uc_new.GetHashCode()];
                        }
                        uc_new.Effect = effect_init; //清理动画附加的特效

                        // The flag is cleared under the same lock that set it, so the next call
                        // for this element reads it as idle.
                        lock (animation_locker)
                        {
                            ele_animation_going_dict[ele_hashcode] = false;
                        }
                        // Follow-up events and the callback run last, after visibility, effect and
                        // flags are settled, so anything they start on the same element finds it
                        // in its post-animation state.
                        UI_INST.do_events(event_after_done);
                        callback?.Invoke();
                    });
                    storyboard.Completed += on_completed;
                }

                // Begin with the element as containing object resolves the storyboard's target
                // paths against uc_new, and true makes the storyboard controllable, so it can
                // later be paused, resumed or stopped through calls that pass the same element.
                storyboard.Begin(fe, true);
                // fe_ani_dict and fe_item_dict keep the latest storyboard and DataContext item per
                // element. Entries are overwritten on every run and are not removed in this class,
                // and these two writes happen outside the lock.
                fe_ani_dict[fe] = storyboard;
                fe_item_dict[fe] = (((uc_new as FrameworkElement)).DataContext as uiitem_base);
                // The tracking entries are written after Begin. For a storyboard with non-zero
                // duration the Completed handler runs later on the dispatcher, so it finds these
                // entries in place and overwrites them.
                lock (animation_locker)
                {
                    ele_animation_going_dict[ele_hashcode] = true;
                    animation_stop_dict[storyboard] = false; //要监听 染法动画执行完成，但未触发执行完成回调的异常情况！ 导致拍照页面无法跳转的bug
                    // Reverse map from each started storyboard to its element, so a storyboard
                    // found in animation_stop_dict can be traced back to the element it runs on.
                    ele_animation_going_dict_ele[storyboard] = uc_new;
                }
            }
        }

        /// <summary>
        /// Plays the named storyboard from key_storyboard_local_dict on fe after making fe visible.
        /// The work is queued with Dispatcher.BeginInvoke, and the returned task completes once the
        /// queued action has run, not when the storyboard ends. A missing name raises
        /// KeyNotFoundException inside the action, which is caught and logged; fe is then left
        /// visible but unanimated.
        /// </summary>
        public static async Task Do_Local_Animation_Show(this FrameworkElement fe, string ani_name)
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    // Passing null removes animations applied directly to RenderTransform, so the
                    // transform object can be replaced below without an old animation still
                    // driving the property.
                    fe.BeginAnimation(UIElement.RenderTransformProperty, null);
                    // The transform is rebuilt unless it is already a TransformGroup of exactly
                    // four children. The fixed order Scale, Skew, Rotate, Translate means a
                    // storyboard that addresses RenderTransform.Children by index finds the same
                    // kind of transform at each index on every element. A group with three or five
                    // children is discarded and replaced by four identity transforms, losing any
                    // values it held.
                    if (fe.RenderTransform == null || !(fe.RenderTransform is TransformGroup) || (fe.RenderTransform as TransformGroup).Children.Count != 4)
                    {
                        TransformGroup tg = new TransformGroup();
                        tg.Children.Add(new ScaleTransform());
                        tg.Children.Add(new SkewTransform());
                        tg.Children.Add(new RotateTransform());
                        tg.Children.Add(new TranslateTransform());
                        fe.RenderTransform = tg;
                    }
                    // Visibility is set before the storyboard lookup, so even a failed lookup
                    // leaves fe shown.
                    fe.Visibility = Visibility.Visible;
                    // The storyboard object is shared by every element that plays this name. Stop
                    // ends its previous run, and BeginStoryboard then applies it with fe as
                    // containing object, so paths without an explicit target resolve on fe.
                    var sb = key_storyboard_local_dict[ani_name];
                    sb.Stop();
                    fe.BeginStoryboard(sb);
                }
                catch (Exception ex) { Loger.error(ex); }
            }));
        }
        /// <summary>
        /// Same steps as Do_Local_Animation_Show but through Dispatcher.Invoke, so the caller
        /// blocks until fe is visible and the storyboard has begun. Called on the UI thread it runs
        /// the action directly; called from another thread it waits until the UI thread has
        /// executed it.
        /// </summary>
        public static void Do_Local_Animation_Show_Invoke(this FrameworkElement fe, string ani_name)
        {
            Application.Current.Dispatcher.Invoke(new Action(() => {
                try
                {
                    fe.BeginAnimation(UIElement.RenderTransformProperty, null);
                    if (fe.RenderTransform == null || !(fe.RenderTransform is TransformGroup) || (fe.RenderTransform as TransformGroup).Children.Count != 4)
                    {
                        TransformGroup tg = new TransformGroup();
                        tg.Children.Add(new ScaleTransform());
                        tg.Children.Add(new SkewTransform());
                        tg.Children.Add(new RotateTransform());
                        tg.Children.Add(new TranslateTransform());
                        fe.RenderTransform = tg;
                    }
                    fe.Visibility = Visibility.Visible;
                    var sb = key_storyboard_local_dict[ani_name];
                    sb.Stop();
                    fe.BeginStoryboard(sb);
                }
                catch (Exception ex) { Loger.error(ex); }
            }));
        }
        /// <summary>
        /// Plays the named storyboard on fe and hides fe after a fixed delay. Unlike the show
        /// variants it does not change Visibility before starting. The hide is not tied to the
        /// storyboard's length: a DispatcherTimer fires once after 500 ms, whatever the
        /// storyboard's duration. The returned task completes when the action is queued and run,
        /// not when fe is hidden.
        /// </summary>
        public static async Task Do_Local_Animation_Hide(this FrameworkElement fe, string ani_name, Action callback = null)
        {
            await Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                try
                {
                    // Clears direct RenderTransform animations and normalises the transform group
                    // exactly as the show variants do, so a hide storyboard sees the same
                    // four-child layout as the show storyboard that preceded it.
                    fe.BeginAnimation(UIElement.RenderTransformProperty, null);
                    if (fe.RenderTransform == null || !(fe.RenderTransform is TransformGroup) || (fe.RenderTransform as TransformGroup).Children.Count != 4)
                    {
                        TransformGroup tg = new TransformGroup();
                        tg.Children.Add(new ScaleTransform());
                        tg.Children.Add(new SkewTransform());
                        tg.Children.Add(new RotateTransform());
                        tg.Children.Add(new TranslateTransform());
                        fe.RenderTransform = tg;
                    }
                    var sb = key_storyboard_local_dict[ani_name];
                    sb.Stop();
                    fe.BeginStoryboard(sb);
                    // The timer is created inside the dispatcher action, so it ticks on the UI
                    // thread and its handler may set Visibility directly. Tag holds fe for the
                    // timer's lifetime. If an exception is thrown before Start, the timer never
                    // starts, fe is not hidden and callback is not invoked.
                    DispatcherTimer timer = new DispatcherTimer();
                    timer.Tag = fe;
                    timer.Interval = TimeSpan.FromMilliseconds(500);
                    // The handler stops the timer on its first tick, so Hidden is applied and
                    // callback invoked once. A 300 ms storyboard has been finished for 200 ms by
                    // then, while a 2 s storyboard is still running when fe is hidden.
                    timer.Tick += new EventHandler((a, b) => {
                        fe.Visibility = Visibility.Hidden;
                        timer.Stop();
                        callback?.Invoke();
                    });
                    timer.Start();
                }
                catch (Exception ex) { Loger.error(ex); }
            }));
        }

        /// <summary>
        /// Handler for a storyboard's time changes. The sender may be the Storyboard or its Clock,
        /// so the Clock's Timeline is the fallback. It sets FillBehavior.Stop, under which animated
        /// values are released when the active period ends instead of holding the last key frame.
        /// </summary>
        private static void Storyboard_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            Storyboard storyboard = sender as Storyboard;
            if (storyboard == null) storyboard = (Storyboard)((Clock)sender).Timeline;
            if (storyboard == null) return;
            storyboard.FillBehavior = FillBehavior.Stop;
        }
        /// <summary>
        /// Same as the handler above but hooked to state changes; either way the storyboard's
        /// FillBehavior ends up Stop.
        /// </summary>
        private static void Storyboard_CurrentStateInvalidated(object sender, EventArgs e)
        {
            Storyboard storyboard = sender as Storyboard;
            if (storyboard == null) storyboard = (Storyboard)((Clock)sender).Timeline;
            if (storyboard == null) return;
            storyboard.FillBehavior = FillBehavior.Stop;
        }

        /// <summary>
        /// Applies pinfo.visible_after_event to the container once an animation is over. False sets
        /// Hidden, which, unlike Collapsed, keeps the element's layout slot so neighbours do not
        /// move. True leaves Visibility as it is: after a started storyboard that is Visible,
        /// because apply_animation_for_ui showed the container first; on the None path it keeps
        /// whatever state it had.
        /// </summary>
        private static void set_visible_after_animation(FrameworkElement uc_new_container, param_info pinfo)
        {
            if (pinfo.visible_after_event == false)
            {
                uc_new_container.Visibility = Visibility.Hidden; //动画完成时才隐藏
            }
            else if (pinfo.visible_after_event == true)
            {
                return; //不主动设置可见  否则背景联动 有bug
            }
        }

        /// <summary>
        /// A lighter variant of apply_animation_for_ui. The caller supplies the old element, and
        /// nothing is written to ele_effect_init, ele_animation_going_dict or animation_stop_dict.
        /// It records the element's effect at call time and restores that value on completion. For
        /// type None it returns without invoking callback, unlike apply_animation_for_ui.
        /// </summary>
        public static void apply_animation_for_ui_withoutitem(param_info pinfo, UIElement uc_new, UIElement uc_old = null, Action callback = null)
        {
            var effect_get = pinfo.animation_type;
            if (effect_get == ShaderEffectType.None) return;

            // Captured before GetAnimation replaces uc_new.Effect with a shader. If an earlier
            // animation on this element is still running, the value captured is that run's shader
            // and is what gets restored here.
            var effect_old = uc_new.Effect;

            var uc_new_container = UI_INST.try_get_container(uc_new); //可能会被替换
            // The container is shown before the storyboard is built, so even when no storyboard is
            // produced it stays visible.
            uc_new_container.Visibility = Visibility.Visible; //动画开始时必须显示

            Storyboard storyboard = null;
            // Same conversion as in apply_animation_for_ui: 1500 ms gives 1.5 s for the last key
            // frame, about 1.875 s on screen at SpeedRatio 0.8.
            var animation_dur_sec = (pinfo.animation_dur_millsec * 0.001);

            // uc_old may be null, in which case GetAnimation paints uc_new as the old image.
            // param_text is not passed, so the Local type always yields null here, and Local_LocX
            // animates from and to the current Canvas.Left, a move of zero.
            storyboard = GetAnimation(uc_new, effect_get, animation_dur_sec, uc_old);
            if (storyboard == null)
            {
                // With no storyboard the callback runs at once; the container was already made
                // Visible above and stays so.
                callback?.Invoke(); //动画产生失败就直接退出，不再触发联动
            }
            else
            {
                //动画取值 from to 由动画对象自己取
                storyboard.Completed += new EventHandler((a, b) =>
                {
                    // Unlike set_visible_after_animation, true here sets Visible explicitly
                    // instead of leaving Visibility alone; false hides the container in both.
                    if (pinfo.visible_after_event == false)
                    {
                        uc_new_container.Visibility = Visibility.Hidden; //动画完成时才隐藏
                    }
                    else if (pinfo.visible_after_event == true)
                    {
                        uc_new_container.Visibility = Visibility.Visible;
                    }
                    uc_new.Effect = effect_old; //清理动画附加的特效
                    callback?.Invoke();
                });

                // Begin with the element as containing object but without the controllable flag.
                // The storyboard is recorded in fe_ani_dict and fe_item_dict like in
                // apply_animation_for_ui, but not in animation_stop_dict, and the Completed
                // handler here stays subscribed after it runs.
                storyboard.Begin((uc_new as FrameworkElement));
                fe_ani_dict[(uc_new as FrameworkElement)] = storyboard;
                fe_item_dict[(uc_new as FrameworkElement)] = (((uc_new as FrameworkElement)).DataContext as uiitem_base);
            }
        }
        /// <summary>
        /// Builds a Storyboard with one key-frame animation per parameter object. With useEffect,
        /// each property chain is prefixed with UIElement.EffectProperty, so [BlurAmountProperty]
        /// becomes [EffectProperty, BlurAmountProperty] and resolves to Effect.BlurAmount of the
        /// containing object given to Begin. The animations carry no target object; they rely on
        /// the containing object passed to Begin.
        /// </summary>
        public static Storyboard get_storyboard_shader(bool useEffect, params EffectParamBase[] ps)
        {
            Storyboard storyboard = new Storyboard();
            foreach (var p in ps)
            {
                if (useEffect)
                {
                    // First() needs a non-empty animateProperty. The check compares property
                    // names, so a chain that already starts with a property named Effect is left
                    // as is, and passing the same parameter object twice does not double the
                    // prefix.
                    var first = p.animateProperty.First();
                    if (first.Name != UIElement.EffectProperty.Name)
                    {
                        // The prefixed chain is written back into the parameter object, so the
                        // caller's EffectParamBase is changed by this call, not just the
                        // storyboard.
                        var lst = p.animateProperty.ToList();
                        lst.Insert(0, UIElement.EffectProperty);
                        p.animateProperty = lst.ToArray();
                    }
                }
                // The concrete parameter type selects the animation class, because key frames
                // carry typed values: Size, Point, and otherwise double. The final branch casts to
                // EffectParamDouble, so any other subtype leaves ed null and throws on first use.
                if (p is EffectParamSize)//集合类型不好转换
                {
                    var ep = p as EffectParamSize;
                    // SpeedRatio 0.8 stretches time by 1 / 0.8 = 1.25: key frames at 0 and 2
                    // seconds play over 2.5 seconds. AutoReverse doubles that to 5 seconds, and
                    // RepeatBehavior.Forever keeps the animation running, so the storyboard never
                    // raises Completed.
                    var anime = new SizeAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    // The path is built from indexed placeholders, one per chain entry: a chain of
                    // two gives "(0).(1)." and the trim removes the trailing dot. PropertyPath
                    // binds (0) and (1) to the first and second entries of animateProperty.
                    for (int i = 0; i < ep.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ep.animateProperty));
                    // One key frame per entry of secs, at secs[i] seconds with value vals[i]; vals
                    // must be at least as long as secs. Only the easing and liner speed types add
                    // frames, so any other value leaves the animation with no key frames.
                    for (int i = 0; i < ep.secs.Count(); i++)
                        if (ep.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingSizeKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i],
                            });
                        }
                        else if (ep.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearSizeKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i]
                            });
                        }
                    // The ease is attached only to the last key frame, which shapes the segment
                    // leading into it. With the two-frame parameters from GetAnimation that
                    // segment is the whole run, decelerating toward the final value with exponent
                    // 3. With easing, secs must not be empty, since the last frame is looked up by
                    // index.
                    if (ep.speedtype == speedtype.easing)
                    {
                        var func = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingSizeKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
                else if (p is EffectParamPoint)//集合类型不好转换
                {
                    // Point parameters, used by the LineReveal transitions to move LineOrigin, go
                    // through the same path, key-frame and easing steps as the Size branch.
                    var ep = p as EffectParamPoint;
                    var anime = new PointAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    for (int i = 0; i < ep.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ep.animateProperty));
                    for (int i = 0; i < ep.secs.Count(); i++)
                        if (ep.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingPointKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i],
                            });
                        }
                        else if (ep.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearPointKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i]
                            });
                        }
                    if (ep.speedtype == speedtype.easing)
                    {
                        var func = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingPointKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
                else
                {
                    // Double parameters are the common case: every shader type in GetAnimation
                    // except the InputSize and LineOrigin animations, plus Local_LocX, passes one.
                    var ed = p as EffectParamDouble;
                    var anime = new DoubleAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    for (int i = 0; i < ed.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ed.animateProperty));
                    for (int i = 0; i < ed.secs.Count(); i++)
                        if (ed.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingDoubleKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ed.secs[i])),
                                Value = ed.vals[i],
                            });
                        }
                        else if (ed.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearDoubleKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ed.secs[i])),
                                Value = ed.vals[i]
                            });
                        }
                    if (ed.speedtype == speedtype.easing)
                    {
                        // Only double animations take their easing mode from the parameter, which
                        // is how Pivot_Hide and Ripple_Hide get EaseIn, accelerating into the
                        // final value instead of settling into it; Size and Point animations
                        // always use EaseOut.
                        var func = new ExponentialEase() { EasingMode = ed.easing_mode, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingDoubleKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
            }
            // The storyboard is returned unstarted and unfrozen, so the caller can attach a
            // Completed handler before beginning it.
            return storyboard;
        }
        /// <summary>
        /// Same construction as get_storyboard_shader without the Effect prefix. Property chains
        /// are used as given, so they must start at a property of the containing object the
        /// storyboard is later begun with, such as Canvas.LeftProperty.
        /// </summary>
        public static Storyboard get_storyboard_normal(params EffectParamBase[] ps)
        {
            Storyboard storyboard = new Storyboard();
            foreach (var p in ps)
            {
                if (p is EffectParamSize)//集合类型不好转换
                {
                    var ep = p as EffectParamSize;
                    var anime = new SizeAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    for (int i = 0; i < ep.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ep.animateProperty));
                    for (int i = 0; i < ep.secs.Count(); i++)
                        if (ep.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingSizeKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i],
                            });
                        }
                        else if (ep.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearSizeKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i]
                            });
                        }
                    if (ep.speedtype == speedtype.easing)
                    {
                        var func = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingSizeKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
                else if (p is EffectParamPoint)//集合类型不好转换
                {
                    var ep = p as EffectParamPoint;
                    var anime = new PointAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    for (int i = 0; i < ep.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ep.animateProperty));
                    for (int i = 0; i < ep.secs.Count(); i++)
                        if (ep.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingPointKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i],
                            });
                        }
                        else if (ep.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearPointKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ep.secs[i])),
                                Value = ep.vals[i]
                            });
                        }
                    if (ep.speedtype == speedtype.easing)
                    {
                        var func = new ExponentialEase() { EasingMode = EasingMode.EaseOut, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingPointKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
                else
                {
                    var ed = p as EffectParamDouble;
                    var anime = new DoubleAnimationUsingKeyFrames() { SpeedRatio = 0.8, AutoReverse = p.auto_reverse, RepeatBehavior = p.repeat_behavior };
                    var path = "";
                    for (int i = 0; i < ed.animateProperty.Length; i++) path = path + "(" + i.ToString() + ").";
                    path = path.Trim('.');
                    anime.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(path, ed.animateProperty));
                    for (int i = 0; i < ed.secs.Count(); i++)
                        if (ed.speedtype == speedtype.easing)
                        {
                            anime.KeyFrames.Add(new EasingDoubleKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ed.secs[i])),
                                Value = ed.vals[i],
                            });
                        }
                        else if (ed.speedtype == speedtype.liner)
                        {
                            anime.KeyFrames.Add(new LinearDoubleKeyFrame()
                            {
                                KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(ed.secs[i])),
                                Value = ed.vals[i]
                            });
                        }
                    if (ed.speedtype == speedtype.easing)
                    {
                        var func = new ExponentialEase() { EasingMode = ed.easing_mode, Exponent = 3 };
                        (anime.KeyFrames[anime.KeyFrames.Count - 1] as EasingDoubleKeyFrame).EasingFunction = func;
                    }
                    storyboard.Children.Add(anime);
                }
            }
            return storyboard;
        }
        /// <summary>
        /// Maps an animation type to a storyboard for uc_new. For shader types it fetches or
        /// creates the effect cached under the type and element, assigns it to uc_new.Effect, and
        /// builds an animation of one effect property from time 0 to durSec. Local returns a named
        /// storyboard as is, Local_LocX animates Canvas.Left, and types with no case, None
        /// included, return null. The storyboard is returned unstarted.
        /// </summary>
        public static Storyboard GetAnimation(this UIElement uc_new, ShaderEffectType task_animation, double durSec, UIElement uc_old = null, string param_text = "")
        {
            Storyboard ret = null;

            // Transition shaders paint the old view through a VisualBrush; with no old element the
            // brush shows uc_new itself, so the transition blends the element with its own image.
            if (uc_old == null) uc_old = uc_new;

            // The cache key joins the type's hash code and the element's hash code with an
            // underscore, so each element keeps one effect instance per type. An existing entry is
            // reused unchanged, so the VisualBrush of the old element captured on the first run
            // stays in that effect on later runs with the same type and element.
            var key = task_animation.GetHashCode().ToString() + "_" + uc_new.GetHashCode().ToString();
            if (task_animation == ShaderEffectType.Local)
            {
                // Local returns the shared storyboard object from key_storyboard_local_dict
                // without touching Effect. A blank or unknown param_text returns null, which
                // apply_animation_for_ui treats as a failed animation and completes immediately.
                if (string.IsNullOrWhiteSpace(param_text) || !key_storyboard_local_dict.ContainsKey(param_text)) return null;
                var board = key_storyboard_local_dict[param_text];
                return board;
            }
            else if (task_animation == ShaderEffectType.Blur_DirectionalBlurEffect_Show)//方向模糊
            {
                // BlurAmount animates from 0.01 to 0 with Angle fixed at 0, so the element ends
                // unblurred. With durSec 1 the last key frame is reached after 1.25 s because of
                // SpeedRatio 0.8.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new DirectionalBlurEffect { Angle = 0, BlurAmount = 0.01 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0.01, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.DirectionalBlurEffect.BlurAmountProperty } }
                       );
                // Passing null to BeginAnimation removes any animation applied directly on uc_new
                // for this property; the storyboard built above is not affected. Each shader case
                // below ends with the same call for the property it animates.
                uc_new.BeginAnimation(Shazzam.Shaders.DirectionalBlurEffect.BlurAmountProperty, null); ;
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_Radius)//像素化-圆
            {
                // The disk radius shrinks from 10 to 1 while InputSize stays 1000 by 1000.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new GrowablePoissonDiskEffect { DiskRadius = 10, InputSize = new Size(1000, 1000) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 10, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.GrowablePoissonDiskEffect.DiskRadiusProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.DiskRadiusProperty, null); ;
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeX)//变量放大至图片大小
            {
                // InputSize grows from 1 by 1000 to 1000 by 1000, so only the width changes during
                // the run; DiskRadius stays 1 and the effect is created with the starting size.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new GrowablePoissonDiskEffect { DiskRadius = 1, InputSize = new Size(1, 1000) }; //最小值
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamSize { secs = new double[] { 0, durSec }, vals = new Size[] { new Size(1, 1000), new Size(1000, 1000) }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeY)//变量-水平放大至图片大小
            {
                // Mirror of the previous case: the width stays 1000 and the height grows from 1 to
                // 1000.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new GrowablePoissonDiskEffect { DiskRadius = 1, InputSize = new Size(1000, 1) }; //最小值
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamSize { secs = new double[] { 0, durSec }, vals = new Size[] { new Size(1000, 1), new Size(1000, 1000) }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeX)//锐化-垂直
            {
                // These two sharpen types do not assign an effect, so their Effect-prefixed paths
                // resolve through whatever Effect uc_new carries when the storyboard starts.
                // Amount has key frames only in the last half second: for durSec 2 they sit at 1.5
                // s and 2 s; for durSec 0.3, Math.Max clamps the first one to 0.
                ret = get_storyboard_shader(true,
                       new EffectParamSize { secs = new double[] { 0, durSec }, vals = new Size[] { new Size(1, 1000), new Size(1000, 1000) }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.InputSizeProperty } },
                       new EffectParamDouble { secs = new double[] { Math.Max(0, durSec - 0.5), durSec }, vals = new double[] { 2, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.AmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeY)//锐化-水平
            {
                // Horizontal counterpart of the case above: InputSize grows from 1000 by 1 to 1000
                // by 1000, with the same late Amount drop from 2 to 0.
                ret = get_storyboard_shader(true,
                       new EffectParamSize { secs = new double[] { 0, durSec }, vals = new Size[] { new Size(1000, 1), new Size(1000, 1000) }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.InputSizeProperty } },
                       new EffectParamDouble { secs = new double[] { Math.Max(0, durSec - 0.5), durSec }, vals = new double[] { 2, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.AmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeXY)//锐化
            {
                // The XY case creates its SharpenEffect with Amount 2 and InputSize 1 by 1, the
                // starting values of both animations. The size grows to 1000 by 1000 over the
                // whole run while Amount holds 2 and then drops to 0 over the final half second.
                // It is the only case that clears two properties, one per animation.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new SharpenEffect { Amount = 2, InputSize = new Size(1, 1) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamSize { secs = new double[] { 0, durSec }, vals = new Size[] { new Size(1, 1), new Size(1000, 1000) }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.InputSizeProperty } },
                       new EffectParamDouble { secs = new double[] { Math.Max(0, durSec - 0.5), durSec }, vals = new double[] { 2, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SharpenEffect.AmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.InputSizeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Show_BlurAmount)//缩放模糊-应用
            {
                // BlurAmount 0.2 to 0 around the centre (0.5, 0.5): the element starts blurred and
                // ends sharp.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0.2 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0.2, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Hide_BlurAmount)//缩放模糊-取消
            {
                // Reverse of the case above: the effect is created with BlurAmount 0 and the
                // animation raises it to 0.2, ending blurred.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 0.2 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty, null);
            }

            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_BloomIntensity)//光晕-取消
            {
                // BloomIntensity rises from 0 to 1 on an effect with default settings.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BloomEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BloomEffect.BloomIntensityProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_BloomIntensity)//光晕-应用
            {
                // Both key frames are 0, so BloomIntensity holds 0 for the whole duration; the
                // storyboard still runs for durSec × 1.25 before Completed fires.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BloomEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BloomEffect.BloomIntensityProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Blink_BaseIntensity)//光晕-柔焦-取消
            {
                // AutoReverse with RepeatBehavior.Forever makes BaseIntensity swing from 0 to 1
                // and back without end. The storyboard never raises Completed, so in
                // apply_animation_for_ui the callback, follow-up events and effect restore do not
                // run for this type, and the element stays marked as running.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BloomEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BloomEffect.BaseIntensityProperty }, auto_reverse = true, repeat_behavior = RepeatBehavior.Forever }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BaseIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_GrayToNormal)//光晕-柔焦-应用
            {
                // RepeatBehavior(1) is a single iteration, the same as the default:
                // BloomSaturation goes from 0 to 1 once and the storyboard then completes
                // normally.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BloomEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BloomEffect.BloomSaturationProperty }, repeat_behavior = new RepeatBehavior(1) }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomSaturationProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_NormalToGray)//光晕-柔焦-取消
            {
                // Saturation runs the other way, from 1 down to 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BloomEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BloomEffect.BloomSaturationProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomSaturationProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Show_BlackToNormal)//强光-（阈值1-0）-取消
            {
                // Threshold falls from 1 to 0; the Hide case below raises it from 0 to 1 on its
                // own cached effect.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BrightExtractEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BrightExtractEffect.ThresholdProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BrightExtractEffect.ThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Hide_NormalToBlack)//阈值（阈值1-0）应用
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BrightExtractEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BrightExtractEffect.ThresholdProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BrightExtractEffect.ThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Show)//颜色抠图白色
            {
                // The keyed color is Black. Show keeps Tolerance at 0 on both frames, while the
                // Hide case below raises it from 0 to 1.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ColorKeyAlphaEffect { ColorKey = Colors.Black };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Hide)//颜色抠图白色
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ColorKeyAlphaEffect { ColorKey = Colors.Black };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Show)//颜色抠图白色
            {
                // Tolerance goes from 1 to 0 on Show and from 0 to 1 on Hide, on an effect with
                // default settings.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ColorKeyAlphaBlackEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Hide)//颜色抠图白色
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ColorKeyAlphaBlackEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Show)//对比-亮度减小-取消
            {
                // Brightness goes from 0 to 1 and, through AutoReverse, back to 0, with Contrast
                // held at 1. With durSec 1 this plays for 2 × 1.25 = 2.5 s before Completed.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ContrastAdjustEffect() { Contrast = 1 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty }, auto_reverse = true }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToBlack)//对比-亮度减小
            {
                // Without reversing, Brightness ends at -1 here and at 1 in the ToWhite case
                // below; both start at 0 with Contrast 1.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ContrastAdjustEffect() { Contrast = 1 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, -1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty }, auto_reverse = false }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToWhite)//对比-亮度增加
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new ContrastAdjustEffect() { Contrast = 1 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty }, auto_reverse = false }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_BrightThreshold)//光线条纹-垂直
            {
                // The three light-streak types each loop one property from 1 to 0 and back forever
                // with linear frames: BrightThreshold here, then Scale and Attenuation. Like the
                // bloom blink, they never raise Completed.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new LightStreakEffect();
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.LightStreakEffect.BrightThresholdProperty }, auto_reverse = true, repeat_behavior = RepeatBehavior.Forever, speedtype = speedtype.liner }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.BrightThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Scale)//光线条纹-水平
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new LightStreakEffect();
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.LightStreakEffect.ScaleProperty }, auto_reverse = true, repeat_behavior = RepeatBehavior.Forever, speedtype = speedtype.liner }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.ScaleProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Attenuation)//光线条纹
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new LightStreakEffect();
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.LightStreakEffect.AttenuationProperty }, auto_reverse = true, repeat_behavior = RepeatBehavior.Forever, speedtype = speedtype.liner }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.AttenuationProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BandDensity)//复合条纹
            {
                // BandDensity falls from 150 to 0 with BandIntensity 0.5 and IsRightSideBand 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new BandsEffect() { BandIntensity = 0.5, IsRightSideBand = 0 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 150, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.BandsEffect.BandDensityProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.BandsEffect.BandDensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show)//像素化-偏置=1
            {
                // The tile count drops from 20 to 0 with BevelWidth 1.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new GlassTilesEffect() { BevelWidth = 1 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 20, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.GlassTilesEffect.TilesProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.GlassTilesEffect.TilesProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BevelWidth)//缩放=1
            {
                // Here Tiles stays at 5 and BevelWidth is reduced from 10 to 0; this type and the
                // one above cache separate GlassTilesEffect instances because the type is part of
                // the key.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new GlassTilesEffect() { Tiles = 5 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 10, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.GlassTilesEffect.BevelWidthProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.GlassTilesEffect.BevelWidthProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Magnifyy_Show_Circle)//放大
            {
                // Radius shrinks linearly from 1 to 0, with no easing on the last frame.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new MagnifyEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.MagnifyEffect.RadiusProperty }, speedtype = speedtype.liner }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.MagnifyEffect.RadiusProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Show)//褶皱，水平，右边
            {
                // FoldAmount goes from 1 to 0 on Show and from 0 to 1 on Hide.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PaperFoldEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Hide)//褶皱，水平，右边
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PaperFoldEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Show)//EaseOut
            {
                // With Edge 0.5, PivotAmount goes from 0.5 to 0 with EaseOut on Show, and from 0
                // to 0.5 with EaseIn on Hide.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PivotEffect() { Edge = 0.5 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0.5, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PivotEffect.PivotAmountProperty }, easing_mode = EasingMode.EaseOut }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PivotEffect.PivotAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Hide)//EaseIn
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PivotEffect() { Edge = 0.5 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 0.5 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PivotEffect.PivotAmountProperty }, easing_mode = EasingMode.EaseIn }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PivotEffect.PivotAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Show)//波浪-增强
            {
                // Amplitude goes from 0.1 to 0 on Show; the Hide case goes from 0 to 0.1 with
                // EaseIn.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new RippleEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0.1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.RippleEffect.AmplitudeProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.RippleEffect.AmplitudeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Hide)//波浪-减少
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new RippleEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 0.1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.RippleEffect.AmplitudeProperty }, easing_mode = EasingMode.EaseIn }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.RippleEffect.AmplitudeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Swirl_Show)//彩虹
            {
                // SpiralStrength unwinds from 20 to 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new SwirlEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 20, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.SwirlEffect.SpiralStrengthProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.SwirlEffect.SpiralStrengthProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_OldMovie_Show) //刮痕1?
            {
                // The noise sampler is a VisualBrush of the old element; ScratchAmount falls from
                // 1 to 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Shazzam.Shaders.OldMovieEffect { NoiseSampler = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.OldMovieEffect.ScratchAmountProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.OldMovieEffect.ScratchAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Hide_ToUp)//镜像-垂直
            {
                // RelativeHeight goes from 0 to 1 for Hide_ToUp and from 1 to 0 for Show_FromUp.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new MirrorAngleEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Show_FromUp)//镜像-上下
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new MirrorAngleEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Hide_Fade)//平移
            {
                // The old element is supplied as Texture1; Ratio goes from 0 to 1 for Hide and
                // from 1 to 0 for Show.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new MultiInput_ShiftEffect() { Texture1 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Show_Fade)//平移
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new MultiInput_ShiftEffect() { Texture1 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Show)//淡出
            {
                // Two-input transitions take the old view as Texture2 and drive Progress on a 0 to
                // 100 scale: Show runs 0 to 100 and Hide runs 100 to 0. The MostBright,
                // RadialBlur, Ripple, Saturate, SlideIn and later Transition_ types follow the
                // same pattern.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_FadeEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_FadeEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_FadeEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Hide) //淡出
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_FadeEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_FadeEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_FadeEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromUp)//渐变
            {
                // Progress stays at its initial 0 and the animation moves LineOrigin instead. With
                // LineNormal (0, 1) the origin travels from (1, -0.3) to (0, 1). Point key frames
                // always get EaseOut with exponent 3.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(0, 1),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05
                    };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamPoint { secs = new double[] { 0, durSec }, vals = new Point[] { 
                                                                                                 new Point(1,-0.3),
                                                                                                 new Point(0,1)
                }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp) //渐变
            {
                // Same line setup; the origin travels back from (1, 1) to (0, -0.3).
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(0, 1),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05
                    };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamPoint { secs = new double[] { 0, durSec }, vals = new Point[] {
                                                                                            new Point(1,1),
                                                                                            new Point(0,-0.3)

                }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft)//环形
            {
                // With LineNormal (1, 0) the line is vertical and the origin moves from (0, 1) to
                // (1.3, 0).
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(1, 0),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05
                    };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamPoint { secs = new double[] { 0, durSec }, vals = new Point[] {
                                                                                            new Point(0,1),
                                                                                            new Point(1.3,0)
                }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft) //环形
            {
                // Reverse horizontal sweep: the origin moves from (1, 1) to (-0.3, 1).
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(1, 0),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05
                    };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamPoint { secs = new double[] { 0, durSec }, vals = new Point[] {
                                                                                            new Point(1,1),
                                                                                            new Point(-0.3,1)

                }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Show)//最亮
            {
                // This type and Transition__MostBright_Show below create the same effect class
                // with the same values, but as different enum members they cache separate
                // instances.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Hide)//最亮
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Show)//径向模糊
            {
                // RadialBlur, like the other Progress transitions, rises from 0 to 100 on Show and
                // falls back on Hide.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RadialBlurEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Hide)//径向模糊
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RadialBlurEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Show)//波纹
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RippleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RippleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RippleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Hide) //波纹
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RippleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RippleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RippleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Show)//饱和
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SaturateEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Hide)//饱和
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SaturateEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft)//滑动
            {
                // SlideAmount sets the direction: (1, 0) and (-1, 0) for horizontal, (0, 1) and
                // (0, -1) for vertical. Only Show_FromLeft uses linear frames; the other slide
                // cases use the speed type the parameter object defaults to.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(1, 0) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty }, speedtype = speedtype.liner }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft)//滑动左右
            {
                // Hide_ToLeft shares SlideAmount (1, 0) with Show_FromLeft and differs only in
                // running Progress from 100 to 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(1, 0) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight)//滑动
            {
                // Show_FromRight and Hide_ToRight share SlideAmount (-1, 0) and differ in
                // direction of Progress.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(-1, 0) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight)//滑动左右
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(-1, 0) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }

            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom)//滑动下上
            {
                // Vertical pair: SlideAmount (0, 1) for both FromBottom and ToBottom.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, 1) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom)//滑动上下
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, 1) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToUp)//滑动
            {
                // SlideAmount (0, -1) is shared by Hide_ToUp and Show_FromUp.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, -1) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp)//滑动上下
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, -1) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Show)//像素平滑
            {
                // Unlike the Transition_ types, PixelateIn has no old-view texture and runs
                // Progress on a 0 to 1 scale.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PixelateInEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 1 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PixelateInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PixelateInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Hide)//像素平滑
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new PixelateInEffect() { };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 1, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.PixelateInEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.PixelateInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Show)//波浪
            {
                // The wave transition uses the standard Texture2 and Progress 0 to 100 pattern.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_WaveEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaveEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaveEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Hide)//波浪
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_WaveEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaveEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaveEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_SwirlEffect_Show)//转动闪烁
            {
                // TwistAmount is fixed at 30; this swirl transition has only a Show case, Progress
                // 0 to 100.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_SwirlEffect() { Texture2 = new VisualBrush(uc_old), TwistAmount = 30 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SwirlEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SwirlEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Show)//百叶窗
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_BlindsEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Hide)//百叶窗
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_BlindsEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Show)//溶解
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_BloodEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BloodEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BloodEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Hide)//溶解
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_BloodEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BloodEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BloodEffect.ProgressProperty, null);
            }

            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Show)//环形大-小
            {
                // Progress goes to 150 rather than 100.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CircleRevealEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 150 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Hide)//环形小-大
            {
                // The Hide case also sets FuzzyAmount 0.01 on the effect it creates. Show and Hide
                // are separate types with separate cache entries, so that setting does not carry
                // over to Show.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CircleRevealEffect() { Texture2 = new VisualBrush(uc_old), FuzzyAmount = 0.01 };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 150, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Show)//拨浪鼓
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CircleStretchEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Hide)//拨浪鼓
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CircleStretchEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Show)//正常碎片
            {
                // Crumble, LeastBright, MostBright, Pixelate, RadialWiggle, RotateCrumble and
                // Water all follow the Texture2 pattern: Show runs Progress 0 to 100 and Hide runs
                // 100 to 0.
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Hide)//反向碎片
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_CrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Show)//淡入，最暗
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LeastBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Hide) //淡出，最暗
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_LeastBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Show)//淡入，最亮
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Hide)//淡出
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Show)//像素平滑
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_PixelateEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Hide)//像素平滑
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_PixelateEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty, null);
            }

            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Show)//弯曲
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RadialWiggleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Hide)//弯曲
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RadialWiggleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Show)//碎片
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RotateCrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Hide)//碎片
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_RotateCrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Show)//水纹
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_WaterEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 0, 100 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaterEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaterEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Hide)//水纹
            {
                if (!type_effect_dict.ContainsKey(key))
                    type_effect_dict[key] = new Transition_WaterEffect() { Texture2 = new VisualBrush(uc_old) };
                uc_new.Effect = type_effect_dict[key];
                ret = get_storyboard_shader(true,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { 100, 0 }, animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaterEffect.ProgressProperty } }
                       );
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaterEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Local_LocX)//刮奖，震动
            {
                // Canvas.Left is read from uc_new and animated directly, without an effect.
                // param_text is "target" or "target,start": "120,80" animates from 80 to 120;
                // "120" animates from the current Left to 120; an empty param_text gives start and
                // end both equal to the current Left.
                double uc_left = Canvas.GetLeft(uc_new); // 所有控件left相等
                double uc_left_amount = uc_left;
                if (!string.IsNullOrWhiteSpace(param_text))
                {
                    // StaticTool.ValDb converts each part; Split always returns at least one
                    // element, so the first check passes whenever param_text is not blank.
                    var sp = param_text.Split(',');
                    if (sp.Length >= 1) uc_left_amount = StaticTool.ValDb(sp[0]);
                    if (sp.Length > 1) uc_left = StaticTool.ValDb(sp[1]);//不需要设置动画参数起始值
                }
                // useEffect false keeps the chain as [Canvas.LeftProperty], so the path resolves
                // on the element passed to Begin.
                ret = get_storyboard_shader(false,
                       new EffectParamDouble { secs = new double[] { 0, durSec }, vals = new double[] { uc_left, uc_left_amount }, animateProperty = new DependencyProperty[] { Canvas.LeftProperty } }
                       );
                uc_new.BeginAnimation(Canvas.LeftProperty, null);
            }

            // ret is still null here for Local_LocX only if the branch is not taken; for types
            // with no branch at all, including None, null is returned.
            return ret;
        }

        /// <summary>
        /// Returns a new effect set up like the one GetAnimation creates for the type, but without
        /// caching, without assigning it to uc_new and without any animation. Transition types wrap
        /// uc_old in a VisualBrush, so uc_old should be supplied for them. Types with no case, and
        /// the two sharpen X/Y types whose branches are empty, return null.
        /// </summary>
        public static Effect GetEffect(this UIElement uc_new, ShaderEffectType task_animation, double durSec, UIElement uc_old = null)
        {
            Effect ret = null;
            if (task_animation == ShaderEffectType.Blur_DirectionalBlurEffect_Show)//方向模糊
            {
                ret = new DirectionalBlurEffect { Angle = 0, BlurAmount = 0.01 };
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_Radius)//像素化-圆
            {
                ret = new GrowablePoissonDiskEffect { DiskRadius = 10, InputSize = new Size(1000, 1000) };
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeX)//变量放大至图片大小
            {
                ret = new GrowablePoissonDiskEffect { DiskRadius = 1, InputSize = new Size(1, 1000) }; //最小值
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeY)//变量-水平放大至图片大小
            {
                ret = new GrowablePoissonDiskEffect { DiskRadius = 1, InputSize = new Size(1000, 1) }; //最小值
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeX)//锐化-垂直
            {
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeY)//锐化-水平
            {
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeXY)//锐化
            {
                ret = new SharpenEffect { Amount = 2, InputSize = new Size(1, 1) };
            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Show_BlurAmount)//缩放模糊-应用
            {
                ret = new ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0.2 };
            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Hide_BlurAmount)//缩放模糊-取消
            {
                ret = new ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0 };
            }

            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_BloomIntensity)//光晕-取消
            {
                ret = new BloomEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_BloomIntensity)//光晕-应用
            {
                ret = new BloomEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Blink_BaseIntensity)//光晕-柔焦-取消
            {
                ret = new BloomEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_GrayToNormal)//光晕-柔焦-应用
            {
                ret = new BloomEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_NormalToGray)//光晕-柔焦-取消
            {
                ret = new BloomEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Show_BlackToNormal)//强光-（阈值1-0）-取消
            {
                ret = new BrightExtractEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Hide_NormalToBlack)//阈值（阈值1-0）应用
            {
                ret = new BrightExtractEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Show)//颜色抠图白色
            {
                ret = new ColorKeyAlphaEffect { ColorKey = Colors.Black };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Hide)//颜色抠图白色
            {
                ret = new ColorKeyAlphaEffect { ColorKey = Colors.Black };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Show)//颜色抠图白色
            {
                ret = new ColorKeyAlphaBlackEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Hide)//颜色抠图白色
            {
                ret = new ColorKeyAlphaBlackEffect() { };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Show)//对比-亮度减小-取消
            {
                ret = new ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToBlack)//对比-亮度减小
            {
                ret = new ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToWhite)//对比-亮度增加
            {
                ret = new ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_BrightThreshold)//光线条纹-垂直
            {
                ret = new LightStreakEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Scale)//光线条纹-水平
            {
                ret = new LightStreakEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Attenuation)//光线条纹
            {
                ret = new LightStreakEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BandDensity)//复合条纹
            {
                ret = new BandsEffect() { BandIntensity = 0.5, IsRightSideBand = 0 };
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show)//像素化-偏置=1
            {
                ret = new GlassTilesEffect() { BevelWidth = 1 };
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BevelWidth)//缩放=1
            {
                ret = new GlassTilesEffect() { Tiles = 5 };
            }
            else if (task_animation == ShaderEffectType.Distortion_Magnifyy_Show_Circle)//放大
            {
                ret = new MagnifyEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Show)//褶皱，水平，右边
            {
                ret = new PaperFoldEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Hide)//褶皱，水平，右边
            {
                ret = new PaperFoldEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Show)//EaseOut
            {
                ret = new PivotEffect() { Edge = 0.5 };
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Hide)//EaseIn
            {
                ret = new PivotEffect() { Edge = 0.5 };
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Show)//波浪-增强
            {
                ret = new RippleEffect() { };
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Hide)//波浪-减少
            {
                ret = new RippleEffect() { };
            }
            else if (task_animation == ShaderEffectType.Distortion_Swirl_Show)//彩虹
            {
                ret = new SwirlEffect() { };
            }
            else if (task_animation == ShaderEffectType.Distortion_OldMovie_Show) //刮痕1?
            {
                // The old element becomes the noise sampler, as in GetAnimation; here no
                // substitution happens, so a null uc_old is passed straight to the VisualBrush.
                ret = new OldMovieEffect { NoiseSampler = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Hide_ToUp)//镜像-垂直
            {
                ret = new MirrorAngleEffect() { };
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Show_FromUp)//镜像-上下
            {
                ret = new MirrorAngleEffect() { };
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Hide_Fade)//平移
            {
                ret = new MultiInput_ShiftEffect() { Texture1 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Show_Fade)//平移
            {
                ret = new MultiInput_ShiftEffect() { Texture1 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Show)//淡出
            {
                ret = new Transition_FadeEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Hide) //淡出
            {
                ret = new Transition_FadeEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromUp)//渐变
            {
                ret = new Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(0, 1),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp) //渐变
            {
                ret = new Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(0, 1),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft)//环形
            {
                ret = new Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(1, 0),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft) //环形
            {
                ret = new Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(1, 0),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Show)//最亮
            {
                ret = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Hide)//最亮
            {
                ret = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Show)//径向模糊
            {
                ret = new Transition_RadialBlurEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Hide)//径向模糊
            {
                ret = new Transition_RadialBlurEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Show)//波纹
            {
                ret = new Transition_RippleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Hide) //波纹
            {
                ret = new Transition_RippleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Show)//饱和
            {
                ret = new Transition_SaturateEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Hide)//饱和
            {
                ret = new Transition_SaturateEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft)//滑动
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(1, 0) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft)//滑动左右
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(1, 0) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight)//滑动
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(-1, 0) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight)//滑动左右
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(-1, 0) };
            }

            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom)//滑动下上
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, 1) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom)//滑动上下
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, 1) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToUp)//滑动
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, -1) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp)//滑动上下
            {
                ret = new Transition_SlideInEffect() { Texture2 = new VisualBrush(uc_old), SlideAmount = new Point(0, -1) };
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Show)//像素平滑
            {
                ret = new PixelateInEffect() { };
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Hide)//像素平滑
            {
                ret = new PixelateInEffect() { };
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Show)//波浪
            {
                ret = new Transition_WaveEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Hide)//波浪
            {
                ret = new Transition_WaveEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_SwirlEffect_Show)//转动闪烁
            {
                ret = new Transition_SwirlEffect() { Texture2 = new VisualBrush(uc_old), TwistAmount = 30 };
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Show)//百叶窗
            {
                ret = new Transition_BlindsEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Hide)//百叶窗
            {
                ret = new Transition_BlindsEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Show)//溶解
            {
                ret = new Transition_BloodEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Hide)//溶解
            {
                ret = new Transition_BloodEffect() { Texture2 = new VisualBrush(uc_old) };
            }

            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Show)//环形大-小
            {
                ret = new Transition_CircleRevealEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Hide)//环形小-大
            {
                // Only the Hide case sets FuzzyAmount 0.01, matching GetAnimation.
                ret = new Transition_CircleRevealEffect() { Texture2 = new VisualBrush(uc_old), FuzzyAmount = 0.01 };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Show)//拨浪鼓
            {
                ret = new Transition_CircleStretchEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Hide)//拨浪鼓
            {
                ret = new Transition_CircleStretchEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Show)//正常碎片
            {
                ret = new Transition_CrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Hide)//反向碎片
            {
                ret = new Transition_CrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Show)//淡入，最暗
            {
                ret = new Transition_LeastBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Hide) //淡出，最暗
            {
                ret = new Transition_LeastBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Show)//淡入，最亮
            {
                ret = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Hide)//淡出
            {
                ret = new Transition_MostBrightEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Show)//像素平滑
            {
                ret = new Transition_PixelateEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Hide)//像素平滑
            {
                ret = new Transition_PixelateEffect() { Texture2 = new VisualBrush(uc_old) };
            }

            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Show)//弯曲
            {
                ret = new Transition_RadialWiggleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Hide)//弯曲
            {
                ret = new Transition_RadialWiggleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Show)//碎片
            {
                ret = new Transition_RotateCrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Hide)//碎片
            {
                ret = new Transition_RotateCrumbleEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Show)//水纹
            {
                ret = new Transition_WaterEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Hide)//水纹
            {
                ret = new Transition_WaterEffect() { Texture2 = new VisualBrush(uc_old) };
            }
            // Each call creates a fresh instance, so two elements never share an effect returned
            // from here.
            return ret;
        }
        #region focus
        /// <summary>
        /// Starts a 2.5-second focus indicator on rect_focus and returns the new storyboard. The
        /// caller passes back the previous one on the next call so it is stopped before its
        /// replacement starts.
        /// </summary>
        internal static Storyboard StartFocusAnimation(Storyboard _focusStoryboard, System.Windows.Shapes.Rectangle rect_focus)
        {
            // Opacity and dash offset are reset first, so each run starts from a hidden, unshifted
            // outline even if a previous run was cut short.
            rect_focus.Opacity = 0;
            rect_focus.StrokeDashOffset = 0;
            if (_focusStoryboard != null)
            {
                _focusStoryboard.Stop();
                _focusStoryboard = null;
            }

            _focusStoryboard = new Storyboard();
            var da_opacity_loop = new DoubleAnimationUsingKeyFrames();
            // Discrete frames flip opacity: off at 0, on at 0.1, off at 0.3, on at 0.5, off at
            // 0.7, on at 0.9 s. The blink ends in the on state, matching the starting value of the
            // fade.
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0))));
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.1))));
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3))));
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.5))));
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(0, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.7))));
            da_opacity_loop.KeyFrames.Add(new DiscreteDoubleKeyFrame(1, KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.9))));

            // From 1 s the opacity fades from 1 to 0 over 1.5 s, ending at 2.5 s, when the stroke
            // animation also ends. PowerEase with power 2 and its default EaseOut mode makes the
            // fade fast at first and gentle at the end.
            var da_opacity_begin = new DoubleAnimation()
            {
                From = 1,
                To = 0,
                BeginTime = TimeSpan.FromSeconds(1),
                Duration = TimeSpan.FromSeconds(1.5)
            };

            // StrokeDashOffset goes from 0 to 10 over the whole 2.5 s, shifting a dashed stroke
            // along the outline while it blinks and fades.
            var da_stroke = new DoubleAnimation()
            {
                From = 0,
                To = 10,
                Duration = TimeSpan.FromSeconds(2.5)
            };

            // Targets are set on each animation, so Begin needs no containing object.
            Storyboard.SetTarget(da_opacity_loop, rect_focus);
            Storyboard.SetTargetProperty(da_opacity_loop, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTarget(da_opacity_begin, rect_focus);
            Storyboard.SetTargetProperty(da_opacity_begin, new PropertyPath(UIElement.OpacityProperty));
            da_opacity_begin.EasingFunction = new PowerEase() { Power = 2 };

            Storyboard.SetTarget(da_stroke, rect_focus);
            Storyboard.SetTargetProperty(da_stroke, new PropertyPath(System.Windows.Shapes.Shape.StrokeDashOffsetProperty));

            _focusStoryboard.Children.Add(da_opacity_loop);
            _focusStoryboard.Children.Add(da_opacity_begin);
            _focusStoryboard.Children.Add(da_stroke);
            // On completion opacity is set to 0 and the storyboard is stopped, leaving the
            // rectangle invisible once the animated values are released.
            _focusStoryboard.Completed += new EventHandler((s, e) =>
            {
                rect_focus.Opacity = 0;
                _focusStoryboard.Stop();
                _focusStoryboard = null;
            });

            _focusStoryboard.Begin();
            return _focusStoryboard;
        }
        #endregion

        # region 类变量
        /// <summary>
        /// Named storyboards for the Local type and the Do_Local_Animation_* methods. This class
        /// only reads them by key: a missing name gives null in GetAnimation and a logged exception
        /// in the local methods.
        /// </summary>
        public static Dictionary<string, Storyboard> key_storyboard_local_dict = new Dictionary<string, Storyboard>(); //本地自定义动画
        static Dictionary<int, UIElement> sb_ele_dict = new Dictionary<int, UIElement>();
        /// <summary>
        /// Keyed by element hash code. An entry is written once per element under
        /// ele_effect_init_locker and is not removed in this class, so an element's first recorded
        /// effect is what every later apply_animation_for_ui run restores.
        /// </summary>
        internal static Dictionary<int, Effect> ele_effect_init = new Dictionary<int, Effect>();//图片的初始特效 用于重置
        static object ele_effect_init_locker = new object();

        /// <summary>
        /// Guards ele_animation_going_dict and the tracking writes made when a storyboard starts
        /// and when its completion handler clears the running flag.
        /// </summary>
        static object animation_locker = new object();
        /// <summary>
        /// Element hash code to running flag: true from the start of a storyboard in
        /// apply_animation_for_ui until its completion handler runs; missing means the element was
        /// never animated there.
        /// </summary>
        internal static Dictionary<int, bool> ele_animation_going_dict = new Dictionary<int, bool>(); //使用controlid绑定动画 防止跨控件连续做动画时卡死
        /// <summary>
        /// Storyboard to finished flag: false when apply_animation_for_ui starts it, true once its
        /// completion handler has run.
        /// </summary>
        internal static Dictionary<Storyboard, bool> animation_stop_dict = new Dictionary<Storyboard, bool>(); //使用controlid绑定动画 防止跨控件连续做动画时卡死
        /// <summary>
        /// Storyboard to the element it was started on, the reverse of the hash-keyed maps above.
        /// </summary>
        internal static Dictionary<Storyboard, UIElement> ele_animation_going_dict_ele = new Dictionary<Storyboard, UIElement>(); //使用controlid绑定动画 防止跨控件连续做动画时卡死

        /// <summary>
        /// Latest storyboard started on each element by either apply method; written without a lock
        /// and overwritten on each run.
        /// </summary>
        internal static Dictionary<FrameworkElement, Storyboard> fe_ani_dict = new Dictionary<FrameworkElement, Storyboard>();//使用controlid绑定动画 防止跨控件连续做动画时卡死
        internal static Dictionary<FrameworkElement, uiitem_base> fe_item_dict = new Dictionary<FrameworkElement, uiitem_base>();//使用controlid绑定动画 防止跨控件连续做动画时卡死

        /// <summary>
        /// Effect cache for GetAnimation, keyed by the type hash and the element hash joined with
        /// an underscore. Entries are added but not removed in this class, so an element keeps its
        /// effect instances, and the old-view brushes inside them, across runs.
        /// </summary>
        private static Dictionary<string, Effect> type_effect_dict = new Dictionary<string, Effect>(); //暂时先让type绑定effect
        private static Dictionary<string, Storyboard> type_storyboard_dict = new Dictionary<string, Storyboard>(); //ps 保存动效特效时取 达到效果动态修改要求
        #endregion
    }

}
