/*
 * Moves the app's main visual tree between a full-screen host and a bordered normal window. It
 * keeps a second window, used as an overlay, lined up over whichever window hosts the UWP content,
 * and shows and hides the common pop-up. ToggleBorderStyle drives each mode switch: it moves the
 * root with MoveRootToHost, sizes the normal window, then calls do_set_uwp_content_win_loc. The
 * shared flag do_set_uwp_content_win_loc_go holds that repositioning off while a switch is half
 * done, and move, size and state events on the normal window run the same repositioning. The file
 * also records camera availability, shrinks one style page to 1x1, and signals or kills the
 * loading and message helper processes.
 */
using PhotoApp.Pages;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using msg.tool;

namespace PhotoApp
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Hides the common pop-up that holds fe and detaches fe. Key listening is turned back on
        /// first, before any UI work is queued. Outside UWP the hide animation and the teardown are
        /// queued as two separate begin_do_ui calls; in UWP the teardown runs at once with no
        /// animation.
        /// </summary>
        private void close_pop_common(FrameworkElement fe)
        {
            try
            {
                GlobalInfo.Instance.KeyListenGo = true;
                if (!GlobalInfo.IsUwp)
                {
                    StaticTool.begin_do_ui(this, () => {
                        try
                        {
                            // Horizontal taper over 500 ms with visible_after_event false, so the
                            // pop-up grid ends hidden rather than shown.
                            AnimationHelper.apply_animation_for_ui(new param_info()
                            {
                                animation_type = ShaderEffectType.taper_h,
                                animation_dur_millsec = 500,
                                visible_after_event = false
                            }, grid_pop_common);
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    });
                    StaticTool.begin_do_ui(this, () => {
                        try
                        {
                            // Another pop-up may have replaced fe in pop_common by the time this
                            // runs. The content is cleared and the grid collapsed only when fe is
                            // still the one shown, so closing an older pop-up does not wipe a
                            // newer one.
                            bool still_shown = pop_common.Content == fe;
                            if (still_shown)
                                pop_common.Content = null;
                            // Removal from pop_common_eles and SubscribeRemove happen even when fe
                            // is no longer shown, so a replaced pop-up is still detached from
                            // messaging.
                            pop_common_eles.Remove(fe);
                            if (fe is IMsgManager)
                                (fe as IMsgManager).SubscribeRemove();
                            if (still_shown)
                                this.grid_pop_common.Visibility = Visibility.Collapsed;
                            if (GlobalInfo.IsUwp)
                            {
                                StaticTool.do_ui(this, () => {
                                    winmain.gridroot.Visibility = Visibility.Collapsed;
                                    UI_INST_Uwp.curr_win_uwp.Show();
                                }, 100);
                            }
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    }, 1000);
                }
                else
                {
                    StaticTool.begin_do_ui(this, () => {
                        try
                        {
                            // The UWP path clears and collapses without the still-shown check,
                            // whatever element is currently in pop_common.
                            pop_common.Content = null;
                            pop_common_eles.Remove(fe);
                            if (fe is IMsgManager)
                                (fe as IMsgManager).SubscribeRemove();
                            this.grid_pop_common.Visibility = Visibility.Collapsed;
                            if (GlobalInfo.IsUwp)
                            {
                                // After a short do_ui step, the overlay's root is collapsed and
                                // the UWP window is shown again, returning input to the UWP
                                // content.
                                StaticTool.do_ui(this, () => {
                                    winmain.gridroot.Visibility = Visibility.Collapsed;
                                    UI_INST_Uwp.curr_win_uwp.Show();
                                }, 100);
                            }
                        }
                        catch (Exception e)
                        {
                            Loger.error(e);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Shows fe in the common pop-up, limiting the pop-up's wrapper to fe's own MaxHeight and
        /// MaxWidth. If fe implements IClose, its action_close is wired to close_pop_common with
        /// this same fe, so the element closes itself without knowing the host.
        /// </summary>
        private void show_pop_common(FrameworkElement fe)
        {
            try
            {
                wb_pop_common.MaxHeight = fe.MaxHeight;
                wb_pop_common.MaxWidth = fe.MaxWidth;
                pop_common.Content = fe;
                if (fe is IClose)
                {
                    (fe as IClose).action_close = () => {
                        close_pop_common(fe);
                    };
                }
                StaticTool.begin_do_ui(this, () => {
                    try
                    {
                        if (!GlobalInfo.IsUwp)
                        {
                            // Vertical taper over 500 ms with visible_after_event true, so the
                            // pop-up grid ends visible.
                            AnimationHelper.apply_animation_for_ui(new param_info()
                            {
                                animation_type = ShaderEffectType.taper_v,
                                visible_after_event = true,
                                animation_dur_millsec = 500
                            }, grid_pop_common);
                        }
                        else
                        {
                            StaticTool.do_ui(this, () => {
                                // In UWP the camera and test previews are hidden first, so only
                                // the pop-up appears on the overlay above the UWP content.
                                cv_camera.Visibility = Visibility.Collapsed;
                                wb_cv_test_pho.Visibility = Visibility.Collapsed;
                                wb_cv_test_live.Visibility = Visibility.Collapsed;
                                this.grid_pop_common.Visibility = Visibility.Collapsed;
                                // Passing null to BeginAnimation removes any opacity animation
                                // still running from an earlier show or close, so the new taper
                                // starts from a clean state.
                                this.grid_pop_common.BeginAnimation(UIElement.OpacityProperty, null);
                                // Aligns the overlay window to its current host before it is
                                // shown, so the pop-up appears over the right area.
                                do_set_uwp_content_win_loc();
                                winmain.Show();
                                winmain.gridroot.Visibility = Visibility.Visible;
                                // The taper (200 ms) and Activate are queued as further do_ui
                                // steps after Show, with arguments 100 and 200.
                                StaticTool.do_ui(this, () => {
                                    AnimationHelper.apply_animation_for_ui(new param_info()
                                    {
                                        animation_type = ShaderEffectType.taper_v,
                                        visible_after_event = true,
                                        animation_dur_millsec = 200
                                    }, grid_pop_common);
                                }, 100);
                                StaticTool.do_ui(this, () => {
                                    winmain.Activate();
                                }, 200);
                            }, 100);
                        }
                    }
                    catch (Exception e)
                    {
                        Loger.error(e);
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Hands a UWP element to the UWP window's own pop-up routine; failures are only logged.
        /// </summary>
        void show_pop_common_uwp(Windows.UI.Xaml.FrameworkElement fe)
        {
            try
            {


                UI_INST_Uwp.curr_win_uwp.show_pop_common_uwp(fe);
               
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

       

        /// <summary>
        /// Camera validity is rechecked on every notification, even with a null or empty param; the
        /// camera menu list is refreshed only when param has at least one entry.
        /// </summary>
        private void OnCameraListChanged(object[] param)
        {
            try
            {
                check_currcam_valid();
                if (param == null || param.Length == 0)
                    return;
                refresh_cam_lst();
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// Sets the live and photo camera status flags to whether a device in curr_camera_lst_dig
        /// has exactly the configured name. An empty list sets both to false; an exception, for
        /// example from a null list, is logged and leaves the flags unchanged.
        /// </summary>
        internal void check_currcam_valid()
        {
            try
            {
                try
                {
                    GlobalInfo.DeviceStatus_Camera_Live = GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.Instance.curr_localcfg.Camera_Live);
                    GlobalInfo.DeviceStatus_Camera_Pho = GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.Instance.curr_localcfg.Camera_Pho);
                }
                finally
                {
                }
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// Does nothing until menuCameraSet exists; otherwise the menu's async refresh is started
        /// on the UI thread.
        /// </summary>
        void refresh_cam_lst()
        {
            if (menuCameraSet == null)
                return;
            StaticTool.begin_do_ui(this, async () => {
                await menuCameraSet.refresh_cam_lst();
            });
        }


        /// <summary>
        /// Switches between full-screen and normal-window mode. The interlocked flag
        /// windowModeTransitioning lets only one switch run: a call while it is 1 logs and returns.
        /// The flag is reset to 0 in the finally of the queued UI action, so it clears after that
        /// work ends, even on an exception.
        /// </summary>
        void ToggleBorderStyle()
        {
            if (Interlocked.CompareExchange(ref windowModeTransitioning, 1, 0) != 0)
            {
                Loger.info("[WindowMode] 上一次窗口模式切换尚未完成，忽略重复操作");
                return;
            }

            StaticTool.begin_do_ui(this, () => {
                try
                {
                    // The screen under the mouse cursor is used later for the full-screen
                    // position; the normal-window size uses the screen that holds this window.
                    System.Windows.Forms.Screen curr_screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                    if (isFullScreen)
                    {
                    // The normal window is created only once and then reused. All three of its
                    // location, size and state events go to the same handler, which keeps the
                    // overlay aligned in UWP mode.
                    if (win_normal == null)
                    {
                        this.win_normal = new WinNormal();
                        win_normal.DataContext = winmain;
                        win_normal.LocationChanged += Win_normal_LocationChanged;
                        // 添加 SizeChanged 事件处理
                        win_normal.SizeChanged += Win_normal_LocationChanged;
                        win_normal.StateChanged += Win_normal_LocationChanged;
                    }


                    IntPtr handle = new WindowInteropHelper(this).Handle;
                    System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(handle);
                    int screenWidth = screen.Bounds.Width;
                    int screenHeight = screen.Bounds.Height;


                    // Turns the screen's size into the window's units. Example: a 1920x1080 screen
                    // with scaling 1.5 gives zoomFactor 0.667 and a default window of 640x360.
                    double zoomFactor = 1.0 / ScreenScalingHelper.GetMonitorScaling_Cursor();

                    double win_normal_wid = screenWidth * 0.5 * zoomFactor;
                    double win_normal_hei = screenHeight * 0.5 * zoomFactor;

                    // 构建工程比例窗口尺寸。横屏工作站在横屏工程下保持原有窗口；只有当前显示器
                    // 是横屏而工程是竖屏时，普通窗口才切换为竖版比例，避免非触屏调试需要滚动。
                    double designWidth = Convert.ToDouble(GlobalInfo.DefaultSolution?.solu?.width ?? 0);
                    double designHeight = Convert.ToDouble(GlobalInfo.DefaultSolution?.solu?.height ?? 0);
                    bool currentMonitorIsLandscape = screenWidth > screenHeight;
                    bool solutionIsVertical = !GlobalInfo.plat_is_screen_hor;
                    // Portrait sizing applies only when a landscape monitor runs a vertical
                    // solution; any other pairing keeps the half-screen default.
                    if (currentMonitorIsLandscape && solutionIsVertical)
                    {
                        double availableWidth = screen.WorkingArea.Width * zoomFactor;
                        double availableHeight = screen.WorkingArea.Height * zoomFactor;
                        // The 30 subtracted here is the same 30 added to the window height below,
                        // so the window with that extra height fits within 85% of the working
                        // area. Math.Max keeps both limits at least 1.
                        double maxContentHeight = Math.Max(1, availableHeight * 0.85 - 30);
                        double maxContentWidth = Math.Max(1, availableWidth * 0.9);
                        // Uses the solution's own width to height ratio only when both sizes are
                        // known and the design is taller than wide; otherwise 9:16.
                        double portraitRatio = designWidth > 0 && designHeight > designWidth
                            ? designWidth / designHeight
                            : (9.0 / 16.0);

                        // Height is maximized first, then width follows from the ratio; if that is
                        // too wide, width is clamped and height recomputed. Example: a 1920x1040
                        // working area at scale 1 gives maxContentHeight 854 and width 854 x
                        // 0.5625 = 480, well under 1728.
                        win_normal_hei = maxContentHeight;
                        win_normal_wid = win_normal_hei * portraitRatio;
                        if (win_normal_wid > maxContentWidth)
                        {
                            win_normal_wid = maxContentWidth;
                            win_normal_hei = win_normal_wid / portraitRatio;
                        }
                        Loger.info("[WindowMode] 横屏显示器使用竖版窗口。screen=" + screenWidth + "x" + screenHeight +
                                   "，design=" + designWidth + "x" + designHeight +
                                   "，window=" + win_normal_wid.ToString("0") + "x" + (win_normal_hei + 30).ToString("0"));
                    }

                    // Turned off so the location, size and state events raised while the window is
                    // resized and shown do not reposition the overlay against a half-moved host;
                    // it is turned on again below and the repositioning is called once.
                    do_set_uwp_content_win_loc_go = false;
                    if (!GlobalInfo.IsUwp)
                    {
                        win_normal.WindowState = WindowState.Normal;
                        win_normal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                        win_normal.Width = win_normal_wid;
                        win_normal.Height = win_normal_hei + 30;
                        // The root must be moved into the normal window before Show, so the window
                        // first appears with its content.
                        MoveRootToHost(win_normal, gridroot);
                        win_normal.Show();
                        // Hide is skipped when this is the normal window, which would otherwise
                        // hide the window just shown.
                        if (this != win_normal)
                            Hide();
                    }

                    else
                    {
                            win_normal.WindowState = WindowState.Normal;
                            win_normal.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                            win_normal.Width = win_normal_wid;
                            win_normal.Height = win_normal_hei + 30;

                            // The UWP root's current host is read before the move, because after
                            // MoveRootToHost the root's parent is the normal window.
                            Window parent = StaticTool.ParentWindow(UI_INST_Uwp.curr_win_uwp.gridroot);
                            MoveRootToHost(win_normal, UI_INST_Uwp.curr_win_uwp.gridroot);
                            win_normal.Show();
                            // The 1080x1920 clipped viewport is turned on only in the landscape
                            // monitor with vertical solution case; otherwise the inner canvas
                            // stretches.
                            set_uwp_portrait_window_viewport(currentMonitorIsLandscape && solutionIsVertical);
                            UI_INST_Uwp.curr_win_uwp.viewboxRoot.Width = win_normal_wid;
                            UI_INST_Uwp.curr_win_uwp.viewboxRoot.Height = win_normal_hei;
                            parent.Hide();

                            UI_INST_Uwp.curr_win_uwp.ShowInTaskbar = false;
                            winmain.ShowInTaskbar = true;
                    }


                    isFullScreen = false;
                    do_set_uwp_content_win_loc_go = true;
       
                        do_set_uwp_content_win_loc();

                    // Records the normal window's native handle as the active window for code that
                    // needs the current host.
                    curr_window_active_handle = new WindowInteropHelper(win_normal).Handle;



                }
                else
                {
                    // 切换到全屏
                    if (!GlobalInfo.IsUwp)
                    {
                            // The current host of gridroot, normally the normal window, is found
                            // before the root moves back so it can be hidden afterwards.
                            Window parent = StaticTool.ParentWindow(gridroot);
                            MoveRootToHost(this, gridroot);
                            this.Show();
                        // Places this window at the solution's left and top offset from the
                        // cursor's screen origin.
                        this.Left = (GlobalInfo.DefaultSolution.solu.left) + curr_screen.Bounds.Left;
                        this.Top = (GlobalInfo.DefaultSolution.solu.top) + curr_screen.Bounds.Top;
                        parent.Hide();
                    }
                    else
                    {
                            // The portrait viewport is turned off before the root returns to the
                            // UWP window, so the full-screen canvas stretches again.
                            set_uwp_portrait_window_viewport(false);
                            Window parent = StaticTool.ParentWindow(UI_INST_Uwp.curr_win_uwp.gridroot);
                            MoveRootToHost(UI_INST_Uwp.curr_win_uwp, UI_INST_Uwp.curr_win_uwp.gridroot);
                            UI_INST_Uwp.curr_win_uwp.Show();
                        place_uwp_window_fullscreen(curr_screen, parent);
                    }


                    // The mode flag flips only after the new host is shown; the overlay is then
                    // realigned with the flag turned on.
                    isFullScreen = true;
                    do_set_uwp_content_win_loc_go = true;
                    do_set_uwp_content_win_loc();
                    }
                }
                catch (Exception e)
                {
                    Loger.error(e);
                }
                finally
                {
                    Interlocked.Exchange(ref windowModeTransitioning, 0);
                }
            });
        }

        /// <summary>
        /// Makes target the content host of root. An element can be the content of one window only,
        /// so the old owner's content is cleared first, unless the old owner is target itself. Null
        /// arguments throw, a root already in place is left alone, and the check after the
        /// assignment throws if root did not end up as target's content.
        /// </summary>
        private static void MoveRootToHost(Window target, FrameworkElement root)
        {
            if (target == null || root == null)
                throw new InvalidOperationException("[WindowMode] 目标窗口或主视觉树为空");
            if (target.Content == root)
                return;

            Window oldOwner = StaticTool.ParentWindow(root);
            if (oldOwner != null && !ReferenceEquals(oldOwner, target))
                oldOwner.Content = null;
            target.Content = root;
            if (target.Content != root)
                throw new InvalidOperationException("[WindowMode] 主视觉树切换到目标窗口失败");
        }

        /// <summary>
        /// Switches the UWP inner canvas between a fixed portrait viewport and full stretch. It
        /// returns at once outside UWP or when the UWP window or either container grid is missing,
        /// and the change runs on the root grid's dispatcher.
        /// </summary>
        private void set_uwp_portrait_window_viewport(bool enable)
        {
            if (!GlobalInfo.IsUwp || UI_INST_Uwp.curr_win_uwp == null || UI_INST_Uwp.curr_win_uwp.gridContainerRoot == null || UI_INST_Uwp.curr_win_uwp.gridContainer == null) return;
            StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainerRoot, () => {
                Windows.UI.Xaml.Controls.Grid gridContainerRoot = UI_INST_Uwp.curr_win_uwp.gridContainerRoot;
                Windows.UI.Xaml.Controls.Grid gridContainer = UI_INST_Uwp.curr_win_uwp.gridContainer;
                if (enable)
                {
                    // The outer grid is fixed at 1080x1920 and clipped to that rectangle. The
                    // inner canvas is at least that size, or the fit-screen size if larger, and is
                    // centered, so a bigger canvas is cropped evenly on each side.
                    gridContainerRoot.Width = 1080;
                    gridContainerRoot.Height = 1920;
                    gridContainerRoot.Clip = new Windows.UI.Xaml.Media.RectangleGeometry
                    {
                        Rect = new Windows.Foundation.Rect(0, 0, 1080, 1920)
                    };
                    gridContainer.Width = Math.Max(1080, GlobalInfo.FitScreenScale_Size.Width);
                    gridContainer.Height = Math.Max(1920, GlobalInfo.FitScreenScale_Size.Height);
                    gridContainer.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                    gridContainer.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                    Loger.info("[WindowMode] 内部画布切换为居中竖版视口：viewport=1080x1920，canvas=" +
                               gridContainer.Width.ToString("0") + "x" + gridContainer.Height.ToString("0"));
                }
                else
                {
                    // NaN is XAML's Auto size, so both grids go back to sizing from their parent,
                    // with no clip and full stretch.
                    gridContainerRoot.Width = double.NaN;
                    gridContainerRoot.Height = double.NaN;
                    gridContainerRoot.Clip = null;
                    gridContainer.Width = double.NaN;
                    gridContainer.Height = double.NaN;
                    gridContainer.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                    gridContainer.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch;
                    Loger.info("[WindowMode] 内部画布恢复全屏视口");
                }
            }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
        }

        /// <summary>
        /// The UWP window full screen on curr_screen at the solution's offset (ToggleBorderStyle's full-screen branch
        /// and the start): parent, the window the root came from, is hidden before it shows.
        /// </summary>
        void place_uwp_window_fullscreen(System.Windows.Forms.Screen curr_screen, Window parent)
        {
            // Converts the target points from virtual-screen to physical coordinates across every
            // display, so placement is right on monitors with different scaling.
            global::DisplaySystem.DisplayInfo[] displays = global::DisplaySystem.GetAllDisplays();
            global::DisplaySystem.CoordinateTransformer transformer = new global::DisplaySystem.CoordinateTransformer(displays);

            System.Drawing.Point winmain_loc_phy = transformer.VirtualToPhysical(new System.Drawing.Point((int)(GlobalInfo.DefaultSolution.solu.left + curr_screen.Bounds.Left), (int)(GlobalInfo.DefaultSolution.solu.top + curr_screen.Bounds.Top)));
            // A second point at the centre of the screen, offset by the same solution offset, is
            // converted so the viewbox size can be worked out in physical units.
            System.Drawing.Point winmain_loc_phy_center = transformer.VirtualToPhysical(new System.Drawing.Point((int)(GlobalInfo.DefaultSolution.solu.left + curr_screen.Bounds.Left + curr_screen.Bounds.Width / 2), (int)(GlobalInfo.DefaultSolution.solu.top + curr_screen.Bounds.Top + curr_screen.Bounds.Height / 2)));
            // The state is set to Normal before Left and Top are changed, so the window moves to
            // the target screen before it is maximized there.
            UI_INST_Uwp.curr_win_uwp.WindowState = WindowState.Normal;
            UI_INST_Uwp.curr_win_uwp.Left = winmain_loc_phy.X;
            UI_INST_Uwp.curr_win_uwp.Top = winmain_loc_phy.Y;
            // Viewbox size is the corner-to-centre distance multiplied by StaticTool.RoundInt(2).
            UI_INST_Uwp.curr_win_uwp.viewboxRoot.Width = (winmain_loc_phy_center.X - winmain_loc_phy.X) * StaticTool.RoundInt(2);
            UI_INST_Uwp.curr_win_uwp.viewboxRoot.Height = (winmain_loc_phy_center.Y - winmain_loc_phy.Y) * StaticTool.RoundInt(2);

            // parent is null when called at start-up, so nothing is hidden then.
            parent?.Hide();
            UI_INST_Uwp.curr_win_uwp.Show();
            UI_INST_Uwp.curr_win_uwp.Activate();
            UI_INST_Uwp.curr_win_uwp.WindowState = WindowState.Maximized;
            // In full screen the UWP window takes the taskbar entry and the overlay window has
            // none.
            UI_INST_Uwp.curr_win_uwp.ShowInTaskbar = true;
            winmain.ShowInTaskbar = false;

            curr_window_active_handle = new WindowInteropHelper(UI_INST_Uwp.curr_win_uwp).Handle;
        }

        /// <summary>
        /// The start's placement of the UWP window (place_uwp_window_fullscreen) on the screen under the cursor; MainWindow
        /// then lies over it as its transparent overlay (do_set_uwp_content_win_loc), its content collapsed until a
        /// menu or pop-up shows.
        /// </summary>
        internal void show_uwp_fullscreen_under_overlay()
        {
            place_uwp_window_fullscreen(System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position), null);

            // Sets the mode and turns repositioning on before aligning the overlay, because
            // do_set_uwp_content_win_loc does nothing while its flag is off.
            isFullScreen = true;
            do_set_uwp_content_win_loc_go = true;
            do_set_uwp_content_win_loc();
            winmain.gridroot.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Aligns the overlay window winmain over the window that currently hosts the UWP root and
        /// sizes the UWP viewbox to match. Nothing happens while do_set_uwp_content_win_loc_go is
        /// false. The inline case applies only when the root is in the normal window and that
        /// window is visible; every other case is treated as full screen over the UWP window.
        /// </summary>
        void do_set_uwp_content_win_loc()
        {
            if (!do_set_uwp_content_win_loc_go)
                return;
            System.Windows.Controls.Grid uwpRoot = UI_INST_Uwp.curr_win_uwp?.gridroot;
            Window w = uwpRoot != null ? StaticTool.ParentWindow(uwpRoot) : null;
            bool isInline = win_normal != null && w == win_normal && win_normal.Visibility == Visibility.Visible;

            if (!isInline)
            {
                // 全屏模式
                Rect atualRect = GetWindowActualRect(UI_INST_Uwp.curr_win_uwp);
                // Making the UWP window the owner keeps winmain above it; winmain then takes the
                // host's full rectangle in logical units.
                winmain.Owner = UI_INST_Uwp.curr_win_uwp;
                winmain.Left = atualRect.Left;
                winmain.Top = atualRect.Top;
                winmain.Width = atualRect.Width;
                winmain.Height = atualRect.Height;


                    winmain.ShowInTaskbar = false;
                    UI_INST_Uwp.curr_win_uwp.ShowInTaskbar = true;
                    if (win_normal != null) win_normal.ShowInTaskbar = false;
                }
            else
            {
                // 嵌入模式 - 计算客户区坐标

                // 获取DPI
                PresentationSource source = PresentationSource.FromVisual(this);
                double dpiY = 96;

                if (source != null)
                {
                    // M22 is the vertical device scale of this window, so dpiY is 96 times the
                    // scaling, for example 144 at 150%.
                    dpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
                }

                // 将逻辑单位转换为物理像素
                // 1. 获取标题栏高度（Windows标题栏高度）
                double captionHeight = SystemParameters.CaptionHeight * (dpiY / 96.0);

                // Overlay inset inside the host frame: 10 on the left, right and bottom, and the
                // caption height on top. Example: host 100,100 sized 500x900 with a caption of 23
                // gives the overlay 110,123 sized 480x867. Math.Max keeps the size from going
                // negative on a tiny window.
                int borderThickness = 10; // 边框宽度(嗯，缺省的windows边框宽度一点点，所以写死一个更大的)

                Rect atualRect = GetWindowActualRect(win_normal);
                winmain.Owner = win_normal;
                winmain.Left = atualRect.Left + borderThickness;
                winmain.Top = atualRect.Top + captionHeight;
                winmain.Width = Math.Max(0, atualRect.Width - borderThickness * 2);
                winmain.Height = Math.Max(0, atualRect.Height - captionHeight - borderThickness);
                winmain.ShowInTaskbar = false;
                UI_INST_Uwp.curr_win_uwp.ShowInTaskbar = false;
                if (win_normal != null) win_normal.ShowInTaskbar = true;
            }

            // The viewbox is resized on its own dispatcher to the overlay's new width and height,
            // so the UWP content scales to the visible area.
            if (UI_INST_Uwp.curr_win_uwp.viewboxRoot != null)
            {
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () => {
                    UI_INST_Uwp.curr_win_uwp.viewboxRoot.Width =winmain.Width;
                    UI_INST_Uwp.curr_win_uwp.viewboxRoot.Height = winmain.Height;
                }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
            }
        }



        /// <summary>
        /// Realigns the overlay, then forces a layout pass on winmain so its contents use the new
        /// size at once.
        /// </summary>
        internal void SyncWebOverlayToActiveHost()
        {
            do_set_uwp_content_win_loc();
            winmain?.UpdateLayout();
        }
        /// <summary>
        /// Brings the window hosting the main content back to the front after the web overlay
        /// closes. In UWP the current parent of the UWP root is preferred; otherwise, or as a
        /// fallback, isFullScreen chooses between the full-screen window and the normal window. A
        /// missing host is logged and nothing else happens; errors are logged.
        /// </summary>
        internal void RestoreUnderlyingWindowAfterWebOverlay()
        {
            try
            {
                Window host = null;
                if (GlobalInfo.IsUwp)
                {
                    System.Windows.Controls.Grid uwpRoot = UI_INST_Uwp.curr_win_uwp?.gridroot;
                    Window parent = uwpRoot != null ? StaticTool.ParentWindow(uwpRoot) : null;
                    host = parent ?? (isFullScreen ? UI_INST_Uwp.curr_win_uwp : win_normal);
                }
                else
                {
                    host = isFullScreen ? this : win_normal;
                }
                if (host == null)
                {
                    Loger.info("[WebView2] 鉴权层关闭后未找到业务页面宿主窗口");
                    return;
                }
                // A minimized window is restored first; Show and Activate alone would leave it
                // minimized.
                if (host.WindowState == WindowState.Minimized)
                    host.WindowState = WindowState.Normal;
                host.Show();
                host.Activate();
                host.Focus();
                IntPtr hwnd = new WindowInteropHelper(host).Handle;
                // The native handle is zero when the window has no native window yet, so the
                // foreground call is skipped then.
                if (hwnd != IntPtr.Zero)
                    SetForegroundWindow(hwnd);
                Loger.info("[WebView2] 鉴权层关闭后已恢复业务窗口前台。host=" + host.GetType().Name + "，active=" + host.IsActive);
            }
            catch (Exception ex)
            {
                Loger.error("[WebView2] 鉴权层关闭后恢复业务窗口失败: " + ex);
            }
        }
        /// <summary>
        /// Reads a window's outer bounds from Win32 in physical pixels and divides by the window's
        /// DPI scale to get logical units. Example: 300,150 sized 1500x900 at 150% (dpi 144) gives
        /// 200,100 sized 1000x600. Without a presentation source the scale is taken as 1; if the
        /// Win32 call fails, Rect.Empty is returned.
        /// </summary>
        public Rect GetWindowActualRect(Window window)
        {
            var hwnd = new WindowInteropHelper(window).Handle;

            if (GetWindowRect(hwnd, out RECT win32Rect))
            {
                // 获取当前显示器的DPI
                PresentationSource source = PresentationSource.FromVisual(window);
                double dpiX = 96, dpiY = 96;

                if (source != null)
                {
                    dpiX *= source.CompositionTarget.TransformToDevice.M11;
                    dpiY *= source.CompositionTarget.TransformToDevice.M22;
                }

                // 将物理像素转换为逻辑单位（96DPI基准）
                return new Rect(
                    win32Rect.Left * 96 / dpiX,
                    win32Rect.Top * 96 / dpiY,
                    (win32Rect.Right - win32Rect.Left) * 96 / dpiX,
                    (win32Rect.Bottom - win32Rect.Top) * 96 / dpiY
                );
            }
            return Rect.Empty;
        }

        /// <summary>
        /// Handles move, resize and state changes of the normal window. Outside UWP it does
        /// nothing. In UWP the overlay is realigned at once and again through do_ui with 50, 100
        /// and 200, so the alignment is recomputed after the event as well as during it.
        /// </summary>
        private void Win_normal_LocationChanged(object sender, EventArgs e)
        {
            if (GlobalInfo.IsUwp)
            {
                do_set_uwp_content_win_loc();
                StaticTool.do_ui(this, do_set_uwp_content_win_loc, 50);
                StaticTool.do_ui(this, do_set_uwp_content_win_loc, 100);
                StaticTool.do_ui(this, do_set_uwp_content_win_loc, 200);
            }
        }

        /// <summary>
        /// Shows the background control and collapses the photo control.
        /// </summary>
        void close_uc_pho()
        {
            //关闭摄影功能
            cc_bg.Visibility = Visibility.Visible;
            cc_pho.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Changes the style-selection page only when the server reports exactly one valid style
        /// and the flag file cache-cfg\skip.style.1 under the app folder exists and holds "1" after
        /// trimming. A missing file counts as not set; an error reading the file is not caught
        /// here.
        /// </summary>
        void CheckSingleStyle(List<uiitem_base> items)
        {
            int validStyleCount = ServerVersionHelper.get_all_validstyle_count();
            bool isSingleStyle = (validStyleCount == 1);                                         // 获取检验style count以判断是否是单模版方案
            bool isSkipStyleFlagIsValid = true;
            string skipStyleFlagFile = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\skip.style.1";
            isSkipStyleFlagIsValid = File.Exists(skipStyleFlagFile) && File.ReadAllText(skipStyleFlagFile).Trim() == "1";
            if (isSingleStyle && isSkipStyleFlagIsValid)
            {
                // 设置 ai1_page_style
                var uiCodes = new[] { "ai1-page_slt_comic_style" };
                foreach (var code in uiCodes)
                {
                    var item = items.FirstOrDefault(a => a.uicode == code);
                    if (item != null)
                    {
                        // The page keeps its uicode but gets a fixed 1x1 size with both fit
                        // scalings off, so it takes no visible space.
                        item.fit_to_screen_scl = false;
                        item.fit_to_parent_scl = false;
                        item.width = 1;
                        item.height = 1;
                    }
                }
            }
        }


        #region popcommon

        /// <summary>
        /// Sends a loading percentage to the loading process over the pipe, formatted with six
        /// decimals, for example 0.5 becomes "0.500000". Returns false when no loading process is
        /// tracked or sending throws, and true otherwise.
        /// </summary>
        private bool progress_goto(double pct)
        {
            try
            {

                if (process_going == null) return false;
                PipeMessageService.SendMessage_Loading(pct.ToString("0.000000"));
                return true;
            }
            catch (Exception e)
            {
                Loger.error(e);
                return false;
            }
        }

        /// <summary>
        /// Kills the tracked loading process and clears the reference so later progress calls
        /// return false; a failed kill is logged and the reference is kept.
        /// </summary>
        private void progress_close()
        {
            try
            {
                if (process_going != null)
                {

                    process_going.Kill();
                    process_going = null;
                }

            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// Kills every process named pname_loading, not only the tracked one; each failure, for
        /// example a process that has already exited, is ignored so the rest are still tried.
        /// </summary>
        internal void close_loading_all()
        {
            foreach (var process in Process.GetProcessesByName(pname_loading))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception) { }
            }
        }
        [DllImport("kernel32.dll", EntryPoint = "GetProcessId")]
        private static extern int get_process_id_of_handle(IntPtr handle);
        void close_loading_one()
        {
            // GetProcessId returns 0 when the stored handle is not valid, and the check below then
            // kills nothing.
            int loading_id = get_process_id_of_handle(process_loading);
            foreach (var process in Process.GetProcessesByName(pname_loading))
            {
                try
                {
                    // Only the process whose id matches the stored loading handle is killed.
                    // Errors, including access denied when reading the process, are ignored.
                    if (loading_id == 0 || process.Id != loading_id) continue;
                    process.Kill();
                }
                catch (Exception) { }
            }
        }
        /// <summary>
        /// Kills every process named pname_msg, ignoring a failure on any single process.
        /// </summary>
        void close_msg_all()
        {
            foreach (var process in Process.GetProcessesByName(pname_msg))
            {
                try
                {
                    process.Kill();
                }
                catch (Exception) { }
            }
        }
        #endregion


    }
}
