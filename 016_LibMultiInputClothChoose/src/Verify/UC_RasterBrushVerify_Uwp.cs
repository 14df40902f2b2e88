/*
 * Verification control that stacks three layers in a white drawing area: committed image layers, a
 * live canvas for raster brushes, and an InkCanvas for ink lines. Toolbar buttons switch modes. In
 * raster mode, pointer events on the live canvas drive an IClothRasterBrush, and each released
 * stroke's bitmap becomes a committed Image. In ink mode, the InkCanvas collects strokes, which
 * are exported to an image, added to the same committed canvas and then cleared. The brush session
 * depends on the drawing layer's actual size, so it is rebuilt on size change, mode switch, after
 * each stroke and on reset.
 */
using System;
using System.Linq;
using Windows.UI;
using Windows.UI.Input.Inking;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Lib.MultiInput.ClothChoose.PenEffectDemo;
using Lib.MultiInput.ClothChoose.DrawBrushes;

namespace Lib.MultiInput.ClothChoose.Verify
{
    /// <summary>
    /// 双层核验：底层为位图/钢笔 <see cref="IClothRasterBrush"/>；上层为 System.Ink 线条（与底层剪画笔隔离）。
    /// 指针处理顺序：InkCanvas → 底层钢笔；折线不使用「全屏透明捕获壳」（会全路径拖空笔画时重复叠加）。
    /// </summary>
    public sealed class UC_RasterBrushVerify_Uwp : Grid
    {
        /// <summary>
        /// Serves both as the starting raster pen thickness and as the width of ink variant 1.
        /// </summary>
        private const double DefaultPenThick = 15d;

        #region 工厂

        /// <summary>
        /// Holds one full-size Image per finished raster stroke or ink export, stacked in commit
        /// order beneath the live and ink layers.
        /// </summary>
        private readonly Canvas committedCanvas;

        /// <summary>
        /// 底层绘图区：墨迹 + 透明命中层，与笔画共用本根节点的坐标系；避免 ScrollViewer 对 UWP <see cref="Windows.Foundation.Point"/> 的投影差异。
        /// </summary>
        private readonly Grid mainRootGrid;
        private readonly Grid drawLayerGrid;
        private readonly Canvas liveCanvas; // 覆盖在上方，用于透明指针捕获
        private readonly Image livePreviewImage; // 仅用于底层实时位图预览
        private readonly InkCanvas whiteboard; // 上层 InkCanvas

        #endregion

        #region 绘制状态

        private IClothRasterBrush activeBrush;
        /// <summary>
        /// True from a press on the live canvas until its release; move and release events are
        /// ignored without it.
        /// </summary>
        private bool pointerCaptured;

        // 核验默认与（非蜡笔）位图钢笔参考宽度一致
        private double penThick = DefaultPenThick;

        #endregion

        #region 分支开关

        private enum LowerDrawMode
        {
            RasterGraphic = 0, // 位图画笔
            InkLine = 1        // Ink 线条画笔（上层）
        }

        private LowerDrawMode lowerDrawMode = LowerDrawMode.RasterGraphic;
        /// <summary>
        /// Read only when a session begins, so a new selection takes effect through
        /// ApplyLowerDrawMode.
        /// </summary>
        private int currentGraphicBrushType = ClothPenTypeCatalog.Watercolor;

        private int inkLineVariant = 1; // 1=钢笔黑(约15px宽) 2=马克蓝(约22.5px)

        // 防止重复提交：期望每次收到的只会是“本次新增的部分（delta）”
        // ，但系统可能在极短时间内重复投递同一批/同一会话的 StrokesCollected，
        // 导致上层会出现“双层叠加”
        private bool inkCommitInProgress;

        #endregion

