/*
 * Handlers for server-sent UI events on the photo-capture and history screens, running on either
 * the WPF or the UWP front end depending on GlobalInfo.IsUwp. Most handlers read
 * do_event_param.target_uicode, look the element up in a uicode-to-element dictionary and queue
 * the actual change onto the UI thread. They return a bool once the work is queued, before it
 * runs. State is shared through GlobalInfo.key_val_dict, static "going" flags and
 * HistDataInfo.CurrList, while exceptions are written to the group API log rather than thrown.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using PhotoApp.Enums;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Sets the video and photo render scales to record_pho_scale and then asks the matching
        /// capture control to reapply its rotation and scale on the UI thread. It returns false
        /// only when the parameter is missing or the synchronous part throws.
        /// </summary>
        internal static bool do_ext_video_render_scale_change_to_large(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (ev_info.do_event_param == null) return false;//因为执行了 直接reset，这个do_event_param是空的 一定要处理了。。
                string uc_uicode = ev_info.do_event_param.target_uicode;
                // Both scales get the same value, so video and photo rendering stay in step; the
                // scales must be set before set_rotate_scale is queued so the control reads the
                // new values.
                GlobalInfo.VideoRenderTransScale = record_pho_scale;
                GlobalInfo.PhoRenderTransScale = record_pho_scale;
                if (!GlobalInfo.IsUwp)
                {
                    // FirstOrDefault plus the "as" cast yields null when the code has no element
                    // or the element is not a UC_TakePho, and the UI call is then skipped.
                    var ui = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho;
                    if (ui != null)
                    {
                        // BeginInvoke only queues the work, so an exception inside
                        // set_rotate_scale is logged here and never reaches the outer catch or the
                        // return value.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                ui.set_rotate_scale();
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                            }
                        }));
                    }
                }
                else
                {
                    var ui = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho_Uwp;
                    if (ui != null)
                    {
                        // The UWP path marshals through begin_do_ui on the main window's grid
                        // container, passing 0 as the last argument.
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            try
                            {
                                ui.set_rotate_scale();
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                            }
                        }, 0);
                    }
                }

                // True means the event was accepted, even when no matching control was found.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Turns live UI updating off for the capture control named by target_uicode by clearing
        /// its live_ui_update_go flag. The flag is set directly on the calling thread, without a
        /// dispatcher hop.
        /// </summary>
        internal static bool do_ext_live_ui_update_disable(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (ev_info.do_event_param == null) return false;//因为执行了 直接reset，这个do_event_param是空的 一定要处理了。。
                string uc_uicode = ev_info.do_event_param.target_uicode;
                if (!GlobalInfo.IsUwp)
                {
                    var ui = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho;
                    if (ui != null)
                    {
                        // An unknown code or a control of the other platform's type leaves ui
                        // null, so nothing changes, but the method still returns true.
                        ui.live_ui_update_go = false;
                    }
                }
                else
                {
                    var ui = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho_Uwp;
                    if (ui != null)
                    {
                        ui.live_ui_update_go = false;
                    }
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
        /// Mirror of do_ext_live_ui_update_disable; it sets live_ui_update_go back to true on the
        /// same control lookup.
        /// </summary>
        internal static bool do_ext_live_ui_update_enable(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (ev_info.do_event_param == null) return false;//因为执行了 直接reset，这个do_event_param是空的 一定要处理了。。
                string uc_uicode = ev_info.do_event_param.target_uicode;
                if (!GlobalInfo.IsUwp)
                {
                    var ui = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho;
                    if (ui != null)
                    {
                        ui.live_ui_update_go = true;
                    }
                }
                else
                {
                    var ui = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho_Uwp;
                    if (ui != null)
                    {
                        ui.live_ui_update_go = true;
                    }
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
        /// Records which page is on top by scheduling seven UI callbacks, each storing the uicode
        /// of the last visible UC_BG_Uwp in the main grid under "curr_page_code". It ignores
        /// target_uicode and always uses the UWP window.
        /// </summary>
        internal static bool do_ext_curr_page_code_pageup(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                var stp = 300;
                // With stp = 300, i runs 1..7, so sp takes the values 300, 600, ..., 2100 and is
                // passed as the last begin_do_ui argument.
                for (int i = 1; i <= 7; i++)
                {
                    var sp = i * stp;

                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        try
                        {
                            try
                            {
                                // The shared flag keeps two of these callbacks from running the
                                // lookup at the same time.
                                if (do_ext_curr_page_code_pageup_going) return;
                                do_ext_curr_page_code_pageup_going = true;
                                // Children are cast to UC_BG_Uwp, and LastOrDefault picks the
                                // top-most visible page in child order; if none is visible, the
                                // stored key keeps its old value.
                                var ls = UI_INST_Uwp.curr_win_uwp.gridContainer.Children.Cast<UC.UC_BG_Uwp>().LastOrDefault(a => a.Visibility == Windows.UI.Xaml.Visibility.Visible);
                                if (ls != null)
                                {
                                    var ls_item = ls.DataContext as uiitem_base;
                                    if (ls_item != null)
                                    {
                                        // The key stays unchanged when the page's DataContext is
                                        // not a uiitem_base.
                                        GlobalInfo.Instance.key_val_dict["curr_page_code"] = ls_item.uicode;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                            }
                        }
                        finally
                        {
                            // The finally block clears the flag even when the lookup throws, so
                            // later callbacks can still run.
                            do_ext_curr_page_code_pageup_going = false;
                        }
                    }, sp);

                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error($"ar视频上传失败：" + ex);
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Blocks in-page fast keys for a short window by stamping the time and setting
        /// "fast-key-inpage-disable" to "1". A background task sets it back to "0" about 200 ms
        /// later.
        /// </summary>
        internal static bool do_ext_fastkey_doing(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            MainWindow.lasttime_fastkey_inpage_do = DateTime.Now;
            GlobalInfo.Instance.key_val_dict["fast-key-inpage-disable"] = "1";
            // Task.Run keeps the 200 ms sleep off the calling thread, so the method returns true
            // right away.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(200);
                GlobalInfo.Instance.key_val_dict["fast-key-inpage-disable"] = "0";
            });
            return true;
        }

        /// <summary>
        /// Rebuilds the history list: it loads history data, applies the three filter switches,
        /// puts pinned entries first and then refreshes the bound GridView on its dispatcher.
        /// Concurrent calls are turned away by do_ext_reload_hist_data_going.
        /// </summary>
        internal static bool do_ext_reload_hist_data(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (do_ext_reload_hist_data_going) return true;
                do_ext_reload_hist_data_going = true;
                if (GlobalInfo.pho_group_set_lock.HistPageShowInSinglePage && Process.GetCurrentProcess().ProcessName == "PhotoApp")//单机多组合情况，由 history app tcp通知显示！
                {
                    PhoHistClient.Hist_Msg_Server.TellClient_ReloadHistData();
                    do_ext_reload_hist_data_going = false;
                    return true;
                }

                // Unlike the handlers above, this path reads do_event_param without a null check.
                string uc_uicode = ev_info.do_event_param.target_uicode;

                if (string.IsNullOrWhiteSpace(uc_uicode)) return false;
                // Every check below returns false without loading data when the code is blank or
                // unknown, has no element, or its first element is not a GridView.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode)) return false;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].Count == 0) return false;
                var gridView = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].First() as Windows.UI.Xaml.Controls.GridView;
                if (gridView == null) return false;

                var histFilter1 = true;
                var histFilter2 = true;
                var histFilter3 = true;
                var sk = "hist-filter-1";
                // A filter counts as on when its key is missing or its value, lowercased, equals
                // "true". For example, "hist-filter-3" = "False" turns filter 3 off, while any
                // other text such as "0" also counts as off.
                histFilter1 = !GlobalInfo.key_val_dict.ContainsKey(sk) || (GlobalInfo.key_val_dict.ContainsKey(sk) &&
                    StaticTool.ValStr(GlobalInfo.key_val_dict[sk]).ToLower() == "true");
                sk = "hist-filter-2";
                histFilter2 = !GlobalInfo.key_val_dict.ContainsKey(sk) || (GlobalInfo.key_val_dict.ContainsKey(sk) &&
                    StaticTool.ValStr(GlobalInfo.key_val_dict[sk]).ToLower() == "true");
                sk = "hist-filter-3";
                histFilter3 = !GlobalInfo.key_val_dict.ContainsKey(sk) || (GlobalInfo.key_val_dict.ContainsKey(sk) &&
                    StaticTool.ValStr(GlobalInfo.key_val_dict[sk]).ToLower() == "true");

                List<HstInfo> lst_new = DataGetter_Uwp.get_hist_data(GlobalInfo.plat_is_screen_hor);

                // The guard is true whenever any of the three filters is off, and each off filter
                // narrows the list further.
                if (!(histFilter1 && histFilter2) || !histFilter3)
                {
                    // Filter 3 off keeps only entries printed at least once; filter 2 off keeps
                    // entries past LayoutMergeDone; filter 1 off keeps entries past AigcDoing,
                    // comparing the enum's integer values.
                    if (!histFilter3) lst_new = lst_new.Where(a => a.PrintedCount > 0).ToList();
                    if (!histFilter2) lst_new = lst_new.Where(a => (int)a.ProcessState > (int)ContextProcessState.LayoutMergeDone).ToList();
                    if (!histFilter1) lst_new = lst_new.Where(a => (int)a.ProcessState > (int)ContextProcessState.AigcDoing).ToList();
                }

                // Pinned entries are ordered newest pin first by TopMostTime.Value, and all other
                // entries by descending GroupNo. For example, pins at 10:05 and 09:00 followed by
                // groups 12, 7 and 3 give the order 10:05, 09:00, 12, 7, 3.
                List<HstInfo> lst_topmost = lst_new.Where(a => a.TopMost)
                    .OrderByDescending(a => a.TopMostTime.Value).ToList();
                List<HstInfo> lst_others = lst_new.Where(a => !a.TopMost)
                        .OrderByDescending(a => a.GroupNo).ToList();

                // The sorted parts are copied back into lst_new, so it ends up holding pinned
                // entries first and then the rest.
                lst_new.Clear();
                if (lst_topmost.Any()) lst_new.AddRange(lst_topmost);
                if (lst_others.Any()) lst_new.AddRange(lst_others);

                // Both assignments touch UI-bound data, so they run on the GridView's dispatcher;
                // the method returns true before they run.
                gridView.Dispatcher.RunAsync(Windows.UI.Core.CoreDispatcherPriority.Normal, () =>
                {
                    HistDataInfo.CurrList = lst_new;
                    // The GridView's ItemsSource is cast to ObservableCollection<HstInfo>, so it
                    // must be of that type when the callback runs.
                    reorder_hist_lst(lst_new, (ObservableCollection<HstInfo>)gridView.ItemsSource);
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
            finally
            {
                // The flag is cleared on every exit from the try, including the early returns and
                // exceptions.
                do_ext_reload_hist_data_going = false;
            }
        }

        /// <summary>
        /// Reorders the items already in lst_to_order in place: pinned items by descending
        /// TopMostTime, then the rest by descending GroupNo. It returns without change when either
        /// argument is null.
        /// </summary>
        static void reorder_hist_lst(List<HstInfo> lst_source, ObservableCollection<HstInfo> lst_to_order)
        {
            if (lst_source == null || lst_to_order == null) return;
            var lst_bak = lst_to_order.ToList();//不要改source
            // Take(0) yields an empty list of the same element type to collect the new order.
            var lst_new = lst_bak.Take(0).ToList();
            if (lst_to_order.Any(a => a.TopMost))
            {
                lst_new.AddRange(lst_bak.Where(a => a.TopMost)
                    .OrderByDescending(a => a.TopMostTime).ToList());
                // Except removes the pinned items from the remainder and, as a set operation, also
                // drops duplicate entries.
                lst_bak = lst_bak.Except(lst_new).ToList();
            }
            lst_bak = lst_bak.OrderByDescending(a => a.GroupNo).ToList();
            lst_new.AddRange(lst_bak);

            // Clearing and re-adding the same collection raises change notifications, so the bound
            // GridView refreshes without a new ItemsSource.
            lst_to_order.Clear();
            foreach (var item in lst_new) lst_to_order.Add(item);

        }

        /// <summary>
        /// Scrolls the history GridView named by target_uicode back to its first item. It uses the
        /// same lookup checks as do_ext_reload_hist_data and returns false when they fail.
        /// </summary>
        internal static bool do_ext_hist_data_scrolltop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string uc_uicode = ev_info.do_event_param.target_uicode;

            if (string.IsNullOrWhiteSpace(uc_uicode)) return false;
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode)) return false;
            if (UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].Count == 0) return false;
            var gridView = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].First() as Windows.UI.Xaml.Controls.GridView;
            if (gridView == null) return false;

            StaticTool.begin_do_ui(gridView, () =>
             {
                 // The scroll happens only when ItemsSource is a non-empty IList; the first item is
                 // the newest after sorting.
                 var items = gridView.ItemsSource as IList<HstInfo>;
                 if (items != null && items.Count > 0)
                 {
                     gridView.ScrollIntoView(items[0]);
                 }
             });
            return true;
        }

        /// <summary>
        /// Selects the first history entry by passing its item container, with null event
        /// arguments, to UwpHistHelper's pointer-released handler. This runs on the GridView's UI
        /// thread.
        /// </summary>
        internal static bool do_ext_hist_data_slt_first(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string uc_uicode = ev_info.do_event_param.target_uicode;

            if (string.IsNullOrWhiteSpace(uc_uicode)) return false;
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode)) return false;
            if (UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].Count == 0) return false;
            var gridView = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].First() as Windows.UI.Xaml.Controls.GridView;
            if (gridView == null) return false;

            StaticTool.begin_do_ui(gridView, () =>
            {
                var items = gridView.ItemsSource as IList<HstInfo>;
                if (items != null && items.Count > 0)
                {
                    // ContainerFromItem can return null for an item that has no realized
                    // container, and that null is passed on as is.
                    var container = gridView.ContainerFromItem(items[0]);
                    UwpHistHelper.HistList_ItemContainer_PointerReleased(container, null);
                }
            });
            return true;
        }

        /// <summary>
        /// Stops every animation on each element named in a comma-separated target_uicode, for
        /// example "a,,b" stops "a" and "b". Blank parts, unknown codes and empty lists are
        /// skipped, not treated as failures.
        /// </summary>
        internal static bool do_ext_stop_all_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string uc_uicode = ev_info.do_event_param.target_uicode;

            if (string.IsNullOrWhiteSpace(uc_uicode)) return false;

            foreach (var uc_uicode1 in uc_uicode.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode1)) continue;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode1].Count == 0) continue;
                var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode1].First();
                if (fe == null) continue;

                // Each element gets its own begin_do_ui call, so the stops are queued one by one
                // on that element's UI thread.
                StaticTool.begin_do_ui(fe, () =>
                {
                    AnimationHelper_Uwp.StopAnimationAll(fe);
                });
            }
            // The method returns true even when none of the codes matched an element.
            return true;
        }

        /// <summary>
        /// Same parsing and skipping rules as do_ext_stop_all_animation, but it calls
        /// StopAnimationAll_And_BackToInitState on each resolved element.
        /// </summary>
        internal static bool do_ext_stop_all_animation_and_backstate(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string uc_uicode = ev_info.do_event_param.target_uicode;

            if (string.IsNullOrWhiteSpace(uc_uicode)) return false;

            foreach (var uc_uicode1 in uc_uicode.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode1)) continue;
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode1].Count == 0) continue;
                var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode1].First();
                if (fe == null) continue;

                StaticTool.begin_do_ui(fe, () =>
                {
                    AnimationHelper_Uwp.StopAnimationAll_And_BackToInitState(fe);
                });
            }

            return true;
        }
    }
}
