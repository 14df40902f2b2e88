/*
 * Builds the large-signature page in two orientations as uiitem_base trees: H_Page_Sign for
 * landscape 1920×1080 and V_Page_Sign for portrait 1080×1920. Both call SignHelper.InitEvents
 * before building. Both return the same structure with identical id and uicode strings. That
 * structure is a hidden root "page-sign", an acrylic layer, a pure-colour layer, and a top-left
 * content layer holding three hidden 1×1 placeholders followed by a full-size element whose type
 * UC_SignFast is named in ext_1. After load, a fade-in aimed at "page-sign" shows the page. The
 * portrait tree differs in size and in also setting fit_to_screen_scl on its inner containers and
 * on the sign element.
 */
using PhotoApp.Modules;
using Shazzam;
using System.Collections.Generic;
using System.Windows.Controls;
using Windows.UI;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;

namespace PhotoApp.View
{
    /// <summary>
    /// 横版 大字签名
    /// </summary>
    public class H_Page_Sign
    {
        /// <summary>
        /// Every call runs InitEvents again and returns a new tree; nothing is cached.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The sign helper's events are set up before the page is built; solu_builtin builds it once.
            SignHelper.InitEvents();
            // This root's id and uicode equal V_Page_Sign's exactly. Anything that finds the page
            // by either string gets the same keys whichever orientation built it, and only the
            // sizes tell the two apart.
            return new uiitem_base()
            {
                id = "d9fec720-9549-448d-a557-16d51ae67915",
                uicode = "page-sign",
                uiname = "大字签名",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : mask
                    new uiitem_base() {
                        // These background layers match the portrait version in ids, uicodes,
                        // effect and bg_color "120,0,0,0", and differ only in using 1920×1080 for
                        // width and height.
                        id="b03fc818-09ca-4f52-8a79-ad0b68c31ad3",
                        uicode="3165a83d-ac87-420d-b177-449c9156d79d",
                        layer_type = layertype.PureColor,
                        width=1920,
                        height=1080,
                        fit_to_screen_scl=true,
                        effect_name = "AcrylicBrush",
                    },
                    // layer 1 : dark mask
                    new uiitem_base() {
                        id="f5e1d9b7-062e-4593-8b2b-c7ff469f81b1",
                        uicode="3b6828dd-50ef-4c2b-b886-815ca58175e0",
                        layer_type = layertype.PureColor,
                        width=1920,
                        height=1080,
                        fit_to_screen_scl=true,
                        bg_color = "120,0,0,0",
                    },
                    // layer 2 : big-font-sign
                    new uiitem_base()
                    {
                        id = "fc3e45c5-9028-41fe-9c40-9f896f964fe0",
                        uicode= "017ed902-0693-48d2-b464-306df6da2e7f",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Left,
                        verticalAlignment = VerticalAlignment.Top,
                        width = 1920,
                        height = 1080,
                        enable_align_correct= true,
                        ele_childs= new List<uiitem_base> {
                            new uiitem_base() {
                                // In landscape only the root and the two background layers set
                                // fit_to_screen_scl; this container, its wrapper and the sign
                                // element do not. The portrait builder sets the flag on all of
                                // them, so a scaling change must be made in both builders.
                                id = "bf5ef848-ba16-4ef7-a8e4-a4d40b470af9",
                                uicode= "209df80a-add9-40d4-8cb1-4caa55006d01",
                                width = 1920,
                                height = 1080,
                                ele_childs = [
                                // layer 2: center
                                new uiitem_base(){
                                    // These are three placeholders: "sign-img-cx",
                                    // "sign-img-reset" and "sign-img-cz". Each is 1×1, hidden,
                                    // need_load false, and has no ext_1 or events here. They come
                                    // before the sign element, so the sign element is the last
                                    // child.
                                    uicode = "sign-img-cx",
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base(){
                                    uicode = "sign-img-reset" ,
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base(){
                                    uicode = "sign-img-cz",
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base() {
                                        id = "250c5c5c-bb60-43c8-a5fb-911fbfa62406",
                                        uicode = "ele-large-sign",
                                        uiname = "签名组件",
                                        width = 1920,
                                        height = 1080,
                                        left = 0,
                                        top = 0,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        ext_1 = "TypeByName:UC_SignFast;",
                                    },
                                ],
                            },
                        },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        // This is the page's only after-load event, a fade-in with delay 100 and
                        // 567 ms aimed at "page-sign". Unlike the auth-pwd page, no
                        // socket-interval event runs.
                        id="80556a8b-cde3-4cbd-9c17-7cf533d810eb",
                        events = new List<do_event_info>(){
                             new do_event_info() {
                                 id="7a40f3f0-fc04-4822-bb64-5450cec5d54f",
                                 do_event = eventtype.do_animation,
                                 do_event_delay=100,
                                 do_event_param = new param_info(){
                                     id="af628cc4-8aaf-49e9-a0cf-504065008d63",
                                     animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                     animation_dur_millsec = 567,
                                     visible_after_event = true,
                                     target_uicode = "page-sign",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }

    /// <summary>
    /// 竖版 大字签名
    /// </summary>
    public class V_Page_Sign
    {
        /// <summary>
        /// This builder mirrors the landscape one: the same InitEvents call, the same ids and
        /// uicodes, and the same child order. Only the dimensions and the extra fit_to_screen_scl
        /// flags differ.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Like the landscape page, this calls SignHelper.InitEvents; solu_builtin builds one of the two, once.
            SignHelper.InitEvents();
            // Width and height are swapped relative to H_Page_Sign. The fade target "page-sign"
            // stays the same, so the animation works with either tree.
            return new uiitem_base()
            {
                id = "d9fec720-9549-448d-a557-16d51ae67915",
                uicode = "page-sign",
                uiname = "大字签名",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : mask
                    new uiitem_base() {
                        // These layers use the same id and uicode strings as the landscape layers,
                        // sized 1080×1920.
                        id="b03fc818-09ca-4f52-8a79-ad0b68c31ad3",
                        uicode="3165a83d-ac87-420d-b177-449c9156d79d",
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        effect_name = "AcrylicBrush",
                    },
                    // layer 1 : dark mask
                    new uiitem_base() {
                        id="f5e1d9b7-062e-4593-8b2b-c7ff469f81b1",
                        uicode="3b6828dd-50ef-4c2b-b886-815ca58175e0",
                        layer_type = layertype.PureColor,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        bg_color = "120,0,0,0",
                    },
                    // layer 2 : big-font-sign
                    new uiitem_base()
                    {
                        id = "fc3e45c5-9028-41fe-9c40-9f896f964fe0",
                        uicode="017ed902-0693-48d2-b464-306df6da2e7f",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Left,
                        verticalAlignment = VerticalAlignment.Top,
                        width = 1080,
                        height = 1920,
                        enable_align_correct= true,
                        fit_to_screen_scl = true,
                        ele_childs= new List<uiitem_base> {
                            new uiitem_base() {
                                // Here fit_to_screen_scl is set on this container, on the wrapper
                                // above it and on the sign element below, not just on the root and
                                // background layers as in landscape.
                                id = "bf5ef848-ba16-4ef7-a8e4-a4d40b470af9",
                                uicode="209df80a-add9-40d4-8cb1-4caa55006d01",
                                width = 1080,
                                height = 1920,
                                fit_to_screen_scl = true,
                                ele_childs = [
                                // layer 2: center
                                new uiitem_base(){
                                    // The three placeholders appear in the same order and with the
                                    // same uicodes as in landscape, so the child list lines up
                                    // index for index between orientations.
                                    uicode = "sign-img-cx",
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base(){
                                    uicode = "sign-img-reset" ,
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base(){
                                    uicode = "sign-img-cz",
                                    width=1,height=1,
                                    visible=false,
                                    need_load=false,
                                },
                                new uiitem_base() {
                                        id = "250c5c5c-bb60-43c8-a5fb-911fbfa62406",
                                        uicode = "ele-large-sign",
                                        uiname = "签名组件",
                                        width = 1080,
                                        height = 1920,
                                        left = 0,
                                        top = 0,
                                        fit_to_screen_scl = true,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        ext_1 = "TypeByName:UC_SignFast;",
                                    },
                                ],
                            },
                        },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        id="80556a8b-cde3-4cbd-9c17-7cf533d810eb",
                        events = new List<do_event_info>(){
                             new do_event_info() {
                                 // This fade-in is identical to the landscape event, including its
                                 // ids, delay 100 and duration 567 ms.
                                 id="7a40f3f0-fc04-4822-bb64-5450cec5d54f",
                                 do_event = eventtype.do_animation,
                                 do_event_delay=100,
                                 do_event_param = new param_info(){
                                     id="af628cc4-8aaf-49e9-a0cf-504065008d63",
                                     animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                     animation_dur_millsec = 567,
                                     visible_after_event = true,
                                     target_uicode = "page-sign",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }
}
