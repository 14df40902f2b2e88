/*
 * Builds the horizontal loading page as a plain object tree with no logic of its own. The root,
 * page_loading, starts hidden and holds a full-screen mask and background image. Over those sits a
 * centered 1920x1080 design canvas with a title, a logo, a home button, a result image framed by
 * shadow and overlay layers, a hidden background-run button, a loading video and a wait audio
 * clip. Behaviour is declared as event lists. The root's events_after_loaded slides the page in
 * and starts the loading media, and the home button carries a nested go-home chain.
 */
using System.Collections.Generic;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Holds no fields, so every GetPage call constructs brand-new objects and a caller may change
    /// the returned tree without affecting later calls.
    /// </summary>
    public class H_Page_Loading
    {
        /// <summary>
        /// Returns the root item with visible = false. It becomes visible only through the slide-in
        /// in events_after_loaded, whose visible_after_event = true leaves it shown once the
        /// 500+301 = 801 ms animation ends. The home chain's slide-out uses the same 801 ms with
        /// visible_after_event = false, so entering and leaving take equal time.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The two first children are sized with fit_to_screen_scl instead of fixed width and
            // height, so they cover the whole screen. The third child is a fixed 1920x1080 canvas
            // centered with enable_viewbox_corner, so every left/top value inside it is in canvas
            // units, not screen pixels.
            return new uiitem_base
            {
                id = "69a8ed46-7696-434a-99a2-efaef6fe0424",
                uicode = "page_loading",
                uiname = "加载",
                visible = false,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>
                {
                    new uiitem_base
                    {
                        // This mask is the bottom layer, stretched with Stretch.Fill over the full
                        // screen so no gap shows behind the UniformToFill background image above
                        // it. bg_color is given as four comma-separated components.
                        id = "2ba26bc6-4fcd-4cd1-b1d7-d0efc73e1065",
                        uicode = "pure-mask-loading",
                        layer_type = layertype.BG_Container,
                        stretch = Stretch.Fill,
                        fit_to_screen_scl = true,
                        bg_color = "255,227,227,227",
                    },
                    new uiitem_base
                    {
                        id = "774fa453-ef35-4ea3-b714-ab5e827e1233",
                        uicode = "pho_loading_bg",
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        fit_to_screen_scl = true,
                        file_path = "solu_assets\\screen-hor\\none.png",
                    },
                    new uiitem_base()
                    {
                        id = "30289d48-f7b4-421b-b657-98a38b51576e",
                        uicode = "6dc4395f-88a3-4ca8-8ee1-95080b50f0ce",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Center,
                        verticalAlignment = VerticalAlignment.Center,
                        width = 1920,
                        height = 1080,
                        enable_align_correct = true,
                        ele_childs = new List<uiitem_base> {
                            new uiitem_base
                            {
                                // This is the first child of the 1920x1080 canvas, and its
                                // siblings are placed in canvas coordinates. For example, the
                                // title is 356 wide at left 780, so its center is 780 + 178 = 958.
                                // The result image is 550 wide at left 684, centered at 959. The
                                // loading video is 350 wide at left 785, centered at 960. The
                                // video is 350 high at top 387, so its middle at 562 matches the
                                // result image's middle, 236 + 325 = 561. The shadow container and
                                // the dark overlay share the result image's 550x650 rectangle at
                                // 684,236. Their ext_1 names pho_loading_imgresult in visible-ref
                                // and hide-ref, tying their visibility to that image.
                                id = "4f6b04f9-516d-40a0-a1d8-e952711d44ae",
                                uicode = "pho_mul_bg_tmplt_inner",
                                layer_type = layertype.Img,
                                stretch = Stretch.Fill,
                                width = 1920,
                                height = 1080,
                                file_path = "solu_assets\\screen-hor\\none.png",
                            },
                            new uiitem_base
                            {
                                id = "c1519b71-2642-4720-bd6e-8f560a857321",
                                uicode = "img-title-waiting",
                                uiname = "顶部title图片",
                                layer_type = layertype.Img,
                                width = 356,
                                height = 128,
                                left = 780,
                                top = 40,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                file_path = "solu_assets\\screen-hor\\title-print.png",
                            },
                            new uiitem_base
                            {
                                id = "b5a9698d-6372-461f-ab76-d37945cc6587",
                                uicode = "img-lg-waiting",
                                uiname = "logo",
                                layer_type = layertype.Img,
                                width = 306,
                                height = 63,
                                left = 30,
                                top = 30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                file_path = "solu_assets\\screen-hor\\dalmero-hor.png",
                            },
                            new uiitem_base
                            {
                                id = "f8620465-067d-44da-83e4-08f18c0a056a",
                                uicode = "code-gohome-loading",
                                uiname = "返回主页",
                                layer_type = layertype.Img,
                                width = 76,
                                height = 76,
                                left = 604,
                                top = 70,
                                enable_btnstyle = true,
                                file_path = "solu_assets\\screen-hor\\home.png",
                                bg_color = "1,0,0,0",
                                events_after_click = new List<condition_event_info>
                                {
                                    new condition_event_info
                                    {
                                        // This condition has no conditions list. Its single event
                                        // is a holder with enable = false and no do_event of its
                                        // own. The real go-home chain is attached to that holder's
                                        // events_after_done, not directly to the click, so that
                                        // flag decides whether the chain below is reached.
                                        id = "c3a038d5-8e0b-4456-b98f-3afa09a79223",
                                        events = new List<do_event_info>
                                        {
                                            new do_event_info{
                                                // No do_event is set here, so this entry only
                                                // carries the enable flag and the nested chain.
                                                id = "7b176b05-df73-4fde-896b-59b5a002a119",
                                                enable = false,
                                                events_after_done = new List<condition_event_info>{
                                                    new condition_event_info{
                                                        // Going home: send "home", close the camera,
                                                        // resume the default page, pause the loading,
                                                        // template and main pages, then slide this page out
                                                        // and switch to the main page.
                                                        id = "110d1308-fee1-46d3-9eee-2942714c9e8d",
                                                        events = new List<do_event_info>{
                                                            new do_event_info{
                                                                // Publishes the plain value "home" to subscribers.
                                                                // It is the first entry of the chain, so listeners
                                                                // receive it before the liveview stop, the media
                                                                // events and the delayed slide-out. The media_play
                                                                // and media_stop that follow use is_asyn = false, so
                                                                // they are meant to complete in order before the 200
                                                                // ms-delayed animation.
                                                                id = "52d48a8c-52c7-4d33-8f22-5578566dae65",
                                                                do_event = eventtype.publish_subscriber,
                                                                do_event_param = new param_info{
                                                                    id = "16d74145-af45-4ee3-aa3b-be0eabf26ce4",
                                                                    val = "home"
                                                                }
                                                            },
                                                            new do_event_info{
                                                                id = "4347c4f7-c237-4296-8007-766b84693b0c",
                                                                do_event = eventtype.stop_real_liveview,
                                                            },
                                                            new do_event_info{
                                                                id = "3035b558-7adf-4238-8a0c-06c5dd419a29",
                                                                do_event = eventtype.media_play,
                                                                is_asyn = false,
                                                                do_event_param = new param_info{
                                                                    id = "75b08373-19d0-4727-a589-092771249b0f",
                                                                    target_uicode = "page-default"
                                                                }
                                                            },
                                                            new do_event_info{
                                                                id = "9e6bbcee-09db-4a91-b8cc-51d245d6903e",
                                                                do_event = eventtype.media_stop,
                                                                is_asyn = false,
                                                                do_event_param = new param_info{
                                                                    id = "4d607b2e-0d05-4cdb-8b0a-31b4d8ff2019",
                                                                    target_uicode = "page_loading,page_slt_printtmplat,page-pho-main"
                                                                }
                                                            },
                                                            new do_event_info{
                                                                id = "dfedb50b-9748-4282-b521-fba2e2a0bc5f",
                                                                do_event = eventtype.do_animation,
                                                                do_event_delay = 200,
                                                                do_event_param = new param_info{
                                                                    id = "f90b176a-7ce3-4e29-bf05-2ae51e0571c7",
                                                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                                                                    animation_dur_millsec = 500+301,
                                                                    visible_after_event = false,
                                                                    target_uicode = "page_loading"
                                                                },
                                                                events_after_done = new List<condition_event_info>{
                                                                    new condition_event_info{
                                                                        // This follow-up runs after the slide-out animation
                                                                        // has finished. The main page is therefore added
                                                                        // only once page_loading has moved away and been set
                                                                        // invisible, not while both are animating. The
                                                                        // media_stop above also listed page-pho-main, and
                                                                        // this step brings it back.
                                                                        id = "c2d1c20d-bc62-416b-aa7e-d42e69ae9f0f",
                                                                        events = new List<do_event_info>
                                                                        {
                                                                            new do_event_info{
                                                                                // add_page targets page-pho-main by uicode. A change
                                                                                // to that page's uicode has to be made here and in
                                                                                // the media_stop target list above.
                                                                                id = "308ee0ad-493e-43a9-a566-15ddb5609ed7",
                                                                                do_event = eventtype.add_page,
                                                                                do_event_param = new param_info{
                                                                                    id = "8f0278a4-fba0-4909-891c-dc45316c10be",
                                                                                    target_uicode = "page-pho-main"
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                },
                                                            },
                                                            new do_event_info{
                                                                id = "6b130314-3204-419a-acb2-9bcb43c82c98",
                                                                do_event_delay = 100,
                                                                events_after_done = new List<condition_event_info>{
                                                                    new condition_event_info{
                                                                        // A holder event with do_event_delay = 100 and no
                                                                        // do_event of its own. Its follow-up is gated by a
                                                                        // condition, so the second-screen step runs about
                                                                        // 100 ms after the chain starts, alongside the 200
                                                                        // ms-delayed slide-out, not after it.
                                                                        id = "c77d5fa4-cdbc-4ac3-b552-0d36d94f3b00",
                                                                        name = "条件性执行：启用副屏 ",
                                                                        conditions = new List<do_event_conditon>{
                                                                            new do_event_conditon{
                                                                                // The condition reads the KeyValueDict system
                                                                                // variable under the key "enable-screen2" and
                                                                                // compares it with the string "true". Any other
                                                                                // value, or a missing key, leaves the condition
                                                                                // unmet, and the reference below is skipped.
                                                                                id = "e60055d6-2916-4e7d-bf4b-7033df9e3861",
                                                                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                                                                target_val = "true",
                                                                                target_sysvar_param = "enable-screen2",
                                                                            },
                                                                        },
                                                                        events = new List<do_event_info>{
                                                                            new do_event_info{
                                                                                // do_event_ref runs the events_after_click list
                                                                                // already defined on the item
                                                                                // "s2-code-gohome-loading", so the second screen's
                                                                                // go-home steps are not repeated here. If that
                                                                                // uicode is absent, nothing here provides a
                                                                                // replacement.
                                                                                id = "34b12c99-7838-4d9c-a986-fb11317337b6",
                                                                                do_event = eventtype.do_event_ref,
                                                                                do_event_param = new param_info{
                                                                                    id = "57f5d3ad-1872-4410-bbf3-1783c1b12aa7",
                                                                                    target_uicode = "s2-code-gohome-loading",
                                                                                    ref_event_name = "events_after_click"
                                                                                }
                                                                            },
                                                                        }
                                                                    },
                                                                },
                                                            },
                                                        },
                                                    },
                                                }
                                            },
                                        },
                                    },
                                },
                            },
                            new uiitem_base
                            {
                                id = "0cb03c8f-9156-47be-9269-fa60105528c9",
                                uicode = "d3-prt-common-loading",
                                uiname = "3D阴影背景-通用",
                                visible = false,
                                layer_type = layertype.BG_Container,
                                width = 550,
                                height = 650,
                                left = 684,
                                top = 236,
                                ext_1 = "DropShadowEffectUwp;visible-ref:pho_loading_imgresult;hide-ref:pho_loading_imgresult;",
                            },
                            new uiitem_base
                            {
                                id = "774fa453-ef35-4ea3-b714-ab5e827e1234",
                                uicode = "pho_loading_imgresult",
                                layer_type = layertype.Img,
                                stretch = Stretch.UniformToFill,
                                width = 550,
                                height = 650,
                                left = 684,
                                top = 236,
                                file_path = "solu_assets\\screen-hor\\none.png",
                            },
                            new uiitem_base
                            {
                                layer_type = layertype.BG_Container,
                                width = 550,
                                height = 650,
                                left = 684,
                                top = 236,
                                bg_color = "50,0,0,0",
                                visible = false,
                                ext_1 = "visible-ref:pho_loading_imgresult;hide-ref:pho_loading_imgresult;cut-by-template;",
                            },
                            new uiitem_base
                            //按钮：后台运行
                            {
                                id = "266f6698-0111-4f09-9a21-01e2ae2492a0",
                                uicode = "container_img_real_1_background-copy-copy",
                                uiname = "按钮：后台运行",
                                visible = false,
                                clip_to_bounds = false,
                                width = 315,
                                height = 88,
                                left = 800,
                                top = 920,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color = "1,0,0,0",
                                ele_childs = new List<uiitem_base> {
                                    new uiitem_base
                                    {
                                        // The outer container of this button starts with visible =
                                        // false, so the whole button is hidden until some event
                                        // shows it. It is 315 wide at left 800, giving a center of
                                        // 957.5 on the 1920 canvas. At top 920 it sits just below
                                        // the result image, which ends at 236 + 650 = 886. Its
                                        // image comes from the screen-ver asset folder, unlike the
                                        // other images on this page, which use screen-hor.
                                        id = "578e5d6c-cd64-43e4-ba38-06d74db21427",
                                        uicode = "img_real_1_background-copy",
                                        uiname = "按钮：后台运行",
                                        layer_type = layertype.Img,
                                        width = 315,
                                        height = 88,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        enable_btnstyle = true,
                                        file_path = "solu_assets\\screen-ver\\stp-next.png",
                                        events_after_click = new List<condition_event_info> {
                                            new condition_event_info{
                                                // The click list runs in declared order:
                                                // touch_keyboard_on and stop_real_liveview are
                                                // synchronous (is_asyn = false), the visible event
                                                // targeting this same image waits 1000 ms, and the
                                                // extension event "addto-task-background" is last.
                                                // The effect_name string below gives the drop-shadow
                                                // parameters as one semicolon-separated string.
                                                id = "473b76a4-8182-4c17-a01e-ac3b64321e38",
                                                events = new List<do_event_info>{
                                                    new do_event_info{
                                                        // Targets this button's own uicode,
                                                        // img_real_1_background-copy. Because is_asyn =
                                                        // false it runs before the following events are
                                                        // started.
                                                        id = "e07b995b-b92b-474c-9070-94bfb41ce025",
                                                        do_event = eventtype.touch_keyboard_on,
                                                        is_asyn = false,
                                                        do_event_param = new param_info{
                                                            id = "43381708-d0a6-40ae-9396-f9f326749132",
                                                            target_uicode = "img_real_1_background-copy"
                                                        }
                                                    },
                                                    new do_event_info{
                                                        id = "c5a204c5-e856-4da5-b669-c46171dab1c3",
                                                        do_event = eventtype.visible,
                                                        do_event_delay = 1000,
                                                        do_event_param = new param_info{
                                                            id = "5a938e3f-b829-4897-8bac-be0186c5738a",
                                                            target_uicode = "img_real_1_background-copy"
                                                        }
                                                    },
                                                    new do_event_info{
                                                        id = "d273b30e-e101-46ec-aeed-01b361a96046",
                                                        do_event = eventtype.stop_real_liveview,
                                                        is_asyn = false,
                                                    },
                                                    new do_event_info{
                                                        id = "c1a60cd7-d331-4f74-bf06-d116fcf43be4",
                                                        do_event = eventtype.event_ext,
                                                        event_name = "添加到后台任务",
                                                        event_ext_name = "addto-task-background",
                                                    }
                                                }
                                            }
                                        },
                                        effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8"
                                    },
                                },
                            },
                            new uiitem_base()
                            {
                                id = "ab2bac11-7e6e-4de2-bf12-2f6ca9fe5114",
                                uicode = "vd-loading",
                                layer_type = layertype.Media,
                                width = 350,
                                height = 350,
                                left = 785,
                                top = 387,
                                is_auto_play = false,
                                alpha_tolerance = 0.8,
                                alpha_method = 0,
                                file_path = "solu_assets\\screen-hor\\mp4\\loading.mp4",
                                alpha_color = "1,0,1",
                            },
                            new uiitem_base()
                            {
                                id = "dabe3dd1-c524-48da-8b3a-250831bbcfc5",
                                uicode = "ad-wait",
                                layer_type = layertype.Audio,
                                is_media_loop = false,
                                is_auto_play = false,
                                file_path = "solu_assets\\common\\wav\\请稍等.wav",
                            },
                        }
                    },
                },
                events_after_loaded = new List<condition_event_info>{
                    new condition_event_info{
                        // This on-load chain has no conditions, so it runs on every load of the
                        // page. Its order is: set the socket polling interval, pause-loading
                        // (synchronous), resume-loading for vd-loading (synchronous), the 801 ms
                        // slide-in through the animation_local extension, make vd-loading visible,
                        // and finally play ad-wait after 1000 ms. Both media items have
                        // is_auto_play = false, so the visible and play events are what start
                        // them.
                        id = "2128a54e-ead8-4b63-8ada-9756fc3190a8",
                        events = new List<do_event_info>
                        {
                            new do_event_info{
                                // 1000+"" is string concatenation, so the parameter value is the
                                // text "1000". The AI result page sets the same extension to "300"
                                // on its own load, so the interval in effect depends on which page
                                // loaded last.
                                id = "d9cbc0de-875e-4b2d-9194-197124a145e8",
                                do_event = eventtype.event_ext,
                                event_name = "更新socket数据获取频率",
                                event_ext_name = "update-socket-interval",
                                do_event_param = new param_info{
                                    id = "4c4d43b3-ac23-4cfc-8d45-06ebcd542e13",
                                    val = 1000+"",
                                },
                            },
                            new do_event_info{
                                id = "d614120c-07e4-4123-960d-4af095f57017",
                                do_event = eventtype.event_ext,
                                event_ext_name = "pause-loading",
                                is_asyn = false,
                            },
                            new do_event_info{
                                id = "a51a0543-51c6-47c4-8914-995c2f34629e",
                                do_event = eventtype.event_ext,
                                event_ext_name = "resume-loading",
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "84fcd398-0670-4c09-8eac-cd51cf5a388c",
                                    target_uicode = "vd-loading"
                                }
                            },
                            new do_event_info{
                                id = "b7a83772-4fb1-43a5-afa4-0de82bfc6cee",
                                do_event = eventtype.event_ext,
                                do_event_param = new param_info{
                                    id = "bcf71e77-5bf4-47fe-a79d-e35cea109db8",
                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
                                    animation_dur_millsec = 500+301,
                                    target_uicode = "page_loading",
                                    visible_after_event = true,
                                    val = "animation_slide_fade_show_from_bottom",
                                },
                                event_ext_name = "animation_local",
                            },
                            new do_event_info{
                                id = "05d7b215-465b-4656-8fb8-fe1f38db9a1a",
                                do_event = eventtype.visible,
                                do_event_param = new param_info{
                                    id = "f65c6586-f895-44b2-b3b9-63315fbd760c",
                                    target_uicode = "vd-loading"
                                },
                            },
                            new do_event_info{
                                id = "42b586dd-60c2-42fb-8192-2770b3540c3f",
                                do_event = eventtype.media_play,
                                do_event_delay = 1000,
                                do_event_param = new param_info{
                                    id = "ae66cebf-a784-4b7b-b70f-d1f847b873ad",
                                    target_uicode = "ad-wait"
                                }
                            }
                        },
                    },
                },
            };
        }
    }
}
