/*
 * Plays a short pen-stroke preview over a host Grid and then fades it out. ScheduleDemo clones the
 * settings and restarts a debounce timer. When the timer ticks, an async run starts, tagged with
 * the current _runId. Every reschedule or Cancel increments _runId, so an older run finds a
 * mismatch at its next check and stops by throwing OperationCanceledException, which the outer
 * wrapper swallows. A run draws either InkCanvas strokes, rebuilt frame by frame, or the bitmap
 * output of an IClothRasterBrush fed with sampled points. It then pauses, fades the shell to zero
 * opacity, and clears and collapses it.
 */
using Lib.MultiInput.ClothChoose.DrawBrushes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using WinColor = Windows.UI.Color;

namespace Lib.MultiInput.ClothChoose.PenEffectDemo
{
    /// <summary>
    /// 画笔类型选择页预览区：延迟后播放笔迹演示。
    /// 墨水笔触使用 InkCanvas（仅渲染，不启用手写输入）。
    /// </summary>
    public sealed class ClothDrawPenEffectDemoOverlay
    {
        /// <summary>
        /// Delay after the last ScheduleDemo call before drawing starts; repeated calls within this
        /// window keep restarting the timer, so only the last settings play.
        /// </summary>
        private const int DebounceMs = 500;
        /// <summary>
        /// Target total drawing time, split across ink path steps or raster frames; minimum
        /// per-step delays can make the real time longer.
        /// </summary>
        private const int DrawDurationMs = 380;
        private const int PostDrawPauseMs = 15;
        private const int FadeOutDurationMs = 360;
        /// <summary>
        /// Upper limit on raster frames; a path with fewer samples uses one frame per sample.
        /// </summary>
        private const int RasterDrawFrameCount = 8;
        private const float RasterSampleStepPx = 14f;

        private readonly Grid _host;
        private readonly Border _shell;
        private readonly Grid _contentGrid;
        private readonly InkCanvas _inkCanvas;
        private readonly Canvas _inkOverlay;
        private readonly Image _rasterImage;
        private readonly DispatcherTimer _debounceTimer;

        /// <summary>
        /// Private clone of the latest settings, so changes the caller makes after ScheduleDemo do
        /// not reach the run.
        /// </summary>
        private ClothDrawPenDemoSettings _pendingSettings;
        /// <summary>
        /// Generation counter: a run remembers the value it started with and treats any later
        /// change as cancellation.
        /// </summary>
        private int _runId;

        public ClothDrawPenEffectDemoOverlay(Grid host)
        {
            _host = host ?? throw new ArgumentNullException(nameof(host));

            // Hit testing is off, so the canvas only renders strokes added in code and takes no
            // pen input.
            _inkCanvas = new InkCanvas
            {
                IsHitTestVisible = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            _inkOverlay = new Canvas
            {
                IsHitTestVisible = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };

            _rasterImage = new Image
            {
                Stretch = Stretch.Fill,
                IsHitTestVisible = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Visibility = Visibility.Collapsed
            };

            _contentGrid = new Grid { Background = ClothChooseTransparentUi.TransparentBrush };
            // Children added later draw on top, so the raster image sits above both ink layers.
            _contentGrid.Children.Add(_inkCanvas);
            _contentGrid.Children.Add(_inkOverlay);
            _contentGrid.Children.Add(_rasterImage);

            _shell = new Border
            {
                Background = ClothChooseTransparentUi.TransparentBrush,
                Opacity = 1,
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Child = _contentGrid
            };

            // The shell is added once and starts collapsed; Cancel and the end of a run collapse
            // it again rather than removing it.
            _host.Children.Add(_shell);

            _debounceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(DebounceMs) };
            _debounceTimer.Tick += OnDebounceTick;
        }

        public void ScheduleDemo(ClothDrawPenDemoSettings settings)
        {
            if (settings == null)
                return;

            // Invalidates any run in progress first; its last drawn frame stays visible until the
            // new run calls ClearContent.
            CancelRunningDemo();
            _pendingSettings = settings.Clone();
            // Stopping before starting resets the countdown, so the full debounce delay is
            // measured from this call.
            _debounceTimer.Stop();
            _debounceTimer.Start();
        }

