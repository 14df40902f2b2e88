/*
 * Hosts a UWP XAML tree inside a WPF window through WindowsXamlHost and routes pointer input from
 * that tree into the app's MsgManager bus. init builds the layers (background, scaled content, a
 * shared popup layer and two transparent gesture overlays) and subscribes this window to mouse and
 * gesture messages. Pointer events on the root grid republish MouseDn, MouseMove and MouseUp,
 * which return to the OnMouse handlers that feed the print animations. Scale/rotate and drag
 * gestures start from published messages, show an overlay canvas, and publish results measured
 * from the press point until release. A one-second timer compares the clock with a shared deadline
 * to enter standby once, and pointer activity pushes that deadline forward.
 */
using System.Windows;
using Windows.UI.Xaml.Controls;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using System.Windows.Interop;
using Windows.UI;
using Windows.UI.Xaml.Media;

using System.Drawing;
using PhotoApp.Enums;
using System;
using System.Linq;
using PhotoApp.Models;
using Windows.Graphics.Display;
using System.Windows.Forms;
using Windows.Foundation;
using Windows.UI.Xaml.Shapes;
using System.Threading;
using static System.GlobalInfo;
using System.Collections.Generic;
using System.Timers;
using static System.StaticTool;
using static System.ImgHelper;
using static System.UI_INST;
using static System.Windows.Forms.Screen;
using System.Runtime.InteropServices;

namespace PhotoApp
{
    /// <summary>
    /// WinUwpHist.xaml 的交互逻辑
    /// </summary>
    public partial class WinUwpHist : Window
    {
        /// <summary>
        /// Used with SendMessage below: releasing the mouse capture held by the hosted content,
        /// then posting a non-client button-down on the caption, lets Windows run its own
        /// window-move loop.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();

        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);


        /// <summary>
        /// Standby polling timer; created once in WinUwpHist_Loaded, guarded by the null check
        /// there.
        /// </summary>
        private System.Timers.Timer timer = null;
        /// <summary>
        /// Standby delay in seconds. It stays -1 until Loaded reads the config, and any value of
        /// zero or below is replaced there by 5.
        /// </summary>
        public static int time_into_sleep_interval_sec = -1;
        /// <summary>
        /// Moment at which standby starts. DateTime.MaxValue means "never", so the timer cannot
        /// trigger before the first real deadline is set.
        /// </summary>
        public static DateTime time_into_sleep = DateTime.MaxValue;

        /// <summary>
        /// True between the standby start message and the next stop_sleep call. It lets the timer
        /// publish the start message once per idle period instead of every second.
        /// </summary>
        public static bool sleepmode = false;
        /// <summary>
        /// Milliseconds. Two presses closer together than this count as a double-click in both
        /// win_MouseLeftButtonDown and win_PreviewMouseDown.
        /// </summary>
        const double DOUBLE_CLICK_TIME = 300; // 双击的时间间隔阈值
        public Action DoDoubleClickWinHeader = null;

        //窗口移动 因为会被canvas大背景挡住 所以需要传递过去移动 所以要一层一层
        const int WM_NCLBUTTONDOWN = 0xA1;
        /// <summary>
        /// Hit-test code for the title bar. Sent with WM_NCLBUTTONDOWN, it makes Windows treat the
        /// press as a caption drag.
        /// </summary>
        const int HT_CAPTION = 0x2;

        Canvas canvasRoot = null;
        public WindowsXamlHost host = null;

        /// <summary>
        /// instance is set right after InitializeComponent. The visual tree is not built here: a
        /// caller must invoke init before the overlays and popup fields are used.
        /// </summary>
        public WinUwpHist()
        {
            InitializeComponent();
            instance = this;

            this.Loaded += WinUwpHist_Loaded;
        }

