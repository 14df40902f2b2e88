/*
 * These MainWindow event handlers are each called with a do_event_info and an optional
 * GlobalInfoInst. They page a list element up or down, run a batch of sub-events in order through
 * reflection, fire event lists stored as properties on UI items, and update shared state for the
 * merge history, the photo index and the AI style. Every handler that resolves global info takes
 * ev_info.ginfo when it is a GlobalInfoInst and otherwise GlobalInfo.Instance. The _uwp variants
 * look targets up in UI_INST_Uwp and dispatch through that window's gridContainer; the other
 * variants use UI_INST and Application.Current. The in-order runner finds handlers by building the
 * name "EVENT_" plus the event type and caching the resulting MethodInfo in name_method_dict.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

using System.Data;

using Path = System.IO.Path;

using System.ComponentModel;
using System.Windows.Threading;
using System.Net.Http;
using System.Web;
using System.IO;
using System.Windows.Markup;
using System.Windows.Resources;


using Microsoft.Win32;

using Newtonsoft.Json;

using Image = System.Windows.Controls.Image;
using TabControl = System.Windows.Controls.TabControl;
using TabItem = System.Windows.Controls.TabItem;

using System.Media;
using NAudio.Wave;
using NAudio.CoreAudioApi;

namespace PhotoApp
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        /// <summary>
        /// 页面向下
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_page_lower(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Everything sits inside one try, so any failure in the lookup or casts is logged to
            // the group log and reported as false instead of propagating to the event dispatcher.
            try
            {
                // LogMethodCall acts as a gate. When it returns false the handler stops with false
                // before it reads any parameters or touches the UI.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                // ginfo carried on the event wins over the glbinfo argument. If ginfo is not a
                // GlobalInfoInst, the `as` cast yields null and the next line falls back to the
                // shared GlobalInfo.Instance.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // target_uicode is passed through GetFmtName with the resolved global info, so the
                // stored code can be filled in from current state before it is used as the
                // dictionary key.
                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // When no UI item is registered under the code, the handler logs and returns false
                // without touching any element.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))//有可能没数据。
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行page_lower。");
                    return false;
                }
                // Only the first item registered under the code is paged. Any other items sharing
                // the same code are left alone.
                var uiitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                // The item's id maps to the live framework element, which decides between the
                // direct case and the container case.
                var fe_item = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                // Direct case: the element is itself a pageable list.
                if (fe_item is IListPage)//直接可处理的情况
                {
                    // The paging runs through do_ui on Application.Current so that the element is
                    // touched from the UI dispatcher. The success log is written inside that
                    // callback.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        var fe_item_il = fe_item as IListPage;
                        fe_item_il.page_lower();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_lower。");
                    });
                    return true;
                }
                else
                {
                    // Indirect case: a view container that hosts the list as its ContentEle.
                    var fe_view = fe_item as IViewContainer;//间接处理的情况，需要转到viewcontainer，对目标list再处理。
                    // An element that is neither a list nor a container cannot be paged, so the
                    // handler reports false.
                    if (fe_view == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行page_lower。");
                        return false;
                    }
                    // The null check on ContentEle happens inside the callback. The true returned
                    // below therefore means the target was found, not that paging happened.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        var fe_item_il = fe_view.ContentEle as IListPage;
                        if (fe_item_il == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行page_lower。");
                            return;
                        }
                        fe_item_il.page_lower();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_lower。");
                    });
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged under the key "API-<group no>-<group uid>" taken from the
                // resolved global info, and the event reports false.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// 页面向下
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_page_lower_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // Same gate and global-info resolution as the non-UWP page_lower.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // The code is formatted the same way, but it is looked up in the UWP UI registry,
                // UI_INST_Uwp, rather than UI_INST.
                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))//有可能没数据。
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行page_lower。");
                    return false;
                }
                // As in the non-UWP version, only the first item under the code is used.
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                var fe_item = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                if (fe_item is IListPage)//直接可处理的情况
                {
                    // The work is handed to begin_do_ui on the current UWP window's gridContainer.
                    // The return value reflects only the lookup above, not whether page_lower ran.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        var fe_item_il = fe_item as IListPage;
                        fe_item_il.page_lower();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_lower。");
                    });
                    return true;
                }
                else
                {
                    // For a container, the list is reached through ContentEle inside the
                    // dispatched callback.
                    var fe_view = fe_item as IViewContainer;//间接处理的情况，需要转到viewcontainer，对目标list再处理。
                    if (fe_view == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行page_lower。");
                        return false;
                    }
                    // A missing ContentEle list is only logged inside the callback; the method has
                    // already committed to returning true.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        var fe_item_il = fe_view.ContentEle as IListPage;
                        if (fe_item_il == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行page_lower。");
                            return;
                        }
                        fe_item_il.page_lower();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_lower。");
                    });
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Logged under the same group key as the other handlers, and reported as false.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 页面向上
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_page_upper(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // Mirror of EVENT_page_lower, calling page_upper instead; the lookup rules and
                // return values are identical.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // A missing code yields false with a log entry naming page_upper.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))//有可能没数据。
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行page_upper。");
                    return false;
                }
                var uiitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                var fe_item = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                // The element is either paged directly or reached through its view container
                // below.
                if (fe_item is IListPage)//直接可处理的情况
                {
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        var fe_item_il = fe_item as IListPage;
                        fe_item_il.page_upper();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_upper。");
                    });
                    return true;
                }
                else
                {
                    var fe_view = fe_item as IViewContainer;//间接处理的情况，需要转到viewcontainer，对目标list再处理。
                    if (fe_view == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行page_upper。");
                        return false;
                    }
                    // Dispatched via do_ui on Application.Current; a container without a list only
                    // logs inside the callback.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        var fe_item_il = fe_view.ContentEle as IListPage;
                        if (fe_item_il == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行page_upper。");
                            return;
                        }
                        fe_item_il.page_upper();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_upper。");
                    });
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 页面向上
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_page_upper_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // UWP mirror of EVENT_page_upper: the lookup uses UI_INST_Uwp and the paging is
                // dispatched through gridContainer with begin_do_ui.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                string tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))//有可能没数据。
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,无法执行page_upper。");
                    return false;
                }
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                var fe_item = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                if (fe_item is IListPage)//直接可处理的情况
                {
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        var fe_item_il = fe_item as IListPage;
                        fe_item_il.page_upper();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_upper。");
                    });
                    return true;
                }
                else
                {
                    var fe_view = fe_item as IViewContainer;//间接处理的情况，需要转到viewcontainer，对目标list再处理。
                    if (fe_view == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "不存在,无法执行page_upper。");
                        return false;
                    }
                    // As in the other variants, true here means only that the container was found.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        var fe_item_il = fe_view.ContentEle as IListPage;
                        if (fe_item_il == null)
                        {
                            Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + uiitem.id + "找不到对象,无法执行page_upper。");
                            return;
                        }
                        fe_item_il.page_upper();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行page_upper。");
                    });
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// The wrapper reports true whatever the inner runner returns, so a failing sub-event never
        /// makes this event fail for its caller.
        /// </summary>
        internal bool EVENT_do_events_without_condition_inorder(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            var re = __do_events_without_condition_inorder(ev_info, glbinfo);
            return true;
        }

        /// <summary>
        /// The sub-events in do_event_param.do_events run one after another in list order. The
        /// result is true only if every synchronously run sub-event returned true.
        /// </summary>
        internal bool __do_events_without_condition_inorder(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // A null list is not an error: it is logged and treated as success.
                var do_events = ev_info.do_event_param.do_events;
                if (do_events == null)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，目标do_events未发现有效子项,跳过。");
                    return true;
                }

                var curr_glbinfo = glbinfo;
                if (curr_glbinfo == null) curr_glbinfo = GlobalInfo.Instance;
                // With use_global_snapshot, every sub-event receives a deep copy, so changes a
                // sub-event makes to the passed GlobalInfoInst do not reach the original. A
                // sub-event whose own ginfo is set still uses that instead, by the resolution at
                // the top of each handler.
                if (ev_info.do_event_param.use_global_snapshot)
                {
                    curr_glbinfo = StaticTool.DeepCopy(curr_glbinfo);
                }

                // re only ever goes from true to false. Asynchronous sub-events and sub-events
                // that throw do not affect it.
                var re = true;//所有子项都执行成功才是成功。
                foreach (var v_chk in do_events)
                {
                    // Disabled sub-events are skipped entirely, including their events_after_done.
                    if (!v_chk.enable)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，子事件" + v_chk.id + "被禁用，跳过。");
                        continue;
                    }
                    // This per-sub-event try means one failing sub-event is logged and the loop
                    // continues with the next.
                    try
                    {

                        var method_instance = (Object)this;
                        // For example, do_event page_lower gives "EVENT_page_lower", or
                        // "EVENT_page_lower_uwp" when GlobalInfo.IsUwp is set.
                        var method_name = "EVENT_" + v_chk.do_event.ToString();
                        if (GlobalInfo.IsUwp) method_name += "_uwp";
                        System.Reflection.MethodInfo mi = null;
                        // The cache stores null results too, so a name with no matching method is
                        // not searched by reflection again.
                        if (name_method_dict.ContainsKey(method_name)) mi = name_method_dict[method_name];
                        else
                        {
                            // Only non-public instance methods with exactly the parameters
                            // (do_event_info, GlobalInfoInst) match, as the internal handlers in
                            // this file have. A handler with another signature is not found.
                            mi = this.GetType().GetMethod(method_name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(do_event_info), typeof(GlobalInfoInst) }, null);
                            name_method_dict[method_name] = mi;
                        }
                        // In UWP mode, when no _uwp method exists, the plain handler is used. For
                        // example, slt_hst_changed has no _uwp variant, so EVENT_slt_hst_changed
                        // runs.
                        if (mi == null && GlobalInfo.IsUwp)//uwp方法不存在时，查找兼容方法，如成功，则调用。
                        {
                            method_name = "EVENT_" + v_chk.do_event.ToString();
                            if (name_method_dict.ContainsKey(method_name)) mi = name_method_dict[method_name];
                            else
                            {
                                mi = this.GetType().GetMethod(method_name, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(do_event_info), typeof(GlobalInfoInst) }, null);
                                name_method_dict[method_name] = mi;
                            }
                        }

                        // The flag is reset before each call so that the invoked handler can set
                        // it to true when it has already run its own follow-up events.
                        v_chk.events_after_done_processed = false;//初始设定为false，由下方事件调用方法指定。
                        if (mi != null)
                        {
                            // This log line names the parent event's id, type and target, not
                            // those of the sub-event.
                            Loger.ev("准备执行事件.：id:" + ev_info.id + ",event:" + ev_info.do_event + ",target_code:" + (ev_info.do_event_param == null ? "" : (FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo))));
                            // Only event_write_log sub-events marked is_asyn go to the thread
                            // pool, with do_event_delay passed along. Their result is not folded
                            // into re.
                            if (v_chk.do_event == eventtype.event_write_log && v_chk.is_asyn)
                            {
                                StaticTool.do_thread_from_pool(() =>
                                {
                                    // The handler is invoked on the pool thread with the same
                                    // possibly snapshotted global info as synchronous sub-events.
                                    var re_one = (bool)mi.Invoke(method_instance, new Object[] { v_chk, curr_glbinfo });
                                    if (!events_selfdo_afterdone.Contains(v_chk.do_event)
                                    && !v_chk.events_after_done_processed
                                    )
                                        UI_INST.do_events(v_chk.events_after_done, v_chk.is_asyn);

                                }, v_chk.do_event_delay);
                            }
                            else
                            {
                                // The delay blocks the running thread, in milliseconds, before the
                                // handler is invoked. Later sub-events therefore wait behind it.
                                if (v_chk.do_event_delay > 0) Thread.Sleep(v_chk.do_event_delay);
                                // The handler receives the sub-event itself as its do_event_info,
                                // so it reads that sub-event's parameters and ginfo.
                                var re_one = (bool)mi.Invoke(method_instance, new Object[] { v_chk, curr_glbinfo });//以参数形式调用：do_event_info类型。
                                if (re && !re_one) re = false;

                                // Event types in events_selfdo_afterdone drive their own follow-up
                                // chains, so events_after_done is run here only for other event
                                // types and only if the handler did not already run them.
                                if (!events_selfdo_afterdone.Contains(v_chk.do_event)
                        && !v_chk.events_after_done_processed
                        )
                                    UI_INST.do_events(v_chk.events_after_done, v_chk.is_asyn);
                            }
                            // This is logged whenever the method was found and invoked without
                            // throwing, whatever it returned.
                            Loger.ev(ev_info.id + "事件中，子事件" + v_chk.id + "成功执行。");
                        }
                        else
                        {
                            // When no handler method exists the sub-event counts as neither
                            // success nor failure, but its events_after_done still run unless its
                            // type drives its own follow-up.
                            Loger.ev("※※※" + ev_info.id + "事件中，子事件" + v_chk.id + "方法不存在，跳过。");

                            if (!events_selfdo_afterdone.Contains(v_chk.do_event)
                                   && !v_chk.events_after_done_processed
                                   )
                                UI_INST.do_events(v_chk.events_after_done, v_chk.is_asyn);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The exception is swallowed here: re is not changed and the loop moves to
                        // the next sub-event.
                        Loger.error(ex);
                    }

                }
                // The result feeds the wrapper above, which ignores it.
                return re;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Runs a list of condition events stored in a named property on one or more UI items.
        /// ref_event_name names the property, and target_uicode lists the item codes separated by
        /// commas.
        /// </summary>
        internal bool EVENT_do_event_ref(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // Without a parameter block or a property name there is nothing to resolve, so the
                // handler reports false.
                if (ev_info.do_event_param == null || string.IsNullOrWhiteSpace(ev_info.do_event_param.ref_event_name))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，参数do_event_param为空不可用，跳过。");
                    return false;
                }

                // Entries made only of whitespace are dropped, but the others are not trimmed. For
                // example, "a, ,b" gives ["a","b"], while "a, b" gives ["a"," b"], whose second
                // code will not match a key without the space.
                var codes = (FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo)).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                foreach (var v_code in codes)
                {
                    uiitem_base ele_one = null;
                    // Solution-level items in solu_code_item_dict take precedence over UI items
                    // with the same code. For UI items, only the first registered under the code
                    // is used.
                    if (solu_code_item_dict.ContainsKey(v_code)) ele_one = solu_code_item_dict[v_code];
                    else if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(v_code))
                        ele_one = UI_INST.uielement_uiitem_uicode_item[v_code].FirstOrDefault();
                    // Unknown codes are logged and skipped; they do not make the event fail.
                    if (ele_one == null)
                    {
                        Loger.info("未找到元素：" + v_code);
                        continue;
                    }
                    var tp = ele_one.GetType();
                    // The property is looked up by name on the item's runtime type and must hold a
                    // List<condition_event_info>. If the property is missing or of another type,
                    // the exception goes to the outer catch, which returns false and skips the
                    // remaining codes.
                    var pf = tp.GetProperty(ev_info.do_event_param.ref_event_name);
                    var ref_ev = (List<condition_event_info>)pf.GetValue(ele_one, null);
                    if (ref_ev != null)
                    {
                        // The referenced events run with the parent event's is_asyn setting.
                        UI_INST.do_events(ref_ev, ev_info.is_asyn);
                        Loger.ev(ev_info.id + "事件中，成功执行了引用事件。");
                    }
                    else { Loger.ev("※※※" + ev_info.id + "事件中，引用事件不存在，跳过。"); }
                }

                // True is returned even when no code matched.
                return true;
            }
            catch (Exception ex) { Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace); return false; }
        }

        /// <summary>
        /// UWP variant of EVENT_do_event_ref. Items are looked up in UI_INST_Uwp, while the found
        /// event lists are still run through UI_INST.do_events.
        /// </summary>
        internal bool EVENT_do_event_ref_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                if (ev_info.do_event_param == null || string.IsNullOrWhiteSpace(ev_info.do_event_param.ref_event_name))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，参数do_event_param为空不可用，跳过。");
                    return false;
                }

                // Same comma splitting as the non-UWP version: whitespace-only entries are dropped
                // and entries are not trimmed.
                var codes = (FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo)).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                foreach (var v_code in codes)
                {
                    uiitem_base ele_one = null;
                    // Solution-level items still win over UWP UI items with the same code.
                    if (solu_code_item_dict.ContainsKey(v_code)) ele_one = solu_code_item_dict[v_code];
                    else if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(v_code))
                        ele_one = UI_INST_Uwp.uielement_uiitem_uicode_item[v_code].FirstOrDefault();
                    if (ele_one == null)
                    {
                        Loger.info("未找到元素：" + v_code);
                        continue;
                    }
                    var tp = ele_one.GetType();
                    var pf = tp.GetProperty(ev_info.do_event_param.ref_event_name);
                    var ref_ev = (List<condition_event_info>)pf.GetValue(ele_one, null);
                    if (ref_ev != null)
                    {
                        UI_INST.do_events(ref_ev, ev_info.is_asyn);
                        Loger.ev(ev_info.id + "事件中，成功执行了引用事件。");
                    }
                    else { Loger.ev("※※※" + ev_info.id + "事件中，引用事件不存在，跳过。"); }
                }

                return true;
            }
            catch (Exception ex) { Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace); return false; }
        }

        /// <summary>
        /// Delegates straight to UploadHelper.do_upload_common. This handler does not call
        /// LogMethodCall or resolve global info itself.
        /// </summary>
        internal bool EVENT_upload(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            return UploadHelper.do_upload_common(ev_info, glbinfo);
        }

        #region 事件处理

        /// <summary>
        /// 历史合成变化
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_slt_hst_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // Selecting a history entry makes its image path the current merge file in the
                // resolved global info. Other handlers reading curr_pho_merge_file see the new
                // value.
                glbinfo.curr_pho_merge_file = ev_info.do_event_param.val_img_path;
                Loger.ev(ev_info.id + "事件中，成功应用了选中历史项目变化事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 拍照索引变化
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_pho_idx_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // val is formatted against global state and then converted to an int by ValInt.
                // The result becomes the shared current photo index.
                glbinfo.curr_pho_idx = StaticTool.ValInt(FileNameHelper.GetFmtName(ev_info.do_event_param.val, "", glbinfo));
                Loger.ev(ev_info.id + "事件中，成功应用了当前拍照索引变化事件，最新拍照索引为：" + glbinfo.curr_pho_idx);
                // The new index is also written to the per-group API log, keyed by group number
                // and uid.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "最新拍照索引为：" + glbinfo.curr_pho_idx);
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// ai风格变化
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        internal bool EVENT_slt_ai_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // Here target_uicode holds comma-separated event ids, not UI codes. When it is
                // absent or blank the id list stays empty and no event is changed.
                var ids = new List<string>();
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo)))
                {
                    ids = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                }

                // Every do_event_info reachable through Searchable-marked members of all
                // registered UI items is collected, so nested event definitions are covered too.
                var evs = UI_INST.uielement_uiitem.Values.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info, Lib.Model.SearchableAttribute>(a)).ToList();
                // Only pho_process_by_api events whose id was listed are retargeted.
                var evs2 = evs.Where(a => a.do_event == eventtype.pho_process_by_api && ids.Contains(a.id)).ToList();
                foreach (var v_oneev in evs2)
                {
                    // A matched event without parameters gets a fresh param_info so that the API
                    // fields can be set.
                    if (v_oneev.do_event_param == null) v_oneev.do_event_param = new param_info();
                    // The API name, path and parameter are copied onto the shared event
                    // definitions in place. Later runs of those pho_process_by_api events use the
                    // newly selected style until another change overwrites them.
                    v_oneev.do_event_param.apiname = (ev_info.do_event_param == null ? "" : ev_info.do_event_param.apiname);
                    v_oneev.do_event_param.apipath = (ev_info.do_event_param == null ? "" : ev_info.do_event_param.apipath);
                    v_oneev.do_event_param.val_api_param = (ev_info.do_event_param == null ? "" : ev_info.do_event_param.val_api_param);
                }
                Loger.ev((ev_info.id + "事件中，成功应用了选中ai风格变化事件"));
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }



        #endregion

    }

}