        public void Cancel()
        {
            // Stops a pending start, invalidates any running demo, and hides the shell at once
            // without fading.
            _debounceTimer.Stop();
            CancelRunningDemo();
            ClearContent();
            _shell.Opacity = 0;
            _shell.Visibility = Visibility.Collapsed;
        }

        private void OnDebounceTick(object sender, object e)
        {
            // Stopping the timer makes each schedule produce at most one run.
            _debounceTimer.Stop();
            if (_pendingSettings == null)
                return;

            var settings = _pendingSettings.Clone();
            // The task is discarded, so RunDemoCoreAsync must catch everything itself; the run
            // captures the current _runId.
            _ = RunDemoCoreAsync(settings, _runId);
        }

        private void CancelRunningDemo()
        {
            _runId++;
        }

        private bool IsCancelled(int runId)
        {
            return runId != _runId;
        }

        private async Task RunDemoCoreAsync(ClothDrawPenDemoSettings settings, int runId)
        {
            try
            {
                // Any exception, including cancellation thrown at a check, ends the run quietly
                // and leaves the shell as it was.
                await RunDemoCoreInnerAsync(settings, runId);
            }
            catch (OperationCanceledException)
            {
            }
            catch
            {
                // 演示失败不影响选择页主流程
            }
        }

        private async Task RunDemoCoreInnerAsync(ClothDrawPenDemoSettings settings, int runId)
        {
            // Skips the run when the host is under 16 px in either direction, for example before
            // layout when ActualWidth is still 0.
            double width = _host.ActualWidth;
            double height = _host.ActualHeight;
            if (width < 16 || height < 16)
                return;

            ClearContent();
            _shell.Visibility = Visibility.Visible;
            _shell.Opacity = 1;

            // Raster line types go through the GDI brush path; every other line type is drawn with
            // InkCanvas strokes.
            if (ClothDrawBrushIds.IsRasterBrush(settings.LineType))
                await DrawRasterDemoAsync(settings, runId);
            else
                await DrawInkDemoAsync(settings, runId);

            if (IsCancelled(runId))
                return;

            await Task.Delay(PostDrawPauseMs);
            if (IsCancelled(runId))
                return;

            await AnimateOpacityAsync(1, 0, FadeOutDurationMs, runId, slowFadeOut: true);
            // Cleanup happens only if this run is still current, so a newer run's shell state is
            // not reset.
            if (!IsCancelled(runId))
            {
                ClearContent();
                _shell.Opacity = 0;
                _shell.Visibility = Visibility.Collapsed;
            }
        }

        private async Task DrawInkDemoAsync(ClothDrawPenDemoSettings settings, int runId)
        {
            _rasterImage.Visibility = Visibility.Collapsed;
            _inkCanvas.Visibility = Visibility.Visible;
            _inkOverlay.Visibility = Visibility.Visible;

            var path = ClothDrawPenDemoPath.Build(_host.ActualWidth, _host.ActualHeight);
            if (path.Count < 2)
                return;

            // For example, 40 path points give 380 / 40 = 9 ms per step, while 400 points give 0,
            // which is raised to the 2 ms minimum.
            int stepDelay = Math.Max(2, DrawDurationMs / path.Count);

            // Starts at 2 because a stroke needs two points; each step redraws the whole stroke
            // from a longer prefix of the path.
            for (int i = 2; i <= path.Count; i++)
            {
                if (IsCancelled(runId))
                    throw new OperationCanceledException();

                var partialPath = path.Take(i).ToList();
                RenderInkFrame(settings, partialPath);
                await Task.Delay(stepDelay);
            }
        }

