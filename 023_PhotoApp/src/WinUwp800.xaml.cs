/*
 * Hosts a UWP XAML tree inside a WPF window and routes pointer input for it. init builds that
 * tree: a XAML host, a Viewbox, and a root grid that stacks the main content grid, a modal popup
 * layer and two transparent gesture overlays. It also subscribes the message handlers. Pointer
 * presses, moves and releases on the root grid are republished as MouseDn, MouseMove and MouseUp
 * with coordinates, which this window's own subscribers forward to every entry of
 * UI_INST_Uwp.item_printani_dict. Scale/rotate or drag start messages show an overlay that turns
 * later moves into scale, angle or offset results until a stop message or release; both gestures
 * share one in-progress flag and one target field.
 */
using PhotoApp.Enums;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Windows.System;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Core;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using PointerEventArgs = System.Windows.Input.MouseEventArgs;
using PointerRoutedEventArgs = Windows.UI.Xaml.Input.PointerRoutedEventArgs;

namespace PhotoApp
{
    /// <summary>
    /// WinUwp800.xaml 的交互逻辑
    /// </summary>
    public partial class WinUwp800 : Window
    {
        const double DOUBLE_CLICK_TIME = 300; // 双击时间阈值（毫秒）
        /// <summary>
        /// Win32 non-client left-button-down message; sent with HT_CAPTION it makes the system
        /// treat the press as a press on the title bar and start moving the window.
        /// </summary>
        const int WM_NCLBUTTONDOWN = 0xA1;
        const int HT_CAPTION = 0x2;
        /// <summary>
        /// Releases the thread's mouse capture so the system can take over the held button for the
        /// window move.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture();
        [DllImport("user32.dll")]
        private static extern int SendMessage(IntPtr hWnd, int Msg, int wParam, int lParam);
        /// <summary>
        /// Invoked when two presses in the top 35 pixels of the root grid come within
        /// DOUBLE_CLICK_TIME; while null, such a double press does nothing.
        /// </summary>
        internal Action DoDoubleClickWinHeader = null;
        Windows.UI.Xaml.Controls.Canvas canvasRoot = null;
        Microsoft.Toolkit.Wpf.UI.XamlHost.WindowsXamlHost host = null;
        /// <summary>
        /// Holds the popup element being shown; close_pop_common compares its Content with the
        /// element being closed.
        /// </summary>
        Windows.UI.Xaml.Controls.ContentControl pop_common = null;
        /// <summary>
        /// Viewbox around pop_common; its MaxHeight is copied from each element passed to
        /// show_pop_common_uwp.
        /// </summary>
        Windows.UI.Xaml.Controls.Viewbox wb_pop_common = null;
        internal Windows.UI.Xaml.Controls.Viewbox viewboxRoot = null;
        internal Windows.UI.Xaml.Controls.Grid grid_pop_common = null;
        internal Windows.UI.Xaml.Controls.Grid gridContainerRoot = null;
        internal Windows.UI.Xaml.Controls.Grid gridContainer = null;
        /// <summary>
        /// Transparent overlay shown during a scale/rotate gesture so it receives pointer moves
        /// over the root grid; all scale/rotate coordinates are taken relative to it.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Canvas grid_mouse_assit = null;
        /// <summary>
        /// Overlay for drag gestures; drag offsets and the root grid's published coordinates are
        /// relative to it.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Canvas grid_mouse_assit_drag = null;
        /// <summary>
        /// Set by either start message and cleared by the stop messages or a release on an overlay;
        /// the gesture move handlers publish nothing while it is false.
        /// </summary>
        bool mouse_assist_going = false;

        /// <summary>
        /// Center of the target element, captured in overlay coordinates when a scale/rotate
        /// gesture starts and used as the pivot for every later move.
        /// </summary>
        Point pt_source_center = new Point();
        /// <summary>
        /// Pointer-to-center distance at the press; the divisor of every scale result.
        /// </summary>
        double dist_before_dn = 0;
        System.Windows.Shapes.Ellipse ell_moving = null;
        double ag_before_dn = 0;
        /// <summary>
        /// Pointer-down position relative to whichever overlay started the gesture; if the start
        /// message carries no PointerRoutedEventArgs, the value from an earlier gesture is kept.
        /// </summary>
        Windows.Foundation.Point pt_mouse_dn = new Windows.Foundation.Point();

