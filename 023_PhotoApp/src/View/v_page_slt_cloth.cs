/*
 * Builds the first clothing-selection page, which starts hidden, after registering
 * ChooseClothHelper events. Its centered 1080x1920 viewbox holds a rounded main container with a
 * confirm-button image that is declared but not loaded, and a container from top 810 holding the
 * clothing extension control. On load the page sets the socket interval, pauses loading, then
 * resumes the pay-loading element.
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
    public class V_Page_Slt_Cloth
    {
        public uiitem_base GetPage()
        {

            // solu_builtin builds this page once, so this registration runs once.
            ModelsServer.ChooseClothHelper.InitEvent();

            // Unlike the V2 page, this root starts with visible=false, and no left offset is set.
            return new uiitem_base()
            {
                uicode = "page-slt-cloth",
                uiname = "选择衣服",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>()
                {
                    #region 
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

                            #region 主容器
                            new uiitem_base()
                            {
                                stretch = Stretch.UniformToFill,
                                width = 1080,
                                height = 1920,
                                corner = 30,

                                ele_childs = new List<uiitem_base>()
                                {
                                    #region 保存按钮临时放这里
                                    new uiitem_base()
                                    {
                                        // Declared visible but with need_load=false. The element
                                        // exists with its uicode, size 274x87 and top 0, so its
                                        // image can be assigned later.
                                        uicode="code-slt-cloth-confirmbtn",
                                        uiname = "临时放置在这里，便于使用通用的素材替换",
                                        layer_type = layertype.Img,
                                        top = 0,
                                        width = 274,
                                        height = 87,
                                        visible = true,
                                        need_load = false,
                                    },
                                    #endregion

                                    #region 选择衣服
                                    new uiitem_base()
                                    {
                                        uicode = "code-slt-cloth-container",
                                        uiname = "选择衣服",
                                        visible = true,
                                        width = 1080,
                                        height = 1170,
                                        top=810,

                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // The extension control fills its container at
                                                // 1080x1170 with no offset. The concrete control is
                                                // named by the ext_1 string.
                                                id = "716f641d-be65-4d31-80cf-c6f340c7c6dc",
                                                uicode = "code-slt-cloth",
                                                uiname = "选择衣服",
                                                visible = true,
                                                layer_type = layertype.Ext,
                                                width = 1080,
                                                height = 1170,
                                                top = 0,
                                                ext_1 = "TypeByName:UC_ChooseCloth_Uwp",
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
                        // Load steps in order: socket interval, then a synchronous pause-loading
                        // with no target, then a synchronous resume-loading aimed at pay-loading.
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
                                do_event = eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name="pause-loading",
                            },
                            new do_event_info()
                            {
                                do_event = eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name="resume-loading",
                                do_event_param = new param_info()
                                {
                                    target_uicode="pay-loading",
                                },
                            },

                        }
                    }
                },
            };

        }
    }
}
