/*
 * Turns ink strokes, or what an ink canvas currently shows, into a transparent PNG file on disk
 * and a BitmapImage loaded from that file. ExportStrokesAsync first copies the strokes into an
 * offscreen InkCanvas inside a transparent Grid and captures it with RenderTargetBitmap.
 * SavePngFromPixels then encodes the captured BGRA pixels into a new file in a cache folder under
 * the app base directory. Only when that produces no image does it redraw the strokes with GDI+ as
 * round-capped line segments, which are saved through GdiBitmapHelper. Bad sizes or empty input
 * give a (null, null) pair instead of an image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using InkColors = Windows.UI.Colors;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingColor = System.Drawing.Color;
using DrawingGraphics = System.Drawing.Graphics;
using DrawingBrush = System.Drawing.Brush;
using DrawingSolidBrush = System.Drawing.SolidBrush;
using DrawingPen = System.Drawing.Pen;
using DrawingRectangleF = System.Drawing.RectangleF;
using System.Runtime.InteropServices.WindowsRuntime;
using IOFile = System.IO.File;
using UwpPen = Windows.UI.Input.Inking.InkDrawingAttributes;

namespace Lib.MultiInput.ClothChoose.DrawBrushes
{
    /// <summary>
    /// 将 <see cref="InkStroke"/> 导出为透明底的 PNG 位图。
    /// </summary>
    internal static class InkStrokeLayerExporter
    {
        /// <summary>
        /// 优先离屏 <see cref="RenderTargetBitmap"/>，失败再 GDI+ 平滑折线。
        /// </summary>
        public static async Task<(BitmapImage image, string path)> ExportStrokesAsync(
            int width,
            int height,
            IReadOnlyList<InkStroke> strokes)
        {
            // A zero or negative size, or no strokes, returns at once without creating any XAML
            // element or GDI+ buffer.
            if (width <= 0 || height <= 0 || strokes == null || strokes.Count == 0)
            {
                return (null, null);
            }

            // The offscreen result counts as success only when its image is non-null, so a saved
            // path paired with a null image still falls through to GDI+.
            var offscreen = await ExportStrokesOffscreenRenderAsync(width, height, strokes);
            if (offscreen.image != null)
            {
                return offscreen;
            }

            return await ExportStrokesViaGdiAsync(width, height, strokes);
        }

        /// <summary>
        /// 将 <see cref="InkCanvas"/> 当前可视内容渲染并保存为 PNG，失败时返回空结果。
        /// </summary>
        public static async Task<(BitmapImage image, string path)> ExportInkCanvasVisualAsync(
            InkCanvas inkCanvas,
            int width,
            int height)
        {
            // Any exception from capturing, reading pixels, encoding or loading is caught and
            // reported as (null, null).
            try
            {
                if (inkCanvas == null || width <= 0 || height <= 0)
                {
                    return (null, null);
                }

                // Waits about one 60 Hz frame (16 ms) before capturing the canvas.
                await Task.Delay(16);

                var renderTarget = new RenderTargetBitmap();
                // The capture takes the canvas's rendered pixel size. width and height only serve
                // the guard above, and the PNG size comes from PixelWidth and PixelHeight.
                await renderTarget.RenderAsync(inkCanvas);

                if (renderTarget.PixelWidth <= 0 || renderTarget.PixelHeight <= 0)
                {
                    return (null, null);
                }

                var pixelBuffer = await renderTarget.GetPixelsAsync();
                // The same logical DPI is written for both axes, and it is 96 if it cannot be
                // read.
                var dpi = GetLogicalDpi();
                var savedPath = SavePngFromPixels(
                    (uint)renderTarget.PixelWidth,
                    (uint)renderTarget.PixelHeight,
                    dpi,
                    dpi,
                    pixelBuffer.ToArray());

                if (savedPath == null)
                {
                    return (null, null);
                }

                var image = GdiBitmapHelper.LoadImageFromPath(savedPath);
                return (image, savedPath);
            }
            catch
            {
                return (null, null);
            }
        }

        /// <summary>
        /// 用离屏 <see cref="Grid"/> 承载 <see cref="InkCanvas"/> 渲染笔画。
        /// 未能保存时返回空结果，由调用方回退 GDI。
        /// </summary>
        private static async Task<(BitmapImage image, string path)> ExportStrokesOffscreenRenderAsync(
            int width,
            int height,
            IReadOnlyList<InkStroke> strokes)
        {
            // A transparent background leaves every pixel outside the strokes at zero alpha in the
            // PNG.
            var host = new Grid
            {
                Width = width,
                Height = height,
                Background = new SolidColorBrush(Colors.Transparent),
            };

            var ink = new InkCanvas
            {
                Width = width,
                Height = height,
                IsHitTestVisible = false,
            };

            foreach (var stroke in strokes)
            {
                // Clones are added, so the caller's strokes are not put into this temporary
                // container.
                ink.InkPresenter.StrokeContainer.AddStroke(stroke.Clone());
            }

            host.Children.Add(ink);
            await Task.Delay(16);

            var renderTarget = new RenderTargetBitmap();
            await renderTarget.RenderAsync(host);

            var pixelBuffer = await renderTarget.GetPixelsAsync();
            var dpi = GetLogicalDpi();
            var savedPath = SavePngFromPixels(
                (uint)renderTarget.PixelWidth,
                (uint)renderTarget.PixelHeight,
                dpi,
                dpi,
                pixelBuffer.ToArray());

            // A null path means the pixel buffer was empty or had zero size. The caller then uses
            // the GDI+ path.
            if (savedPath == null)
            {
                return (null, null);
            }

            var image = GdiBitmapHelper.LoadImageFromPath(savedPath);
            return (image, savedPath);
        }

        /// <summary>
        /// 离屏 GDI：以圆头折线绘制笔画。
        /// </summary>
        public static Task<(BitmapImage image, string path)> ExportStrokesViaGdiAsync(
            int width,
            int height,
            IReadOnlyList<InkStroke> strokes)
        {
            if (width <= 0 || height <= 0 || strokes == null || strokes.Count == 0)
            {
                return Task.FromResult((default(BitmapImage), default(string)));
            }

            // The GDI+ bitmap is disposed when this block ends, after it has been written. The
            // returned BitmapImage is loaded from the file, not from this bitmap.
            using (var bitmap = RenderStrokesToBitmap(width, height, strokes))
            {
                if (bitmap == null)
                {
                    return Task.FromResult((default(BitmapImage), default(string)));
                }

                string path = GdiBitmapHelper.SaveToTempPng(bitmap);
                // All the work above is synchronous, so the result is wrapped in a completed task.
                return Task.FromResult((GdiBitmapHelper.LoadImageFromPath(path), path));
            }
        }

        /// <summary>
        /// Draws the strokes in list order onto a buffer from CreateClearBuffer, with later strokes
        /// composited over earlier ones. The caller owns the returned bitmap and must dispose it.
        /// Bad input returns null.
        /// </summary>
        public static DrawingBitmap RenderStrokesToBitmap(int width, int height, IReadOnlyList<InkStroke> strokes)
        {
            if (width <= 0 || height <= 0 || strokes == null || strokes.Count == 0)
            {
                return null;
            }

            DrawingBitmap bitmap = GdiBitmapHelper.CreateClearBuffer(width, height);
            using (var g = DrawingGraphics.FromImage(bitmap))
            {
                // High-quality smoothing and pixel offset antialias the edges of every segment and
                // dot.
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceOver;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                foreach (var stroke in strokes)
                {
                    DrawStrokeSmooth(g, stroke);
                }
            }

            return bitmap;
        }

        private static void DrawStrokeSmooth(DrawingGraphics g, InkStroke stroke)
        {
            var inkPoints = stroke.GetInkPoints();
            if (inkPoints.Count < 1)
            {
                return;
            }

            var drawAttrs = stroke.DrawingAttributes;
            // Only Size.Width sets the pen, so a pen that is not square is drawn round. Widths
            // below 1 are raised to 1: a width of 0.4 draws at 1 px.
            float penPx = Math.Max(1f, (float)drawAttrs.Size.Width);
            Windows.UI.Color pc = drawAttrs.Color;
            var sysColor = DrawingColor.FromArgb(pc.A, pc.R, pc.G, pc.B);

            // A one-point stroke would be a zero-length line, so a filled disc is drawn instead.
            // With size 6 at (10,20), the box starts at (7,17) and is 6×6.
            if (inkPoints.Count == 1)
            {
                Point p = inkPoints[0].Position;
                using (var brush = new DrawingSolidBrush(sysColor))
                {
                    g.FillEllipse(brush, (float)p.X - penPx * 0.5f, (float)p.Y - penPx * 0.5f, penPx, penPx);
                }

                return;
            }

            using (var pen = new DrawingPen(sysColor, penPx))
            {
                // Each segment is drawn on its own, so the round caps overlap at shared points and
                // cover the gaps between consecutive segments.
                pen.StartCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Round;
                // n points give n−1 segments, all with the same pen width, because per-point
                // values other than Position are not read.
                for (int i = 1; i < inkPoints.Count; i++)
                {
                    Point a = inkPoints[i - 1].Position;
                    Point b = inkPoints[i].Position;
                    g.DrawLine(pen, (float)a.X, (float)a.Y, (float)b.X, (float)b.Y);
                }
            }
        }

        private static float GetLogicalDpi()
        {
            try
            {
                // Any failure reading the current view's DPI falls back to 96.
                return DisplayInformation.GetForCurrentView().LogicalDpi;
            }
            catch
            {
                return 96f;
            }
        }

        /// <summary>
        /// Encodes premultiplied BGRA8 pixels (the layout RenderTargetBitmap.GetPixelsAsync
        /// returns) as PNG in memory, then copies them to a new file. It returns the file path, or
        /// null for empty pixels or a zero dimension.
        /// </summary>
        private static string SavePngFromPixels(
            uint pixelWidth,
            uint pixelHeight,
            float dpiX,
            float dpiY,
            byte[] pixels)
        {
            if (pixels == null || pixels.Length == 0 || pixelWidth == 0 || pixelHeight == 0)
            {
                return null;
            }

            // The "N" format gives 32 hex digits without hyphens, so each call writes a new file
            // name.
            var savedPath = Path.Combine(
                AppDomain.CurrentDomain.BaseDirectory,
                "cache",
                "cloth-draw-layers",
                Guid.NewGuid().ToString("N") + ".png");
            var directory = Path.GetDirectoryName(savedPath);
            // CreateDirectory also creates any missing parent folders, such as "cache".
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            using (var stream = new InMemoryRandomAccessStream())
            {
                // Blocks on the WinRT encoder calls, so this method finishes synchronously inside
                // its async callers.
                var encoder = BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream)
                    .AsTask()
                    .GetAwaiter()
                    .GetResult();

                encoder.SetPixelData(
                    BitmapPixelFormat.Bgra8,
                    BitmapAlphaMode.Premultiplied,
                    pixelWidth,
                    pixelHeight,
                    dpiX,
                    dpiY,
                    pixels);
                encoder.FlushAsync().AsTask().GetAwaiter().GetResult();

                // Rewinds the memory stream after encoding; without this the copy would start at
                // the end and write an empty file.
                stream.Seek(0);
                using (var fileStream = new FileStream(savedPath, FileMode.Create, FileAccess.Write))
                {
                    stream.AsStream().CopyTo(fileStream);
                }
            }

            return savedPath;
        }
    }
}