        /// <summary>
        /// The first Loaded starts standby tracking; later Loaded events find the timer already set
        /// and do nothing.
        /// </summary>
        private void WinUwpHist_Loaded(object sender, RoutedEventArgs e)
        {
            if (timer == null)
            {
                // The lambda reads the static interval when it runs, not when it is scheduled.
                // Until it runs, time_into_sleep stays MaxValue and the timer cannot fire standby.
                StaticTool.do_thread_action(this, () =>
                {
                    time_into_sleep = DateTime.Now.AddSeconds(time_into_sleep_interval_sec);
                }, 2000);

                timer = new System.Timers.Timer(1000); // 设置1秒间隔
                timer.AutoReset = true;
                // System.Timers.Timer has no SynchronizingObject here, so Elapsed runs on a
                // thread-pool thread. The handler only reads and writes the static fields and
                // publishes a message.
                timer.Elapsed += (a, b) =>
                {
                    if (DateTime.Now >= time_into_sleep)
                    {
                        // Without this flag, every tick past the deadline would publish the start
                        // message again.
                        if (!sleepmode)
                        {
                            sleepmode = true;
                            MsgManager.PublishMsgToSubscriber_NoWait("standby-screen-mode-start");
                        }
                    }
                };
                timer.Start();

                // 在需要修改任务延迟时间时调用
                var cfg = LocalCfgGetter.GetCfg_Lock(file_localset_lock);
                if (cfg != null)
                    time_into_sleep_interval_sec = cfg.standby_wait_sec;
                if (time_into_sleep_interval_sec <= 0)
                    time_into_sleep_interval_sec = 5;
            }
        }

        /// <summary>
        /// Called from most pointer handlers. It moves the deadline to now plus the interval,
        /// clears sleepmode and publishes the stop message on every call, whether or not standby
        /// was active.
        /// </summary>
        private void stop_sleep()
        {
            // A window that is not Visible neither extends the deadline nor publishes the stop
            // message, so input arriving while it is hidden leaves the standby state alone.
            if (this.Visibility != Visibility.Visible)
                return;
            // 在需要修改任务延迟时间时调用
            time_into_sleep = DateTime.Now.AddSeconds(time_into_sleep_interval_sec);
            sleepmode = false;
            MsgManager.PublishMsgToSubscriber_NoWait("standby-screen-mode-stop");
        }

        /// <summary>
        /// Layers created by init: viewboxRootContainer holds gridContainerBg behind viewboxRoot,
        /// and viewboxRoot scales gridContainerRoot, which stacks gridContainer, the popup layer
        /// and both gesture overlays in that order.
        /// </summary>
        public Grid viewboxRootContainer = null;
        public Grid gridContainerBg = null;
        internal Viewbox viewboxRoot = null;
        internal Grid gridContainerRoot = null;
        public Grid gridContainer = null;


        /// <summary>
        /// Shared popup layer: a dimming border plus a Viewbox around pop_common, whose Content is
        /// the popup element currently shown.
        /// </summary>
        internal Grid grid_pop_common = null;
        ContentControl pop_common = null;
        Viewbox wb_pop_common = null;


        /// <summary>
        /// 设置内容大小 需要在InitializeComponent(); 之后调用
        /// </summary>
        public void SetContentSize(double width, double height)
        {
            this.Width = width;
            this.Height = height;
        }

        /// <summary>
        /// Cancels every close request, so Close() or the title-bar close button leaves the window
        /// open and the static instance still valid.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// 手势缩放/旋转控制
        /// </summary>
        internal Canvas grid_mouse_assit = null;
        internal Canvas grid_mouse_assit_drag = null;

        /// <summary>
        /// Shared by the scale/rotate and the drag gestures. Start handlers set it, move handlers
        /// ignore input while it is false, and release or stop handlers clear it.
        /// </summary>
        bool mouse_assist_going = false;
        /// <summary>
        /// Gesture state captured at press time: the target's center and the press point in overlay
        /// coordinates, plus the press distance and angle that later moves are compared against.
        /// </summary>
        System.Windows.Point pt_source_center = new System.Windows.Point();
        double dist_before_dn = 0;
        System.Windows.Shapes.Ellipse ell_moving = null;
        double ag_before_dn = 0;
        Windows.Foundation.Point pt_mouse_dn = new Windows.Foundation.Point();