        /// <summary>
        /// Target element from the last start message; it is the first item of every message this
        /// window publishes.
        /// </summary>
        Windows.UI.Xaml.FrameworkElement fe_mouse_action = null;

        /// <summary>
        /// Static, so the list and its lock are shared by every instance of this window.
        /// </summary>
        private static List<ListenTaskInfo> task_lst_make = new List<ListenTaskInfo>();
        private static object task_lst_make_locker = new object();

        /// <summary>
        /// Starts with the main window's position and size, so Application.Current.MainWindow must
        /// already exist; init must then run before any popup or gesture member is used, because
        /// those fields are created there.
        /// </summary>
        public WinUwp800()
        {
            InitializeComponent();
            Left = Application.Current.MainWindow.Left;
            Top = Application.Current.MainWindow.Top;
            this.Width = Application.Current.MainWindow.Width;
            this.Height = Application.Current.MainWindow.Height;
            this.SizeChanged += WinUwp_SizeChanged;
            ShowInTaskbar = true;
        }

        /// <summary>
        /// 设置窗口尺寸
        /// </summary>
        public void SetContentSize(double width, double height)
        {
            // Only the WPF window is resized; viewboxRoot keeps the Width and Height it was given
            // in init, and WinUwp_SizeChanged does nothing.
            this.Width = width;
            this.Height = height;
        }

        private void WinUwp_SizeChanged(object sender, SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Cancelling every close request means a Close call never actually closes this window.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // 忽略窗口关闭消息
            e.Cancel = true;
        }

