/*
 * Builds a bottom-left status strip entirely in code. The strip has a version and serial label,
 * and printer, camera and network icons, each paired with a green or red dot whose visibility is
 * bound to a property path. A UV printer section adds a dot, an animated printing bar and a
 * tap-to-open details flyout, all following four numeric state codes. The constructor subscribes
 * to four MsgManager messages; each handler copies one code from GlobalInfo.key_val_dict into
 * uvStatusInfo and calls UpdateUvStatusUI, which shows one indicator and rebuilds the flyout rows.
 * GetStatusBorder must run first because it creates every control the handlers and SetThemeMode
 * write to. The text and icon color is either a fixed gray or a gray derived with OpenCV from the
 * brightness of the background image's bottom-left corner.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;
using Demo.BadgePrint.WPF;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// Not itself a XAML control: its visible output is the Border returned by GetStatusBorder, and
    /// every control field below stays null until that method has run.
    /// </summary>
    public class UC_DeviceStatusBar
    {
        /// <summary>
        /// Holds the flyout rows. Children 0 and 1 are the header and divider added in
        /// CreateUvDetailsFlyout, and UpdateFlyoutContent rebuilds everything after them.
        /// </summary>
        Windows.UI.Xaml.Controls.StackPanel flyoutContentPanel = null;
        internal Windows.UI.Xaml.Controls.Image imgDeviceStatus = null;
        internal Windows.UI.Xaml.Controls.TextBlock versionTextBlock = null;
        internal Windows.UI.Xaml.Controls.TextBlock snTextBlock = null;
        /// <summary>
        /// Each ok/error pair is assigned through the out parameters of CreateStatusIndicator
        /// inside GetStatusBorder; their visibility comes from bindings, and no code in this class
        /// sets it.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Grid grid_device_ok = null;
        internal Windows.UI.Xaml.Controls.Grid grid_device_error = null;
        internal Windows.UI.Xaml.Controls.Grid grid_camera_ok = null;
        internal Windows.UI.Xaml.Controls.Grid grid_camera_error = null;
        internal Windows.UI.Xaml.Controls.Grid grid_net_ok = null;
        internal Windows.UI.Xaml.Controls.Grid grid_net_error = null;
        /// <summary>
        /// The four UV grids are created collapsed by CreateUvStatusIndicator and switched only by
        /// UpdateUvStatusUI, which treats a null in any of them as not built yet.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Grid grid_uv_ok = null;
        internal Windows.UI.Xaml.Controls.Grid grid_uv_error = null;
        internal Windows.UI.Xaml.Controls.Grid grid_uv_warning = null;
        internal Windows.UI.Xaml.Controls.Grid grid_uv_disable = null;
        /// <summary>
        /// Animated bar shown instead of a dot while the UV printer reports printing; its
        /// storyboard is started once in GetStatusBorder.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Border uvPrintingIndicator = null;
        internal Windows.UI.Xaml.Controls.StackPanel uvStatusContainer = null;
        internal Windows.UI.Xaml.Controls.Flyout uvDetailsFlyout = null;
        internal Windows.UI.Xaml.Controls.TextBlock uvTextBlock = null;
        /// <summary>
        /// Gathers the four UV codes plus the address from separate messages. Each handler changes
        /// one field, and the overall status is then recomputed from all of them together.
        /// </summary>
        private UvPrinterStatusInfo uvStatusInfo = new UvPrinterStatusInfo();
        /// <summary>
        /// Kept so SetThemeMode can recolor the icon strokes after the icons are built.
        /// </summary>
        private Path printerIconPath = null;
        private Path cameraIconPath = null;
        private Path networkIconPath = null;

        /// <summary>
        /// Subscribes before any UI exists. A message that arrives before GetStatusBorder still
        /// updates uvStatusInfo, and the UI catches up when GetStatusBorder replays all four
        /// handlers.
        /// </summary>
        public UC_DeviceStatusBar()
        {
            MsgManager.AddActionToSubscriber("uv-state-conn-changed", on_uv_statechanged_conn);
            MsgManager.AddActionToSubscriber("uv-state-heatbeat-changed", on_uv_statechanged_heatbeat);
            MsgManager.AddActionToSubscriber("uv-state-printer-changed", on_uv_statechanged_printer);
            MsgManager.AddActionToSubscriber("uv-state-printerink-changed", on_uv_statechanged_ink);
        }

        /// <summary>
        /// Reads the connection code only when its key exists, so an absent key leaves the previous
        /// value in place. It also reloads IP and port from the main-window settings on every call,
        /// so the flyout address follows the current settings. Any exception is logged and
        /// swallowed.
        /// </summary>
        private void on_uv_statechanged_conn()
        {
            try
            {
                string key = "uv-state-conn";
                if (GlobalInfo.key_val_dict.ContainsKey(key))
                {
                    uvStatusInfo.ConnStatus = StaticTool.ValInt(GlobalInfo.key_val_dict[key]);
                    var appSettings = AppSettingsManager.Instance;
                    var mainSettings = appSettings.GetMainWindowSettings();
                    uvStatusInfo.Ip = mainSettings.PrintIP; 
                    uvStatusInfo.Port = mainSettings.PrintPort;
                    UpdateUvStatusUI();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same pattern as the connection handler, for the heartbeat code only; the address is left
        /// untouched.
        /// </summary>
        private void on_uv_statechanged_heatbeat()
        {
            try
            {
                string key = "uv-state-heatbeat";
                if (GlobalInfo.key_val_dict.ContainsKey(key))
                {
                    uvStatusInfo.HeartbeatStatus = StaticTool.ValInt(GlobalInfo.key_val_dict[key]);
                    UpdateUvStatusUI();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same pattern for the printer code, which decides the Printing, Ok, Warning or Error
        /// choice together with the other codes.
        /// </summary>
        private void on_uv_statechanged_printer()
        {
            try
            {
                string key = "uv-state-printer";
                if (GlobalInfo.key_val_dict.ContainsKey(key))
                {
                    uvStatusInfo.PrinterStatus = StaticTool.ValInt(GlobalInfo.key_val_dict[key]);
                    UpdateUvStatusUI();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same pattern for the ink code.
        /// </summary>
        private void on_uv_statechanged_ink()
        {
            try
            {
                string key = "uv-state-printerink";
                if (GlobalInfo.key_val_dict.ContainsKey(key))
                {
                    uvStatusInfo.InkStatus = StaticTool.ValInt(GlobalInfo.key_val_dict[key]);
                    UpdateUvStatusUI();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Does nothing while any of the four grids is null, meaning GetStatusBorder has not built
        /// them yet. uvTextBlock is created earlier in GetStatusBorder than the grids, so it is set
        /// whenever this check passes.
        /// </summary>
        private void UpdateUvStatusUI()
        {
            if (grid_uv_ok == null || grid_uv_error == null || grid_uv_warning == null || grid_uv_disable == null)
                return;

            // The work is handed to StaticTool.begin_do_ui with grid_uv_ok as the element
            // argument. The overall status is read inside the delegate, so it reflects
            // uvStatusInfo when the delegate runs, not when this method was entered.
            StaticTool.begin_do_ui(grid_uv_ok, () =>
            {
                var overallStatus = uvStatusInfo.GetOverallStatus();
                // Everything is collapsed first so that at most one indicator is visible
                // afterwards. A status matching no case below leaves all of them collapsed and the
                // UV label as it was.
                grid_uv_ok.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                grid_uv_error.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                grid_uv_warning.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                grid_uv_disable.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                if (uvPrintingIndicator != null)
                    uvPrintingIndicator.Visibility = Windows.UI.Xaml.Visibility.Collapsed;

                switch (overallStatus)
                {
                    // Ok, Warning and Error each show their own colored dot and make the UV label
                    // visible.
                    case UvOverallStatus.Ok:
                        grid_uv_ok.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        uvTextBlock.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        break;
                    case UvOverallStatus.Warning:
                        grid_uv_warning.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        uvTextBlock.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        break;
                    case UvOverallStatus.Error:
                        grid_uv_error.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        uvTextBlock.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        break;
                    // Printing shows the animated bar instead of a dot. Its storyboard already
                    // runs continuously, so only visibility changes here.
                    case UvOverallStatus.Printing:
                        if (uvPrintingIndicator != null)
                            uvPrintingIndicator.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        uvTextBlock.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        break;
                    // Disabled shows no indicator, grid_uv_disable included, and hides the UV
                    // label, so the UV section is empty.
                    case UvOverallStatus.Disabled:
                        uvTextBlock.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        break;
                }

                // The rows are rebuilt on every state change even while the flyout is closed, so
                // opening it shows current values.
                if (uvDetailsFlyout != null)
                {
                    UpdateFlyoutContent();
                }
            });
        }

        /// <summary>
        /// Builds the details flyout once: a white rounded Border around flyoutContentPanel holding
        /// a header, a divider and the rows from UpdateFlyoutContent. It assigns flyoutContentPanel
        /// as a side effect, and UpdateFlyoutContent needs that field before it does anything.
        /// Returns null on failure, which the tap handlers check for.
        /// </summary>
        private Flyout CreateUvDetailsFlyout()
        {
            try
            {
                var flyout = new Flyout();
                // Top placement opens the flyout above the status strip it is shown at.
                flyout.Placement = global::Windows.UI.Xaml.Controls.Primitives.FlyoutPlacementMode.Top;

                var flyoutContent = new Border
                {
                    Background = new SolidColorBrush(Colors.White),
                    CornerRadius = new CornerRadius(8),
                    Padding = new Thickness(0),
                    BorderBrush = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(40, 0, 0, 0)),
                    BorderThickness = new Thickness(1)
                };

                // The 240 width ties to the opening animation, whose CenterX of 120 is about half
                // of it, so the content scales out from its top center.
                this.flyoutContentPanel = new StackPanel
                {
                    Width = 240,
                    Padding = new Thickness(12)
                };

                // 添加标题
                var headerPanel = new StackPanel
                {
                    Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 8)
                };

                var titleText = new TextBlock
                {
                    Text = $"● {PepeLang.trans("UV打印机")}",
                    FontSize = 14,
                    FontWeight = FontWeights.Bold,
                    Foreground = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 40, 40, 40))
                };

                headerPanel.Children.Add(titleText);
                // The header must go in before the divider, because UpdateFlyoutContent keeps
                // exactly the first two children.
                flyoutContentPanel.Children.Add(headerPanel);

                // 添加分割线
                var divider = new Windows.UI.Xaml.Shapes.Rectangle
                {
                    Height = 1,
                    Fill = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 230, 230, 230)),
                    Margin = new Thickness(0, 0, 0, 8)
                };
                flyoutContentPanel.Children.Add(divider);

                // Fills rows from whatever uvStatusInfo holds now. In GetStatusBorder this runs
                // before the handlers are replayed, so these first rows are replaced moments later
                // by UpdateUvStatusUI.
                UpdateFlyoutContent();
                flyoutContent.Child = flyoutContentPanel;
                flyout.Content = flyoutContent;

                // A fresh transform and storyboard are made on each opening, starting again from
                // 80% scale and zero opacity, so every opening animates the same way.
                flyout.Opening += (s, e) =>
                {
                    if (flyout.Content is FrameworkElement uiElement)
                    {
                        // CenterY of 0 keeps the top edge fixed while the content grows.
                        uiElement.RenderTransform = new ScaleTransform
                        {
                            ScaleX = 0.8,
                            ScaleY = 0.8,
                            CenterX = 120,
                            CenterY = 0
                        };
                        uiElement.Opacity = 0;

                        var storyboard = new Storyboard();
                        // BackEase with amplitude 0.3 and EaseOut overshoots slightly past 1.0
                        // before settling. Both scale animations take 200 ms while the fade ends
                        // at 150 ms.
                        var scaleXAnimation = new DoubleAnimation
                        {
                            From = 0.8,
                            To = 1.0,
                            Duration = new Duration(TimeSpan.FromMilliseconds(200)),
                            EasingFunction = new BackEase { Amplitude = 0.3, EasingMode = EasingMode.EaseOut }
                        };
                        // The scale animations target the ScaleTransform object just assigned, not
                        // the element, so the property path is the bare "ScaleX" or "ScaleY".
                        Storyboard.SetTarget(scaleXAnimation, uiElement.RenderTransform);
                        Storyboard.SetTargetProperty(scaleXAnimation, "ScaleX");

                        var scaleYAnimation = new DoubleAnimation
                        {
                            From = 0.8,
                            To = 1.0,
                            Duration = new Duration(TimeSpan.FromMilliseconds(200)),
                            EasingFunction = new BackEase { Amplitude = 0.3, EasingMode = EasingMode.EaseOut }
                        };
                        Storyboard.SetTarget(scaleYAnimation, uiElement.RenderTransform);
                        Storyboard.SetTargetProperty(scaleYAnimation, "ScaleY");

                        var opacityAnimation = new DoubleAnimation
                        {
                            From = 0,
                            To = 1,
                            Duration = new Duration(TimeSpan.FromMilliseconds(150))
                        };
                        // Opacity is animated on the element itself, unlike the scale, which goes
                        // through its transform.
                        Storyboard.SetTarget(opacityAnimation, uiElement);
                        Storyboard.SetTargetProperty(opacityAnimation, "Opacity");

                        storyboard.Children.Add(scaleXAnimation);
                        storyboard.Children.Add(scaleYAnimation);
                        storyboard.Children.Add(opacityAnimation);
                        storyboard.Begin();
                    }
                };

                return flyout;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Does nothing until CreateUvDetailsFlyout has set flyoutContentPanel. Drops every child
        /// after the first two and appends five rows in a fixed order: address, connection,
        /// heartbeat, printer and ink. A failure is logged and leaves whatever rows were already
        /// added.
        /// </summary>
        private void UpdateFlyoutContent()
        {
            if (flyoutContentPanel == null)
                return;

            try
            {
                while (flyoutContentPanel.Children.Count > 2)
                {
                    // Removing index 2 repeatedly empties the tail while the header and divider
                    // stay in place; with five rows present the loop runs five times.
                    flyoutContentPanel.Children.RemoveAt(2);
                }

                // 添加IP地址行
                AddDetailRow(flyoutContentPanel, PepeLang.trans("连接"), $"{uvStatusInfo.Ip}:{uvStatusInfo.Port}");

                // 添加连接状态行
                string connText = uvStatusInfo.GetConnStatusText();
                // Connection code 0 is green, 2 is gray and any other value is red. This row and
                // the address row above are passed the same translated label.
                Color connColor = uvStatusInfo.ConnStatus == 0 ? Colors.Green :
                                  uvStatusInfo.ConnStatus == 2 ? Colors.Gray : Colors.Red;
                AddDetailRow(flyoutContentPanel, PepeLang.trans("连接"), connText, connColor);

                // 添加心跳状态行
                string heartbeatText = uvStatusInfo.GetHeartbeatStatusText();
                // Heartbeat is green only for code 3; every other value is red.
                Color heartbeatColor = uvStatusInfo.HeartbeatStatus == 3 ? Colors.Green : Colors.Red;
                AddDetailRow(flyoutContentPanel, PepeLang.trans("心跳"), heartbeatText, heartbeatColor);

                // 添加打印机状态行
                string printerText = uvStatusInfo.GetPrinterStatusText();
                // Printer codes 1 or 2 are green, 4 or 5 orange, 0 or 3 red, and any other value,
                // such as 6 or -1, gray.
                Color printerColor = uvStatusInfo.PrinterStatus == 1 || uvStatusInfo.PrinterStatus == 2 ? Colors.Green :
                                     uvStatusInfo.PrinterStatus == 4 || uvStatusInfo.PrinterStatus == 5 ? Colors.Orange :
                                     uvStatusInfo.PrinterStatus == 0 || uvStatusInfo.PrinterStatus == 3 ? Colors.Red : Colors.Gray;
                AddDetailRow(flyoutContentPanel, PepeLang.trans("状态"), printerText, printerColor);

                // 添加墨水状态行
                string inkText = uvStatusInfo.GetInkStatusText();
                // Ink is green for 0 and orange for any other code.
                Color inkColor = uvStatusInfo.InkStatus == 0 ? Colors.Green : Colors.Orange;
                AddDetailRow(flyoutContentPanel, PepeLang.trans("墨水"), inkText, inkColor);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Appends one two-column row: a fixed 60-pixel gray label column and a star column that
        /// takes the remaining width, with the value right-aligned in it. When valueColor is null,
        /// the value is drawn in dark gray (50, 50, 50).
        /// </summary>
        private void AddDetailRow(StackPanel parent, string label, string value, Windows.UI.Color? valueColor = null)
        {
            var rowGrid = new Grid { Margin = new Thickness(0, 0, 0, 6) };
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var labelText = new TextBlock
            {
                Text = label,
                FontSize = 12,
                Foreground = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 120, 120, 120)),
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center
            };
            Grid.SetColumn(labelText, 0);

            var valueText = new TextBlock
            {
                Text = value,
                FontSize = 12,
                FontWeight = FontWeights.SemiBold,
                Foreground = valueColor.HasValue ? new SolidColorBrush(valueColor.Value) :
                              new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 50, 50, 50)),
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                TextAlignment = Windows.UI.Xaml.TextAlignment.Right
            };
            Grid.SetColumn(valueText, 1);

            rowGrid.Children.Add(labelText);
            rowGrid.Children.Add(valueText);
            parent.Children.Add(rowGrid);
        }

        /// <summary>
        /// Builds the whole strip and returns its root Border, or null if any step throws. Handlers
        /// and SetThemeMode have no visible effect until this has run, because it assigns the
        /// fields they use. A second call builds a new tree and overwrites those fields, so later
        /// UV and theme updates reach only the newest one.
        /// </summary>
        internal Windows.UI.Xaml.Controls.Border GetStatusBorder()
        {
            try
            {
                // Anchored bottom-left at a fixed height of 20, with a margin of 30 on the left
                // and 18 at the bottom inside whatever container receives it.
                var statusBorder = new Windows.UI.Xaml.Controls.Border
                {
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Bottom,
                    Height = 20,
                    Background = new SolidColorBrush(Windows.UI.Colors.Transparent),
                    Margin = new Thickness(30, 0, 0, 18)
                };

                var statusStack = new StackPanel
                {
                    Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal
                };

                imgDeviceStatus = new Windows.UI.Xaml.Controls.Image
                {
                    Margin = new Thickness(0, 1, 0, -1)
                };

                var deviceViewbox = new Windows.UI.Xaml.Controls.Viewbox
                {
                    Height = 15,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    Margin = new Thickness(5, 2, 0, 0)
                };

                var deviceIndicators = new StackPanel
                {
                    Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                    Margin = new Thickness(0, 0, 15, 0)
                };

                var textAndCommonStats = new StackPanel
                {
                    Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                    Margin = new Thickness(0, 2, 0, 0)
                };

                snTextBlock = new TextBlock
                {
                    Foreground = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 80, 80, 80)),
                    Margin = new Thickness(0, 0, 20, 2),
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    Text = "SN: --"
                };

                // Each device group is an icon viewbox plus an ok/error dot pair; the out
                // arguments assign the grid fields as each indicator is built.
                printerIconPath = CreatePrinterPath();
                var printerIconViewbox = CreateIconViewbox(printerIconPath);
                // The second and third strings are the binding property paths that decide which of
                // the two dots is visible.
                var printerStatus = CreateStatusIndicator("ell_device_status", "PrinterOkVisible", "PrinterErrorVisible",
                    out grid_device_ok, out grid_device_error);

                cameraIconPath = CreateCameraPath();
                var cameraIconViewbox = CreateIconViewbox(cameraIconPath);
                var cameraStatus = CreateStatusIndicator("ell_camera_status", "CameraOkVisible", "CameraErrorVisible",
                    out grid_camera_ok, out grid_camera_error);

                networkIconPath = CreateNetworkPath();
                var networkIconViewbox = CreateIconViewbox(networkIconPath);
                var networkStatus = CreateStatusIndicator("ell_net_status", "NetworkOkVisible", "NetworkErrorVisible",
                    out grid_net_ok, out grid_net_error);


                uvStatusContainer = new StackPanel
                {
                    Orientation = Windows.UI.Xaml.Controls.Orientation.Horizontal,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0"),
                };

                // Starts collapsed; UpdateUvStatusUI shows it for every status except Disabled.
                uvTextBlock = new TextBlock
                {
                    Text = "UV",
                    Foreground = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 80, 80, 80)),
                    FontSize = 14,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    Margin = new Thickness(0, 0, 2, 2),
                    Visibility = Windows.UI.Xaml.Visibility.Collapsed
                };

                // A 35 by 10 pill whose RenderTransformOrigin of (0, 0.5) makes scaling grow it
                // from the left edge, vertically centered.
                uvPrintingIndicator = new Windows.UI.Xaml.Controls.Border
                {
                    Width = 35,
                    Height = 10,
                    CornerRadius = new CornerRadius(5),
                    Background = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 0, 255, 57)),
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    Margin = new Thickness(3, 0, 3, 0),
                    Visibility = Windows.UI.Xaml.Visibility.Collapsed,
                    RenderTransformOrigin = new Windows.Foundation.Point(0, 0.5)
                };

                // An initial ScaleX of 0 keeps the bar empty until the storyboard takes over; from
                // then on the animation keeps ScaleX between 0.2 and 1.
                var scaleTransform1 = new ScaleTransform { ScaleX = 0 };
                uvPrintingIndicator.RenderTransform = scaleTransform1;

                // Runs forever from here on, including while the bar is collapsed. With
                // AutoReverse, each cycle lasts 1.6 seconds: 0.8 growing and 0.8 shrinking.
                var printingAnimation = new Storyboard();
                printingAnimation.RepeatBehavior = Windows.UI.Xaml.Media.Animation.RepeatBehavior.Forever;

                var scaleXAnimation = new DoubleAnimation
                {
                    From = 0.2,
                    To = 1,
                    Duration = new Duration(TimeSpan.FromSeconds(0.8)),
                    AutoReverse = true,
                    EasingFunction = new CubicEase()
                    {
                        EasingMode = EasingMode.EaseInOut
                    }
                };

                Storyboard.SetTarget(scaleXAnimation, scaleTransform1);
                Storyboard.SetTargetProperty(scaleXAnimation, "ScaleX");

                printingAnimation.Children.Add(scaleXAnimation);
                printingAnimation.Begin();

                // All four UV grids start collapsed; the handler replay below makes the matching
                // one visible.
                var uvIndicators = CreateUvStatusIndicator(out grid_uv_ok, out grid_uv_error, out grid_uv_warning, out grid_uv_disable);

                uvStatusContainer.Children.Add(uvTextBlock);
                uvStatusContainer.Children.Add(uvPrintingIndicator);
                uvStatusContainer.Children.Add(uvIndicators);

                // The flyout must exist before the handlers are replayed, so that UpdateUvStatusUI
                // also refreshes its rows.
                uvDetailsFlyout = CreateUvDetailsFlyout();
                // Both a tap and a pointer press show the flyout anchored to the container. If
                // CreateUvDetailsFlyout failed and returned null, both handlers do nothing.
                uvStatusContainer.Tapped += (s, e) =>
                {
                    if (uvDetailsFlyout != null)
                    {
                        uvDetailsFlyout.ShowAt(uvStatusContainer);
                    }
                };

                uvStatusContainer.PointerPressed += (s, e) =>
                {
                    if (uvDetailsFlyout != null)
                    {
                        uvDetailsFlyout.ShowAt(uvStatusContainer);
                    }
                };

                // The hand cursor set on enter is put back to the arrow on exit; the second
                // CoreCursor argument is the cursor resource id.
                uvStatusContainer.PointerEntered += (s, e) =>
                {
                    Windows.UI.Xaml.Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Hand, 1);
                };

                uvStatusContainer.PointerExited += (s, e) =>
                {
                    Windows.UI.Xaml.Window.Current.CoreWindow.PointerCursor = new CoreCursor(CoreCursorType.Arrow,1);
                };

                // Replays all four handlers now that the grids and flyout exist, so state already
                // stored in GlobalInfo.key_val_dict shows at once. Run any earlier, they would hit
                // the null-grid early return in UpdateUvStatusUI.
                on_uv_statechanged_conn();
                on_uv_statechanged_heatbeat();
                on_uv_statechanged_printer();
                on_uv_statechanged_ink();

                // deviceViewbox wraps deviceIndicators, which receives no children in this method.
                deviceViewbox.Child = deviceIndicators;

                // The Add order sets the left-to-right order: label first, then icon and dot for
                // printer, camera and network, then the UV section.
                textAndCommonStats.Children.Add(snTextBlock);
                textAndCommonStats.Children.Add(printerIconViewbox);
                textAndCommonStats.Children.Add(printerStatus);
                textAndCommonStats.Children.Add(cameraIconViewbox);
                textAndCommonStats.Children.Add(cameraStatus);
                textAndCommonStats.Children.Add(networkIconViewbox);
                textAndCommonStats.Children.Add(networkStatus);
                textAndCommonStats.Children.Add(uvStatusContainer);

                statusStack.Children.Add(imgDeviceStatus);
                statusStack.Children.Add(deviceViewbox);
                statusStack.Children.Add(textAndCommonStats);
    
                statusBorder.Child = statusStack;

                // Replaces the "SN: --" placeholder with the version and device code.
                snTextBlock.Text = $"V{GlobalInfo.deviceVer}" + $"   SN:{GlobalInfo.DeviceCode}";

                // When the cached background image path names an existing file, brightness
                // analysis starts without being awaited and recolors the strip when it finishes;
                // otherwise a fixed mid-gray is applied. Either way the Border is returned at
                // once, so the icons keep their initial #FF505050 stroke until the analysis
                // completes.
                var img_path = StaticTool.ValStr(DataCache.CommonData["bg-img-file-pageidx"]);
                if (!string.IsNullOrEmpty(img_path) && System.IO.File.Exists(img_path))
                    _ = SetThemeModeFromImageAsync(img_path);
                else
                {
                    SetThemeMode(0, "#FF808080");
                }
                return statusBorder;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds a green ok dot and a red error dot stacked in one Grid, each with Visibility
        /// bound one-way to a property path. The bindings resolve against the DataContext the Grid
        /// inherits where the strip is placed, which this class never sets. Returns null on
        /// failure.
        /// </summary>
        private Windows.UI.Xaml.Controls.Viewbox CreateStatusIndicator(string name, string okVisibilityBinding, string errVisibilityBinding,
            out Windows.UI.Xaml.Controls.Grid okGrid, out Windows.UI.Xaml.Controls.Grid errGrid)
        {
            okGrid = CreateStatusGrid("#FF00ff39", "#FF02DE33");
            errGrid = CreateStatusGrid("#FFff0A02", "#FFE00902");

            try
            {
                var viewbox = new Windows.UI.Xaml.Controls.Viewbox
                {
                    Height = 10,
                    Margin = new Thickness(2, 2, 15, 0)
                };

                var statusGrid = new Windows.UI.Xaml.Controls.Grid();

                // No converter is set, so the bound values are applied to Visibility as the source
                // provides them.
                Binding okVisibilityBindingObj = new Binding
                {
                    Path = new PropertyPath(okVisibilityBinding),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                Binding errVisibilityBindingObj = new Binding
                {
                    Path = new PropertyPath(errVisibilityBinding),
                    Mode = BindingMode.OneWay,
                    UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                };

                BindingOperations.SetBinding(okGrid, Windows.UI.Xaml.UIElement.VisibilityProperty, okVisibilityBindingObj);
                BindingOperations.SetBinding(errGrid, Windows.UI.Xaml.UIElement.VisibilityProperty, errVisibilityBindingObj);

                statusGrid.Children.Add(okGrid);
                statusGrid.Children.Add(errGrid);
                viewbox.Child = statusGrid;

                return viewbox;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Same dot construction for four colors but with no bindings; UpdateUvStatusUI drives
        /// their visibility directly. The out grids are nulled first, so any grid that was never
        /// created stays null and keeps UpdateUvStatusUI returning early.
        /// </summary>
        private Windows.UI.Xaml.Controls.Viewbox CreateUvStatusIndicator(out Windows.UI.Xaml.Controls.Grid okGrid, out Windows.UI.Xaml.Controls.Grid errGrid, out Windows.UI.Xaml.Controls.Grid warningGrid, out Windows.UI.Xaml.Controls.Grid disableGrid)
        {
            okGrid = null;
            errGrid = null;
            warningGrid = null;
            disableGrid = null;

            try
            {
                okGrid = CreateStatusGrid("#FF00ff39", "#FF02DE33");
                warningGrid = CreateStatusGrid("#FFFFA500", "#FFFF8C00");
                errGrid = CreateStatusGrid("#FFff0A02", "#FFE00902");
                disableGrid = CreateStatusGrid("#FF808080", "#FF606060");

                // All start collapsed, so nothing shows until the first UpdateUvStatusUI call
                // picks one.
                okGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                warningGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                errGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                disableGrid.Visibility = Windows.UI.Xaml.Visibility.Collapsed;

                var viewbox = new Windows.UI.Xaml.Controls.Viewbox
                {
                    Height = 10,
                    Margin = new Thickness(2, 2, 15, 0)
                };

                var statusGrid = new Windows.UI.Xaml.Controls.Grid();
                statusGrid.Children.Add(okGrid);
                statusGrid.Children.Add(warningGrid);
                statusGrid.Children.Add(errGrid);
                statusGrid.Children.Add(disableGrid);

                viewbox.Child = statusGrid;
                return viewbox;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Draws one glossy dot from five ellipses centered in a Grid: a dark ring, a light ring of
        /// the same size, a colored fill, a highlight gradient and a colored outline. Both color
        /// strings must be "#AARRGGBB" with two hex digits per channel; a shorter string or a bad
        /// digit throws inside the try, and the method returns null.
        /// </summary>
        private Windows.UI.Xaml.Controls.Grid CreateStatusGrid(string fillColor, string strokeColor)
        {
            try
            {
                var grid = new Windows.UI.Xaml.Controls.Grid();

                var outerStroke = new Windows.UI.Xaml.Shapes.Ellipse
                {
                    Stroke = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(180, 255, 255, 255)),
                    StrokeThickness = 1.5,
                    Width = 17,
                    Height = 17
                };

                var innerStroke = new Windows.UI.Xaml.Shapes.Ellipse
                {
                    Stroke = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(180, 0, 0, 0)),
                    StrokeThickness = 1.5,
                    Width = 17,
                    Height = 17
                };

                // Substring offsets 1, 3, 5 and 7 skip the '#' and read alpha, red, green and blue
                // in turn. For example, "#FF00ff39" gives (255, 0, 255, 57), the same green used
                // for the printing bar.
                var staticStroke = new Windows.UI.Xaml.Shapes.Ellipse
                {
                    Fill = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(
                        byte.Parse(fillColor.Substring(1, 2), NumberStyles.HexNumber),
                        byte.Parse(fillColor.Substring(3, 2), NumberStyles.HexNumber),
                        byte.Parse(fillColor.Substring(5, 2), NumberStyles.HexNumber),
                        byte.Parse(fillColor.Substring(7, 2), NumberStyles.HexNumber))),
                    Width = 15,
                    Height = 15
                };

                var highlight = new Windows.UI.Xaml.Shapes.Ellipse
                {
                    Width = 13,
                    Height = 13
                };
                // With its default start and end points the gradient runs from top-left to
                // bottom-right, fading a faint white into transparent.
                highlight.Fill = new LinearGradientBrush
                {
                    GradientStops =
                    {
                        new GradientStop { Color = Windows.UI.ColorHelper.FromArgb(31, 255, 255, 255), Offset = 0.0 },
                        new GradientStop { Color = Windows.UI.Colors.Transparent, Offset = 1.0 }
                    }
                };

                var mainGradient = new Windows.UI.Xaml.Shapes.Ellipse
                {
                    Stroke = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(
                        byte.Parse(strokeColor.Substring(1, 2), NumberStyles.HexNumber),
                        byte.Parse(strokeColor.Substring(3, 2), NumberStyles.HexNumber),
                        byte.Parse(strokeColor.Substring(5, 2), NumberStyles.HexNumber),
                        byte.Parse(strokeColor.Substring(7, 2), NumberStyles.HexNumber))),
                    StrokeThickness = 1,
                    Width = 15,
                    Height = 15
                };

                // The Add order is the draw order: the light 17-wide ring covers the dark one, and
                // the 15-wide outline is drawn last over the fill and the highlight.
                grid.Children.Add(innerStroke);
                grid.Children.Add(outerStroke);
                grid.Children.Add(staticStroke);
                grid.Children.Add(highlight);
                grid.Children.Add(mainGradient);

                return grid;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// The 15-high Viewbox scales the path uniformly whatever its declared size. A null path
        /// from CreateBasePath just leaves the viewbox empty.
        /// </summary>
        private Windows.UI.Xaml.Controls.Viewbox CreateIconViewbox(Windows.UI.Xaml.Shapes.Path path)
        {
            var viewbox = new Windows.UI.Xaml.Controls.Viewbox
            {
                Height = 15,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center
            };
            viewbox.Child = path;
            return viewbox;
        }

        /// <summary>
        /// Builds a Path by parsing a XAML string, so the Data attribute can take path-markup text.
        /// The default XAML namespace is needed for XamlReader.Load to resolve the Path element,
        /// and pathData sits inside single quotes. Returns null when parsing fails.
        /// </summary>
        private Windows.UI.Xaml.Shapes.Path CreateBasePath(double width, double height, string pathData)
        {
            try
            {
                string xaml = $@"<Path
        xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
        Width='{width}'
        Height='{height}'
        Stretch='Uniform'
        Fill='Transparent'
        Stroke='#FF505050'
        StrokeThickness='2'
        StrokeLineJoin='Round'
        StrokeStartLineCap='Round'
        StrokeEndLineCap='Round'
        Data='{pathData}'/>";

                // The #FF505050 stroke is only the starting color; SetThemeMode later replaces it
                // through the stored path fields.
                return Windows.UI.Xaml.Markup.XamlReader.Load(xaml) as Windows.UI.Xaml.Shapes.Path;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Declared 24 by 20; the final on-screen size comes from the Viewbox in CreateIconViewbox.
        /// </summary>
        private Windows.UI.Xaml.Shapes.Path CreatePrinterPath()
        {
            return CreateBasePath(24, 20, "M17 17h2a2 2 0 0 0 2-2v-4a2 2 0 0 0-2-2h-14a2 2 0 0 0-2 2v4a2 2 0 0 0 2 2h2 M17 9v-4a2 2 0 0 0-2-2h-6a2 2 0 0 0-2 2v4 M7 13m0 2a2 2 0 0 1 2-2h6a2 2 0 0 1 2 2v4a2 2 0 0 1-2 2h-6a2 2 0 0 1-2-2z");
        }

        /// <summary>
        /// Declared 24 by 18 and scaled the same way.
        /// </summary>
        private Windows.UI.Xaml.Shapes.Path CreateCameraPath()
        {
            return CreateBasePath(24, 18, "M5 7h1a2 2 0 0 0 2-2a1 1 0 0 1 1-1h6a1 1 0 0 1 1 1a2 2 0 0 0 2 2h1a2 2 0 0 1 2 2v9a2 2 0 0 1-2 2h-14a2 2 0 0 1-2-2v-9a2 2 0 0 1 2-2 M9 13a3 3 0 1 0 6 0a3 3 0 0 0-6 0");
        }

        /// <summary>
        /// Declared 24 by 24 and scaled the same way.
        /// </summary>
        private Windows.UI.Xaml.Shapes.Path CreateNetworkPath()
        {
            return CreateBasePath(24, 24, "M6 9a6 6 0 1 0 12 0a6 6 0 0 0-12 0 M12 3c1.333 .333 2 2.333 2 6s-.667 5.667-2 6 M12 3c-1.333 .333-2 2.333-2 6s.667 5.667 2 6 M6 9h12");
        }

        /// <summary>
        /// Code-only overload that styles an empty Path like the XAML version, but with an (80, 80,
        /// 80) stroke and no geometry; Data has to be set afterwards.
        /// </summary>
        private Windows.UI.Xaml.Shapes.Path CreateBasePath(double width, double height)
        {
            var path = new Windows.UI.Xaml.Shapes.Path
            {
                Width = width,
                Height = height,
                Stretch = Stretch.Uniform,
                Fill = new SolidColorBrush(Colors.Transparent),
                Stroke = new SolidColorBrush(Windows.UI.ColorHelper.FromArgb(255, 80, 80, 80)),
                StrokeThickness = 2,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round
            };
            return path;
        }       

        /// <summary>
        /// A non-empty customColor takes priority over themeMode. Otherwise mode 0 gives light gray
        /// #FFE0E0E0 and any other mode gives dark gray #FF505050. One brush is shared by the two
        /// labels and the three icon strokes, while the dots and the printing bar keep their own
        /// colors. Nothing changes until GetStatusBorder has created snTextBlock.
        /// </summary>
        public void SetThemeMode(int themeMode, string customColor = null)
        {
            try
            {
                string colorString;

                if (!string.IsNullOrEmpty(customColor))
                {
                    colorString = customColor;
                }
                else
                {
                    if (themeMode == 0)
                    {
                        colorString = "#FFE0E0E0";
                    }
                    else
                    {
                        colorString = "#FF505050";
                    }
                }

                // ParseColor does not throw; a malformed string becomes opaque (80, 80, 80).
                Windows.UI.Color color = ParseColor(colorString);
                SolidColorBrush colorBrush = new SolidColorBrush(color);

                if (snTextBlock != null)
                {
                    // Each target is null-checked inside the delegate, so an icon whose Path
                    // failed to load is skipped while the rest are still recolored.
                    StaticTool.begin_do_ui(snTextBlock, () => {
                        if (snTextBlock != null) snTextBlock.Foreground = colorBrush;
                        if (uvTextBlock != null) uvTextBlock.Foreground = colorBrush;

                        if (printerIconPath != null) printerIconPath.Stroke = colorBrush;
                        if (cameraIconPath != null) cameraIconPath.Stroke = colorBrush;
                        if (networkIconPath != null) networkIconPath.Stroke = colorBrush;
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Measures the image brightness, maps it to a contrasting gray and applies it as a custom
        /// color through SetThemeMode. thumbnailSize is the side of the square the measured region
        /// is resized to; the default 50 averages 2,500 pixels.
        /// </summary>
        public async Task SetThemeModeFromImageAsync(string imagePath, uint thumbnailSize = 50)
        {
            try
            {
                double averageBrightness = await AnalyzeImageBrightnessAsync(imagePath, thumbnailSize);

                //根据亮度计算状态栏的灰度值
                int displayGray = CalculateContrastGray(averageBrightness);               
                
                // Writes the gray as opaque hex in all three channels; for example, 200 becomes
                // C8, giving "#FFC8C8C8". The value is always 60 to 220, so two hex digits are
                // enough.
                string grayColor = $"#FF{displayGray:X2}{displayGray:X2}{displayGray:X2}";
                SetThemeMode(0, grayColor);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                //出错时使用默认浅色模式，背景图加载都失败了，自然不要紧，应该没影响
                SetThemeMode(0, "#FFC0C0C0");
            }
        }

        // 根据亮度计算适应状态栏图标的灰度值
        private int CalculateContrastGray(double averageBrightness)
        {           
            // Below 128 the result is brightness plus 110 capped at 220; from 128 up it is
            // brightness minus 110 floored at 60; a final clamp keeps 60 to 220. Worked values:
            // 100 gives 210, 127 gives 237 capped to 220, 128 gives 18 raised to 60, and 200 gives
            // 90. Results therefore jump from 220 to 60 between brightness 127 and 128.
            int grayValue;

            // 目标：确保无论什么亮度背景，图标都能显示得清晰
            if (averageBrightness < 128)
            {
                //背景暗 -> 图标亮，但亮度上限设置为220，接近白色但不是纯白
                grayValue = (int)averageBrightness + 110;
                grayValue = Math.Min(grayValue, 220);

                //如果背景很黑，确保图标足够亮
                if (averageBrightness < 40)
                {
                    // Below 40 a ramp replaces the offset rule: 0 gives 120, 20 gives 120 + 10 =
                    // 130, and 39 gives 139, while 40 itself takes the branch above and gives 150.
                    grayValue = 120 + (int)((averageBrightness / 40.0) * 20);
                }
            }
            else
            {
                //背景亮 -> 图标暗，但亮度下限设置为60，不是纯黑
                grayValue = (int)averageBrightness - 110;
                // From 128 to 170 the subtraction lands at or below 60 and is lifted to 60; 180
                // gives 70.
                grayValue = Math.Max(grayValue, 60);

                //如果背景很白，确保图标足够暗
                if (averageBrightness > 220)
                {
                    // Above 220 another ramp takes over, falling from 140 toward 130 at 255. The
                    // int cast truncates, so 240 gives 140 - (int)5.71 = 135.
                    grayValue = 140 - (int)(((averageBrightness - 220) / 35.0) * 10);
                }
            }

            // 确保结果在合理范围内
            grayValue = Math.Max(60, Math.Min(220, grayValue));

            return grayValue;
        }


        /// <summary>
        /// Runs on the thread pool through Task.Run and returns the mean gray level, 0 to 255, of
        /// the image's bottom-left corner. Every failure path returns 128.0, which
        /// CalculateContrastGray maps to 60.
        /// </summary>
        private async Task<double> AnalyzeImageBrightnessAsync(string imagePath, uint thumbnailSize)
        {
            return await Task.Run(() =>
            {
                try
                {
                    // ImRead returns an empty Mat instead of throwing when it cannot read or
                    // decode the file, which is why Empty is checked.
                    using (var rawImage = OpenCvSharp.Cv2.ImRead(imagePath, OpenCvSharp.ImreadModes.Color))
                    {
                        if (rawImage.Empty())
                        {
                            Loger.error("OpenCV 无法读取图片: " + imagePath);
                            return 128.0; // 默认中间亮度
                        }

                        // 定义左下角区域（底部10%，左侧三分之一）
                        int roiX = 0;
                        // The region is the left third of the bottom 10%. For 1920 by 1080 this
                        // gives roiY 972, width 640 and height 108; an image narrower than 3
                        // pixels gives width 0 and falls back to 128.
                        int roiY = (int)(rawImage.Height * 0.9);
                        int roiWidth = rawImage.Width / 3;
                        int roiHeight = rawImage.Height - roiY;

                        // 验证ROI区域是否有效
                        if (roiWidth <= 0 || roiHeight <= 0)
                        {
                            Loger.error($"ROI区域无效: width={roiWidth}, height={roiHeight}");
                            return 128.0;
                        }

                        var roiRect = new OpenCvSharp.Rect(roiX, roiY, roiWidth, roiHeight);
                        // This Mat is a view onto rawImage's pixels rather than a copy, and the
                        // nested usings dispose it before rawImage.
                        using (var bottomRegion = new OpenCvSharp.Mat(rawImage, roiRect))
                        using (var resizedRoi = new OpenCvSharp.Mat())
                        {
                            // Resizing to a fixed square with nearest-neighbour sampling averages
                            // the same number of pixels whatever the image size. A thumbnailSize
                            // of 0 makes Resize throw, and the catch returns 128.
                            OpenCvSharp.Cv2.Resize(bottomRegion, resizedRoi, new OpenCvSharp.Size(thumbnailSize, thumbnailSize), 0, 0, OpenCvSharp.InterpolationFlags.Nearest);

                            using (var grayRoi = new OpenCvSharp.Mat())
                            {
                                // ImRead with the Color flag yields BGR channel order, so BGR2GRAY
                                // is the matching conversion; the single-channel mean is read from
                                // Val0.
                                OpenCvSharp.Cv2.CvtColor(resizedRoi, grayRoi, OpenCvSharp.ColorConversionCodes.BGR2GRAY);
                                return OpenCvSharp.Cv2.Mean(grayRoi).Val0;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return 128.0; // 默认中间亮度
                }
            });
        }

        /// <summary>
        /// Accepts "AARRGGBB", or "RRGGBB" with full alpha, after stripping any leading '#'
        /// characters. Any other length, a non-hex digit or a null string yields opaque (80, 80,
        /// 80) instead of throwing. For example, "#FF808080" gives (255, 128, 128, 128) and
        /// "#C0C0C0" gives (255, 192, 192, 192).
        /// </summary>
        private Windows.UI.Color ParseColor(string colorString)
        {
            try
            {
                colorString = colorString.TrimStart('#');
                byte a, r, g, b;

                if (colorString.Length == 8)
                {
                    a = byte.Parse(colorString.Substring(0, 2), NumberStyles.HexNumber);
                    r = byte.Parse(colorString.Substring(2, 2), NumberStyles.HexNumber);
                    g = byte.Parse(colorString.Substring(4, 2), NumberStyles.HexNumber);
                    b = byte.Parse(colorString.Substring(6, 2), NumberStyles.HexNumber);
                }
                else if (colorString.Length == 6)
                {
                    a = 255;
                    r = byte.Parse(colorString.Substring(0, 2), NumberStyles.HexNumber);
                    g = byte.Parse(colorString.Substring(2, 2), NumberStyles.HexNumber);
                    b = byte.Parse(colorString.Substring(4, 2), NumberStyles.HexNumber);
                }
                else
                {
                    return Windows.UI.ColorHelper.FromArgb(255, 80, 80, 80);
                }

                return Windows.UI.ColorHelper.FromArgb(a, r, g, b);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return Windows.UI.ColorHelper.FromArgb(255, 80, 80, 80);
            }
        }
    }
}
