/*
 * Shows and hides the main window, plays named animation groups, starts a background smart-control
 * service after the window loads, and brings page views to the front. Showing the main window also
 * closes the current UWP-style window, so one replaces the other. The animation method finds the
 * group's element codes, gives each container a four-part transform, starts the same local
 * storyboard on it and queues follow-up events on the thread pool. Page navigation moves a view
 * into the target panel or to its end, so it draws above earlier siblings, and then reports the
 * page as presented after the next render frame.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using PhotoApp.Models;
using PhotoApp.Tool;
using PhotoApp.UC;
using PhotoApp.功能;
using Panel = System.Windows.Controls.Panel;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private void hide_main_win(object obj)
        {
            Application.Current.MainWindow.Hide(); //隐藏窗体
            Application.Current.MainWindow.ShowInTaskbar = false;//在任务栏不显示
        }

        private void show_main_win(do_event_info ev_info)
        {
            // Failures are logged under a tag built from the current group number and group uid
            // and are not rethrown.
            try
            {
                Application.Current.MainWindow.ShowInTaskbar = true;//在任务栏显示
                Application.Current.MainWindow.Show();
                if (UI_INST_Uwp.curr_win_uwp != null) {
                    UI_INST_Uwp.curr_win_uwp.Close();
                }
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
            }
        }

        private void do_nict_animation(do_event_info ev_info, string useAnimationGroup = null)
        {
            // An empty default means that when no group name is given or none matches, the loop
            // below does nothing.
            string[] tcodes = new string[0];
            if (useAnimationGroup != null && UI_INST.types.ContainsKey("animation_grp"))
            {
                foreach (uiitem_base uu in UI_INST.types["animation_grp"])
                {
                    // Downloaded groups are skipped, and if several groups share the name, the
                    // last match wins.
                    if (uu.is_download) continue;
                    if (uu.temp_1 == useAnimationGroup)
                    {
                        tcodes = uu.grp_uicodes.Cast<string>().ToArray();
                    }
                }
            }
            // The local storyboard named by the event's val_text is played on each element of the
            // group; an unknown name leaves it null.
            AnimationHelper.key_storyboard_local_dict.TryGetValue(StaticTool.ValStr(ev_info.do_event_param?.val_text), out Storyboard anitmp);
            foreach (string curr_uicode in tcodes)
            {
                if (UI_INST.uielement_uiitem_uicode_fe.ContainsKey(curr_uicode))
                {
                    FrameworkElement fi = UI_INST.try_get_container(UI_INST.uielement_uiitem_uicode_fe[curr_uicode].FirstOrDefault());
                    // Passing null clears any animation still running on RenderTransform, so the
                    // new storyboard starts from the base value.
                    fi.BeginAnimation(FrameworkElement.RenderTransformProperty, null);
                    // A new Scale, Skew, Rotate and Translate group is built only when the current
                    // transform is not a four-child group, so a transform set up by an earlier run
                    // is reused.
                    if (!(fi.RenderTransform != null && fi.RenderTransform is TransformGroup && (fi.RenderTransform as TransformGroup).Children.Count == 4))
                    {
                        TransformGroup uiElementRenderTransform = new TransformGroup();

                        uiElementRenderTransform.Children.Add(new ScaleTransform());
                        uiElementRenderTransform.Children.Add(new SkewTransform());
                        uiElementRenderTransform.Children.Add(new RotateTransform());
                        uiElementRenderTransform.Children.Add(new TranslateTransform());
                        fi.RenderTransform = uiElementRenderTransform;
                    }

                    fi.Visibility = Visibility.Visible;
                    fi.BeginStoryboard(anitmp);
                    var item = fi.DataContext as uiitem_base;
                    // The item's visible flag is set as soon as the storyboard starts, not when it
                    // finishes.
                    if (ev_info.do_event_param.visible_after_event != null && item != null) item.visible = ev_info.do_event_param.visible_after_event.Value;

                    // The follow-up events are queued once for each element found, so a group of
                    // three elements runs them three times.
                    if (ev_info.events_after_done != null && ev_info.events_after_done.Any()) { StaticTool.do_thread_from_pool(()=> { UI_INST.do_events(ev_info.events_after_done); }); }
                }
            }
        }

        /// <summary>
        /// This is an async void event handler, so every exception from the background work must be
        /// caught here, or it would escape with no caller to observe it.
        /// </summary>
        private async void MainWindow_LoadedAsync_SmartControl(object sender, RoutedEventArgs e)
        {
            // 【白屏优化】将重量级初始化操作移到异步方法中，减少主线程阻塞时间
            // 之前的问题：所有同步操作在Loaded阶段执行，导致窗口显示被延迟，用户只看到白屏
            CancellationTokenSource cts = new CancellationTokenSource();

            try
            {
                cts.Token.ThrowIfCancellationRequested();
                // 异步执行初始化任务，每个第一步操作都进行取消检查
                await Task.Run(() => MainWindow_LoadedAsyncMethod(sender, e), cts.Token);
            }
            catch (Exception ex)
            {
                // On failure the error is logged and RecoverFromAsyncInitFailure puts the window
                // into a usable state.
                Loger.error($"【白屏优化】MainWindow_LoadedAsync_SmartControl执行异常：{ex}");
                RecoverFromAsyncInitFailure();
            }
        }

        /// <summary>
        /// 异步初始化方法
        /// </summary>
        private async Task MainWindow_LoadedAsyncMethod(object sender, RoutedEventArgs e)
        {
            // ===== 白屏优化：重量级初始化操作移到后台线程执行 =====
            // 这些操作现在异步执行，不再阻塞窗口显示
            await Task.Delay(2000);
            // After a two-second wait on a pool thread the service starts. Messages are sent to
            // the UI thread through begin_do_ui, while the UWP page callback runs on whichever
            // thread raises it.
            new SmartControlHelper() { 
                action_msg=(msg)=> {
                    StaticTool.begin_do_ui(App.Current, () => {
                        MessageBoxExt.Show(msg, "", MessageBoxButton.OK, MessageBoxImage.None, false, null);
                    });
                },
                action_goto_page_uwp = (itm) => {
                    goto_page_uwp(itm, true, "");
                }
            }.startSmartControlService();
        }

        /// <summary>
        /// Writes curr_smart_key=temp_1 for every sound group whose items contain a solution with
        /// this uicode. With several matches each one is written in turn, and with no sound_grp
        /// type nothing is written.
        /// </summary>
        void set_curr_smart_key(string soname) {
            if (!UI_INST.types.ContainsKey("sound_grp")) return;
            foreach (var sop in UI_INST.types["sound_grp"])
            {
                if (sop.sound_grp_items != null && sop.sound_grp_items.Any(a => a.solu.uicode==soname)) {
                    do_smart_settings_write($"curr_smart_key={sop.temp_1}");
                }
            }
        }

        public async Task goto_page(uiitem_base pageitem, bool autoRemoveAdd = true, string page_above = null) {
            try
            {
                Loger.debug("正在迁移页面,{0},{1}", pageitem.uicode, new StackTrace(true));
                // Navigation is ignored while a background copy is running.
                if (glbinfo.bg_copy_state == CopyState.COPYING) return;
                UIElement uc_start = null;
                uc_start = UI_INST.Get_View(pageitem);
                if (uc_start != null)
                {
                    Panel cc = gridContainer;
                    // Pages with a space name go to the second screen's container, but only when
                    // the second screen is enabled.
                    if (StaticTool.ValStr(pageitem.space_name) != "" && GlobalInfo.enable_screen2) cc = UI_INST.win_screen2.gridContainer;
                    Panel p = (uc_start as FrameworkElement).Parent as Panel;
                    if (p != null)
                    {
                        // A view that sits in another panel is moved into the target panel.
                        if (p != gridContainer)
                        {
                            p.Children.Remove(uc_start);
                            cc.Children.Add(uc_start);
                        }
                        else
                        {
                            // Within the main container the view is moved to the end only if a
                            // visible sibling after it would cover it. With children [A,B,C], page
                            // A and C visible, the order becomes [B,C,A] and A draws on top. If
                            // only hidden siblings follow, the order is left as it is.
                            if (autoRemoveAdd)
                            {
                                var childrens = p.Children.Cast<UIElement>().ToList();
                                var curr_dinx = childrens.IndexOf(uc_start);
                                if (curr_dinx != -1)
                                {
                                    if (curr_dinx + 1 < childrens.Count && childrens.Skip(curr_dinx + 1).Any(a => a.Visibility == Visibility.Visible))
                                    {
                                        p.Children.Remove(uc_start);
                                        cc.Children.Add(uc_start);
                                    }
                                }
                            }

                        }
                    }
                    else
                    {
                        // A view with no parent yet is simply added to the target panel.
                        cc.Children.Add(uc_start);
                    }
                    // After-load events run on the thread pool and do not wait for rendering.
                    if (pageitem.events_after_loaded != null && pageitem.events_after_loaded.Any())
                    { 
                        StaticTool.do_thread_from_pool(() => { 
                            UI_INST.do_events(pageitem.events_after_loaded); 
                        }); 
                    }
                    // The handler removes itself on its first Rendering callback, so the presented
                    // notice fires once, on the frame after the change.
                    EventHandler wpfRendered = null;
                    wpfRendered = (object sender, EventArgs args) =>
                    {
                        CompositionTarget.Rendering -= wpfRendered;
                        WebView2Helper.NotifyUnderlyingPagePresented(pageitem.uicode);
                    };
                    CompositionTarget.Rendering += wpfRendered;
                }

            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so the returned task still completes
                // normally.
                Loger.error(ex);
            }

        }
    }
}
