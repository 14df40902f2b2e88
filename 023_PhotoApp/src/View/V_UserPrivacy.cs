using System.Collections.Generic;
using System.Windows.Controls;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// 横版 用户隐私确认
    /// </summary>
    public class H_Page_User_Privacy
    {
        /// <summary>
        /// The builder has no side effects before building; each call just returns a new tree.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root is created with visible = false. The after-load fade-in aimed at
            // "page-user-privacy", with visible_after_event set, is what shows it, so the two
            // uicode strings must stay equal.
            return new uiitem_base()
            {
                uicode = "page-user-privacy",
                uiname = "用户隐私-用于任何需要用户隐私确认的调用",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : img-bg
                    new uiitem_base() {
                        // The background is an Img layer loaded from a relative asset path,
                        // stretched with Stretch.Fill to 1920×1080 and scaled with the screen.
                        // Unlike the auth and sign pages, there are no acrylic or pure-colour mask
                        // layers.
                        uicode="img-bg-user-privacy",
                        layer_type = layertype.Img,
                        width=1920,
                        height=1080,
                        fit_to_screen_scl=true,
                        stretch = Stretch.Fill,
                        file_path = @"solu_assets\common\user-privacy\h.png",
                    },

                    // layer 1 : buttons
                    new uiitem_base()
                    {
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Left,
                        verticalAlignment = VerticalAlignment.Top,
                        width = 1920,
                        height = 1080,
                        enable_align_correct= true,
                        ele_childs= new List<uiitem_base> {
                            new uiitem_base() {
                                // This container fills the design area with bg_color "0,0,0,0".
                                // The buttons' left and top values are measured in its 1920×1080
                                // coordinates.
                                stretch = Stretch.Fill,
                                width = 1920,
                                height = 1080,
                                bg_color = "0,0,0,0",
                                ele_childs = new List<uiitem_base>() {
                                    // =拒绝
                                    new uiitem_base() {
                                        // Button geometry: the cancel button runs from x 530 to
                                        // 940 (left 530 plus width 410). The confirm button starts
                                        // at 980, leaving a 40 gap, and ends at 1390. That leaves
                                        // 530 on each side, so the pair is centred. Top 890 plus
                                        // height 110 puts the bottom edge at 1000, which is 80
                                        // above the 1080 edge.
                                        uicode="ele-auth-user_privacy-cancel",
                                        width = 410,
                                        height = 110,
                                        left = 530,
                                        top = 890,
                                        layer_type = layertype.Img,
                                        file_path = @"solu_assets\common\user-privacy\not.png",
                                        enable_btnstyle =true,
                                        events_after_click = new List<condition_event_info> {
                                            new condition_event_info(){
                                                // This click handler has one event list with no
                                                // condition set, and pressing the button runs it
                                                // directly.
                                                events = new List<do_event_info>(){
                                                    new do_event_info() {
                                                        // Cancel and confirm write the same key, differing
                                                        // only in val ("cancel" here, "true" on confirm).
                                                        // Whatever reads the key tells the choice apart by
                                                        // that value, so both the key string and the two
                                                        // values must match in both orientations.
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info(){
                                                            val= "cancel" ,
                                                            key= "finish-auth-startbtn-privacy",
                                                        }
                                                    },
                                                },
                                            }
                                        }
                                    },
                                    // ==确定
                                    new uiitem_base() {
                                        uicode="ele-auth-user_privacy-confirm",
                                        width = 410,
                                        height = 110,
                                        left = 980,
                                        top = 890,
                                        layer_type = layertype.Img,
                                        file_path = @"solu_assets\common\user-privacy\ok.png",
                                        enable_btnstyle =true,
                                        events_after_click = new List<condition_event_info> {
                                            new condition_event_info(){
                                                // This is the confirm handler, the same as cancel's
                                                // apart from the value it writes.
                                                events = new List<do_event_info>(){
                                                    new do_event_info() {
                                                        // The key must be spelled exactly as in the cancel
                                                        // handler, or the two buttons would report to
                                                        // different keys.
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info(){
                                                            val= "true" ,
                                                            key= "finish-auth-startbtn-privacy",
                                                        }
                                                    },
                                                },
                                            }
                                        }
                                    },
                                }
                            },
                         },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        // The events run in list order: the socket-interval extension event first,
                        // then the fade-in after do_event_delay 100, lasting 567 ms.
                        events = new List<do_event_info>(){
                            new do_event_info() {
                                // The extension event is identified by event_ext_name
                                // "update-socket-interval" and carries val "300". It is the same
                                // event the auth-pwd page sends after load.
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
                                     target_uicode = "page-user-privacy",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }

    /// <summary>
    /// 竖版 用户隐私确认
    /// </summary>
    public class V_Page_User_Privacy
    {
        /// <summary>
        /// This portrait builder mirrors H_Page_User_Privacy with the same uicodes, key and values.
        /// It differs in the v.png background, the 1080×1920 size, and the button sizes and
        /// positions.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The uicode and uiname equal the landscape root's, so code addressing
            // "page-user-privacy" reaches whichever orientation was built.
            return new uiitem_base()
            {
                uicode = "page-user-privacy",
                uiname = "用户隐私-用于任何需要用户隐私确认的调用",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = [
                    // layer 0 : img-bg
                    new uiitem_base() {
                        // This is the same background layer as landscape, using v.png at
                        // 1080×1920.
                        uicode="img-bg-user-privacy",
                        layer_type = layertype.Img,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        stretch = Stretch.Fill,
                        file_path = @"solu_assets\common\user-privacy\v.png",
                    },

                    // layer 1 : buttons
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
                                // The buttons below are placed in this container's 1080×1920
                                // design coordinates.
                                stretch = Stretch.Fill,
                                width = 1080,
                                height = 1920,
                                bg_color = "0,0,0,0",
                                ele_childs = new List<uiitem_base>() {
                                    // =拒绝
                                    new uiitem_base() {
                                        // Portrait button geometry: the cancel button runs from x
                                        // 90 to 520 (width 430). The confirm button starts at 550,
                                        // leaving a 30 gap, and ends at 980. That leaves 90 on the
                                        // left and 100 on the right of 1080. Top 1445 plus height
                                        // 140 puts the bottom edge at 1585, which is 335 above the
                                        // 1920 edge.
                                        uicode="ele-auth-user_privacy-cancel",
                                        width = 430,
                                        height = 140,
                                        left = 90,
                                        top = 1445,
                                        layer_type = layertype.Img,
                                        file_path = @"solu_assets\common\user-privacy\not.png",
                                        enable_btnstyle =true,
                                        events_after_click = new List<condition_event_info> {
                                            new condition_event_info(){
                                                events = new List<do_event_info>(){
                                                    new do_event_info() {
                                                        // This writes "cancel" to the same key as the
                                                        // landscape cancel button.
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info(){
                                                            val= "cancel" ,
                                                            key= "finish-auth-startbtn-privacy",
                                                        }
                                                    },
                                                },
                                            }
                                        }
                                    },
                                    // ==确定
                                    new uiitem_base() {
                                        uicode="ele-auth-user_privacy-confirm",
                                        width = 430,
                                        height = 140,
                                        left = 550,
                                        top = 1445,
                                        layer_type = layertype.Img,
                                        file_path = @"solu_assets\common\user-privacy\ok.png",
                                        enable_btnstyle =true,
                                        events_after_click = new List<condition_event_info> {
                                            new condition_event_info(){
                                                events = new List<do_event_info>(){
                                                    new do_event_info() {
                                                        // This writes "true" to the same key, matching the
                                                        // landscape confirm button.
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info(){
                                                            val= "true" ,
                                                            key= "finish-auth-startbtn-privacy",
                                                        }
                                                    },
                                                },
                                            }
                                        }
                                    },
                                }
                            },
                         },
                    }
                ],
                events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                        // The after-load sequence matches landscape: socket interval "300" first,
                        // then the fade-in aimed at "page-user-privacy" with delay 100 and 567 ms.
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
                                     target_uicode = "page-user-privacy",
                                 }
                             }
                        },
                    }
                }
            };
        }
    }
}
