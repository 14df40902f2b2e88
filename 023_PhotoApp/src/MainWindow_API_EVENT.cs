/*
 * Event handlers on MainWindow, each taking a do_event_info and reporting success as a bool. Each
 * one first passes through LogMethodCall, then resolves which GlobalInfoInst to use from the event
 * or GlobalInfo.Instance. The edit-mode and page-countdown handlers come in WPF and UWP pairs.
 * Each pair copies the registered elements from UI_INST or UI_INST_Uwp, filters them by a
 * comma-separated list of uicodes, and changes them inside a UI callback. The counter handlers
 * share counter_add_val_dict under counter_locker and can keep values in files under cache\var.
 * The rest make a new group number, publish a list-selection message, or write pairs into
 * key_val_dict.
 */
using CameraControl.Devices;
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using OpenCvSharp;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Windows.ApplicationModel.AppService;
using Windows.Foundation;
using Windows.Networking.Sockets;
using Windows.System;
using Windows.UI.Popups;
using Windows.UI.ViewManagement;
using static PhotoApp.UC.UC_Viewbox_Corner_Visual;
using static PhotoApp.UC.UC_Viewbox_Corner_Visual_Uwp;
using Button = System.Windows.Controls.Button;
using Point = System.Windows.Point;
using MessageBox = System.Windows.MessageBox;
using System.ComponentModel;
using System.Windows.Shell;
using static PhotoApp.MainWindow;
using Image = System.Drawing.Image;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System.Security.Principal;
using Clipboard = System.Windows.Clipboard;
using Brushes = System.Windows.Media.Brushes;
using Window = System.Windows.Window;
using Rectangle = System.Drawing.Rectangle;
using RectangleF = System.Drawing.RectangleF;
using Path = System.IO.Path;
using Cursors = System.Windows.Input.Cursors;
using Cursor = System.Windows.Input.Cursor;
using Microsoft.Win32;
using Lib.CameraRemote;
using Label = System.Windows.Controls.Label;
using CheckBox = System.Windows.Controls.CheckBox;
using Application = System.Windows.Application;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Media.Media3D;
using System.Net.Http;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.Windows.Documents;
using Windows.Foundation;
using System.Windows;
using System.Windows.Input;
using Windows.UI.WebUI;
using Windows.UI.Xaml;
using System.Windows.Xps.Serialization;
using System.Security.Policy;
using System.Diagnostics.PerformanceData;

