/*
 * Handlers on the main window for text, focus, enable and extension events, each driven by a
 * do_event_info. Each handler logs the call through LogMethodCall and stops with false when that
 * returns false. It then takes the global state from ev_info.ginfo, falling back to
 * GlobalInfo.Instance, and expands target_uicode through FileNameHelper.GetFmtName into a
 * comma-separated list of codes. The codes are looked up in the UI_INST dictionaries for WPF or
 * the UI_INST_Uwp dictionaries for UWP, and the UI work is usually queued rather than run inline.
 * Any exception is logged under the current photo group and turns into false.
 */
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Application = System.Windows.Application;

namespace PhotoApp
{
    public partial class MainWindow : Window,INotifyPropertyChanged
    {
        #region 操作



        /// <summary>
        /// 启用或者停用事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_enable_doevent(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // When LogMethodCall returns false the handler ends with false before it reads or
                // changes any event state.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                // ginfo carried on the event takes precedence over the caller's argument. If
                // neither gives a GlobalInfoInst, the shared instance is used, so glbinfo is set
                // from here on.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                // tcode starts empty so that a missing parameter object leads to the same early
                // false as a blank code.
                var tcode = "";
                if (param != null)
                    tcode = FileNameHelper.GetFmtName(param.target_uicode ?? param.val_uicode,"", glbinfo);// the "enable" form carries the event id in val_uicode
                // A null param, or a code that formats to blank or whitespace, returns false
                // without touching any event.
                if (string.IsNullOrWhiteSpace(tcode))
                {
                    return false;
                }