        /// <summary>
        /// Each call adds another set of subscriptions, so the handlers run once per call made.
        /// </summary>
        void init_events()
        {
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStart, OnMouseActionStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStop, OnMouseActionStop);

            MsgManager.SubscribeAdd(PubMsgType.MouseDragStart, OnMouseDragStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseDragStop, OnMouseDragStop);

            MsgManager.SubscribeAdd(PubMsgType.MouseMove, OnMouseMove);
            MsgManager.SubscribeAdd(PubMsgType.MouseDn, OnMouseDn);
            MsgManager.SubscribeAdd(PubMsgType.MouseUp, OnMouseUp);

        }

        /// <summary>
        /// Later children of a Grid draw above earlier ones, so the order of Children.Add below
        /// decides stacking: when visible, the gesture overlays cover the popup layer, and the
        /// popup layer covers gridContainer.
        /// </summary>
        public void init(double content_show_max_wd, double content_show_max_ht)
        {
            init_events();

            host = new WindowsXamlHost();

            // The XAML tree only appears once the host is placed in the WPF grid from the XAML
            // file.
            gridroot.Children.Add(host);


            viewboxRootContainer = new Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            host.Child = viewboxRootContainer;

            gridContainerBg = new Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,

            };
            viewboxRootContainer.Children.Add(gridContainerBg);
            viewboxRoot = new Viewbox()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            viewboxRootContainer.Children.Add(viewboxRoot);

            gridContainerRoot = new Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            viewboxRoot.Child = gridContainerRoot;

            gridContainer = new Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            gridContainerRoot.Children.Add(gridContainer);


            grid_pop_common = new Grid()
            {
                Visibility = Windows.UI.Xaml.Visibility.Collapsed
            };
            gridContainerRoot.Children.Add(grid_pop_common);

            //弹出公用 背景 遮罩
            Border border = new Border()
            {
                Background = StaticToolUwp.ToBrush_Uwp("153,24,36,51"),
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            grid_pop_common.Children.Add(border);
            // A press on the dim mask around a popup closes whatever popup pop_common is showing
            // at that moment.
            border.PointerPressed += cv_camera_container_MouseLeftButtonDown23;

            //弹出公用 内容面板
            wb_pop_common = new Viewbox();
            pop_common = new ContentControl()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
            };
            wb_pop_common.Child = pop_common;
            grid_pop_common.Children.Add(wb_pop_common);

            grid_mouse_assit = new Canvas()
            {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed
            };
            gridContainerRoot.Children.Add(grid_mouse_assit);
            grid_mouse_assit.PointerMoved += grid_mouse_assit_MouseMove;
            grid_mouse_assit.PointerReleased += grid_mouse_assit_MouseUp;

            grid_mouse_assit_drag = new Canvas()
            {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed
            };
            gridContainerRoot.Children.Add(grid_mouse_assit_drag);
            grid_mouse_assit_drag.PointerMoved += grid_mouse_assit_MouseMove2;
            grid_mouse_assit_drag.PointerReleased += grid_mouse_assit_MouseUp2;

            // The compositor taken from viewboxRoot's visual is handed to AnimationHelper_Uwp, so
            // animations run on this hosted tree's compositor.
            AnimationHelper_Uwp.Compositor = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(viewboxRoot).Compositor;

            // Every press, move and release on the content root is republished with coordinates
            // relative to grid_mouse_assit_drag, giving all subscribers one coordinate space.
            gridContainerRoot.PointerPressed += win_PreviewMouseDown;
            gridContainerRoot.PointerReleased += win_PreviewMouseUp;
            gridContainerRoot.PointerMoved += win_PreviewMouseMove;
        }

        private void cv_camera_container_MouseLeftButtonDown23(object sender, object e)
        {
            stop_sleep();
            close_pop_common(pop_common.Content as Windows.UI.Xaml.FrameworkElement);
        }

        /// <summary>
        /// Closing happens in two queued UI steps: first the 500 ms hide animation on the popup
        /// layer, then the cleanup step passed 1000.
        /// </summary>
        void close_pop_common(Windows.UI.Xaml.FrameworkElement fe)
        {
            try
            {
                // Key listening is switched back on before the popup is gone.
                GlobalInfo.KeyListenGo = true;

                StaticTool.begin_do_ui(this.gridContainer, () =>
                {
                    try
                    {
                        AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info()
                        {
                            do_event = eventtype.do_animation,
                            do_event_param = new param_info()
                            {
                                animation_type = ShaderEffectType.localanimationbase_za_hidetophalfleft,
                                animation_dur_millsec = 500,
                                visible_after_event = false
                            }
                        }, this.grid_pop_common, null);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });

                StaticTool.begin_do_ui(this.gridContainer, () =>
                {
                    try
                    {
                        // If another popup replaced fe in the meantime, only fe's bookkeeping is
                        // removed, and the newer content and the visible layer are left in place.
                        bool still_shown = pop_common.Content == fe;
                        if (still_shown) pop_common.Content = null;

                        MainWindow.winmain.pop_common_eles_uwp.Remove(fe);

                        // Popups that implement IMsgManager drop their bus subscriptions here, so
                        // a closed popup no longer reacts to messages.
                        if (fe is IMsgManager)
                        {
                            (fe as IMsgManager).SubscribeRemove();
                        }

                        if (still_shown) grid_pop_common.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 1000);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Transforming the origin (0,0) yields the top-left corner of sourceElement in
        /// relativeToElement's coordinates.
        /// </summary>
        System.Windows.Point GetRelativePosition(System.Windows.UIElement sourceElement, System.Windows.UIElement relativeToElement)
        {
            var transform = sourceElement.TransformToVisual(relativeToElement);
            // 获取变换后的坐标  
            System.Windows.Point topLeftPoint = transform.Transform(new System.Windows.Point(0, 0));
            return topLeftPoint;
        }
        Windows.UI.Xaml.FrameworkElement fe_mouse_action = null;

        /// <summary>
        /// ps[0] is the element to scale or rotate, ps[1] the element whose rendered bounds give
        /// the pivot, and ps[2] optional pointer args. If ps[2] is not pointer args, the previous
        /// pt_mouse_dn is kept.
        /// </summary>
        private void OnMouseActionStart(object[] ps)
        {
            try
            {
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                var rt = ps[1] as Windows.UI.Xaml.UIElement;
                if (ps[2] is Windows.UI.Xaml.Input.PointerRoutedEventArgs)
                {
                    var e = ps[2] as Windows.UI.Xaml.Input.PointerRoutedEventArgs;
                    var pt = e.GetCurrentPoint(grid_mouse_assit).Position;
                    pt_mouse_dn = pt;
                }


                Windows.Foundation.Rect elementBounds;
                // Maps the whole rendered rectangle of rt into overlay coordinates. Example:
                // bounds of (100,50) with size 200x100 give the center (200,100).
                var gt = (rt as Windows.UI.Xaml.FrameworkElement).TransformToVisual(grid_mouse_assit);
                var pto = gt.TransformBounds(new Windows.Foundation.Rect(0, 0, rt.RenderSize.Width, rt.RenderSize.Height));

                elementBounds = pto;
                var x_sourc_center = elementBounds.X + elementBounds.Width / 2;
                var y_sourc_center = elementBounds.Y + elementBounds.Height / 2;

                pt_source_center = new System.Windows.Point(x_sourc_center, y_sourc_center);
                // Baseline distance from the pivot to the press point, with both points rounded to
                // whole pixels. A press exactly on the pivot can give 0, and the ratio in the move
                // handler then becomes infinite or NaN, since double division does not throw.
                dist_before_dn = ptDist(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()), new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()));

                // The third point has the press X and the pivot Y, so the angle is measured
                // against a horizontal line through the pivot.
                ag_before_dn = LineAngle(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_source_center.Y.RoundInt()));

                // Clearing the canvas removes the marker left by the previous gesture. The local
                // ell_moving below shadows the field of the same name, which stays unchanged.
                grid_mouse_assit.Children.Clear();
                var ell_moving = new Ellipse()
                {
                    Width = 9,
                    Height = 9,
                    Stroke = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 84, 166)),
                    StrokeThickness = 3
                };
                // Centers the 9x9 pivot marker: with a pivot at (200,100), its top-left is
                // (195.5,95.5).
                Windows.UI.Xaml.Controls.Canvas.SetLeft(ell_moving, pt_source_center.X - ell_moving.Width / 2);
                Windows.UI.Xaml.Controls.Canvas.SetTop(ell_moving, pt_source_center.Y - ell_moving.Height / 2);
                grid_mouse_assit.Children.Add(ell_moving);


                grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Visible;
                mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void OnMouseActionStop(object[] ps)
        {
            mouse_assist_going = false;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        /// <summary>
        /// In test mode, moves are ignored outside a gesture and marked handled during one.
        /// Otherwise the event keeps routing and only the overload checks the flag.
        /// </summary>
        private void grid_mouse_assit_MouseMove(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            if (GlobalInfo.IsTestMode)
            {
                if (!mouse_assist_going) return;
                e.Handled = true;
            }

            grid_mouse_assit_MouseMove(e.GetCurrentPoint(grid_mouse_assit).Position);

        }

        private void grid_mouse_assit_MouseMove(Windows.Foundation.Point pt)
        {
            try
            {
                if (!mouse_assist_going) return;

                var pt_mouse_up = pt;
                var dist_after = ptDist(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()), new System.Drawing.Point(pt_mouse_up.X.RoundInt(), pt_mouse_up.Y.RoundInt()));
                // Scale relative to the press. Example: if ptDist gives 100 at press and 150 now,
                // 1.5 is published.
                var scal_cus = dist_after / dist_before_dn; //distAfter / distBefore

                // Angle at the pivot between the press point and the current point, both rounded.
                // It is published with the scale and the target element for subscribers to apply.
                var ag_after = LineAngle(new System.Drawing.Point(pt_source_center.X.RoundInt(), pt_source_center.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_dn.X.RoundInt(), pt_mouse_dn.Y.RoundInt()),
                    new System.Drawing.Point(pt_mouse_up.X.RoundInt(), pt_mouse_up.Y.RoundInt()));
                MsgManager.PublishMsg(PubMsgType.MouseScaleRotate_ResultChanged, fe_mouse_action, scal_cus, ag_after);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Release ends the gesture locally by hiding the overlay and clearing the flag. No stop
        /// message is published.
        /// </summary>
        private void grid_mouse_assit_MouseUp(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        /// <summary>
        /// Performs the same reset as grid_mouse_assit_MouseUp, for a WPF stylus release.
        /// </summary>
        private void grid_mouse_assit_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        private void grid_mouse_assit_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        /// <summary>
        /// ps[0] is the element to drag and ps[1] optional pointer args. The press point is read in
        /// drag-overlay coordinates, the same space the move handler uses, so deltas stay
        /// consistent.
        /// </summary>
        private void OnMouseDragStart(object[] ps)
        {
            try
            {
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                if (ps[1] is Windows.UI.Xaml.Input.PointerRoutedEventArgs)
                {
                    var e = ps[1] as Windows.UI.Xaml.Input.PointerRoutedEventArgs;
                    var pt = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                    pt_mouse_dn = pt;
                }

                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Visible;
                mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Handles the MouseMove messages this window publishes in win_PreviewMouseMove. The casts
        /// expect doubles at ps[1] and ps[2], in drag-overlay coordinates.
        /// </summary>
        private void OnMouseMove(object[] ps)
        {
            stop_sleep();
            double x = (double)ps[1];
            double y = (double)ps[2];
            // Every print animation registered in item_printani_dict receives the raw position.
            // OnMouseDn and OnMouseUp below follow the same pattern.
            foreach (var ani in UI_INST_Uwp.item_printani_dict.Values)
            {
                ani.do_mousemove(x, y);
            }
        }

        private void OnMouseDn(object[] ps)
        {
            stop_sleep();
            double x = (double)ps[1];
            double y = (double)ps[2];
            foreach (var ani in UI_INST_Uwp.item_printani_dict.Values)
            {
                ani.do_mousedn(x, y);
            }
        }

        private void OnMouseUp(object[] ps)
        {
            stop_sleep();
            double x = (double)ps[1];
            double y = (double)ps[2];
            foreach (var ani in UI_INST_Uwp.item_printani_dict.Values)
            {
                ani.do_mouseup(x, y);
            }
        }

        /// <summary>
        /// Ending a drag counts as activity, so it resets standby before hiding the overlay.
        /// </summary>
        private void OnMouseDragStop(object[] ps)
        {
            stop_sleep();
            mouse_assist_going = false;
            grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        private void grid_mouse_assit_MouseMove2(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            stop_sleep();
            try
            {
                if (!mouse_assist_going) return;
                e.Handled = true;
                var pt_mouse_up = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                // Publishes the offset from the press and the absolute position. Example: press at
                // (100,40) and pointer at (130,25) give dx 30, dy -15, x 130, y 25.
                MsgManager.PublishMsg(PubMsgType.MouseDrag_ResultChanged, fe_mouse_action, pt_mouse_up.X - pt_mouse_dn.X, pt_mouse_up.Y - pt_mouse_dn.Y, pt_mouse_up.X, pt_mouse_up.Y);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void grid_mouse_assit_MouseUp2(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            stop_sleep();
            try
            {
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mouse_assist_going = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Performs the same reset as grid_mouse_assit_MouseUp2, for a WPF stylus release,
        /// including the standby reset.
        /// </summary>
        private void grid_mouse_assit_drag_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            stop_sleep();
            try
            {
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mouse_assist_going = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void grid_mouse_assit_drag_StylusUp(object sender, System.Windows.Input.StylusEventArgs e)
        {
            stop_sleep();
            try
            {
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mouse_assist_going = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        DateTime dt_last_win_mousedown = DateTime.MinValue;

        /// <summary>
        /// Measures the time from the previous press. Two presses within DOUBLE_CLICK_TIME in the
        /// top 50 px move the window to the DefaultSolution offsets on the screen under the cursor.
        /// </summary>
        private void win_MouseLeftButtonDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            stop_sleep();
            var timeSinceLastClick = (DateTime.Now - dt_last_win_mousedown).TotalMilliseconds; // 计算自上次点击以来的时间间隔
            dt_last_win_mousedown = DateTime.Now;

            if (timeSinceLastClick < DOUBLE_CLICK_TIME && e.GetCurrentPoint(gridContainerRoot).Position.Y < 50)
            {
                Screen now_screen = Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                Left = GlobalInfo.DefaultSolution.solu.left + now_screen.Bounds.Left;
                Top = GlobalInfo.DefaultSolution.solu.top + now_screen.Bounds.Top;
            }
            else
            {
                // Dragging is allowed only while GlobalInfo.is_lock_open is true. y2top is the Y
                // minus 50, so any press with Y below 100 starts DragMove.
                if (!GlobalInfo.is_lock_open)
                    return;
                double pos_cur_y = e.GetCurrentPoint(gridContainerRoot).Position.Y;
                double y2top = pos_cur_y - 50;
                if (y2top < 50)//上沿 - 且应用UWP以后,获取第2个鼠标左键原始坐标 不准了
                {
                    try
                    {
                        // WPF's DragMove throws when the left button is no longer down, and that
                        // exception is swallowed here.
                        DragMove();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Set on press and cleared on release. Nothing in this file reads it.
        /// </summary>
        bool gridContainerRoot_is_mouse_down = false;

        private void win_PreviewMouseUp(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {


            try
            {
                stop_sleep();
                gridContainerRoot_is_mouse_down = false;
                var ps = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                MsgManager.PublishMsg(PubMsgType.MouseUp, fe_mouse_action, ps.X, ps.Y);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        Windows.Foundation.Point gridContainerRoot_is_mouse_down_pt = new Windows.Foundation.Point();
        DateTime lastClickTime = DateTime.MinValue;
        /// <summary>
        /// Every press is republished first. Only presses within 35 px of the top are counted for
        /// double-clicks, and lastClickTime is updated only for those, so both clicks must land in
        /// that strip.
        /// </summary>
        private void win_PreviewMouseDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            try
            {
                stop_sleep();
                gridContainerRoot_is_mouse_down = true;
                var ps = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                gridContainerRoot_is_mouse_down_pt = ps;
                MsgManager.PublishMsg(PubMsgType.MouseDn, fe_mouse_action, ps.X, ps.Y);
                if (ps.Y <= 35)
                {
                    DateTime currentDateTime = DateTime.Now;
                    var timeSinceLastClick = (currentDateTime - lastClickTime).TotalMilliseconds;
                    lastClickTime = currentDateTime;
                    bool isDoubleClick = timeSinceLastClick <= DOUBLE_CLICK_TIME;
                    if (isDoubleClick) //双击
                    {
                        // Normal, then Maximized after a queued 300 step, then set_winloc after
                        // another 300. Each state change gets its own UI pass before the next one.
                        this.WindowState = WindowState.Normal;
                        StaticTool.begin_do_ui(this, () =>
                        {
                            this.WindowState = WindowState.Maximized;
                            StaticTool.begin_do_ui(this, () =>
                            {
                                set_winloc(true);
                            }, 300);
                        }, 300);
                    }


                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Copies the current actual size to UI_INST.curr_win_uwp_hist, then full-screens this
        /// window on the configured monitor without chrome. screenhist_idx indexes
        /// Screen.AllScreens, so it must be below the monitor count.
        /// </summary>
        public void set_winloc(bool useMouseWindow = false)
        {
            try
            {
                var rect_all = new System.Drawing.Rectangle(0, 0, (int)ActualWidth, (int)ActualHeight);

                UI_INST.curr_win_uwp_hist.Width = rect_all.Width;
                UI_INST.curr_win_uwp_hist.Height = rect_all.Height;
                UI_INST.curr_win_uwp_hist.SetContentSize(rect_all.Width, rect_all.Height);
                var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                StaticTool.do_ui(this, () =>
                {
                    WinSizeHelper.FullScreenOnMonitor(this, cfginfo.screenhist_idx);
                    WindowStyle = WindowStyle.None;
                    rect_all.Width = System.Windows.Forms.Screen.AllScreens[cfginfo.screenhist_idx].Bounds.Width;
                    rect_all.Height = System.Windows.Forms.Screen.AllScreens[cfginfo.screenhist_idx].Bounds.Height;
                });
                // Topmost comes from the same config read as the monitor index.
                Topmost = cfginfo.screenhist_topmost;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Cached lazily on the first pointer move, when the window already has a handle.
        /// CoreWindow may be null, in which case the pointer properties supply the button state.
        /// </summary>
        Windows.UI.Core.CoreWindow coreWindow = null;
        IntPtr winhwnd = IntPtr.Zero;

        private void win_PreviewMouseMove(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            try
            {
                var pt = e.GetCurrentPoint(gridContainerRoot).Position;

                // Sets the deadline directly instead of calling stop_sleep: there is no visibility
                // check, no stop message and no change to sleepmode.
                time_into_sleep = DateTime.Now.AddSeconds(time_into_sleep_interval_sec);
                var ps = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                MsgManager.PublishMsg(PubMsgType.MouseMove, fe_mouse_action, ps.X, ps.Y);


                if (winhwnd == IntPtr.Zero)
                {
                    winhwnd = new WindowInteropHelper(this).Handle;
                    coreWindow = Windows.UI.Core.CoreWindow.GetForCurrentThread();
                }
                var keystateA = Windows.UI.Core.CoreVirtualKeyStates.Down;
                // Masks the key state with Down so other flags such as Locked do not affect the
                // test. A left-button move within 50 px of the top acts as a title-bar drag.
                if (((coreWindow != null ? coreWindow.GetKeyState(Windows.System.VirtualKey.LeftButton) : (e.GetCurrentPoint(gridContainerRoot).Properties.IsLeftButtonPressed ? keystateA : Windows.UI.Core.CoreVirtualKeyStates.None)) & keystateA) == keystateA && pt.Y < 50)
                {
                    // Dragging from the top while maximized first restores the window to half the
                    // working area, for example 960x520 on a 1920x1040 area. The drag itself
                    // starts on a later move.
                    if (this.WindowState == WindowState.Maximized)
                    {
                        this.WindowState = WindowState.Normal;
                        Screen now_screen = Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                        this.Width = now_screen.WorkingArea.Width * 0.5;
                        this.Height = now_screen.WorkingArea.Height * 0.5;
                        return;
                    }

                    // Releasing the hosted content's capture comes first; otherwise the caption
                    // message would not start the Windows move loop.
                    ReleaseCapture();
                    SendMessage(winhwnd, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public int when_operate_none_sec { get; set; }
        public Action when_operate_none { get; set; }

        /// <summary>
        /// Builds a separate full-size copy of the "pho_bg_hist" element in the background grid and
        /// hides the original. The work is queued on the UWP queue, and the static instance is used
        /// instead of this.
        /// </summary>
        public void set_bgimg()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                try
                {
                    var ifield = "pho_bg_hist";
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(ifield)) return;
                    // A missing key or an empty list returns early, so the [0] access below runs
                    // only when the list has an element.
                    var item_cfg1 = UI_INST_Uwp.uielement_uiitem_uicode_fe[ifield].FirstOrDefault()?.DataContext as uiitem_base;
                    if (item_cfg1 == null) return;
                    // 创建一个新的实例并复制数据
                    uiitem_base item_cfg_temp = StaticTool.DeepCopy(item_cfg1);
                    // 创建一个新的实例并复制数据
                    uiitem_base item_cfg = StaticTool.DeepCopy(item_cfg_temp);
                    // Fresh id and uicode values keep the copy from sharing the original's
                    // identifiers.
                    item_cfg.id = Guid.NewGuid().ToString();
                    item_cfg.uicode = Guid.NewGuid().ToString();
                    item_cfg.visible = true;
                    item_cfg.stretch = System.Stretch.UniformToFill;
                    var temp = UI_INST_Uwp.Get_View(item_cfg) as Windows.UI.Xaml.FrameworkElement;

                    // NaN sizes clear any fixed size copied from the config, so the view stretches
                    // to fill gridContainerBg.
                    temp.Width = double.NaN;
                    temp.Height = double.NaN;

                    instance.gridContainerBg.Children.Add(temp);

                    // Both the original config and its first element are hidden, so only the
                    // background copy is shown.
                    item_cfg1.visible = false;
                    UI_INST_Uwp.uielement_uiitem_uicode_fe[ifield][0].Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        /// <summary>
        /// Set by each constructor call, so it refers to the most recently created window.
        /// </summary>
        static internal WinUwpHist instance = null;

        private static List<ListenTaskInfo> task_lst_make = new List<ListenTaskInfo>();
        private static object task_lst_make_locker = new object();

    }
}