        private void RenderInkFrame(ClothDrawPenDemoSettings settings, List<Point> partialPath)
        {
            // Each frame replaces the previous one, because the partial path already contains all
            // earlier points.
            _inkCanvas.InkPresenter.StrokeContainer.Clear();
            _inkOverlay.Children.Clear();

            if (partialPath.Count < 2)
                return;

            // The pressure value is a fixed 0.5; AddInkStroke ignores pressure, so width stays
            // uniform.
            var inkPoints = partialPath
                .Select(p => new InkPoint(p, 0.5f))
                .ToList();

            int type = settings.LineType;
            var color = settings.Color;
            double size = settings.Thickness;

            switch (type)
            {
                // For size 10, the inverse-colour core is Math.Round(2.3) = 2 px wide; for size 2
                // it rounds to 0 and is raised to 1.
                case 1:
                    // 双线：本体 + 内反色细芯
                    AddInkStroke(inkPoints, color, size);
                    AddInkStroke(inkPoints, InverseColor(color), Math.Max(1, Math.Round(size * 0.23)));
                    break;
                // For size 10 the core is Math.Round(7.5) = 8 px, leaving only a thin outer rim in
                // the base colour.
                case 2:
                    // 细芯：本体 + 内反色粗芯（size*0.75）
                    AddInkStroke(inkPoints, color, size);
                    AddInkStroke(inkPoints, InverseColor(color), Math.Max(1, Math.Round(size * 0.75)));
                    break;
                case 3:
                    // 彩虹笔：四条不同色、同粗细的偏移线
                    double smld = size / 4.0;
                    // For size 8, the four strokes are shifted diagonally by 6, 4, 2 and 0 px. The
                    // unshifted stroke, in rainbow colour index 3, is added last and draws on top.
                    var offsets = new Point[]
                    {
                        new Point(smld * 3, smld * 3),
                        new Point(smld * 2, smld * 2),
                        new Point(smld, smld),
                        new Point(0, 0)
                    };
                    var rainbowColors = GetRainbowColors(color);
                    for (int i = 0; i < 4; i++)
                    {
                        // ToList runs the projection right away, so each stroke uses the offset
                        // for the current i.
                        var offsetPoints = inkPoints.Select(p => new InkPoint(
                            new Point(p.Position.X + offsets[i].X, p.Position.Y + offsets[i].Y),
                            p.Pressure)).ToList();
                        AddInkStroke(offsetPoints, rainbowColors[i], size);
                    }
                    break;
                case 5:
                    // 毛线笔：同一笔划轮廓偏移 5 次
                    for (int i = 1; i <= 5; i++)
                    {
                        // Five same-colour copies shifted diagonally by 1 to 5 px, which widens
                        // the line along its diagonal.
                        int off = i;
                        var offsetPoints = inkPoints.Select(p => new InkPoint(
                            new Point(p.Position.X + off, p.Position.Y + off),
                            p.Pressure)).ToList();
                        AddInkStroke(offsetPoints, color, size);
                    }
                    break;
                case 6:
                    // 间隔线：5 笔划轮廓沿同一方向递推偏移
                    for (int i = 1; i <= 5; i++)
                    {
                        // Same as the previous case but with 1.5 px steps, giving offsets of 1.5
                        // to 7.5 px.
                        int off = i;
                        var offsetPoints = inkPoints.Select(p => new InkPoint(
                            new Point(p.Position.X + off * 1.5, p.Position.Y + off * 1.5),
                            p.Pressure)).ToList();
                        AddInkStroke(offsetPoints, color, size);
                    }
                    break;
                // Line type 4 and any unlisted type get one plain stroke.
                default:
                    AddInkStroke(inkPoints, color, size);
                    break;
            }
        }

        private void AddInkStroke(IReadOnlyList<InkPoint> inkPoints, WinColor color, double size)
        {
            // Fewer than two points give no stroke, which keeps the builder from being called with
            // too few points.
            if (inkPoints == null || inkPoints.Count < 2)
                return;

            var builder = new InkStrokeBuilder();
            // FitToCurve smooths the polyline into curves, and IgnorePressure keeps the width at
            // size for every point.
            builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
            {
                Color = color,
                Size = new Size(size, size),
                FitToCurve = true,
                PenTip = PenTipShape.Circle,
                IgnorePressure = true
            });

