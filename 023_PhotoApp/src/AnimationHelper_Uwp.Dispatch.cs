using System;
using System.Threading.Tasks;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        /// <summary>
        /// The composition visual of an element.
        /// </summary>
        public static Visual get_ele_visual(this FrameworkElement fe)
        {
            return ElementCompositionPreview.GetElementVisual(fe);
        }

        /// <summary>
        /// Runs the animation an event asks for on fe and calls done when it ends. The kind is the
        /// first ';' part of the parameter's val, the rest are key:value settings:
        /// "rect_change;from-x:..;from-y:..;from-w:..;from-h:..;to-x:..;..;from-opa:..;to-opa:.."
        /// (position and scale, with opacity only when given), "scale_change_center;from-scale:..;
        /// to-scale:..;from-opa:..;to-opa:..", or the name of one of the local animations here
        /// (animation_slide_fade_show_from_bottom, animation_btn_click_slow, ...). Anything else
        /// fades the element in, or out when the event leaves it hidden.
        /// </summary>
        private static void GetAnimation(Action done, Compositor Compositor, do_event_info d_info, FrameworkElement fe, int millsec)
        {
            var pinfo = d_info.do_event_param;
            string val = StaticTool.ValStr(pinfo?.val);
            string kind = val.Split(';')[0].Trim();
            var kv = get_keyvalue_lst(val);
            double D(string k, double def) => kv.ContainsKey(k) ? StaticTool.ValDb(kv[k]) : def;
            bool has_opa = kv.ContainsKey("from-opa") || kv.ContainsKey("to-opa");
            int dur = millsec > 0 ? millsec : 500;
            // The rect and scale animations have no completion hook of their own, so done runs
            // once their duration has passed.
            Action done_after_dur = () => Task.Delay(dur).ContinueWith(t => done?.Invoke());
            var visual = fe.ToVisual();
            switch (kind)
            {
                case "rect_change":
                    animation_rect_to(fe, dur, D("from-x", 0), D("from-y", 0), D("from-w", 1), D("from-h", 1), D("from-opa", 1),
                        D("to-x", 0), D("to-y", 0), D("to-w", 1), D("to-h", 1), D("to-opa", 1), has_opa);
                    done_after_dur();
                    break;
                case "scale_change_center":
                    animation_scalecenter_to(fe, dur, D("from-scale", 1), D("from-opa", 1), D("to-scale", 1), D("to-opa", 1), has_opa);
                    done_after_dur();
                    break;
                case "animation_slide_fade_show_from_bottom":
                    visual.animation_slide_fade_show_from_bottom(fe, done, Compositor, dur);
                    break;
                case "animation_slide_fade_show_from_bottom_small":
                    visual.animation_slide_fade_show_from_bottom_small(fe, done, Compositor, dur);
                    break;
                case "animation_slide_fade_show_from_bottom_slowsmall":
                    visual.animation_slide_fade_show_from_bottom_slowsmall(fe, done, Compositor, dur);
                    break;
                case "animation_slide_fade_show_from_left_small":
                    visual.animation_slide_fade_show_from_left_small(fe, done, Compositor, dur);
                    break;
                case "animation_btn_click":
                    fe.animation_btn_click(done, dur);
                    break;
                case "animation_btn_click_slow":
                    fe.animation_btn_click_slow(done, dur);
                    break;
                case "animation_show_opacity_centerscaletonormal":
                    fe.animation_show_opacity_centerscaletonormal(done, dur);
                    break;
                case "animation_blink_recording":
                    fe.animation_blink_recording(done, dur);
                    break;
                case "animation_blink_recording_fast":
                    fe.animation_blink_recording_fast(done, dur);
                    break;
                case "animation_jump":
                    fe.PlayShakeAnimationVertical(animationCompleteCallback: done);
                    break;
                case "look_up_animation":
                    fe.look_up_animation(done, dur);
                    break;
                default:
                    if (pinfo != null && pinfo.visible_after_event == false)
                        visual.Hide_Opacity(fe, done, Compositor, dur);
                    else
                        visual.Show_Opacity(fe, done, Compositor, dur);
                    break;
            }
        }
    }
}
