/*
 * Builds the declarative element tree for the second clothing-selection page. The page is visible
 * but placed at left 10000. Its 1080x1920 corner viewbox holds a color layer and a rounded main
 * container with an extension control, a title image, home/back/next/previous buttons and a hidden
 * saving animation. The buttons run no logic of their own: they set the before-choose-cloth-v2
 * key, publish messages such as click-clothv2-next, or reference another element's events. On load
 * the page sets the socket interval, pauses the loading gif and hides its container.
 */
namespace PhotoApp.View
{
    using System.Collections.Generic;
    using System.Windows;
    using global::System;
    using Enums;
    using HorizontalAlignment = System.HorizontalAlignment;
    using VerticalAlignment = System.VerticalAlignment;
    using Stretch = System.Stretch;
    /// <summary>
    /// Supplies this page's code and its element tree. No state is kept between calls except what
    /// ChooseClothHelperV2.InitEvent registers.
    /// </summary>
    public class V_Page_Slt_ClothV2
    {
        /// <summary>
        /// A fixed string used as both id and uicode of the root, so a lookup by either key finds
        /// this page. Being internal static, other classes can refer to it without repeating the
        /// literal.
        /// </summary>
        internal static string page_code { get { return "page-slt-cloth-v2"; } }
        /// <summary>
        /// Each call allocates a new tree. Whatever ChooseClothHelperV2.InitEvent registers is in
        /// place before the tree is returned, and so before any button on it can publish a message.
        /// </summary>
        public uiitem_base GetPage()
        {
            // solu_builtin builds this page once, so the helper's handlers are registered once.
            ModelsServer.ChooseClothHelperV2.InitEvent();
            // Unlike the first clothing page, this root is visible=true. The page is kept out of
            // view by position instead: left and left_init are both 10000, well past the 1080
            // width. The home button later publishes clothv2-page-hide-offscreen.
            return new uiitem_base()
            {
                id = page_code,
                uicode = page_code,
                uiname = "选择衣服V2",
                visible = true,
                left = 10000,
                left_init = 10000,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>()
                {
                    #region 
                    new uiitem_base()
                    {
                        // Full-page image with fit_to_screen_scl and UniformToFill, declared
                        // before the viewbox and starting from none.png. UniformToFill scales the
                        // image to cover the whole area and crops any overflow rather than leaving
                        // bars.
                        uicode = "pho_mul_clothv2",
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        fit_to_screen_scl = true,
                        file_path = @"solu_assets\screen-ver\none.png",
                    },
                    new uiitem_base()
                    {
                        enable_viewbox_corner = true,
                        horizontalAlignment=HorizontalAlignment.Center,
                        verticalAlignment=VerticalAlignment.Center,
                        width = 1080,  //建议尽量约等于真实的16:9
                        height = 1920,
                        enable_align_correct = true,
                        ele_childs = new List<uiitem_base>()
                        {
                            #region 背景
                            new uiitem_base()
                            {
                                // A plain color layer the same 1080x1920 size as its viewbox
                                // parent, placed before the main container in the children list.
                                layer_type = layertype.PureColor,
                                bg_color = "0,255,0,0",
                                width = 1080,
                                height = 1920,
                            },
                            #endregion

                            #region 主容器
                            new uiitem_base()
                            {
                                stretch = Stretch.UniformToFill,
                                width = 1080,
                                height = 1920,
                                corner = 30,

                                ele_childs = new List<uiitem_base>()
                                {
                                    #region 选择衣服
                                    new uiitem_base()
                                    {
                                        // Top 290 plus height 1630 ends at exactly 1920. The 290
                                        // above it holds the title (66 to 266) and the home and
                                        // back buttons (105 to 216).
                                        uicode = "code-slt-cloth-container-v2",
                                        uiname = "选择衣服",
                                        visible = true,
                                        width = 1080,
                                        height = 1630,
                                        top = 290,

                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // An extension layer whose concrete control is named
                                                // by the string in ext_1. It has the container's
                                                // full 1080x1630 size and no offset, so it fills the
                                                // container.
                                                uicode = "code-slt-cloth-v2",
                                                uiname = "选择衣服",
                                                visible = true,
                                                layer_type = layertype.Ext,
                                                width = 1080,
                                                height = 1630,
                                                ext_1 = "TypeByName:UC_ChooseCloth_UwpV2",
                                            },
                                        },
                                    },
                                    #endregion

                                    #region 增加返回主页按钮
                                    new uiitem_base()
                                    {
                                        id= "04bb0a06-4f0b-4706-af1a-1d79699db2b4",
                                        uicode = "code-gohome-clothv2",
                                        uiname = "返回主页",
                                        layer_type = layertype.BG_Container,
                                        width = 111,
                                        height = 111,
                                        left = 75,
                                        top = 105,
                                        top_init = 105,
                                        left_init = 75,
                                        enable_btnstyle = true,
                                        events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Home click sequence, in order: write cancel to
                                                // before-choose-cloth-v2, publish home,
                                                // reset_operate, show page-default synchronously,
                                                // run pho-close's own click events, then
                                                // synchronously publish clothv2-page-hide-offscreen.
                                                // The key is written first, so it already holds
                                                // cancel when the later steps run.
                                                id= "e6ebffc7-45b3-46ca-ac84-7a9408c874ac",
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // Both the home and back buttons write the same
                                                        // cancel value to this key. Changing the value or
                                                        // key in one place without the other makes the two
                                                        // exits differ.
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info()
                                                        {
                                                            val = "cancel",
                                                            key = "before-choose-cloth-v2",
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id= "8f2dce56-df5d-4d3c-9639-dc27b20b0e51",
                                                        do_event=eventtype.publish_subscriber,
                                                        do_event_param=new param_info()
                                                        {
                                                            id = "3dcc97da-0e30-4849-8cea-852e1d3d227a",
                                                            val = "home",
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "75b368a7-4443-4ccd-963c-ced83573075a",
                                                        do_event = eventtype.reset_operate,
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "162ae6a7-3d8c-4b0d-a0b6-c6d75f1a0f79",
                                                        do_event = eventtype.visible,
                                                        is_asyn=false,
                                                        do_event_param = new param_info()
                                                        {
                                                            id = "68177ade-9244-4269-ac99-d3ec4e36b21d",
                                                            target_uicode = "page-default",
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        do_event = eventtype.do_event_ref,
                                                        do_event_param = new param_info()
                                                        {
                                                            target_uicode = "pho-close",
                                                            ref_event_name = "events_after_click",
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "84865246-2d0a-41ab-9e01-80ed5ab3cca0",
                                                        do_event=eventtype.publish_subscriber,
                                                        is_asyn = false,
                                                        do_event_param = new param_info()
                                                        {
                                                            val = "clothv2-page-hide-offscreen"
                                                        }
                                                    },
                                                }
                                            }
                                        },

                                    },
                                    #endregion

                                    #region 增加保存按钮
                                    new uiitem_base()
                                    {
                                        id= "0f956bf5-1f56-4461-9299-b6e47d9c3f5a",
                                        uicode = "img-title-clothv2",
                                        uiname = "顶部title图片",
                                        layer_type = layertype.BG_Container,
                                        width = 464,
                                        height = 200,
                                        left = 310,
                                        top = 66,
                                        top_init = 66,
                                        left_init= 310,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality
                                    },
                                    new uiitem_base()
                                    {
                                        id = "5c292c47-6cae-4c9b-a741-eae0531f4238",
                                        uicode="code-back-clothv2",
                                        uiname = "返回上一个页面",
                                        layer_type = layertype.BG_Container,
                                        width = 111,
                                        height = 111,
                                        left = 1080-75-111,
                                        top = 105,
                                        top_init = 105,
                                        left_init= 1080-75-111,
                                        enable_btnstyle = true,
                                        events_after_click= new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // The back button sits at left 1080-75-111 = 894, so
                                                // its right edge at 1005 leaves the same 75 margin
                                                // on the right that the home button leaves on the
                                                // left. Its click shows and hides no page and
                                                // publishes nothing.
                                                id = "af55a61a-2090-483d-9a12-1477b838ae56",
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // Runs the named external event with no
                                                        // do_event_param. The key change follows it in the
                                                        // list, so the event sees the key's previous value
                                                        // if it reads it synchronously.
                                                        id = "2e05f89e-ec1a-4f97-9119-fd13c9d970a3",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name="curr-page-code-change",//用来使更新右上角切换菜单的分割线位置
                                                    },
                                                    new do_event_info()
                                                    {
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info()
                                                        {
                                                            val = "cancel",
                                                            key = "before-choose-cloth-v2",
                                                        }
                                                    },
                                                }
                                            }
                                        }
                                    },
                                    new uiitem_base()
                                    {
                                        id = "d105a5d7-a693-462f-836f-13f82a389370",
                                        uicode="img_clothv2_next",
                                        layer_type = layertype.BG_Container,
                                        width = 330,
                                        height = 130,
                                        left = 1080-180-330,
                                        top =1690,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        enable_btnstyle = true,
                                        events_after_click= new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Next button at left 1080-180-330 = 570, spanning
                                                // 570 to 900. That leaves a 180 right margin to
                                                // mirror the previous button's 180 to 510, with a 60
                                                // gap between them. Top 1690 plus 130 ends at 1820.
                                                // It has no file_path, unlike the previous button.
                                                id = "8f12cb32-c0c5-4dbd-bff0-8ea6b62cfb53",
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // The only effect of the click is this published
                                                        // message. Everything that happens next is up to its
                                                        // subscriber.
                                                        id = "64f226a4-97a6-4af2-b67f-52ac1f271af6",
                                                        do_event=eventtype.publish_subscriber,
                                                        do_event_param = new param_info()
                                                        {
                                                            val = "click-clothv2-next"
                                                        }
                                                    },
                                                }
                                            }
                                            
                                        }
                                    },
                                    new uiitem_base()
                                    {
                                        uicode="img_clothv2_pre",
                                        layer_type = layertype.Img,
                                        file_path = @"solu_assets\common\step-up.png",
                                        width = 330,
                                        height = 130,
                                        left = 180,
                                        top =1690,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        enable_btnstyle = true,
                                        events_after_click= new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // The previous-button condition has no ids, unlike
                                                // the others on this page. Its single event
                                                // publishes click-clothv2-pre for a subscriber to
                                                // handle.
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // The message value is the only link to the handler.
                                                        // Renaming it here requires the same change wherever
                                                        // it is subscribed.
                                                        do_event=eventtype.publish_subscriber,
                                                        do_event_param = new param_info()
                                                        {
                                                            val = "click-clothv2-pre"
                                                        }
                                                    },
                                                }
                                            }
                                        }
                                    },
                                    #endregion

                                    #region 换装保存动画
                                    new uiitem_base()
                                    {
                                        uicode="clothv2-loading-container",
                                        uiname = "换装保存中",
                                        visible = false,
                                        width = 385,
                                        height = 330+60,
                                        left = 350,
                                        top = 550,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // The saving container spans 350 to 735 horizontally
                                                // (350 left, 345 right of the 1080 width) and 550 to
                                                // 940 vertically, given its height of 330+60 = 390.
                                                // The text sits at 170 to 220 inside it, and the gif
                                                // below covers the full container.
                                                uicode="clothv2-saving-text",
                                                uiname = "保存中",
                                                layer_type= layertype.Text,
                                                width = 385,
                                                height = 50,
                                                left = 0,
                                                top = 170,
                                                horizontalAlignment=HorizontalAlignment.Center,
                                                verticalAlignment=VerticalAlignment.Center,
                                                enable_click = false,
                                                text = "保存中",
                                                text_color = "255,255,255,255",
                                                text_font= "HarmonyOS Sans SC",
                                                ext_3="PureText",
                                            },
                                            new uiitem_base()
                                            {
                                                uicode="clothv2-loading-bg",
                                                layer_type=layertype.Gif,
                                                stretch = Stretch.UniformToFill,
                                                width = 385,
                                                height = 330+60,
                                                left = 0,
                                                top = 0,
                                            },
                                        },
                                    },
                                    #endregion
                                }
                            },
                            #endregion
                        },
                    },
                    #endregion
                },
                events_after_loaded = new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        // On every load the overlay is reset. The socket interval is updated, the
                        // loading gif is paused, and its container is hidden, the last two
                        // synchronously in that order. A saving overlay left showing does not
                        // survive a reload.
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // The same update-socket-interval event with value "300" also runs
                                // on load in the two other pages defined here.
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
                                do_event = eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name="pause-loading",
                                do_event_param = new param_info()
                                {
                                    target_uicode="clothv2-loading-bg",
                                },
                            },
                            new do_event_info()
                            {
                                do_event = eventtype.hide,
                                is_asyn=false,
                                do_event_param = new param_info()
                                {
                                    target_uicode="clothv2-loading-container"
                                }
                            },

                        }
                    }
                },
            };

        }
    }
}