            // Points are already in host coordinates, so the identity transform places them
            // unchanged.
            var stroke = builder.CreateStrokeFromInkPoints(inkPoints.ToList(), Matrix3x2.Identity);
            if (stroke != null)
                _inkCanvas.InkPresenter.StrokeContainer.AddStroke(stroke);
        }

        private async Task DrawRasterDemoAsync(ClothDrawPenDemoSettings settings, int runId)
        {
            _inkCanvas.Visibility = Visibility.Collapsed;
            _inkOverlay.Visibility = Visibility.Collapsed;
            _rasterImage.Visibility = Visibility.Visible;

            // Host size is truncated to whole pixels with a minimum of 1, because the brush
            // session and path need integer bitmap dimensions.
            int width = (int)Math.Max(1, _host.ActualWidth);
            int height = (int)Math.Max(1, _host.ActualHeight);
            var path = ClothDrawPenDemoPath.Build(width, height);
            if (path.Count < 2)
                return;

            string shapeDir = null;
            if (ClothDrawBrushIds.IsShapeSequenceBrush(settings.LineType))
            {
                // The asset directory comes from the settings' shape pen first. If that is missing
                // or cannot be resolved, the catalog entry for the line type is tried; shapeDir
                // can still end up null.
                if (settings.ShapePen == null ||
                    !ClothRasterBrushFactory.TryResolveShapeAssetDirectory(settings.ShapePen, out shapeDir))
                {
                    if (ClothPenTypeImageCatalog.TryFindEntryByLineType(settings.LineType, out var entry))
                        ClothRasterBrushFactory.TryResolveShapeAssetDirectory(entry, out shapeDir);
                }
            }

            var brush = ClothRasterBrushFactory.Create(settings.LineType, shapeDir);
            if (brush == null)
                return;

            // The finally block disposes the brush even when a cancellation check throws
            // mid-stroke.
            try
            {
                int brushSizePx = ClothRasterBrushScale.MapToBrushSizePx(
                    settings.LineType,
                    settings.Thickness,
                    settings.ThicknessMin,
                    settings.ThicknessMax);

                // Alpha is forced to 255, so any transparency in the chosen colour is not passed
                // to the brush.
                var penColor = System.Drawing.Color.FromArgb(255,
                    settings.Color.R,
                    settings.Color.G,
                    settings.Color.B);

                // BeginSession must come before any pointer call, because it gives the brush its
                // surface size, colour and size.
                brush.BeginSession(new ClothRasterBrushContext
                {
                    Width = width,
                    Height = height,
                    LineType = settings.LineType,
                    AssetDirectory = shapeDir,
                    BrushSizePx = brushSizePx,
                    PenThickness = (float)settings.Thickness,
                    ThicknessMin = settings.ThicknessMin,
                    ThicknessMax = settings.ThicknessMax,
                    PenColor = penColor
                });

                // 等间距采样（~14px/点），分帧渲染，画笔处理仍用全部采样点
                var samples = ClothDrawPenDemoPath.BuildRasterSamplePositions(path, RasterSampleStepPx);
                // With fewer than two samples, the brush is disposed without drawing and the run
                // continues to the fade.
                if (samples.Count < 2)
                    return;

                // For example, 30 samples give 8 frames, a frame delay of 380 / 8 = 47 ms, and a
                // chunk size of (30 + 7) / 8 = 4.
                int frameCount = Math.Min(RasterDrawFrameCount, samples.Count);
                int frameDelay = Math.Max(3, DrawDurationMs / frameCount);

                int chunkSize = Math.Max(1, (samples.Count + frameCount - 1) / frameCount);

                // Sample 0 is the pointer-down point, so each frame's chunk of moves starts at
                // index 1.
                brush.OnPointerDown((float)samples[0].X, (float)samples[0].Y);
                UpdateRasterPreview(brush, settings, brushSizePx, samples.Take(1).ToList());

                for (int frame = 0; frame < frameCount; frame++)
                {
                    if (IsCancelled(runId))
                        throw new OperationCanceledException();

                    // With 30 samples and chunk size 4, frame 0 feeds samples 1 to 4 and frame 7
                    // feeds only sample 29, so each sample after the first is used once.
                    int from = frame * chunkSize + 1;
                    int to = Math.Min(samples.Count, (frame + 1) * chunkSize + 1);
                    // Ends early once all samples are used; for example, 3 samples give chunk size
                    // 1, and the third frame has nothing left.
                    if (from >= samples.Count)
                        break;

                    for (int j = from; j < to; j++)
                        brush.OnPointerMove((float)samples[j].X, (float)samples[j].Y);

                    // The sample prefix drawn so far is passed along for the overlay step in
                    // UpdateRasterPreview.
                    var partialPath = samples.Take(to).ToList();
                    UpdateRasterPreview(brush, settings, brushSizePx, partialPath);
                    await Task.Delay(frameDelay);
                }
            }
            finally
            {
                brush.Dispose();
            }
        }