namespace PhotoApp {
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged {

        /// <summary>
        /// Shows or hides the wb_rotate element of UC_Viewbox_Corner_Visual items on the WPF UI.
        /// The val parameter picks the direction and target_uicode picks the items.
        /// </summary>
        internal bool EVENT_disable_edit_mode(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                // When LogMethodCall returns false the handler stops at once and reports false,
                // without touching the UI.
                if (!LogMethodCall($"事件ID：{ev_info.id}", MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                // The global info carried on the event wins over the argument. A ginfo that is not
                // a GlobalInfoInst becomes null through the cast and then falls back to
                // GlobalInfo.Instance.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // The target codes go through FileNameHelper.GetFmtName and are then split on
                // commas, with blank parts dropped. For example, "a, ,b" gives the codes "a" and
                // "b", and a null result becomes an empty list.
                var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param?.target_uicode, "", glbinfo) ?? "";
                var codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a));
                // Disabling edit mode with val "false" means turning editing back on, so
                // set_to_enable is true only for the text "false" in any letter case. Any other
                // value, including an empty one, hides the element.
                bool set_to_enable = StaticTool.ValStr(FileNameHelper.GetFmtName(ev_info.do_event_param?.val, "", glbinfo)).ToLower() == "false";
                // The keys are copied into a new list before the UI callback, so the loop walks
                // this snapshot and not the live dictionary.
                List<System.Windows.FrameworkElement> keys = UI_INST.uielement_uiitem.Keys.ToList();
                StaticTool.do_ui(Application.Current, () => {
                    try {
                        foreach (System.Windows.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            // Enabling acts only on listed codes, so an empty code list enables
                            // nothing.
                            if (set_to_enable && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }
                            // Disabling with an empty code list hits every registered item; with
                            // codes, only the matching ones. For example, val "true" and no codes
                            // collapses wb_rotate on all corner visuals.
                            if (!set_to_enable && (codelist.Any()) && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            System.Windows.FrameworkElement target = fe_target;
                            // Only UC_Viewbox_Corner_Visual elements have the wb_rotate part. Any
                            // other matching element is logged as an error and skipped, and the
                            // loop goes on.
                            var target1 = target as UC_Viewbox_Corner_Visual;
                            if (target1 == null) {
                                Loger.error($"disable_edit_mode时间中目标类型未找到！实际为{target.GetType()?.ToString()}");
                                continue;
                            }
                            if (set_to_enable) {
                                target1.wb_rotate.Visibility = System.Windows.Visibility.Visible;
                                Loger.ev($"{ev_info.id}事件中，成功应用了可编辑模式。");
                            }
                            else {
                                target1.wb_rotate.Visibility = System.Windows.Visibility.Collapsed;
                                Loger.ev($"{ev_info.id}事件中，成功禁用了可编辑模式。");
                            }
                        }
                    }
                    catch (Exception ex) {
                        // An exception inside the UI callback is logged here and does not reach
                        // the outer catch, so the handler's return value does not reflect it.
                        Loger.error(ex);
                    }
                });
                // True is returned once the UI work has been handed to StaticTool.do_ui, whatever
                // the loop later does to individual items.
                return true;
            }
            catch (Exception ex) {
                // Failures before the UI step are logged against the current group number and
                // group uid, and false is returned.
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// UWP counterpart of EVENT_disable_edit_mode with the same enable and disable filter
        /// rules. It reads elements from UI_INST_Uwp, casts them to UC_Viewbox_Corner_Visual_Uwp,
        /// and sets the UWP Visibility values.
        /// </summary>
        internal bool EVENT_disable_edit_mode_uwp(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall($"事件ID：{ev_info.id}", MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param?.target_uicode, "", glbinfo) ?? "";
                var codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a));
                bool set_to_enable = StaticTool.ValStr(FileNameHelper.GetFmtName(ev_info.do_event_param?.val, "", glbinfo)).ToLower() == "false";
                List<global::Windows.UI.Xaml.FrameworkElement> keys = UI_INST_Uwp.uielement_uiitem.Keys.ToList();
                // The work is passed to StaticTool.begin_do_ui with the current UWP window's
                // gridContainer rather than the WPF Application, so it runs through that window's
                // UI context.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                    try {
                        foreach (global::Windows.UI.Xaml.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            if (set_to_enable && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }
                            if (!set_to_enable && (codelist.Any()) && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            global::Windows.UI.Xaml.FrameworkElement target = fe_target;
                            var target1 = target as UC_Viewbox_Corner_Visual_Uwp;
                            if (target1 == null) {
                                Loger.error($"disable_edit_mode时间中目标类型未找到！实际为{target?.GetType()?.ToString()}");
                                continue;
                            }
                            if (set_to_enable) {
                                target1.wb_rotate.Visibility = global::Windows.UI.Xaml.Visibility.Visible;
                                Loger.ev($"{ev_info.id}事件中，成功应用了可编辑模式。");
                            }
                            else {
                                target1.wb_rotate.Visibility = global::Windows.UI.Xaml.Visibility.Collapsed;
                                Loger.ev($"{ev_info.id}事件中，成功禁用了可编辑模式。");
                            }
                        }
                    }
                    catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 页面内部倒计时开始
        /// </summary>
        internal bool EVENT_pagecountdown_start(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Starts countdowns on elements of the current WPF page. With no target codes every
            // registered element is tried; otherwise only those whose uicode is listed.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }

                //如果是页面外部事件跳过
                if (check_event_page_outter(ev_info, "do_events:")) {
                    // Events that check_event_page_outter flags with the "do_events:" prefix
                    // report success here without starting any countdown.
                    return true;
                }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // Unlike the edit-mode handlers, an empty code list here means no filter at all.
                var codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a));
                List<System.Windows.FrameworkElement> keys = UI_INST.uielement_uiitem.Keys.ToList();
                StaticTool.do_ui(Application.Current, () => {
                    try {
                        foreach (System.Windows.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            if ((codelist.Any()) && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            System.Windows.FrameworkElement target = fe_target;
                            // A countdown can be the element itself or the content of a corner
                            // visual. Both shapes are checked, and anything else is skipped
                            // silently.
                            if (target is ICountDown) {
                                (target as ICountDown).Count_Start();
                                Loger.ev(ev_info.id + "事件中，成功启动了倒计时。");
                            }
                            else {
                                var target1 = target as UC_Viewbox_Corner_Visual;
                                if (target1 == null) {
                                    continue;
                                }
                                // ContentEle is only started when it implements ICountDown. A
                                // corner visual with other content is passed over without a log
                                // line.
                                if (target1.ContentEle is ICountDown) {
                                    (target1.ContentEle as ICountDown).Count_Start();
                                    Loger.ev(ev_info.id + "事件中，成功启动了倒计时。");
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// UWP counterpart of EVENT_pagecountdown_start. It has the same outer-page skip and filter
        /// rules, but uses UI_INST_Uwp elements, UC_Viewbox_Corner_Visual_Uwp wrappers and
        /// begin_do_ui on gridContainer.
        /// </summary>
        internal bool EVENT_pagecountdown_start_uwp(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }

                //如果是页面外部事件跳过
                if (check_event_page_outter(ev_info, "do_events:")) {
                    return true;
                }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                var codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a));
                List<global::Windows.UI.Xaml.FrameworkElement> keys = UI_INST_Uwp.uielement_uiitem.Keys.ToList();
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                    try {
                        foreach (global::Windows.UI.Xaml.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            if ((codelist.Any()) && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            global::Windows.UI.Xaml.FrameworkElement target = fe_target;
                            if (target is ICountDown) {
                                (target as ICountDown).Count_Start();
                                Loger.ev(ev_info.id + "事件中，成功启动了倒计时。");
                            }
                            else {
                                var target1 = target as UC_Viewbox_Corner_Visual_Uwp;
                                if (target1 == null) {
                                    continue;
                                }
                                if (target1.ContentEle is ICountDown) {
                                    (target1.ContentEle as ICountDown).Count_Start();
                                    Loger.ev(ev_info.id + "事件中，成功启动了倒计时。");
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }




        /// <summary>
        /// Stops countdowns on the WPF page, reaching them the same two ways as the start handler.
        /// This handler has no outer-page check.
        /// </summary>
        internal bool EVENT_pagecountdown_stop(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var codelist = new List<string>();
                // The code list is only filled when the event has parameters and the formatted
                // target code is not blank. A missing parameter object therefore stops every
                // registered countdown instead of failing.
                if (ev_info.do_event_param!=null && !string.IsNullOrWhiteSpace(FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo))) {
                    var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                    codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a)).ToList();
                }
                List<System.Windows.FrameworkElement> keys = UI_INST.uielement_uiitem.Keys.ToList();
                StaticTool.do_ui(Application.Current, () => {
                    try {
                        foreach (System.Windows.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            // An empty list lets every element through. A list such as "c1,c2"
                            // limits the stop to items whose uicode is c1 or c2.
                            if (codelist.Any() && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            System.Windows.FrameworkElement target = fe_target;
                            if (target is ICountDown) {
                                (target as ICountDown).Count_Stop();
                                Loger.ev(ev_info.id + "事件中，成功停止了倒计时。");
                            }
                            else {
                                var target1 = target as UC_Viewbox_Corner_Visual;
                                if (target1 == null) {
                                    continue;
                                }
                                if (target1.ContentEle is ICountDown) {
                                    (target1.ContentEle as ICountDown).Count_Stop();
                                    Loger.ev(ev_info.id + "事件中，成功停止了倒计时。");
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// UWP counterpart of EVENT_pagecountdown_stop. It builds the code list the same way and
        /// runs the loop through begin_do_ui on the UWP gridContainer.
        /// </summary>
        internal bool EVENT_pagecountdown_stop_uwp(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var codelist = new List<string>();
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo))) {
                    var targetcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                    codelist = targetcode.Split(new char[] { ',' }).Where(a => !String.IsNullOrWhiteSpace(a)).ToList();
                }
                List<global::Windows.UI.Xaml.FrameworkElement> keys = UI_INST_Uwp.uielement_uiitem.Keys.ToList();
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                    try {
                        foreach (global::Windows.UI.Xaml.FrameworkElement fe_target in keys) {
                            var ui_item = fe_target.DataContext as uiitem_base;
                            if (ui_item == null) continue;
                            if (codelist.Any() && !codelist.Contains(ui_item.uicode)) {
                                continue;
                            }

                            global::Windows.UI.Xaml.FrameworkElement target = fe_target;
                            if (target is ICountDown) {
                                (target as ICountDown).Count_Stop();
                                Loger.ev(ev_info.id + "事件中，成功停止了倒计时。");
                            }
                            else {
                                var target1 = target as UC_Viewbox_Corner_Visual_Uwp;
                                if (target1 == null) {
                                    continue;
                                }
                                if (target1.ContentEle is ICountDown) {
                                    (target1.ContentEle as ICountDown).Count_Stop();
                                    Loger.ev(ev_info.id + "事件中，成功停止了倒计时。");
                                }
                            }
                        }
                    }
                    catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Adds a step to one or more named counters in counter_add_val_dict. Each counter is
        /// optionally loaded from and saved to a file, and the new total can be copied to another
        /// key.
        /// </summary>
        internal bool EVENT_counter_add(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var param = ev_info.do_event_param;

                // The step defaults to 1 and is replaced only when the formatted val is not blank,
                // so an empty val adds one.
                int val = 1;
                if (!String.IsNullOrWhiteSpace(FileNameHelper.GetFmtName(param.val, "", glbinfo))) val = StaticTool.ValInt(FileNameHelper.GetFmtName(param.val, "", glbinfo));
                // The key parameter may name several counters separated by commas, and each gets
                // the same step.
                var keys = FileNameHelper.GetFmtName(StaticTool.ValStr(param.key), "", glbinfo).Split(new[] { ',' });
                // If every part is blank, the error is logged and false is returned before any
                // counter changes.
                if (keys.Count(a => !String.IsNullOrWhiteSpace(a)) == 0) {
                    Loger.error($"无效的resetkey Key:{param.key},evid:{ev_info.id}");
                    return false;
                }

                foreach (var key in keys) {
                    if (string.IsNullOrWhiteSpace(key)) {
                        continue;
                    }
                    // With val_text "from-file" the counter is backed by a file named after the
                    // key under the application's cache\var folder.
                    var isfilekey = param.val_text == "from-file";
                    var filepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cache\var\" + key);
                    // FileNameHelper.CheckDir is called on the file path before any read or write,
                    // and again just before the write inside the lock.
                    FileNameHelper.CheckDir(filepath);
                    var apiparam = StaticTool.ValStr(param.val_api_param);
                    string assignvalto = "";
                    // A val_api_param such as "copy-to-key:total" sets assignvalto to "total", the
                    // text after the first colon, and the new value of each counter is then also
                    // stored under that key.
                    if (apiparam.StartsWith("copy-to-key:")) {
                        assignvalto = apiparam.Substring(apiparam.IndexOf(":") + 1);
                    }
                    // Reading, adding, copying and writing the file all happen under
                    // counter_locker. The reset handler uses the same lock for its write. A
                    // counter missing from the dictionary starts from its file when file-backed
                    // and present, and from 0 otherwise. The sum is then floored at 0: stored 2
                    // with step -5 gives 0, not -3.
                    lock (counter_locker) {
                        //check key store in dict
                        if (!glbinfo.counter_add_val_dict.ContainsKey(key)) {
                            if (isfilekey) {
                                if (File.Exists(filepath)) {
                                    glbinfo.counter_add_val_dict[key] = StaticTool.ValInt(File.ReadAllText(filepath));
                                }
                                else
                                    glbinfo.counter_add_val_dict[key] = 0;
                            }
                            else glbinfo.counter_add_val_dict[key] = 0;
                        }
                        //add val to key store
                        glbinfo.counter_add_val_dict[key] = Math.Max(0, glbinfo.counter_add_val_dict[key] + val);//负数不累加
                        //assign val
                        if (!string.IsNullOrWhiteSpace(assignvalto)) {
                            // When several keys share one copy target, the target ends up with the
                            // value of the last key processed.
                            glbinfo.counter_add_val_dict[assignvalto] = (glbinfo.counter_add_val_dict[key]);
                        }
                        //save cache file
                        if (isfilekey) {
                            FileNameHelper.CheckDir(filepath);
                            // File-backed counters are rewritten after every change, so the file
                            // always holds the latest total.
                            File.WriteAllText(filepath, glbinfo.counter_add_val_dict[key].ToString());
                        }
                        // The log names the event's event_name, not the key, followed by the new
                        // total.
                        Loger.info($"事件" + ev_info.id + "中，计数器" + ev_info.event_name + "累加，新值为：" + glbinfo.counter_add_val_dict[key].ToString());
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Sets a single counter to a computed value. The key is taken as one string and is not
        /// split on commas.
        /// </summary>
        internal bool EVENT_counter_reset(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var param = ev_info.do_event_param;

                // The key comes from StaticTool.ValStr of the key parameter without GetFmtName
                // formatting, unlike the add handler.
                var key = StaticTool.ValStr(param.key);
                var isfilekey = param.val_text == "from-file";
                var filepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cache\var\" + key);
                FileNameHelper.CheckDir(filepath);
                // The formatted val is passed through StaticTool.Calc to get the new counter
                // value.
                int val = StaticTool.Calc(FileNameHelper.GetFmtName(param.val, "", glbinfo));
                var apiparam = StaticTool.ValStr(param.val_api_param);
                string assignvalto = "";
                if (apiparam.StartsWith("copy-to-key:")) {
                    assignvalto = apiparam.Substring(apiparam.IndexOf(":") + 1);
                }
                // The counter write and the optional file write share counter_locker with
                // EVENT_counter_add. With val_text "from-file" the file under cache\var is
                // overwritten with the new value.
                lock (counter_locker) {
                    glbinfo.counter_add_val_dict[key] = val;
                    if (isfilekey) {
                        FileNameHelper.CheckDir(filepath);
                        File.WriteAllText(filepath, glbinfo.counter_add_val_dict[key].ToString());
                    }
                }
                // The copy-to-key step works the same way as in the add handler but runs after the
                // lock has been released.
                if (!string.IsNullOrWhiteSpace(assignvalto)) {
                    glbinfo.counter_add_val_dict[assignvalto] = (glbinfo.counter_add_val_dict[key]);
                }
                Loger.info($"事件" + ev_info.id + "中，计数器" + ev_info.event_name + "重置为：" + val.ToString());
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Starts a new photo group. It calls GlobalInfo.MakeNewGroupNO, gives the resolved global
        /// info a fresh Guid as curr_group_uid, and may merge cached key data.
        /// </summary>
        internal bool EVENT_new_groupno(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                GlobalInfo.MakeNewGroupNO();
                glbinfo.curr_group_uid = Guid.NewGuid().ToString();
                // With parameters present, val is formatted and split on commas. Each part goes
                // through FileNameHelper.absolutePath and the array is passed to
                // GlobalInfo.cache_key_value_data_mergeqr.
                if (ev_info.do_event_param != null) {
                    var cacheKeys = FileNameHelper.GetFmtName(StaticTool.ValStr(ev_info.do_event_param.val), "", glbinfo).Split(',')
                        .Select(a => FileNameHelper.absolutePath(a)).ToArray();
                    GlobalInfo.cache_key_value_data_mergeqr(cacheKeys);
                }
                // The logged number comes from GlobalInfo.pho_group_set_filename, not from the
                // glbinfo resolved above.
                Loger.ev(ev_info.id + "事件中，成功生成了新的组编号：" + GlobalInfo.pho_group_set_filename.curr_pho_group_no);
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Forwards the event parameters as a LstSltItem message through MsgManager. This handler
        /// does not resolve a global info.
        /// </summary>
        internal bool EVENT_select_lst_item(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                // is_asyn chooses between PublishMsgAsyn and PublishMsg; the success log line is
                // written either way.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.LstSltItem, ev_info.do_event_param);
                else
                    MsgManager.PublishMsg(PubMsgType.LstSltItem, ev_info.do_event_param);
                Loger.ev(ev_info.id + "事件中，成功通知了列表选中改变事件。");
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Writes one or more pairs into glbinfo.key_val_dict, holding keyvalue_locker for the
        /// whole batch.
        /// </summary>
        internal bool EVENT_keyvalue_changed(System.do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) { return false; }
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var param = ev_info.do_event_param;
                // Keys and values are both formatted and split on commas, then paired by position.
                var keys = FileNameHelper.GetFmtName(StaticTool.ValStr(param.key), "", glbinfo).Split(',');
                var vals = FileNameHelper.GetFmtName(StaticTool.ValStr(param.val), "", glbinfo).Split(',');
                lock (keyvalue_locker) {
                    for (int i = 0; i < keys.Length; i++) {
                        // For example, key "a,b" with val "1,2" sets a to 1 and b to 2. Extra
                        // values are ignored. With fewer values than keys, the indexer throws at
                        // the first missing value, the outer catch returns false, and pairs
                        // written before it stay in the dictionary.
                        glbinfo.key_val_dict[keys[i]] = vals[i];
                        Loger.ev(ev_info.id + "事件中，成功更新了keyvalue字典：" + keys[i] + "=>" + glbinfo.key_val_dict[keys[i]]);
                    }
                }

                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex}," + ex.StackTrace);
                return false;
            }
        }
    }
}