        /// <summary>
        /// 弹出中间的一个窗体（通用）
        /// </summary>
        internal void show_pop_common_uwp(Windows.UI.Xaml.FrameworkElement fe)
        {
            // Limits the Viewbox, and so the scaled popup, to the element's own MaxHeight.
            wb_pop_common.MaxHeight = fe.MaxHeight;
            pop_common.Content = fe;
            // Elements implementing IClose get a close action that runs the same close_pop_common
            // path as a press on the backdrop.
            if (fe is IClose)
            {
                (fe as IClose).action_close = delegate ()
                {
                    close_pop_common(fe);
                };
            }
            // The layer is made visible before the 500 ms blur transition starts; any error inside
            // the queued work is only logged.
            gridContainer.begin_do_ui(delegate ()
            {
                try
                {
                    grid_pop_common.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info()
                    {
                        do_event = eventtype.do_animation,
                        do_event_param = new param_info()
                        {
                            animation_type = ShaderEffectType.BlurAnimatedTransition ,
                            animation_dur_millsec = 500,
                            visible_after_event = true
                        }
                    }, grid_pop_common,null,null);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        void init_events()
        {
            // Scale/rotate and drag start/stop messages drive the two overlays, while MouseMove,
            // MouseDn and MouseUp are the messages this window itself publishes from the root
            // grid's pointer handlers.
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStart, OnMouseActionStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStop, OnMouseActionStop);
            MsgManager.SubscribeAdd(PubMsgType.MouseDragStart, OnMouseDragStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseDragStop, OnMouseDragStop);

            MsgManager.SubscribeAdd(PubMsgType.MouseMove, OnMouseMove);
            MsgManager.SubscribeAdd(PubMsgType.MouseDn, OnMouseDn);
            MsgManager.SubscribeAdd(PubMsgType.MouseUp, OnMouseUp);
        }

        /// <summary>
        /// Builds the tree top-down. Children added later to the same Grid are drawn above earlier
        /// ones, so the two overlays lie over the popup layer, which lies over gridContainer.
        /// </summary>
        internal void init(double content_show_max_wd,double content_show_max_ht)
        {
            init_events();
            this.host = new Microsoft.Toolkit.Wpf.UI.XamlHost.WindowsXamlHost();
            this.gridroot.Children.Add(host);            
            // Sized from the window's Width and Height as they are at this moment.
            this.viewboxRoot = new Windows.UI.Xaml.Controls.Viewbox()
            {
                Width = this.Width,
                Height = this.Height,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            host.Child = this.viewboxRoot;
            this.gridContainerRoot = new Windows.UI.Xaml.Controls.Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0")
            };
            viewboxRoot.Child = gridContainerRoot;
            this.gridContainer = new Windows.UI.Xaml.Controls.Grid()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,                               
            };
            gridContainerRoot.Children.Add(gridContainer);
            this.grid_pop_common = new Windows.UI.Xaml.Controls.Grid()
            {
                Visibility = Windows.UI.Xaml.Visibility.Collapsed         
            };
            gridContainerRoot.Children.Add(grid_pop_common);
            // Semi-transparent backdrop filling the popup layer behind the popup content.
            var border_ro = new Windows.UI.Xaml.Controls.Border()
            {
                Background = StaticToolUwp.ToBrush_Uwp("153,24,36,51"),
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch
            };
            grid_pop_common.Children.Add(border_ro);
            // Pressing the backdrop closes whatever pop_common currently shows.
            border_ro.PointerPressed += cv_camera_container_MouseLeftButtonDown23;
            wb_pop_common = new Windows.UI.Xaml.Controls.Viewbox();
            this.pop_common = new Windows.UI.Xaml.Controls.ContentControl()
            {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5)                
            };            
            wb_pop_common.Child = pop_common;
            grid_pop_common.Children.Add(wb_pop_common);

            // Having a Background brush instead of none is what lets a XAML Canvas receive pointer
            // events on its empty area.
            grid_mouse_assit = new Windows.UI.Xaml.Controls.Canvas()
            {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed
            };
            gridContainerRoot.Children.Add(grid_mouse_assit);
            grid_mouse_assit.PointerMoved += grid_mouse_assit_MouseMove;
            grid_mouse_assit.PointerReleased += grid_mouse_assit_MouseUp;

            grid_mouse_assit_drag = new Windows.UI.Xaml.Controls.Canvas()
            {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed
            };
            gridContainerRoot.Children.Add(grid_mouse_assit_drag);
            grid_mouse_assit_drag.PointerMoved += grid_mouse_assit_MouseMove2;
            grid_mouse_assit_drag.PointerReleased += grid_mouse_assit_MouseUp2;

            // Popup show and close animations run through this compositor, so they depend on init
            // having run first.
            AnimationHelper_Uwp.Compositor = ElementCompositionPreview.GetElementVisual(viewboxRoot).Compositor;

            // Bubbling presses, moves and releases that reach the root grid are republished as
            // messages by these handlers.
            gridContainerRoot.PointerPressed += win_PreviewMouseDown;
            gridContainerRoot.PointerReleased += win_PreviewMouseUp;
            gridContainerRoot.PointerMoved += win_PreviewMouseMove;
        }

        private void cv_camera_container_MouseLeftButtonDown23(object sender, PointerRoutedEventArgs e)
        {
            // Passes the current content, not a stored element, so the popup closed is always the
            // one on screen at the moment of the press.
            close_pop_common(this.pop_common.Content as Windows.UI.Xaml.FrameworkElement);
        }

