/*
 * Builds two portrait 1080×1920 authentication overlays as declarative uiitem_base trees: a
 * password page and a face-recognition page. Each root starts hidden and stacks three layers: a
 * full-screen layer with the "AcrylicBrush" effect, a pure-colour layer, and a top-left-aligned
 * content layer. The content layer hosts one control whose type is named in ext_1. After load,
 * each page runs a fade-in animation whose target_uicode is the page's own uicode, with
 * visible_after_event set. Only the password page runs the auth helpers' InitEvent calls and sends
 * the socket-interval extension event. The face page gives every node a fixed id string and sets
 * need_load = false on its root.
 */
using PhotoApp.Modules;

using System.Collections.Generic;
using System.Windows.Controls;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// 竖版 密码认证
    /// </summary>
    public class V_Page_Auth_Pwd
    {
        /// <summary>
        /// Each call returns a fresh tree, and both InitEvent calls run on every call before that
        /// tree is built, so a caller that invokes this twice also initialises the helpers twice.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Both helpers' events are initialised before the page tree exists; solu_builtin builds this page
            // once, so they are registered once.
            AuthApiHelper.InitEvent();
            AuthHelper.InitEvent();
            // The root is created with visible = false. It is shown by the after-load fade-in,
            // whose target_uicode "page-auth-pwd" must stay equal to this uicode, or the animation
            // is aimed at some other element.
            return new uiitem_base()
            {
                uicode = "page-auth-pwd",
                uiname = "鉴权-密码-用于任何需要密码鉴权的调用",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : mask
                    new uiitem_base() {
                        // This layer sets effect_name and no bg_color, while the next layer sets
                        // bg_color "0,0,0,0" and no effect. Both scale with the screen like the
                        // root.
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        effect_name = "AcrylicBrush",
                    },
                    // layer 1 : dark mask
                    new uiitem_base() {
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        bg_color = "0,0,0,0",
                    },
                    // layer 2 : auth-pwd
                    new uiitem_base()
                    {
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Left,
                        verticalAlignment = VerticalAlignment.Top,
                        width = 1080,
                        height = 1920,
                        enable_align_correct= true,
                        ele_childs= new List<uiitem_base> {
                            new uiitem_base() {
                                // This inner container fills the 1080×1920 design area with
                                // Stretch.Fill and bg_color "0,0,0,0". Its child's left and top
                                // values are therefore page design coordinates.
                                stretch = Stretch.Fill,
                                width = 1080,
                                height = 1920,
                                bg_color = "0,0,0,0",
                                ele_childs = new List<uiitem_base>() {
                                    new uiitem_base() {
                                        // The input box is placed absolutely. Left 89 plus width
                                        // 910 ends at x 999, leaving 89 on the left and 81 on the
                                        // right of the 1080 width. Top 582 plus height 550 ends at
                                        // y 1132. The box's content comes from the UC_AuthPwdInput
                                        // type named in ext_1, not from child layers here.
                                        uicode = "ele-auth-pwd",
                                        uiname = "密码录入组件",
                                        width = 910,
                                        height = 550,
                                        left = 89,
                                        top = 582,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        ext_1 = "TypeByName:UC_AuthPwdInput;",
                                    },
                                }
                            },
                         },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        // These events run in list order after load. First comes the
                        // update-socket-interval extension event with val "300". Then comes the
                        // fade-in, with do_event_delay 100 and a 567 ms duration.
                        events = new List<do_event_info>(){
                            new do_event_info() {
                                do_event = eventtype.event_ext,
                                do_event_param = new param_info(){ val = "300" },
                                event_name = "更新socket数据获取频率",
                                event_ext_name = "update-socket-interval",
                            },
                             new do_event_info() {
                                 do_event = eventtype.do_animation,
                                 do_event_delay=100,
                                 do_event_param = new param_info(){
                                     animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                     animation_dur_millsec = 567,
                                     visible_after_event = true,
                                     target_uicode = "page-auth-pwd",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }

    /// <summary>
    /// 竖版 人脸识别
    /// </summary>
    public class V_Page_FaceRec
    {
        /// <summary>
        /// Unlike the password builder, this one initialises no helpers and adds no socket-interval
        /// event; it only builds and returns the tree.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root combines need_load = false with visible = false. Its uicode
            // "page-auth-face" is repeated as the fade-in target below, so the two must change
            // together.
            return new uiitem_base()
            {
                need_load = false,
                id="8bb96cac-7d65-4ff3-975f-f029e5f117e3",
                uicode = "page-auth-face",
                uiname = "人脸认证",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : mask
                    new uiitem_base() {
                        // These two background layers repeat the password page's layout but carry
                        // fixed GUID-form ids and uicodes. The second layer uses bg_color
                        // "120,0,0,0" where the password page uses "0,0,0,0".
                        id="b67fb8f7-52a4-4db3-b94f-57f767da16e8",
                        uicode="c01a1513-0922-49bd-9388-9787a10da4b9",
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        effect_name = "AcrylicBrush",
                    },
                    // layer 1 : dark mask
                    new uiitem_base() {
                        id="f97400ce-7fc3-4cd9-8c93-89891b5e8901",
                        uicode="927f3061-4fb6-41fa-a432-d0c577fd2bbc",
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        bg_color = "120,0,0,0",
                    },
                    // layer 2 : face-rec
                    new uiitem_base()
                    {
                        id="4151b4a8-fa61-4e81-ba8e-d23a99d9a5a4",
                        uicode="a7841646-2f58-4606-b747-980ccd648220",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Left,
                        verticalAlignment = VerticalAlignment.Top,
                        width = 1080,
                        height = 1920,
                        enable_align_correct= true,

                        ele_childs= new List<uiitem_base> {
                            new uiitem_base() {
                                // This container sets neither stretch nor bg_color, unlike the
                                // matching container on the password page.
                                id="27dbdb93-8e6e-45e0-b064-13975d9901a4",
                                uicode="3873e127-b6ec-4ba3-9007-d281e6a2bd4f",
                                width = 1080,
                                height = 1920,
                                ele_childs = new List<uiitem_base> {
                                    new uiitem_base() {
                                        // The face control fills the whole 1080×1920 at the
                                        // default position instead of a placed box. Its type,
                                        // UC_FaceRec, comes from ext_1.
                                        id="e104490e-c188-4d4c-a3d6-9eaa1de43aab",
                                        uicode = "ele-face-rec",
                                        uiname = "签名组件",
                                        width = 1080,
                                        height = 1920,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        ext_1 = "TypeByName:UC_FaceRec;",
                                    },
                                }
                            },
                         },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        id="b340685e-958c-42b4-a8c5-8ea6c18ee006",
                        events = new List<do_event_info>(){
                             new do_event_info() {
                                 // This is the page's only after-load event: the same fade-in as
                                 // the password page, with delay 100 and 567 ms, aimed at
                                 // "page-auth-face".
                                 id="bcbbb5b3-d5ce-4834-9d12-a0c7ba9a8ecf",
                                 do_event = eventtype.do_animation,
                                 do_event_delay=100,
                                 do_event_param = new param_info(){
                                     id="80a2e3d8-2751-4b4e-9774-00c764030d95",
                                     animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                     animation_dur_millsec = 567,
                                     visible_after_event = true,
                                     target_uicode = "page-auth-face",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }
}