        /// <summary>
        /// Toolbar row (raster brushes, ink pens, reset) above the white drawing area. Bottom to top
        /// in the drawing area: committed layers, the live raster canvas with its preview image,
        /// the InkCanvas.
        /// </summary>
        public UC_RasterBrushVerify_Uwp()
        {
            mainRootGrid = new Grid();
            // Row 0 sizes to the toolbar; row 1 gives the drawing area all remaining height.
            mainRootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainRootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var toolbar = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Margin = new Thickness(10)
            };
            // Raster buttons pass a catalog line type; ink buttons pass variant 1 or 2, which
            // ApplyInkAttributes turns into black 15 px or blue 22.5 px.
            toolbar.Children.Add(CreateToolbarButton("柔边印章", () => SelectGraphicBrush(ClothPenTypeCatalog.Watercolor)));
            toolbar.Children.Add(CreateToolbarButton("荧光笔", () => SelectGraphicBrush(ClothPenTypeCatalog.Fluorescent), 8));
            toolbar.Children.Add(CreateToolbarButton("喷枪", () => SelectGraphicBrush(ClothPenTypeCatalog.Spray), 8));
            toolbar.Children.Add(CreateToolbarButton("钢笔", () => SelectInkBrush(1), 24));
            toolbar.Children.Add(CreateToolbarButton("马克笔", () => SelectInkBrush(2), 8));
            toolbar.Children.Add(CreateToolbarButton("重置", ResetAll, 24));
            Grid.SetRow(toolbar, 0);
            mainRootGrid.Children.Add(toolbar);

            drawLayerGrid = new Grid
            {
                Margin = new Thickness(10),
                Background = new SolidColorBrush(Colors.White)
            };
            committedCanvas = new Canvas { IsHitTestVisible = false };
            livePreviewImage = new Image { Stretch = Stretch.Fill, IsHitTestVisible = false };
            // A Transparent background, unlike a null one, makes the empty canvas hit-testable, so
            // presses anywhere on it reach the brush handlers.
            liveCanvas = new Canvas { Background = new SolidColorBrush(Colors.Transparent) };
            liveCanvas.Children.Add(livePreviewImage);
            whiteboard = new InkCanvas();
            // Add order sets the z-order: committed layers at the bottom, the live canvas above
            // them, the InkCanvas on top.
            drawLayerGrid.Children.Add(committedCanvas);
            drawLayerGrid.Children.Add(liveCanvas);
            drawLayerGrid.Children.Add(whiteboard);
            Grid.SetRow(drawLayerGrid, 1);
            mainRootGrid.Children.Add(drawLayerGrid);
            Children.Add(mainRootGrid);

            // Size changes resize the layers and may start a brush session, because
            // BeginBrushSession does nothing while the layer is 1 px or smaller.
            drawLayerGrid.SizeChanged += DrawLayerGrid_SizeChanged;
            liveCanvas.PointerPressed += LiveCanvas_PointerPressed;
            liveCanvas.PointerMoved += LiveCanvas_PointerMoved;
            liveCanvas.PointerReleased += LiveCanvas_PointerReleased;
            whiteboard.InkPresenter.StrokesCollected += OnInkStrokesCollected;
            whiteboard.InkPresenter.StrokeInput.StrokeEnded += OnInkStrokeEnded;

            // Ink attributes are set before the first mode apply. The default raster mode then
            // collapses the whiteboard and tries to start a session, which returns early if layout
            // has not run yet.
            ApplyInkAttributes(inkLineVariant);
            ApplyLowerDrawMode();
        }

        private static Button CreateToolbarButton(
            string content,
            Action onClick,
            double marginLeft = 0)
        {
            var button = new Button
            {
                Content = content,
                Padding = new Thickness(10, 5, 10, 5),
                Margin = new Thickness(marginLeft, 0, 0, 0),
                FontSize = 12
            };
            // Event arguments are discarded; each button only runs its action.
            button.Click += (_, __) => onClick();
            return button;
        }

        private void SelectGraphicBrush(int brushLineType)
        {
            currentGraphicBrushType = brushLineType;
            lowerDrawMode = LowerDrawMode.RasterGraphic;
            ApplyLowerDrawMode();
        }

        /// <summary>
        /// variant 1：钢笔（黑，15px）；2：马克笔（蓝，22.5px）。不会直链核验画笔。
        /// </summary>
        private void SelectInkBrush(int variant)
        {
            inkLineVariant = variant;
            lowerDrawMode = LowerDrawMode.InkLine;
            // Attributes are updated before the mode switch, so the first stroke after switching
            // already uses the new color and size.
            ApplyInkAttributes(variant);
            ApplyLowerDrawMode();
        }

        private void ApplyInkAttributes(int variant)
        {
            InkUiHelper.BeginDoUi(whiteboard, () =>
            {
                // Changes to the copy take effect only once UpdateDefaultDrawingAttributes is
                // called below.
                var a = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                a.FitToCurve = true;
                // Any variant other than 1 gets the blue marker settings.
                if (variant == 1)
                {
                    a.Color = Colors.Black;
                    a.Size = new Windows.Foundation.Size(DefaultPenThick, DefaultPenThick);
                }
                else
                {
                    a.Color = Colors.Blue;
                    a.Size = new Windows.Foundation.Size(22.5, 22.5);
                }
                whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(a);
            });
        }

