/*
 * Builds a 1080x1920 portrait page where the user picks one of two AI-generated images, and
 * connects three message handlers to it. OnDoEventCommon reacts to the
 * "aigc-server-success-mul-to-slt" event. It downloads the first two image URLs to new local
 * files, records which local file came from which URL, fills the UC_SelectList preview with two
 * items and adds the page. The confirm button publishes "ai-2-slt-1-confirm", and OnSltConfirm
 * turns the chosen index back into a URL. It then hands a single-image result to
 * ServerVersionHelper.do_ext_aigc_server_success. The remake button publishes
 * "ai-rst-2-slt-1-remake", and OnRemake checks a retry counter before re-running another item's
 * remake clicks. The three fields are written by OnDoEventCommon and read by OnSltConfirm, so a
 * confirm works only after a success message has been handled.
 */
using PhotoApp.Enums;
using PhotoApp.Tool;
using PhotoApp.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Unlike a pure layout class, an instance keeps per-session state between the success message
    /// and the user's confirm.
    /// </summary>
    public class V_Page_Result_2Slt1
    {
        /// <summary>
        /// The GcResult taken from the last "aigc-server-success-mul-to-slt" message. It stays null
        /// until one arrives, and OnSltConfirm copies its LstIdx and EleIdx into the result it
        /// forwards.
        /// </summary>
        GcResult curr_gc_result = null;
        /// <summary>
        /// The GlobalInfoInst from the same message. It is forwarded unchanged to
        /// do_ext_aigc_server_success when the user confirms.
        /// </summary>
        GlobalInfoInst curr_glinfo = null;
        /// <summary>
        /// Maps each downloaded local file path to the URL it came from. It is cleared before each
        /// pair is stored, so it holds either nothing or exactly the two entries of the latest
        /// message. Key position is how a selected index is turned back into a URL.
        /// </summary>
        Dictionary<string, string> localpath_url_dict = new Dictionary<string, string>();
        /// <summary>
        /// Returns the page tree and registers this instance's handlers as a side effect; solu_builtin
        /// calls it once, and the handlers are never removed here.
        /// </summary>
        public uiitem_base GetPage()
        {
            // OnDoEventCommon receives every DoEventCommon publication and does its own filtering
            // by event_ext_name, so unrelated events return early inside it.
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            // This key must match the val published by the confirm overlay button,
            // "ai-2-slt-1-confirm".
            MsgManager.AddActionToSubscriber("ai-2-slt-1-confirm", OnSltConfirm);
            // This key must match the val published by the remake overlay button,
            // "ai-rst-2-slt-1-remake".
            MsgManager.AddActionToSubscriber("ai-rst-2-slt-1-remake", OnRemake);
            // The root starts hidden. Its events_after_loaded slides it in from the right 100 ms
            // after load over 500+67 = 567 ms, with visible_after_event = true so it stays shown.
            return new uiitem_base
            {
                id = "4c0d4ba8-fc23-4f79-89f8-58be8fc656a3",
                uicode = "page-aipho-2-slt-1",
                uiname = "ai结果图2选一",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base> {
                    new uiitem_base
                    {
                        // A full-screen acrylic layer under a second full-screen layer with
                        // bg_color "80,0,0,0". Together they form the backdrop behind the centered
                        // 1080x1920 canvas.
                        id = "bafac5e6-09bb-4a52-8ebe-2fe7d9d1112c",
                        uicode = "d149ede4-e8a2-46b6-a8e0-120efff58a93",
                        layer_type = layertype.BG_Container,
                        width = 1080,
                        height = 1920,
                        fit_to_screen_scl = true,
                        effect_name = "AcrylicBrush",
                    },
                    new uiitem_base
                    {
                        id = "8d408fd2-9031-400a-a360-41b3d67c8628",
                        uicode = "534f0d7b-57ec-4176-97f6-55b419769ff7",
                        layer_type = layertype.BG_Container,
                        width = 1080,
                        height = 1920,
                        fit_to_screen_scl = true,
                        bg_color = "80,0,0,0",
                    },
                    new uiitem_base
                    {
                        id = "37a30294-f489-4312-b4c1-07f87b764c6a",
                        uicode = "9a3bec78-cd1d-4355-9bc3-beef47d49982",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Center,
                        verticalAlignment = VerticalAlignment.Center,
                        width = 1080,
                        height = 1920,
                        enable_align_correct = true,
                        ele_childs = new List<uiitem_base> {
                            new uiitem_base
                            {
                                // A transparent container with 30-unit rounded corners on all four
                                // sides that holds the list, the hint text and both buttons. Their
                                // left/top values are in the 1080x1920 canvas units.
                                id = "0eeb379a-ce7f-4fe7-b4ce-a23810bd1602",
                                stretch = Stretch.UniformToFill,
                                width = 1080,
                                height = 1920,
                                corner = 30,
                                corner_topLeft = 30,
                                corner_topRight = 30,
                                corner_bottomRight = 30,
                                corner_bottomLeft = 30,
                                bg_color = "0,0,0,0",
                                ele_childs = new List<uiitem_base> {
                                    new uiitem_base
                                    {
                                        // ext_1 "TypeByName:UC_SelectList;" makes this item the
                                        // UC_SelectList control that both handlers look up by the
                                        // uicode "img-user-slt-preview" and cast. If the element
                                        // is of another type, the cast yields null and both
                                        // handlers return. Its two children sit side by side at
                                        // left 0 and left 200, each 200x200.
                                        id = "78daa5f3-2907-4e3c-98ec-159ade069fc4",
                                        uicode = "img-user-slt-preview",
                                        uiname = "可供选择的图像列表",
                                        width = 910,
                                        height = 850,
                                        left = 80,
                                        top = 280,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        file_path = "cache\\upload.jpg",
                                        ele_childs = new List<uiitem_base> {
                                            new uiitem_base
                                            {
                                                // Preview slot 1 corresponds to selection index 0.
                                                // OnDoEventCommon replaces its placeholder path with
                                                // the first downloaded file through an
                                                // img_path_changed event.
                                                id = "b351c37d-a858-455b-9bd0-78de37f318e6",
                                                uicode = "img-user-slt-preview-1",
                                                uiname = "可供选择的图像1",
                                                layer_type = layertype.Img,
                                                width = 200,
                                                height = 200,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                file_path = "cache\\upload1.jpg",
                                            },
                                            new uiitem_base
                                            {
                                                id = "88c03cf4-7232-4ece-b2e9-c0b3d1f5f21b",
                                                uicode = "img-user-slt-preview-2",
                                                uiname = "可供选择的图像2",
                                                layer_type = layertype.Img,
                                                width = 200,
                                                height = 200,
                                                left = 200,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                file_path = "cache\\upload2.jpg",
                                            },
                                        },
                                        ext_1 = "TypeByName:UC_SelectList;",
                                    },
                                    new uiitem_base
                                    {
                                        id = "511d41bf-18e2-4785-8386-4ed4e53903dd",
                                        uicode = "text-slt-done-message",
                                        uiname = "说明-选择提醒",
                                        layer_type = layertype.Text,
                                        width = 860,
                                        height = 30,
                                        left = 130,
                                        top = 1160,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        enable_click = false,
                                        text_color = "255,255,255,255",
                                        text = "请选择您喜欢的一张",
                                        text_font = "HarmonyOS Sans SC",
                                    },
                                    new uiitem_base
                                    {
                                        id = "9c0587ea-6a77-41f1-8ba6-8576c809f13c",
                                        uicode = "btn-slt-re",
                                        uiname = "按钮-重新生成",
                                        width = 416,
                                        height = 176,
                                        left = 80,
                                        top = 1290,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        ele_childs = new List<uiitem_base> {
                                            new uiitem_base()
                                            {
                                                // The visual layers of the button come first: an
                                                // acrylic rounded background, an icon 15 units from
                                                // the top and a label at top 120. These lower layers
                                                // set enable_click = false, while the last,
                                                // full-size overlay carries events_after_click and
                                                // receives the press.
                                                id = "69c27413-58ed-48e7-9135-def92ae6fc3d",
                                                uicode = "6dcfb451-13d4-44bc-bcdf-022bd3cb205e",
                                                uiname = "模糊背景",
                                                layer_type = layertype.BG_Container,
                                                width = 416,
                                                height = 176,
                                                corner = 10,
                                                corner_topLeft = 10,
                                                corner_topRight = 10,
                                                corner_bottomRight = 10,
                                                corner_bottomLeft = 10,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                enable_click = false,
                                                border_thickness = "1",
                                                border_color = "255,255,255",
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                effect_name = "AcrylicBrush",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                            new uiitem_base
                                            {
                                                id = "902228c2-49cb-4e96-b975-7e3429adb39d",
                                                uicode = "dd15cf16-8b4b-4054-bfd0-cc498efcf45c",
                                                layer_type = layertype.Img,
                                                width = 416,
                                                height = 85,
                                                top = 15,
                                                file_path = "solu_assets\\common\\photype-user.png",
                                            },
                                            new uiitem_base
                                            {
                                                id = "a47b9208-113b-4890-9e45-e0581844bbbb",
                                                layer_type = layertype.Text,
                                                width = 416,
                                                height = 40,
                                                top = 120,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                enable_click = false,
                                                text_color = "255,255,255,255",
                                                text = "重新生成",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                            new uiitem_base()
                                            {
                                                id = "f30e405f-5281-4359-9171-7777b27d6e9f",
                                                uicode = "5b20b8ff-c622-4bb6-9cd4-0d129d0beda3",
                                                uiname = "按钮-重新生成",
                                                layer_type = layertype.BG_Container,
                                                width = 416,
                                                height = 176,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                bg_color = "1,138,138,138",
                                                events_after_click = new List<condition_event_info>
                                                {
                                                    new condition_event_info
                                                    {
                                                        // A click publishes "ai-rst-2-slt-1-remake", which
                                                        // reaches OnRemake through the subscriber registered
                                                        // in GetPage. No other event runs here.
                                                        id = "99b4aa26-ab45-47e3-b016-674458e54a38",
                                                        events = new List<do_event_info>{
                                                            new do_event_info{
                                                                // For publish_subscriber the param's val is the
                                                                // subscriber key; a different string would reach a
                                                                // different handler, or none.
                                                                do_event = eventtype.publish_subscriber,
                                                                do_event_param = new param_info{
                                                                    id = "13ece9a1-c5e5-4be9-9448-eede82e389bf",
                                                                    val = "ai-rst-2-slt-1-remake"
                                                                }
                                                            }
                                                        }
                                                    }
                                                },
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                        },
                                    },
                                    new uiitem_base
                                    {
                                        id = "a9903681-843f-4bdc-8928-dcbdc3f04209",
                                        uicode = "btn-slt-confirm",
                                        uiname = "按钮-确认ai结果",
                                        width = 416,
                                        height = 176,
                                        left = 580,
                                        top = 1290,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        ele_childs = new List<uiitem_base> {
                                            new uiitem_base()
                                            {
                                                // The confirm button repeats the remake button's
                                                // layer structure at left 580. Only its icon, its
                                                // label and the key published by its overlay differ.
                                                id = "ae3a9cb1-607d-46c8-8386-eb6dc3217476",
                                                uicode = "8bfe808e-4156-4910-be94-e112bcfdcbd9",
                                                uiname = "模糊背景",
                                                layer_type = layertype.BG_Container,
                                                width = 416,
                                                height = 176,
                                                corner = 10,
                                                corner_topLeft = 10,
                                                corner_topRight = 10,
                                                corner_bottomRight = 10,
                                                corner_bottomLeft = 10,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                enable_click = false,
                                                border_thickness = "1",
                                                border_color = "255,255,255",
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                effect_name = "AcrylicBrush",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                            new uiitem_base
                                            {
                                                id = "d253ff40-1f6f-4028-91df-4564f1fb01da",
                                                uicode = "09cbf59c-5d94-43ee-aa49-195912d9240e",
                                                layer_type = layertype.Img,
                                                width = 416,
                                                height = 85,
                                                top = 15,
                                                file_path = "solu_assets\\common\\photype-pho.png",
                                            },
                                            new uiitem_base
                                            {
                                                id = "185e67cc-6d22-4263-9bff-2ea720c54a7a",
                                                uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy-copy-copy-copy",
                                                layer_type = layertype.Text,
                                                width = 416,
                                                height = 40,
                                                top = 120,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                enable_click = false,
                                                text_color = "255,255,255,255",
                                                text = "我选好了",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                            new uiitem_base()
                                            {
                                                id = "127e9e24-57c3-4621-aaa7-09612d14d528",
                                                uicode = "btn-slt-ai-2-slt-1-confirm",
                                                uiname = "按钮-确认结果",
                                                layer_type = layertype.BG_Container,
                                                width = 416,
                                                height = 176,
                                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                bg_color = "1,138,138,138",
                                                events_after_click = new List<condition_event_info>
                                                {
                                                    new condition_event_info
                                                    {
                                                        // A click publishes "ai-2-slt-1-confirm", handled by
                                                        // OnSltConfirm. Checking that an image has been
                                                        // chosen is left to that handler.
                                                        id = "b711e918-88d0-439c-a552-1b095cf7854d",
                                                        events = new List<do_event_info>{
                                                            new do_event_info{
                                                                // The val must stay identical to the key registered
                                                                // with AddActionToSubscriber in GetPage.
                                                                id = "c4ac76fc-3623-4fa3-bdaf-2d6c69e15ba1",
                                                                do_event = eventtype.publish_subscriber,
                                                                do_event_param = new param_info{
                                                                    id = "8e68eaf8-6734-4819-9399-48be2bf5fa77",
                                                                    val = "ai-2-slt-1-confirm"
                                                                }
                                                            }
                                                        }
                                                    }
                                                },
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                text_font = "HarmonyOS Sans SC",
                                            },
                                        },
                                    },
                                }
                            },
                        },
                    },
                },
                events_after_loaded = new List<condition_event_info>{
                    new condition_event_info{
                        // Runs on each load: set the socket interval to "300", pause-loading and
                        // then resume-loading for "pay-loading", both synchronous, and then the
                        // delayed slide-in of this page.
                        id = "577b174a-3dcd-4aa7-85cc-5dbe5b6bf972",
                        events = new List<do_event_info>
                        {
                            new do_event_info{
                                // 300+"" concatenates to the string "300". The loading page sets
                                // "1000" through the same extension.
                                id = "b501605f-e2be-4ca6-b3af-890d01a08f9e",
                                do_event = eventtype.event_ext,
                                event_name = "更新socket数据获取频率",
                                event_ext_name = "update-socket-interval",
                                do_event_param = new param_info{
                                    id = "7eda5457-f53c-4c3d-8d6b-2c60a9b26e4e",
                                    val = 300+"",
                                },
                            },
                            new do_event_info{
                                id = "a08a8b39-0cf8-4eb4-bffa-8cfa72334648",
                                do_event = eventtype.event_ext,
                                event_ext_name = "pause-loading",
                                is_asyn = false,
                            },
                            new do_event_info{
                                id = "c40868c9-02d3-4461-9ecf-afb3be5ac360",
                                do_event = eventtype.event_ext,
                                event_ext_name = "resume-loading",
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "481af19c-4d3a-4326-9223-ff780a332f99",
                                    target_uicode = "pay-loading"
                                },
                            },
                            new do_event_info{
                                id = "33917547-9c39-456b-8cc6-5f8a2995f9e0",
                                do_event = eventtype.do_animation,
                                do_event_delay = 100,
                                do_event_param = new param_info{
                                    id = "8fc145bb-cdb5-46fc-a340-573bc0016653",
                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
                                    animation_dur_millsec = 500+67,
                                    target_uicode = "page-aipho-2-slt-1",
                                    visible_after_event = true,
                                },
                            },
                        },
                    },
                },
            };
        }
        /// <summary>
        /// Does not change either counter itself. It only compares them, and the done count must be
        /// raised somewhere else for the limit to take effect.
        /// </summary>
        private void OnRemake()
        {
            // A missing counter key makes the dictionary indexer throw KeyNotFoundException. The
            // catch then logs it, and no remake happens.
            try
            {
                var vmax = GlobalInfo.counter_add_val_dict["free-regc-count-max"];
                var vdone = GlobalInfo.counter_add_val_dict["free-regc-count-done"];
                // Blocks once the done count reaches the maximum. For example, with max 3, done 3
                // shows the message and returns, while done 2 falls through to the remake.
                if (vdone >= vmax)
                {
                    // 使用自定义的MessageBoxExt
                    MessageBoxExt.Show(DalmeroLang.trans("重新生成次数已用尽！"), "");
                    // Returning here leaves the selection page on screen, so the user can still
                    // confirm one of the two images.
                    return;
                }

                // First runs the events_after_click of the item "ai4-bg-btn-remake", reusing that
                // button's remake flow. It then slides this page out 100+100 = 200 ms later and
                // sets it invisible.
                UI_INST.do_events(new List<do_event_info>{
                    new do_event_info{
                        // do_event_ref executes the event list stored under ref_event_name on the
                        // referenced item instead of declaring the steps again here.
                        do_event=eventtype.do_event_ref,
                        do_event_param = new param_info{
                            target_uicode="ai4-bg-btn-remake",
                            ref_event_name="events_after_click"
                        }
                    },
                    new do_event_info{
                        do_event=eventtype.do_animation,
                        do_event_delay=100+100,
                        do_event_param=new param_info{
                            animation_type =ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                            visible_after_event=false,
                            target_uicode="page-aipho-2-slt-1",
                        },
                    },
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Runs for every DoEventCommon publication. Only an event_ext_name of
        /// "aigc-server-success-mul-to-slt" with a success flag, a GlobalInfoInst, a GcResult and
        /// at least two image URLs leads to downloads and the page being shown.
        /// </summary>
        public void OnDoEventCommon(object[] ps)
        {
            // Any exception in the steps below, such as short subscriber_data, a failed download
            // or a missing UI key, is logged and ends the handling without showing the page.
            try
            {
                // The publication arguments arrive as an object array whose first element is
                // expected to be the do_event_info.
                if (ps == null || ps.Length == 0) return;
                var arg = ps[0] as do_event_info;
                if (arg == null) return;
                bool is_done = arg.event_ext_name == "aigc-server-success-mul-to-slt";
                if (!is_done) return;
                // subscriber_data is read by position: [0] the GcResult, [1] the success flag, [2]
                // the GlobalInfoInst. A null or shorter array makes the indexing throw, which the
                // catch logs.
                object[] val = arg.subscriber_data;
                // Both fields are assigned before the success and null checks, so even a failed or
                // incomplete message replaces the previously stored result and info.
                curr_gc_result = val[0] as GcResult;
                // The flag is compared as lower-cased text, so "True" and "true" both count as
                // success.
                bool isSuccess = StaticTool.ValStr(val[1]).ToLower() == "true";
                curr_glinfo = val[2] as GlobalInfoInst;
                if (!isSuccess) return;
                if (curr_glinfo == null) return;
                if (curr_gc_result == null) return;
                if (curr_gc_result.AiimgList == null) return;
                // Fewer than two URLs ends the handling. Only the first two are used, and any
                // extra URLs are ignored.
                if (curr_gc_result.AiimgList.Length < 2) return;
                var url1 = curr_gc_result.AiimgList[0];
                var url2 = curr_gc_result.AiimgList[1];
                // Each file gets a new GUID name, so a new download never collides with an earlier
                // pair. The skipWhenExists option therefore only matters if a file at that path
                // already exists.
                var local1 = FileNameHelper.absolutePath("cache\\\\ai-multi\\\\" + Guid.NewGuid().ToString() + ".png");
                var local2 = FileNameHelper.absolutePath("cache\\\\ai-multi\\\\" + Guid.NewGuid().ToString() + ".png");
                // Both paths share the same cache folder, so one CheckDir call on local1 covers
                // local2 as well.
                FileNameHelper.CheckDir(local1);
                // local1 must exist once this returns, because Image.FromFile reads it a few lines
                // below.
                ServerVersionHelper.download_from_url(url1, local1, skipWhenExists: true);
                ServerVersionHelper.download_from_url(url2, local2, skipWhenExists: true);
                // Clearing first keeps the dictionary at exactly these two entries, inserted
                // local1 then local2. Index 0 and index 1 then correspond to preview slots 1 and
                // 2.
                localpath_url_dict.Clear();
                localpath_url_dict[local1] = url1;
                localpath_url_dict[local2] = url2;

                // The dictionary indexer is used here without a ContainsKey check, so a missing
                // "img-user-slt-preview" entry throws and is logged. OnSltConfirm checks first
                // instead.
                var ui = UI_INST_Uwp.uielement_uiitem_uicode_fe["img-user-slt-preview"].FirstOrDefault() as UC_SelectList;
                if (ui == null) return;
                // Only the first image's size is read, and both list items use those dimensions.
                // Disposing right away releases the file, which System.Drawing holds open while
                // the Image is alive.
                var img = System.Drawing.Image.FromFile(local1);
                var imgitemsize = img.Size;
                img.Dispose();
                // Runs the list update through StaticTool.do_ui with a 20 ms delay and a 2000 ms
                // check limit, on the element ui.
                StaticTool.do_ui(ui, () =>
                {
                    // Creates two items sized to the first image, one for each downloaded file.
                    ui.LoadItems(2, imgitemsize.Width, imgitemsize.Height);
                    // Index -1 clears any earlier pick, so a confirm without a new choice fails
                    // OnSltConfirm's negative-index check.
                    ui.SetSelectedIndex(-1);
                }, delayMillSec: 20, checkMaxMillSec: 2000);
                // Stops "loading-1-1" first. It then sets both preview paths synchronously
                // (is_asyn = false) so the images are in place before add_page shows this page.
                UI_INST.do_events(new List<do_event_info>{
                    new do_event_info{
                        do_event=eventtype.media_stop,
                        do_event_param = new param_info{
                            target_uicode="loading-1-1",
                        }
                    },
                    new do_event_info{
                        do_event=eventtype.img_path_changed,
                        do_event_param = new param_info{
                            target_uicode="img-user-slt-preview-1",
                            val_img_path=local1,
                        },
                        is_asyn=false,
                    },
                    new do_event_info{
                        do_event=eventtype.img_path_changed,
                        do_event_param = new param_info{
                            target_uicode="img-user-slt-preview-2",
                            val_img_path=local2,
                        },
                        is_asyn=false,
                    },
                    new do_event_info{
                        do_event=eventtype.add_page,
                        do_event_param = new param_info{
                            target_uicode="page-aipho-2-slt-1",
                        }
                    },
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Called when the confirm button publishes its key. It validates the choice, translates it
        /// into a URL and forwards a one-image result, and it does nothing beyond the hint shake
        /// when nothing is selected.
        /// </summary>
        public void OnSltConfirm()
        {
            try
            {
                // Without the select list registered under this uicode there is nothing to read,
                // so the method returns silently.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("img-user-slt-preview")) return;
                var ui = UI_INST_Uwp.uielement_uiitem_uicode_fe["img-user-slt-preview"].FirstOrDefault() as UC_SelectList;
                if (ui == null) return;
                // GetSltImg returns the chosen position as a string, later turned into an int with
                // StaticTool.ValInt.
                var curr_index = ui.GetSltImg();//string
                // Treats a blank result and a negative index, such as the -1 set by
                // OnDoEventCommon, as "no choice yet".
                if (string.IsNullOrWhiteSpace(curr_index) || StaticTool.ValInt(curr_index) < 0)
                {
                    //提示 请您选择一张您喜欢的图片
                    var itemkey = "text-slt-done-message";
                    // The hint item is looked up by uicode. The shake only plays if it is
                    // registered.
                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(itemkey))
                    {
                        var uitip = UI_INST_Uwp.uielement_uiitem_uicode_fe[itemkey].FirstOrDefault();
                        // The animation is queued onto the UWP dispatch queue and not run on the
                        // calling thread.
                        StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                        {
                            // Shakes the hint text "请选择您喜欢的一张" to draw attention to it.
                            AnimationHelper_Uwp.PlayShakeAnimation(uitip, 1.0f, 0.85);
                        });
                    }
                    // Returning keeps the page open so the user can pick and confirm again.
                    return;
                }
                // Turns the index into a URL through the dictionary's key order. For example,
                // picking the second image gives "1", so localPaths[1] is local2 and its value is
                // url2. An index of 2 or more, or an empty dictionary, throws
                // ArgumentOutOfRangeException, and the catch logs it with the page still open.
                var localPaths = localpath_url_dict.Keys.ToList();
                var curr_url = localpath_url_dict[localPaths[StaticTool.ValInt(curr_index)]];
                // Slides this page out to the right and hides it before the chosen result is
                // forwarded.
                UI_INST.do_events(new List<do_event_info>
                {
                    new do_event_info{
                        do_event=eventtype.do_animation,
                        do_event_param=new param_info
                        {
                            animation_type =ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                            visible_after_event=false,
                            target_uicode="page-aipho-2-slt-1",
                        },
                    },
                });
                // The forwarded result carries only the chosen image in ImgUrl. Images holds one
                // item with Audit = 1 and an empty ImageUrl. LstIdx and EleIdx are copied from the
                // stored multi-image result, keeping the indexes of the original request.
                var outdata = new GcResult
                {
                    Images = new List<GcResultItem>
                    {
                        new GcResultItem{
                            // Audit is set to 1 on the single item here, not taken from the
                            // incoming result.
                            Audit = 1,
                            ImageUrl="",
                        }
                    },
                    ImgUrl = curr_url,
                    LstIdx=curr_gc_result.LstIdx,
                    EleIdx=curr_gc_result.EleIdx,
                };
                // The info stored by OnDoEventCommon is passed on unchanged, both inside
                // subscriber_data and as the second argument.
                var glinfo = curr_glinfo;
                // Builds an event in the same [result, flag, info] layout that OnDoEventCommon
                // reads, but with event_ext_name "aigc-server-success" and the flag fixed to true.
                var wait_did = new do_event_info
                {
                    do_event = eventtype.event_ext,
                    event_ext_name = "aigc-server-success",//ai服务成功！
                    subscriber_data = new object[] { outdata, true, glinfo },
                };
                // Hands the single-image success on to the shared helper, passing the same
                // GlobalInfoInst that came with the original message.
                ServerVersionHelper.do_ext_aigc_server_success(wait_did, glinfo);
            }
            catch (Exception e)
            {
                // Errors here, including lookup failures from a missing or stale selection, are
                // logged. The page may already have been hidden by then.
                Loger.error(e);
            }
        }
    }
}
