/*
 * Builds a drawing panel as a Grid with a large canvas row on top and a tool drawer row below, and
 * turns pen, touch and mouse input into stacked bitmap layers. Input takes one of two paths. Ink
 * strokes on an InkCanvas are reshaped for the selected pen type and rasterized into a layer once
 * collected, while raster brushes take pointer events on a live canvas and return a finished
 * bitmap on pointer up; pen type 201 uses both, drawing ink as a white core while feeding the same
 * points to a raster brush. Each commit adds a layer to layerStack, refreshes the undo, redo and
 * reset buttons and re-renders the visible canvas to a new PNG in the cache folder. The tool
 * controls' callbacks write the shared pen color, thickness and type fields, and in raster mode
 * each change restarts the brush session so it reads the new values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Color = Windows.UI.Color;
using Point = Windows.Foundation.Point;
using Size = Windows.Foundation.Size;
using Image = Windows.UI.Xaml.Controls.Image;
using DrawingColor = System.Drawing.Color;
using DrawingImage = System.Drawing.Image;
using Lib.MultiInput.ClothChoose.DrawBrushes;
using Lib.MultiInput.ClothChoose.PenEffectDemo;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingPixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 绘图组件 v2：大画布区域 + 底部工具抽屉 + 交互型画笔。
    /// </summary>
    public sealed class UC_ClothItem_DrawV2 : Grid, IInputCheck
    {
        /// <summary>
        /// Supplies default thickness, color, category id and brush style. It may be null, so
        /// readers use null-conditional access or fixed fallbacks, and InitializePenFromConfig
        /// substitutes a new DrawConfigInfo.
        /// </summary>
        private readonly DrawConfigInfo drawCfgInfo;
        private readonly Border bd_draw_bg;
        private readonly Border toolPanelFrame;
        private readonly Grid toolPanelOverlayHost;
        private readonly Grid penPickerOverlayHost;
        private readonly Grid grid_draw;
        private readonly Border inner_draw_border;
        private readonly Grid canvas_display_shell;
        private readonly Border canvas_white_backdrop;
        private readonly Grid draw_container;
        private readonly InkCanvas whiteboard;
        private readonly Canvas overlay_canvas;
        /// <summary>
        /// These brushes are static, so every instance of the panel shares them; a brush is built
        /// once and reused.
        /// </summary>
        private static ImageBrush _drawBgBrush;
        private static ImageBrush _toolsBgBrush;
        /// <summary>
        /// Records which file the cached tools brush was built from, so a different resolved path
        /// forces a rebuild in ApplyToolsBackground.
        /// </summary>
        private static string _toolsBgBrushPath;

        /// <summary>
        /// Set by each export that produces a path and cleared to an empty string by
        /// ResetDrawCanvas.
        /// </summary>
        private string _lastSavedImagePath;
        /// <summary>
        /// Current pen color and thickness, read by the ink attribute setters, the stroke effects,
        /// every raster brush session, the demo settings and the submit info. They change only
        /// inside SetPenColor and SetPenThick.
        /// </summary>
        private Color pencolor_last = Colors.Black;
        private double penthick_last = 5;
        /// <summary>
        /// Selected pen id. Ids 1, 2, 3, 5 and 6 get ink effects in this class, 0 is plain ink, and
        /// any id for which ClothDrawBrushIds.IsRasterBrush is true switches to raster mode.
        /// </summary>
        private int lineType = 0;
        /// <summary>
        /// Preview polylines for the stroke in progress, kept in creation order so index i lines up
        /// with lst_offset[i] or with the i-th diagonal shift in OnStrokeContinued.
        /// </summary>
        private readonly List<Polyline> _tempPolylines = new List<Polyline>();

        // AIDEV-NOTE: 不透明度恒为 1.0（无不透明度滑块）
        private const double Opacity = 1.0;
        /// <summary>
        /// Button opacity doubles as the enabled flag: the undo, redo and reset handlers refuse to
        /// act when their host's opacity is below 0.99, so 0.22 disables a button.
        /// </summary>
        private const double ActionButtonEnabledOpacity = 1.0;
        private const double ActionButtonDisabledOpacity = 0.22;

        // 笔效果参数
        private double offset_x;
        private double offset_y;
        /// <summary>
        /// Start empty, so the type 3 loops do nothing until the first rebuild fills them.
        /// </summary>
        private Point[] lst_offset = new Point[0];
        private Color[] lst_color = new Color[0];
        /// <summary>
        /// Compared against a squared distance, so preview points closer than 10 units to the last
        /// kept point are dropped. For example, a move from (0,0) to (6,8) gives 36 + 64 = 100,
        /// which is not below 100, so it is kept.
        /// </summary>
        private const double MinPointDistance = 100;
        /// <summary>
        /// An X of double.MinValue means no point has been kept yet, so the first point of each
        /// stroke always passes; OnStrokeStarted resets it.
        /// </summary>
        private Point _lastAddedPoint = new Point(double.MinValue, double.MinValue);
        private readonly Grid layer_stack_grid;
        private readonly Canvas raster_live_canvas;
        private readonly Grid whiteboard_host;
        private readonly Image raster_live_image;
        /// <summary>
        /// Holds the committed bitmap layers shown in layer_stack_grid. Its CanUndo and CanRedo
        /// drive the action buttons, and its file paths feed the GDI export.
        /// </summary>
        private ClothDrawLayerStack layerStack;
        /// <summary>
        /// Brush for the current raster session; null outside raster mode or when the factory or a
        /// zero canvas size prevents a session, in which case the pointer handlers ignore input.
        /// </summary>
        private IClothRasterBrush activeRasterBrush;
        private bool isRasterMode;
        /// <summary>
        /// True between a raster pointer press and release, so moves and releases without a
        /// matching press are ignored.
        /// </summary>
        private bool pointerCaptured;
        private bool inkCommitInProgress;
        /// <summary>
        /// One-slot gate that makes each OnStrokesCollected commit wait for the previous one to
        /// finish.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _inkCommitGate = new System.Threading.SemaphoreSlim(1, 1);
        /// <summary>
        /// Live raster preview buffers. The merge buffer receives the brush's preview, the
        /// writeable bitmap displays it and the scratch array carries the pixels between them.
        /// </summary>
        private WriteableBitmap _rasterLiveWritable;
        private DrawingBitmap _rasterLiveMergeBuffer;
        private byte[] _rasterBlitScratch;
        /// <summary>
        /// MinValue makes the first preview after a release render without throttling.
        /// </summary>
        private DateTime _lastRasterPreviewUtc = DateTime.MinValue;
        private const int RasterPreviewMinIntervalMs = 12;
        /// <summary>
        /// True while a type 201 ink stroke is being drawn; the per-frame preview loop stops itself
        /// once it goes false.
        /// </summary>
        private bool _fluorescentStrokeActive;
        private bool _fluorescentRasterPreviewLoopActive;
        private Border _redoButtonHost;
        private Border _resetButtonHost;
        private Border _undoButtonHost;
        /// <summary>
        /// Stays null if the pen type control fails to build, so every use goes through a null
        /// check.
        /// </summary>
        private UC_ClothItem_Draw_PenType _ucPen;
        private ClothDrawPenEffectDemoOverlay _penEffectDemo;
        /// <summary>
        /// False during construction so tool callbacks fired before setup completes do not start a
        /// pen effect demo.
        /// </summary>
        private bool _demoSchedulingEnabled;
        /// <summary>
        /// When false, the GDI export clears to white and the preview swatch shows white; when true
        /// both use canvasBackgroundColor.
        /// </summary>
        private bool canvasBackgroundEnabled;
        private Color canvasBackgroundColor = Color.FromArgb(0, 255, 255, 255);
        private readonly Border canvasBgButtonHost;
        private readonly Border canvasBgPreview;
        private Flyout canvasBgFlyout;

        public UC_ClothItem_DrawV2(uiitem_base item, DrawConfigInfo drawCfgInfo)
        {
            this.drawCfgInfo = drawCfgInfo;
            // The item height is applied only when it is positive and not NaN; otherwise the panel
            // sizes from layout.
            if (item != null && item.height > 0 && !double.IsNaN(item.height))
            {
                Height = item.height;
                MaxHeight = item.height;
                VerticalAlignment = VerticalAlignment.Top;
            }

            // Row 0 takes the remaining space for the canvas; row 1 sizes to the tool drawer.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            bd_draw_bg = new Border
            {
                Margin = new Thickness(10, 0, 10, 0)
            };

            draw_container = new Grid
            {
                Margin = new Thickness(10)
            };

            // Not hit-testable, so pointer input reaches the canvases stacked above it.
            layer_stack_grid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = ClothChooseTransparentUi.TransparentBrush,
                IsHitTestVisible = false
            };
            // The layer stack places its layer images inside layer_stack_grid.
            layerStack = new ClothDrawLayerStack(layer_stack_grid);

            raster_live_image = new Image
            {
                Stretch = Stretch.Fill,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                IsHitTestVisible = false
            };

            // Collapsed until a raster pen type is chosen; ApplyRasterDrawMode shows it.
            raster_live_canvas = new Canvas
            {
                Background = ClothChooseTransparentUi.TransparentBrush,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Visibility = Visibility.Collapsed
            };
            raster_live_canvas.Children.Add(raster_live_image);

            whiteboard_host = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Background = ClothChooseTransparentUi.TransparentBrush
            };

            whiteboard = new InkCanvas
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // The InkCanvas accepts pen, touch and mouse; the non-fluorescent raster mode later
            // sets this to None so the live canvas receives the pointer instead.
            whiteboard.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch | CoreInputDeviceTypes.Mouse;

            // Holds only the effect preview polylines and is not hit-testable, so it never takes
            // input from the InkCanvas beneath it.
            overlay_canvas = new Canvas
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                IsHitTestVisible = false
            };

            whiteboard_host.Children.Add(whiteboard);
            // Later children draw on top: committed layers at the bottom, then the live raster
            // image, then ink, then previews, so work in progress always shows above finished
            // layers.
            draw_container.Children.Add(layer_stack_grid);
            draw_container.Children.Add(raster_live_canvas);
            draw_container.Children.Add(whiteboard_host);
            draw_container.Children.Add(overlay_canvas);

            // Swatch inside the background button; UpdateCanvasBgPreviewVisual fills it.
            canvasBgPreview = new Border
            {
                Width = 34,
                Height = 34,
                CornerRadius = new CornerRadius(8),
                BorderBrush = new SolidColorBrush(Color.FromArgb(220, 255, 255, 255)),
                BorderThickness = new Thickness(2),
                Background = ClothChooseTransparentUi.TransparentBrush,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            var canvasBgLabel = new TextBlock
            {
                Text = "画布底色",
                FontSize = 11,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Foreground = new SolidColorBrush(Color.FromArgb(230, 255, 255, 255)),
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(0, 4, 0, 0)
            };
            var canvasBgStack = new StackPanel
            {
                Orientation = Orientation.Vertical,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            canvasBgStack.Children.Add(canvasBgPreview);
            canvasBgStack.Children.Add(canvasBgLabel);
            // Placed in draw_container's top right corner, after the overlay, so it sits above the
            // drawing surfaces and can be pressed.
            canvasBgButtonHost = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(72, 0, 0, 0)),
                CornerRadius = new CornerRadius(14),
                Padding = new Thickness(8, 6, 8, 6),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 14, 14, 0),
                Child = canvasBgStack
            };
            canvasBgButtonHost.PointerPressed += CanvasBgButton_PointerPressed;
            draw_container.Children.Add(canvasBgButtonHost);

            raster_live_canvas.PointerPressed += RasterLiveCanvas_PointerPressed;
            raster_live_canvas.PointerMoved += RasterLiveCanvas_PointerMoved;
            raster_live_canvas.PointerReleased += RasterLiveCanvas_PointerReleased;
            // A resize must reach the layers and the raster session, both of which are sized in
            // pixels.
            draw_container.SizeChanged += DrawContainer_SizeChanged;
            // The demo overlay draws inside draw_container, over the canvas.
            _penEffectDemo = new ClothDrawPenEffectDemoOverlay(draw_container);

            inner_draw_border = new Border
            {
                Background = ClothChooseTransparentUi.TransparentBrush,
                CornerRadius = new CornerRadius(30),
                Child = draw_container
            };

            // Always white and under inner_draw_border, so the screen shows white whenever the
            // chosen canvas background is transparent.
            canvas_white_backdrop = new Border
            {
                Background = new SolidColorBrush(Colors.White),
                CornerRadius = new CornerRadius(30),
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // The 50-unit margin insets the canvas inside the decorated background border.
            canvas_display_shell = new Grid
            {
                Margin = new Thickness(50),
                Children =
                {
                    canvas_white_backdrop,
                    inner_draw_border
                }
            };

            bd_draw_bg.Child = canvas_display_shell;
            Grid.SetRow(bd_draw_bg, 0);
            Children.Add(bd_draw_bg);

            // Height NaN lets the drawer size to its content in the Auto row.
            var drawer_bg = new Border
            {
                Height = double.NaN,
                Margin = ClothDrawToolsLayout.ToolPanelMargin(),
                Background = ClothChooseTransparentUi.TransparentBrush
            };
            Grid.SetRow(drawer_bg, 1);

            toolPanelFrame = new Border
            {
                CornerRadius = new CornerRadius(ClothDrawToolsLayout.ToolPanelCornerRadius),
                BorderThickness = new Thickness(0),
                Background = ClothChooseTransparentUi.TransparentBrush
            };

            toolPanelOverlayHost = new Grid
            {
                Background = ClothChooseTransparentUi.TransparentBrush
            };

            // Three columns: the tool controls take the remaining width, then the separator and
            // the action buttons take their own size.
            var toolsLayout = new Grid
            {
                Background = ClothChooseTransparentUi.TransparentBrush
            };
            toolsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            toolsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            toolsLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            grid_draw = new Grid
            {
                Margin = ClothDrawToolsLayout.ToolsGridMargin(),
                Background = ClothChooseTransparentUi.TransparentBrush
            };
            // Rows for the thickness, color and pen type controls, in the order LoadToolItems
            // assigns them.
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ClothDrawToolsLayout.ToolsRowThicknessHeight) });
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ClothDrawToolsLayout.ToolsRowColorHeight) });
            grid_draw.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ClothDrawToolsLayout.ToolsRowPenTypeHeight) });
            Grid.SetColumn(grid_draw, 0);
            toolsLayout.Children.Add(grid_draw);

            var toolsSeparator = CreateToolsVerticalSeparator();
            Grid.SetColumn(toolsSeparator, 1);
            toolsLayout.Children.Add(toolsSeparator);

            var actionPanel = CreateRightActionButtons();
            Grid.SetColumn(actionPanel, 2);
            toolsLayout.Children.Add(actionPanel);

            toolPanelOverlayHost.Children.Add(toolsLayout);
            toolPanelFrame.Child = toolPanelOverlayHost;
            drawer_bg.Child = toolPanelFrame;
            Children.Add(drawer_bg);

            // Spans both rows so the pen type control can show its picker over the whole panel; it
            // is not hit-testable by default.
            penPickerOverlayHost = new Grid
            {
                Background = ClothChooseTransparentUi.TransparentBrush,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                IsHitTestVisible = false
            };
            Grid.SetRowSpan(penPickerOverlayHost, 2);
            Children.Add(penPickerOverlayHost);

            // Static resources are loaded before the tools, and the swatch starts white because
            // the canvas background starts disabled.
            ApplyDrawBackground();
            ApplyToolsBackground();
            UpdateCanvasBgPreviewVisual();

            WireInkEvents();
            SafeInitStage("LoadToolItems", LoadToolItems);
            // Must run after LoadToolItems, which creates _ucPen, since it pushes the default
            // color into that control.
            SafeInitStage("InitializePenFromConfig", InitializePenFromConfig);
            // Sets the starting opacity of the three buttons from the empty layer stack.
            UpdateUndoRedoButtonStates();
            _demoSchedulingEnabled = true;
            // AIDEV-NOTE: 画笔效果演示由工具面板各回调触发（见 LoadToolItems）。
        }

        /// <summary>
        /// Runs one setup step and swallows any exception it throws, so later steps and the rest of
        /// the panel still mount.
        /// </summary>
        private static void SafeInitStage(string stage, System.Action action)
        {
            try { action(); }
            catch (Exception)
            {
                // AIDEV-NOTE: 单阶段初始化失败不应阻断整个绘图面板挂载
            }
        }

        private void DrawContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-sizes the layers and live canvas first, so a raster session started next sees the
            // new dimensions.
            SyncDrawLayerSizes();
            if (isRasterMode)
            {
                // A raster session is created for a fixed width and height, so a resize starts a
                // new one.
                BeginRasterBrushSession(lineType);
            }
            // 不在此处重放演示：容器纯 resize 只重算布局，重触发会反复 Clear → Draw 出现「重复闪」。
        }

        private void SyncDrawLayerSizes()
        {
            var w = draw_container.ActualWidth;
            var h = draw_container.ActualHeight;
            // Before layout the size is 0, so nothing is resized until the container has been
            // measured.
            if (w <= 0 || h <= 0) return;
            layerStack.Resize(w, h);
            raster_live_canvas.Width = w;
            raster_live_canvas.Height = h;
            raster_live_image.Width = w;
            raster_live_image.Height = h;
        }

        /// <summary>
        /// Builds the shared brush on first use. If the file is missing it returns without setting
        /// a background, and the next instance tries again.
        /// </summary>
        private void ApplyDrawBackground()
        {
            if (_drawBgBrush == null)
            {
                var path = ClothChooseResourcePaths.UnderResources("item-bg/clothitembg-draw.png");
                if (!System.IO.File.Exists(path))
                    return;

                _drawBgBrush = new ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri(path, UriKind.Absolute)),
                    Stretch = Stretch.Fill
                };
            }
            if (_drawBgBrush != null)
                bd_draw_bg.Background = _drawBgBrush;
        }

        private void ApplyToolsBackground()
        {
            var target = toolPanelFrame;
            if (target == null) return;

            var path = ResolveToolsBackgroundPath();
            if (string.IsNullOrEmpty(path)) return;

            // Rebuilds the cached brush when none exists or when the resolved path differs,
            // comparing paths without regard to case.
            if (_toolsBgBrush == null || !string.Equals(_toolsBgBrushPath, path, StringComparison.OrdinalIgnoreCase))
            {
                _toolsBgBrushPath = path;
                _toolsBgBrush = new ImageBrush
                {
                    ImageSource = new BitmapImage(new Uri(path, UriKind.Absolute)),
                    Stretch = Stretch.Fill
                };
            }
            target.Background = _toolsBgBrush;
        }

        /// <summary>
        /// Prefers the tools image and falls back to the canvas background image; returns null when
        /// neither file exists, which leaves the panel transparent.
        /// </summary>
        private static string ResolveToolsBackgroundPath()
        {
            var toolsPath = ClothChooseResourcePaths.UnderResources("item-bg/clothitembg-draw-tools.png");
            if (System.IO.File.Exists(toolsPath))
                return toolsPath;

            var fallback = ClothChooseResourcePaths.UnderResources("item-bg/clothitembg-draw.png");
            return System.IO.File.Exists(fallback) ? fallback : null;
        }

        private void LoadToolItems()
        {
            // Each tool control gets its own empty uiitem_base and shares the draw config.
            var ucThickness = new UC_ClothItem_Draw_Thickness(new uiitem_base(), drawCfgInfo);
            grid_draw.Children.Add(ucThickness);

            var ucColor = new UC_ClothItem_Draw_Color(new uiitem_base(), drawCfgInfo);
            Grid.SetRow(ucColor, 1);
            grid_draw.Children.Add(ucColor);

            // Only the pen type control is guarded here, so a failure leaves the thickness and
            // color controls working.
            try
            {
                _ucPen = new UC_ClothItem_Draw_PenType(new uiitem_base(), drawCfgInfo)
                {
                    OverlayHost = penPickerOverlayHost,
                    PickerAlignmentHost = this
                };
                Grid.SetRow(_ucPen, 2);
                grid_draw.Children.Add(_ucPen);
            }
            catch (Exception)
            {
                // 笔样式资源缺失时保留线条/颜色，避免整块绘图不可用
            }

            // The callbacks are attached after construction, so they only fire for later user
            // changes.
            ucThickness.thicknessChangeAction = (int thick) =>
            {
                SetPenThickInt(thick);
                SchedulePenEffectDemoIfReady();
            };
            // Converts the GDI color, applies it to the pen and mirrors it into the other
            // controls' swatches.
            ucColor.colorChangeAction = (System.Drawing.Color cr) =>
            {
                SetPenColor(ToUwpColor(cr));
                ucThickness.SetColor(cr);
                _ucPen?.SetColor(cr);
                SchedulePenEffectDemoIfReady();
            };
            if (_ucPen != null)
            {
                _ucPen.penTypeChangeAction = (int type) =>
                {
                    SetPenType(type);
                    SchedulePenEffectDemoIfReady();
                };
                // The pen control's own color callback only syncs the other swatches; it does not
                // call SetPenColor.
                _ucPen.colorChangeAction = (System.Drawing.Color cr) =>
                {
                    ucThickness.SetColor(cr);
                    ucColor.SetColor(cr);
                };
            }
        }

        private void InitializePenFromConfig()
        {
            // A null config falls back to a new DrawConfigInfo, and a non-positive default
            // thickness falls back to 20.
            var config = drawCfgInfo ?? new DrawConfigInfo();
            var thickness = config.thicknessDefault > 0 ? config.thicknessDefault : 20;
            SetPenColor(ToUwpColor(config.ColorDefault));
            SetPenThick(thickness, thickness);
            _ucPen?.SetColor(config.ColorDefault);
            // Type 0 is applied last, so plain ink mode starts with the color and thickness
            // already set.
            SetPenType(0);
        }

        private void WireInkEvents()
        {
            // Stroke input events drive the live previews; StrokesCollected commits the result.
            whiteboard.InkPresenter.StrokesCollected += OnStrokesCollected;
            whiteboard.InkPresenter.StrokeInput.StrokeStarted += OnStrokeStarted;
            whiteboard.InkPresenter.StrokeInput.StrokeContinued += OnStrokeContinued;
            whiteboard.InkPresenter.StrokeInput.StrokeEnded += OnStrokeEnded;
        }

        /// <summary>
        /// Pen type 201 is the hybrid raster type: the InkCanvas takes the input while a raster
        /// brush builds the glow.
        /// </summary>
        private bool IsFluorescentHybridMode()
        {
            return isRasterMode && lineType == 201;
        }

        private void RasterLiveCanvas_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // The hybrid type draws through the InkCanvas, so this live canvas ignores presses in
            // that mode.
            if (!isRasterMode || activeRasterBrush == null || IsFluorescentHybridMode()) return;
            pointerCaptured = true;
            // Capturing keeps move and release events arriving here even after the pointer leaves
            // the canvas.
            raster_live_canvas.CapturePointer(e.Pointer);
            var pt = e.GetCurrentPoint(raster_live_canvas).Position;
            // Pointer positions are passed to the brush as floats in canvas coordinates.
            activeRasterBrush.OnPointerDown((float)pt.X, (float)pt.Y);
            UpdateRasterLivePreview();
            e.Handled = true;
        }

        private void RasterLiveCanvas_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (!isRasterMode || activeRasterBrush == null || !pointerCaptured || IsFluorescentHybridMode()) return;
            var pt = e.GetCurrentPoint(raster_live_canvas).Position;
            activeRasterBrush.OnPointerMove((float)pt.X, (float)pt.Y);
            UpdateRasterLivePreview();
            e.Handled = true;
        }

        private async void RasterLiveCanvas_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (!isRasterMode || activeRasterBrush == null || !pointerCaptured || IsFluorescentHybridMode()) return;
            // Cleared before the awaited commit, so further moves are ignored while the layer is
            // saved.
            pointerCaptured = false;
            raster_live_canvas.ReleasePointerCapture(e.Pointer);
            // The brush returns the finished stroke bitmap on pointer up; it is committed as a
            // layer and then disposed by the using block.
            using (var bmp = activeRasterBrush.OnPointerUp())
            {
                if (bmp != null)
                    await CommitRasterBitmapAsync(bmp);
            }
            // After the commit the live buffers and image are dropped and the brush is reset for
            // the next stroke.
            ReleaseRasterLiveBuffers();
            raster_live_image.Source = null;
            activeRasterBrush?.PrepareForNextStroke();
            e.Handled = true;
        }

        private void UpdateRasterLivePreview()
        {
            if (activeRasterBrush == null) return;
            var now = DateTime.UtcNow;
            // Throttles previews to one per 12 ms. For example, moves at 0, 5 and 13 ms render at
            // 0 and 13 and skip 5.
            if ((now - _lastRasterPreviewUtc).TotalMilliseconds < RasterPreviewMinIntervalMs) return;
            _lastRasterPreviewUtc = now;

            // Uses the Width that SyncDrawLayerSizes set, rounded and kept at least 1 pixel.
            var w = (int)Math.Max(1, Math.Round(raster_live_canvas.Width));
            var h = (int)Math.Max(1, Math.Round(raster_live_canvas.Height));
            EnsureRasterLiveBuffers(w, h);
            if (_rasterLiveWritable == null || _rasterLiveMergeBuffer == null) return;

            // The brush writes its current state into the merge buffer, which is then copied into
            // the displayed bitmap.
            activeRasterBrush.CopyLivePreviewTo(_rasterLiveMergeBuffer);
            BlitRasterLiveSurfaceToWritable(_rasterLiveMergeBuffer, w, h);
        }

        /// <summary>
        /// The hybrid preview copies the brush's session surface directly, without the merge buffer
        /// or the throttle; the Rendering loop calls it once per frame.
        /// </summary>
        private void UpdateFluorescentRasterLivePreview()
        {
            if (activeRasterBrush == null) return;
            var surface = activeRasterBrush.GetLiveSessionSurface();
            if (surface == null) return;

            var w = (int)Math.Max(1, Math.Round(raster_live_canvas.Width));
            var h = (int)Math.Max(1, Math.Round(raster_live_canvas.Height));
            EnsureRasterLiveBuffers(w, h);
            if (_rasterLiveWritable == null) return;

            BlitRasterLiveSurfaceToWritable(surface, w, h);
        }

        private void BlitRasterLiveSurfaceToWritable(DrawingBitmap surface, int w, int h)
        {
            if (surface == null || _rasterLiveWritable == null) return;
            // Four bytes per pixel. For example, 800 by 600 needs 1,920,000 bytes, and the array
            // is reused while it is large enough.
            var needed = w * h * 4;
            if (_rasterBlitScratch == null || _rasterBlitScratch.Length < needed)
                _rasterBlitScratch = new byte[needed];
            GdiBitmapHelper.BlitPArgbToWriteableBitmap(_rasterLiveWritable, surface, _rasterBlitScratch);
        }

        private void EnsureFluorescentRasterPreviewLoop()
        {
            // The flag prevents a second subscription to Rendering.
            if (_fluorescentRasterPreviewLoopActive) return;
            _fluorescentRasterPreviewLoopActive = true;
            CompositionTarget.Rendering += OnFluorescentRasterPreviewRendering;
        }

        private void StopFluorescentRasterPreviewLoop()
        {
            // Always clears the stroke flag, but unsubscribes only when the loop is running.
            _fluorescentStrokeActive = false;
            if (!_fluorescentRasterPreviewLoopActive) return;
            CompositionTarget.Rendering -= OnFluorescentRasterPreviewRendering;
            _fluorescentRasterPreviewLoopActive = false;
        }

        private void OnFluorescentRasterPreviewRendering(object sender, object e)
        {
            // Stops itself when the stroke has ended or the pen is no longer the hybrid type.
            if (!_fluorescentStrokeActive || !IsFluorescentHybridMode())
            {
                StopFluorescentRasterPreviewLoop();
                return;
            }
            UpdateFluorescentRasterLivePreview();
        }

        private void EnsureRasterLiveBuffers(int w, int h)
        {
            // The image source is reassigned only when the helper returns a different bitmap
            // instance.
            _rasterLiveWritable = GdiBitmapHelper.CreateOrResizeWriteableBitmap(_rasterLiveWritable, w, h);
            if (raster_live_image.Source != _rasterLiveWritable)
                raster_live_image.Source = _rasterLiveWritable;
            // The merge buffer is rebuilt, disposing the old one, only when its size no longer
            // matches.
            if (_rasterLiveMergeBuffer == null || _rasterLiveMergeBuffer.Width != w || _rasterLiveMergeBuffer.Height != h)
            {
                _rasterLiveMergeBuffer?.Dispose();
                _rasterLiveMergeBuffer = GdiBitmapHelper.CreateClearBuffer(w, h);
            }
        }

        private void ReleaseRasterLiveBuffers()
        {
            // Dropping the references makes the next preview allocate fresh buffers at the current
            // size.
            _rasterLiveMergeBuffer?.Dispose();
            _rasterLiveMergeBuffer = null;
            _rasterLiveWritable = null;
            _rasterBlitScratch = null;
            _lastRasterPreviewUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Stops the frame loop, takes a snapshot of all ink in the container and builds one glow
        /// bitmap from it. It then draws the rendered ink core over that glow and commits the
        /// result as a single layer before removing exactly the snapshotted strokes.
        /// </summary>
        private async Task CommitFluorescentHybridStrokeAsync(InkPresenter inkPresenter)
        {
            if (inkPresenter == null) return;
            StopFluorescentRasterPreviewLoop();
            var strokes = inkPresenter.StrokeContainer.GetStrokes().ToList();
            if (strokes.Count == 0) return;

            // Nothing is committed when there are no strokes or the container has not been
            // measured, and the strokes stay in the container.
            var w = (int)draw_container.ActualWidth;
            var h = (int)draw_container.ActualHeight;
            if (w <= 0 || h <= 0) return;

            using (var stampBmp = BuildFluorescentStampFromInkStrokes(w, h, strokes))
            {
                if (stampBmp == null) return;
                // The rendered ink core is drawn over the glow with SourceOver, so the white core
                // covers the glow's centre.
                using (var coreBmp = InkStrokeLayerExporter.RenderStrokesToBitmap(w, h, strokes))
                {
                    if (coreBmp != null)
                    {
                        using (var g = Graphics.FromImage(stampBmp))
                        {
                            g.CompositingMode = CompositingMode.SourceOver;
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.DrawImage(coreBmp, 0, 0, w, h);
                        }
                    }
                }

                await CommitRasterBitmapAsync(stampBmp);
            }

            // Removal happens after the commit, so the ink stays visible until its layer exists,
            // and strokes added meanwhile are kept.
            RemoveCommittedInkStrokes(inkPresenter.StrokeContainer, strokes);
            activeRasterBrush?.PrepareForNextStroke();
            ReleaseRasterLiveBuffers();
            raster_live_image.Source = null;
        }

        /// <summary>
        /// Uses a separate type 201 brush, not activeRasterBrush, so the live session is untouched.
        /// Each stroke is replayed as a down followed by moves, and one pointer up returns a bitmap
        /// for all of them. The finally disposes the brush even if replay throws, and null is
        /// returned when the factory gives no brush.
        /// </summary>
        private DrawingBitmap BuildFluorescentStampFromInkStrokes(int w, int h, IReadOnlyList<InkStroke> strokes)
        {
            var brush = ClothRasterBrushFactory.Create(201, null);
            if (brush == null) return null;

            try
            {
                // Maps the pen thickness onto the brush's pixel size within the configured
                // thickness range.
                var scaledSize = ClothRasterBrushScale.MapToBrushSizePx(
                    201, penthick_last, RasterThicknessMin, RasterThicknessMax);
                var ctx = new ClothRasterBrushContext
                {
                    Width = w,
                    Height = h,
                    LineType = 201,
                    BrushSizePx = scaledSize,
                    PenThickness = (float)penthick_last,
                    ThicknessMin = RasterThicknessMin,
                    ThicknessMax = RasterThicknessMax,
                    PenColor = DrawingColor.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B)
                };
                brush.BeginSession(ctx);

                foreach (var stroke in strokes)
                {
                    var pts = stroke.GetInkPoints();
                    // Strokes without points are skipped rather than sent as an empty down.
                    if (pts.Count == 0) continue;
                    brush.OnPointerDown((float)pts[0].Position.X, (float)pts[0].Position.Y);
                    for (var i = 1; i < pts.Count; i++)
                    {
                        var p = pts[i].Position;
                        brush.OnPointerMove((float)p.X, (float)p.Y);
                    }
                }

                return brush.OnPointerUp();
            }
            finally
            {
                brush.Dispose();
            }
        }

        /// <summary>
        /// In hybrid mode the ink is a white core whose width is derived from the same scaled brush
        /// size the glow uses, so the two stay in proportion.
        /// </summary>
        private void UpdateFluorescentInkAttributes()
        {
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                var brushScale = ClothRasterBrushScale.MapToBrushSizePx(
                    201, penthick_last, RasterThicknessMin, RasterThicknessMax);
                var coreWidth = ClothRasterBrushScale.FluorescentCoreWidthPx(brushScale);
                var drawingAttributes = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                drawingAttributes.Color = Colors.White;
                drawingAttributes.Size = new Size(coreWidth, coreWidth);
                drawingAttributes.FitToCurve = true;
                whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(drawingAttributes);
            });
        }

        private void FeedFluorescentRasterFromInkPoint(Point position, bool isStart)
        {
            // Ignores points unless the hybrid pen has a live brush.
            if (!IsFluorescentHybridMode() || activeRasterBrush == null) return;
            var x = (float)position.X;
            var y = (float)position.Y;
            if (isStart)
                activeRasterBrush.OnPointerDown(x, y);
            else
                activeRasterBrush.OnPointerMove(x, y);
        }

        private async Task CommitRasterBitmapAsync(DrawingBitmap bitmap)
        {
            // The bitmap is saved to a temporary PNG and reloaded. A layer is added only when the
            // reload yields a BitmapImage, and the saved path goes with it so exports can read the
            // file.
            var savedPath = GdiBitmapHelper.SaveToTempPng(bitmap);
            if (GdiBitmapHelper.LoadImageFromPath(savedPath) is BitmapImage bmp)
            {
                layerStack.AddLayer(bmp, savedPath);
                UpdateUndoRedoButtonStates();
                // Awaited so the exported PNG reflects the new layer.
                await ExportDrawImageAsync();
            }
        }

        /// <summary>
        /// Rasterizes ink into a layer by first rendering the InkCanvas visual and, when that
        /// yields no bitmap, by rendering the stroke data. Returns false on a zero size or when
        /// both fail, so callers keep the strokes.
        /// </summary>
        private async Task<bool> CommitInkStrokesAsync(IReadOnlyList<InkStroke> strokes)
        {
            var w = (int)draw_container.ActualWidth;
            var h = (int)draw_container.ActualHeight;
            if (w <= 0 || h <= 0) return false;
            var (bmp, path) = await InkStrokeLayerExporter.ExportInkCanvasVisualAsync(whiteboard, w, h);
            if (bmp == null)
            {
                // 回退：按笔迹数据导出
                var exported = await InkStrokeLayerExporter.ExportStrokesAsync(w, h, strokes);
                bmp = exported.Item1;
                path = exported.Item2;
            }
            if (bmp == null) return false;
            layerStack.AddLayer(bmp, path);
            UpdateUndoRedoButtonStates();
            await ExportDrawImageAsync();
            return true;
        }

        private void SchedulePenEffectDemoIfReady()
        {
            // Demos are skipped during construction and when the demo overlay is missing.
            if (!_demoSchedulingEnabled || _penEffectDemo == null) return;
            _penEffectDemo.ScheduleDemo(BuildPenDemoSettings());
        }

        /// <summary>
        /// Takes a snapshot of the current pen state for the demo, including the selected shape pen
        /// when the pen control exists.
        /// </summary>
        private ClothDrawPenDemoSettings BuildPenDemoSettings()
        {
            return new ClothDrawPenDemoSettings
            {
                LineType = lineType,
                Color = pencolor_last,
                Thickness = penthick_last,
                ThicknessMin = RasterThicknessMin,
                ThicknessMax = RasterThicknessMax,
                ShapePen = _ucPen?.SelectedShapePen
            };
        }

        /// <summary>
        /// The configured minimum when positive, otherwise 10.
        /// </summary>
        private int RasterThicknessMin => drawCfgInfo?.thicknessMin > 0 ? drawCfgInfo.thicknessMin : 10;

        private int RasterThicknessMax
        {
            get
            {
                // With a null config, max equals the minimum and falls to the fallback branch, so
                // drawCfgInfo is read only when it exists.
                var max = drawCfgInfo?.thicknessMax ?? RasterThicknessMin;
                // The configured maximum is used when it exceeds the minimum; otherwise the larger
                // of min + 1 and 80. For example, min 10 and max 0 give 80, and min 90 and max 0
                // give 91.
                return max > RasterThicknessMin ? drawCfgInfo.thicknessMax : Math.Max(RasterThicknessMin + 1, 80);
            }
        }

        private void BeginRasterBrushSession(int type)
        {
            // The old brush is disposed and cleared first, so an early return leaves no session
            // rather than a stale one.
            activeRasterBrush?.Dispose();
            activeRasterBrush = null;
            var w = (int)draw_container.ActualWidth;
            var h = (int)draw_container.ActualHeight;
            if (w <= 0 || h <= 0) return;

            string shapeAssetDir = null;
            // Shape sequence brushes need an asset folder: the selected shape pen's folder when it
            // matches this type and resolves, otherwise the catalog entry registered for the type.
            if (ClothDrawBrushIds.IsShapeSequenceBrush(type))
            {
                var pen = _ucPen?.SelectedShapePen;
                if (pen == null || pen.LineType != type || !ClothRasterBrushFactory.TryResolveShapeAssetDirectory(pen, out shapeAssetDir))
                {
                    if (ClothPenTypeImageCatalog.TryFindEntryByLineType(type, out var fallback))
                        ClothRasterBrushFactory.TryResolveShapeAssetDirectory(fallback, out shapeAssetDir);
                }
            }

            // A null brush leaves activeRasterBrush null, and the pointer handlers then ignore
            // input.
            activeRasterBrush = ClothRasterBrushFactory.Create(type, shapeAssetDir);
            if (activeRasterBrush == null) return;

            var scaledSize = ClothRasterBrushScale.MapToBrushSizePx(
                type, penthick_last, RasterThicknessMin, RasterThicknessMax);
            var ctx = new ClothRasterBrushContext
            {
                Width = w,
                Height = h,
                LineType = type,
                AssetDirectory = shapeAssetDir,
                BrushSizePx = scaledSize,
                PenThickness = (float)penthick_last,
                ThicknessMin = RasterThicknessMin,
                ThicknessMax = RasterThicknessMax,
                PenColor = System.Drawing.Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B)
            };
            // The session is sized to the container's current pixel size and takes the pen color
            // with alpha forced to 255.
            activeRasterBrush.BeginSession(ctx);
        }

        public void set_inputstate_empty_forall()
        {
            // Clears the layer history and the canvas background as well as live input.
            ResetDrawCanvas(clearHistory: true, resetCanvasBackground: true);
        }

        public bool CheckOK()
        {
            return true;
        }

        public void DoCheckWarning()
        {
        }

        /// <summary>
        /// 画布分类 id。
        /// </summary>
        public string GetPaintCategoryId()
        {
            return drawCfgInfo?.category_id;
        }

        /// <summary>
        /// 画布 PNG 本地缓存路径。
        /// </summary>
        public string GetDrawImageLocalPath()
        {
            return get_draw_img();
        }

        /// <summary>
        /// Reports the current pen state; thickness is rounded to an int and the color is given as
        /// RGB hex without alpha.
        /// </summary>
        public ClothPaintSubmitInfo CollectPaintSubmitInfo()
        {
            var info = new ClothPaintSubmitInfo
            {
                CategoryId = drawCfgInfo?.category_id,
                BrushSize = (int)Math.Round(penthick_last),
                BrushColor = FormatColorHex(pencolor_last),
                BrushStyle = ResolveBrushStyleForSubmit()
            };
            // The image path is filled only when layers or ink exist, so an empty canvas submits
            // no image.
            if (HasAnyDrawContent())
            {
                info.LocalImagePath = get_draw_img();
            }
            return info;
        }

        /// <summary>
        /// Produces a fresh GDI export on each call. Returns an empty string when there is no
        /// content, when the export produces no path or on any exception.
        /// </summary>
        public string get_draw_img()
        {
            try
            {
                if (!HasAnyDrawContent()) return string.Empty;
                var path = ExportDrawImageViaGdi();
                if (!string.IsNullOrWhiteSpace(path))
                    _lastSavedImagePath = path;
                return path ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        private string ExportDrawImageViaGdi()
        {
            // The export takes the container's on-screen size in whole DIPs, with fallbacks for an
            // unmeasured container.
            var exportW = ResolveExportWidth();
            var exportH = ResolveExportHeight();
            if (exportW <= 0 || exportH <= 0) return string.Empty;

            // The chosen color, with its alpha, when a background is enabled; otherwise white.
            var bgColor = canvasBackgroundEnabled
                ? DrawingColor.FromArgb(canvasBackgroundColor.A, canvasBackgroundColor.R, canvasBackgroundColor.G, canvasBackgroundColor.B)
                : DrawingColor.White;

            using (var final = new DrawingBitmap(exportW, exportH, DrawingPixelFormat.Format32bppArgb))
            {
                using (var gfx = Graphics.FromImage(final))
                {
                    gfx.Clear(bgColor);
                    gfx.CompositingMode = CompositingMode.SourceOver;
                    gfx.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    if (layerStack != null)
                    {
                        // Layers are drawn in stack order, each stretched to the export size, and
                        // paths that are blank or no longer exist are skipped.
                        foreach (var layerPath in layerStack.GetLayerFilePaths())
                        {
                            if (string.IsNullOrWhiteSpace(layerPath) || !File.Exists(layerPath)) continue;
                            using (var layerImg = DrawingImage.FromFile(layerPath))
                            {
                                gfx.DrawImage(layerImg, 0, 0, exportW, exportH);
                            }
                        }
                    }

                    // Ink not yet committed is drawn over the layers, so an export taken
                    // mid-session still includes it.
                    var strokes = whiteboard?.InkPresenter?.StrokeContainer?.GetStrokes();
                    if (strokes != null && strokes.Count > 0)
                    {
                        using (var coreBmp = InkStrokeLayerExporter.RenderStrokesToBitmap(exportW, exportH, strokes.ToList()))
                        {
                            if (coreBmp != null)
                            {
                                gfx.DrawImage(coreBmp, 0, 0, exportW, exportH);
                            }
                        }
                    }
                }

                // Each export gets a new unique file name rather than overwriting the previous
                // one.
                var path = CreateDrawImagePath();
                var png = GdiBitmapHelper.ExportPngBytes(final);
                // An empty encode result returns an empty string without writing a file.
                if (png == null || png.Length == 0) return string.Empty;
                File.WriteAllBytes(path, png);
                return path;
            }
        }

        /// <summary>
        /// Fallback chain: draw_container, then the display shell, then the inner border; 0 means
        /// none has been measured.
        /// </summary>
        private int ResolveExportWidth()
        {
            var w = (int)draw_container.ActualWidth;
            if (w <= 0 && canvas_display_shell != null) w = (int)canvas_display_shell.ActualWidth;
            if (w <= 0) w = (int)inner_draw_border.ActualWidth;
            return w;
        }

        private int ResolveExportHeight()
        {
            var h = (int)draw_container.ActualHeight;
            if (h <= 0 && canvas_display_shell != null) h = (int)canvas_display_shell.ActualHeight;
            if (h <= 0) h = (int)inner_draw_border.ActualHeight;
            return h;
        }

        private bool HasAnyDrawContent()
        {
            // && binds tighter than ||, so content means layers exist or the ink container holds
            // strokes. A null in the ink chain makes the comparison false.
            return layerStack != null && layerStack.LayerCount > 0
                || whiteboard?.InkPresenter?.StrokeContainer?.GetStrokes().Count > 0;
        }

        private static string FormatColorHex(Color color)
        {
            // For example, R 255, G 128, B 0 gives "#FF8000"; alpha is not included.
            return $"#{color.R:X2}{color.G:X2}{color.B:X2}";
        }

        private string ResolveBrushStyleForSubmit()
        {
            switch (lineType)
            {
                case 0: return "solid";
                case 1: return "taper";
                case 2: return "thick";
                case 3: return "rainbow";
                case 200: return "divergent";
                case 201: return "fluorescent";
                case 202: return "spray";
                // Other ids, such as shape sequence pens, report the selected shape pen's display
                // name, then the config's default style, then "solid".
                default:
                {
                    var pen = _ucPen?.SelectedShapePen;
                    if (pen != null && !string.IsNullOrWhiteSpace(pen.DisplayName))
                        return pen.DisplayName;
                    return !string.IsNullOrWhiteSpace(drawCfgInfo?.brushStyleDefault)
                        ? drawCfgInfo.brushStyleDefault
                        : "solid";
                }
            }
        }

        private void SetPenThickInt(int thick)
        {
            SetPenThick(thick, thick);
        }

        private void SetPenThick(double wd, double ht)
        {
            // Copies the current defaults and overwrites color, size and curve fitting, keeping
            // the pen color with alpha 255.
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                var drawingAttributes = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                drawingAttributes.Color = Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B);
                drawingAttributes.Size = new Size(wd, ht);
                drawingAttributes.FitToCurve = true;
                whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(drawingAttributes);
                // Only the width is stored as the pen thickness; callers pass equal width and
                // height.
                penthick_last = wd;
                if (isRasterMode)
                {
                    // Restarts the raster session with the new size, then re-applies the white
                    // core width for the hybrid type, since the attributes above set the pen
                    // color.
                    BeginRasterBrushSession(lineType);
                    if (IsFluorescentHybridMode())
                        UpdateFluorescentInkAttributes();
                }
            });
        }

        private void SetPenColor(Color cr)
        {
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                var drawingAttributes = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                drawingAttributes.Color = Color.FromArgb(255, cr.R, cr.G, cr.B);
                drawingAttributes.Size = new Size(penthick_last, penthick_last);
                drawingAttributes.FitToCurve = true;
                whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(drawingAttributes);
                // Stored before the session restart, because BeginRasterBrushSession reads
                // pencolor_last for the brush color.
                pencolor_last = cr;
                if (isRasterMode)
                    BeginRasterBrushSession(lineType);
            });
        }

        private void SetPenType(int type)
        {
            // The previous mode is kept to detect a switch from ink to raster.
            var wasRasterMode = isRasterMode;
            lineType = type;
            isRasterMode = ClothDrawBrushIds.IsRasterBrush(type);

            if (isRasterMode)
            {
                if (!wasRasterMode)
                    _ = CommitPendingInkStrokesAsync();
                ApplyRasterDrawMode();
                ClearOverlayPreview();
                BeginRasterBrushSession(type);
            }
            else
            {
                // Leaving raster mode disposes the brush, drops any capture state and removes the
                // live image before ink input is re-enabled.
                activeRasterBrush?.Dispose();
                activeRasterBrush = null;
                pointerCaptured = false;
                raster_live_image.Source = null;
                ApplyInkDrawMode();
                // Re-applies the pen color and size, replacing the white core attributes the
                // hybrid type may have set.
                UpdateDrawingAttributesForType(lineType);
            }
        }

        private void ApplyRasterDrawMode()
        {
            // The live canvas is shown for display in both raster branches.
            raster_live_canvas.Visibility = Visibility.Visible;
            if (lineType == 201)
            {
                // For the hybrid type the live canvas only displays the glow; the InkCanvas stays
                // on top and takes input.
                raster_live_canvas.IsHitTestVisible = false;
                InkUiHelper.BeginDoUi(whiteboard, () =>
                {
                    whiteboard_host.Visibility = Visibility.Visible;
                    whiteboard_host.IsHitTestVisible = true;
                    whiteboard_host.Background = ClothChooseTransparentUi.TransparentBrush;
                    whiteboard.Visibility = Visibility.Visible;
                    whiteboard.IsHitTestVisible = true;
                    whiteboard.Opacity = 1.0;
                    whiteboard.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch | CoreInputDeviceTypes.Mouse;
                    // Leftover ink is cleared on entry so hybrid commits start from an empty
                    // container.
                    whiteboard.InkPresenter.StrokeContainer.Clear();
                    UpdateFluorescentInkAttributes();
                });
            }
            else
            {
                // Other raster types hide the InkCanvas, set its input devices to None and let the
                // live canvas take the pointer.
                StopFluorescentRasterPreviewLoop();
                raster_live_canvas.IsHitTestVisible = true;
                InkUiHelper.BeginDoUi(whiteboard, () =>
                {
                    whiteboard.InkPresenter.StrokeContainer.Clear();
                    whiteboard_host.Visibility = Visibility.Collapsed;
                    whiteboard_host.IsHitTestVisible = false;
                    whiteboard.Visibility = Visibility.Collapsed;
                    whiteboard.IsHitTestVisible = false;
                    whiteboard.Opacity = Opacity;
                    whiteboard.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.None;
                });
            }
        }

        private void ApplyInkDrawMode()
        {
            // Stops any hybrid preview loop and drops live buffers, since ink mode uses neither.
            StopFluorescentRasterPreviewLoop();
            ReleaseRasterLiveBuffers();
            raster_live_image.Source = null;
            raster_live_canvas.Visibility = Visibility.Collapsed;
            raster_live_canvas.IsHitTestVisible = false;
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                whiteboard_host.Visibility = Visibility.Visible;
                whiteboard_host.IsHitTestVisible = true;
                whiteboard.Visibility = Visibility.Visible;
                whiteboard.IsHitTestVisible = true;
                whiteboard.Opacity = Opacity;
                whiteboard.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Touch | CoreInputDeviceTypes.Mouse;
            });
        }

        private async Task CommitPendingInkStrokesAsync()
        {
            // A snapshot is taken because the commit awaits; the container is cleared only when
            // the commit succeeded.
            var pending = whiteboard.InkPresenter.StrokeContainer.GetStrokes().ToList();
            if (pending.Count == 0) return;
            ClearOverlayPreview();
            if (await CommitInkStrokesAsync(pending))
                whiteboard.InkPresenter.StrokeContainer.Clear();
        }

        /// <summary>
        /// The type argument is not read; the attributes come from the stored color and thickness.
        /// </summary>
        private void UpdateDrawingAttributesForType(int type)
        {
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                var attrs = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                attrs.Color = Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B);
                attrs.Size = new Size(penthick_last, penthick_last);
                attrs.FitToCurve = true;
                whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(attrs);
            });
        }

        private void OnStrokeStarted(InkStrokeInput sender, PointerEventArgs args)
        {
            // Resets the spacing sentinel so the first preview point of the new stroke is always
            // kept.
            _lastAddedPoint = new Point(double.MinValue, double.MinValue);

            // The hybrid type feeds the first point to the brush, starts the per-frame preview and
            // shows one frame at once, with no overlay polylines.
            if (IsFluorescentHybridMode())
            {
                _fluorescentStrokeActive = true;
                FeedFluorescentRasterFromInkPoint(args.CurrentPoint.Position, true);
                EnsureFluorescentRasterPreviewLoop();
                UpdateFluorescentRasterLivePreview();
                return;
            }

            // Offsets and colors are rebuilt from the current pen before previews are created, so
            // the type 3 preview matches the committed effect.
            EnsureStrokeEffectOffsetsAndColors();
            overlay_canvas.Children.Clear();
            _tempPolylines.Clear();

            if (lineType == 1)
            {
                // The contrast color inverts each RGB channel; for example, red (255,0,0) becomes
                // (0,255,255).
                var contrast = Color.FromArgb(255, (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B));
                // Inner line width for type 1 is 0.23 of the pen thickness, rounded; for example,
                // 20 gives 4.6, rounded to 5.
                AddPreviewPolyline(contrast, Math.Round(penthick_last * 0.23), 0);
                return;
            }

            if (lineType == 2)
            {
                var contrast = Color.FromArgb(255, (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B));
                // Type 2 uses 0.75 of the thickness; for example, 20 gives 15.
                AddPreviewPolyline(contrast, Math.Round(penthick_last * 0.75), 0);
                return;
            }

            if (lineType == 3)
            {
                // Type 3 previews one polyline per offset, each in its own rainbow color.
                for (var i = 0; i < lst_offset.Length; i++)
                {
                    AddPreviewPolyline(lst_color[i], penthick_last, -1);
                }
                return;
            }

            if (lineType == 5 || lineType == 6)
            {
                // Types 5 and 6 preview 20 copies in the pen color, shifted along the diagonal as
                // points arrive.
                for (var i = 0; i < 20; i++)
                {
                    AddPreviewPolyline(Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B), penthick_last, -1);
                }
            }
        }

        /// <summary>
        /// insertIndex 0 puts the polyline at the bottom of the overlay; any other value appends it
        /// on top.
        /// </summary>
        private void AddPreviewPolyline(Color strokeColor, double thickness, int insertIndex)
        {
            var polyline = new Polyline
            {
                Stroke = new SolidColorBrush(strokeColor),
                StrokeThickness = thickness,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Points = new PointCollection()
            };
            _tempPolylines.Add(polyline);
            if (insertIndex == 0)
                overlay_canvas.Children.Insert(0, polyline);
            else
                overlay_canvas.Children.Add(polyline);
        }

        private void OnStrokeContinued(InkStrokeInput sender, PointerEventArgs args)
        {
            var intermediatePoints = args.GetIntermediatePoints();

            // The hybrid type sends every intermediate point to the brush without the spacing
            // filter; the Rendering loop shows them.
            if (IsFluorescentHybridMode())
            {
                foreach (var pt in intermediatePoints)
                    FeedFluorescentRasterFromInkPoint(pt.Position, false);
                return;
            }

            foreach (var pt in intermediatePoints)
            {
                var position = pt.Position;
                // Points within 10 units of the last kept point are skipped, keeping preview
                // polylines small.
                if (_lastAddedPoint.X != double.MinValue)
                {
                    var dx = position.X - _lastAddedPoint.X;
                    var dy = position.Y - _lastAddedPoint.Y;
                    if (dx * dx + dy * dy < MinPointDistance) continue;
                }
                _lastAddedPoint = position;

                // Types 1 and 2 extend their single contrast polyline, and only if OnStrokeStarted
                // created it.
                if (lineType == 1 && _tempPolylines.Count > 0)
                {
                    _tempPolylines[0].Points.Add(position);
                }
                else if (lineType == 2 && _tempPolylines.Count > 0)
                {
                    _tempPolylines[0].Points.Add(position);
                }
                else if (lineType == 3 && _tempPolylines.Count >= lst_offset.Length)
                {
                    for (var i = 0; i < lst_offset.Length; i++)
                    {
                        var ofs = lst_offset[i];
                        _tempPolylines[i].Points.Add(new Point(position.X + ofs.X, position.Y + ofs.Y));
                    }
                }
                else if (lineType == 5 && _tempPolylines.Count >= 20)
                {
                    for (var i = 0; i < 20; i++)
                    {
                        _tempPolylines[i].Points.Add(new Point(position.X + i, position.Y + i));
                    }
                }
                else if (lineType == 6 && _tempPolylines.Count >= 20)
                {
                    // Type 6 steps 1.5 units per copy, so the last copy is shifted 28.5 units.
                    for (var i = 0; i < 20; i++)
                    {
                        _tempPolylines[i].Points.Add(new Point(position.X + i * 1.5, position.Y + i * 1.5));
                    }
                }
            }
        }

        private void OnStrokeEnded(InkStrokeInput sender, PointerEventArgs args)
        {
            // Types other than 0 clear their previews when the stroke ends; type 0 never creates
            // any.
            if (lineType != 0)
            {
                overlay_canvas.Children.Clear();
                _tempPolylines.Clear();
            }
        }

        /// <summary>
        /// Commits ink once the presenter has collected a stroke. A StrokesCollected that arrives
        /// while an earlier commit is still awaiting waits for it, and the finally block always
        /// releases the gate, so one failed export cannot lock out later strokes.
        /// </summary>
        private async void OnStrokesCollected(InkPresenter sender, InkStrokesCollectedEventArgs args)
        {
            // Events with no strokes return before taking the gate.
            if (args?.Strokes == null) return;
            await _inkCommitGate.WaitAsync();
            try
            {
                // Strokes collected while a commit is pending wait here for it to finish. That
                // commit removes only the strokes it exported, so these stay in the container.

                if (IsFluorescentHybridMode())
                {
                    // The hybrid type commits everything in the container through the glow path
                    // and never uses the ink effect processing.
                    inkCommitInProgress = true;
                    await CommitFluorescentHybridStrokeAsync(sender);
                    return;
                }

                // Other raster types draw on the live canvas, so collected ink is ignored; the
                // finally still releases the gate.
                if (isRasterMode) return;

                inkCommitInProgress = true;
                // Effect strokes replace the collected ones first, so the snapshot below includes
                // them.
                ProcessStrokesByType(sender, args);
                var strokesToCommit = sender.StrokeContainer.GetStrokes().ToList();
                if (strokesToCommit.Count == 0) return;
                ClearOverlayPreview();
                // Only the snapshotted strokes are removed, and only after a successful commit, so
                // a failed export leaves the ink on screen.
                if (await CommitInkStrokesAsync(strokesToCommit))
                    RemoveCommittedInkStrokes(sender.StrokeContainer, strokesToCommit);
            }
            catch
            {
                // AIDEV-NOTE: 异常直接吞掉，确保一次笔迹提交失败不冻结用户输入
            }
            finally
            {
                inkCommitInProgress = false;
                _inkCommitGate.Release();
            }
        }

        /// <summary>
        /// Selects exactly the committed strokes by reference, deselecting all others, then deletes
        /// the selection.
        /// </summary>
        private static void RemoveCommittedInkStrokes(InkStrokeContainer container, IReadOnlyList<InkStroke> committed)
        {
            var commitSet = new HashSet<InkStroke>(committed);
            foreach (var s in container.GetStrokes())
                s.Selected = commitSet.Contains(s);
            container.DeleteSelected();
        }

        /// <summary>
        /// Rebuilds the container from clones of every stroke not in the list, dropping the listed
        /// ones. It does nothing for a null presenter or an empty list.
        /// </summary>
        private static void DeleteInkStrokes(InkPresenter inkPresenter, IReadOnlyList<InkStroke> strokes)
        {
            if (inkPresenter?.StrokeContainer == null || strokes == null || strokes.Count == 0) return;
            var removeSet = new HashSet<InkStroke>(strokes);
            var keep = inkPresenter.StrokeContainer.GetStrokes()
                .Where(s => !removeSet.Contains(s))
                .ToList();
            inkPresenter.StrokeContainer.Clear();
            foreach (var s in keep)
                inkPresenter.StrokeContainer.AddStroke(s.Clone());
        }

        private void ProcessStrokesByType(InkPresenter inkPresenter, InkStrokesCollectedEventArgs args)
        {
            if (inkPresenter == null || args == null) return;
            // Only the effect types need offsets and colors rebuilt from the current pen.
            if (lineType == 1 || lineType == 2 || lineType == 3 || lineType == 5 || lineType == 6)
                EnsureStrokeEffectOffsetsAndColors();

            // A copy of the collected strokes, used to generate effects and later to delete the
            // originals.
            var strokes = args.Strokes.ToList();
            var additionalStrokes = new List<InkStroke>();

            foreach (var stroke in strokes)
            {
                var points = stroke.GetInkPoints();
                // A stroke with fewer than 2 points produces no effect copies. It is still deleted
                // with the batch when another stroke in the batch produced copies.
                if (points.Count < 2) continue;

                if (lineType == 1)
                {
                    // Type 1 makes the base line in the pen color plus an inverted-color line at
                    // 0.23 of the width, added after it.
                    var colorLike = Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B);
                    var colorContrast = Color.FromArgb(255, (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B));
                    AddStrokeIfValid(additionalStrokes, points, colorLike, penthick_last);
                    AddStrokeIfValid(additionalStrokes, points, colorContrast, Math.Round(penthick_last * 0.23));
                    continue;
                }

                if (lineType == 2)
                {
                    // Type 2 is the same pair with the inner line at 0.75 of the width.
                    var colorLike = Color.FromArgb(255, pencolor_last.R, pencolor_last.G, pencolor_last.B);
                    var colorContrast = Color.FromArgb(255, (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B));
                    AddStrokeIfValid(additionalStrokes, points, colorLike, penthick_last);
                    AddStrokeIfValid(additionalStrokes, points, colorContrast, Math.Round(penthick_last * 0.75));
                    continue;
                }

                if (lineType == 3)
                {
                    // Skips type 3 when the offsets have not been built or there are fewer colors
                    // than offsets.
                    if (lst_offset.Length == 0 || lst_color.Length < lst_offset.Length) continue;
                    for (var i = 0; i < lst_offset.Length; i++)
                    {
                        var ofs = lst_offset[i];
                        var colorItem = lst_color[i];
                        // Each point is translated while its pressure is kept.
                        var translatedPoints = points.Select(p => new InkPoint(new Point(p.Position.X + ofs.X, p.Position.Y + ofs.Y), p.Pressure)).ToList();
                        AddStrokeIfValid(additionalStrokes, translatedPoints, Color.FromArgb(255, colorItem.R, colorItem.G, colorItem.B), penthick_last);
                    }
                    continue;
                }

                if (lineType == 5)
                {
                    for (var i = 0; i < 20; i++)
                    {
                        // ToList runs the projection immediately, so each copy uses the current
                        // value of i.
                        var translatedPoints = points.Select(p => new InkPoint(new Point(p.Position.X + i, p.Position.Y + i), p.Pressure)).ToList();
                        AddStrokeIfValid(additionalStrokes, translatedPoints, pencolor_last, penthick_last);
                    }
                    continue;
                }

                if (lineType == 6)
                {
                    for (var i = 0; i < 20; i++)
                    {
                        var translatedPoints = points.Select(p => new InkPoint(new Point(p.Position.X + i * 1.5, p.Position.Y + i * 1.5), p.Pressure)).ToList();
                        AddStrokeIfValid(additionalStrokes, translatedPoints, pencolor_last, penthick_last);
                    }
                }
            }

            // Originals are deleted only when effect copies exist and the type is not 0. Type 0
            // and types without an effect keep the collected ink unchanged.
            if (additionalStrokes.Count > 0 && lineType != 0)
            {
                DeleteInkStrokes(inkPresenter, strokes);
            }

            // The effect strokes are added after the originals are removed, in the order they were
            // generated.
            foreach (var s in additionalStrokes)
                inkPresenter.StrokeContainer.AddStroke(s);
        }

        private void EnsureStrokeEffectOffsetsAndColors()
        {
            // The offset step is a quarter of the thickness; for example, thickness 20 gives 5.
            offset_x = penthick_last / 4.0;
            offset_y = penthick_last / 4.0;
            lst_offset = new[]
            {
                new Point(offset_x * 3, offset_y * 3),
                new Point(offset_x * 2, offset_y * 2),
                new Point(offset_x, offset_y),
                new Point(0, 0)
            };
            // One color per offset, derived from the pen color by the preview helper.
            lst_color = ClothPenTypePreviewHelper.GetRainbowColors(pencolor_last);
        }

        /// <summary>
        /// Builds a stroke from the given points with its own color, square size and curve fitting,
        /// independent of the InkCanvas defaults.
        /// </summary>
        private static InkStroke CreateStroke(IReadOnlyList<InkPoint> inkPoints, Color color, double size)
        {
            var strokeBuilder = new InkStrokeBuilder();
            var drawingAttributes = new InkDrawingAttributes
            {
                Color = color,
                Size = new Size(size, size),
                FitToCurve = true
            };
            strokeBuilder.SetDefaultDrawingAttributes(drawingAttributes);
            return strokeBuilder.CreateStrokeFromInkPoints(inkPoints.ToList(), Matrix3x2.Identity);
        }

        private static void AddStrokeIfValid(List<InkStroke> target, IReadOnlyList<InkPoint> inkPoints, Color color, double size)
        {
            var stroke = CreateStroke(inkPoints, color, size);
            // Only non-null strokes are collected.
            if (stroke != null) target.Add(stroke);
        }

        private async Task ExportDrawImageAsync()
        {
            // Renders the visible shell, including the white backdrop, layers, live ink and the
            // controls inside draw_container, rather than compositing files as the GDI export
            // does.
            var displayTarget = canvas_display_shell ?? (FrameworkElement)inner_draw_border;
            var width = (int)displayTarget.ActualWidth;
            var height = (int)displayTarget.ActualHeight;
            // Before layout, explicit sizes or the container's size are tried; it returns without
            // rendering if none is positive.
            if (width <= 0 || height <= 0)
            {
                width = (int)(displayTarget.Width > 0 ? displayTarget.Width : draw_container.ActualWidth);
                height = (int)(displayTarget.Height > 0 ? displayTarget.Height : draw_container.ActualHeight);
            }
            if (width <= 0 || height <= 0) return;

            var renderBitmap = new RenderTargetBitmap();
            // The rendered pixels are BGRA with premultiplied alpha, encoded as PNG with the
            // current view's logical DPI.
            await renderBitmap.RenderAsync(displayTarget);
            var pixelBuffer = await renderBitmap.GetPixelsAsync();
            using var stream = new InMemoryRandomAccessStream();
            var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);
            var displayInformation = DisplayInformation.GetForCurrentView();
            var logicalDpi = displayInformation.LogicalDpi;
            encoder.SetPixelData(
                BitmapPixelFormat.Bgra8,
                BitmapAlphaMode.Premultiplied,
                (uint)renderBitmap.PixelWidth,
                (uint)renderBitmap.PixelHeight,
                logicalDpi,
                logicalDpi,
                pixelBuffer.ToArray());
            await encoder.FlushAsync();
            // The stream is rewound so the copy below starts at the first encoded byte.
            stream.Seek(0);

            var path = CreateDrawImagePath();
            using var fs = new FileStream(path, FileMode.Create, FileAccess.Write);
            await stream.AsStream().CopyToAsync(fs);
            // The last saved path is updated only after the file is fully written.
            _lastSavedImagePath = path;
        }

        private static string CreateDrawImagePath()
        {
            // The cache folder sits under the app's base directory and is created on first use.
            var folder = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache", "cloth-draw");
            if (!System.IO.Directory.Exists(folder))
                System.IO.Directory.CreateDirectory(folder);

            // A new GUID in N format gives each export a unique name.
            return System.IO.Path.Combine(folder, $"{Guid.NewGuid():N}.png");
        }

        private static Windows.UI.Xaml.Shapes.Rectangle CreateToolsVerticalSeparator()
        {
            var separator = new Windows.UI.Xaml.Shapes.Rectangle
            {
                Width = ClothDrawToolsLayout.ToolsSeparatorWidth,
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = ClothDrawToolsLayout.ToolsSeparatorMargin(),
                Fill = ClothDrawToolsLayout.BuildSeparatorBrush()
            };
            return separator;
        }

        private FrameworkElement CreateRightActionButtons()
        {
            var actionPanel = new Border
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = ClothDrawToolsLayout.ActionPanelMargin(),
                CornerRadius = new CornerRadius(ClothDrawToolsLayout.ActionPanelCornerRadius),
                BorderThickness = new Thickness(ClothDrawToolsLayout.ActionPanelBorderThickness),
                BorderBrush = new SolidColorBrush(Color.FromArgb(120, 255, 255, 255)),
                Background = new SolidColorBrush(Color.FromArgb(52, 255, 255, 255))
            };

            var actionStack = new StackPanel
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                Margin = new Thickness(10, ClothDrawToolsLayout.ActionPanelPadding, 10, ClothDrawToolsLayout.ActionPanelPadding)
            };

            // Stacked top to bottom: redo, reset, then undo, with spacing above the lower two.
            _redoButtonHost = CreateImageActionButton("back2.png", () => OnRedoClick());
            _resetButtonHost = CreateImageActionButton("reset.png", () => OnResetClick());
            _undoButtonHost = CreateImageActionButton("back.png", () => OnUndoClick());
            _resetButtonHost.Margin = new Thickness(0, ClothDrawToolsLayout.ActionButtonSpacing, 0, 0);
            _undoButtonHost.Margin = new Thickness(0, ClothDrawToolsLayout.ActionButtonSpacing, 0, 0);

            actionStack.Children.Add(_redoButtonHost);
            actionStack.Children.Add(_resetButtonHost);
            actionStack.Children.Add(_undoButtonHost);

            actionPanel.Child = actionStack;
            return actionPanel;
        }

        private Border CreateImageActionButton(string fileName, System.Action clickHandler)
        {
            var host = new Border
            {
                Width = ClothDrawToolsLayout.ActionButtonWidth,
                Height = ClothDrawToolsLayout.ActionButtonHeight,
                Background = ClothChooseTransparentUi.TransparentBrush,
                Child = ImageLoadHelper.CreateImageOrPlaceholder(
                    ResolveDrawButtonPath(fileName),
                    ClothDrawToolsLayout.ActionButtonWidth,
                    ClothDrawToolsLayout.ActionButtonHeight,
                    string.Empty,
                    0)
            };
            // A press runs the action and is marked handled, so it does not reach the canvas
            // underneath.
            host.PointerPressed += (s, e) =>
            {
                clickHandler?.Invoke();
                e.Handled = true;
            };
            return host;
        }

        private static string ResolveDrawButtonPath(string fileName)
        {
            return ClothChooseResourcePaths.UnderResources(fileName);
        }

        private void OnUndoClick()
        {
            // The opacity check treats a dimmed button as disabled, in addition to the layer
            // stack's own check.
            if (_undoButtonHost == null
                || _undoButtonHost.Opacity < 0.99
                || !layerStack.CanUndo) return;
            layerStack.Undo();
            // Pending ink is cleared, so the layer stack alone decides what is shown after undo.
            InkUiHelper.BeginDoUi(whiteboard, () => whiteboard.InkPresenter.StrokeContainer.Clear());
            ClearOverlayPreview();
            UpdateUndoRedoButtonStates();
            _ = ExportDrawImageAsync();
        }

        private void OnRedoClick()
        {
            if (_redoButtonHost == null
                || _redoButtonHost.Opacity < 0.99
                || !layerStack.CanRedo) return;
            layerStack.Redo();
            // As with undo, pending ink is discarded after stepping forward.
            InkUiHelper.BeginDoUi(whiteboard, () => whiteboard.InkPresenter.StrokeContainer.Clear());
            ClearOverlayPreview();
            UpdateUndoRedoButtonStates();
            _ = ExportDrawImageAsync();
        }

        private void OnResetClick()
        {
            if (_resetButtonHost == null
                || _resetButtonHost.Opacity < 0.99
                || !CanResetCanvas()) return;
            // Reset keeps the chosen canvas background; only the interface reset also clears it.
            ResetDrawCanvas(clearHistory: true);
        }

        private void CanvasBgButton_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            ShowCanvasBackgroundPicker();
            e.Handled = true;
        }

        private void ShowCanvasBackgroundPicker()
        {
            // A new flyout is built on each press. The picker starts at the current background
            // color, or white when none is set.
            var picker = new ColorPicker
            {
                IsColorPreviewVisible = true,
                IsColorSpectrumVisible = true,
                IsColorChannelTextInputVisible = false,
                IsHexInputVisible = false,
                IsMoreButtonVisible = false,
                ColorSpectrumShape = ColorSpectrumShape.Box,
                MinWidth = 320,
                MinHeight = 280,
                Color = canvasBackgroundEnabled ? canvasBackgroundColor : Colors.White
            };

            var btnTransparent = new Button
            {
                Content = "移除背景",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 0, 0, 8),
                MinHeight = 40
            };
            var btnApply = new Button
            {
                Content = "应用所选颜色",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 8, 0, 0),
                MinHeight = 40
            };
            var content = new StackPanel { Padding = new Thickness(8) };
            content.Children.Add(new TextBlock
            {
                Text = "画布底色",
                FontSize = 14,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 6)
            });
            content.Children.Add(new TextBlock
            {
                Text = "可设置底色；移除后界面仍显示白底，导出为透明背景。",
                FontSize = 12,
                Foreground = new SolidColorBrush(Color.FromArgb(180, 80, 80, 80)),
                Margin = new Thickness(0, 0, 0, 8)
            });
            content.Children.Add(btnTransparent);
            content.Children.Add(picker);
            content.Children.Add(btnApply);

            canvasBgFlyout = new Flyout
            {
                Content = content,
                Placement = FlyoutPlacementMode.Left
            };
            // Both buttons apply their choice and close the flyout.
            btnTransparent.Click += (s, e) =>
            {
                ApplyCanvasBackgroundTransparent();
                canvasBgFlyout.Hide();
            };
            btnApply.Click += (s, e) =>
            {
                ApplyCanvasBackgroundColor(picker.Color);
                canvasBgFlyout.Hide();
            };
            canvasBgFlyout.ShowAt(canvasBgButtonHost);
        }

        private void ApplyCanvasBackgroundTransparent()
        {
            // Disabling resets the color to transparent white, and the inner border goes
            // transparent so the white backdrop shows.
            canvasBackgroundEnabled = false;
            canvasBackgroundColor = Color.FromArgb(0, 255, 255, 255);
            inner_draw_border.Background = ClothChooseTransparentUi.TransparentBrush;
            UpdateCanvasBgPreviewVisual();
            // Button states are refreshed and the display export re-rendered after the change.
            UpdateUndoRedoButtonStates();
            _ = ExportDrawImageAsync();
        }

        private void ApplyCanvasBackgroundColor(Color color)
        {
            canvasBackgroundEnabled = true;
            // The chosen color is forced opaque.
            canvasBackgroundColor = Color.FromArgb(255, color.R, color.G, color.B);
            inner_draw_border.Background = new SolidColorBrush(canvasBackgroundColor);
            UpdateCanvasBgPreviewVisual();
            UpdateUndoRedoButtonStates();
            _ = ExportDrawImageAsync();
        }

        private void UpdateCanvasBgPreviewVisual()
        {
            // A disabled background shows as a white swatch, matching the on-screen backdrop.
            if (!canvasBackgroundEnabled)
            {
                canvasBgPreview.Background = new SolidColorBrush(Colors.White);
                return;
            }
            canvasBgPreview.Background = new SolidColorBrush(canvasBackgroundColor);
        }

        private void ResetDrawCanvas(bool clearHistory, bool resetCanvasBackground = false)
        {
            // Cancels any running demo, then clears ink, previews and live raster state.
            _penEffectDemo?.Cancel();
            InkUiHelper.BeginDoUi(whiteboard, () => whiteboard.InkPresenter.StrokeContainer.Clear());
            ClearOverlayPreview();
            pointerCaptured = false;
            ReleaseRasterLiveBuffers();
            raster_live_image.Source = null;
            // Collapsed here; the mode re-application below shows the live canvas again when
            // raster mode is active.
            raster_live_canvas.Visibility = Visibility.Collapsed;
            raster_live_canvas.IsHitTestVisible = false;
            _lastSavedImagePath = string.Empty;
            // Without clearHistory only the live state is cleared and the layers remain.
            if (!clearHistory) return;
            if (resetCanvasBackground)
                ApplyCanvasBackgroundTransparent();
            // Clears the layers and re-applies the current mode, so raster input works again after
            // the collapse above.
            layerStack.Clear(true);
            UpdateUndoRedoButtonStates();
            if (isRasterMode)
                ApplyRasterDrawMode();
            else
                ApplyInkDrawMode();
            _ = ExportDrawImageAsync();
        }

        private void ClearOverlayPreview()
        {
            overlay_canvas.Children.Clear();
            _tempPolylines.Clear();
        }

        private void UpdateUndoRedoButtonStates()
        {
            // Each button is dimmed to 0.22 when its action is unavailable, which also blocks its
            // handler.
            if (_undoButtonHost != null)
                _undoButtonHost.Opacity = layerStack.CanUndo ? ActionButtonEnabledOpacity : ActionButtonDisabledOpacity;
            if (_redoButtonHost != null)
                _redoButtonHost.Opacity = layerStack.CanRedo ? ActionButtonEnabledOpacity : ActionButtonDisabledOpacity;
            if (_resetButtonHost != null)
                _resetButtonHost.Opacity = CanResetCanvas() ? ActionButtonEnabledOpacity : ActionButtonDisabledOpacity;
        }

        private bool CanResetCanvas()
        {
            // Reset is available while the stack has undo or redo steps, or while ink is waiting
            // in the container.
            if (layerStack.CanUndo || layerStack.CanRedo) return true;
            return whiteboard.InkPresenter.StrokeContainer.GetStrokes().Count > 0;
        }

        private static Color ToUwpColor(DrawingColor c)
        {
            // Keeps the GDI color's alpha, unlike the pen setters, which force 255.
            return Color.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
