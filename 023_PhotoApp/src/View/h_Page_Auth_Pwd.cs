/*
 * Builds the hidden 1920x1080 password-authentication page after registering the AuthApiHelper and
 * AuthHelper events. The tree stacks an acrylic-effect layer and a color layer under a centered
 * viewbox that holds the password input extension control. On load the page sets the socket
 * interval, then fades itself in after a 100 delay.
 */
namespace PhotoApp.View
{
    using System.Collections.Generic;
    using System.Windows;
    using PhotoApp.Enums;
    using PhotoApp.Modules;
    using global::System;
    using HorizontalAlignment = System.HorizontalAlignment;
    using VerticalAlignment = System.VerticalAlignment;
    using Stretch = System.Stretch;

    public class H_Page_Auth_Pwd
    {
        public uiitem_base GetPage()
        {
            // solu_builtin builds this page once, so this registration runs once.
            AuthApiHelper.InitEvent();
            AuthHelper.InitEvent();
            // The root starts with visible=false. The load animation is the only step here that
            // sets visible_after_event, targeting this same page code.
            return new uiitem_base()
            {
                uicode = "page-auth-pwd",
                uiname = "鉴权-密码-用于任何需要密码鉴权的调用",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>()
                {
                    #region 
                    new uiitem_base()
                    {
                        // Two full-size layers sit under the viewbox. The first has the
                        // AcrylicBrush effect and no bg_color; the second sets bg_color only.
                        layer_type = layertype.PureColor,
                        width = 1920,
                        height = 1080,
                        fit_to_screen_scl = true,
                        effect_name = "AcrylicBrush",
                    },
                    new uiitem_base()
                    {
                        layer_type = layertype.PureColor,
                        width = 1920,
                        height = 1080,
                        fit_to_screen_scl = true,
                        bg_color = "0,0,0,0",
                    },
                    new uiitem_base()
                    {
                        enable_viewbox_corner = true,
                        horizontalAlignment=HorizontalAlignment.Center,
                        verticalAlignment=VerticalAlignment.Center,
                        width = 1920,  
                        height = 1080,
                        enable_align_correct = true,
                        ele_childs = new List<uiitem_base>()
                        {
                            //背景
                            new uiitem_base()
                            {
                                stretch = Stretch.UniformToFill,
                                width = 1920,
                                height = 1080,
                                bg_color = "0,0,0,0",

                                ele_childs = new List<uiitem_base>()
                                {
                                    new uiitem_base()
                                    {
                                        // The input control spans 89 to 999 horizontally, which
                                        // puts it in the left half of the 1920 width. Its type is
                                        // named by the ext_1 string.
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
                            }
                        },
                    },
                    #endregion
                },
                events_after_loaded = new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        // Order matters. The socket interval is set first, then the fade runs
                        // after a 100 delay for 567 and targets page-auth-pwd itself.
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                do_event = eventtype.event_ext,
                                do_event_param=new param_info()
                                {
                                    val="300",
                                },
                                event_name="更新socket数据获取频率",
                                event_ext_name = "update-socket-interval",
                            },
                            new do_event_info()
                            {
                                do_event = eventtype.do_animation,
                                do_event_delay = 100,
                                do_event_param = new param_info()
                                {
                                    animation_type= ShaderEffectType.Mengpai_Transition_Fade_Show,
                                    animation_dur_millsec = 567,
                                    visible_after_event = true,
                                    target_uicode="page-auth-pwd",
                                },
                            },
                        }
                    }
                }
            };

        }
    }
}
