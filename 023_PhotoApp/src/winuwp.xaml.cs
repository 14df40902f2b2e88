#pragma warning disable CS0108

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Shapes;

namespace PhotoApp {
    public partial class WinUwp : Window {
        /// <summary>
        /// Read-only view of isEditMode, which starts true and changes only through the mode
        /// buttons or SetEditMode.
        /// </summary>
        public bool IsEditMode => isEditMode;
        private Windows.UI.Xaml.Controls.Canvas canvasRoot = null;
        /// <summary>
        /// WPF-side host that init adds to gridroot; its Child is viewboxRoot, so every element
        /// below lives in the UWP tree rather than in WPF.
        /// </summary>
        private Microsoft.Toolkit.Wpf.UI.XamlHost.WindowsXamlHost host = null;
        /// <summary>
        /// The four Border fields act as buttons through PointerPressed handlers; they stay null
        /// unless GlobalInfo.design_mode_enable was true when init ran.
        /// </summary>
        private Border btnEditMode = null;
        private Border btnRunMode = null;
        private Border btnExitClient = null;
        private Border btnExitWithoutSave = null;
        private bool isEditMode = true;
        /// <summary>
        /// TextBlock inside btnExitClient, assigned inline while that button is built;
        /// UpdateExitButtons rewrites its text and checks it for null because it exists only in
        /// design mode.
        /// </summary>
        internal TextBlock tb_design_change_count = null;
        /// <summary>
        /// Created by init on every run, but only its status border is placed in the tree, and only
        /// when GetStatusBorder returns non-null.
        /// </summary>
        internal UC_Uwp.UC_DeviceStatusBar uC_DeviceStatusBar = null;
        /// <summary>
        /// Shows the current popup element; close_pop_common compares its Content with the element
        /// being closed to tell whether a newer popup has replaced it.
        /// </summary>
        private Windows.UI.Xaml.Controls.ContentControl pop_common = null;
        /// <summary>
        /// Viewbox around pop_common; show_pop_common_uwp copies each element's MaxHeight onto it
        /// so scaling keeps to the element's own height limit.
        /// </summary>
        private Windows.UI.Xaml.Controls.Viewbox wb_pop_common = null;
        /// <summary>
        /// Sized in init to the window's Width and Height at that moment, so the whole UWP tree
        /// scales as one unit inside it.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Viewbox viewboxRoot = null;
        /// <summary>
        /// Overlay holding the dimmed backdrop and the popup viewbox; it starts Collapsed and is
        /// toggled by the show and close methods.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Grid grid_pop_common = null;
        /// <summary>
        /// Root grid of the UWP tree; the order of its children sets z-order, so later children
        /// draw above earlier ones, and its pointer handlers see presses, moves and releases over
        /// the whole surface.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Grid gridContainerRoot = null;
        /// <summary>
        /// Content area placed first under the root, so popups, helper canvases and buttons all
        /// draw above it; it is also the element on which begin_do_ui calls are made here.
        /// </summary>
        public Windows.UI.Xaml.Controls.Grid gridContainer = null;
        /// <summary>
        /// Transparent canvas for scale/rotate gestures, shown by OnMouseActionStart; its
        /// coordinate space holds the press point, the source center and the recorded pointer
        /// paths.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Canvas grid_mouse_assit = null;
        /// <summary>
        /// Transparent canvas for drag and two-finger gestures, shown by OnMouseDragStart and
        /// hidden on release or on a drag-stop message.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Canvas grid_mouse_assit_drag = null;
        /// <summary>
        /// True while either helper canvas is tracking a gesture; the move handlers publish nothing
        /// while it is false, and both gesture kinds share this one flag.
        /// </summary>
        bool mouse_assist_going = false;
        /// <summary>
        /// Center of the scale/rotate source's rendered bounds in grid_mouse_assit coordinates; the
        /// pivot for every distance and angle of that gesture.
        /// </summary>
        System.Windows.Point pt_source_center = default;
        /// <summary>
        /// Distance from the source center to the press point, taken at gesture start and used as
        /// the divisor of the scale ratio.
        /// </summary>
        double dist_before_dn = 0;
        System.Windows.Shapes.Ellipse ell_moving = null;
        /// <summary>
        /// Angle from ImgHelper.LineAngle at gesture start, computed alongside dist_before_dn.
        /// </summary>
        private double ag_before_dn = 0;
        /// <summary>
        /// Pointer position at gesture start, in the coordinates of whichever canvas the start
        /// message targeted; kept from the previous gesture when a start message carries no pointer
        /// arguments.
        /// </summary>
        private Windows.Foundation.Point pt_mouse_dn = default;
        /// <summary>
        /// Target element of the current gesture, taken from ps[0] of a start message and echoed in
        /// every result and raw pointer message; it keeps its last value after the gesture ends.
        /// </summary>
        Windows.UI.Xaml.FrameworkElement fe_mouse_action = null;
        /// <summary>
        /// Pointer id mapped to that pointer's positions in arrival order; the first entry serves
        /// as the baseline and the last as the latest position for two-finger scale and rotation.
        /// </summary>
        Dictionary<uint, List<Windows.Foundation.Point>> activePointers = new Dictionary<uint, List<Windows.Foundation.Point>>();
        /// <summary>
        /// Smoothed rotation from the previous call of CalculateOptimizedRotationAngle, in degrees.
        /// </summary>
        private double lastRotationAngle = 0;
        /// <summary>
        /// Running rotation total returned to subscribers; it grows by each smoothed step and
        /// resets only in ResetRotationState.
        /// </summary>
        private double accumulatedRotationAngle = 0;
        /// <summary>
        /// Midpoint of the two fingers, written on every rotation call and cleared by
        /// ResetRotationState.
        /// </summary>
        private Windows.Foundation.Point lastRotationCenter = default;
        /// <summary>
        /// False until the first rotation call after a reset, which then seeds lastRotationAngle
        /// and lastRotationCenter.
        /// </summary>
        private bool isRotationActive = false;
        /// <summary>
        /// In degrees: a raw rotation whose magnitude is under this value is treated as zero, so
        /// slight finger wobble does not turn the target.
        /// </summary>
        private double ROTATION_DEAD_ZONE = 2.0;
        /// <summary>
        /// Weight kept from the previous smoothed angle; at 0.8 each call moves only 20% of the way
        /// toward the new raw angle.
        /// </summary>
        private double ROTATION_SMOOTHING_FACTOR = 0.8;
        /// <summary>
        /// Set by the constructor to the most recently created window, so with several instances
        /// only the newest is reachable through this field.
        /// </summary>
        internal static WinUwp instance = null;
        static List<Models.ListenTaskInfo> task_lst_make = new List<Models.ListenTaskInfo>();
        static object task_lst_make_locker = new object();