                //do_events
                foreach (var tcode_2 in tcode.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    // Both lists are rebuilt for each code, so results from one code never carry
                    // into the next.
                    var needdo_evs = new List<do_event_info>();
                    var needdo_items = new List<uiitem_base>();

                    // Each code is resolved against only one dictionary, in this priority: item
                    // id, then item code, then event id (with the events nested under it, as
                    // disable_do_event takes them), then the all-id table. A code present in
                    // several tables is treated as the first match only.
                    if (solu_id_item_dict.ContainsKey(tcode_2))
                    {
                        // An item match does not enable the item itself. The item is only a key
                        // for collecting its events further down.
                        needdo_items.Add(solu_id_item_dict[tcode_2]);
                    }
                    else if (solu_code_item_dict.ContainsKey(tcode_2))
                    {
                        needdo_items.Add(solu_code_item_dict[tcode_2]);
                    }
                    else if (solu_evid_events_dict.ContainsKey(tcode_2))
                    {
                        // An event id may also be a key of the all-id table. Both lists are then
                        // merged, and an event in both is restored twice, which gives the same
                        // result as doing it once.
                        needdo_evs.AddRange(solu_evid_events_dict[tcode_2]);
                        if (solu_allid_events_dict.ContainsKey(tcode_2)) needdo_evs.AddRange(solu_allid_events_dict[tcode_2]);
                    }
                    else if (solu_allid_events_dict.ContainsKey(tcode_2))
                    {
                        needdo_evs.AddRange(solu_allid_events_dict[tcode_2]);
                    }

                    //找到item对象
                    foreach (var item in needdo_items)
                    {
                        // Items with no entry in solu_itemid_events_dict add nothing, so such a
                        // code ends with no events touched and still counts as success.
                        if (solu_itemid_events_dict.ContainsKey(item.id))
                            needdo_evs.AddRange(solu_itemid_events_dict[item.id]);
                    }

                    // Example: target "a,,b" splits into "a" and "b", and the blank middle entry
                    // is dropped by the filter, so only two lookups run.
                    foreach (var ev in needdo_evs)
                    {
                        // The first time an event passes through here, its current enable flag is
                        // recorded as its initial state.
                        if (!ev.enable_init.HasValue)
                        {
                            ev.enable_init = ev.enable;
                        }
                        // The flag is set back to the recorded initial value. With enable_init
                        // true and enable currently false, enable becomes true. With enable_init
                        // null and enable false, the recorded value is false, so enable stays
                        // false.
                        ev.enable = ev.enable_init.Value;
                        Loger.ev(ev_info.id + "事件(enable_doevent)中，成功启用了事件" + ev.id + "。");
                    }
                }
                // Codes that match nothing in any table are skipped without a log entry, and the
                // handler still returns true.
                return true;
            }
            catch (Exception ex)
            {
                // The log key joins the current photo group number and group uid read from
                // glbinfo.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 只更改文本，重新赋值文本，通知元素文本变化
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_text_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // The text_changed handler pushes one fixed string, val_text, into every targeted
                // text control.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }

                // As in the other handlers, event-carried ginfo wins, and otherwise the shared
                // GlobalInfo.Instance is used.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var pagetarget = ev_info.do_event_param;

                // StaticTool.ValStr is applied to target_uicode before formatting. The formatted
                // result is split on commas, and blank entries are removed.
                List<string> item_code_lst = FileNameHelper.GetFmtName(StaticTool.ValStr(pagetarget.target_uicode), "", glbinfo).Split(',').Where(a=>!string.IsNullOrWhiteSpace(a)).ToList();
                // An empty target list is read as "all text layers" rather than "none".
                if (item_code_lst.Count==0)
                {
                    // The fallback gathers the uicode of every item of layer type Text or
                    // TextInput. An item list in the dictionary whose items are all of other layer
                    // types adds nothing.
                    item_code_lst = UI_INST.uielement_uiitem_uicode_item.Values.SelectMany(a => a).Where(a => a.layer_type == layertype.Text || a.layer_type == layertype.TextInput).Select(a => a.uicode).ToList();
                }

                // Dispatcher.BeginInvoke queues the lambda on the window's UI thread and returns
                // at once. The log line and the true result below therefore come before the text
                // is actually changed.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (var target_uicode in item_code_lst)
                        {
                            List<FrameworkElement> tars = new List<FrameworkElement>();
                            // A code is first tried as a uicode and then as an item id. This
                            // relies on uielement_uiitem_uicode_fe having an entry for every key
                            // of uielement_uiitem_uicode_item, because only the latter is checked.
                            if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                            {
                                // One uicode can map to several framework elements, and all of
                                // them receive the text.
                                tars.AddRange(UI_INST.uielement_uiitem_uicode_fe[target_uicode]);
                            }
                            else if (UI_INST.uielement_uiitem_id_fe.ContainsKey(target_uicode))//根据id找到目标
                            {
                                tars.Add(UI_INST.uielement_uiitem_id_fe[target_uicode]);
                            }
                            foreach (var fe in tars)
                            {
                                // Only elements registered in container_ele_dict are updated. Null
                                // entries and unregistered elements are skipped without a log
                                // entry.
                                if (fe != null && UI_INST.container_ele_dict.ContainsKey(fe))
                                {
                                    // The container is cast to IText, so containers that don't
                                    // implement it are skipped.
                                    var textable = UI_INST.container_ele_dict[fe] as IText;
                                    if (textable != null)//如果存在实际的UC控件
                                    {
                                        // val_text is read when the queued lambda runs, not when
                                        // the event is handled.
                                        textable.UpdateText(pagetarget.val_text);
                                    }
                                }
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception here stops the remaining codes and is only logged. It never
                        // reaches the outer catch, so the handler has already returned true.
                        Loger.error(ex);
                    }
                }));
                // This success log means the update was queued, not that any control was found.
                Loger.ev(ev_info.id + "事件中，成功通知了文本变化事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 更新文本，根据字段集合，获取当前的文本并进行赋值
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_text_update(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var pagetarget = ev_info.do_event_param;

                // The text_update handler differs from text_changed only in where the text comes
                // from: each element's bound item, not the event parameter.
                List<string> item_code_lst = FileNameHelper.GetFmtName(StaticTool.ValStr(pagetarget.target_uicode), "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                if (item_code_lst.Count == 0)
                {
                    item_code_lst = UI_INST.uielement_uiitem_uicode_item.Values.SelectMany(a => a).Where(a => a.layer_type == layertype.Text || a.layer_type == layertype.TextInput).Select(a => a.uicode).ToList();
                }

                // The work is queued on the UI thread, so the text is read from the data context
                // when the queued lambda runs.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (var target_uicode in item_code_lst)
                        {
                            List<FrameworkElement> tars = new List<FrameworkElement>();
                            // A code is looked up as a uicode first, then as an item id, the same
                            // as in the text_changed handler.
                            if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                            {
                                tars.AddRange(UI_INST.uielement_uiitem_uicode_fe[target_uicode]);
                            }
                            else if (UI_INST.uielement_uiitem_id_fe.ContainsKey(target_uicode))//根据id找到目标
                            {
                                tars.Add(UI_INST.uielement_uiitem_id_fe[target_uicode]);
                            }
                            foreach (var fe in tars)
                            {
                                if (fe != null && UI_INST.container_ele_dict.ContainsKey(fe))
                                {
                                    var textable = UI_INST.container_ele_dict[fe] as IText;
                                    if (textable != null)//如果存在实际的UC控件
                                    {
                                        // The element's DataContext must be a uiitem_base. If it
                                        // is null or another type, this line throws, and the inner
                                        // catch ends the loop for all remaining codes.
                                        var str = (fe.DataContext as uiitem_base).text;
                                        textable.UpdateText(str);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This inner catch logs the failure the same way as the outer one, but the
                        // handler's true result is already returned.
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                    }


                }));
                // As above, this log only confirms that the refresh was queued.
                Loger.ev(ev_info.id + "事件中，成功通知了文本刷新事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 更新文本，根据字段集合，获取当前的文本并进行赋值
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_text_update_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var pagetarget = ev_info.do_event_param;

                // This is the UWP copy of text_update. It resolves codes the same way but searches
                // the UI_INST_Uwp dictionaries.
                List<string> item_code_lst = FileNameHelper.GetFmtName(StaticTool.ValStr(pagetarget.target_uicode), "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                if (item_code_lst.Count == 0)
                {
                    // With no targets, the fallback collects the Text and TextInput layers of the
                    // UWP item dictionary.
                    item_code_lst = UI_INST_Uwp.uielement_uiitem_uicode_item.Values.SelectMany(a => a).Where(a => a.layer_type == layertype.Text || a.layer_type == layertype.TextInput).Select(a => a.uicode).ToList();
                }

                // The work runs through StaticTool.begin_do_ui on the grid container of the
                // current UWP window, so curr_win_uwp must be set when this handler is called.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, new Action(() =>
                {
                    try
                    {
                        foreach (var target_uicode in item_code_lst)
                        {
                            // Targets here are Windows.UI.Xaml elements, not WPF elements, so the
                            // WPF dictionaries can't be used for them.
                            List<Windows.UI.Xaml.FrameworkElement> tars = new List<Windows.UI.Xaml.FrameworkElement>();
                            if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                            {
                                tars.AddRange(UI_INST_Uwp.uielement_uiitem_uicode_fe[target_uicode]);
                            }
                            else if (UI_INST_Uwp.uielement_uiitem_id_fe.ContainsKey(target_uicode))//根据id找到目标
                            {
                                tars.Add(UI_INST_Uwp.uielement_uiitem_id_fe[target_uicode]);
                            }
                            foreach (var fe in tars)
                            {
                                if (fe != null && UI_INST_Uwp.container_ele_dict.ContainsKey(fe))
                                {
                                    var textable = UI_INST_Uwp.container_ele_dict[fe] as IText;
                                    if (textable != null)//如果存在实际的UC控件
                                    {
                                        // The same DataContext rule applies: a non-uiitem_base or
                                        // null data context throws, and the inner catch handles
                                        // it.
                                        var str = (fe.DataContext as uiitem_base).text;
                                        textable.UpdateText(str);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                    }


                }));
                Loger.ev(ev_info.id + "事件中，成功通知了文本刷新事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 文本中的文本全部选中
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_text_selectall(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var pagetarget = ev_info.do_event_param;

                // Unlike the text update handlers, an empty target list here has no fallback, and
                // the queued loop does nothing.
                List<string> item_code_lst = FileNameHelper.GetFmtName(StaticTool.ValStr(pagetarget.target_uicode), "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();


                // Selection and focus are queued on the UI thread, and the handler returns true
                // before they are applied.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (var target_uicode in item_code_lst)
                        {
                            List<FrameworkElement> tars = new List<FrameworkElement>();
                            if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                            {
                                tars.AddRange(UI_INST.uielement_uiitem_uicode_fe[target_uicode]);
                            }
                            else if (UI_INST.uielement_uiitem_id_fe.ContainsKey(target_uicode))//根据id找到目标
                            {
                                tars.Add(UI_INST.uielement_uiitem_id_fe[target_uicode]);
                            }
                            foreach (var fe in tars)
                            {
                                if (fe != null && UI_INST.container_ele_dict.ContainsKey(fe))
                                {
                                    // Only containers of type UC_TextInput are acted on. Other
                                    // text controls registered for the same code are skipped.
                                    var textable = UI_INST.container_ele_dict[fe] as UC_TextInput;
                                    if (textable != null)//如果存在实际的UC控件
                                    {
                                        // The whole text is selected first and then keyboard focus
                                        // is moved into the box.
                                        textable.tb.SelectAll();
                                        textable.tb.Focus();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                    }
                }));
                Loger.ev(ev_info.id + "事件中，成功通知了文本刷新事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// UWP copy of EVENT_text_selectall. It uses the UI_INST_Uwp dictionaries, UC_TextInput_Uwp
        /// containers and the UWP window's dispatcher path.
        /// </summary>
        internal bool EVENT_text_selectall_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var pagetarget = ev_info.do_event_param;

                // Blank entries are removed and there is no fallback, so an empty target selects
                // nothing.
                List<string> item_code_lst = FileNameHelper.GetFmtName(StaticTool.ValStr(pagetarget.target_uicode), "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();

                // Queued through begin_do_ui on the current UWP window's grid container, which
                // therefore must exist.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, new Action(() =>
                {
                    try
                    {
                        foreach (var target_uicode in item_code_lst)
                        {
                            List<Windows.UI.Xaml.FrameworkElement> tars = new List<Windows.UI.Xaml.FrameworkElement>();
                            if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                            {
                                tars.AddRange(UI_INST_Uwp.uielement_uiitem_uicode_fe[target_uicode]);
                            }
                            else if (UI_INST_Uwp.uielement_uiitem_id_fe.ContainsKey(target_uicode))//根据id找到目标
                            {
                                tars.Add(UI_INST_Uwp.uielement_uiitem_id_fe[target_uicode]);
                            }
                            foreach (var fe in tars)
                            {
                                if (fe != null && UI_INST_Uwp.container_ele_dict.ContainsKey(fe))
                                {
                                    // Only UC_TextInput_Uwp containers take part in this handler.
                                    var textable = UI_INST_Uwp.container_ele_dict[fe] as UC_TextInput_Uwp;
                                    if (textable != null)//如果存在实际的UC控件
                                    {
                                        textable.tb.SelectAll();
                                        // UWP Focus needs a FocusState, and Pointer is the state
                                        // passed here after the text is selected.
                                        textable.tb.Focus(Windows.UI.Xaml.FocusState.Pointer);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                    }
                }));
                Loger.ev(ev_info.id + "事件中，成功通知了文本刷新事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

    

   

        /// <summary>
        /// 设置gid的控件元素焦点
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_ele_focus(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                // The split keeps blank entries. A trailing comma therefore gives an empty code,
                // which fails the lookup below and makes the handler return false.
                foreach (var tcode in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(','))
                {
                    // Codes are handled in order. A missing code returns false at once, but focus
                    // calls already scheduled for earlier codes are not undone.
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,ele_focus。");
                        return false;
                    }

                    // Only the first item registered under the uicode is focused.
                    var item = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                    // The item's id must be a key of uielement_uiitem_id_fe. A missing id throws,
                    // and the outer catch turns it into false.
                    var fe = UI_INST.uielement_uiitem_id_fe[item.id];

                    // Here the element itself, not its container entry, must be a UC_TextInput.
                    // Any other element type stops the whole handler with false.
                    var btn = fe as UC_TextInput;
                    if (btn == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + item.id + "不存在,ele_focus。");
                        return false;
                    }
                    // Focus is moved to the inner text box through StaticTool.do_ui on the
                    // application, and the success log is written inside the same lambda.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        btn.tb.Focus();
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行ele_focus。");
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 设置gid的控件元素焦点
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_ele_focus_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                // UWP copy of EVENT_ele_focus. Codes are split without filtering, so a blank code
                // also fails the lookup here.
                foreach (var tcode in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(','))
                {
                    // The first unknown code ends the handler with false, even if earlier codes
                    // were already handled.
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + tcode + "不存在,ele_focus。");
                        return false;
                    }

                    // Again, only the first item under the uicode is used, and its id must exist
                    // in the UWP id dictionary.
                    var item = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();

                    var fe = UI_INST_Uwp.uielement_uiitem_id_fe[item.id];

                    // A non-UC_TextInput_Uwp element returns false with the item id in the log.
                    var btn = fe as UC_TextInput_Uwp;
                    if (btn == null)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，目标对象" + item.id + "不存在,ele_focus。");
                        return false;
                    }
                    // This UWP path still runs its focus call through StaticTool.do_ui on the WPF
                    // Application.Current, not through the UWP grid container.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        // Pointer focus state is passed because UWP Focus requires one.
                        btn.tb.Focus(Windows.UI.Xaml.FocusState.Pointer);
                        Loger.ev(ev_info.id + "事件中，目标对象" + tcode + "成功执行ele_focus。");
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 执行扩展事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_event_ext(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return false;
                }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // event_ext_name picks the action. Only the exact empty string is a no-op; a null
                // name doesn't equal "" and falls through to ServerVersionHelper.
                var param = ev_info.event_ext_name;
                if (param == "")
                    return true;

                // The names are compared exactly and case-sensitively, one after another, and each
                // matched branch returns without trying the others.
                if (param == "update_resource_from_plat")
                {
                    OnCommand_UpdateStyle();
                    return true;
                }
                else if (param == "auth_unvalid")
                {
                    // OnAuthUnvalid runs directly, with no parameters taken from the event.
                    OnAuthUnvalid();
                    return true;
                }
                else if (param == "tip_dialog_warning")
                {
                    // The warning shows val_text as it is, without passing it through
                    // FileNameHelper formatting.
                    var str = ev_info.do_event_param.val_text;
                    MessageBoxExt.Show(str);
                    return true;
                }
                else if (param == "animation_local_stop")
                {
                    // Target codes are split without removing blanks. Blank or unknown codes are
                    // skipped inside the lambda.
                    var tcodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',');
                    // Stopping is queued through begin_do_ui, so the handler returns true before
                    // any animation is cleared.
                    StaticTool.begin_do_ui(Application.Current, () =>
                    {
                        foreach (var tcode in tcodes)
                        {
                            if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                                continue;
                            //动画只支持一个对象
                            var ele = UI_INST.uielement_uiitem_uicode_fe[tcode].First();
                            // Passing null to BeginAnimation removes the animations on that
                            // property, so opacity, margin and render transform go back to their
                            // base values.
                            ele.BeginAnimation(FrameworkElement.OpacityProperty, null);
                            ele.BeginAnimation(FrameworkElement.MarginProperty, null);
                            ele.BeginAnimation(FrameworkElement.RenderTransformProperty, null);
                        }
                    });
                    return true;
                }
                else if (param == "close-win-hst")
                {
                    // Closing is queued on the application dispatcher, and curr_base_win is read
                    // only when the lambda runs, not when the event arrives.
                    Application.Current.Dispatcher.BeginInvoke(new Action(()=> {
                        // The window must implement IWindowOpt. Otherwise nothing is closed and
                        // only a warning is logged, while the handler has already returned true.
                        var win = glbinfo.curr_base_win as IWindowOpt;
                        if (win != null)
                        {
                            win.Close_win("");
                            Loger.ev(ev_info.id + "事件中,完成了close-win操作。");
                        }
                        else
                        {
                            Loger.warn(ev_info.id + "事件中,没有进行close-win操作。");
                        }
                    }));
                    return true;
                }
                else if (param == "animation_local")
                {
                    // When check_event_page_outter reports true for the "do_events:" prefix, the
                    // handler returns true without starting any animation.
                    if (check_event_page_outter(ev_info, "do_events:"))
                        return true;

                    // val is the key of a storyboard in AnimationHelper.key_storyboard_local_dict,
                    // not text to show.
                    var str = ev_info.do_event_param.val;
                    var tcodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',');

                    // An unknown storyboard key returns false without touching any element.
                    if (AnimationHelper.key_storyboard_local_dict.ContainsKey(str))
                    {
                        var anitmp = AnimationHelper.key_storyboard_local_dict[str];
                        // The storyboard is stopped on the calling thread before the restart is
                        // queued.
                        anitmp.Stop();
                        // The stop flag stays true for the storyboard from the Stop call until the
                        // queued lambda runs, and it is cleared there before the new Begin.
                        AnimationHelper.animation_stop_dict[anitmp] = true;
                        StaticTool.begin_do_ui(Application.Current, () =>
                        {
                            // The flag must be cleared before Begin so that the restarted run is
                            // not treated as stopped.
                            AnimationHelper.animation_stop_dict[anitmp] = false;
                            foreach (var tcode in tcodes)
                            {
                                if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                                    continue;
                                //动画只支持一个对象
                                var ele = UI_INST.uielement_uiitem_uicode_fe[tcode].First();
                                // Begin with isControllable true makes the run controllable, so it
                                // can later be stopped or paused on that element. Only the first
                                // element of each uicode gets the storyboard.
                                anitmp.Begin(ele, true);
                            }

                        });
                        return true;
                    }
                    // This false covers only the unknown storyboard key. The prefix check above
                    // returns true.
                    return false;
                }
                else
                    return ServerVersionHelper.EVENT_event_ext(ev_info, glbinfo);
                return false;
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