        private void ApplyLowerDrawMode()
        {
            if (lowerDrawMode == LowerDrawMode.RasterGraphic)
            {
                // Clears the capture flag and any stale preview left from earlier input before
                // raster input resumes.
                pointerCaptured = false;
                livePreviewImage.Source = null;
                liveCanvas.Visibility = Visibility.Visible;
                liveCanvas.IsHitTestVisible = true;
                InkUiHelper.BeginDoUi(whiteboard, () =>
                {
                    whiteboard.Visibility = Visibility.Collapsed;
                    whiteboard.IsHitTestVisible = false;
                    // 底层位图笔刷时上层 Ink 不接收任何输入
                    whiteboard.InkPresenter.InputDeviceTypes = CoreInputDeviceTypes.None;
                });
                // Disposes any previous brush and starts one for the currently selected raster
                // type.
                BeginBrushSession();
            }
            else
            {
                // Ink 线条：上层 InkCanvas 收画，下层 Live 隐藏、不命中指针
                liveCanvas.Visibility = Visibility.Collapsed;
                // With the live canvas collapsed and not hit-testable, pointers go only to the
                // InkCanvas.
                liveCanvas.IsHitTestVisible = false;
                pointerCaptured = false;
                livePreviewImage.Source = null;

                InkUiHelper.BeginDoUi(whiteboard, () =>
                {
                    whiteboard.Visibility = Visibility.Visible;
                    whiteboard.IsHitTestVisible = true;
                    // 上层接收触摸、触控笔与鼠标输入
                    whiteboard.InkPresenter.InputDeviceTypes =
                        CoreInputDeviceTypes.Pen | CoreInputDeviceTypes.Mouse
                        | CoreInputDeviceTypes.Touch;
                });
                // 上层 Ink 不使用底层 BeginBrushSession
            }
        }

        #region 底层笔刷（ Live…Preview Image ）

