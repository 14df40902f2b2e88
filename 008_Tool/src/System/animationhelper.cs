/*
 * Builds and runs WPF storyboards that animate pixel-shader effect parameters, or Canvas.Left, on
 * a UI element to show it, hide it or blend it with another element.
 * apply_animation_for_ui_withoutitem is the driver. It reads the animation type and duration from
 * a param_info, asks GetAnimation for a storyboard and starts it. When the storyboard completes,
 * it sets visibility, puts back the element's earlier effect and runs the caller's callback.
 * GetAnimation has one branch per ShaderEffectType: it installs an effect on the element, cached
 * per type and element in a static dictionary, and describes keyframes as EffectParam objects.
 * get_storyboard_shader turns those objects into keyframe animations whose property paths run
 * through UIElement.Effect. GetEffect builds the same starting effects fresh, without animation or
 * caching.
 */
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using PhotoApp.Models;
using Shazzam.Shaders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using static System.AnimationHelper;

namespace System
{
    /// <summary>
    /// Static holder for the animation helpers and their process-wide caches; because it sits in
    /// the System namespace, the GetAnimation and GetEffect extension methods are visible on any
    /// UIElement in files that import System. All members touch WPF elements, effects and
    /// storyboards, so they must be called on the thread that owns those objects.
    /// </summary>
    public static class AnimationHelper
    {

