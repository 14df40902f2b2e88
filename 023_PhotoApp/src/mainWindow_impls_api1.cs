/*
 * Event handlers on MainWindow, each taking a do_event_info and returning whether it ran to the
 * end. Every handler first asks LogMethodCall whether to go on. It then picks a global info
 * context in this order: ev_info.ginfo, then the caller's argument, then GlobalInfo.Instance.
 * Target codes come from the event parameters, are expanded by FileNameHelper.GetFmtName against
 * that context, and are looked up in the uicode-keyed dictionaries of UI_INST, or of UI_INST_Uwp
 * for the _uwp variants. The handlers stop loading animations, run an element's init or numbered
 * event lists, hide elements and mark them as deleted into cache, or disable events and kill their
 * timers; any exception is logged to the group API log and turns into false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace PhotoApp
{
    using FP_pair = KeyValuePair<string, System.uiitem_base>;

    using System.Data;

    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization.Json;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Shapes;
    using Windows.Devices.Input;

    using Windows.UI.Xaml.Automation.Peers;
    using Windows.UI.Xaml.Hosting;
    using System.Windows.Interop;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Path = System.IO.Path;
    using Point = System.Windows.Point;
    using System.Collections.Concurrent;
    using System.Windows.Threading;

    using Button = System.Windows.Controls.Button;
    using CheckBox = System.Windows.Controls.CheckBox;
    using ComboBox = System.Windows.Controls.ComboBox;
    using ContextMenu = System.Windows.Controls.ContextMenu;
    using DataGrid = System.Windows.Controls.DataGrid;
    using Grid = System.Windows.Controls.Grid;
    using Image = System.Windows.Controls.Image;
    using Label = System.Windows.Controls.Label;
    using ListBox = System.Windows.Controls.ListBox;
    using RadioButton = System.Windows.Controls.RadioButton;
    using TextBox = System.Windows.Controls.TextBox;
    using System.Windows.Media.Media3D;
    using Image_opencv = System.Drawing.Image;


    using System.ComponentModel;
    using System.Text.Json.Nodes;

    using LObject = System.Collections.Generic.List<System.Object>;

    using System.Diagnostics.CodeAnalysis;



    using Microsoft.Win32;


    using Newtonsoft.Json.Serialization;
    using WPath = System.IO.Path;

    using sysWin = System.Windows.Window;

    using System.Windows.Markup;
    using System.Windows.Media.TextFormatting;
    using System.Reflection.Emit;

    public partial class MainWindow : Window, INotifyPropertyChanged
    {

        #region event impl

        #region ani

        /// <summary>
        /// Stops the continuous loading animations on UWP targets. With no target code it acts on
        /// every element known to AnimationHelper_Uwp, and an "except:" prefix in val_text removes
        /// codes from that set. Returns true once every target has been visited, including when
        /// none was found.
        /// </summary>
        internal bool EVENT_stop_animation_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {
                // When LogMethodCall declines the call, the handler returns false before touching
                // any state, and nothing is logged as an exception.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                // A ginfo on the event wins over the argument, but if ginfo is not a
                // GlobalInfoInst, "as" yields null and the next line falls back to
                // GlobalInfo.Instance, even when the caller passed a context.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                // param may be null here, and both the target and the except branches below allow
                // for that.
                var param = ev_info.do_event_param;

                // Stays empty only if no branch below fills it, in which case the loop does
                // nothing.
                var targets = new string[0];

                //得到目标动画UICODE
                if (param == null || string.IsNullOrWhiteSpace(param.target_uicode))
                {
                    // With no target code, every uicode held as a value in fe_item_dict becomes a
                    // target. Null entries are dropped and repeats are removed, so each uicode is
                    // handled once.
                    targets = AnimationHelper_Uwp.fe_item_dict.Values
                        .Where(a => a != null)
                        .Select(a => a.uicode)
                        .Distinct().ToArray();
                }
                else
                {
                    // The whole string is formatted first and then split on commas. Entries are
                    // not trimmed, so "a, b" yields "a" and " b", and " b" is looked up with its
                    // space.
                    if (param != null)
                        targets =
                            FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo)
                            .Split(',');
                }

                // A null param gives an empty val_text, which does not start with "except:", so no
                // exclusion is applied.
                var val_text = param == null ? "" : StaticTool.ValStr(param.val_text);
                // val_text of the form "except:x,y" keeps the targets but removes x and y from
                // them.
                if (val_text.StartsWith("except:"))
                {
                    // Replace removes every occurrence of the prefix, not only the leading one,
                    // before the rest is formatted like the target list.
                    val_text = val_text.Replace("except:", "");
                    var exs = FileNameHelper.GetFmtName(val_text, "", glbinfo).Split(',');
                    // Except works on sets. Targets ["a","b","a","c"] with exclusions ["b"] give
                    // ["a","c"], so repeats are also collapsed.
                    if (exs.Any())
                        targets = targets.Except(exs).ToArray();
                }
                //下面是核心功能：停止动画
                foreach (var tmp_target in targets)
                {

                    // The presence check uses the item dictionary, but the next lookup reads the
                    // element dictionary with the same key, so both must hold the uicode.
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tmp_target))
                    {
                        Loger.ev(
                            "※※※" + ev_info.id + "事件中，停止动画失败，因为动画目标"
                            + tmp_target + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");

                        // A missing target still fires the event's events_after_done, once for
                        // each missing target, so two missing codes run that list twice. The loop
                        // then moves on.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    // When a uicode maps to several elements, only the first one is checked.
                    var tmp_ele = UI_INST_Uwp.uielement_uiitem_uicode_fe[tmp_target]
                        .FirstOrDefault();
                    // An element registered in fe_ani_dict is passed over here. Stopping happens
                    // only through the item_loading_dict path below.
                    if (AnimationHelper_Uwp.fe_ani_dict.ContainsKey(tmp_ele))
                    {
                        continue;
                    }
                    var itm = UI_INST_Uwp.uielement_uiitem_uicode_item[tmp_target]
                        .FirstOrDefault();
                    // Only items with an entry in item_loading_dict have a continuous animation to
                    // stop. Other items fall through untouched.
                    if (UI_INST_Uwp.item_loading_dict.ContainsKey(itm))
                    {
                        //持续的动画
                        var tmp_fe = UI_INST_Uwp.item_loading_dict[itm];
                        // The stored element is stopped only if it implements ILoading. Any other
                        // entry is left alone.
                        if (tmp_fe is ILoading)
                        {
                            (tmp_fe as ILoading).StopAni();
                        }
                    }
                }
                // true means the loop finished, not that any animation was actually stopped.
                return true;
            }
            catch (Exception ex)
            {
                // The log key combines the current photo group number and group uid from the
                // context resolved above. Any exception in the handler ends here and returns
                // false.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region dorents
        /// <summary>
        /// 执行当前元素的init事件！！！而不是init_events！！！
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo">可传null，如果传其他，那么就使用传来的</param>
        /// <returns></returns>
        internal bool EVENT_do_events_init(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {

            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                // Unlike the stop and remove handlers, param is dereferenced without a null check,
                // so a missing do_event_param goes straight to the catch and returns false.
                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // The formatted code must match a key exactly. It is not split, so only one target
                // is supported.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_init失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    // A missing target is logged with the formatted code and returns false without
                    // running anything.
                    return false;
                }

                // Only the first item registered under the code has its do_events_init list run.
                var target = UI_INST.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The target's own do_events_init list is handed to UI_INST.do_events, inheriting
                // the calling event's asynchronous flag.
                UI_INST.do_events(target.do_events_init, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_init 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Same flow as EVENT_do_events_init, but it resolves the target in the UWP dictionaries.
        /// </summary>
        internal bool EVENT_do_events_init_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {

            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // The lookup uses UI_INST_Uwp, so a code registered only with UI_INST is reported
                // as missing here.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_init失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST_Uwp.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The item comes from UI_INST_Uwp, but its list is still run through
                // UI_INST.do_events, like the other _uwp handlers in this region.
                UI_INST.do_events(target.do_events_init, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_init 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 执行当前元素的key方法，此处key为1
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_do_events_1(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                // A single code, not split on commas, formatted against the resolved context.
                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_1失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // do_events_1 is passed as is. What happens with a null or empty list is decided
                // inside do_events.
                UI_INST.do_events(target.do_events_1, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_1 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// UWP counterpart of EVENT_do_events_1, with the lookup in UI_INST_Uwp and the dispatch
        /// through UI_INST.
        /// </summary>
        internal bool EVENT_do_events_1_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // A code missing from the UWP item dictionary logs the do_events_1 failure and
                // returns false.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_1失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST_Uwp.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The first registered item's do_events_1 list is dispatched with the caller's
                // asynchronous flag.
                UI_INST.do_events(target.do_events_1, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_1 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Runs the target item's do_events_2 list, resolved through UI_INST. It returns false when
        /// the code is unknown or anything throws.
        /// </summary>
        internal bool EVENT_do_events_2(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                // param must be non-null, because the target code is read from it without a check.
                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_2失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // Only the do_events_2 list of the first item under the code is run.
                UI_INST.do_events(target.do_events_2, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_2 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// UWP counterpart of EVENT_do_events_2, with the target taken from UI_INST_Uwp.
        /// </summary>
        internal bool EVENT_do_events_2_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_2失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST_Uwp.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The dispatch goes through UI_INST, keeping the same event runner for both UI
                // stacks.
                UI_INST.do_events(target.do_events_2, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_2 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Runs the target item's do_events_3 list, resolved through UI_INST, with the same failure
        /// and return rules as the other numbered handlers.
        /// </summary>
        internal bool EVENT_do_events_3(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {


            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // The success log is written only after do_events returns. A missing code logs the
                // failure message and stops.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_3失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The calling event's is_asyn decides whether the target's do_events_3 list runs
                // asynchronously.
                UI_INST.do_events(target.do_events_3, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_3 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// UWP counterpart of EVENT_do_events_3, with the lookup in UI_INST_Uwp.
        /// </summary>
        internal bool EVENT_do_events_3_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {


            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(targetUiCode))
                {
                    Loger.ev(
                              "※※※" + ev_info.id + "事件中，执行指定事件do_events_3失败，因为目标对象不存在"
                              + FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo) + "，跳过。");
                    return false;
                }

                var target = UI_INST_Uwp.uielement_uiitem_uicode_item[targetUiCode].FirstOrDefault();
                // The first UWP item's do_events_3 list is handed to UI_INST.do_events.
                UI_INST.do_events(target.do_events_3, ev_info.is_asyn);

                Loger.ev(ev_info.id + "事件中，成功调用了指定事件do_events_3 。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        #endregion
        /// <summary>
        /// Hides each listed element and keeps it in eles_remove_stillincache instead of dropping
        /// it. It marks the item's children and events with is_del_into_cache and starts the item's
        /// events_after_removed on a pool thread. Returns false only for an empty target string or
        /// an exception.
        /// </summary>
        internal bool EVENT_remove_page(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {

            try
            {


                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                var param = ev_info.do_event_param;

                var targetUiCodes = "";
                // With a null param the string stays empty, and the next line returns false.
                if (param != null) targetUiCodes = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                if (string.IsNullOrWhiteSpace(targetUiCodes)) return false;

                // Blank entries from the comma split are skipped. Non-blank entries are used
                // untrimmed, so unknown codes fall to the continue below.
                foreach (var tmp_uicode in targetUiCodes.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tmp_uicode))
                    {
                        continue;
                    }


                    // The item provides the id for the child and event lookups, and the first
                    // element is the one hidden.
                    var itm = UI_INST.uielement_uiitem_uicode_item[tmp_uicode].FirstOrDefault();
                    var fe = UI_INST.uielement_uiitem_uicode_fe[tmp_uicode].FirstOrDefault();

                    // The container returned by try_get_container is what gets hidden and cached,
                    // not necessarily the element itself.
                    var tmp_ele = UI_INST.try_get_container(fe);
                    // The Collapsed assignment is passed as a delegate to begin_do_ui, so the
                    // visibility change goes through that helper instead of being set inline here.
                    StaticTool.begin_do_ui(tmp_ele, delegate
                    {
                        tmp_ele.Visibility = Visibility.Collapsed;
                    });

                    // The container joins eles_remove_stillincache right after, without waiting
                    // for the delegate to run.
                    UI_INST.eles_remove_stillincache.Add(tmp_ele);

                    // Every child recorded for the item id is flagged as deleted into cache.
                    if (solu_itemid_childs_dict.ContainsKey(itm.id))
                    {
                        var chs = solu_itemid_childs_dict[itm.id];
                        foreach (var ch in chs)
                        {
                            ch.is_del_into_cache = true;
                        }
                    }

                    //设置当前控件的所有事件的 del_to_cache 为true
                    if (solu_itemid_events_dict.ContainsKey(itm.id))
                    {
                        var evs = solu_itemid_events_dict[itm.id];
                        // The item's events get the same flag, so code that checks
                        // is_del_into_cache can tell they belong to a removed element.
                        foreach (var ev in evs) ev.is_del_into_cache = true;
                    }

                    //删除后的事件
                    if (itm.events_after_removed != null && itm.events_after_removed.Any())
                    {
                        // events_after_removed runs on a pool thread through UI_INST, so this loop
                        // does not wait for it.
                        StaticTool.do_thread_from_pool(new Action(() => { UI_INST.do_events(itm.events_after_removed); }));
                    }



                    // This log line is written for every found target, whether or not it had any
                    // events_after_removed.
                    Loger.ev(ev_info.id + "事件中，成功调用了指定事件events_after_removed");
                }


                // Codes that were not found are skipped silently, so true can mean that nothing
                // was removed.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// UWP counterpart of EVENT_remove_page. It hides through the Windows.UI.Xaml visibility at
        /// Normal dispatcher priority and adds to the cache under a lock.
        /// </summary>
        internal bool EVENT_remove_page_uwp(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                var param = ev_info.do_event_param;


                var targetUiCodes = "";
                if (param != null) targetUiCodes = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // An empty or whitespace-only formatted target list makes the handler return false
                // before any lookup.
                if (string.IsNullOrWhiteSpace(targetUiCodes)) return false;

                foreach (var tmp_uicode in targetUiCodes.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tmp_uicode))
                    {
                        continue;
                    }


                    var itm = UI_INST_Uwp.uielement_uiitem_uicode_item[tmp_uicode].FirstOrDefault();
                    // The element dictionary is read with the same key that was checked in the
                    // item dictionary, so both must hold the code.
                    var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[tmp_uicode].FirstOrDefault();


                    var tmp_ele = UI_INST_Uwp.try_get_container(fe);
                    // The extra arguments to begin_do_ui are 0 and CoreDispatcherPriority.Normal,
                    // and the delegate sets the UWP Collapsed value.
                    StaticTool.begin_do_ui(tmp_ele, delegate
                    {
                        tmp_ele.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);

                    // Adds to eles_remove_stillincache are serialized by
                    // eles_remove_stillincache_locker. Other code that touches the list would need
                    // the same lock to be covered by it.
                    lock(UI_INST_Uwp.eles_remove_stillincache_locker)
                    {
                        try
                        {
                            // An exception from Add is logged here and swallowed, so the children,
                            // events and after-removed steps still run for this target.
                            UI_INST_Uwp.eles_remove_stillincache.Add(tmp_ele);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }

                    if (solu_itemid_childs_dict.ContainsKey(itm.id))
                    {
                        var chs = solu_itemid_childs_dict[itm.id];
                        foreach (var ch in chs)
                        {
                            // Children are flagged in the shared solution dictionaries, which are
                            // the same ones the non-UWP variant uses.
                            ch.is_del_into_cache = true;
                        }
                    }

                    //设置当前控件的所有事件的 del_to_cache 为true
                    if (solu_itemid_events_dict.ContainsKey(itm.id))
                    {
                        var evs = solu_itemid_events_dict[itm.id];
                        foreach (var ev in evs) ev.is_del_into_cache = true;
                    }

                    //删除后的事件
                    if (itm.events_after_removed != null && itm.events_after_removed.Any())
                    {
                        // The after-removed list is scheduled on the thread pool through UI_INST,
                        // as in the non-UWP variant.
                        StaticTool.do_thread_from_pool(new Action(() => { UI_INST.do_events(itm.events_after_removed); }));
                    }



                    Loger.ev(ev_info.id + "事件中，成功调用了指定事件events_after_removed");
                }


                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }



        /// <summary>
        /// 停用指定控件或事件的所有事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_disable_do_event(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            // For each comma-separated code, this collects the events to disable in four ways: by
            // item id, by item code, by event id, and by the "all id" dictionary.
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var targetUiCodes = "";
                // The ?? fallback applies only when target_uicode is null. An empty target_uicode
                // is formatted as is and then returns false on the next line.
                if (param != null) targetUiCodes = FileNameHelper.GetFmtName(param.target_uicode ?? param.val_uicode, "", glbinfo);// the "enable" form carries the event id in val_uicode
                if (string.IsNullOrWhiteSpace(targetUiCodes)) return false;

                foreach (var tmp_uicode in targetUiCodes.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {

                    // This list may hold the same event more than once, for example when it is
                    // reachable by its own id and through its item. Disabling it twice changes
                    // nothing.
                    var tmp_evs = new List<do_event_info>();

                    // A code can match an item both by id and by code, and both matches are added.
                    var tmp_itms = new List<uiitem_base>();
                    if (solu_id_item_dict.ContainsKey(tmp_uicode))
                        tmp_itms.Add(solu_id_item_dict[tmp_uicode]);
                    if (solu_code_item_dict.ContainsKey(tmp_uicode))
                        tmp_itms.Add(solu_code_item_dict[tmp_uicode]);

                    // Events named directly by the code are gathered alongside the events of the
                    // matched items.
                    if (solu_evid_events_dict.ContainsKey(tmp_uicode))
                        tmp_evs.AddRange(solu_evid_events_dict[tmp_uicode]);
                    if (solu_allid_events_dict.ContainsKey(tmp_uicode))
                        tmp_evs.AddRange(solu_allid_events_dict[tmp_uicode]);

                    //所有的控件
                    foreach (var itm in tmp_itms)
                    {
                        // Every event attached to a matched item is added, so disabling a control
                        // disables all of its events.
                        if (solu_itemid_events_dict.ContainsKey(itm.id))
                            tmp_evs.AddRange(solu_itemid_events_dict[itm.id]);
                    }



                    //所有的事件
                    foreach (var x in tmp_evs)
                    {
                        // enable_init records the enabled state only the first time, so repeated
                        // disables keep the original value. Example: true, then disable, then
                        // disable gives enable_init true and enable false.
                        if (!x.enable_init.HasValue) x.enable_init = x.enable;
                        // The flag is cleared whether or not a timer exists. The timer steps below
                        // apply only to events with one.
                        x.enable = false;

                        // Only events with a pending timer in UI_INST go on to be stopped and
                        // killed. The rest have only their flag cleared.
                        var tmp_timer = UI_INST.GetTimer(x);
                        if (tmp_timer == null) continue;

                        // The timer is stopped first and then handed to UI_INST.Kill, so the
                        // pending countdown does not fire.
                        tmp_timer.Stop();
                        UI_INST.Kill(tmp_timer);//UI_INST的Timer找出来，kill
                        Loger.ev(ev_info.id + "事件(disable_do_event)中，成功停止了事件" + x.id + "，kill了等待触发的倒计时。");
                    }
                }


                // true is returned even when no code matched anything.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }




        #endregion

    }

}