        /// <summary>
        /// Copies the main window's position and size so this window covers it exactly;
        /// Application.Current.MainWindow must already be set, and init later sizes viewboxRoot
        /// from these copied values.
        /// </summary>
        public WinUwp() {
            InitializeComponent();
            instance = this;
            this.Left = System.Windows.Application.Current.MainWindow.Left;
            this.Top = System.Windows.Application.Current.MainWindow.Top;
            this.Width = System.Windows.Application.Current.MainWindow.Width;
            this.Height = System.Windows.Application.Current.MainWindow.Height;
        }

        /// <summary>
        /// Escape is marked handled so no other handler sees it, and the main window's closing
        /// animation runs in place of a direct close.
        /// </summary>
        private void WinUwp_PreviewKeyDown_EscapeExit(object sender, System.Windows.Input.KeyEventArgs e) {
            if (e.Key == Key.Escape) {
                e.Handled = true;
                MainWindow.do_animation_beforeclosing();
            }
        }
        /// <summary>
        /// Hides this window first so it vanishes at once, then starts the main window's closing
        /// animation.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            Hide();
            MainWindow.do_animation_beforeclosing();
        }
        #region 功能性窗口2024-9-3
        /// <summary>
        /// Puts fe into the popup slot, replacing any earlier content, and plays a 500 ms
        /// scale-open animation on the overlay; an IClose element gets a callback that routes its
        /// own close request through close_pop_common.
        /// </summary>
        internal void show_pop_common_uwp(Windows.UI.Xaml.FrameworkElement fe) {
            // fe.MaxHeight is read as is; for an element that never set it this is the XAML
            // default of positive infinity, which leaves the viewbox unbounded.
            wb_pop_common.MaxHeight = fe.MaxHeight;
            pop_common.Content = fe;
            // The callback captures this fe, so a later close request from it closes that same
            // element even if the popup has moved on to another one.
            if (fe is IClose) {
                (fe as IClose).action_close = () => {
                    close_pop_common(fe);
                };
            }
            // The overlay is made visible before the animation starts, so when the animation call
            // throws the popup still shows, only without the effect, and the error is logged.
            gridContainer.begin_do_ui(() => {
                try {
                    grid_pop_common.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    AnimationHelper_Uwp.apply_animation_for_ui(
                        new do_event_info() { do_event = eventtype.do_animation, do_event_param = new param_info() { animation_type = ShaderEffectType.ui_open_scaleversion_keepposition, animation_dur_millsec = 500, visible_after_event = true } },
                        grid_pop_common,
                        null
                        );
                } catch (Exception ex) {
                    Loger.error(ex);
                }
            });
        }
        #endregion

