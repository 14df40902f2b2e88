/*
 * Renders pen-type previews as bitmaps. For each preview it builds the shared arc from
 * ClothPenTypePreviewHelper at the image's pixel size and turns it into sample positions with
 * ClothDrawPenDemoPath. It replays those positions as one pointer-down and a series of
 * pointer-moves on a brush created for the LineType. It then converts the brush's GDI bitmap into
 * a BitmapImage. LineType 201 also gets a white core line drawn over the arc, and failures end in
 * a null image source.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Lib.MultiInput.ClothChoose.DrawBrushes;
using Lib.MultiInput.ClothChoose.PenEffectDemo;

using Bitmap = System.Drawing.Bitmap;
using DrawColor = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using Pen = System.Drawing.Pen;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 笔类型预览：与正式画布相同，用光栅笔刷绘制圆弧预览图（非 InkCanvas 矢量叠加）。
    /// </summary>
    internal static class ClothRasterPenTypePreviewHelper
    {
        /// <summary>
        /// Step value passed to ClothDrawPenDemoPath.BuildRasterSamplePositions.
        /// </summary>
        private const float SampleStepPx = 8f;

        /// <summary>
        /// Pairs images with LineTypes by index up to the shorter list; the index is also the
        /// typeIndex, so slots 3 and 6 get the shifted arc start.
        /// </summary>
        public static void RefreshAll(
            IList<Image> previewImages,
            IList<int> lineTypes,
            Color penColor,
            double previewWidth,
            double previewHeight,
            double inkPreviewThickness)
        {
            if (previewImages == null || lineTypes == null)
            {
                return;
            }

            int count = Math.Min(previewImages.Count, lineTypes.Count);
            for (int i = 0; i < count; i++)
            {
                DrawPreview(previewImages[i], lineTypes[i], i, penColor, previewWidth, previewHeight, inkPreviewThickness);
            }
        }

        /// <summary>
        /// An exception clears Source, and a null result from RenderPreviewBitmap also leaves the
        /// image empty.
        /// </summary>
        public static void DrawPreview(
            Image previewImage,
            int lineType,
            int typeIndex,
            Color penColor,
            double previewWidth,
            double previewHeight,
            double inkPreviewThickness)
        {
            if (previewImage == null)
            {
                return;
            }

            try
            {
                var bitmap = RenderPreviewBitmap(
                    lineType,
                    typeIndex,
                    penColor,
                    previewWidth,
                    previewHeight,
                    inkPreviewThickness);
                previewImage.Source = bitmap;
            }
            catch
            {
                previewImage.Source = null;
            }
        }

        /// <summary>
        /// Returns null when there are too few arc points or samples, when no brush exists for the
        /// LineType, or when the brush yields no bitmap.
        /// </summary>
        public static BitmapImage RenderPreviewBitmap(
            int lineType,
            int typeIndex,
            Color penColor,
            double previewWidth,
            double previewHeight,
            double inkPreviewThickness)
        {
            // Rounded and kept at least 1, e.g. 119.6 gives 120 and 0.3 gives 1, so the bitmap is
            // never zero-sized.
            int width = (int)Math.Max(1d, Math.Round(previewWidth));
            int height = (int)Math.Max(1d, Math.Round(previewHeight));

            var arcPoints = ClothPenTypePreviewHelper.BuildArcPreviewPoints(width, height, typeIndex);
            if (arcPoints.Count < 2)
            {
                return null;
            }

            // The samples are built from this copy, while arcPoints is kept for the fluorescent
            // core overlay.
            var path = new List<Point>(arcPoints.Count);
            foreach (var p in arcPoints)
            {
                path.Add(new Point(p.X, p.Y));
            }

            var samples = ClothDrawPenDemoPath.BuildRasterSamplePositions(path, SampleStepPx);
            if (samples.Count < 2)
            {
                return null;
            }

            var brush = ClothRasterBrushFactory.Create(lineType, null);
            if (brush == null)
            {
                return null;
            }

            try
            {
                // 正式预览笔刷直径（px）：与 ImagePenPreviewBrushSizePx 一致，不在此处再套用画布光栅倍率（×2),否则荧二等笔会过粗
                int brushSizePx = ClothRasterBrushScale.MapToPreviewBrushSizePx(lineType, inkPreviewThickness, previewHeight);
                var drawColor = DrawColor.FromArgb(255, penColor.R, penColor.G, penColor.B);
                var context = new ClothRasterBrushContext
                {
                    Width = width,
                    Height = height,
                    LineType = lineType,
                    BrushSizePx = brushSizePx,
                    PenThickness = (float)inkPreviewThickness,
                    ThicknessMin = 10,
                    ThicknessMax = 80,
                    PenColor = drawColor
                };

                // The session is sized to the preview; the first sample is sent as the
                // pointer-down and the rest as moves, so the whole arc is painted before the
                // bitmap is read.
                brush.BeginSession(context);
                brush.OnPointerDown((float)samples[0].X, (float)samples[0].Y);
                for (int i = 1; i < samples.Count; i++)
                {
                    brush.OnPointerMove((float)samples[i].X, (float)samples[i].Y);
                }

                // The bitmap is disposed at the end of the try block, after the return expression
                // has converted it; the brush is disposed afterwards in finally, even when a step
                // throws.
                using var bmp = brush.GetLivePreviewBitmap();
                if (bmp == null)
                {
                    return null;
                }

                // The core follows the arc points rather than the raster samples, with its width
                // derived from the brush size.
                if (lineType == 201)
                {
                    float coreW = ClothRasterBrushScale.FluorescentCoreWidthPx(brushSizePx);
                    OverlayFluorescentCoreOnBitmap(bmp, arcPoints, coreW);
                }

                return GdiBitmapHelper.ToBitmapImage(bmp);
            }
            finally
            {
                brush.Dispose();
            }
        }

        /// <summary>
        /// Does nothing for a null bitmap, fewer than two points or a non-positive width; otherwise
        /// draws the arc segment by segment with a white, round-capped, round-joined pen so the
        /// joins show no gaps.
        /// </summary>
        internal static void OverlayFluorescentCoreOnBitmap(
            Bitmap bmp,
            IReadOnlyList<Point> arcPoints,
            float coreWidthPx)
        {
            if (bmp == null || arcPoints == null || arcPoints.Count < 2 || coreWidthPx <= 0f)
            {
                return;
            }

            using (var g = Graphics.FromImage(bmp))
            {
                g.SmoothingMode = SmoothingMode.HighQuality;
                g.CompositingMode = CompositingMode.SourceOver;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var pen = new Pen(DrawColor.White, coreWidthPx))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    pen.LineJoin = LineJoin.Round;

                    for (int i = 1; i < arcPoints.Count; i++)
                    {
                        var p0 = arcPoints[i - 1];
                        var p1 = arcPoints[i];
                        g.DrawLine(pen, (float)p0.X, (float)p0.Y, (float)p1.X, (float)p1.Y);
                    }
                }
            }
        }
    }
}