        /// <summary>
        /// 关闭pop_common
        /// </summary>
        private void close_pop_common(Windows.UI.Xaml.FrameworkElement fe)
        {
            try
            {
                // Key listening is switched back on before either queued step runs.
                GlobalInfo.KeyListenGo = true;
                // The close transition is queued first; the cleanup below is queued separately
                // with an argument of 1000.
                gridContainer.begin_do_ui(delegate ()
                {
                    try
                    {
                        AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info()
                        {
                            do_event = eventtype.do_animation,
                            do_event_param = new param_info()
                            {
                                animation_type = ShaderEffectType.Transition_Blinds_Show ,
                                animation_dur_millsec = 500,
                                visible_after_event = false
                            }
                        }, grid_pop_common, null, null);                        
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });
                gridContainer.begin_do_ui(delegate ()
                {
                    try
                    {
                        // Another popup may have replaced fe between the two queued steps; the
                        // content is cleared and the layer collapsed only if fe is still the one
                        // shown.
                        bool still_shown = pop_common.Content == fe;
                        if (still_shown) pop_common.Content = null;
                        // Removal from the main window's list and message unsubscription happen
                        // for fe even when a newer popup has replaced it.
                        MainWindow.winmain.pop_common_eles_uwp.Remove(fe);
                        if (fe is IMsgManager)
                        {
                            (fe as IMsgManager).SubscribeRemove();
                        }
                        if (still_shown) grid_pop_common.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    catch (Exception ex2)
                    {
                        Loger.error(ex2);
                    }
                }, 1000);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Maps the source element's top-left corner into the other element's coordinates with
        /// WPF's TransformToVisual; a child placed 20 px right and 10 px down returns (20, 10).
        /// </summary>
        Point GetRelativePosition(UIElement sourceElement, UIElement relativeToElement)
        {
            System.Windows.Media.GeneralTransform transform = sourceElement.TransformToVisual(relativeToElement);
            Point relativePoint = transform.Transform(new Point(0, 0));
            return relativePoint;
        }

        void OnMouseActionStart(object[] ps)
        {
            try
            {
                // Messages carry the target element at index 0, the element whose bounds give the
                // pivot at index 1, and the pointer event at index 2.
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                Windows.UI.Xaml.UIElement uie = ps[1] as Windows.UI.Xaml.UIElement ;
                if (ps[2] is PointerRoutedEventArgs)
                {
                    PointerRoutedEventArgs ev = ps[2] as PointerRoutedEventArgs;
                    pt_mouse_dn = ev.GetCurrentPoint(grid_mouse_assit).Position;
                }
                // The bounds of uie are moved into overlay coordinates so the pivot and the
                // pointer share one space; a 200x80 rect at (100, 60) gives the center (200, 100).
                Windows.Foundation.Rect rect = (uie as Windows.UI.Xaml.FrameworkElement).TransformToVisual(grid_mouse_assit).TransformBounds(new Windows.Foundation.Rect(0, 0, uie.RenderSize.Width, uie.RenderSize.Height));
                double centerX = rect.X + rect.Width / 2;
                double centerY = rect.Y + rect.Height / 2;
                pt_source_center = new Point(centerX,centerY);
                // Starting radius, rounded to whole pixels: center (200, 100) and a press at (250,
                // 100) give 50.
                dist_before_dn = ImgHelper.ptDist(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)),
                    new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)));
                // Reference angle built from the center, the press point, and a point with the
                // press's X and the center's Y.
                ag_before_dn = ImgHelper.LineAngle(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_source_center.Y)));
                // Clearing first leaves only this gesture's center marker on the overlay.
                grid_mouse_assit.Children.Clear();
                Windows.UI.Xaml.Shapes.Ellipse ell = new Windows.UI.Xaml.Shapes.Ellipse()
                {
                    Width = 9,
                    Height = 9,
                    Stroke = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 84, 166)),
                    StrokeThickness = 3
                };
                // Offset by half the 9-pixel size so the ring sits centered on the pivot.
                Windows.UI.Xaml.Controls.Canvas.SetLeft(ell, pt_source_center.X - ell.Width / 2);
                Windows.UI.Xaml.Controls.Canvas.SetTop(ell, pt_source_center.Y - ell.Height / 2);
                grid_mouse_assit.Children.Add(ell);
                grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Visible;
                this.mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        void OnMouseActionStop(object[] ps)
        {
            mouse_assist_going = false;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        private void grid_mouse_assit_MouseMove(object sender, PointerRoutedEventArgs e)
        {
            // In test mode, moves while no gesture runs return early, and moves during a gesture
            // are marked handled. Otherwise the event is left unhandled and the overload does the
            // flag check.
            if (GlobalInfo.IsTestMode)
            {
                if (!mouse_assist_going) return;
                e.Handled = true;
            }
            grid_mouse_assit_MouseMove(e.GetCurrentPoint(grid_mouse_assit).Position);
        }
        void grid_mouse_assit_MouseMove(Windows.Foundation.Point pt)
        {
            try
            {
                if (!mouse_assist_going) return;
                Windows.Foundation.Point pt_mouse_now = pt;
                double dist_now = ImgHelper.ptDist(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)),
                    new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_now.X), StaticTool.RoundInt(pt_mouse_now.Y)));
                // Scale is the current radius over the starting one: 50 at the press and 100 now
                // gives 2.0, and moving inward gives less than 1. It is double division, so a
                // starting radius of 0 gives infinity or NaN rather than an exception.
                double scale = dist_now / dist_before_dn;
                // Angle between the press direction and the current direction, both measured from
                // the pivot.
                double angle = ImgHelper.LineAngle(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_now.X), StaticTool.RoundInt(pt_mouse_now.Y)));
                // Scale and angle are relative to the state at the press, not to the previous
                // move, so subscribers apply them to the original transform.
                MsgManager.PublishMsg(PubMsgType.MouseScaleRotate_ResultChanged, new object[] { fe_mouse_action, scale,angle });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void grid_mouse_assit_MouseUp(object sender, PointerRoutedEventArgs e)
        {
            // Marking the release handled keeps it from bubbling to gridContainerRoot, so
            // win_PreviewMouseUp publishes no MouseUp for it.
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        private void grid_mouse_assit_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            // Stylus release ends a scale/rotate gesture the same way a pointer release does.
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        private void grid_mouse_assit_StylusUp(object sender, StylusEventArgs e)
        {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            mouse_assist_going = false;
        }

        void OnMouseDragStart(object[] ps)
        {
            try
            {
                // Drag start messages carry the target element at index 0 and the pointer event at
                // index 1.
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                if (ps[1] is PointerRoutedEventArgs)
                {
                    PointerRoutedEventArgs ev = ps[1] as PointerRoutedEventArgs;
                    pt_mouse_dn = ev.GetCurrentPoint(grid_mouse_assit_drag).Position;
                }
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Visible;
                this.mouse_assist_going = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        void OnMouseMove(object[] ps)
        {
            // Index 1 and 2 must be boxed doubles, as the root grid's handlers publish them; any
            // other type makes the cast throw, and nothing here catches it.
            double mvx = (double)ps[1];
            double mvy = (double)ps[2];
            // Every registered item receives the same coordinates, in the drag overlay's space.
            foreach (var kv in UI_INST_Uwp.item_printani_dict)
            {
                kv.Value.do_mousemove(mvx, mvy);
            }
        }
        void OnMouseDn(object[] ps)
        {
            double mvx = (double)ps[1];
            double mvy = (double)ps[2];
            foreach (var kv in UI_INST_Uwp.item_printani_dict)
            {
                kv.Value.do_mousedn(mvx, mvy);

            }
        }
        void OnMouseUp(object[] ps)
        {
            double mvx = (double)ps[1];
            double mvy = (double)ps[2];
            foreach (var kv in UI_INST_Uwp.item_printani_dict)
            {
                kv.Value.do_mouseup(mvx, mvy);

            }
        }

        void OnMouseDragStop(object[] ps)
        {
            // Ends the drag gesture; a later drag start message shows the overlay again.
            mouse_assist_going = false;
            grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        private void grid_mouse_assit_MouseMove2(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!mouse_assist_going) return;
                // Marking the move handled keeps it from bubbling to gridContainerRoot, so no
                // MouseMove message is published while moving over the drag overlay.
                e.Handled = true;
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                // Publishes the offset from the press plus the absolute position: pressed at (40,
                // 30) and now at (55, 20) gives 15, -10, 55, 20.
                MsgManager.PublishMsg(PubMsgType.MouseDrag_ResultChanged, new object[] { fe_mouse_action, pt.X- pt_mouse_dn.X, pt.Y - pt_mouse_dn.Y,pt.X,pt.Y});
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void grid_mouse_assit_MouseUp2(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                // Handled keeps this release from reaching win_PreviewMouseUp on the root grid.
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mouse_assist_going = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void grid_mouse_assit_drag_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            try
            {
                // Stylus release ends a drag gesture like a pointer release.
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                mouse_assist_going = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void grid_mouse_assit_drag_StylusUp(object sender, StylusEventArgs e)
        {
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
        bool gridContainerRoot_is_mouse_down = false;
        Windows.Foundation.Point gridContainerRoot_is_mouse_down_pt = new Windows.Foundation.Point();
        /// <summary>
        /// When two presses come within DOUBLE_CLICK_TIME and the second is in the top 50 pixels,
        /// the window moves to the default solution's offset on the screen under the cursor. For
        /// example, left 100 on a screen starting at x 1920 gives Left 2020.
        /// </summary>
        private void win_MouseLeftButtonDown(object sender, PointerRoutedEventArgs e)
        {
            // Elapsed time is measured on every press; the first press compares against
            // DateTime.MinValue and so never counts as a double click.
            double sec = (DateTime.Now - dt_last_win_mousedown).TotalMilliseconds;
            dt_last_win_mousedown = DateTime.Now;
            if (sec < WinUwp800.DOUBLE_CLICK_TIME && e.GetCurrentPoint(gridContainerRoot).Position.Y < 50)
            {
                System.Windows.Forms.Screen s = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                this.Left = GlobalInfo.DefaultSolution.solu.left + s.Bounds.Left;
                this.Top = GlobalInfo.DefaultSolution.solu.top + s.Bounds.Top;
            }
            else
            {
                if (GlobalInfo.is_lock_open)
                {
                    double y = e.GetCurrentPoint(gridContainerRoot).Position.Y;
                    // y - 50 < 50 means presses in the top 100 pixels start a window drag when the
                    // lock is open.
                    if (y - 50 < 50)
                    {
                        try
                        {
                            // WPF's DragMove throws when the left button is not held; such an
                            // exception is ignored here.
                            DragMove();
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
        }
        private void win_PreviewMouseUp(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                // Cleared on any release that reaches the root grid; releases handled by an
                // overlay never get here.
                gridContainerRoot_is_mouse_down = false;
                // Coordinates are taken relative to the drag overlay so every published pointer
                // message uses one space.
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                MsgManager.PublishMsg(PubMsgType.MouseUp, new object[] { fe_mouse_action, pt.X,pt.Y });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        DateTime lastClickTime = DateTime.MinValue;
        private void win_PreviewMouseDown(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                PrintFlowDiagnostics.OnRawPointerPressed(e, gridContainerRoot);
                gridContainerRoot_is_mouse_down = true;                
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                // Kept after release; win_PreviewMouseMove reads its Y to decide whether a held
                // button began in the header strip.
                gridContainerRoot_is_mouse_down_pt = pt;
                MsgManager.PublishMsg(PubMsgType.MouseDn, new object[] { fe_mouse_action, pt.X, pt.Y });                            
                // lastClickTime changes only on presses in this 35-pixel strip, so two strip
                // presses within DOUBLE_CLICK_TIME count as a double click even when a press
                // elsewhere came between them.
                if (pt.Y <= 35)
                {
                    //窗口顶部位置双击
                    var now = DateTime.Now;
                    var elapsed = (now - lastClickTime).TotalMilliseconds;
                    
                    // 2. 更新点击时间
                    lastClickTime = now;
                    // 3. 判断是否为双击
                    if (elapsed <= WinUwp800.DOUBLE_CLICK_TIME)
                    {                        
                        DoDoubleClickWinHeader?.Invoke();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        IntPtr winhwnd = IntPtr.Zero;
        CoreWindow coreWindow = null;
        private void win_PreviewMouseMove(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                MsgManager.PublishMsg(PubMsgType.MouseMove, new object[] { fe_mouse_action, pt.X, pt.Y });
                // The window handle and CoreWindow are looked up once, on the first move, and
                // reused afterwards.
                if (this.winhwnd == IntPtr.Zero)
                {
                    this.winhwnd = new WindowInteropHelper(this).Handle;
                    this.coreWindow = CoreWindow.GetForCurrentThread();
                }
                CoreVirtualKeyStates down = CoreVirtualKeyStates.Down;
                // The left-button state comes from the CoreWindow when one exists, and otherwise
                // from the pointer's own properties mapped onto Down or None.
                CoreVirtualKeyStates state = this.coreWindow != null ? this.coreWindow.GetKeyState(VirtualKey.LeftButton) : (e.GetCurrentPoint(grid_mouse_assit_drag).Properties.IsLeftButtonPressed ? down : CoreVirtualKeyStates.None);
                // The enum is a flag set, so Down is tested by mask. A held button after a press
                // that began above Y 35 starts a window move.
                if ((state & down) == down && gridContainerRoot_is_mouse_down_pt.Y < 35)
                {
                    // Releasing capture and sending WM_NCLBUTTONDOWN with HT_CAPTION hands the
                    // held button to Windows, which then moves the window as if its title bar were
                    // dragged.
                    ReleaseCapture();
                    SendMessage(this.winhwnd, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