        /// <summary>
        /// Handler shape for a timeline's CurrentTimeInvalidated event: it finds the storyboard
        /// behind the sender and switches it to FillBehavior.Stop, so values are dropped once its
        /// active period ends.
        /// </summary>
        private static void Storyboard_CurrentTimeInvalidated(object sender, EventArgs e)
        {
            // When the handler is attached directly to a Storyboard, sender is the storyboard
            // itself and the as-cast succeeds.
            var sb1 = sender as Storyboard;
            // When the event comes from a clock, sender is the Clock and its Timeline is cast back
            // to Storyboard; a sender that is neither a Storyboard nor a Clock, or a clock for a
            // non-storyboard timeline, makes this cast throw InvalidCastException rather than
            // reach the null check.
            if (sb1 == null) sb1 = (Storyboard)((Clock)sender).Timeline;
            if (sb1 == null) return;
            // FillBehavior.Stop makes the animated properties fall back to their base values when
            // the storyboard's active period ends, instead of holding the last keyframe value as
            // the default HoldEnd does.
            sb1.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;

        }
        /// <summary>
        /// Same resolution as the time handler, but for the CurrentStateInvalidated event, which is
        /// raised when the clock changes between active, filling and stopped states.
        /// </summary>
        private static void Storyboard_CurrentStateInvalidated(object sender, EventArgs e)
        {
            var sb = sender as Storyboard;

            // A Clock sender carries the storyboard as its Timeline; the explicit cast throws for
            // any other timeline type, so only storyboard clocks should be wired to this handler.
            if (sb == null) sb = (Storyboard)((Clock)sender).Timeline;
            if (sb == null) return;

            // After this, a storyboard that reaches its end no longer pins the element's
            // properties to the final frame values.
            sb.FillBehavior = System.Windows.Media.Animation.FillBehavior.Stop;
        }
        /// <summary>
        /// Applies the post-animation visibility rule from param_info to a container: a false flag
        /// hides it and a true flag leaves its current visibility untouched; unlike the completion
        /// handler in apply_animation_for_ui_withoutitem, this never sets Visible.
        /// </summary>
        static void set_visible_after_animation(System.Windows.FrameworkElement uc_new_container, param_info pinfo)
        {


            // Hidden keeps the element's layout slot, so surrounding layout does not shift when an
            // element is hidden after its animation.
            if (pinfo.visible_after_event == false)
            {
                uc_new_container.Visibility = System.Windows.Visibility.Hidden;

            }
            else if (pinfo.visible_after_event == true)
            {
                // A true flag returns without touching Visibility; the element stays as it was,
                // which after apply_animation_for_ui_withoutitem is Visible.
                return;
            }

        }
        /// <summary>
        /// Plays one animation described by pinfo on uc_new, optionally blending from uc_old, and
        /// invokes callback when it is done. The callback also runs right away when GetAnimation
        /// yields no storyboard, so callers can rely on it firing once for a non-None type that
        /// ends normally. None returns without calling back. uc_new is expected to be a
        /// FrameworkElement, because the storyboard is begun with it as the containing object and
        /// it is used as the dictionary key.
        /// </summary>
        public static void apply_animation_for_ui_withoutitem(param_info pinfo, System.Windows.UIElement uc_new, System.Windows.UIElement uc_old = null, Action callback = null)
        {
            //get animation include effect and storyboard
            var task_animation = pinfo.animation_type;

            // None means no animation at all; returning here skips both the visibility change and
            // the callback.
            if (task_animation == ShaderEffectType.None) return;
            // The element's current effect is captured before GetAnimation replaces it with a
            // shader effect, so the completion handler can put the original back; reading it after
            // the call would capture the animation effect instead.
            var effect_old = uc_new.Effect;
            var uc_new_container = uc_new;
            // The element is made visible before the storyboard starts so the shader has something
            // to render from the first frame; hide animations therefore begin from a visible
            // element.
            uc_new_container.Visibility = System.Windows.Visibility.Visible;
            Storyboard sbd = null;


            // param_info holds milliseconds and the keyframe builders take seconds, for example
            // 800 ms gives durSec 0.8; because every child animation runs at SpeedRatio 0.8, the
            // visible run is then 0.8 / 0.8 = 1 second.
            double durSec = pinfo.animation_dur_millsec * 0.001;
            // GetAnimation installs the effect on uc_new as a side effect and returns an unstarted
            // storyboard, or null for an unknown Local key or a type it has no branch for.
            sbd = uc_new.GetAnimation(task_animation, durSec, uc_old);
            if (sbd == null)
            {

                // No storyboard means nothing will raise Completed, so the callback is invoked
                // immediately to keep the caller's continuation going; the effect and visibility
                // changes made above stay as they are.
                callback?.Invoke();
                return;
            }
            // The completion handler must be attached before Begin so it is part of the run; for
            // storyboards that repeat forever Completed is never raised, so neither the effect
            // restore nor the callback happens for those.
            sbd.Completed += delegate (object sender, EventArgs e)
            {
                // visible_after_event decides the end state: false hides the element after a
                // hide-style animation, true keeps it shown after a show-style animation, and any
                // other value leaves visibility alone.
                if (pinfo.visible_after_event == false)
                {
                    uc_new_container.Visibility = System.Windows.Visibility.Hidden;
                }
                else if (pinfo.visible_after_event == true)
                {

                    uc_new_container.Visibility = System.Windows.Visibility.Visible;

                }
                else { }
                // Restoring the saved effect removes the animation shader so the element renders
                // normally again; the shader instance stays in the GetAnimation cache for the next
                // run.
                uc_new.Effect = effect_old;

                // The callback runs last, after visibility and effect are settled, so the caller
                // sees the final state.
                callback?.Invoke();
            };
            // Begin with the element as containing object makes the storyboard's indexed property
            // paths resolve against uc_new, which is what the "(0).(1)" paths from
            // get_storyboard_shader assume.
            sbd.Begin(uc_new as System.Windows.FrameworkElement);
            // Records the storyboard just started for this element; a later animation on the same
            // element overwrites the entry, and the entry remains after completion.
            fe_ani_dict[uc_new as System.Windows.FrameworkElement] = sbd;
        }
        /// <summary>
        /// Storyboards registered by name for the Local animation type; GetAnimation looks them up
        /// by param_text and returns the stored instance itself, and within this class the
        /// dictionary is only read.
        /// </summary>
        public static Dictionary<string, Storyboard> key_storyboard_local_dict = new Dictionary<string, Storyboard>();
        /// <summary>
        /// Converts parameter objects into one storyboard with one keyframe animation per
        /// parameter. With useEffect each property chain is prefixed with UIElement.Effect so the
        /// path reaches into the element's shader. Frames come from the paired secs and vals
        /// arrays, and easing is applied only to the last frame. Each parameter must have a
        /// non-empty animateProperty and be an EffectParamSize, EffectParamPoint or
        /// EffectParamDouble.
        /// </summary>
        public static Storyboard get_storyboard_shader(bool useEffect, params EffectParamBase[] ps)
        {




            // A fresh storyboard on every call, so callers may attach handlers or start it without
            // affecting earlier results.
            var sb = new Storyboard();
            // Parameters are processed in order and each adds exactly one child animation, so
            // passing two parameters animates two properties in parallel.
            foreach (var e in ps)
            {
                // Only shader animations need the Effect hop; plain element properties such as
                // Canvas.Left call this with useEffect false.
                if (useEffect)
                {
                    // The Name check makes the prefix step idempotent: a parameter object already
                    // starting with Effect is left alone. First() throws InvalidOperationException
                    // on an empty animateProperty array.
                    if (e.animateProperty.First().Name != UIElement.EffectProperty.Name)
                    {
                        // The prefixed array is written back into e.animateProperty, so the
                        // caller's parameter object is changed too; for example {
                        // BlurAmountProperty } becomes { EffectProperty, BlurAmountProperty }.
                        var tmpps = e.animateProperty.ToList();
                        tmpps.Insert(0, UIElement.EffectProperty);
                        e.animateProperty = tmpps.ToArray();
                    }
                }

                // The runtime class of the parameter picks the animation type; sizes need
                // SizeAnimationUsingKeyFrames because Size values cannot be interpolated by a
                // double animation.
                if (e is EffectParamSize)
                {
                    var p = e as EffectParamSize;
                    // SpeedRatio 0.8 slows every child, so a frame at t seconds is reached after t
                    // / 0.8 seconds of storyboard time: a last frame at 2 s ends at 2.5 s.
                    // AutoReverse doubles one cycle and RepeatBehavior repeats it, both copied
                    // from the parameter.
                    var an = new SizeAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };

                    // Builds an indexed path with one "(i)." per property and trims the trailing
                    // dot: two properties give "(0).(1).", trimmed to "(0).(1)", read as
                    // element.Effect.InputSize through the array passed to PropertyPath.
                    string prop_path = "";
                    var i = 0;
                    for (; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');

                    // The index order in the path must match the array order, which is why the
                    // Effect property was inserted at position 0. No Storyboard.Target is set; the
                    // path resolves against the containing object passed to Begin.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // secs and vals pair by index, so vals needs at least as many entries as secs,
                    // and extra vals are ignored; a speedtype that is neither easing nor liner
                    // adds no frames for this parameter.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        // Easing frames are used so the final segment can carry an easing function
                        // below; without one they interpolate linearly like linear frames.
                        if (p.speedtype == speedtype.easing)
                        {
                            var key = new EasingSizeKeyFrame();
                            // KeyTime is an absolute offset inside this animation, measured before
                            // SpeedRatio is applied; a frame at secs 0 fixes the starting value at
                            // the first tick.
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            // Linear frames move at a constant rate from the previous frame's
                            // value to this one and never get an easing function.
                            var key = new LinearSizeKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }

                    // Only the last frame is eased, which for the usual two-frame list { 0, durSec
                    // } shapes the whole run. An empty secs array would make Count - 1 equal -1
                    // and throw.
                    if (p.speedtype == speedtype.easing)
                    {
                        // ExponentialEase with exponent 3 and EaseOut changes fast at first and
                        // settles slowly onto the final size; for sizes the mode is fixed and
                        // ignores the parameter's easing_mode.
                        var easing = new ExponentialEase();
                        easing.EasingMode = EasingMode.EaseOut;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingSizeKeyFrame).EasingFunction = easing;
                    }
                    // Children of one storyboard start together, and the storyboard completes when
                    // its longest child, counting reversal and repeats, completes.
                    sb.Children.Add(an);
                }
                else if (e is EffectParamPoint)
                {
                    // Point parameters, such as the LineOrigin of the line-reveal transitions,
                    // animate both coordinates together along one keyframe track.
                    var p = e as EffectParamPoint;
                    // Same timing rules as the size branch: 0.8 speed, and reverse and repeat
                    // taken from the parameter.
                    var an = new PointAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };
                    string prop_path = "";
                    // Same indexed path construction; with the Effect prefix a single point
                    // property gives "(0).(1)".
                    for (var i = 0; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');


                    // The PropertyPath receives the possibly prefixed array, so the point property
                    // is looked up on the element's current Effect when the storyboard begins.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // Each frame places vals[i] at secs[i]; for points both X and Y interpolate
                    // independently between frames.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        // Easing point frames are created so the last one can receive the
                        // exponential ease below.
                        if (p.speedtype == speedtype.easing)
                        {
                            var key = new EasingPointKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            // Linear point frames give straight-line motion at constant speed
                            // between successive points.
                            var key = new LinearPointKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }


                    // As with sizes, the point ease is always EaseOut with exponent 3, whatever
                    // easing_mode the parameter carries.
                    if (p.speedtype == speedtype.easing)
                    {
                        var easing = new ExponentialEase();
                        easing.EasingMode = EasingMode.EaseOut;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingPointKeyFrame).EasingFunction = easing;
                    }
                    // The point animation joins the same storyboard, so mixing point, size and
                    // double parameters in one call runs them in parallel.
                    sb.Children.Add(an);
                }
                else
                {
                    // Any parameter that is not a size or a point is treated as a double
                    // parameter; a different subclass would leave p null and fail on the next
                    // property access.
                    var p = e as EffectParamDouble;
                    // Double animations drive most shader inputs here, such as Progress,
                    // BlurAmount and Tolerance; timing follows the same 0.8 speed and copied
                    // reverse and repeat settings.
                    var an = new DoubleAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };
                    string prop_path = "";
                    // A single property without the Effect prefix yields "(0)", which addresses a
                    // property of the element itself, as the Canvas.Left animation does.
                    for (var i = 0; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');


                    // The path is attached as Storyboard.TargetProperty on the animation, so this
                    // child works on whatever containing object the storyboard is begun with.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // The first frame is normally at 0 s; when it is later, as with the sharpen
                    // Amount frames, the animation first moves from the property's base value
                    // toward that first frame.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        if (p.speedtype == speedtype.easing)
                        {
                            // Easing double frames are used whenever speedtype is easing so the
                            // last one can take the configurable ease.
                            var key = new EasingDoubleKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            // Linear double frames make the value change at a constant rate, used
                            // by the blinking light-streak and slide-in branches that set
                            // speedtype to liner.
                            var key = new LinearDoubleKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }


                    // Only the final frame gets an ease; an empty secs list would fail here on
                    // index -1.
                    if (p.speedtype == speedtype.easing)
                    {
                        var easing = new ExponentialEase();
                        // Unlike sizes and points, the ease mode comes from the parameter;
                        // Distortion_Pivot_Hide and Distortion_Ripple_Hide pass EaseIn, so they
                        // start slowly and speed up toward the final value.
                        easing.EasingMode = p.easing_mode;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingDoubleKeyFrame).EasingFunction = easing;
                    }
                    // Every double parameter adds its own child, so the sharpen branches that pass
                    // two parameters get two parallel animations.
                    sb.Children.Add(an);
                }


            }
            // The storyboard is returned unstarted; the caller begins it and chooses the element
            // that the indexed paths resolve against.
            return sb;
        }
        /// <summary>
        /// Same construction as get_storyboard_shader with useEffect false: each animateProperty
        /// chain is used exactly as given, never prefixed and never modified, so {
        /// Canvas.LeftProperty } becomes the path "(0)" on the element itself.
        /// </summary>
        public static Storyboard get_storyboard_normal(params EffectParamBase[] ps)
        {




            var sb = new Storyboard();
            foreach (var e in ps)
            {

                // The same runtime class dispatch as the shader builder: size, then point, and
                // anything else taken as a double parameter.
                if (e is EffectParamSize)
                {
                    var p = e as EffectParamSize;
                    // Timing settings match the shader builder, so a storyboard from either method
                    // with the same frames lasts equally long.
                    var an = new SizeAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };

                    string prop_path = "";
                    var i = 0;
                    // The path has one index per property; a chain of two properties such as a
                    // transform and one of its members gives "(0).(1)".
                    for (; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');




                    // Without the Effect prefix the path starts at the containing object itself,
                    // so the first property in the chain must exist on that element.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // Frames pair secs[i] with vals[i] in index order; the frame type follows
                    // speedtype, and other speedtype values add no frames.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        if (p.speedtype == speedtype.easing)
                        {
                            var key = new EasingSizeKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            var key = new LinearSizeKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }

                    // The last size frame gets a fixed EaseOut exponential ease with exponent 3;
                    // it needs at least one frame.
                    if (p.speedtype == speedtype.easing)
                    {
                        var easing = new ExponentialEase();
                        easing.EasingMode = EasingMode.EaseOut;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingSizeKeyFrame).EasingFunction = easing;
                    }
                    sb.Children.Add(an);
                }
                else if (e is EffectParamPoint)
                {
                    // Point parameters produce a point keyframe animation with the same speed,
                    // reverse and repeat handling as in the shader builder.
                    var p = e as EffectParamPoint;
                    var an = new PointAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };
                    string prop_path = "";
                    for (var i = 0; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');


                    // The point path is built from the parameter's own property chain only, since
                    // this method never adds the Effect hop.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // Easing or linear point frames are chosen per frame from the same speedtype
                    // value, so all frames of one parameter share one type.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        if (p.speedtype == speedtype.easing)
                        {
                            var key = new EasingPointKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            var key = new LinearPointKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }


                    // The point ease mode is fixed to EaseOut here as well.
                    if (p.speedtype == speedtype.easing)
                    {
                        var easing = new ExponentialEase();
                        easing.EasingMode = EasingMode.EaseOut;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingPointKeyFrame).EasingFunction = easing;
                    }
                    sb.Children.Add(an);
                }
                else
                {
                    // Fallback for double parameters; other parameter subclasses would give a null
                    // p.
                    var p = e as EffectParamDouble;
                    // Double animations here can drive any double dependency property reachable
                    // from the containing object.
                    var an = new DoubleAnimationUsingKeyFrames { SpeedRatio = 0.8, AutoReverse = e.auto_reverse, RepeatBehavior = e.repeat_behavior, };
                    string prop_path = "";
                    for (var i = 0; i < p.animateProperty.Length; i++) prop_path += "(" + i.ToString() + ").";
                    prop_path = prop_path.Trim('.');


                    // The target path is stored on the animation, so the storyboard needs no
                    // explicit target element.
                    an.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(prop_path, p.animateProperty));//ok
                    // As above, a first frame later than 0 s makes the value travel from its base
                    // value to that frame first.
                    for (var frame_idx = 0; frame_idx < p.secs.Length; frame_idx++)
                    {
                        if (p.speedtype == speedtype.easing)
                        {
                            var key = new EasingDoubleKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);

                        }
                        else if (p.speedtype == speedtype.liner)
                        {
                            var key = new LinearDoubleKeyFrame();
                            key.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(p.secs[frame_idx]));
                            key.Value = p.vals[frame_idx];
                            an.KeyFrames.Add(key);
                        }

                    }

                    // Only the final double frame is eased, using the parameter's easing_mode with
                    // exponent 3.
                    if (p.speedtype == speedtype.easing)
                    {
                        var easing = new ExponentialEase();
                        easing.EasingMode = p.easing_mode;
                        easing.Exponent = 3;
                        (an.KeyFrames[an.KeyFrames.Count - 1] as EasingDoubleKeyFrame).EasingFunction = easing;
                    }
                    // Each double parameter adds one parallel child to the storyboard.
                    sb.Children.Add(an);
                }


            }
            // The storyboard is returned unstarted and unfrozen, so callers can still attach
            // Completed handlers before beginning it.
            return sb;
        }
        #region 兼容鼠标动画



        static Dictionary<int, UIElement> sb_ele_dict = new Dictionary<int, UIElement>();
        internal static Dictionary<int, Effect> ele_effect_init = new Dictionary<int, Effect>();
        static object ele_effect_init_locker = new object();
        static object animation_locker = new object();
        internal static Dictionary<int, bool> ele_animation_going_dict = new Dictionary<int, bool>();
        internal static Dictionary<Storyboard, bool> animation_stop_dict = new Dictionary<Storyboard, bool>();
        internal static Dictionary<Storyboard, UIElement> ele_animation_going_dict_ele = new Dictionary<Storyboard, UIElement>();
        /// <summary>
        /// Written by apply_animation_for_ui_withoutitem with the storyboard last begun for each
        /// element; keys are element instances, so each element keeps at most one entry.
        /// </summary>
        internal static Dictionary<FrameworkElement, Storyboard> fe_ani_dict = new Dictionary<FrameworkElement, Storyboard>();
        /// <summary>
        /// Effect cache keyed by "&lt;type hash&gt;_&lt;element hash&gt;" from GetAnimation; each
        /// element reuses one effect object per animation type across calls, keeping the
        /// construction values and any VisualBrush it was first built with.
        /// </summary>
        static Dictionary<string, Effect> type_effect_dict = new Dictionary<string, Effect>();
        static Dictionary<string, Storyboard> type_storyboard_dict = new Dictionary<string, Storyboard>();

        #endregion
        /// <summary>
        /// Chooses the effect and keyframes for one ShaderEffectType, installs the effect on uc_new
        /// and returns an unstarted storyboard, or null for Local with a missing key and for any
        /// type without a branch. Installing the effect is a side effect the caller must undo
        /// itself, so apply_animation_for_ui_withoutitem saves the earlier effect first. durSec
        /// sets the last keyframe time, and param_text is read only by the Local and Local_LocX
        /// branches.
        /// </summary>
        public static Storyboard GetAnimation(this UIElement uc_new, ShaderEffectType task_animation, double durSec, UIElement uc_old = null, string param_text = "")
        {
            Storyboard sbd = null;
            // Two-image transitions sample uc_old through a VisualBrush; with no old element the
            // brush shows uc_new itself, so the transition runs between the element and its own
            // live image.
            if (uc_old == null) uc_old = uc_new;
            // Enum hash codes equal their underlying value and an element's hash code is per
            // instance, so the key separates each type on each element; a type whose value is 7
            // gives "7_" followed by the element's hash.
            var key = $"{task_animation.GetHashCode()}_{uc_new.GetHashCode()}";

            if (task_animation == ShaderEffectType.Local)
            {
                // Local needs a non-blank key that was registered in key_storyboard_local_dict; a
                // blank or unknown key returns null, and apply_animation_for_ui_withoutitem then
                // calls the callback without animating.
                if (string.IsNullOrWhiteSpace(param_text) || !key_storyboard_local_dict.ContainsKey(param_text)) return null;

                // The registered storyboard instance itself is returned, not a copy, so every
                // Local call with the same key shares and begins the same object, and no effect is
                // installed on uc_new.
                return key_storyboard_local_dict[param_text];
            }

            #region Blurs
            else if (task_animation == ShaderEffectType.Blur_DirectionalBlurEffect_Show)
            {
                // The directional blur is built once per element and reused; animations do not
                // change base values, so the cached object keeps BlurAmount 0.01 between runs.
                if (!type_effect_dict.ContainsKey(key))
                {

                    // Angle 0 fixes the blur direction, and BlurAmount 0.01 matches the first
                    // keyframe, so the first rendered frame equals the effect's own starting
                    // value.
                    type_effect_dict[key] = new Shazzam.Shaders.DirectionalBlurEffect() { Angle = 0, BlurAmount = 0.01 };
                }
                // The effect must be installed before the storyboard begins, because the path
                // Effect.BlurAmount resolves through whatever uc_new.Effect holds at that moment.
                uc_new.Effect = type_effect_dict[key];
                // true makes get_storyboard_shader prefix the Effect property, giving the path
                // "(0).(1)"; BlurAmount runs from 0.01 at 0 s to 0 at durSec, with the frame type
                // taken from the parameter's default speedtype.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0.01, 0 },
                    animateProperty = new DependencyProperty[] { DirectionalBlurEffect.BlurAmountProperty},


                });

                // Passing null removes any animation of this property held on uc_new itself; it
                // does not affect the storyboard just built, which has not started yet.
                uc_new.BeginAnimation(Shazzam.Shaders.DirectionalBlurEffect.BlurAmountProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_Radius)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The Poisson-disk blur starts with DiskRadius 10 over a (1000, 1000) input
                    // size; the storyboard then shrinks the radius.
                    type_effect_dict[key] = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 10, InputSize = new Size(1000, 1000) };
                }
                uc_new.Effect = type_effect_dict[key];
                // DiskRadius goes from 10 to 1 over durSec, ending at a radius of 1 rather than 0,
                // while InputSize stays at (1000, 1000).
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 10, 1 },
                    animateProperty = new DependencyProperty[] { GrowablePoissonDiskEffect.DiskRadiusProperty},


                });
                // Clears any element-level animation of DiskRadius before the storyboard takes
                // over.
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.DiskRadiusProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeX)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The X variant keeps DiskRadius 1 and starts with a width of 1, so only the
                    // width axis changes during the run.
                    type_effect_dict[key] = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 1, InputSize = new Size(1, 1000) };
                }
                uc_new.Effect = type_effect_dict[key];
                // A size animation moves InputSize from (1, 1000) to (1000, 1000); interpolated
                // linearly, the width at the halfway point would be 500.5 while the height stays
                // 1000.
                sbd = get_storyboard_shader(true, new EffectParamSize()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Size[] { new Size(1, 1000), new Size(1000, 1000) },
                    animateProperty = new DependencyProperty[] { GrowablePoissonDiskEffect.InputSizeProperty},


                });
                // Clears element-level animation of InputSize so only the storyboard's size
                // animation drives it.
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeY)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The Y variant mirrors the X one: width fixed at 1000 and height starting at
                    // 1.
                    type_effect_dict[key] = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 1, InputSize = new Size(1000, 1) };
                }
                uc_new.Effect = type_effect_dict[key];
                // InputSize moves from (1000, 1) to (1000, 1000), so only the height grows during
                // the run.
                sbd = get_storyboard_shader(true, new EffectParamSize()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Size[] { new Size(1000, 1), new Size(1000, 1000) },
                    animateProperty = new DependencyProperty[] { GrowablePoissonDiskEffect.InputSizeProperty},


                });
                // Clears any element-level InputSize animation before the storyboard starts.
                uc_new.BeginAnimation(Shazzam.Shaders.GrowablePoissonDiskEffect.InputSizeProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeX)
            {
                // Unlike the other shader branches, this one neither creates nor installs an
                // effect, so its Effect-prefixed paths resolve only if uc_new.Effect already holds
                // a SharpenEffect when the storyboard begins. Two parameters give two parallel
                // children: InputSize from (1, 1000) to (1000, 1000), and Amount.
                sbd = get_storyboard_shader(true, new EffectParamSize()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Size[] { new Size(1, 1000), new Size(1000, 1000) },
                    animateProperty = new DependencyProperty[] { SharpenEffect.InputSizeProperty},


                }, new EffectParamDouble()
                {
                    secs = new double[] { Math.Max(0, durSec - 0.5), durSec },
                    vals = new double[] { 2, 0 },
                    animateProperty = new DependencyProperty[] { SharpenEffect.AmountProperty},


                });

                // Only the Amount property is cleared here; InputSize is left as it is on the
                // element.
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeY)
            {
                // The Amount frames start at max(0, durSec - 0.5): durSec 2 puts them at 1.5 s and
                // 2 s, while durSec 0.3 clamps the first to 0 s. Before the first frame, Amount
                // moves from its base value toward 2, then falls to 0 by durSec.
                sbd = get_storyboard_shader(true, new EffectParamSize()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Size[] { new Size(1000, 1), new Size(1000, 1000) },
                    animateProperty = new DependencyProperty[] { SharpenEffect.InputSizeProperty},


                }, new EffectParamDouble()
                {
                    secs = new double[] { Math.Max(0, durSec - 0.5), durSec },
                    vals = new double[] { 2, 0 },
                    animateProperty = new DependencyProperty[] { SharpenEffect.AmountProperty},


                });
                // Clears element-level Amount animation; this Y variant also relies on an existing
                // SharpenEffect on uc_new.
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeXY)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The XY variant does cache its own SharpenEffect, starting at Amount 2 and
                    // InputSize (1, 1) to match the first frames.
                    type_effect_dict[key] = new Shazzam.Shaders.SharpenEffect() { Amount = 2, InputSize = new Size(1, 1) };
                }
                uc_new.Effect = type_effect_dict[key];
                // InputSize grows on both axes from (1, 1) to (1000, 1000) over durSec, while
                // Amount drops from 2 to 0 in the last half second, as in the X and Y variants.
                sbd = get_storyboard_shader(true, new EffectParamSize()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Size[] { new Size(1, 1), new Size(1000, 1000) },
                    animateProperty = new DependencyProperty[] { SharpenEffect.InputSizeProperty },


                }, new EffectParamDouble()
                {
                    secs = new double[] { Math.Max(0, durSec - 0.5), durSec },
                    vals = new double[] { 2, 0 },
                    animateProperty = new DependencyProperty[] { SharpenEffect.AmountProperty},


                });
                // Both animated properties are cleared on the element, since this branch drives
                // two of them.
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.AmountProperty, null);
                uc_new.BeginAnimation(Shazzam.Shaders.SharpenEffect.InputSizeProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Show_BlurAmount)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Zoom blur centred at (0.5, 0.5), the middle of the element in relative
                    // coordinates, starting at BlurAmount 0.2.
                    type_effect_dict[key] = new Shazzam.Shaders.ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0.2 };
                }
                uc_new.Effect = type_effect_dict[key];
                // BlurAmount falls from 0.2 to 0 over durSec, so the element sharpens into view.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0.2, 0 },
                    animateProperty = new DependencyProperty[] { ZoomBlurEffect.BlurAmountProperty},


                });
                // Clears element-level animation of BlurAmount before the storyboard starts.
                uc_new.BeginAnimation(Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty, null);

            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Hide_BlurAmount)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The hide variant starts unblurred; its cache key differs from the show
                    // variant's because the type differs, so the two never share one effect
                    // object.
                    type_effect_dict[key] = new Shazzam.Shaders.ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0 };
                }
                uc_new.Effect = type_effect_dict[key];
                // BlurAmount rises from 0 to 0.2, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 0.2 },
                    animateProperty = new DependencyProperty[] { ZoomBlurEffect.BlurAmountProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ZoomBlurEffect.BlurAmountProperty, null);
            }
            #endregion

            #region ColorMods
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_BloomIntensity)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Bloom is built with the shader's own default values; only the animated
                    // property is driven here.
                    type_effect_dict[key] = new Shazzam.Shaders.BloomEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // BloomIntensity rises from 0 to 1 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { BloomEffect.BloomIntensityProperty},


                });
                // Clears element-level BloomIntensity animation before the storyboard takes over.
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_BloomIntensity)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.BloomEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Both frames are 0, so BloomIntensity is held at 0 for durSec and the run mainly
                // delays completion by durSec / 0.8 seconds.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 0 },
                    animateProperty = new DependencyProperty[] { BloomEffect.BloomIntensityProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Blink_BaseIntensity)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The blinking bloom shares the BloomEffect class but has its own cache entry
                    // because its type value is different.
                    type_effect_dict[key] = new Shazzam.Shaders.BloomEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // BaseIntensity goes 0 to 1 and back with AutoReverse, repeating forever; one
                // cycle lasts 2 × durSec / 0.8, e.g. 2.5 s for durSec 1. The storyboard never
                // completes, so Completed handlers never run.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { BloomEffect.BaseIntensityProperty},
                    auto_reverse = true,
                    repeat_behavior = RepeatBehavior.Forever,

                });
                // Clears element-level BaseIntensity animation before the repeating storyboard
                // starts.
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BaseIntensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_GrayToNormal)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.BloomEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // BloomSaturation goes from 0 to 1; RepeatBehavior(1) sets an iteration count of
                // one, so it plays once.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { BloomEffect.BloomSaturationProperty},
                    repeat_behavior = new RepeatBehavior(1),



                });
                // Clears element-level BloomSaturation animation before the storyboard starts.
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomSaturationProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_NormalToGray)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.BloomEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // BloomSaturation drops from 1 to 0, the reverse of the gray-to-normal variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { BloomEffect.BloomSaturationProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.BloomEffect.BloomSaturationProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Show_BlackToNormal)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.BrightExtractEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Threshold falls from 1 to 0 over durSec, the reverse of the hide variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { BrightExtractEffect.ThresholdProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.BrightExtractEffect.ThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Hide_NormalToBlack)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.BrightExtractEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Threshold rises from 0 to 1, the reverse of the black-to-normal variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { BrightExtractEffect.ThresholdProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.BrightExtractEffect.ThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The colour key is set to black; the storyboard then drives the tolerance
                    // around that key.
                    type_effect_dict[key] = new Shazzam.Shaders.ColorKeyAlphaEffect() { ColorKey = System.Windows.Media.Colors.Black };
                }
                uc_new.Effect = type_effect_dict[key];
                // Both Tolerance frames are 0, so the tolerance is held at 0 for durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 0 },
                    animateProperty = new DependencyProperty[] { ColorKeyAlphaEffect.ToleranceProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.ColorKeyAlphaEffect() { ColorKey = System.Windows.Media.Colors.Black };
                }
                uc_new.Effect = type_effect_dict[key];
                // Tolerance grows from 0 to 1 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { ColorKeyAlphaEffect.ToleranceProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // This effect has no key colour to set, so only its default construction
                    // values apply.
                    type_effect_dict[key] = new Shazzam.Shaders.ColorKeyAlphaBlackEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Tolerance falls from 1 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { ColorKeyAlphaBlackEffect.ToleranceProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.ColorKeyAlphaBlackEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Tolerance grows from 0 to 1, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { ColorKeyAlphaBlackEffect.ToleranceProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ColorKeyAlphaBlackEffect.ToleranceProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Contrast is fixed at 1 and only Brightness is animated.
                    type_effect_dict[key] = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
                }
                uc_new.Effect = type_effect_dict[key];
                // With AutoReverse, Brightness goes 0 to 1 and back to 0 before the storyboard
                // completes; total time is 2 × durSec / 0.8, e.g. 2 s for durSec 0.8.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { ContrastAdjustEffect.BrightnessProperty },
                    auto_reverse = true,


                });
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToBlack)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
                }
                uc_new.Effect = type_effect_dict[key];
                // Brightness moves from 0 to -1 and holds there; auto_reverse is set to false so
                // the value does not return.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, -1 },
                    animateProperty = new DependencyProperty[] { ContrastAdjustEffect.BrightnessProperty },
                    auto_reverse = false,

                });
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToWhite)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
                }
                uc_new.Effect = type_effect_dict[key];
                // Brightness moves from 0 to 1, the opposite direction of the to-black variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { ContrastAdjustEffect.BrightnessProperty },
                    auto_reverse = false,

                });
                uc_new.BeginAnimation(Shazzam.Shaders.ContrastAdjustEffect.BrightnessProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_BrightThreshold)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.LightStreakEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // BrightThreshold runs linearly from 1 to 0 and back, repeating forever, so this
                // storyboard never completes; each cycle lasts 2 × durSec / 0.8.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { LightStreakEffect.BrightThresholdProperty },
                    auto_reverse = true,
                    repeat_behavior = RepeatBehavior.Forever,
                    speedtype = speedtype.liner

                });
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.BrightThresholdProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Scale)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.LightStreakEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Same endless linear back-and-forth as the threshold variant, applied to Scale
                // from 1 to 0.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { LightStreakEffect.ScaleProperty },
                    auto_reverse = true,
                    repeat_behavior = RepeatBehavior.Forever,
                    speedtype = speedtype.liner

                });
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.ScaleProperty, null);
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Attenuation)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.LightStreakEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Same endless linear back-and-forth, applied to Attenuation from 1 to 0.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { LightStreakEffect.AttenuationProperty },
                    auto_reverse = true,
                    repeat_behavior = RepeatBehavior.Forever,
                    speedtype = speedtype.liner

                });
                uc_new.BeginAnimation(Shazzam.Shaders.LightStreakEffect.AttenuationProperty, null);
            }
            #endregion
            #region Distortions
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Bands are set up with intensity 0.5 and IsRightSideBand 0; only the density
                    // is animated.
                    type_effect_dict[key] = new Shazzam.Shaders.BandsEffect() { BandIntensity = 0.5, IsRightSideBand = 0 };
                }
                uc_new.Effect = type_effect_dict[key];
                // BandDensity falls from 150 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 150, 0 },
                    animateProperty = new DependencyProperty[] { BandsEffect.BandDensityProperty},

                });
                uc_new.BeginAnimation(Shazzam.Shaders.BandsEffect.BandDensityProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BandDensity)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // This type installs a glass-tiles effect with BevelWidth 1 and animates its
                    // tile count.
                    type_effect_dict[key] = new Shazzam.Shaders.GlassTilesEffect() { BevelWidth = 1 };
                }
                uc_new.Effect = type_effect_dict[key];
                // Tiles falls from 20 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 20, 0 },
                    animateProperty = new DependencyProperty[] { GlassTilesEffect.TilesProperty},

                });
                uc_new.BeginAnimation(Shazzam.Shaders.GlassTilesEffect.TilesProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BevelWidth)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Tiles is fixed at 5 and the bevel width is animated instead.
                    type_effect_dict[key] = new Shazzam.Shaders.GlassTilesEffect() { Tiles = 5 };
                }
                uc_new.Effect = type_effect_dict[key];
                // BevelWidth falls from 10 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 10, 0 },
                    animateProperty = new DependencyProperty[] { GlassTilesEffect.BevelWidthProperty},

                });
                uc_new.BeginAnimation(Shazzam.Shaders.GlassTilesEffect.BevelWidthProperty, null);
            }

            else if (task_animation == ShaderEffectType.Distortion_Magnifyy_Show_Circle)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.MagnifyEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Radius goes linearly from 1 to 0 because this parameter sets speedtype to liner.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { MagnifyEffect.RadiusProperty},
                    speedtype = speedtype.liner,


                }); uc_new.BeginAnimation(Shazzam.Shaders.MagnifyEffect.RadiusProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.PaperFoldEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // FoldAmount goes from 1 to 0, so the fold opens out over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { PaperFoldEffect.FoldAmountProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.PaperFoldEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // FoldAmount goes from 0 to 1, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { PaperFoldEffect.FoldAmountProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.PaperFoldEffect.FoldAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Edge 0.5 is set once at creation; only PivotAmount is animated.
                    type_effect_dict[key] = new Shazzam.Shaders.PivotEffect() { Edge = 0.5 };
                }
                uc_new.Effect = type_effect_dict[key];
                // PivotAmount falls from 0.5 to 0, with the last frame eased using EaseOut as set
                // on this parameter.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0.5, 0 },
                    animateProperty = new DependencyProperty[] { PivotEffect.PivotAmountProperty},
                    easing_mode = EasingMode.EaseOut,


                }); uc_new.BeginAnimation(Shazzam.Shaders.PivotEffect.PivotAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.PivotEffect() { Edge = 0.5 };
                }
                uc_new.Effect = type_effect_dict[key];
                // PivotAmount rises from 0 to 0.5 with EaseIn, starting slowly and speeding up.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 0.5 },
                    animateProperty = new DependencyProperty[] { PivotEffect.PivotAmountProperty},
                    easing_mode = EasingMode.EaseIn,


                });
                uc_new.BeginAnimation(Shazzam.Shaders.PivotEffect.PivotAmountProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.RippleEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Amplitude falls from 0.1 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0.1, 0 },
                    animateProperty = new DependencyProperty[] { RippleEffect.AmplitudeProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.RippleEffect.AmplitudeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.RippleEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Amplitude rises from 0 to 0.1 with EaseIn on the last frame.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 0.1 },
                    animateProperty = new DependencyProperty[] { RippleEffect.AmplitudeProperty},
                    easing_mode = EasingMode.EaseIn,


                }); uc_new.BeginAnimation(Shazzam.Shaders.RippleEffect.AmplitudeProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_Swirl_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.SwirlEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // SpiralStrength falls from 20 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 20, 0 },
                    animateProperty = new DependencyProperty[] { SwirlEffect.SpiralStrengthProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.SwirlEffect.SpiralStrengthProperty, null);
            }
            else if (task_animation == ShaderEffectType.Distortion_OldMovie_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The noise input is a VisualBrush of uc_old, captured only on first creation
                    // for this element; later calls with a different uc_old reuse the cached
                    // brush.
                    type_effect_dict[key] = new Shazzam.Shaders.OldMovieEffect()
                    {
                        NoiseSampler = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // ScratchAmount falls from 1 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { OldMovieEffect.ScratchAmountProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.OldMovieEffect.ScratchAmountProperty, null);
            }
            #endregion

            #region 自定义鼠标动画
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Show_FromUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.MirrorAngleEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // RelativeHeight rises from 0 to 1 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Hide_ToUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.MirrorAngleEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // RelativeHeight falls from 1 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.MirrorAngleEffect.RelativeHeightProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Show_Fade)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Texture1 is a VisualBrush of the old element, fixed when the effect is first
                    // cached for this element.
                    type_effect_dict[key] = new Shazzam.Shaders.MultiInput_ShiftEffect()
                    {
                        Texture1 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Ratio rises from 0 to 1 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Hide_Fade)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.MultiInput_ShiftEffect()
                    {
                        Texture1 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Ratio falls from 1 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.MultiInput_ShiftEffect.RatioProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Transition effects take the second image from uc_old through Texture2; with
                    // no uc_old given this is uc_new's own image.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_FadeEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];

                // Transition progress is on a 0 to 100 scale here, so Progress runs from 0 to 100
                // over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_FadeEffect.ProgressProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.Transition_FadeEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_FadeEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];

                // Progress runs from 100 back to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_FadeEffect.ProgressProperty},


                }); uc_new.BeginAnimation(Shazzam.Shaders.Transition_FadeEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // A horizontal reveal line: LineNormal (0, 1), LineOffset (1, 1) and
                    // FuzzyAmount 0.05; only the line origin is animated.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(0, 1),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05,


                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // LineOrigin is animated as a point from (1, -0.3) to (0, 1); interpolated
                // linearly, the halfway point would be (0.5, 0.35).
                sbd = get_storyboard_shader(true, new EffectParamPoint()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Point[] { new Point(1, -0.3), new Point(0, 1) },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty},


                });
                // Clears element-level LineOrigin animation before the storyboard starts.
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(0, 1),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05,


                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // LineOrigin moves from (1, 1) to (0, -0.3), the reverse direction of the
                // show-from-up variant.
                sbd = get_storyboard_shader(true, new EffectParamPoint()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Point[] { new Point(1, 1), new Point(0, -0.3) },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The left-right variant uses LineNormal (1, 0) with the same offset and
                    // fuzziness.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(1, 0),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05,


                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // LineOrigin moves from (0, 1) to (1.3, 0) over durSec.
                sbd = get_storyboard_shader(true, new EffectParamPoint()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Point[] { new Point(0, 1), new Point(1.3, 0) },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LineRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        Progress = 0,
                        LineNormal = new Point(1, 0),
                        LineOffset = new Point(1, 1),
                        FuzzyAmount = 0.05,


                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // LineOrigin moves from (1, 1) to (-0.3, 1) over durSec.
                sbd = get_storyboard_shader(true, new EffectParamPoint()
                {
                    secs = new double[] { 0, durSec },
                    vals = new Point[] { new Point(1, 1), new Point(-0.3, 1) },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LineRevealEffect.LineOriginProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // This effect class is also used by the Transition__MostBright branches, but
                    // the different type value gives each branch its own cached instance.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_MostBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_MostBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Radial-blur transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RadialBlurEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RadialBlurEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialBlurEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Ripple transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RippleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RippleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RippleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RippleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RippleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RippleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Saturation transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SaturateEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SaturateEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SaturateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // SlideAmount (1, 0) sets a horizontal slide; the sign of each component
                    // selects the side.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(1, 0),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // This is the only slide-in branch that sets speedtype to liner, so Progress moves
                // at constant speed from 0 to 100.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},
                    speedtype = speedtype.liner


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(1, 0),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // The matching hide runs Progress from 100 to 0 using the parameter's default
                // speedtype, not the linear one used by the show-from-right branch.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // SlideAmount (-1, 0) slides along the same axis from the opposite side.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(-1, 0),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(-1, 0),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show-from-left variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // SlideAmount (0, 1) slides vertically.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(0, 1),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(0, 1),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show-from-bottom variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // SlideAmount (0, -1) slides vertically from the opposite side to the bottom
                    // variants.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(0, -1),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SlideInEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        SlideAmount = new Point(0, -1),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100, the reverse of the hide-to-up variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SlideInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // No second texture is set; this effect works on uc_new alone.
                    type_effect_dict[key] = new Shazzam.Shaders.PixelateInEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress here uses a 0 to 1 scale, not the 0 to 100 scale of the Transition_
                // effects.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 1 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.PixelateInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.PixelateInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.PixelateInEffect();
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress falls from 1 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 1, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.PixelateInEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.PixelateInEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Wave transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_WaveEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaveEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaveEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_WaveEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaveEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaveEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_SwirlEffect_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // TwistAmount 30 is set at creation and stays fixed; only Progress is
                    // animated.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_SwirlEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        TwistAmount = 30,
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_SwirlEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_SwirlEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Blinds transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_BlindsEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_BlindsEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BlindsEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Transition_BloodEffect blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_BloodEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BloodEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BloodEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_BloodEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_BloodEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_BloodEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Circle-reveal transition blending with uc_old through Texture2, using the
                    // shader's default FuzzyAmount.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CircleRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress for this effect runs from 0 to 150 rather than to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 150 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // The hide variant sets FuzzyAmount 0.01 on its own cached effect, so the show
                    // and hide runs can render the circle edge differently.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CircleRevealEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                        FuzzyAmount = 0.01
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 150 back to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 150, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleRevealEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Circle-stretch transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CircleStretchEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CircleStretchEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CircleStretchEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Crumble transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CrumbleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_CrumbleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_CrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Least-bright transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LeastBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_LeastBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_LeastBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Same effect class and settings as the Mengpai_Transition_MostBright
                    // branches, reached through a different type value and therefore cached
                    // separately.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_MostBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_MostBrightEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_MostBrightEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Pixelate transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_PixelateEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_PixelateEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_PixelateEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Radial-wiggle transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RadialWiggleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RadialWiggleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RadialWiggleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Rotate-crumble transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RotateCrumbleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_RotateCrumbleEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_RotateCrumbleEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Show)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    // Water transition blending with uc_old through Texture2.
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_WaterEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 0 to 100 over durSec.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 0, 100 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaterEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaterEffect.ProgressProperty, null);
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Hide)
            {
                if (!type_effect_dict.ContainsKey(key))
                {
                    type_effect_dict[key] = new Shazzam.Shaders.Transition_WaterEffect()
                    {
                        Texture2 = new VisualBrush(uc_old),
                    };
                }
                uc_new.Effect = type_effect_dict[key];
                // Progress runs from 100 to 0, the reverse of the show variant.
                sbd = get_storyboard_shader(true, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { 100, 0 },
                    animateProperty = new DependencyProperty[] { Shazzam.Shaders.Transition_WaterEffect.ProgressProperty},


                });
                uc_new.BeginAnimation(Shazzam.Shaders.Transition_WaterEffect.ProgressProperty, null);
            }
            #endregion
            else if (task_animation == ShaderEffectType.Local_LocX)
            {

                // Local_LocX moves the element on a Canvas instead of using a shader; the current
                // Canvas.Left is the default start and end value. GetLeft returns NaN when Left
                // was never set, so such elements need both values in param_text.
                var oriLeft = Canvas.GetLeft(uc_new);

                // Without param_text both values equal the current Left, so the animation runs for
                // durSec without moving the element.
                var oriMarginLeft = oriLeft;
                // param_text is read as "end,start": with "120,40" the element moves from Left 40
                // to Left 120; with just "120" it moves from its current Left to 120.
                if (!string.IsNullOrWhiteSpace(param_text))
                {
                    var strs = param_text.Split(',');
                    // The first field becomes the end value of the move.
                    if (strs.Length > 0) oriMarginLeft = StaticTool.ValDb(strs[0]);
                    // The second field, when present, replaces the start value read from the
                    // canvas.
                    if (strs.Length > 1) oriLeft = StaticTool.ValDb(strs[1]);
                }
                // false keeps the path as "(0)" on the element itself, so Canvas.Left is animated
                // directly and uc_new.Effect is not changed.
                sbd = get_storyboard_shader(false, new EffectParamDouble()
                {
                    secs = new double[] { 0, durSec },
                    vals = new double[] { oriLeft, oriMarginLeft },
                    animateProperty = new DependencyProperty[] { Canvas.LeftProperty},


                });

                // Clears element-level Canvas.Left animation so the storyboard's value is the only
                // one driving the position.
                uc_new.BeginAnimation(Canvas.LeftProperty, null);
            }







            // Null when no branch matched; shader branches have already replaced uc_new.Effect by
            // the time the storyboard is returned.
            return sbd;
        }
        /// <summary>
        /// Builds a new effect with the same starting settings that GetAnimation caches for each
        /// type, without installing it, animating it or caching it. It returns null for None,
        /// Local, Local_LocX, the sharpen X and Y variants and any type without a branch. Unlike
        /// GetAnimation, a null uc_old is passed through to the VisualBrush constructors as is, not
        /// replaced by uc_new.
        /// </summary>
        public static Effect GetEffect(this UIElement uc_new, ShaderEffectType task_animation, double durSec, UIElement uc_old = null)
        {
            // Stays null unless a branch below assigns it.
            Effect effect = null;
            #region Blurs
            // Each call returns a new effect object, so callers do not share instances with
            // GetAnimation's cache or with each other.
            if (task_animation == ShaderEffectType.Blur_DirectionalBlurEffect_Show)
            {
                effect = new Shazzam.Shaders.DirectionalBlurEffect() { Angle = 0, BlurAmount = 0.01 };
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_Radius)
            {
                effect = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 10, InputSize = new Size(1000, 1000) };
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeX)
            {
                effect = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 1, InputSize = new Size(1, 1000) };
            }
            else if (task_animation == ShaderEffectType.Blur_GrowablePoissonDiskEffect_Show_InputSizeY)
            {
                effect = new Shazzam.Shaders.GrowablePoissonDiskEffect() { DiskRadius = 1, InputSize = new Size(1000, 1) };
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeX || task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeY)
            {
            }
            else if (task_animation == ShaderEffectType.Blur_SharpenEffect_Show_InputSizeXY)
            {
                // Only the XY sharpen variant gets an effect; the X and Y branch just above leaves
                // effect null, matching GetAnimation, where those types create no effect either.
                effect = new Shazzam.Shaders.SharpenEffect() { Amount = 2, InputSize = new Size(1, 1) };

            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Show_BlurAmount)
            {
                effect = new Shazzam.Shaders.ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0.2 };
            }
            else if (task_animation == ShaderEffectType.Blur_ZoomBlurEffect_Hide_BlurAmount)
            {
                effect = new Shazzam.Shaders.ZoomBlurEffect() { Center = new Point(0.5, 0.5), BlurAmount = 0 };

            }
            #endregion

            #region ColorMods
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_BloomIntensity)
            {
                // The bloom types all return a default BloomEffect; they differ only in which
                // property GetAnimation animates.
                effect = new Shazzam.Shaders.BloomEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_BloomIntensity)
            {
                effect = new Shazzam.Shaders.BloomEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Blink_BaseIntensity)
            {
                effect = new Shazzam.Shaders.BloomEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Show_GrayToNormal)
            {
                effect = new Shazzam.Shaders.BloomEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BloomEffect_Hide_NormalToGray)
            {
                effect = new Shazzam.Shaders.BloomEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Show_BlackToNormal)
            {
                effect = new Shazzam.Shaders.BrightExtractEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_BrightExtract_Hide_NormalToBlack)
            {
                effect = new Shazzam.Shaders.BrightExtractEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Show)
            {
                // The colour key is black, as in GetAnimation's cached version.
                effect = new Shazzam.Shaders.ColorKeyAlphaEffect() { ColorKey = System.Windows.Media.Colors.Black };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlpha_Hide)
            {
                effect = new Shazzam.Shaders.ColorKeyAlphaEffect() { ColorKey = System.Windows.Media.Colors.Black };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Show)
            {
                effect = new Shazzam.Shaders.ColorKeyAlphaBlackEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_ColorKeyAlphaBlack_Hide)
            {
                effect = new Shazzam.Shaders.ColorKeyAlphaBlackEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Show)
            {
                effect = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToBlack)
            {
                effect = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_ContrastAdjust_Hide_ToWhite)
            {
                effect = new Shazzam.Shaders.ContrastAdjustEffect() { Contrast = 1 };
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_BrightThreshold)
            {
                effect = new Shazzam.Shaders.LightStreakEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Scale)
            {
                effect = new Shazzam.Shaders.LightStreakEffect();
            }
            else if (task_animation == ShaderEffectType.ColorMod_LightStreak_Blink_Attenuation)
            {
                effect = new Shazzam.Shaders.LightStreakEffect();
            }
            #endregion

            #region Distortions
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show)
            {
                // Same band settings as the cached effect: intensity 0.5 and IsRightSideBand 0.
                effect = new Shazzam.Shaders.BandsEffect() { BandIntensity = 0.5, IsRightSideBand = 0 };
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BandDensity)
            {
                effect = new Shazzam.Shaders.GlassTilesEffect() { BevelWidth = 1 };
            }
            else if (task_animation == ShaderEffectType.Distortion_BandDensity_Show_BevelWidth)
            {
                effect = new Shazzam.Shaders.GlassTilesEffect() { Tiles = 5 };
            }

            else if (task_animation == ShaderEffectType.Distortion_Magnifyy_Show_Circle)
            {
                effect = new Shazzam.Shaders.MagnifyEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Show)
            {
                effect = new Shazzam.Shaders.PaperFoldEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_PaperFold_Hide)
            {
                effect = new Shazzam.Shaders.PaperFoldEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Show)
            {
                effect = new Shazzam.Shaders.PivotEffect() { Edge = 0.5 };
            }
            else if (task_animation == ShaderEffectType.Distortion_Pivot_Hide)
            {
                effect = new Shazzam.Shaders.PivotEffect() { Edge = 0.5 };
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Show)
            {
                effect = new Shazzam.Shaders.RippleEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_Ripple_Hide)
            {
                effect = new Shazzam.Shaders.RippleEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_Swirl_Show)
            {
                effect = new Shazzam.Shaders.SwirlEffect();
            }
            else if (task_animation == ShaderEffectType.Distortion_OldMovie_Show)
            {
                // The noise input brushes uc_old as passed; callers should supply it, since this
                // method does not fall back to uc_new.
                effect = new Shazzam.Shaders.OldMovieEffect()
                {
                    NoiseSampler = new VisualBrush(uc_old),
                };
            }
            #endregion

            #region 自定义鼠标动画
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Show_FromUp)
            {
                effect = new Shazzam.Shaders.MirrorAngleEffect();
            }
            else if (task_animation == ShaderEffectType.Mengpai_MirrorAngle_Hide_ToUp)
            {
                effect = new Shazzam.Shaders.MirrorAngleEffect();
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Show_Fade)
            {
                // Texture1 is built from uc_old at call time, so each call reflects the element
                // passed now.
                effect = new Shazzam.Shaders.MultiInput_ShiftEffect()
                {
                    Texture1 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_MultiInputShift_Hide_Fade)
            {
                effect = new Shazzam.Shaders.MultiInput_ShiftEffect()
                {
                    Texture1 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Show)
            {
                // Transition effects take uc_old as Texture2, matching GetAnimation's setup.
                effect = new Shazzam.Shaders.Transition_FadeEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Fade_Hide)
            {
                effect = new Shazzam.Shaders.Transition_FadeEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromUp)
            {
                // The line-reveal setup here matches the cached one; Progress 0 and LineOrigin
                // stay at the values set or defaulted at creation.
                effect = new Shazzam.Shaders.Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(0, 1),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05,


                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToUp)
            {
                effect = new Shazzam.Shaders.Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(0, 1),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05,


                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft)
            {
                effect = new Shazzam.Shaders.Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(1, 0),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05,


                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft)
            {
                effect = new Shazzam.Shaders.Transition_LineRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    Progress = 0,
                    LineNormal = new Point(1, 0),
                    LineOffset = new Point(1, 1),
                    FuzzyAmount = 0.05,


                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Show)
            {
                effect = new Shazzam.Shaders.Transition_MostBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_MostBright_Hide)
            {
                effect = new Shazzam.Shaders.Transition_MostBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Show)
            {
                effect = new Shazzam.Shaders.Transition_RadialBlurEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_RadialBlur_Hide)
            {
                effect = new Shazzam.Shaders.Transition_RadialBlurEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Show)
            {
                effect = new Shazzam.Shaders.Transition_RippleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Ripple_Hide)
            {
                effect = new Shazzam.Shaders.Transition_RippleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Show)
            {
                effect = new Shazzam.Shaders.Transition_SaturateEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_Saturate_Hide)
            {
                effect = new Shazzam.Shaders.Transition_SaturateEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight)
            {
                // SlideAmount values mirror GetAnimation: (1, 0), (-1, 0), (0, 1) and (0, -1) pick
                // the slide axis and side.
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(1, 0),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(1, 0),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(-1, 0),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(-1, 0),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(0, 1),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(0, 1),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToUp)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(0, -1),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp)
            {
                effect = new Shazzam.Shaders.Transition_SlideInEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    SlideAmount = new Point(0, -1),
                };
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Show)
            {
                effect = new Shazzam.Shaders.PixelateInEffect();
            }
            else if (task_animation == ShaderEffectType.Mengpai_PixelateIn_Hide)
            {
                effect = new Shazzam.Shaders.PixelateInEffect();
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Show)
            {
                effect = new Shazzam.Shaders.Transition_WaveEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_WaveEffect_Hide)
            {
                effect = new Shazzam.Shaders.Transition_WaveEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_SwirlEffect_Show)
            {
                // TwistAmount 30 matches the cached swirl transition.
                effect = new Shazzam.Shaders.Transition_SwirlEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    TwistAmount = 30,
                };
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Show)
            {
                effect = new Shazzam.Shaders.Transition_BlindsEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_Blinds_Hide)
            {
                effect = new Shazzam.Shaders.Transition_BlindsEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Show)
            {
                effect = new Shazzam.Shaders.Transition_BloodEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_Blood_Hide)
            {
                effect = new Shazzam.Shaders.Transition_BloodEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Show)
            {
                effect = new Shazzam.Shaders.Transition_CircleRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleReveal_Hide)
            {
                // Only the circle-reveal hide variant sets FuzzyAmount 0.01, as in GetAnimation.
                effect = new Shazzam.Shaders.Transition_CircleRevealEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                    FuzzyAmount = 0.01
                };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Show)
            {
                effect = new Shazzam.Shaders.Transition_CircleStretchEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__CircleStretch_Hide)
            {
                effect = new Shazzam.Shaders.Transition_CircleStretchEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Show)
            {
                effect = new Shazzam.Shaders.Transition_CrumbleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__Crumble_Hide)
            {
                effect = new Shazzam.Shaders.Transition_CrumbleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Show)
            {
                effect = new Shazzam.Shaders.Transition_LeastBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__LeastBright_Hide)
            {
                effect = new Shazzam.Shaders.Transition_LeastBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Show)
            {
                effect = new Shazzam.Shaders.Transition_MostBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__MostBright_Hide)
            {
                effect = new Shazzam.Shaders.Transition_MostBrightEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Show)
            {
                effect = new Shazzam.Shaders.Transition_PixelateEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__Pixelate_Hide)
            {
                effect = new Shazzam.Shaders.Transition_PixelateEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Show)
            {
                effect = new Shazzam.Shaders.Transition_RadialWiggleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__RadialWiggle_Hide)
            {
                effect = new Shazzam.Shaders.Transition_RadialWiggleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Show)
            {
                effect = new Shazzam.Shaders.Transition_RotateCrumbleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition__RotateCrumble_Hide)
            {
                effect = new Shazzam.Shaders.Transition_RotateCrumbleEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Show)
            {
                effect = new Shazzam.Shaders.Transition_WaterEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            else if (task_animation == ShaderEffectType.Transition_WaterEffect_Hide)
            {
                effect = new Shazzam.Shaders.Transition_WaterEffect()
                {
                    Texture2 = new VisualBrush(uc_old),
                };
            }
            #endregion

            // The effect is returned without being attached; the caller decides whether to put it
            // on an element.
            return effect;
        }
    }

}
