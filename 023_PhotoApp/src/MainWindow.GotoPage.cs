/*
 * Handles page navigation for the main window and a set of related window features. SetVisibleRef
 * scans solution items and builds reverse indexes from the keys in their visibility and hide
 * rules. EVENT_add_page resolves target codes and hands each one to goto_page for WPF pages or
 * goto_page_uwp for UWP pages; both write GlobalInfo.key_val_dict["curr_page_code"] first. The
 * rest opens and closes the configuration panels, runs the camera test overlays, restarts after a
 * resource update, and tracks a mouse or stylus gesture. The gesture handlers share pt_mouse_dn,
 * pt_source_center, dist_before_dn and mouse_assist_going, and the start handlers must set these
 * before any move is measured.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shell;
using PhotoApp.Tool;
using PhotoApp.UC;
using PhotoApp.Enums;
using static System.StaticTool;


namespace PhotoApp
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds the lookup tables for conditional visibility from the ext_1 text of every
        /// solution item. The visible-ref and hide-ref lists are reassigned on each call. The
        /// cut-by-template and cut-by-photo maps are not cleared, so entries are only added or
        /// overwritten by uicode. The two *_effect dictionaries map each referenced key to the
        /// uicodes whose rule mentions that key, so a change to a key can find the items it
        /// affects.
        /// </summary>
        private static void SetVisibleRef()
        {
            // An exception stops the whole rebuild and is only logged. Tables assigned before the
            // failure keep their new contents and later ones keep their old contents.
            try
            {
                // Matching is by substring anywhere in ext_1, not by whole segment.
                solu_item_visible_ref_dict = solu_code_item_dict.Values.Where(a =>
                   StaticTool.ValStr(a.ext_1).Contains("visible-ref:")).ToList();

                solu_item_hide_ref_dict = solu_code_item_dict.Values.Where(a =>
                   StaticTool.ValStr(a.ext_1).Contains("hide-ref:")).ToList();

                foreach (var item in solu_code_item_dict.Values.Where(a =>
                   StaticTool.ValStr(a.ext_1).Contains("cut-by-template")).ToList())
                {
                    // Keyed by uicode, so if two items share a uicode the last one enumerated
                    // wins.
                    solu_item_cut_by_template[item.uicode] = item;
                }

                foreach (var item in solu_code_item_dict.Values.Where(a =>
                   StaticTool.ValStr(a.ext_1).Contains("cut-by-photo")).ToList())
                {
                    solu_item_cut_by_pho[item.uicode] = item;
                }



                // A new dictionary on each call, so keys from rules that no longer exist
                // disappear.
                solu_item_visible_ref_dict_effect = new Dictionary<string, List<string>>();
                foreach (var visible_ref_item in solu_item_visible_ref_dict)
                {
                    // Only the last ';' segment that starts with the prefix is used. Example:
                    // "x;visible-ref:k1||k2&&k3" gives "k1||k2&&k3". If ext_1 contains the prefix
                    // but no segment starts with it, such as after a leading space, Last throws
                    // and the catch below ends the rebuild.
                    string vis_str = StaticTool.ValStr(visible_ref_item.ext_1).Split(';').
                        Last(a => a.StartsWith("visible-ref:")).Replace("visible-ref:", string.Empty);

                    // The || and && operators are treated alike and dropped, so the index records
                    // only which keys a rule depends on, not how they combine. Example:
                    // "k1||k2&&k3" becomes "k1$k2$k3", giving keys k1, k2 and k3. A single '|' or
                    // '&' is not a separator and stays inside the key.
                    string[] keys = vis_str.Replace("||", "$").Replace("&&", "$").Split('$').
                        Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                    foreach (var key in keys)
                    {
                        // The list for a key is created lazily when that key is first seen.
                        if (!solu_item_visible_ref_dict_effect.ContainsKey(key))
                            solu_item_visible_ref_dict_effect[key] = new List<string>();
                        // Stops an item whose rule names the same key twice from being listed
                        // twice under that key.
                        if (!solu_item_visible_ref_dict_effect[key].Contains(visible_ref_item.uicode))
                            solu_item_visible_ref_dict_effect[key].Add(visible_ref_item.uicode);
                    }
                }

                // Same as the visible-ref pass above, but for the hide-ref prefix. The loop
                // variable name is shared with that pass.
                solu_item_hide_ref_dict_effect = new Dictionary<string, List<string>>();
                foreach (var visible_ref_item in solu_item_hide_ref_dict)
                {
                    string vis_str = StaticTool.ValStr(visible_ref_item.ext_1).Split(';').
                        Last(a => a.StartsWith("hide-ref:")).Replace("hide-ref:", string.Empty);

                    string[] keys = vis_str.Replace("||", "$").Replace("&&", "$").Split('$').
                        Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                    foreach (var key in keys)
                    {
                        if (!solu_item_hide_ref_dict_effect.ContainsKey(key))
                            solu_item_hide_ref_dict_effect[key] = new List<string>();
                        if (!solu_item_hide_ref_dict_effect[key].Contains(visible_ref_item.uicode))
                            solu_item_hide_ref_dict_effect[key].Add(visible_ref_item.uicode);
                    }
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Pulls resources from the platform once, then restarts the window by setting
        /// is_need_restart and closing. The loading overlay shows progress through progress_goto
        /// until the update call returns.
        /// </summary>
        private void OnCommand_UpdateStyle()
        {
            start_exe_loading();
            var update_ok = ResourceGetter.do_once_update_from_plat(
                (pcttmp) =>
                {
                    progress_goto(pcttmp);
                });
            // The loading overlay is closed before any prompt, so the message box is not covered
            // by it.
            close_loading_all();
            if (!update_ok)
            {
                // The prompt appears only when the update failed. Answering anything other than
                // Yes leaves the window open. A successful update restarts without asking.
                if (MessageBoxExt.Show(
                    $"{PepeLang.trans("向服务器请求资源失败，是否继续重新启动")}？",
                    "重启确认", MessageBoxButton.YesNo) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }
            }
            // The close is nested inside two begin_do_ui calls, each passed 500, so it runs only
            // after both queued steps. is_need_restart is set right before Close so the closing
            // path can tell a restart from a normal exit.
            StaticTool.begin_do_ui(this, () =>
            {
                StaticTool.begin_do_ui(this, () =>
                {
                    is_need_restart = true;
                    this.Close();
                }, 500);

            }, 500);
        }

        /// <summary>
        /// Handles the add_page event. It returns false when logging rejects the call, when there
        /// is no parameter, when a code cannot be resolved, or when an exception occurs. It returns
        /// true once all codes are handled or an outer check takes the event. target_uicode may
        /// list several codes separated by commas, and each is navigated in order.
        /// </summary>
        internal bool EVENT_add_page(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod(), ev_info))
                return false;
            try
            {
                // When check_event_page_outter claims the event, nothing else is done here and the
                // event counts as handled.
                if (check_event_page_outter(ev_info, "do_events:add_page"))
                    return true;

                // Callers that pass no glbinfo use the shared instance; its uipage_last list
                // receives the navigation history below.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var param_info = ev_info.do_event_param;
                if (param_info == null) return false;

                // page_epho is not navigated in this window unless the current process is the one
                // named pname_photohist. Otherwise the history UI is either started or shown
                // again, and the method returns true without touching the other codes in the list.
                if (StaticTool.ValStr(param_info.target_uicode) == "page_epho" && System.Diagnostics.Process.GetCurrentProcess().ProcessName != pname_photohist)
                {
                    // With no existing container, any old history UI is disposed, the UI is
                    // prepared, the shared-memory server reference is cleared, and the message
                    // server is started.
                    if (WinHistProcessHelper.win_hist_container == null)
                    {
                        WinHistProcessHelper.DisposeExistsHistUI();
                        WinHistProcessHelper.Ready_To_Show_HistUI(false);
                        GlobalInfo.ShareMemHelperPhoHist_Server = null;
                        PhoHistClient.Hist_Msg_Server.Start(false);
                    }
                    else
                    {
                        WinHistProcessHelper.SowExistsHistUI();
                    }
                    return true;
                }

                // Blank entries are dropped, so a trailing comma as in "a,b," yields just a and b.
                string[] uicodes = FileNameHelper.GetFmtName(param_info.target_uicode).Split(',').
                    Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                foreach (string uicode in uicodes)
                {
                    // A code registered in the UWP element map is routed to goto_page_uwp; any
                    // other code goes through the WPF path.
                    bool IsUwpPageTo = UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode);
                    if (!IsUwpPageTo)
                    {
                        // Lookup order: a WPF-registered UI item first, then the solution item
                        // with the same code.
                        uiitem_base page_to = null;
                        //wpf的特殊控件
                        if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(uicode))
                            page_to = UI_INST.uielement_uiitem_uicode_item[uicode].FirstOrDefault();

                        if (page_to == null)
                        {
                            if (solu_code_item_dict.ContainsKey(uicode))
                                page_to = solu_code_item_dict[uicode];
                        }

                        // Returning here skips the remaining codes, but codes earlier in the list
                        // have already been navigated. Example: with "a,b" where b is unknown,
                        // page a is shown and the method returns false.
                        if (page_to == null) return false;

                        //update state.
                        GlobalInfo.key_val_dict["curr_page_code"] = page_to.uicode;

                        // uipage_last keeps at most the two most recent pages. Example: [p1,p2]
                        // plus p3 becomes [p1,p2,p3], then index 0 is removed to leave [p2,p3].
                        StaticTool.do_ui(Application.Current, () =>
                        {
                            try
                            {
                                var page_to_uc = goto_page(page_to, true);
                                if (page_to_uc != null)
                                {
                                    glbinfo.uipage_last.Add(page_to_uc);
                                    if (glbinfo.uipage_last.Count > 2)
                                        glbinfo.uipage_last.RemoveAt(0);
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        });
                        // After navigation, the page-up handling for the current page code runs on
                        // a pool thread with an empty event info, passed 200 as its last argument.
                        StaticTool.do_thread_from_pool(this, () =>
                        {
                            ServerVersionHelper.do_ext_curr_page_code_pageup(new do_event_info(), GlobalInfo.Instance);
                        }, 200);
                    }
                    else
                    {
                        //WPF转Uwp方式导航
                        uiitem_base page_to = null;
                        //uwp的特殊控件
                        if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(uicode))
                            page_to = UI_INST_Uwp.uielement_uiitem_uicode_item[uicode].FirstOrDefault();

                        if (page_to == null)
                        {
                            if (solu_code_item_dict.ContainsKey(uicode))
                                page_to = solu_code_item_dict[uicode];
                        }

                        if (page_to == null) return false;

                        // The event's val_text is passed as page_above; goto_page_uwp stores it
                        // under the page's "_page_above" key.
                        goto_page_uwp(page_to,true,ev_info.do_event_param?.val_text);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Shows a WPF UI item. It records the page code at once, then does all UI work in a
        /// callback queued on the window's Dispatcher. A page item is placed into a content view
        /// chosen by element name. A non-page item goes into the overlay presenter and maximizes
        /// the window. autoRemoveAdd controls whether an earlier owner window is closed when no
        /// page was added.
        /// </summary>
        private UIElement goto_page(uiitem_base pageitem, bool autoRemoveAdd = true)
        {
            try
            {
                //update state.
                GlobalInfo.key_val_dict["curr_page_code"] = pageitem.uicode;

                UIElement uc_start = null;
                this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Set to true by AddControl. The clean-up at the end of the callback uses it
                    // to tell whether a page was placed.
                    bool everPagedRemoveAdd = false;

                    try
                    {
                        {
                            //当page元素，要可导航时。
                            if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(pageitem.uicode))
                                return;

                            // Events are registered on the first item's element before it is
                            // shown.
                            UI_INST.register_ui_item_event(UI_INST.uielement_uiitem_uicode_item[pageitem.uicode].FirstOrDefault().ElementUI);

                            var uc = UI_INST.uielement_uiitem_uicode_item[pageitem.uicode].First();

                            if (uc != null)
                            {
                                if (uc.is_page)
                                {

                                    ContentControl win_view = null;

                                    UI_INST.load_uc_Children(uc.ElementUI, pageitem.uicode);

                                    // The default target view, used unless the element name has
                                    // its own entry in WinViewLocationDict.
                                    win_view = cc_usercontrol_view_intlsource;

                                    // A page with a dedicated view location maximizes the main
                                    // window, shows the shared UI_INST.wpfUserControl, and resets
                                    // fly_step to its stored original value.
                                    if (GlobalInfo.WinViewLocationDict.ContainsKey(uc.ElementUI.Name))
                                    {
                                        this.WindowState = WindowState.Maximized;
                                        UI_INST.wpfUserControl.Visibility = Visibility.Visible;
                                        win_view = GlobalInfo.WinViewLocationDict[uc.ElementUI.Name];
                                        GlobalDefine.fly_step = GlobalDefine.fly_step_ori;
                                    }

                                    void AddControl()
                                    {
                                        everPagedRemoveAdd = true;

                                        Action new_fx = new Action(() =>
                                        {
                                            var temp_uc = uc;

                                            // win_view is declared as ContentControl, so this test
                                            // fails only when it is null, for example when the
                                            // location dictionary maps the name to null.
                                            if (!(win_view is ContentControl))
                                            {
                                                return;
                                            }

                                            Window temp_win_owner = null;
                                            // ??= fills the view only when it is empty, so a view
                                            // that already has content keeps it.
                                            win_view.Content ??= temp_uc;

                                            // The show animation plays only for a dedicated view
                                            // location and only when IsFirstTime reports the first
                                            // display of this element.
                                            if (GlobalInfo.WinViewLocationDict.ContainsValue(win_view) &&
                                                UI_INST.IsFirstTime(temp_uc.ElementUI, ui_item_targeted: pageitem, isInit: true))
                                            {
                                                AnimationHelper.apply_animation_for_ui(GetShowAnimationType(-1, pageitem),
                                                    uc.wpfUserControl, null, null, false, "");
                                            }

                                            // When the view has a registered owner window, that
                                            // window is shown through ShowViewFromAnimation.
                                            if (GlobalInfo.WinViewOwner.ContainsKey(win_view.Name))
                                            {
                                                temp_win_owner = GlobalInfo.WinViewOwner[win_view.Name];
                                                ShowViewFromAnimation(temp_win_owner);
                                            }

                                            // An after-show callback registered for the view is
                                            // queued instead of run inline, so it runs after the
                                            // current layout work; it receives the item's user
                                            // control.
                                            if (GlobalInfo.WinViewAfterShow.ContainsKey(win_view.Name))
                                            {
                                                StaticTool.begin_do_ui(this, () =>
                                                {
                                                    GlobalInfo.WinViewAfterShow[win_view.Name].Invoke(uc.wpfUserControl, null);
                                                }, 0);
                                            }

                                            {
                                                if (uc.wpfUserControl is ContentControl cc_uishow_owner)
                                                {
                                                    cc_uishow_owner.Content = temp_uc.wpfUserControl;
                                                // The content is cleared only when no page was
                                                // added here and removal was requested.
                                                if (!everPagedRemoveAdd && autoRemoveAdd)
                                                    cc_uishow_owner.Content = null;
                                                }
                                            }
                                        });
                                        new_fx();
                                    }

                                    AddControl();
                                    uc_start = uc.wpfUserControl;
                                }
                                else
                                {
                                    // A non-page item replaces whatever the overlay presenter
                                    // held. The UWP container is collapsed and the window is
                                    // maximized.
                                    this.overlayContentPresenter.Content = uc.wpfUserControl;

                                    uc_start = uc.wpfUserControl;

                                    TaskbarItemInfo = new TaskbarItemInfo();
                                    uwpContainer.Visibility = System.Windows.Visibility.Collapsed;
                                    this.WindowState = WindowState.Maximized;
                                }
                            }
                        }

                        //情况时需要清除背景
                        if (!everPagedRemoveAdd && autoRemoveAdd)
                        {
                            // Takes the second-to-last value in the WinViewOwner enumeration, or
                            // null with fewer than two entries. Example: with three owners, index
                            // 1 is chosen.
                            var pre_page_uc =
                            (GlobalInfo.WinViewOwner.Count >= 2 ?
                            GlobalInfo.WinViewOwner.Values.ToList()[GlobalInfo.WinViewOwner.Count - 2] : null);
                            // That earlier owner is closed only when it is a Window that is
                            // currently visible. The close is queued with a last argument of 10.
                            if (pre_page_uc != null && pre_page_uc is Window && pre_page_uc.Visibility == Visibility.Visible)
                                StaticTool.begin_do_ui(this, () =>
                                {
                                    pre_page_uc.Close();
                                }, 10);
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));

                return uc_start;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// UWP counterpart of goto_page. It records the page code, then on the UWP container's
        /// dispatcher stores page_above, chooses the container, adds the page and runs its
        /// after-load events. A code not registered in the UWP item map changes only the recorded
        /// page code.
        /// </summary>
        private Windows.UI.Xaml.UIElement goto_page_uwp(uiitem_base pageitem, bool autoRemoveAdd = true,string page_above = "")
        {
            try
            {

                //update state.
                GlobalInfo.key_val_dict["curr_page_code"] = pageitem.uicode;

                Windows.UI.Xaml.UIElement uc_start = null;
               

                // UI work is queued on the dispatcher of the current UWP window's gridContainer,
                // not the WPF window's.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer,()=> {

                    try
                    {
                        {
                            //当page元素，要可导航时。
                            if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(pageitem.uicode))
                                return;

                            //设置数据
                            if(!GlobalInfo.key_val_dict.ContainsKey($"{pageitem.uicode}_page_above"))
                                GlobalInfo.key_val_dict[$"{pageitem.uicode}_page_above"] = page_above;
                            else
                                GlobalInfo.key_val_dict.AddOrUpdate($"{pageitem.uicode}_page_above", page_above);

                            // The default target is the current UWP window; the next check may
                            // switch it.
                            var uwpContainer = UI_INST_Uwp.curr_win_uwp.gridContainer;
                            // A page with a non-empty space_name goes to the second screen's window
                            // (the start creates it), but only when that screen is enabled.
                            if (StaticTool.ValStr(pageitem.space_name) != "" && GlobalInfo.enable_screen2) uwpContainer = UI_INST.curr_win_uwp_800.gridContainer;

                            // First throws if the code maps to an empty list; the catch below logs
                            // it.
                            var uc = UI_INST_Uwp.uielement_uiitem_uicode_item[pageitem.uicode].First();

                            if (uc != null)
                            {
                                // Only page items are added. Non-page UWP items are resolved but
                                // not shown here.
                                if (uc.is_page)
                                {
                                    this.AddControlUwp(uwpContainer, uc);

                                    // The returned element is the first framework element
                                    // registered under the item's uicode, or null if there is
                                    // none.
                                    uc_start = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc.uicode].FirstOrDefault();
                                    // A page's after-load events run when it is shown (UC_BG_Uwp skips them for pages).
                                    do_page_events_after_loaded(uc);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });

                return uc_start;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// A click on the background returns to the photo view.
        /// </summary>
        private void Uc_bg_MouseDown(object sender, MouseButtonEventArgs e)
        {
            show_pho();
        }

        /// <summary>
        /// Sets the photo index to -1 before the swap, so no photo is marked current, then hides
        /// the background layer and shows the photo layer.
        /// </summary>
        private void show_pho()
        {
            GlobalInfo.curr_pho_idx = -1;
            cc_bg.Visibility = Visibility.Collapsed;
            cc_pho.Visibility = Visibility.Visible;
        }

        private void btn_tog_viewimgshow_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Flips the test display mode and swaps the button label to match. The current label is
        /// compared with the translated text, so the state follows whatever translation the button
        /// was given. Any label other than the first text switches the mode off.
        /// </summary>
        private void btn_tog_viewimgshow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var btn = sender as Button;
                var txt = (sender as Button).Content.ToString();
                if (txt == PepeLang.trans("页面弹出"))
                {
                    btn.Content = PepeLang.trans("页面不弹出");
                    // Test_ShowView is true while the button shows the second label.
                    UI_INST.Test_ShowView = true;
                }
                else
                {
                    btn.Content = PepeLang.trans("页面弹出");
                    UI_INST.Test_ShowView = false;;
                }
            }
            catch(Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Copies the text on every keystroke, so partial codes are stored while the user is still
        /// typing.
        /// </summary>
        private void tb_targetcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                UI_INST.Test_ShowView_TargetUICode = (sender as TextBox).Text;
            }
            catch(Exception ex)
            {
                Loger.error(ex);
            }
            
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
               
        }

        /// <summary>
        /// Reads the camera settings from the camera menu controls.
        /// </summary>
        private void GetCfgFromUI_Cam()
        {
            menuCameraSet.GetCfgFromUI_Cam();
        }



        /// <summary>
        /// Hides a configuration panel, then runs callback once it is hidden. Without UWP, the
        /// panel slides and fades out and callback runs when that animation ends. With UWP, the WPF
        /// host is hidden, the UWP window is shown again after a short delay, and callback runs in
        /// that same step.
        /// </summary>
        internal void do_cfg_close(FrameworkElement fe_bg, FrameworkElement fe,System.Action callback = null)
        {
            StaticTool.begin_do_ui(this, async () =>
            {
                try
                {
                    // The background is hidden first, before any animation, so clicks behind the
                    // panel stop being blocked at once.
                    fe_bg.Visibility = Visibility.Collapsed;
                    if (!GlobalInfo.IsUwp)
                    {
                        await AnimationHelper.Do_Local_Animation_Hide(fe,
                            "animation_slide_fade_hide_to_left_cfgCamera", () =>
                            {
                                callback?.Invoke();
                            });
                    }
                    else
                    {
                        // Hiding gridroot first removes the content straight away; the host window
                        // itself is collapsed later in the delayed step.
                        winmain.gridroot.Visibility = Visibility.Collapsed;

                        StaticTool.do_ui(this, () =>
                        {
                            fe_bg.Visibility = Visibility.Collapsed;
                            fe.Visibility = Visibility.Collapsed;
                            winmain.Visibility = Visibility.Collapsed;
                            UI_INST_Uwp.curr_win_uwp.Show();

                            callback?.Invoke();
                        }, 100);
                    }
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                }
            });
        }

        /// <summary>
        /// Shows a configuration panel. The background of the solution panel's parent is shown
        /// whatever panel is passed. Without UWP it only animates in. With UWP it hides the test
        /// overlays, positions and shows the WPF host window, then runs staged steps with arguments
        /// 100, 200 and 500.
        /// </summary>
        private void do_cfg_show(FrameworkElement fe_bg,FrameworkElement fe )
        {
            StaticTool.begin_do_ui(this, async () =>
            {
                try
                {
                    // Both the given background and cv_solu_bg's parent are made visible before
                    // the panel animates in.
                    fe_bg.Visibility = Visibility.Visible;
                    (cv_solu_bg.Parent as FrameworkElement).Visibility = Visibility.Visible;
                    if (!GlobalInfo.IsUwp)
                    {
                        await AnimationHelper.Do_Local_Animation_Show(fe,
                            "animation_slide_fade_show_from_left_cfgCamera");
                    }
                    else
                    {
                        //不透明窗口
                        this.wb_cv_test_pho.Visibility = Visibility.Collapsed;
                        // The test overlays are hidden so they do not appear over the panel when
                        // the host window opens.
                        this.wb_cv_test_live.Visibility = Visibility.Collapsed;
                        this.grid_pop_common.Visibility = Visibility.Collapsed;


                        // Passing null to BeginAnimation removes running animations from these
                        // properties. Any value a slide left behind no longer applies before the
                        // new animation starts.
                        fe.BeginAnimation(UIElement.OpacityProperty, null);
                        fe.BeginAnimation(FrameworkElement.MarginProperty, null);

                        // The content window is positioned before it is shown.
                        do_set_uwp_content_win_loc();

                        winmain.Show();
                        StaticTool.do_ui(this, async () =>
                        {
                            // The root and the camera panel become visible inside the delayed
                            // step, just before the slide-in animation starts.
                            winmain.gridroot.Visibility = Visibility.Visible;
                            this.menuCameraSet.cv_camera.Visibility = Visibility.Visible;
                            await AnimationHelper.Do_Local_Animation_Show(fe,"animation_slide_fade_show_from_left_cfgCamera");
                        }, 100);

                        StaticTool.do_ui(this, () =>
                        {
                            //防止测试摄像头里猜猜猜OK和Cancel无法点击，需要再次激活这个窗口
                            winmain.Activate();
                        }, 200);

                        // The camera settings load last, in the step with argument 500, after the
                        // show and activation steps.
                        StaticTool.begin_do_ui(this, () =>
                        {
                            menuCameraSet.load_set_camera_show(GlobalInfo.Instance);
                        }, 500);
                    }
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                }
            });
        }

        /// <summary>
        /// Clicking outside the camera panel ends setting mode and tells subscribers the camera
        /// test closed before the panel is hidden.
        /// </summary>
        private void cv_camera_container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            MsgManager.PublishMsgToSubscriber_NoWait("test-camera-closed");
            GlobalInfo.is_setting_mode = false;
            do_cfg_close(cv_camera_bg, cv_camera);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Opens the photo test overlay for the current camera settings. The selection control is
        /// built only the first time; later calls reuse it. The test event chain starts only after
        /// the show animation finishes, so it runs against a visible overlay.
        /// </summary>
        internal void do_test_pho()
        {
            try
            {
                // Settings are copied from the UI first, so the test uses what the user just
                // entered.
                GetCfgFromUI_Cam();

                wb_cv_test_pho.Visibility = Visibility.Visible;
                // The control is created once. Its size is the window's actual size but at least
                // 1024 by 768. Example: an 800 by 600 window gives 1024 by 768, and 1920 by 1080
                // stays as it is.
                if (cv_test_pho.Children.Count == 0)
                {
                    var screen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)Left, (int)Top));
                    var r = GetWindowActualRect(this);
                    cv_test_pho.Width = Math.Max(1024, r.Width);
                    cv_test_pho.Height = Math.Max(768, r.Height);
                    // On close the overlay stops live view and slides out. The settings are
                    // applied only when the control reports a true result.
                    var pho = new UC.UC_SelectArea_Pho()
                    {
                        Width = cv_test_pho.Width,
                        Height = cv_test_pho.Height,
                        Action_Close = (rst) =>
                        {
                            MsgManager.PublishMsgAsyn(PubMsgType.Stop_LiveView);
                            StaticTool.begin_do_ui(this, () =>
                            {
                                AnimationHelper.apply_animation_for_ui(new param_info
                                {
                                    animation_type = ShaderEffectType.toolAni_fade_show_to_right,
                                    visible_after_event = false
                                }, wb_cv_test_pho, null,
                                () =>
                                {
                                    if (rst)
                                    {
                                        menuCameraSet.UpdateAfterSetPho();
                                    }
                                }, false);
                            });
                        }
                    };
                    cv_test_pho.Children.Add(pho);
                }

                // The manual area panel is hidden in automatic take-area mode and shown otherwise.
                // When the canvas holds only the control added here, the last child and
                // Children[0] are the same control.
                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto)
                    ((cv_test_pho.Children[cv_test_pho.Children.Count - 1] as UC.UC_SelectArea_Pho)).sp_set_manual.Visibility = Visibility.Collapsed;
                else
                    ((cv_test_pho.Children[cv_test_pho.Children.Count - 1] as UC.UC_SelectArea_Pho)).sp_set_manual.Visibility = Visibility.Visible;

                // Ordered test chain, all synchronous: tag the photo as "test", run multi-photo
                // init, the blur check and the timer function, select photo index 0, then
                // initialise the timer.
                List<condition_event_info> evs = new List<condition_event_info>()
                            {
                                new condition_event_info {events = new List<do_event_info>(){
                                    new do_event_info{do_event = eventtype.keyvalue_changed, is_asyn=false,do_event_param = new param_info{key="pho-tag",val="test" } },
                                    new do_event_info{ is_asyn=false, do_event = eventtype.pho_mul_init} ,
                                    new do_event_info{ is_asyn=false,do_event = eventtype.pho_check_blur_usedesign} ,
                                    new do_event_info{ is_asyn=false,do_event = eventtype.timer_fun} ,
                                    new do_event_info{ is_asyn=false,do_event = eventtype.pho_idx_changed, do_event_param = new param_info { val="0"} },
                                    new do_event_info{ is_asyn=false,do_event = eventtype.timer_init},

                                }}
                            };

                ((cv_test_pho.Children[0] as UC_SelectArea_Pho)).DoInit();
                // The event chain is passed as the animation's completion callback, so it starts
                // only after the overlay has finished appearing.
                AnimationHelper.apply_animation_for_ui(new param_info
                {
                    animation_type = ShaderEffectType.toolAni_fade_show_from_left,
                    visible_after_event = true
                }, wb_cv_test_pho, null,
                () =>
                {
                    UI_INST.do_events(evs);
                }, false);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the live-view test overlay. It follows the same pattern as do_test_pho: a control
        /// created once and sized to at least 1024 by 768, panel visibility chosen by take-area
        /// mode, and an event chain started after the show animation. The chain here starts real
        /// live view instead of the photo checks.
        /// </summary>
        internal void do_test_live()
        {
            try
            {
                // Records whether the USB option is checked before the settings are read, so the
                // preview knows which camera source was chosen for this test.
                cfg_openned_usb_cam_preview = menuCameraSet.rb_usb.IsChecked == true;
                GetCfgFromUI_Cam();

                var sel_cam = menuCameraSet.cb_lst_camera_real.SelectedItem;
                var curr_cam = sel_cam == null ? null : StaticTool.ValStr(sel_cam);

                wb_cv_test_live.Visibility = Visibility.Visible;
                if (cv_test_live.Children.Count == 0)
                {
                    var r = GetWindowActualRect(this);
                    cv_test_live.Width = Math.Max(1024, r.Width);
                    cv_test_live.Height = Math.Max(768, r.Height);


                    var pho = new UC.UC_SelectArea_Pho()
                    {
                        Width = cv_test_live.Width,
                        Height = cv_test_live.Height,
                        Action_Close = (rst) =>
                        {
                            // Stop_LiveView is published with the "test" target, the same target
                            // the live-view events below start.
                            MsgManager.PublishMsgAsyn(PubMsgType.Stop_LiveView, "test");

                            StaticTool.begin_do_ui(this, () =>
                            {
                                try
                                {
                                    AnimationHelper.apply_animation_for_ui(new param_info
                                    {
                                        animation_type =
                                            ShaderEffectType.toolAni_fade_show_to_right,
                                        visible_after_event = false
                                    }, wb_cv_test_live, null, () =>
                                    {
                                        if (rst)
                                        {
                                            menuCameraSet.UpdateAfterSetLive();
                                        }
                                    }, false);
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            });
                        }
                    };
                    cv_test_live.Children.Add(pho);
                }

                if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Auto)
                    ((cv_test_live.Children[cv_test_live.Children.Count - 1] as UC.UC_SelectArea_Pho)).sp_set_manual.Visibility = Visibility.Collapsed;
                else
                    ((cv_test_live.Children[cv_test_live.Children.Count - 1] as UC.UC_SelectArea_Pho)).sp_set_manual.Visibility = Visibility.Visible;



                // Chain order: tag the photo as "test", multi-photo init, start real live view
                // with no delay for target "test", then open the camera live view synchronously.
                // The first and last steps set is_asyn to false; the middle two leave it at its
                // default.
                List<condition_event_info> evs = new List<condition_event_info>()
                            {
                                new condition_event_info {events = new List<do_event_info>(){
                                    new do_event_info{do_event = eventtype.keyvalue_changed, is_asyn=false,do_event_param = new param_info{key="pho-tag",val="test" } },
                                    new do_event_info{ do_event = eventtype.pho_mul_init} ,
                                    new do_event_info{do_event_delay=0, do_event = eventtype.start_real_liveview, do_event_param = new param_info{target_uicode="test" } } ,
                                    new do_event_info{ is_asyn=false,do_event = eventtype.cam_live_view_open  , do_event_param = new param_info{target_uicode="test" }}
                                }}
                            };

                ((cv_test_live.Children[0] as UC.UC_SelectArea_Pho)).DoInit();
                AnimationHelper.apply_animation_for_ui(new param_info
                {
                    animation_type = ShaderEffectType.toolAni_fade_show_from_left,
                    visible_after_event = true
                }, wb_cv_test_live, null,
                () =>
                {
                    UI_INST.do_events(evs);
                }, false);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Clicking outside the solution panel closes it without a callback.
        /// </summary>
        private void cv_camera_container_MouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {
            do_cfg_close(cv_solu_bg, cv_solu);
        }

        /// <summary>
        /// Closes the solution panel, then raises cd_Click with null sender and arguments once the
        /// close completes.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            do_cfg_close(cv_solu_bg, cv_solu,()=> {
                cd_Click?.Invoke(null, null);
            });
        }

      

        private void cv_camera_container_MouseLeftButtonDown23(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Maps sourceElement's top-left corner into relativeToElement's coordinates.
        /// </summary>
        Point GetRelativePosition(UIElement sourceElement, UIElement relativeToElement)
        {
            GeneralTransform transform = sourceElement.TransformToVisual(relativeToElement);
            Point relativePosition = transform.Transform(new Point(0, 0));

            return relativePosition;
        }

        /// <summary>
        /// Starts a scale-and-rotate gesture. ps[0] is the element that receives results, ps[1] is
        /// the element whose center is the pivot, and ps[2] is the mouse or stylus down event. It
        /// records the down point and the pivot in grid_mouse_assit coordinates, draws a marker at
        /// the pivot, and only then sets mouse_assist_going. Moves that arrive earlier are ignored.
        /// </summary>
        private void OnMouseActionStart(object[] ps)
        {
            try
            {
                fe_mouse_action = ps[0] as FrameworkElement;

                var element_used = ps[1] as UIElement;

                // When ps[2] is neither a mouse nor a stylus down event, pt_mouse_dn keeps the
                // value from the previous gesture.
                if (ps[2] is System.Windows.Input.MouseButtonEventArgs)
                {
                    var dta = ps[2] as MouseButtonEventArgs;
                    pt_mouse_dn = dta.GetPosition(grid_mouse_assit);
                }
                else if (ps[2] is System.Windows.Input.StylusDownEventArgs)
                {
                    var dta = ps[2] as StylusDownEventArgs;
                    pt_mouse_dn = dta.GetPosition(grid_mouse_assit);
                }

                // A pivot that is not a FrameworkElement ends setup before the flag is set,
                // although fe_mouse_action has already been replaced.
                if (!(element_used is FrameworkElement))
                    return;

                // The pivot is the center of the element's bounds in grid coordinates. Example:
                // bounds at X 100, Y 50 with size 200 by 80 give the center (200, 90).
                var r = (element_used as FrameworkElement).TransformToVisual(grid_mouse_assit).TransformBounds(new Rect(0, 0, element_used.RenderSize.Width, element_used.RenderSize.Height));
                var c_x = r.X + r.Width / 2;
                var c_y = r.Y + r.Height / 2;

                pt_source_center = new Point(c_x, c_y);

                // The starting radius from pivot to press point is the base of the scale ratio in
                // the move handler. A press exactly on the rounded pivot makes it zero, and that
                // ratio then divides by zero.
                dist_before_dn = ImgHelper.ptDist(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()));

                //鼠标左右使dist变大或变小。 
                //角度是以某一个方向开始顺时针旋转。

                ag_before_dn = ImgHelper.LineAngle(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_source_center.Y.RoundInt()));

                // Children are cleared first so only one pivot marker is shown at a time.
                grid_mouse_assit.Children.Clear();
                var ell = new System.Windows.Shapes.Ellipse()
                {
                    Width = 9,
                    Height = 9,
                    Stroke = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 84, 166)),
                    StrokeThickness = 3
                };

                // Offsets by half the 9-pixel size so the ring is centered on the pivot. Example:
                // pivot X 200 gives Left 195.5.
                Canvas.SetLeft(ell, pt_source_center.X - ell.Width / 2);
                Canvas.SetTop(ell, pt_source_center.Y - ell.Height / 2);

                grid_mouse_assit.Children.Add(ell);
                grid_mouse_assit.Visibility = Visibility.Visible;

                mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Ends the gesture and hides the assist layer. No final result is published here.
        /// </summary>
        private void OnMouseActionStop(object[] ps)
        {
            mouse_assist_going = false;
            grid_mouse_assit.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Stylus moves are forwarded to the shared point handler, which ignores them unless a
        /// gesture is running. This handler does not mark the event handled.
        /// </summary>
        private void grid_mouse_assit_PreviewStylusMove(object sender, System.Windows.Input.StylusEventArgs e)
        {
            var mousep = e.GetPosition(grid_mouse_assit);
            grid_mouse_assit_MouseMove(new Point(mousep.X, mousep.Y));
        }

        private void grid_mouse_assit_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // In test mode, moves are swallowed during a gesture and ignored outside one. In other
            // modes every move reaches the point handler, which makes the same check.
            if (GlobalInfo.IsTestMode)
            {
                if (!mouse_assist_going) return;
                e.Handled = true;
            }

            grid_mouse_assit_MouseMove(e.GetPosition(grid_mouse_assit));
        }

        /// <summary>
        /// Computes the current scale as the ratio of the current radius to the starting radius. It
        /// takes the angle between the lines from the pivot to the press point and from the pivot
        /// to the pointer, and publishes both with fe_mouse_action. Example: a starting radius of
        /// 50 and a current radius of 75 give a scale of 1.5.
        /// </summary>
        private void grid_mouse_assit_MouseMove(Point pt)
        {
            try
            {
                if (!mouse_assist_going) return;
                //鼠标左右使dist变大或变小。 
                //角度是以某一个方向开始顺时针旋转。
                var mouse_point = pt;
                // All points are rounded to whole pixels before distances and angles are measured.
                var dist_after_dn = ImgHelper.ptDist(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                                    new System.Drawing.Point(mouse_point.X.RoundInt(), mouse_point.Y.RoundInt()));
                var scal_mouse = dist_after_dn / dist_before_dn;
                var ag_after_dn = ImgHelper.LineAngle(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()),
                    new System.Drawing.Point(mouse_point.X.RoundInt(), mouse_point.Y.RoundInt()));

                // Results are relative to the press point, not to the previous move, so each
                // message gives the total change since the gesture began.
                MsgManager.PublishMsg(PubMsgType.MouseScaleRotate_ResultChanged, fe_mouse_action, scal_mouse, ag_after_dn);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Mouse up ends the gesture and marks the event handled so it does not reach controls
        /// below.
        /// </summary>
        private void grid_mouse_assit_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Visibility.Collapsed;
            mouse_assist_going = false;
        }

        /// <summary>
        /// Same ending for a stylus lift seen in the preview phase.
        /// </summary>
        private void grid_mouse_assit_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Visibility.Collapsed;
            mouse_assist_going = false;
        }

        /// <summary>
        /// Same ending for a stylus lift in the bubbling phase, for when the preview handler did
        /// not run.
        /// </summary>
        private void grid_mouse_assit_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Visibility.Collapsed;
            mouse_assist_going = false;
        }

        /// <summary>
        /// Starts a drag gesture. ps[0] is the element that receives results and ps[1] is the down
        /// event, measured in grid_mouse_assit_drag coordinates. It sets the same
        /// mouse_assist_going flag as the scale-rotate gesture, so any handler that clears that
        /// flag also ends a drag.
        /// </summary>
        private void OnMouseDragStart(object[] ps)
        {
            try
            {
                fe_mouse_action = ps[0] as FrameworkElement;
                // If ps[1] is neither a mouse nor a stylus down event, the previous pt_mouse_dn is
                // kept.
                if (ps[1] is System.Windows.Input.MouseButtonEventArgs)
                {
                    var dta = ps[1] as MouseButtonEventArgs;
                    pt_mouse_dn = dta.GetPosition(grid_mouse_assit_drag);
                }
                else if (ps[1] is System.Windows.Input.StylusDownEventArgs)
                {
                    var dta = ps[1] as StylusDownEventArgs;
                    pt_mouse_dn = dta.GetPosition(grid_mouse_assit_drag);
                }

                // The drag layer is shown before the flag is set. No pivot marker is drawn for a
                // drag.
                grid_mouse_assit_drag.Visibility = Visibility.Visible;

                mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