        /// <summary>
        /// 主视口/绘图区尺寸变化后同步层级尺寸；用 2D Vector 嵌套 ScrollViewer 会丢流式尺寸，默认视口或绘制层 0 宽＝无笔delta；须重建底画会话使折线/像素须在有效矩形内。
        /// </summary>
        private void DrawLayerGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Layers are resized in both modes so committed images match the area. The session is
            // rebuilt only in raster mode with a positive size, disposing the current brush along
            // with any unfinished stroke.
            SyncCanvasSizes();
            if (lowerDrawMode == LowerDrawMode.RasterGraphic && e.NewSize.Width > 0 && e.NewSize.Height > 0)
            {
                BeginBrushSession();
            }
        }

        /// <summary>
        /// 用绘制层实际像素尺寸统一 live/commit 层与 Ink 命中区。
        /// </summary>
        private void SyncCanvasSizes()
        {
            double w = drawLayerGrid.ActualWidth;
            double h = drawLayerGrid.ActualHeight;
            // Before the first layout the actual size is 0; the layers keep their previous size
            // until a real size arrives.
            if (w <= 0 || h <= 0)
            {
                return;
            }

            committedCanvas.Width = w;
            committedCanvas.Height = h;
            liveCanvas.Width = w;
            liveCanvas.Height = h;

            // 已提交图层：宽高需与 commit 的 BitmapImage 一致，否则可能拉伸导致方块/拖影错位
            livePreviewImage.Width = w;
            livePreviewImage.Height = h;
            // Existing committed images are resized here; new ones take their size in
            // CommitLayerImageToUpper.
            foreach (UIElement child in committedCanvas.Children)
            {
                if (child is Image img)
                {
                    img.Width = w;
                    img.Height = h;
                }
            }
        }


        private void BeginBrushSession()
        {
            if (lowerDrawMode != LowerDrawMode.RasterGraphic)
            {
                return;
            }

            activeBrush?.Dispose();

            // Math.Max keeps the value at least 1, and the check below treats 1 or less as not
            // laid out. Example: an actual width of 0.6 becomes 1 and returns, and so does 1.9,
            // which truncates to 1.
            int w = (int)Math.Max(1, drawLayerGrid.ActualWidth);
            int h = (int)Math.Max(1, drawLayerGrid.ActualHeight);
            // 首次可能仅有默认虚构宽度，等 SizeChanged 再次会话使线尽量在有效命中区内
            if (w <= 1 || h <= 1)
            {
                return;
            }

            // If the factory yields null, no session starts and the pointer handlers return early
            // because activeBrush is null.
            activeBrush = ClothRasterBrushFactory.Create(currentGraphicBrushType);
            if (activeBrush == null)
            {
                return;
            }

            int lt = currentGraphicBrushType;
            // The 1..200 range goes both into the context and into MapToBrushSizePx, which
            // converts penThick (15 by default) to the brush pixel size.
            const int th0 = 1;
            const int th1 = 200;
            activeBrush.BeginSession(new ClothRasterBrushContext
            {
                Width = w,
                Height = h,
                LineType = lt,
                BrushSizePx = ClothRasterBrushScale.MapToBrushSizePx(lt, penThick, th0, th1),
                PenThickness = (float)penThick,
                ThicknessMin = th0,
                ThicknessMax = th1,
                PenColor = System.Drawing.Color.FromArgb(255, 255, 0, 0) // 备选红（铅笔/马克不走彩色时用）
            });
        }

        private void LiveCanvas_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (lowerDrawMode != LowerDrawMode.RasterGraphic || activeBrush == null)
            {
                return;
            }
            pointerCaptured = true;
            // Capture keeps move and release events arriving even when the pointer leaves the
            // canvas mid-stroke.
            liveCanvas.CapturePointer(e.Pointer);
            // The position is relative to liveCanvas, which SyncCanvasSizes sizes to the drawing
            // layer, the same width and height the brush session was created with.
            var p = e.GetCurrentPoint(liveCanvas).Position;
            activeBrush.OnPointerDown((float)p.X, (float)p.Y);
            UpdateLivePreview();
            e.Handled = true;
        }

        private void LiveCanvas_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (lowerDrawMode != LowerDrawMode.RasterGraphic || activeBrush == null || !pointerCaptured)
            {
                return;
            }
            var p = e.GetCurrentPoint(liveCanvas).Position;
            activeBrush.OnPointerMove((float)p.X, (float)p.Y);
            UpdateLivePreview();
            e.Handled = true;
        }

        private void LiveCanvas_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            if (lowerDrawMode != LowerDrawMode.RasterGraphic || activeBrush == null || !pointerCaptured)
            {
                return;
            }
            pointerCaptured = false;
            liveCanvas.ReleasePointerCapture(e.Pointer);

            // The using block disposes the returned bitmap after the commit;
            // CommitLayerToUpperCanvas first saves it to a PNG, so the shown layer does not depend
            // on this bitmap.
            using (var bmp = activeBrush.OnPointerUp())
            {
                if (bmp != null)
                {
                    CommitLayerToUpperCanvas(bmp);
                }
            }

            // The committed layer now shows the stroke, so the preview is cleared to avoid drawing
            // it twice.
            livePreviewImage.Source = null;
            // 重建会话以便下一笔
            BeginBrushSession();
            e.Handled = true;
        }
        #endregion

        #region Ink 线条层（Upper ）

        private async void OnInkStrokesCollected(InkPresenter sender, InkStrokesCollectedEventArgs args)
        {
            // Collected strokes are ignored in raster mode.
            if (lowerDrawMode != LowerDrawMode.InkLine || sender?.StrokeContainer == null)
            {
                return;
            }

            // 添加笔画或自身平滑/替换笔画都会触发：统一把当前 InkCanvas 上的笔画导出成图层并清屏
            await CommitInkBoardToUpperAndClearAsync(sender);
        }

        /// <summary>
        /// 与 <see cref="DrawBrushes.InkStrokeLayerExporter.ExportStrokesAsync"/> 等配合。
        /// 笔画结束后（含删除/平滑重建）重新导出整块显示并清空 InkCanvas。
        /// </summary>
        private async void OnInkStrokeEnded(InkStrokeInput sender, PointerEventArgs args)
        {
            // Both ink handlers call the same commit; the inkCommitInProgress guard drops a second
            // call that arrives while one is running.
            if (lowerDrawMode != LowerDrawMode.InkLine || whiteboard?.InkPresenter?.StrokeContainer == null)
            {
                return;
            }

            await CommitInkBoardToUpperAndClearAsync(whiteboard.InkPresenter);
        }

        private async System.Threading.Tasks.Task CommitInkBoardToUpperAndClearAsync(InkPresenter inkPresenter)
        {
            // The flag is set before the first await and cleared in finally, so any call arriving
            // during an export returns without exporting.
            if (inkCommitInProgress)
            {
                return;
            }
            inkCommitInProgress = true;
            try
            {
                // Strokes are snapshotted into a list before awaiting, so the export works on a
                // fixed set.
                var all = inkPresenter.StrokeContainer.GetStrokes().ToList();
                if (all.Count == 0)
                {
                    // Returning inside try still runs finally, so the flag is reset even when the
                    // board is empty.
                    return;
                }
                var ok = await CommitInkStrokesToUpperAsync(all);
                if (ok)
                {
                    // The board is cleared only when an export succeeded; on failure the strokes
                    // stay visible for a later attempt.
                    InkUiHelper.BeginDoUi(whiteboard, () => inkPresenter.StrokeContainer.Clear());
                }
            }
            catch { }
            finally
            {
                inkCommitInProgress = false;
            }
        }

        private async System.Threading.Tasks.Task<bool> CommitInkStrokesToUpperAsync(System.Collections.Generic.IReadOnlyList<InkStroke> strokes)
        {
            // The export size is the drawing layer's, the same as committed raster layers, so ink
            // and raster images align.
            int w = (int)Math.Max(1, drawLayerGrid.ActualWidth);
            int h = (int)Math.Max(1, drawLayerGrid.ActualHeight);
            if (w <= 0 || h <= 0)
            {
                return false;
            }
            // 优先用 UI 上 InkCanvas 的视觉树导出，失败时再按笔画导出
            var imageVisual = await InkStrokeLayerExporter.ExportInkCanvasVisualAsync(whiteboard, w, h);
            var img = imageVisual.Item1;
            if (img == null)
            {
                var imageStroke = await InkStrokeLayerExporter.ExportStrokesAsync(w, h, strokes);
                img = imageStroke.Item1;
            }
            if (img == null)
            {
                return false;
            }
            // Ink images join the same committed canvas as raster strokes, so both kinds stack in
            // commit order.
            CommitLayerImageToUpper(img);
            return true;
        }
        #endregion

        private void UpdateLivePreview()
        {
            // With no brush, or no preview bitmap, bmp is null and nothing changes. Otherwise the
            // GDI bitmap is disposed once converted.
            using (var bmp = activeBrush?.GetLivePreviewBitmap())
            {
                if (bmp == null)
                {
                    return;
                }
                // The preview Image source is replaced on every press and move that yields a
                // bitmap.
                var img = GdiBitmapHelper.ToBitmapImage(bmp);
                if (img != null)
                {
                    livePreviewImage.Source = img;
                }
            }
        }

        private void CommitLayerToUpperCanvas(System.Drawing.Bitmap bitmap)
        {
            // The stroke bitmap is written to a temporary PNG and loaded back as a BitmapImage for
            // the XAML layer.
            var storedPath = GdiBitmapHelper.SaveToTempPng(bitmap);
            var img = GdiBitmapHelper.LoadImageFromPath(storedPath);
            if (img != null)
            {
                CommitLayerImageToUpper(img);
            }
        }

        private void CommitLayerImageToUpper(BitmapImage img)
        {
            var layer = new Image
            {
                Source = img,
                Stretch = Stretch.Fill,
                IsHitTestVisible = false
            };
            // Canvas Width is NaN until SyncCanvasSizes sets it, and NaN > 0 is false. Until then
            // the layer keeps its natural size, and a later SyncCanvasSizes resizes it.
            if (committedCanvas.Width > 0)
            {
                layer.Width = committedCanvas.Width;
                layer.Height = committedCanvas.Height;
            }
            committedCanvas.Children.Add(layer);
            // Every layer is pinned at the top-left, so all committed images overlap exactly.
            Canvas.SetLeft(layer, 0);
            Canvas.SetTop(layer, 0);
        }

        public void ResetAll()
        {
            pointerCaptured = false;
            // Removes every committed raster and ink layer.
            committedCanvas.Children.Clear();
            livePreviewImage.Source = null;
            InkUiHelper.BeginDoUi(whiteboard, () => whiteboard.InkPresenter.StrokeContainer.Clear());
            // In ink mode the brush stays null until raster mode is selected again; in raster mode
            // a new session starts right away.
            activeBrush?.Dispose();
            activeBrush = null;
            if (lowerDrawMode == LowerDrawMode.RasterGraphic)
            {
                BeginBrushSession();
            }
        }

        public void DisposeBrush()
        {
            // Releases only the brush; committed layers and ink stay. A later raster selection or
            // size change creates a new brush.
            activeBrush?.Dispose();
            activeBrush = null;
        }
    }
}
