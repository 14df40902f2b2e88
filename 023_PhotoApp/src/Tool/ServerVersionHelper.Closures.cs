/*
 * Nested helper classes of the static ServerVersionHelper carry per-operation state, so async
 * methods and queued UI callbacks can reach it through fields. The axi part refreshes the live
 * take area and applies a chosen group's templates. It pushes menu and content events to the main
 * screen and to the optional second screen, and enables the AI buttons by layout count. It
 * registers camera callbacks, records per-layout AI flags, and resizes background elements on the
 * WPF or UWP UI thread. StylePayRequest requests a ticket from the platform when QR is enabled,
 * then either stores the ticket code globally or shows an error chosen by its type. Before
 * changing anything visible, both compare the group uid captured at entry with the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

using Rectangle = System.Drawing.Rectangle;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using WpfFrameworkElement = System.Windows.FrameworkElement;
using UwpFrameworkElement = Windows.UI.Xaml.FrameworkElement;
using WpfCanvas = System.Windows.Controls.Canvas;
using UwpCanvas = Windows.UI.Xaml.Controls.Canvas;
using CoreDispatcherPriority = Windows.UI.Core.CoreDispatcherPriority;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        private sealed partial class axi
        {
            /// <summary>
            /// Predicate that keeps only items whose aistyle_id equals this instance's aiStyle
            /// field, so a query can filter by a style held on this object.
            /// </summary>
            internal bool MatchesAiStyle(uiitem_base a) => a.aistyle_id == aiStyle;

            /// <summary>
            /// Being async void, callers cannot await it or see its exceptions, so every failure is
            /// caught and logged here. The live take area is set from the selected AI item before
            /// the live codes are refreshed, so the refresh draws the new area.
            /// </summary>
            internal async void RefreshLiveArea()
            {
                try
                {
                    await ServerVersionHelper.set_takearea_live(ServerVersionHelper.curr_slt_aiitem);
                    await ServerVersionHelper.refresh_view(codesRefreshView_Live);
                }
                catch (Exception ex)
                {
                    // The log key "API-{code}-{uid}" uses the values recorded when the group came
                    // in, so these lines stay with their group even after the current group
                    // changes.
                    Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                }
            }

            /// <summary>
            /// Applies the layouts of the selected AI style to the UI once, and only while the
            /// group that started it is still current. It sends the template events, sets button
            /// and counter state, registers camera callbacks, and fills the per-layout AI
            /// dictionaries. It then queues geometry changes to the UI thread and announces the
            /// layouts that have no AI work. Any exception is reported to Step_Watch together with
            /// the group's detailed log.
            /// </summary>
            internal async void ApplyTemplateLayout()
            {
                // If the current group uid no longer matches the uid captured at entry, the user
                // has moved to another group, so the update is skipped rather than drawing a stale
                // group's templates.
                if (knr.group_uid_when_comein != knr.glbinfo.curr_group_uid)
                {
                    Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "更新UI模版数据时，检测到 当前任务ID 从" + knr.group_uid_when_comein + "变成了" + knr.glbinfo.curr_group_uid + "，可能用户放弃了这组照片，因此放弃这次页面刷新");
                    return;
                }
                try
                {
                    // 左侧模版菜单
                    knr.ev_info.space_name = "";
                    // The same ev_info object is mutated and resent for every call. space_name and
                    // target_uicode must therefore be set again before each send, or a call would
                    // reuse the previous screen's values.
                    knr.ev_info.do_event_param.target_uicode = "tmplt-32-ai-1-1,tmplt-32-ai-1-2,tmplt-32-ai-1-3,tmplt-32-ai-1-4";
                    await ServerVersionHelper.do_EVENT_event_ext_sltoneaistyle(knr.ev_info, ServerVersionHelper.idtag_template_leftmenu, "", true);
                    if (GlobalInfo.enable_screen2)
                    {
                        knr.ev_info.space_name = GlobalInfo.Screen2Name;
                        // Each code from the main-screen list just set gets the second screen's
                        // prefix. For example, "tmplt-32-ai-1-1" becomes Screen2Name +
                        // "-tmplt-32-ai-1-1". The list is rebuilt from scratch afterwards, so
                        // prefixes never stack.
                        knr.ev_info.do_event_param.target_uicode = string.Join(",", knr.ev_info.do_event_param.target_uicode.Split(',').Select(a => GlobalInfo.Screen2Name + "-" + a));
                        await ServerVersionHelper.do_EVENT_event_ext_sltoneaistyle(knr.ev_info, ServerVersionHelper.idtag_template_leftmenu, "", true);
                    }

                    // 右侧模版内容
                    knr.ev_info.space_name = "";
                    // The right-hand content codes are sent with the last argument false, where
                    // the left menu used true.
                    knr.ev_info.do_event_param.target_uicode = "content-tmplt-32-ai-1-1,content-tmplt-32-ai-1-2,content-tmplt-32-ai-1-3,content-tmplt-32-ai-1-4";
                    await ServerVersionHelper.do_EVENT_event_ext_sltoneaistyle(knr.ev_info, ServerVersionHelper.idtag_template_rightcontent, "", false);
                    if (GlobalInfo.enable_screen2)
                    {
                        knr.ev_info.space_name = GlobalInfo.Screen2Name;
                        knr.ev_info.do_event_param.target_uicode = string.Join(",", knr.ev_info.do_event_param.target_uicode.Split(',').Select(a => GlobalInfo.Screen2Name + "-" + a));
                        await ServerVersionHelper.do_EVENT_event_ext_sltoneaistyle(knr.ev_info, ServerVersionHelper.idtag_template_rightcontent, "", false);
                    }
                    // Marks globally that a first group has been handled; the flag is stored as
                    // the string "true".
                    GlobalInfo.Instance.key_val_dict["is-first-group-done"] = "true";

                    string id = "";
                    // tmplt_count stays 0 when aiitem or lst_layout is null, which disables all
                    // four AI buttons below.
                    int tmplt_count = 0;
                    if (aiitem != null && lst_layout != null)
                        tmplt_count = lst_layout.Count;
                    // Button i is enabled only when i <= tmplt_count. With 2 layouts, buttons 1
                    // and 2 are enabled and 3 and 4 are disabled. Ids missing from
                    // solu_id_objectall_dict are skipped.
                    for (int i = 1; i <= 4; i++)
                    {
                        id = "id-ev-aigc-" + i.ToString();
                        if (MainWindow.solu_id_objectall_dict.ContainsKey(id))
                            StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, id), ServerVersionHelper.p_event_enable, i <= tmplt_count);
                    }

                    if (aiitem != null && ServerVersionHelper.aicode_dynamicImg_dict.ContainsKey(aiitem.aistyle_id))
                    {
                        List<uiitem_base> dp = StaticTool.Get(ServerVersionHelper.aicode_dynamicImg_dict, aiitem.aistyle_id);
                        // Counts the other image layers of the same style that carry a non-blank
                        // ext_3, leaving out the selected item itself and any item on the second
                        // screen. The Select does not change the count.
                        int target_ai_json_count = dp
                            .Where(a => !ReferenceEquals(a, aiitem) && a.layer_type == layertype.Img && !string.IsNullOrWhiteSpace(a.ext_3) && !UI_INST.isScreen2(a))
                            .Select(a => a.ext_3)
                            .Count();
                        foreach (string sname in GlobalInfo.ScreenNamePreArr)
                        {
                            // The screen prefix is joined with no separator, so each screen gets
                            // its own key, and every key receives the same count.
                            id = sname + "id-condi-aigc-target-countall";
                            GlobalInfo.key_val_dict[id] = target_ai_json_count.ToString();
                        }
                    }

                    // The callback runs later, when the camera performs its "pho" action. It reads
                    // curr_slt_aiitem at that moment, not at registration. It places the photo
                    // area with codesPho and codesTmplate, then refreshes the live views before
                    // the photo views.
                    CameraManager.Add_Action_After_Do("pho", new Action(async () =>
                    {
                        try
                        {
                            await ServerVersionHelper.set_takearea_pho(ServerVersionHelper.curr_slt_aiitem, codesPho, codesTmplate);
                            await ServerVersionHelper.refresh_view(codesRefreshView_Live);
                            await ServerVersionHelper.refresh_view(codesRefreshView_Pho);
                        }
                        catch (Exception ex2)
                        {
                            StringBuilder errorLog = new StringBuilder();
                            errorLog.AppendLine(string.Format("[异常] CameraManager.Add_Action_After_Do(pho)异常: {0}", ex2));
                            errorLog.AppendLine("[异常堆栈] " + ex2.StackTrace);
                            ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.LocalDataProcessingError,
                                ErrorMessage = "设置拍照区域时发生异常：" + ex2.Message,
                                Severity = ErrorSeverity.Error
                            };
                            // The group's accumulated detailedLog becomes the inner message, so
                            // the Step_Watch report carries the whole trace of the group and not
                            // only this exception.
                            diagnostics.InnerExceptionMessage = knr.detailedLog.ToString();
                            Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", knr.glbinfo), diagnostics);
                            Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, errorLog.ToString());
                        }
                    }));

                    CameraManager.Add_Action_After_Do("live", new Action(async () =>
                    {
                        try
                        {
                            // For "live", the live area is placed before the photo area, and both
                            // views are refreshed in that order.
                            await ServerVersionHelper.set_takearea_live(ServerVersionHelper.curr_slt_aiitem);
                            await ServerVersionHelper.set_takearea_pho(ServerVersionHelper.curr_slt_aiitem, codesPho, codesTmplate);
                            await ServerVersionHelper.refresh_view(codesRefreshView_Live);
                            await ServerVersionHelper.refresh_view(codesRefreshView_Pho);
                        }
                        catch (Exception ex2)
                        {
                            StringBuilder errorLog = new StringBuilder();
                            errorLog.AppendLine(string.Format("[异常] CameraManager.Add_Action_After_Do(live)异常: {0}", ex2));
                            errorLog.AppendLine("[异常堆栈] " + ex2.StackTrace);
                            ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.LocalDataProcessingError,
                                ErrorMessage = "设置预览区域时发生异常：" + ex2.Message,
                                Severity = ErrorSeverity.Error
                            };
                            diagnostics.InnerExceptionMessage = knr.detailedLog.ToString();
                            Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", knr.glbinfo), diagnostics);
                            Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, errorLog.ToString());
                        }
                    }));

                    // USB cameras get an explicit size update here; other camera types skip it.
                    if (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.USB)
                    {
                        CameraManager.usb_update_size_manual(true);
                    }

                    // 记录每个版式是否存在AI任务
                    knr.glbinfo.layoutidx_aitaskexists_dict.Clear();
                    // Both dictionaries are cleared before refilling, so indexes left from a
                    // previous group with more layouts do not survive.
                    knr.glbinfo.layoutidx_alltaskdone_dict.Clear();
                    for (int i = 0; i < (lst_layout?.Count ?? 0); i++)
                    {
                        int lstnumber = i + 1;
                        // The first object the search returns is skipped. The layout counts as AI
                        // if any remaining object has a non-blank ext_3. A non-AI layout is marked
                        // all-done at once, since it has nothing to wait for.
                        bool is_ai = StaticTool.SearchObjectsWithAttribute<uiitem_base>(lst_layout[i]).Skip(1).Any(a => !string.IsNullOrWhiteSpace(a.ext_3));
                        knr.glbinfo.layoutidx_aitaskexists_dict[i] = is_ai;
                        knr.glbinfo.layoutidx_alltaskdone_dict[i] = !is_ai;
                    }
                    // The counter holds the number of layouts. It is written before the change
                    // message is published, so subscribers read the new value.
                    GlobalInfo.Instance.counter_add_val_dict["layout-alltask-count"] = knr.glbinfo.layoutidx_alltaskdone_dict.Count;
                    MsgManager.PublishMsgToSubscriber_NoWait("layout-alltask-count-change");

                    // AI layouts with QR disabled only raise a UI error message; processing
                    // continues.
                    if (!GlobalInfo.Instance.pho_group_set_filename.qr_enable && knr.glbinfo.layoutidx_aitaskexists_dict.Any(a => a.Value))
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("AI合成-请先启用二维码！"));
                    }

                    // The white background is enabled only when curr_photype's hash code is 2. Any
                    // other value publishes the disable message.
                    if (knr.glbinfo.curr_photype.GetHashCode() == 2)
                        MsgManager.PublishMsgToSubscriber_NoWait("pho-bg-white-enable");
                    else
                        MsgManager.PublishMsgToSubscriber_NoWait("pho-bg-white-disable");

                    // 白底/限制区域按首个版式比例缩放
                    string[] codes_force_loc00_innerEle = new string[] { "bg-white-tmplt-content", "bg-limit-tmplt-content" };
                    // The array holds a single comma-joined string, so the outer loop runs once
                    // and its split yields seven codes. Each code is combined with every screen
                    // prefix.
                    string[] codes_join = new string[] { "bg-white-tmplt-preview-1,bg-white-tmplt-preview-2,bg-white-tmplt-preview-3,bg-white-tmplt-preview-4,bg-white-tmplt-content,bg-limit-tmplt-content,bg-white-merge-result" };
                    foreach (string code_join_str in codes_join)
                    {
                        foreach (string p_itemc in code_join_str.Split(','))
                        {
                            foreach (string sname in GlobalInfo.ScreenNamePreArr)
                            {
                                string itemc = sname + p_itemc;
                                if (string.IsNullOrWhiteSpace(itemc))
                                    continue;

                                uiitem_base white_bg_item = StaticTool.Get(MainWindow.solu_code_item_dict, itemc);
                                if (white_bg_item == null)
                                    continue;

                                // The container rectangle is the element's initial geometry,
                                // rounded to integers.
                                Rectangle rt_container = new Rectangle(StaticTool.RoundInt(white_bg_item.left_init), StaticTool.RoundInt(white_bg_item.top_init), StaticTool.RoundInt(white_bg_item.width_init), StaticTool.RoundInt(white_bg_item.height_init));
                                uiitem_base item_child_0 = lst_layout?.FirstOrDefault();
                                if (item_child_0 == null)
                                    continue;
                                // Only the first layout's proportions matter here. Multiplying
                                // both sides by 10000 keeps the ratio, for example 600x400 becomes
                                // 6000000x4000000, still 3:2. If there is no first layout, the
                                // element is left unchanged.
                                Rectangle rt_content = new Rectangle(0, 0, StaticTool.RoundInt(item_child_0.width) * 10000, StaticTool.RoundInt(item_child_0.height) * 10000);
                                Rectangle rect_limit = UI_INST.GetScaledRectangle(rt_container, rt_content);
                                // The two content elements keep the scaled size but are moved to
                                // (0,0). The preview and merge-result elements keep the position
                                // returned by GetScaledRectangle.
                                if (codes_force_loc00_innerEle.Contains(p_itemc))
                                    rect_limit.Location = default(System.Drawing.Point);

                                // itemc and rect_limit are declared inside the loop body, so each
                                // queued lambda captures its own values even though it runs after
                                // the loops finish.
                                if (!GlobalInfo.IsUwp)
                                {
                                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        try
                                        {
                                            uiitem_base a = StaticTool.Get(UI_INST.uielement_uiitem_uicode_item, itemc).FirstOrDefault();
                                            if (a == null) return;
                                            // cache_loc_size is called before the model's geometry
                                            // is overwritten. The model is updated first, and the
                                            // framework element is then set from those same
                                            // values.
                                            UI_INST.cache_loc_size(a);
                                            a.left = rect_limit.X;
                                            a.top = rect_limit.Y;
                                            a.width = rect_limit.Width;
                                            a.height = rect_limit.Height;
                                            WpfFrameworkElement fe = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, itemc).FirstOrDefault();
                                            WpfCanvas.SetLeft(fe, a.left);
                                            WpfCanvas.SetTop(fe, a.top);
                                            fe.Width = a.width;
                                            fe.Height = a.height;
                                        }
                                        catch (Exception ex3)
                                        {
                                            Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "发生了异常：" + ex3?.ToString() + "," + ex3.StackTrace);
                                        }
                                    }));
                                }
                                else
                                {
                                    // The UWP branch performs the same update through begin_do_ui
                                    // on the current UWP window and its element dictionaries.
                                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp, new Action(() =>
                                    {
                                        try
                                        {
                                            uiitem_base a = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_item, itemc).FirstOrDefault();
                                            if (a == null) return;
                                            UI_INST.cache_loc_size(a);
                                            a.left = rect_limit.X;
                                            a.top = rect_limit.Y;
                                            a.width = rect_limit.Width;
                                            a.height = rect_limit.Height;
                                            UwpFrameworkElement fe = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_fe, itemc).FirstOrDefault();
                                            UwpCanvas.SetLeft(fe, a.left);
                                            UwpCanvas.SetTop(fe, a.top);
                                            fe.Width = a.width;
                                            fe.Height = a.height;
                                        }
                                        catch (Exception ex3)
                                        {
                                            Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "发生了异常：" + ex3?.ToString() + "," + ex3.StackTrace);
                                        }
                                    }), 0);
                                }
                            }
                        }
                    }

                    // 没有AI任务的版式直接通知完成
                    for (int i = 0; i < (lst_layout?.Count ?? 0); i++)
                    {
                        int lstnumber = i + 1;
                        // Layouts flagged as non-AI publish their finish message right away with a
                        // 1-based number: index 0 sends "aigc-group-finish-1".
                        bool is_ai = StaticTool.Get(knr.glbinfo.layoutidx_aitaskexists_dict, i);
                        if (!is_ai)
                            MsgManager.PublishMsgToSubscriber_NoWait("aigc-group-finish-" + lstnumber.ToString());
                    }

                    // 恢复模版加载遮罩的宽度
                    if (!GlobalInfo.IsUwp)
                    {
                        // Loading-mask elements are those whose uiitem_base DataContext has an
                        // ext_3 ending in ":template-loading-mask". Each mask's width is reset to
                        // its width_init.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                List<WpfFrameworkElement> masks = UI_INST.uielement_uiitem_id_fe.Values
                                    .Where(a => a.DataContext is uiitem_base && StaticTool.ValStr((a.DataContext as uiitem_base).ext_3).EndsWith(":template-loading-mask"))
                                    .ToList();
                                foreach (WpfFrameworkElement mask in masks)
                                {
                                    mask.Width = (mask.DataContext as uiitem_base).width_init;
                                }
                            }
                            catch (Exception ex3)
                            {
                                Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "发生了异常：" + ex3?.ToString() + "," + ex3.StackTrace);
                            }
                        }));
                    }
                    else
                    {
                        // On UWP the grid container is the dispatch target, and the mask reset
                        // runs at normal priority.
                        var grid_container = UI_INST_Uwp.curr_win_uwp.gridContainer;
                        StaticTool.begin_do_ui(grid_container, new Action(() =>
                        {
                            try
                            {
                                List<UwpFrameworkElement> masks = UI_INST_Uwp.uielement_uiitem_id_fe.Values
                                    .Where(a => a.DataContext is uiitem_base && StaticTool.ValStr((a.DataContext as uiitem_base).ext_3).EndsWith(":template-loading-mask"))
                                    .ToList();
                                foreach (UwpFrameworkElement mask in masks)
                                {
                                    mask.Width = (mask.DataContext as uiitem_base).width_init;
                                }
                            }
                            catch (Exception ex3)
                            {
                                Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, "发生了异常：" + ex3?.ToString() + "," + ex3.StackTrace);
                            }
                        }), 0, CoreDispatcherPriority.Normal);
                    }
                }
                catch (Exception ex)
                {
                    // The exception is appended to detailedLog first, so that the same text is
                    // both the inner message of the report and the logged body.
                    knr.detailedLog.AppendLine(string.Format("[异常] StaticTool.do_thread_from_pool内部异常: {0}", ex));
                    knr.detailedLog.AppendLine("[异常堆栈] " + ex.StackTrace);
                    ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.LocalDataProcessingError,
                        ErrorMessage = "处理UI更新时发生异常：" + ex.Message,
                        Severity = ErrorSeverity.Error
                    };
                    diagnostics.InnerExceptionMessage = knr.detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", knr.glbinfo), diagnostics);
                    Loger.info_detail_group_api("API-" + knr.group_code_when_comein + "-" + knr.group_uid_when_comein, knr.detailedLog.ToString());
                }
            }

            internal async void UpdateCloseEditVisibility()
            {
                // Shows or hides the close-edit item of the print template page according to
                // multi_layout.
                await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, "page_slt_printtmplat-real_1_close-edit"), ServerVersionHelper.p_item_visible, multi_layout, 0);
            }
        }

        /// <summary>
        /// Classifies a video-layer action by the file type that ImgHelper derives from its
        /// url_init.
        /// </summary>
        private sealed class VideoLayerFilter
        {
            public LayerType ltype;

            internal bool IsVideoLayer(VideoLayerActionInfo a)
            {
                // ltype is stored in a field, so after each call it holds the type of the last URL
                // checked, whether or not that URL was a video.
                ltype = ImgHelper.GetFileTypeByExtension_FromServer(a.url_init);
                return ltype == LayerType.VideoAI || ltype == LayerType.VideoCutout || ltype == LayerType.VideoLive;
            }
        }

        /// <summary>
        /// Holds what a pay-ticket request needs. taskUid names the task; the group number and uid
        /// captured before paying key the log lines. owner is the axi whose payinfo and msg receive
        /// the result.
        /// </summary>
        private sealed class StylePayRequest
        {
            public string taskUid;
            public string groupuno_before_pay;
            public string groupuid_before_pay;
            public axi owner;

            /// <summary>
            /// Runs synchronously: it requests a ticket, logs the outcome, and either stores the
            /// ticket code or shows a failure to the user.
            /// </summary>
            internal void RequestPayTicket()
            {
                Step_Watch.EnsureTaskWatchCreated(owner.knr.glbinfo);
                // The ticket code is the device code, a dash and a 17-digit local timestamp to the
                // millisecond.
                string ticketcode = GlobalInfo.DeviceCode + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
                // Cleared first, so any path that ends without success leaves no ticket code from
                // an earlier request.
                GlobalInfo.Instance.curr_paydone_ticketcode = string.Empty;
                bool success = false;
                ApiResult<PayInfo> result = null;
                if (GlobalInfo.Instance.pho_group_set_filename.qr_enable)
                {
                    string request_str, response_str;
                    // The push is made with amount 0 and a label of the free-plan prefix plus
                    // photo type and task name. The request and response texts come back through
                    // out parameters for Step_Watch.
                    result = PlatHelper.DevicePayPush_V2(FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance), GlobalInfo.curr_group_uid, DevicePayType.SltStyle, taskUid, ticketcode, 0d, PepeLang.trans("免费套餐：") + ServerVersionHelper.curr_photype_name + "-" + owner.taskName, out request_str, out response_str);
                    success = result.Success;
                    if (success)
                    {
                        Step_Watch.CompleteStylePayFree(owner.knr.glbinfo, ticketcode);
                        Step_Watch.Success_RequestTickcode(FileNameHelper.GetFmtName("{mergename}", "", owner.knr.glbinfo), request_str, response_str, ticketcode, "cam/ClientPay", "请求成功，单据：" + ticketcode);
                        owner.payinfo = result.Data;
                        owner.msg = "";
                    }
                    else
                    {
                        Step_Watch.Failed_RequestTickcode(FileNameHelper.GetFmtName("{mergename}", "", owner.knr.glbinfo), request_str, response_str, ticketcode, "cam/ClientPay", result.ErrorMessage);
                    }
                }
                else
                {
                    // With QR disabled no platform call is made: result stays null and the step is
                    // recorded as a success with empty texts.
                    Step_Watch.Success_RequestTickcode(FileNameHelper.GetFmtName("{mergename}", "", owner.knr.glbinfo), "", "", "", "", "未启用二维码，不需要向平台请求单据");
                    success = true;
                }

                // && binds tighter than ||, so this reads !success || (curr_pay_by_ui && payinfo
                // == null). With QR disabled, payinfo is not set here, so a UI-paid task without
                // payinfo still counts as failed.
                if (!success || owner.curr_pay_by_ui && owner.payinfo == null)
                {
                    Loger.info_detail_group_api("API-" + groupuno_before_pay + "-" + groupuid_before_pay, "向平台请求单据失败 DevicePayPush:" + ticketcode + (result != null ? string.Format(" - {0}: {1}", result.ErrorType, result.ErrorMessage) : ""));
                }

                // A group change wins over the outcome: it is only logged, with no user message
                // and no stored ticket code.
                if (owner.knr.group_uid_when_comein != owner.knr.glbinfo.curr_group_uid)
                {
                    Loger.info_detail_group_api("API-" + owner.knr.group_code_when_comein + "-" + owner.knr.group_uid_when_comein, "向平台请求单据完成后，检测到 当前任务ID 从" + owner.knr.group_uid_when_comein + "变成了" + owner.knr.glbinfo.curr_group_uid + "，可能用户放弃了这组照片，因此中断处理");
                }
                else if (!success || owner.curr_pay_by_ui && owner.payinfo == null)
                {
                    string errorMsg = "向平台请求单据失败";
                    string userMsg = "向平台请求单据失败，请稍后重试！";
                    // The message is chosen by error type only when a result exists and failed. A
                    // null result, or a success lacking payinfo, keeps the generic texts. errorMsg
                    // prefers the diagnostics' friendly message over ErrorMessage.
                    if (result != null && !result.Success)
                    {
                        errorMsg = result.Diagnostics?.GetUserFriendlyMessage() ?? result.ErrorMessage;
                        switch (result.ErrorType)
                        {
                            case ApiErrorType.NetworkDisconnected:
                                userMsg = "⚠\uFE0F 网络连接异常\n\n请检查：\n• 设备是否连接到网络\n• 网络连接是否正常\n• 稍后重试";
                                break;
                            case ApiErrorType.NetworkBad:
                                userMsg = "⚠\uFE0F 网络连接异常\n\n请检查：\n• 网络是否可用\n• 稍后重试";
                                break;
                            case ApiErrorType.ConnectionTimeout:
                            case ApiErrorType.RequestTimeout:
                                userMsg = "⏱\uFE0F 网络请求超时\n\n当前网络较慢，请稍后重试";
                                break;
                            case ApiErrorType.ServerNoResponse:
                            case ApiErrorType.ServerMaintenance:
                            case ApiErrorType.ServerInternalError:
                                userMsg = "🔧 服务器暂时无法响应\n\n平台服务器可能正在维护\n请稍后重试或联系客服";
                                break;
                            case ApiErrorType.EmptyResponse:
                                userMsg = "📭 服务器返回数据为空\n\n可能的原因：\n• 网络不稳定\n• 服务器异常\n请重试或联系客服";
                                break;
                            case ApiErrorType.InvalidResponseFormat:
                            case ApiErrorType.DataValidationError:
                                userMsg = "⚠\uFE0F 数据格式错误\n\n收到的数据无法解析\n请联系客服处理";
                                break;
                            case ApiErrorType.TokenInvalidOrExpired:
                            case ApiErrorType.DeviceNotRegistered:
                            case ApiErrorType.DeviceDisabled:
                                userMsg = "🔐 登录状态已过期\n\n请重新登录设备";
                                break;
                            case ApiErrorType.BusinessLogicError:
                                userMsg = "❌ 业务处理失败\n\n" + errorMsg + "\n\n请稍后重试或联系客服";
                                break;
                            default:
                                // Unlisted error types show errorMsg together with the raw error
                                // type.
                                userMsg = string.Format("❌ {0}\n\n错误类型: {1}\n请稍后重试或联系客服", errorMsg, result.ErrorType);
                                break;
                        }
                    }
                    // The short errorMsg goes to the UI log, and "styletask-failed" tells
                    // subscribers to leave the flow. The longer userMsg is shown in the message
                    // box.
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(errorMsg));
                    MsgManager.PublishMsgToSubscriber_NoWait("styletask-failed");
                    Loger.info_detail_group_api("API-" + groupuno_before_pay + "-" + groupuid_before_pay, "向平台请求单据失败 DevicePayPush， 自动跳回了主页面");
                    MessageBoxExt.Show(PepeLang.trans(userMsg), PepeLang.trans("请求失败"), MessageBoxButton.OK, MessageBoxImage.Hand, false, null, false, "", "", "");
                }
                else
                {
                    // Only this branch stores the ticket code, so curr_paydone_ticketcode is
                    // non-empty only after a success for the group that is still current.
                    GlobalInfo.Instance.curr_paydone_ticketcode = ticketcode;
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("向平台请求单据成功：") + ticketcode);
                    Loger.info_detail_group_api("API-" + groupuno_before_pay + "-" + groupuid_before_pay, "向平台请求单据成功，账单码：" + ticketcode);
                }
            }
        }

        private sealed partial class axy
        {
            public GlobalInfoInst glbinfo;
        }
    }
}
