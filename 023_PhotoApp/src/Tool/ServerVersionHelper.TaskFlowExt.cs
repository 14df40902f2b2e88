/*
 * Handlers for named extension events of the photo workflow, plus a few helpers they rely on. Most
 * handlers take a do_event_info and an optional GlobalInfoInst that defaults to
 * GlobalInfo.Instance, and return true on success or false after logging the exception under the
 * current group's API log key. The mask, scroll and image-reset handlers branch on
 * GlobalInfo.IsUwp, find controls through UI_INST or UI_INST_Uwp, and post the change to the UI
 * thread, so they return before the UI has changed. The AI generation handlers share per-instance
 * state: do_ext_reset_ai_gc_task_queue rebuilds the list of dynamic image slots, and
 * do_ext_aigc_server_success stores each result URL, drops duplicate slot keys and queues the
 * event for a receiver thread that is started only once. do_ext_idx_check_goto_page uses the
 * category and style counts to decide whether the category and style pages are skipped, then fires
 * the follow-up events itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Gma.QrCodeNet.Encoding;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.UC;
using Lib.Model;
using Lib.Trans;
using System.Text.Json;
using Windows.Graphics.Imaging;
using System.Linq.Expressions;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Sets the process-wide socket receive interval from the event parameter; every
        /// WebSocketHelper user sees the new value, not only this instance.
        /// </summary>
        internal static bool do_ext_update_socket_interval(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;

                // A missing parameter or a blank val leaves the current interval unchanged, and
                // the call still returns true.
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val))
                {
                    // The value is read as milliseconds, so "500" gives a half-second interval.
                    WebSocketHelper.socket_data_receive_inteval_millsec = StaticTool.ValInt(ev_info.do_event_param.val);
                }

                return true;
            }
            catch (Exception ex)
            {

                // The log group key has the form "API-<group number>-<group uid>"; the catch
                // blocks of the other handlers use the same format.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Only resolves the instance and acknowledges the event with true; there is no other work
        /// here.
        /// </summary>
        internal static bool do_ext_ready_to_upload(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Shows every loading mask listed in group_layout_idx_loading_mask_whengc by making it
        /// visible.
        /// </summary>
        internal static bool do_ext_gc_loading_mask_show(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;

                // The WPF branch goes through Application.Current.Dispatcher and the UWP branch
                // through StaticTool.begin_do_ui on the UWP grid container, because each platform
                // keeps its element lookup in its own UI_INST class.
                if (!GlobalInfo.IsUwp)
                {
                    // BeginInvoke queues the work and returns at once, so the method reports true
                    // before any mask is shown; an exception inside the delegate is only logged
                    // there and does not change that result.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            foreach (var uiitem in group_layout_idx_loading_mask_whengc)
                            {
                                // Masks are looked up by their ui item id; an id that is not
                                // registered is skipped without error.
                                var curr_fe = StaticTool.Get(UI_INST.uielement_uiitem_id_fe, uiitem.id);
                                if (curr_fe != null)
                                {
                                    curr_fe.Visibility = Visibility.Visible;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                        }
                    }));
                }
                else
                {

                    // Same loop as the WPF branch, but it uses the UWP element table and the
                    // Windows.UI.Xaml Visibility enum.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        try
                        {
                            foreach (var uiitem in group_layout_idx_loading_mask_whengc)
                            {
                                var curr_fe = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_id_fe, uiitem.id);
                                if (curr_fe != null)
                                {
                                    curr_fe.Visibility = Windows.UI.Xaml.Visibility.Visible;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                        }
                    });
                }
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 重置AI生图任务队列
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_reset_ai_gc_task_queue(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                // The style comes from the key "curr-ai-style-param-name"; if it is blank, the
                // method returns false and both queues keep their old contents.
                var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                if (string.IsNullOrWhiteSpace(aiStyle)) return false;
                // Looks up the theme in the style list of the event's space; if no theme matches,
                // the method returns false before anything is cleared.
                var obj_theme = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a => a.aistyle_id == aiStyle);
                if (obj_theme == null) return false;
                // Only print templates tagged with the same aistyle_id are scanned, and their list
                // order sets outerIdx in the queue keys.
                var curr_print_tmplt_lst = GlobalInfo.Instance.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)].Where(a => a.aistyle_id == aiStyle).ToList();
                // Both lists are cleared first, so a repeated reset rebuilds them from scratch and
                // does not add duplicates.
                glbinfo.gc_task_ele_queue_dict.Clear();
                glbinfo.gc_task_ele_queue_dict_init.Clear();
                for (int outerIdx = 0; outerIdx < curr_print_tmplt_lst.Count; outerIdx++)
                {
                    if (curr_print_tmplt_lst[outerIdx].ele_childs != null)
                    {
                        //ele_childs数组中的第一个元素为画布
                        if (curr_print_tmplt_lst[outerIdx].ele_childs[0].ele_childs != null)
                        {
                            // Only direct children of the canvas are scanned; layers nested deeper
                            // inside groups are not queued.
                            List<uiitem_base> ele_childs_inner = curr_print_tmplt_lst[outerIdx].ele_childs[0].ele_childs;
                            for (int innerIdx = 0; innerIdx < ele_childs_inner.Count; innerIdx++)
                            {
                                var item = ele_childs_inner[innerIdx];
                                // 如果是图片且是动态图
                                if (item.layer_type == layertype.Img && !string.IsNullOrWhiteSpace(item.ext_3))
                                {
                                    // 入队
                                    glbinfo.gc_task_ele_queue_dict.Add(obj_theme.aistyle_id + "_" + outerIdx.ToString() + "_" + innerIdx.ToString());
                                }
                            }
                        }
                    }
                }
                // 完整的集合存一份
                if (glbinfo.gc_task_ele_queue_dict != null && glbinfo.gc_task_ele_queue_dict.Any())
                    glbinfo.gc_task_ele_queue_dict_init.AddRange(glbinfo.gc_task_ele_queue_dict);
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Like do_ext_ready_to_upload, it only resolves the instance and returns true.
        /// </summary>
        internal static bool do_ext_ready_to_make_pho_result(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Handles one AI generation result. Here the glbinfo argument is ignored and the instance
        /// is taken from the subscriber data instead.
        /// </summary>
        internal static bool do_ext_aigc_server_success(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                string event_type = ev_info.event_ext_name;
                var data = ev_info.subscriber_data;
                // subscriber_data needs at least three items: [0] is expected to be a GcResult and
                // [2] the GlobalInfoInst the result belongs to.
                if (data == null || data.Length < 3) return false;
                glbinfo = data[2] as GlobalInfoInst;
                if (glbinfo == null)
                {
                    return false;
                }
                var gcRst = data[0] as GcResult;
                if (gcRst != null)
                {
                    // The URL is stored even if the result is dropped later as a duplicate. For
                    // merge name "M1", list index 0 and element index 3, the key is
                    // "aigcrst-M1-0-3".
                    GlobalInfo.key_val_dict["aigcrst-" + FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + "-" + gcRst.LstIdx.ToString() + "-" + gcRst.EleIdx.ToString()] = gcRst.ImgUrl;
                }
                // The lock makes thread creation and the key and task-list updates happen one
                // caller at a time, so two results that arrive together cannot both start a thread
                // or both pass the duplicate check.
                lock (thead_loop_receive_aigc_reuslt_locker)
                {
                    // The receiver thread is started once per process on the first result and runs
                    // the subscriber's own handler (loop_receive_aigc_result when it gives none); later
                    // calls only add work to the task list.
                    if (thead_loop_receive_aigc_reuslt == null)
                    {
                        thead_loop_receive_aigc_reuslt = new Thread(ev_info.subscriber_todo ?? loop_receive_aigc_result);
                        thead_loop_receive_aigc_reuslt.Start();
                    }
                    // A missing GcResult still starts the receiver thread, but nothing is queued
                    // and the call returns false.
                    if (gcRst == null) return false;
                    // The slot key is "<list index>-<element index>", for example "0-3", and it is
                    // tracked per GlobalInfoInst.
                    string key = gcRst.LstIdx.ToString() + "-" + gcRst.EleIdx.ToString();
                    if (glbinfo.thead_loop_receive_aigc_reuslt_keys.Contains(key))
                    {
                        // A key seen before is accepted again only while processing is still
                        // before LayoutMergeDone and its last timestamp is missing or older than
                        // 30 seconds. A repeat at 20 s is dropped; one at 45 s, before the merge,
                        // is queued again.
                        if (glbinfo.ContextProcessState.GetHashCode() < ContextProcessState.LayoutMergeDone.GetHashCode()
                        && (!glbinfo.thead_loop_receive_aigc_reuslt_keys_time.ContainsKey(key) || (DateTime.Now - glbinfo.thead_loop_receive_aigc_reuslt_keys_time[key]).TotalSeconds > 30))
                        {

                        }
                        else
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "已经收到了位置" + key + "的通知，因此丢弃本次结果：" + gcRst.ImgUrl);
                            return false;
                        }
                    }
                    // The add is tried up to three times, 200 ms apart, if it throws. If all three
                    // fail, nothing is queued, yet the method still returns true.
                    for (int i = 0; i < 3; i++)
                    {
                        try
                        {
                            glbinfo.thead_loop_receive_aigc_reuslt_tasklst.Add(ev_info);
                            if (!glbinfo.thead_loop_receive_aigc_reuslt_keys.Contains(key))
                                glbinfo.thead_loop_receive_aigc_reuslt_keys.Add(key);
                            // The timestamp is updated on every accepted result, so the 30-second
                            // window for the next repeat starts at the most recent acceptance.
                            glbinfo.thead_loop_receive_aigc_reuslt_keys_time[key] = DateTime.Now;
                            break;
                        }
                        catch
                        {
                            Thread.Sleep(200);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Forwards to UploadHelper unchanged, passing along its return value.
        /// </summary>
        internal static bool do_ext_report_all_qiniu_urls(string ephonum, int curr_task_upload_count_p, bool? isLast = null)
        {
            return UploadHelper.do_ext_report_all_qiniu_urls(ephonum, curr_task_upload_count_p, isLast);
        }

        /// <summary>
        /// The event-based overload does no work and returns true.
        /// </summary>
        internal static bool do_ext_print_finish(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 打印完毕后上传打印统计并更新张数
        /// </summary>
        /// <returns></returns>
        internal static bool do_ext_print_finish(string mergename, string currgroupid, int prt_count = 0)
        {
            try
            {
                string msg = "";
                string order_id = "";
                string face_tokens = "";
                // The message from the platform call is not used; only its success flag is
                // returned. Any exception gives false and is not logged.
                bool isSuccess = PlatHelper.ReportPrintFinish(mergename, Guid.NewGuid().ToString(), order_id, currgroupid, face_tokens, prt_count, out msg);
                return isSuccess;
            }
            catch (Exception cex)
            {
                return false;
            }
        }

        internal static bool do_ext_enable_touch_event(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                // Re-enables touch on all elements through UI_INST. There is no UWP branch here.
                UI_INST.EnsableTouchEventAll();
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        internal static async Task<bool> do_ext_disable_touch_event(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                // Awaited, so callers that await this task continue only after touch has been
                // disabled.
                await UI_INST.DisableTouchEventAll();
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Scrolls background lists to the top: only the lists named in target_uicode, or every
        /// registered list when no target is given.
        /// </summary>
        internal static bool do_ext_scroll_lst_to_top(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                var item = ev_info.do_event_param;
                if (!GlobalInfo.IsUwp)
                {
                    if (item != null && !string.IsNullOrWhiteSpace(item.target_uicode))
                    {
                        // target_uicode is expanded through GetFmtName and then split on commas.
                        // Blank parts, unknown codes and elements whose container is not a
                        // UC_BG_List are skipped.
                        var arrUicode = FileNameHelper.GetFmtName(item.target_uicode, "", glbinfo).Split(',');
                        foreach (var uicode in arrUicode)
                        {
                            if (string.IsNullOrWhiteSpace(uicode)) continue;
                            if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(uicode)) continue;
                            // Only the first element registered under a ui code is used, and its
                            // container is found in container_ele_dict.
                            var fe = UI_INST.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                            var uc_bg_list = UI_INST.container_ele_dict.Get(fe) as UC_BG_List;
                            if (uc_bg_list == null) continue;
                            StaticTool.begin_do_ui(uc_bg_list, () =>
                            {
                                uc_bg_list.ScrollToTop();
                            });
                        }
                    }
                    else
                    {
                        // The filter keeps only UC_BG_List containers, so the cast in the foreach
                        // always succeeds.
                        foreach (UC_BG_List bg in UI_INST.container_ele_dict.Values.Where(a => a is UC_BG_List))
                        {
                            StaticTool.begin_do_ui(bg, () =>
                            {
                                bg.ScrollToTop();
                            });
                        }
                    }
                }
                else
                {
                    // The UWP branch repeats the WPF logic with UI_INST_Uwp and UC_BG_List_Uwp.
                    if (item != null && !string.IsNullOrWhiteSpace(item.target_uicode))
                    {
                        var arrUicode = FileNameHelper.GetFmtName(item.target_uicode, "", glbinfo).Split(',');
                        foreach (var uicode in arrUicode)
                        {
                            if (string.IsNullOrWhiteSpace(uicode)) continue;
                            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode)) continue;
                            var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                            var uc_bg_list = UI_INST_Uwp.container_ele_dict.Get(fe) as UC_BG_List_Uwp;
                            if (uc_bg_list == null) continue;
                            StaticTool.begin_do_ui(uc_bg_list, () =>
                            {
                                uc_bg_list.ScrollToTop();
                            });
                        }
                    }
                    else
                    {
                        foreach (UC_BG_List_Uwp bg in UI_INST_Uwp.container_ele_dict.Values.Where(a => a is UC_BG_List_Uwp))
                        {
                            StaticTool.begin_do_ui(bg, () =>
                            {
                                bg.ScrollToTop();
                            });
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Clears the live image of every take-photo control named in target_uicode. Unlike the
        /// scroll handler, there is no path for a missing target here.
        /// </summary>
        internal static bool do_ext_set_real_img_to_null(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                var item = ev_info.do_event_param;
                if (!GlobalInfo.IsUwp)
                {
                    // Same resolution as the scroll handler: expand, split on commas, take the
                    // first element per code, and skip anything that is not a UC_TakePho
                    // container.
                    var arrUicode = FileNameHelper.GetFmtName(item.target_uicode, "", glbinfo).Split(',');
                    foreach (var uicode in arrUicode)
                    {
                        if (string.IsNullOrWhiteSpace(uicode)) continue;
                        if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(uicode)) continue;
                        var fe = UI_INST.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                        var uc_lst = UI_INST.container_ele_dict.Get(fe) as UC_TakePho;
                        if (uc_lst == null) continue;
                        StaticTool.begin_do_ui(uc_lst, () =>
                        {
                            uc_lst.set_real_img_to_empty();
                        });
                    }
                }
                else
                {
                    // UWP counterpart, resolving UC_TakePho_Uwp containers through UI_INST_Uwp.
                    var arrUicode = FileNameHelper.GetFmtName(item.target_uicode, "", glbinfo).Split(',');
                    foreach (var uicode in arrUicode)
                    {
                        if (string.IsNullOrWhiteSpace(uicode)) continue;
                        if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode)) continue;
                        var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();
                        var uc_lst = UI_INST_Uwp.container_ele_dict.Get(fe) as UC_TakePho_Uwp;
                        if (uc_lst == null) continue;
                        StaticTool.begin_do_ui(uc_lst, () =>
                        {
                            uc_lst.set_real_img_to_empty();
                        });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }


        internal static bool do_ext_set_upload_item_enable(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Passes the dynamic image dictionary and the enable-property name to UploadHelper,
            // which does the actual work.
            return UploadHelper.do_ext_set_upload_item_enable(ev_info,
                glbinfo,
                ServerVersionHelper.aicode_dynamicImg_dict,
                ServerVersionHelper.p_event_enable);
        }

        /// <summary>
        /// 获取字典所有项循环挨个统计lst_style数量并求和（累加总数）
        /// </summary>
        /// <returns></returns>
        public static int get_all_validstyle_count()
        {
            // Counts over the shared photype_cat_dict.
            return get_all_validstyle_count(photype_cat_dict);
        }

        /// <summary>
        /// Adds up the lengths of the lst_style arrays in every JSON entry of every category. For
        /// example, entries with 2 and 1 styles in one category and 0 in another give 3.
        /// </summary>
        public static int get_all_validstyle_count(Dictionary<int, List<JsonElement>> photypeDict)
        {
            try
            {
                // A null or empty dictionary gives 0; null or empty categories are skipped.
                if (photypeDict == null || photypeDict.Count == 0) return 0;
                int totalCount = 0;
                // 外层字典循环
                foreach (var kvp in photypeDict)
                {
                    var photypeGroup = kvp.Value;
                    if (photypeGroup == null || photypeGroup.Count == 0) continue;
                    // 内层集合循环
                    foreach (var json in photypeGroup)
                    {
                        // Any entry whose lst_style read throws, such as a value that is not an
                        // array (GetArrayLength throws then), adds nothing, and counting goes on
                        // with the next entry.
                        try
                        {
                            // 直接获取lst_style数组，统计条数
                            var lstStyleElement = json.GetPropertySafe("lst_style");
                            int count = lstStyleElement.GetArrayLength();
                            totalCount += count;
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
                return totalCount;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return 0;
            }
        }

        /// <summary>
        /// Runs when the index page is checked. It decides whether the category and style pages can
        /// be skipped and, when there is only one category, moves on by firing events.
        /// </summary>
        internal static bool do_ext_idx_check_goto_page(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;

                // Both goto-page events are disabled first, so they also stay disabled if the auth
                // check below stops the route.
                var id_ev_gotopage_photype = StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_photype");
                if (id_ev_gotopage_photype == null) { }
                else id_ev_gotopage_photype.SetPropertyValue(ServerVersionHelper.p_event_enable, false);
                var id_ev_gotopage_sltstyle = StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_sltstyle");
                if (id_ev_gotopage_sltstyle == null) { }
                else id_ev_gotopage_sltstyle.SetPropertyValue(ServerVersionHelper.p_event_enable, false);
                // If the startup web-view auth fails, the handler returns false before any routing
                // state is written.
                if (!StopCheckerHelper.EnsureWebViewAuthBeforeRoute())
                {
                    Loger.info("[AuthWebView] idx-check-goto-page 已中止：启动鉴权未通过。");
                    return false;
                }
                // The AR audio state is published without waiting, whatever the number of styles.
                if (GlobalInfo.Instance.curr_localcfg.enable_ar_audio)
                    MsgManager.PublishMsgToSubscriber_NoWait("ar-audio-enable");
                else
                    MsgManager.PublishMsgToSubscriber_NoWait("ar-audio-disable");
                #region 如果只有一个风格则直接跳转
                // The total counts styles across all categories, not categories.
                int iCount = get_all_validstyle_count();
                bool is_single_style = iCount == 1;
                // Custom UI types 1 and 3 need exactly one style. Zero styles also fail this
                // check, show an error and return false.
                if ((!is_single_style) && (CfgHelper.custom_ui_type == 1 || CfgHelper.custom_ui_type == 3))
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("定制模式，请只保留一个拍照风格！"));
                    return false;
                }
                GlobalInfo.Instance.key_val_dict["cat-page-disable"] = (photype_cat_dict.Count == 1).ToString().ToLower();
                //单风格禁止不禁止由配置文件决定
                bool b_style_std_cfg = true;
                //如果在cache-cfg目录下存在内容为1的skip.style.1文件则单风格就禁止
                string styleSkipFile = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\skip.style.1";
                // The file must exist and its trimmed text must be exactly "1"; text such as
                // "1\r\n" counts, "0" or "yes" does not.
                b_style_std_cfg = File.Exists(styleSkipFile) && File.ReadAllText(styleSkipFile).Trim() == "1";
                // The style page is skipped only when there is exactly one style in all and the
                // skip file sets the flag.
                GlobalInfo.Instance.key_val_dict["style-page-disable"] = (is_single_style && b_style_std_cfg).ToString().ToLower();
                // This counts categories (entries of photype_cat_dict), unlike iCount above.
                var allStyleCnt = photype_cat_dict.Count;
                // With at most one category, the category page is skipped. Both goto-page events
                // stay disabled and is-single-cat becomes "1".
                if (allStyleCnt <= 1)
                {
                    GlobalInfo.Instance.key_val_dict["cat-page-disable"] = "true";
                    StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_photype").SetPropertyValue(ServerVersionHelper.p_event_enable, false);
                    StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_sltstyle").SetPropertyValue(ServerVersionHelper.p_event_enable, false);
                    GlobalInfo.Instance.key_val_dict["is-single-cat"] = "1";
                    // The only category key becomes the current photo type. With no categories,
                    // First throws, and the catch logs it and returns false.
                    glbinfo.curr_photype = (pho_type)photype_cat_dict.Keys.First();
                    // Builds the ui code of that category's container. If the photype's hash code
                    // is 3, the code is "container-photype-slt-1-1-3".
                    var s71st = "container-photype-slt-1-1-[photype]".Replace("[photype]", glbinfo.curr_photype.GetHashCode().ToString());
                    // Runs the event list "do_events_1" on that container through a reference
                    // event, the same way a selection of that category would run it.
                    UI_INST.do_events(new List<condition_event_info> { new condition_event_info {
                events = new List<do_event_info>
                {
                    new do_event_info()
                    {
                        id="05ea3d0d-8d27-4841-8091-baf8deb4c2df",
                        do_event = eventtype.do_event_ref,
                        do_event_param = new param_info()
                        {
                            ref_event_name = "do_events_1",
                            target_uicode =s71st
                        }
                    }
                }}});
                    // When the style page is also skipped, the one style is selected and the flow
                    // moves straight on to photo making.
                    if (is_single_style && b_style_std_cfg)
                    {
                        var styleid = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                        // If no style has been chosen yet and the space has styles, the first
                        // style is stored as the current one and read again through the formatter.
                        if (string.IsNullOrWhiteSpace(styleid) && GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].Any())
                        {
                            glbinfo.key_val_dict["curr-ai-style-param-name"] = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].First().aistyle_id;
                            styleid = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                            Loger.info("矫正后：：curr-ai-style-param-name" + styleid);
                        }
                        // The demo image path is set only when the style has a known demo image;
                        // otherwise the old value stays.
                        if (ServerVersionHelper.styleid_demoimg_dict.ContainsKey(styleid)) GlobalInfo.key_val_dict["curr-demo-img-file-path"] = ServerVersionHelper.styleid_demoimg_dict[styleid];
                        // Runs the common style-selection step with an empty space name and null
                        // instance.
                        do_ext_style_fastkey_slt_common(new do_event_info { space_name = "" }, null, 0);
                        UI_INST.do_events(new List<condition_event_info>
                        {
                            new condition_event_info
                            {
                                events = new List<do_event_info>
                                {
                                    new do_event_info
                                    {
                                    // After 100 ms, runs "events_after_click" on
                                    // "ai1-wait_pho_make", the next step after a style has been
                                    // picked.
                                    do_event = eventtype.do_event_ref,
                                    do_event_delay=100,
                                    do_event_param=new param_info
                                    {
                                        target_uicode = "ai1-wait_pho_make",
                                        ref_event_name = "events_after_click"
                                    },
                                    event_name="直接选中点击的风格02"
                                    }
                                }
                            }
                        });
                    }
                }
                else
                {
                    // With several categories, the category page stays, its goto event is enabled,
                    // the style goto stays disabled, and is-single-cat becomes "0".
                    GlobalInfo.Instance.key_val_dict["cat-page-disable"] = "false";
                    StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_photype").SetPropertyValue(ServerVersionHelper.p_event_enable, true);
                    StaticTool.Get(MainWindow.solu_id_objectall_dict, "id_ev_gotopage_sltstyle").SetPropertyValue(ServerVersionHelper.p_event_enable, false);
                    GlobalInfo.Instance.key_val_dict["is-single-cat"] = "0";
                }

                return true;
                #endregion

            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Starts recording only in the ARPreview and ARSignPreview modes; in any other mode it
        /// returns true without doing anything.
        /// </summary>
        internal static bool do_ext_record_start(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string event_type = ev_info.event_ext_name;
                if (!(GlobalInfo.Instance.curr_recording_type == RecordingType.ARPreview ||
                    GlobalInfo.Instance.curr_recording_type == RecordingType.ARSignPreview))
                {
                    return true;
                }
                // Setting Record_Going marks video recording as active for CameraManager before
                // the status message is published.
                CameraManager.Record_Going = true;
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("启动 视频录制"));
                // Audio is recorded too, through video_wave, only when AR audio is enabled in the
                // local config.
                if (GlobalInfo.Instance.curr_localcfg.enable_ar_audio)
                {
                    CameraManager.video_wave.StartRecording();
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("启动 音频录制"));
                }
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
    }
}