        #region 非pc端直连设计界面2024-9-3
        /// <summary>
        /// Registers seven handlers with MsgManager; each call adds another set of subscriptions,
        /// so init should run only once per window.
        /// </summary>
        void init_events() {
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseScaleRotateStart, OnMouseActionStart);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseScaleRotateStop, OnMouseActionStop);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseDragStart, OnMouseDragStart);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseDragStop, OnMouseDragStop);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseMove, OnMouseMove);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseDn, OnMouseDn);
            MsgManager.SubscribeAdd(Enums.PubMsgType.MouseUp, OnMouseUp);
        }
        /// <summary>
        /// Builds the whole UWP tree once: host, viewbox, root grid and its layered children, then
        /// the status bar and optional design controls. The two size parameters are not read in the
        /// shown body.
        /// </summary>
        internal void init(double content_show_max_wd, double content_show_max_ht) {
            init_events();

            // 创建 WindowsXamlHost 控件来承载 UWP 内容
            host = new Microsoft.Toolkit.Wpf.UI.XamlHost.WindowsXamlHost();
            // gridroot comes from this window's XAML; the host must be placed in it before its
            // Child is assigned.
            this.gridroot.Children.Add(host);

            // 创建封装根 Viewbox
            viewboxRoot = new Windows.UI.Xaml.Controls.Viewbox {
                Width = this.Width,
                Height = this.Height,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch
            };
            // The viewbox is the host's only child, so scaling it scales all UWP content
            // uniformly.
            host.Child = viewboxRoot;
            // 创建封装根 Grid
            gridContainerRoot = new Windows.UI.Xaml.Controls.Grid {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
            };
            // The root grid gets a transparent brush rather than no brush, because in XAML an
            // element with a null background is not hit-testable and would miss pointer events
            // over empty areas.
            viewboxRoot.Child = gridContainerRoot;

            // 创建悬浮窗口容器
            gridContainer = new Windows.UI.Xaml.Controls.Grid {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch
            };
            // First child of the root, so it sits at the bottom of the z-order beneath popups,
            // helper canvases and the button panel.
            gridContainerRoot.Children.Add(gridContainer);
            // Popup overlay added second, above the content area and below the helper canvases.
            grid_pop_common = new Windows.UI.Xaml.Controls.Grid {
                Visibility = Windows.UI.Xaml.Visibility.Collapsed,
            };
            gridContainerRoot.Children.Add(grid_pop_common);
            // Dimmed backdrop that fills the overlay behind the popup and catches presses outside
            // the popup itself.
            var cvask_bg_blur = new Windows.UI.Xaml.Controls.Border() {
                Background = StaticToolUwp.ToBrush_Uwp("153,24,36,51"),
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
            };
            grid_pop_common.Children.Add(cvask_bg_blur);
            // Pressing the backdrop closes whatever pop_common currently shows.
            cvask_bg_blur.PointerPressed += cv_camera_container_MouseLeftButtonDown23;
            // Added after the backdrop, so the popup draws above it and presses on the popup do
            // not reach the backdrop handler.
            wb_pop_common = new Windows.UI.Xaml.Controls.Viewbox();
            pop_common = new Windows.UI.Xaml.Controls.ContentControl() {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
            };
            // RenderTransformOrigin (0.5, 0.5) set above makes render transforms such as the open
            // and close scale animations pivot on the popup's center.
            wb_pop_common.Child = pop_common;
            grid_pop_common.Children.Add(wb_pop_common);

            //// 创建点击助手画布
            grid_mouse_assit = new Windows.UI.Xaml.Controls.Canvas() {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed,
            };
            // Transparent but hit-testable; while visible it covers the content and receives every
            // pointer move and release of a scale/rotate gesture.
            gridContainerRoot.Children.Add(grid_mouse_assit);
            // Both handlers stay attached at all times; visibility alone decides whether they
            // receive input.
            grid_mouse_assit.PointerMoved += grid_mouse_assit_MouseMove;
            grid_mouse_assit.PointerReleased += grid_mouse_assit_MouseUp;
            // 创建拖拽助手画布
            grid_mouse_assit_drag = new Windows.UI.Xaml.Controls.Canvas() {
                Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                Visibility = Windows.UI.Xaml.Visibility.Collapsed,
            };
            // Drag canvas added after the scale/rotate canvas, so if both were visible it would
            // lie on top.
            gridContainerRoot.Children.Add(grid_mouse_assit_drag);
            // MouseMove2 handles both single-pointer drag and two-finger scale/rotate on this
            // canvas.
            grid_mouse_assit_drag.PointerMoved += grid_mouse_assit_MouseMove2;
            grid_mouse_assit_drag.PointerReleased += grid_mouse_assit_MouseUp2;

            // Hands the animation helper the compositor of the hosted UWP tree, taken from
            // viewboxRoot's visual.
            AnimationHelper_Uwp.Compositor = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(viewboxRoot).Compositor;
            // These handlers publish raw pointer messages and keep activePointers up to date for
            // every pointer over the root.
            gridContainerRoot.PointerPressed += win_PreviewMouseDown;
            gridContainerRoot.PointerReleased += win_PreviewMouseUp;
            gridContainerRoot.PointerMoved += win_PreviewMouseMove;

            // A fresh status bar is created on each init call; only its border element joins the
            // tree.
            uC_DeviceStatusBar = new UC_Uwp.UC_DeviceStatusBar();
            var uc_winuwp_statusBar = uC_DeviceStatusBar.GetStatusBorder();
            // Anchored to the bottom-left corner of the root grid; no border is added when
            // GetStatusBorder yields null.
            if (uc_winuwp_statusBar != null) {
                uc_winuwp_statusBar.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left;
                uc_winuwp_statusBar.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom;
                gridContainerRoot.Children.Add(uc_winuwp_statusBar);
            }
            // Design controls are added last, above everything else, and only when design mode is
            // enabled at this point.
            if (GlobalInfo.design_mode_enable) add_designmode_ele();
        }
        /// <summary>
        /// Builds the top-centered panel: edit/run toggles on the left, save-and-exit and
        /// exit-without-save on the right, then paints all four to match the current state. The
        /// four button fields are filled only here.
        /// </summary>
        private void add_designmode_ele() {
            // 创建编辑模式控制按钮
            var modeControlPanel = new Windows.UI.Xaml.Controls.Grid {
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top,
                Margin = new Windows.UI.Xaml.Thickness(10),

            };
            // Two equal star columns split the panel width in half, one per button group.
            modeControlPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });
            modeControlPanel.ColumnDefinitions.Add(new ColumnDefinition() { Width = new Windows.UI.Xaml.GridLength(1, Windows.UI.Xaml.GridUnitType.Star) });

            var btnPanel1 = new Windows.UI.Xaml.Controls.StackPanel {
                Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                Spacing = 10
            };
            var btnPanel2 = new Windows.UI.Xaml.Controls.StackPanel {
                Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Right,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                Spacing = 10
            };
            // 编辑模式按钮
            btnEditMode = new Windows.UI.Xaml.Controls.Border {
                Width = 250,
                Height = 60,
                CornerRadius = new Windows.UI.Xaml.CornerRadius(8),
                BorderThickness = new Windows.UI.Xaml.Thickness(2),
                Child = new TextBlock {
                    Text = PepeLang.trans("编辑模式"),
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    FontSize = 20,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                },
                Shadow = new Windows.UI.Xaml.Media.ThemeShadow { }
            };
            // Each Border works as a button purely through its PointerPressed handler; there is no
            // separate click or disabled state.
            btnEditMode.PointerPressed += BtnEditMode_PointerPressed;

            // 运行模式按钮
            btnRunMode = new Windows.UI.Xaml.Controls.Border {
                Width = 250,
                Height = 60,
                CornerRadius = new Windows.UI.Xaml.CornerRadius(8),
                BorderThickness = new Windows.UI.Xaml.Thickness(2),
                Child = new TextBlock {
                    Text = PepeLang.trans("运行模式"),
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    FontSize = 20,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                },
                Shadow = new Windows.UI.Xaml.Media.ThemeShadow { }
            };
            btnRunMode.PointerPressed += BtnRunMode_PointerPressed;

            // 客户端按钮控制
            btnExitClient = new Windows.UI.Xaml.Controls.Border {
                Width = 250,
                Height = 60,
                CornerRadius = new Windows.UI.Xaml.CornerRadius(8),
                BorderThickness = new Windows.UI.Xaml.Thickness(2),
                Child = tb_design_change_count = new TextBlock {
                    Text = PepeLang.trans("保存并退出（新改 0 个）"),
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    FontSize = 20,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                },
                Shadow = new Windows.UI.Xaml.Media.ThemeShadow { },
            };
            btnExitClient.PointerPressed += BtnExitClient_PointerPressed;

            // 退出进程按钮
            btnExitWithoutSave = new Windows.UI.Xaml.Controls.Border {
                Width = 250,
                Height = 60,
                CornerRadius = new Windows.UI.Xaml.CornerRadius(8),
                BorderThickness = new Windows.UI.Xaml.Thickness(2),
                Child = new TextBlock {
                    Text = PepeLang.trans("退出，不保存"),
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    FontSize = 20,
                    FontWeight = Windows.UI.Text.FontWeights.Bold
                },
                Shadow = new Windows.UI.Xaml.Media.ThemeShadow { }
            };
            btnExitWithoutSave.PointerPressed += BtnExitWithoutSave_PointerPressed;

            // 添加按钮到面板
            btnPanel1.Children.Add(btnEditMode);
            btnPanel1.Children.Add(btnRunMode);
            btnPanel2.Children.Add(btnExitClient);
            btnPanel2.Children.Add(btnExitWithoutSave);

            // Each StackPanel gets its own column; without SetColumn both panels would overlap in
            // column 0.
            Windows.UI.Xaml.Controls.Grid.SetColumn(btnPanel1, 0);
            Windows.UI.Xaml.Controls.Grid.SetColumn(btnPanel2, 1);
            modeControlPanel.Children.Add(btnPanel1);
            modeControlPanel.Children.Add(btnPanel2);
            gridContainerRoot.Children.Add(modeControlPanel);

            // 初始化按钮样式
            UpdateModeButtons();
            // Paints both exit buttons gray and writes a count of 0 into the save label until a
            // caller reports changes.
            UpdateExitButtons();
        }

        /// <summary>
        /// Acts only on a change: pressing the already active edit button neither repaints nor
        /// notifies UISetFast again.
        /// </summary>
        private void BtnEditMode_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            if (!isEditMode) {
                isEditMode = true;
                UpdateModeButtons();
                OnEditModeActivated();
            }
        }

        /// <summary>
        /// Mirror of the edit handler; leaves edit mode only if it is currently active.
        /// </summary>
        private void BtnRunMode_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            if (isEditMode) {
                isEditMode = false;
                UpdateModeButtons();
                OnRunModeActivated();
            }
        }

        /// <summary>
        /// Paints the active mode button green and the other gray; it dereferences both mode
        /// buttons, so it works only after add_designmode_ele has created them.
        /// </summary>
        private void UpdateModeButtons() {
            // 编辑模式按钮样式
            if (isEditMode) {
                // 编辑模式选中状态
                btnEditMode.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                    StartPoint = new Windows.Foundation.Point(0, 0),
                    EndPoint = new Windows.Foundation.Point(1, 1),
                    GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 0, 180, 0),
                            Offset = 0
                        },
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 0, 120, 0),
                            Offset = 1
                        }
                    }
                };
                btnEditMode.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 200, 0));
                (btnEditMode.Child as TextBlock).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255));

                // 运行模式未选中状态
                btnRunMode.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                    StartPoint = new Windows.Foundation.Point(0, 0),
                    EndPoint = new Windows.Foundation.Point(1, 1),
                    GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 128, 128, 128),
                            Offset = 0
                        },
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 80, 80, 80),
                            Offset = 1
                        }
                    }
                };
                btnRunMode.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 100, 100, 100));
                (btnRunMode.Child as TextBlock).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 200, 200, 200));
            } else {
                // 运行模式选中状态
                btnRunMode.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                    StartPoint = new Windows.Foundation.Point(0, 0),
                    EndPoint = new Windows.Foundation.Point(1, 1),
                    GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 0, 180, 0),
                            Offset = 0
                        },
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 0, 120, 0),
                            Offset = 1
                        }
                    }
                };
                btnRunMode.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 200, 0));
                (btnRunMode.Child as TextBlock).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255));

                // 编辑模式未选中状态
                btnEditMode.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                    StartPoint = new Windows.Foundation.Point(0, 0),
                    EndPoint = new Windows.Foundation.Point(1, 1),
                    GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 128, 128, 128),
                            Offset = 0
                        },
                        new Windows.UI.Xaml.Media.GradientStop {
                            Color = Windows.UI.Color.FromArgb(255, 80, 80, 80),
                            Offset = 1
                        }
                    }
                };
                btnEditMode.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 100, 100, 100));
                (btnEditMode.Child as TextBlock).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 200, 200, 200));
            }
        }

        /// <summary>
        /// Edit and run activation both pass the new state to UISetFast.EditModeChange, true for
        /// edit and false for run.
        /// </summary>
        private void OnEditModeActivated() {
            // 触发编辑模式相关逻辑
            UISetFast.EditModeChange(true);
        }

        private void OnRunModeActivated() {
            // 触发运行模式相关逻辑
            UISetFast.EditModeChange(false);
        }

        /// <summary>
        /// Saves first and only asks for confirmation after a successful save, so answering No
        /// leaves the changes saved and keeps the client running.
        /// </summary>
        private void BtnExitClient_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            // 保存设计模式更改
            var saveResult = UISetFast.design_item_savechange();
            // On a failed save an error message is published and the method returns without
            // showing the exit prompt.
            if (!saveResult) {
                // 保存失败，提示用户
                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("保存设计失败！") });
                return;
            }
            // Any answer other than Yes, including closing the dialog, aborts the exit.
            if (System.Windows.MessageBox.Show(PepeLang.trans("所有操作已保存。是否确认退出客户端？"), PepeLang.trans("退出提醒"), System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes) {
                return;
            }
            // 退出应用程序
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Shuts down the WPF application after a Yes answer without calling any save routine.
        /// </summary>
        private void BtnExitWithoutSave_PointerPressed(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            if (System.Windows.MessageBox.Show(PepeLang.trans("确定要退出而不保存当前更改吗？"), PepeLang.trans("退出提醒"), System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes) {
                return;
            }
            // 直接退出，不保存更改
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Gray on both buttons for a count of 0, otherwise green for save and red for discard;
        /// only brushes change, and the press handlers stay attached in either case. For
        /// changeCount 3 the label reads the translated form of the format with 3 filled in.
        /// </summary>
        internal void UpdateExitButtons(int changeCount = 0) {
            if (changeCount == 0) {
                // 无未保存更改时，禁用按钮
                SetButtonGray(btnExitClient);
                SetButtonGray(btnExitWithoutSave);
            } else {
                // 当有未保存更改时，激活按钮
                SetButtonGreen(btnExitClient);
                SetButtonRed(btnExitWithoutSave);
            }
            // The label exists only in design mode, so outside it only the colours would be set.
            if (tb_design_change_count != null) {
                tb_design_change_count.Text = PepeLang.trans_fmt("保存并退出（新改 {0} 个）", changeCount);
            }
        }

        /// <summary>
        /// SetButtonGray, SetButtonGreen and SetButtonRed each build new brushes on every call and
        /// recolour the text only when the Border's child is a TextBlock.
        /// </summary>
        private void SetButtonGray(Windows.UI.Xaml.Controls.Border button) {
            button.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(1, 1),
                GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 128, 128, 128),
                                Offset = 0
                            },
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 80, 80, 80),
                                Offset = 1
                            }
                        }
            };
            button.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 100, 100, 100));
            if (button.Child is TextBlock) {
                ((TextBlock)button.Child).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 200, 200, 200));
            }
        }

        private void SetButtonGreen(Windows.UI.Xaml.Controls.Border button) {
            button.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(1, 1),
                GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 0, 180, 0),
                                Offset = 0
                            },
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 0, 120, 0),
                                Offset = 1
                            }
                        }
            };
            button.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 200, 0));
            if (button.Child is TextBlock) {
                ((TextBlock)button.Child).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255));
            }
        }
        private void SetButtonRed(Windows.UI.Xaml.Controls.Border button) {
            button.Background = new Windows.UI.Xaml.Media.LinearGradientBrush {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(1, 1),
                GradientStops = new Windows.UI.Xaml.Media.GradientStopCollection {
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 220, 53, 69),
                                Offset = 0
                            },
                            new Windows.UI.Xaml.Media.GradientStop {
                                Color = Windows.UI.Color.FromArgb(255, 180, 35, 50),
                                Offset = 1
                            }
                        }
            };
            button.BorderBrush = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 200, 35, 51));
            if (button.Child is TextBlock) {
                ((TextBlock)button.Child).Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255));
            }
        }
        /// <summary>
        /// Public counterpart of the mode buttons: a repeated value is ignored, and a real change
        /// repaints the buttons before notifying UISetFast.
        /// </summary>
        public void SetEditMode(bool editMode) {
            if (isEditMode != editMode) {
                isEditMode = editMode;
                UpdateModeButtons();
                if (isEditMode)
                    OnEditModeActivated();
                else
                    OnRunModeActivated();
            }
        }

        /// <summary>
        /// Always passes the default count of 0, so it returns both exit buttons to gray and resets
        /// the label count to 0.
        /// </summary>
        public void UpdateExitButtonsState() {
            UpdateExitButtons();
        }
        /// <summary>
        /// Backdrop press handler: closes the element pop_common currently shows, which may be null
        /// when nothing is shown.
        /// </summary>
        private void cv_camera_container_MouseLeftButtonDown23(object sender, object e) {
            close_pop_common(pop_common.Content as Windows.UI.Xaml.FrameworkElement);
        }

        /// <summary>
        /// Plays the 500 ms close animation at once, then in a second begin_do_ui call (given 1000)
        /// detaches fe, unsubscribes it if it implements IMsgManager and hides the overlay.
        /// </summary>
        private void close_pop_common(Windows.UI.Xaml.FrameworkElement fe) {
            try {
                // Sets GlobalInfo.KeyListenGo before any UI work, so key listening resumes even if
                // the animation later fails.
                GlobalInfo.KeyListenGo = true;
                gridContainer.begin_do_ui(() => {
                    try {
                        AnimationHelper_Uwp.apply_animation_for_ui(
                            new do_event_info() { do_event = eventtype.do_animation, do_event_param = new param_info() { animation_type = ShaderEffectType.ui_close_scaleversion_keepposition, animation_dur_millsec = 500, visible_after_event = false } },
                        grid_pop_common,
                        null);
                    } catch (Exception ex) {
                        Loger.error(ex);
                    }
                });
                gridContainer.begin_do_ui(() => {
                    try {
                        // If a different element was shown in between, content and overlay
                        // visibility are left alone and only fe's own bookkeeping runs.
                        bool still_shown = pop_common.Content == fe;
                        if (still_shown) pop_common.Content = null;
                        // fe is removed from the main window's popup list whether or not it is
                        // still displayed.
                        MainWindow.winmain.pop_common_eles_uwp.Remove(fe);
                        if (fe is IMsgManager) {
                            (fe as IMsgManager).SubscribeRemove();
                        }
                        // The overlay is collapsed only when fe was still the displayed element,
                        // so a newer popup opened meanwhile stays visible.
                        if (still_shown) grid_pop_common.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    } catch (Exception ex) {
                        Loger.error(ex);
                    }
                }, 1000);
            } catch (Exception exx) {
                Loger.error(exx);
            }
        }

        /// <summary>
        /// Maps the source element's local origin (0, 0) into relativeToElement's coordinates,
        /// giving the source's top-left corner as seen from the other element.
        /// </summary>
        private System.Windows.Point GetRelativePosition(System.Windows.UIElement sourceElement, System.Windows.UIElement relativeToElement) {
            var transform = sourceElement.TransformToVisual(relativeToElement);
            var point = transform.Transform(new System.Windows.Point(0, 0));
            return point;
        }

        /// <summary>
        /// ps[0] is the target element, ps[1] the element whose bounds define the pivot, ps[2]
        /// optionally the pointer event; it records the press point, pivot, start distance and
        /// angle, marks the pivot and shows the scale/rotate canvas.
        /// </summary>
        void OnMouseActionStart(object[] ps) {
            try {
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                Windows.UI.Xaml.UIElement uie = ps[1] as Windows.UI.Xaml.UIElement;
                // When ps[2] is not a pointer event, pt_mouse_dn keeps its previous value and the
                // start distance and angle are taken from that older point.
                if (ps[2] is Windows.UI.Xaml.Input.PointerRoutedEventArgs) {
                    Windows.UI.Xaml.Input.PointerRoutedEventArgs pre = ps[2] as Windows.UI.Xaml.Input.PointerRoutedEventArgs;
                    pt_mouse_dn = pre.GetCurrentPoint(grid_mouse_assit).Position;
                }

                // Transforms the element's full render rectangle into canvas coordinates, so any
                // scale or rotation applied to it is reflected in the bounds.
                Windows.Foundation.Rect visba = (uie as Windows.UI.Xaml.FrameworkElement)
                    .TransformToVisual(grid_mouse_assit)
                    .TransformBounds(new Windows.Foundation.Rect(0, 0, uie.RenderSize.Width, uie.RenderSize.Height));

                // Pivot is the center of the transformed bounds: bounds at x 100, width 50 give
                // centerX 125.
                double centerX = visba.X + visba.Width / 2;
                double centerY = visba.Y + visba.Height / 2;
                pt_source_center = new System.Windows.Point(centerX, centerY);

                // Coordinates are rounded to ints because System.Drawing.Point takes integers; a
                // press exactly on the pivot yields a start distance of 0.
                dist_before_dn = ImgHelper.ptDist(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)));
                ag_before_dn = ImgHelper.LineAngle(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_source_center.Y)));
                // Removes the previous marker before adding a new one, so the canvas holds a
                // single pivot marker.
                grid_mouse_assit.Children.Clear();
                var ell = new Ellipse() {
                    Width = 9,
                    Height = 9,
                    Stroke = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(255, 0, 84, 166)),
                    StrokeThickness = 3
                };
                // Offsetting by half the 9-pixel size (4.5) centers the ring on the pivot rather
                // than placing its corner there.
                Windows.UI.Xaml.Controls.Canvas.SetLeft(ell, pt_source_center.X - ell.Width / 2);
                Windows.UI.Xaml.Controls.Canvas.SetTop(ell, pt_source_center.Y - ell.Height / 2);
                grid_mouse_assit.Children.Add(ell);
                grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Visible;
                mouse_assist_going = true;
                // Recorded pointer paths are dropped at the start of each scale/rotate gesture.
                activePointers.Clear();
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Ends the scale/rotate gesture without publishing any result; the canvas is collapsed and
        /// stops receiving input.
        /// </summary>
        void OnMouseActionStop(object[] ps) {
            mouse_assist_going = false;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }

        /// <summary>
        /// In test mode the event is marked handled only while a gesture runs; outside test mode it
        /// is forwarded without being marked, and the overload checks the flag itself.
        /// </summary>
        private void grid_mouse_assit_MouseMove(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                uint PointerId = e.Pointer.PointerId;
                if (GlobalInfo.IsTestMode) {
                    if (!mouse_assist_going) return;
                    e.Handled = true;
                }
                grid_mouse_assit_MouseMove(e.GetCurrentPoint(grid_mouse_assit).Position);
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Publishes the target, the scale ratio against the start distance and the angle
        /// ImgHelper.LineAngle returns for pivot, press point and current point; nothing is sent
        /// while no gesture is active.
        /// </summary>
        private void grid_mouse_assit_MouseMove(Windows.Foundation.Point pt) {
            try {
                if (!mouse_assist_going) return;
                Windows.Foundation.Point pt_cur = pt;
                double dist = ImgHelper.ptDist(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_cur.X), StaticTool.RoundInt(pt_cur.Y)));
                // Ratio of current to starting pivot distance: pressed 100 px from the pivot and
                // now 150 px away gives 1.5, and 50 px gives 0.5.
                double c = dist / dist_before_dn;

                double ag = ImgHelper.LineAngle(new System.Drawing.Point(StaticTool.RoundInt(pt_source_center.X), StaticTool.RoundInt(pt_source_center.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_mouse_dn.X), StaticTool.RoundInt(pt_mouse_dn.Y)), new System.Drawing.Point(StaticTool.RoundInt(pt_cur.X), StaticTool.RoundInt(pt_cur.Y)));
                MsgManager.PublishMsg(Enums.PubMsgType.MouseScaleRotate_ResultChanged, new object[] { fe_mouse_action, c, ag });
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Any release on the scale/rotate canvas collapses it; a drag-stop message goes out only
        /// when a gesture was active, and its subscriber OnMouseDragStop also collapses the drag
        /// canvas.
        /// </summary>
        private void grid_mouse_assit_MouseUp(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                uint PointerId = e.Pointer.PointerId;
                e.Handled = true;
                grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                if (mouse_assist_going) {
                    mouse_assist_going = false;
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
                }
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Stylus variants of the release handler: same collapse and same single drag-stop message
        /// when a gesture was running.
        /// </summary>
        private void grid_mouse_assit_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e) {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            if (mouse_assist_going) {
                mouse_assist_going = false;
                MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
            }
        }

        private void grid_mouse_assit_StylusUp(object sender, System.Windows.Input.StylusEventArgs e) {
            e.Handled = true;
            grid_mouse_assit.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            if (mouse_assist_going) {
                mouse_assist_going = false;
                MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
            }
        }

        /// <summary>
        /// ps[0] is the target element and ps[1] optionally the pointer event; records the press
        /// point in drag-canvas coordinates, shows that canvas and clears all recorded pointer
        /// paths.
        /// </summary>
        void OnMouseDragStart(object[] ps) {
            try {
                fe_mouse_action = ps[0] as Windows.UI.Xaml.FrameworkElement;
                if (ps[1] is Windows.UI.Xaml.Input.PointerRoutedEventArgs) {
                    Windows.UI.Xaml.Input.PointerRoutedEventArgs pre = ps[1] as Windows.UI.Xaml.Input.PointerRoutedEventArgs;
                    // Without a pointer event the previous press point is kept, so offsets are
                    // measured from it.
                    pt_mouse_dn = pre.GetCurrentPoint(grid_mouse_assit_drag).Position;
                }
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Visible;
                mouse_assist_going = true;
                activePointers.Clear();
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// ps[1] and ps[2] must be boxed doubles, as the root grid handlers publish; any other type
        /// throws InvalidCastException, which is not caught here or in OnMouseDn and OnMouseUp.
        /// </summary>
        void OnMouseMove(object[] ps) {
            double X = (double)ps[1];
            double Y = (double)ps[2];
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) {// 演示过程图片移动
                kv.do_mousemove(X, Y);
            }
        }
        /// <summary>
        /// Same forwarding as OnMouseMove, calling do_mousedn on each animation item with the press
        /// coordinates.
        /// </summary>
        void OnMouseDn(object[] ps) {
            double X = (double)ps[1];
            double Y = (double)ps[2];
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) {// 演示过程图片移动
                kv.do_mousedn(X, Y);
            }
        }
        /// <summary>
        /// Same forwarding, calling do_mouseup on each animation item with the release coordinates.
        /// </summary>
        void OnMouseUp(object[] ps) {
            double X = (double)ps[1];
            double Y = (double)ps[2];
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) {// 演示过程图片移动
                kv.do_mouseup(X, Y);
            }
        }
        /// <summary>
        /// Ends a drag without publishing a result; the drag canvas stops receiving input once
        /// collapsed.
        /// </summary>
        void OnMouseDragStop(object[] ps) {
            mouse_assist_going = false;
            grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
        }
        /// <summary>
        /// Appends the pointer's position to its path; with two or more tracked pointers it
        /// publishes scale and rotation, otherwise the offset from the press point.
        /// </summary>
        private void grid_mouse_assit_MouseMove2(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                if (!mouse_assist_going) return;
                e.Handled = true;
                uint pointerId = e.Pointer.PointerId;
                var pointPos = e.GetCurrentPoint(grid_mouse_assit).Position;
                // A pointer seen first during a move gets a new path whose first point is this
                // move, not a press.
                if (!activePointers.ContainsKey(pointerId)) activePointers[pointerId] = new List<Windows.Foundation.Point>();
                activePointers[pointerId].Add(pointPos);
                // Counts pointers, not points, so a second finger that has moved only once still
                // leads into the two-finger branch and then returns below.
                if (activePointers.Count >= 2) {
                    // 只处理最近的两个手指
                    var pn = activePointers.Where(a => a.Value.Count >= 2).ToList();
                    // At least two pointers must each have two or more points; otherwise this move
                    // publishes nothing.
                    if (pn.Count < 2) return;
                    // Takes the last two entries in the dictionary's enumeration order.
                    pn = pn.Skip(pn.Count - 2).Take(2).ToList();
                    double c = 1;
                    double ag;
                    // Baseline is the distance between the first recorded points of the two
                    // fingers, current is between their latest points.
                    double dist_incr = CalculateDistance(pn[0].Value.First(), pn[1].Value.First());
                    double dist_cur = CalculateDistance(pn[0].Value.Last(), pn[1].Value.Last());
                    double incr = dist_cur - dist_incr;
                    // Fingers 100 px apart at the start and 150 px apart now give a scale of 1.5;
                    // if both first points coincide the double division gives infinity or NaN
                    // instead of throwing.
                    c = dist_cur / dist_incr;
                    ag = 0;
                    // The rotation calculation keeps its own smoothing state across calls until
                    // ResetRotationState runs.
                    ag = CalculateOptimizedRotationAngle(pn[0].Value, pn[1].Value);
                    // Uses the same message as the scale/rotate canvas, so subscribers handle both
                    // gesture sources alike.
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseScaleRotate_ResultChanged, new object[] { fe_mouse_action, c, ag });
                } else {
                    var pointPos2 = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                    // Sends the target, the offset from the press point, and the current point:
                    // pressed at (100, 200) and now at (130, 180) gives (30, -20, 130, 180).
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseDrag_ResultChanged, new object[] { fe_mouse_action, pointPos2.X - pt_mouse_dn.X, pointPos2.Y - pt_mouse_dn.Y, pointPos2.X, pointPos2.Y });
                }
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 重置旋转状态 - 当所有手指离开时调用
        /// </summary>
        private void ResetRotationState() {
            // Clears every rotation field, so the next call of CalculateOptimizedRotationAngle
            // starts from zero and seeds its state again.
            isRotationActive = false;
            lastRotationAngle = 0;
            accumulatedRotationAngle = 0;
            lastRotationCenter = new Windows.Foundation.Point();
        }
        /// <summary>
        /// Drops the released pointer's path; rotation state resets only once no pointers remain,
        /// but the drag canvas collapses on any release, even while another finger is down.
        /// </summary>
        private void grid_mouse_assit_MouseUp2(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                uint pointerId = e.Pointer.PointerId;
                activePointers.Remove(pointerId);

                // 重置旋转状态当所有手指离开时
                if (activePointers.Count == 0) {
                    ResetRotationState();
                }

                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                if (mouse_assist_going) {
                    // Publishing MouseDragStop reaches OnMouseDragStop through MsgManager, which
                    // also clears the flag and collapses the canvas.
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
                    if (mouse_assist_going) {
                        mouse_assist_going = false;
                        MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
                    }
                }
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Stylus release on the drag canvas resets rotation state unconditionally, unlike the
        /// pointer handler that waits for every pointer to lift.
        /// </summary>
        private void grid_mouse_assit_drag_PreviewStylusUp(object sender, System.Windows.Input.StylusEventArgs e) {
            try {
                ResetRotationState(); // 确保重置旋转状态
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                if (mouse_assist_going) {
                    mouse_assist_going = false;
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
                }
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Same as the preview stylus handler: reset rotation, collapse the canvas and end an
        /// active drag with a single stop message.
        /// </summary>
        private void grid_mouse_assit_drag_StylusUp(object sender, System.Windows.Input.StylusEventArgs e) {
            try {
                ResetRotationState(); // 确保重置旋转状态
                e.Handled = true;
                grid_mouse_assit_drag.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                if (mouse_assist_going) {
                    mouse_assist_going = false;
                    MsgManager.PublishMsg(Enums.PubMsgType.MouseDragStop);
                }
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Euclidean distance: (0, 0) to (3, 4) gives 5.
        /// </summary>
        public static double CalculateDistance(Windows.Foundation.Point p1, Windows.Foundation.Point p2) {
            double x = p2.X - p1.X;
            double y = p2.Y - p1.Y;
            return Math.Sqrt(x * x + y * y);
        }
        /// <summary>
        /// Returns the accumulated smoothed rotation in degrees between the line joining the
        /// fingers' first points and the line joining their latest points; fewer than two points in
        /// either path, or any exception, gives 0.
        /// </summary>
        private double CalculateOptimizedRotationAngle(List<Windows.Foundation.Point> finger1Path, List<Windows.Foundation.Point> finger2Path) {
            try {
                // Both paths need a start and a current point before an angle can be measured.
                if (finger1Path == null || finger2Path == null || finger1Path.Count < 2 || finger2Path.Count < 2) {
                    return 0;
                }

                // 获取起始点和结束点
                Windows.Foundation.Point finger1Start = finger1Path.First();
                Windows.Foundation.Point finger2Start = finger2Path.First();
                Windows.Foundation.Point finger1Current = finger1Path.Last();
                Windows.Foundation.Point finger2Current = finger2Path.Last();

                // 计算中心点
                Windows.Foundation.Point startCenter = new Windows.Foundation.Point(
                    (finger1Start.X + finger2Start.X) / 2,
                    (finger1Start.Y + finger2Start.Y) / 2
                );
                Windows.Foundation.Point currentCenter = new Windows.Foundation.Point(
                    (finger1Current.X + finger2Current.X) / 2,
                    (finger1Current.Y + finger2Current.Y) / 2
                );

                // 计算两条手指线段的角度变化
                double startAngle = CalculateAngleBetweenPoints(finger1Start, finger2Start);
                // Both angles lie in (-180, 180]; the loops below wrap their difference, so a
                // start at 170 and a current of -170 gives -340 and then 20.
                double currentAngle = CalculateAngleBetweenPoints(finger1Current, finger2Current);

                // 计算角度差（处理360度边界问题）
                double angleDiff = currentAngle - startAngle;
                while (angleDiff > 180) angleDiff -= 360;
                while (angleDiff < -180) angleDiff += 360;

                // 应用死区过滤 - 忽略小角度变化
                if (Math.Abs(angleDiff) < ROTATION_DEAD_ZONE) {
                    // A raw difference under ROTATION_DEAD_ZONE, such as 1.5 degrees, is set to
                    // zero, and the smoothing below then decays toward zero.
                    angleDiff = 0;
                }

                // 应用平滑处理
                if (!isRotationActive) {
                    // 首次检测到旋转时，初始化状态
                    isRotationActive = true;
                    // The first call after a reset starts smoothing from 0 and takes the start
                    // midpoint as the last center.
                    lastRotationAngle = 0;
                    lastRotationCenter = startCenter;
                }

                // 平滑角度变化
                double smoothedAngle = angleDiff * (1 - ROTATION_SMOOTHING_FACTOR) + lastRotationAngle * ROTATION_SMOOTHING_FACTOR;

                // 计算增量角度
                double deltaRotation = smoothedAngle - lastRotationAngle;
                // With factor 0.8 and a steady raw angle of 10: the first call gives smoothed 2,
                // delta 2, total 2; the next gives 3.6, delta 1.6, total 3.6. Since every delta is
                // the change in lastRotationAngle and both start at 0, the total always equals the
                // current smoothed angle.
                accumulatedRotationAngle += deltaRotation;

                // 更新状态
                lastRotationAngle = smoothedAngle;
                lastRotationCenter = currentCenter;

                return accumulatedRotationAngle;
            } catch (Exception ex) {
                Loger.error(string.Format("CalculateOptimizedRotationAngle error: {0}", ex));
                return 0;
            }
        }

        /// <summary>
        /// 计算两点之间的角度
        /// </summary>
        private double CalculateAngleBetweenPoints(Windows.Foundation.Point p1, Windows.Foundation.Point p2) {
            // Direction of the line from p1 to p2 in degrees; with screen Y growing downward, dx 0
            // and dy 10 give 90, pointing straight down.
            double dx = p2.X - p1.X;
            double dy = p2.Y - p1.Y;
            return Math.Atan2(dy, dx) * 180.0 / Math.PI;
        }
        /// <summary>
        /// Time of the previous press, starting at DateTime.MinValue so the very first press never
        /// counts as a double press.
        /// </summary>
        DateTime dt_last_win_mousedown = DateTime.MinValue;
        /// <summary>
        /// Two presses within 300 ms in the top 50 px move the window to the default solution
        /// offset on the screen under the cursor; otherwise, while GlobalInfo.is_lock_open is set,
        /// a press lets the window be dragged.
        /// </summary>
        private void win_MouseLeftButtonDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            var newtime = DateTime.Now;
            var ts = (newtime - dt_last_win_mousedown).TotalMilliseconds;
            dt_last_win_mousedown = DateTime.Now;
            // ts is measured before the timestamp is refreshed, so each press compares with the
            // one before it.
            if (ts < 300 && e.GetCurrentPoint(gridContainerRoot).Position.Y < 50) {
                Screen screen = Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                // 恢复窗口到默认位置
                this.Left = GlobalInfo.DefaultSolution.solu.left + screen.Bounds.Left;
                this.Top = GlobalInfo.DefaultSolution.solu.top + screen.Bounds.Top;
            } else {
                if (!GlobalInfo.is_lock_open) return;
                var sp = e.GetCurrentPoint(gridContainerRoot).Position.Y;
                // The condition sp - 50 < 50 holds for any pointer Y below 100.
                if (sp - 50 < 50) {
                    try {
                        // WPF's DragMove throws InvalidOperationException when the left mouse
                        // button is not down, as with touch input; the exception is swallowed.
                        this.DragMove();
                    } catch (Exception) {
                    }
                }
            }
        }


        /// <summary>
        /// Removes one position equal to the release point from the pointer's path, creating an
        /// empty path first if the id is unknown, then publishes MouseUp with drag-canvas
        /// coordinates.
        /// </summary>
        private void win_PreviewMouseUp(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                uint pointerId = e.Pointer.PointerId;
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit).Position;
                if (!activePointers.ContainsKey(pointerId)) activePointers[pointerId] = new List<Windows.Foundation.Point>();
                // List.Remove drops only the first equal point and does nothing when the release
                // point was never recorded.
                activePointers[pointerId].Remove(pt);
                Windows.Foundation.Point pt2 = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                // fe_mouse_action may be null or left over from an earlier gesture; subscribers
                // receive it as is.
                MsgManager.PublishMsg(Enums.PubMsgType.MouseUp, new object[] { fe_mouse_action, pt2.X, pt2.Y });
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Logs the raw press through PrintFlowDiagnostics, appends the press point to that
        /// pointer's path and publishes MouseDn with drag-canvas coordinates.
        /// </summary>
        private void win_PreviewMouseDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                PrintFlowDiagnostics.OnRawPointerPressed(e, gridContainerRoot);
                uint pointerId = e.Pointer.PointerId;
                Windows.Foundation.Point pt = e.GetCurrentPoint(grid_mouse_assit).Position;
                if (!activePointers.ContainsKey(pointerId)) activePointers[pointerId] = new List<Windows.Foundation.Point>();
                // When this press is recorded after the last clear, it becomes the path's first
                // point, which the two-finger calculations in MouseMove2 use as their baseline.
                activePointers[pointerId].Add(pt);
                Windows.Foundation.Point pt2 = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                // The press position is taken again relative to the drag canvas, since the
                // raw-pointer messages carry drag-canvas coordinates.
                MsgManager.PublishMsg(Enums.PubMsgType.MouseDn, new object[] { fe_mouse_action, pt2.X, pt2.Y });
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Publishes every move over the root grid, whether or not a gesture is active, with the
        /// target element and drag-canvas coordinates.
        /// </summary>
        private void win_PreviewMouseMove(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e) {
            try {
                Windows.Foundation.Point pt2 = e.GetCurrentPoint(grid_mouse_assit_drag).Position;
                MsgManager.PublishMsg(Enums.PubMsgType.MouseMove, new object[] { fe_mouse_action, pt2.X, pt2.Y });
            } catch (Exception ex) {
                Loger.error(ex);
            }
        }
        #endregion
    }
}