        private void UpdateRasterPreview(
            IClothRasterBrush brush,
            ClothDrawPenDemoSettings settings,
            int brushSizePx,
            List<Point> partialPath)
        {
            // The using block disposes the preview bitmap after it has been converted for display.
            using (var bmp = brush.GetLivePreviewBitmap())
            {
                if (bmp == null)
                    return;

                // Only line type 201 gets the extra core line drawn along the sampled path, and
                // only once there are at least two points.
                if (settings.LineType == 201
                    && partialPath != null
                    && partialPath.Count >= 2)
                {
                    float coreWidthPx = ClothRasterBrushScale.FluorescentCoreWidthPx(brushSizePx);
                    ClothRasterPenTypePreviewHelper.OverlayFluorescentCoreOnBitmap(bmp, partialPath, coreWidthPx);
                }

                var image = GdiBitmapHelper.ToBitmapImage(bmp);
                // If conversion returns null, the image keeps showing the previous frame.
                if (image != null)
                    _rasterImage.Source = image;
            }
        }

        private void ClearContent()
        {
            // Errors from clearing strokes are ignored, so the remaining resets below still run.
            try
            {
                _inkCanvas.InkPresenter.StrokeContainer.Clear();
            }
            catch
            {
                // 清空失败忽略
            }

            _inkOverlay.Children.Clear();
            _rasterImage.Source = null;
            // Restores the ink layout as the default; the raster path switches visibility again
            // when it runs.
            _rasterImage.Visibility = Visibility.Collapsed;
            _inkCanvas.Visibility = Visibility.Visible;
            _inkOverlay.Visibility = Visibility.Visible;
        }

        private async Task AnimateOpacityAsync(
            double from,
            double to,
            int durationMs,
            int runId,
            bool slowFadeOut = false)
        {
            // A stale run stops before it touches the shell's opacity.
            if (IsCancelled(runId))
                throw new OperationCanceledException();

            // Setting the start value directly keeps the shell from showing a different opacity
            // before the storyboard applies From.
            _shell.Opacity = from;
            // With slowFadeOut, EaseIn keeps opacity near 1 at first and drops faster at the end;
            // otherwise EaseInOut eases both ends.
            var animation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromMilliseconds(durationMs),
                EasingFunction = new QuadraticEase
                {
                    EasingMode = slowFadeOut ? EasingMode.EaseIn : EasingMode.EaseInOut
                }
            };

            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Storyboard.SetTarget(animation, _shell);
            Storyboard.SetTargetProperty(animation, "Opacity");
            storyboard.Begin();

            // Waits 40 ms past the duration instead of handling Completed, so the animation has
            // reached its end value by the time of the check.
            await Task.Delay(durationMs + 40);
            // After Stop, the storyboard no longer holds the animated value; writing the end value
            // below keeps the faded result.
            storyboard.Stop();

            if (IsCancelled(runId))
                throw new OperationCanceledException();

