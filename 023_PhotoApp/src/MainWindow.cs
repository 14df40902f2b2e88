/*
 * Event handlers on the main window, each taking a do_event_info (plus an optional GlobalInfoInst)
 * and returning true on success or false on any failure. Every handler first passes through the
 * LogMethodCall gate, then resolves which GlobalInfoInst to use. It then does one job: publish a
 * live-view message, start or stop the file watcher, clear, refresh or render registered UI
 * elements, run a supplied delegate, or record the selected solution code. Elements are looked up
 * by uicode and id in the shared UI_INST registries, and in UI_INST_Uwp for the parallel _uwp
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PhotoApp.Enums;
using System.Linq.Expressions;
using System.Dynamic;
using System.ComponentModel;
using System.Runtime.ConstrainedExecution;
using CameraControl.Devices;
using PhotoApp.Tool;

namespace PhotoApp
{
    #region Normal

    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Formats the target code list and filters the UWP registry's entries to those with a cut
        /// area type other than none, optionally restricted to the listed uicodes.
        /// </summary>
        internal bool EVENT_update_cut_area_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // When LogMethodCall reports false, the handler returns false at once and does
                // none of its work; every handler below starts with the same gate.
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                // A ginfo carried on the event wins over the glbinfo argument. If ginfo is not a
                // GlobalInfoInst, the as cast yields null, the argument is already overwritten,
                // and the next line falls back to GlobalInfo.Instance, so a caller's glbinfo is
                // only kept when ev_info.ginfo is null.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string[] codearr = new string[0];
                // target_uicode is passed through FileNameHelper.GetFmtName with the resolved
                // glbinfo before use, then split on commas. A blank result leaves codearr empty,
                // which means no uicode restriction in the filter below.
                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!string.IsNullOrWhiteSpace(tcode)) codearr = tcode.Split(',');
                //找到当前图片区域。
                var ui_arr = UI_INST_Uwp.uielement_uiitem.ToList();
                var tar_ele_arr = !codearr.Any() ? ui_arr.Where(a => a.Value.cut_area_type != cut_area_type.none).Select(a => a.Key).ToList() : ui_arr.Where(a => a.Value.cut_area_type != cut_area_type.none && codearr.Contains(a.Value.uicode))
                            .Select(a => a.Key).ToList();
                Loger.ev("成功处理了:" + "EVENT_update_cut_area:" + ev_info.id);
                return true;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this catch logs through Loger.error and does not read
                // glbinfo.
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Asks live view to stop by publishing Stop_LiveView through MsgManager, with the target
        /// uicode as payload or an empty string when the event has no parameters.
        /// </summary>
        internal bool EVENT_stop_real_liveview(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // is_asyn selects PublishMsgAsyn or PublishMsg. The returned true only means the
                // message was handed to MsgManager, not that any subscriber acted on it.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.Stop_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                else
                    MsgManager.PublishMsg(PubMsgType.Stop_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                Loger.ev("成功通知了:" + "Stop_LiveView");
                return true;
            }
            catch (Exception ex)
            {

                // Failures are written to a per-group API log keyed "API-" + current photo group
                // number + "-" + current group uid, and the handler reports false to its caller.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Same publish pattern as the stop handler, sending Start_LiveView with the target uicode
        /// or an empty string.
        /// </summary>
        internal bool EVENT_start_real_liveview(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.Start_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                else
                    MsgManager.PublishMsg(PubMsgType.Start_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                Loger.ev("成功通知了:" + "Start_LiveView");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Starts directory watching using the watch settings held in the resolved glbinfo. The
        /// event parameters read into tmpevent play no part in the settings.
        /// </summary>
        internal bool EVENT_start_dir_watching(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var tmpevent = ev_info.do_event_param;

                // The four settings (file ending filter, directory, still time in milliseconds,
                // file count) are copied into a fresh WatchInfo. Later changes to
                // pho_group_set_watchdir therefore do not reach a watcher already started from
                // this object.
                PhotoApp.Tool.WatchInfo tmpwatchinfo = new WatchInfo()
                {
                    watch_file_endwith = glbinfo.pho_group_set_watchdir.watch_file_endwith,
                    watch_dir = glbinfo.pho_group_set_watchdir.watch_dir,
                    watch_still_millsec = glbinfo.pho_group_set_watchdir.watch_still_millsec,
                    watch_filecount = glbinfo.pho_group_set_watchdir.watch_filecount
                };
                // The logged line below echoes these same four values in order, separated by
                // commas, for checking what the watcher was started with.
                PhotoApp.Tool.FileWatcher.StartListenDir(tmpwatchinfo);
                Loger.ev("启动了监控：" + tmpwatchinfo.watch_file_endwith + "," + tmpwatchinfo.watch_dir + "," + tmpwatchinfo.watch_still_millsec + "," + tmpwatchinfo.watch_filecount);
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Stops the file watcher; it takes nothing from the event or glbinfo, which is resolved
        /// here only for the exception log.
        /// </summary>
        internal bool EVENT_stop_dir_watching(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                FileWatcher.StopListenDir();
                Loger.ev("成功停止了监控。");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Publishes Resume_LiveView, choosing sync or async delivery and the uicode payload the
        /// same way as start and stop.
        /// </summary>
        internal bool EVENT_resume_real_liveview(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.Resume_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                else
                    MsgManager.PublishMsg(PubMsgType.Resume_LiveView, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                Loger.ev("成功通知了：" + "Resume_LiveView");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Publishes Pause_LiveView with no payload, so the target uicode is not sent even when the
        /// event carries one.
        /// </summary>
        internal bool EVENT_pause_real_liveview(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.Pause_LiveView);
                else
                    MsgManager.PublishMsg(PubMsgType.Pause_LiveView);
                Loger.ev("成功通知了： Pause_LiveView");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Removes every registered child of each container named in target_uicode from the UI_INST
        /// registry, then empties each container's child list. Unknown codes, childless containers
        /// and unregistered children are logged and skipped rather than failing the event.
        /// </summary>
        internal bool EVENT_clear_children(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var codestr = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // A null format result becomes "" before splitting. For example "a,,b" yields "a",
                // "" and "b"; the empty entry is skipped by the blank check below, and "" alone
                // yields one blank entry, so nothing is cleared.
                string[] codearr = (codestr ?? "").Split(',');

                foreach (var code in codearr)
                {
                    if (string.IsNullOrWhiteSpace(code))
                    {
                        continue;
                    }
                    // A code missing from the uicode index is skipped with a log line; the
                    // remaining codes are still processed.
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(code))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，未找到目标" + code + ",跳过。");
                        continue;
                    }
                    // Only the first item registered under the code is treated as the container;
                    // any other items sharing that uicode are not cleared.
                    var container_ele = UI_INST.uielement_uiitem_uicode_item[code].FirstOrDefault();
                    //如果没有子元素，跳过
                    if (container_ele.ele_childs == null || container_ele.ele_childs.Count == 0)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标" + code + "没有子项可清理,跳过。");
                        continue;
                    }
                    //删除每一个子元素 
                    var child_arr = container_ele.ele_childs.ToList(); //转成数组，免得在删除过程中继续受影响。
                    // Each child is looked up by id; children whose id is not in the id index are
                    // logged and left for the Clear call below.
                    foreach (var child_ele_item in child_arr)
                    {
                        if (!UI_INST.uielement_uiitem_id_item.ContainsKey(child_ele_item.id))
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + child_ele_item.id + "未找到，无法执行子项清理,跳过。");
                            continue;
                        }
                        var child_ele_to_remove = UI_INST.uielement_uiitem_id_fe[child_ele_item.id];
                        // remove_element receives the event's clear_level_all flag, which decides
                        // how deep the removal goes.
                        remove_element(child_ele_to_remove, ev_info.do_event_param.clear_level_all);
                        Loger.ev(ev_info.id + "事件中，目标对象" + child_ele_item.id + "成功清理了子项目。");
                    }
                    // Clearing after the loop leaves the container's child list empty even for
                    // children that were skipped as unregistered.
                    container_ele.ele_childs.Clear();
                }

            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
            // True is returned after all codes are processed, including when no code matched or
            // nothing was removed.
            return true;
        }

        /// <summary>
        /// Same clearing flow as EVENT_clear_children, but against the UI_INST_Uwp registry and
        /// removing through remove_element_uwp.
        /// </summary>
        internal bool EVENT_clear_children_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var codestr = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                string[] codearr = (codestr ?? "").Split(',');

                foreach (var code in codearr)
                {
                    if (string.IsNullOrWhiteSpace(code))
                    {
                        continue;
                    }
                    // Codes, containers and children are all resolved in the UWP indexes here, so
                    // an element registered only in UI_INST is reported as not found.
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(code))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，未找到目标" + code + ",跳过。");
                        continue;
                    }
                    var container_ele = UI_INST_Uwp.uielement_uiitem_uicode_item[code].FirstOrDefault();
                    //如果没有子元素，跳过
                    if (container_ele.ele_childs == null || container_ele.ele_childs.Count == 0)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标" + code + "没有子项可清理,跳过。");
                        continue;
                    }
                    //删除每一个子元素 
                    var child_arr = container_ele.ele_childs.ToList(); //转成数组，免得在删除过程中继续受影响。
                    foreach (var child_ele_item in child_arr)
                    {
                        if (!UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(child_ele_item.id))
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + child_ele_item.id + "未找到，无法执行子项清理,跳过。");
                            continue;
                        }
                        var child_ele_to_remove = UI_INST_Uwp.uielement_uiitem_id_fe[child_ele_item.id];
                        remove_element_uwp(child_ele_to_remove, ev_info.do_event_param.clear_level_all);
                        Loger.ev(ev_info.id + "事件中，目标对象" + child_ele_item.id + "成功清理了子项目。");
                    }
                    container_ele.ele_childs.Clear();
                }

            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes every list element whose uicode equals the formatted target code, in the
        /// UI_INST registry.
        /// </summary>
        internal bool EVENT_list_refresh(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var tmpparam_info = ev_info.do_event_param;
                string tcode = FileNameHelper.GetFmtName(tmpparam_info.target_uicode, "", glbinfo);
                // The match is an exact string comparison on the whole formatted code, with no
                // comma splitting. "a,b" therefore matches only an element whose uicode is
                // literally "a,b".
                var code_item_arr = UI_INST.uielement_uiitem.Values.Where(a => a.uicode == tcode).ToList();
                // No matching element is treated as a failure and returns false, unlike the clear
                // handlers, which return true when nothing matches.
                if (code_item_arr.Count == 0)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中目标对象" + tcode + "不存在,无法执行列表刷新，跳过。");
                    return false;
                }
                foreach (uiitem_base ele in code_item_arr)
                {
                    if (!UI_INST.uielement_uiitem_id_item.ContainsKey(ele.id))
                    {
                        Loger.ev(ev_info.id + "事件中，目标id对象" + ele.id + "不存在,跳过。");
                        continue;
                    }
                    //列表刷新
                    var fe = UI_INST.uielement_uiitem_id_fe[ele.id];
                    // An element that is itself an IListPage is refreshed directly on the calling
                    // thread.
                    if (fe is IListPage)
                    {
                        (fe as IListPage).refresh();
                        Loger.ev("※※※" + ev_info.id + "事件中，目标id对象" + ele.id + "成功执行了列表刷新。");
                    }
                    else if (fe is IViewContainer)
                    {
                        // For a view container, the refresh of its ContentEle runs inside
                        // Application.Current.do_ui.
                        Application.Current.do_ui(() =>
                        {
                            try
                            {
                                // ContentEle is only refreshed when it implements IListPage;
                                // otherwise the container is left as is.
                                var tar = (fe as IViewContainer).ContentEle as IListPage;
                                if (tar != null)
                                {
                                    tar.refresh();
                                    Loger.ev(ev_info.id + "事件中，目标id对象" + ele.id + "成功执行了列表刷新。。");
                                }
                                else if (fe is IListPage)
                                {
                                    (fe as IListPage).refresh();
                                    Loger.ev("※※※" + ev_info.id + "事件中，目标id对象" + ele.id + "刷新对象不存在,无法刷新。");
                                }
                            }
                            catch (Exception ex0)
                            {
                                // Exceptions inside the UI delegate are logged here and never
                                // reach the outer catch, so they do not change the handler's
                                // result.
                                Loger.error(ex0);
                            }
                        });
                    }
                }
                // True is returned once every match has been handled or dispatched, whatever the
                // dispatched refreshes later do.
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// UWP counterpart of EVENT_list_refresh: it matches in UI_INST_Uwp and routes container
        /// refreshes through gridContainer.begin_do_ui on the current UWP window.
        /// </summary>
        internal bool EVENT_list_refresh_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var tmpparam_info = ev_info.do_event_param;
                string tcode = FileNameHelper.GetFmtName(tmpparam_info.target_uicode, "", glbinfo);
                var code_item_arr = UI_INST_Uwp.uielement_uiitem.Values.Where(a => a.uicode == tcode).ToList();
                if (code_item_arr.Count == 0)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中目标对象" + tcode + "不存在,无法执行列表刷新，跳过。");
                    return false;
                }
                foreach (uiitem_base ele in code_item_arr)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(ele.id))
                    {
                        Loger.ev(ev_info.id + "事件中，目标id对象" + ele.id + "不存在,跳过。");
                        continue;
                    }
                    //列表刷新
                    var fe = UI_INST_Uwp.uielement_uiitem_id_fe[ele.id];
                    if (fe is IListPage)
                    {
                        (fe as IListPage).refresh();
                        Loger.ev("※※※" + ev_info.id + "事件中，目标id对象" + ele.id + "成功执行了列表刷新。");
                    }
                    else if (fe is IViewContainer)
                    {
                        // The UI delegate runs through curr_win_uwp's grid container, so
                        // curr_win_uwp must be set before this handler runs.
                        UI_INST_Uwp.curr_win_uwp.gridContainer.begin_do_ui(() =>
                        {
                            try
                            {
                                var tar = (fe as IViewContainer).ContentEle as IListPage;
                                if (tar != null)
                                {
                                    tar.refresh();
                                    Loger.ev(ev_info.id + "事件中，目标id对象" + ele.id + "成功执行了列表刷新。。");
                                }
                                else if (fe is IListPage)
                                {
                                    (fe as IListPage).refresh();
                                    Loger.ev("※※※" + ev_info.id + "事件中，目标id对象" + ele.id + "刷新对象不存在,无法刷新。");
                                }
                            }
                            catch (Exception ex0)
                            {
                                Loger.error(ex0);
                            }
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

        /// <summary>
        /// Renders the first registered child of the target container to a PNG file in a cache
        /// folder under the application base directory. It publishes the file path in
        /// glbinfo.CurrEleImgDict under the event's val_img_path_key.
        /// </summary>
        internal bool EVENT_save_ele_to_img(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var tmpparam_info = ev_info.do_event_param;
                string tcode = FileNameHelper.GetFmtName(tmpparam_info.target_uicode, "", glbinfo);
                // An unknown target code returns false, while a container with a null child list
                // returns true with nothing rendered.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))
                {
                    return false;
                }
                var tmp_ele = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                if (tmp_ele.ele_childs == null)
                {
                    return true;
                }
                foreach (uiitem_base ele in tmp_ele.ele_childs)
                {
                    // Children not found in the id index are skipped, so the first registered
                    // child is the one rendered.
                    if (!UI_INST.uielement_uiitem_id_item.ContainsKey(ele.id))
                    {
                        continue;
                    }
                    var fe = UI_INST.uielement_uiitem_id_fe[ele.id];
                    // The base directory and "cache" are joined by plain concatenation and the
                    // folder is created on first use.
                    var img_tmp_path = AppDomain.CurrentDomain.BaseDirectory + "cache";

                    if (!System.IO.Directory.Exists(img_tmp_path))
                        System.IO.Directory.CreateDirectory(img_tmp_path);

                    // Each render gets a new Guid-based name, so repeated events never overwrite
                    // an earlier image.
                    img_tmp_path = System.IO.Path.Combine(img_tmp_path, Guid.NewGuid().ToString() + ".png");
                    // CurrEleImgDict is replaced by a new dictionary, so after this call it holds
                    // only this one key; paths stored by earlier calls are dropped.
                    glbinfo.CurrEleImgDict = new Dictionary<string, string>();
                    glbinfo.CurrEleImgDict[tmpparam_info.val_img_path_key] = img_tmp_path;
                    // The path is stored before the render is handed to fe.begin_do_ui. A reader
                    // of CurrEleImgDict may therefore see a path whose file has not been written
                    // yet if that call queues the work.
                    fe.begin_do_ui(() =>
                    {
                        //获得元素图片并返回。
                        OfflineRender.VisualToMap(fe, (int)ele.width, (int)ele.height, 96, 96).Save(img_tmp_path);
                    });
                    // Widths and heights are cast to int, so a 320.7 by 240.2 element renders as
                    // 320 by 240 at 96 dpi. The break stops after the first rendered child.
                    break;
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
        /// Runs the delegate carried in do_event_param.action. A null action is skipped and still
        /// counts as success, and an exception thrown by the action is caught and reported as
        /// false.
        /// </summary>
        internal bool EVENT_do_action(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                ev_info.do_event_param.action?.Invoke();
                Loger.ev(ev_info.id + "事件成功执行了委托事件。 ");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Applies a solution change by storing the formatted target code as
        /// glbinfo.curr_slt_solucode.
        /// </summary>
        internal bool EVENT_slt_solu_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // The value replaces any previous selection on whichever GlobalInfoInst was
                // resolved above; a blank code is stored as is.
                glbinfo.curr_slt_solucode = tcode;
                Loger.ev(ev_info.id + "事件中，成功应用了方案变化事件。");
                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }


    }

    #endregion 
}