            _shell.Opacity = to;
        }

        private static WinColor InverseColor(WinColor c)
        {
            // Alpha is forced to 255; for example, (255, 0, 0) becomes (0, 255, 255).
            return WinColor.FromArgb(255, (byte)(255 - c.R), (byte)(255 - c.G), (byte)(255 - c.B));
        }

        private static WinColor[] GetRainbowColors(WinColor baseColor)
        {
            var (h, _, _) = RgbToHsv(baseColor.R, baseColor.G, baseColor.B);

            // 黄色系 → 固定彩虹四色
            if ((h >= 45 && h <= 75) || (baseColor.R > 200 && baseColor.G > 180 && baseColor.B < 150))
            {
                // Yellowish colours get this fixed palette. For example, (250, 200, 100) has hue
                // 40, outside 45 to 75, but it passes the RGB test.
                return new[]
                {
                    WinColor.FromArgb(255, 65, 202, 117),
                    WinColor.FromArgb(255, 72, 102, 228),
                    WinColor.FromArgb(255, 238, 121, 166),
                    WinColor.FromArgb(255, 249, 223, 88)
                };
            }

            // Saturation is clamped to 0.65 to 0.95 and value to 0.7 to 0.95, so grey or dark
            // inputs still give visible colours.
            double s = Math.Max(0.65, Math.Min(0.95, RgbToHsv(baseColor.R, baseColor.G, baseColor.B).s));
            double v = Math.Max(0.7, Math.Min(0.95, RgbToHsv(baseColor.R, baseColor.G, baseColor.B).v));
            // Four hues 90 degrees apart, with slightly lower saturation and value after the
            // first; for example, hue 0 gives 0, 90, 180 and 270.
            return new[]
            {
                HsvToRgb(h, s, v),
                HsvToRgb((h + 90) % 360, s * 0.92, v * 0.95),
                HsvToRgb((h + 180) % 360, s * 0.9, v * 0.93),
                HsvToRgb((h + 270) % 360, s * 0.88, v * 0.94)
            };
        }

        private static (double h, double s, double v) RgbToHsv(byte r, byte g, byte b)
        {
            double rn = r / 255.0, gn = g / 255.0, bn = b / 255.0;
            double max = Math.Max(rn, Math.Max(gn, bn));
            double min = Math.Min(rn, Math.Min(gn, bn));
            double d = max - min;
            double h;
            // A zero range means a grey colour; its hue is set to 0 and its saturation becomes 0
            // below.
            if (d == 0)
                h = 0;
            else if (max == rn)
                h = 60 * (((gn - bn) / d) % 6);
            else if (max == gn)
                h = 60 * ((bn - rn) / d + 2);
            else
                h = 60 * ((rn - gn) / d + 4);
            // C# % keeps the dividend's sign, so (255, 0, 128) first gives about -30 and is
            // wrapped to about 330.
            if (h < 0) h += 360;
            // Black has max 0, so saturation is set to 0 to avoid dividing by zero.
            return (h, max == 0 ? 0 : d / max, max);
        }

        private static WinColor HsvToRgb(double h, double s, double v)
        {
            // c is chroma, x is the second-largest channel for the hue's 60-degree sector, and m
            // lifts every channel up to value v.
            double c = v * s;
            double x = c * (1 - Math.Abs((h / 60) % 2 - 1));
            double m = v - c;
            double rn, gn, bn;
            // For example, h = 90, s = 1 and v = 1 give c = 1, x = 0.5 and m = 0, which becomes
            // (128, 255, 0) after rounding.
            if (h < 60) { rn = c; gn = x; bn = 0; }
            else if (h < 120) { rn = x; gn = c; bn = 0; }
            else if (h < 180) { rn = 0; gn = c; bn = x; }
            else if (h < 240) { rn = 0; gn = x; bn = c; }
            else if (h < 300) { rn = x; gn = 0; bn = c; }
            else { rn = c; gn = 0; bn = x; }
            return WinColor.FromArgb(255,
                (byte)Math.Round((rn + m) * 255),
                (byte)Math.Round((gn + m) * 255),
                (byte)Math.Round((bn + m) * 255));
        }
    }
}
