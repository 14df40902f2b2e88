/*
 * Stamps a repeating sequence of images along a drawn path, each one rotated to the direction of
 * the current segment and taking the next image in turn. When a session starts, the images are
 * loaded from the context's asset directory, or otherwise from a directory found through the
 * pen-type catalog, and kept as PArgb copies until reload or disposal. The stamp spacing is worked
 * out once per session from the first image's scaled width plus a gap. The leftover distance is
 * carried from one move to the next so the spacing stays even across move events. Each stamp draws
 * through the base class's session graphics, whose transform is saved and restored around it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrawingBitmap = System.Drawing.Bitmap;
using DrawingGraphics = System.Drawing.Graphics;
using DrawingImage = System.Drawing.Image;
using DrawingPointF = System.Drawing.PointF;
using DrawingRectangleF = System.Drawing.RectangleF;

namespace Lib.MultiInput.ClothChoose.DrawBrushes
{
    /// <summary>
    /// 图片序列印章（lineType >= 100）：沿笔画路径按间距依次循环盖印序列图片。
    /// </summary>
    internal sealed class ShapeSequenceRasterBrush : ClothRasterBrushBase
    {
        /// <summary>
        /// Owned by this brush. They are disposed on reload and on disposal.
        /// </summary>
        private readonly List<DrawingBitmap> sequenceBitmaps = new List<DrawingBitmap>();
        /// <summary>
        /// Index of the next image to stamp. It wraps around the list length.
        /// </summary>
        private int sequenceIndex;

        private DrawingPointF lastDrawPoint;
        private bool hasLastDrawPoint;
        /// <summary>
        /// Distance along the path between stamp centres. The start value is replaced when a
        /// session starts.
        /// </summary>
        private float minDrawDistancePx = 24f;
        private float stampGapPx = 8f;
        /// <summary>
        /// Distance still to travel before the next stamp. 0 means "use one full spacing".
        /// </summary>
        private float distUntilNextStamp;

        /// <summary>
        /// Without a context this reports 100.
        /// </summary>
        public override int LineType => context?.LineType ?? 100;

        protected override void OnSessionStarted()
        {
            // The gap must be set and the images loaded before RecalculateDrawDistance, because
            // the spacing uses both the gap and the first image.
            stampGapPx = ClothRasterBrushScale.ShapeStampGapPx(brushSizePx);
            LoadSequenceFromDirectory(context?.AssetDirectory);
            sequenceIndex = 0;
            hasLastDrawPoint = false;
            distUntilNextStamp = 0f;
            RecalculateDrawDistance();
        }

        protected override void OnNextStrokePrepared()
        {
            // Clears the carried point and distance so the next stroke does not join the previous
            // one.
            hasLastDrawPoint = false;
            distUntilNextStamp = 0f;
        }

        protected override void OnDrawDown(float x, float y)
        {
            hasLastDrawPoint = false;
            // The first stamp from moving comes one full spacing after this down stamp. The down
            // stamp uses angle 0 because there is no direction yet.
            distUntilNextStamp = minDrawDistancePx;
            DrawSequenceStampAt(new DrawingPointF(x, y), 0f);
            lastDrawPoint = new DrawingPointF(x, y);
            hasLastDrawPoint = true;
        }

        protected override void OnDrawMove(float x, float y)
        {
            if (sequenceBitmaps.Count == 0)
            {
                return;
            }

            var current = new DrawingPointF(x, y);
            // A move without a prior down only records its start point and draws nothing.
            if (!hasLastDrawPoint)
            {
                lastDrawPoint = current;
                hasLastDrawPoint = true;
                return;
            }

            StampAlongSegment(lastDrawPoint, current);
            lastDrawPoint = current;
        }

        /// <summary>
        /// Walks the segment in steps of the spacing and carries the remainder. For example, with
        /// spacing 40 and 40 left, a 100 px segment stamps at 40 and 80 and carries 20. A following
        /// 30 px segment stamps at 20 and then carries 30.
        /// </summary>
        private void StampAlongSegment(DrawingPointF from, DrawingPointF to)
        {
            float dx = to.X - from.X;
            float dy = to.Y - from.Y;
            float length = (float)System.Math.Sqrt((dx * dx) + (dy * dy));
            // A zero-length move has no direction, so nothing is stamped.
            if (length < 0.0001f)
            {
                return;
            }

            float nx = dx / length;
            float ny = dy / length;
            // Screen y grows downward, so a move straight down gives +90° and turns the image
            // clockwise.
            float angleDeg = (float)(System.Math.Atan2(dy, dx) * 180d / System.Math.PI);

            float stamp = System.Math.Max(1f, minDrawDistancePx);
            // A stored 0 (after a stroke reset) means the first stamp comes one full spacing in.
            if (distUntilNextStamp <= 0f)
            {
                distUntilNextStamp = stamp;
            }

            float traveled = 0f;
            float remainingToNextStamp = distUntilNextStamp;
            while (traveled < length)
            {
                float remainingSegment = length - traveled;
                if (remainingSegment < remainingToNextStamp)
                {
                    remainingToNextStamp -= remainingSegment;
                    traveled = length;
                    break;
                }

                traveled += remainingToNextStamp;
                var p = new DrawingPointF(from.X + (nx * traveled), from.Y + (ny * traveled));
                DrawSequenceStampAt(p, angleDeg);
                remainingToNextStamp = stamp;
            }

            distUntilNextStamp = remainingToNextStamp;
        }

        private void DrawSequenceStampAt(DrawingPointF center, float rotationDeg)
        {
            if (sequenceBitmaps.Count == 0 || sessionGraphics == null)
            {
                return;
            }

            var source = sequenceBitmaps[sequenceIndex];
            // With 3 images the order runs 0, 1, 2, 0, … and continues across strokes within a
            // session.
            sequenceIndex = (sequenceIndex + 1) % sequenceBitmaps.Count;

            float scale = ComputeStampScale(source.Width, source.Height);
            var state = sessionGraphics.Save();
            try
            {
                // Translate, then rotate, then scale: the image is scaled and turned about its own
                // centre, then placed at the centre point.
                sessionGraphics.TranslateTransform(center.X, center.Y);
                sessionGraphics.RotateTransform(rotationDeg);
                sessionGraphics.ScaleTransform(scale, scale);
                sessionGraphics.DrawImage(
                    source,
                    -source.Width * 0.5f,
                    -source.Height * 0.5f,
                    source.Width,
                    source.Height);
            }
            finally
            {
                // Restores the transform so later stamps and other drawing are not offset.
                sessionGraphics.Restore(state);
            }
        }

        private void LoadSequenceFromDirectory(string directory)
        {
            // Old bitmaps are disposed before the list is cleared, so reloading frees them.
            foreach (var old in sequenceBitmaps)
            {
                old.Dispose();
            }

            sequenceBitmaps.Clear();

            if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
            {
                TryLoadFromCatalogFallback();
                return;
            }

            var exts = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp",
            };
            // The sort is ordinal and ignores case, so "img10" comes before "img2".
            var files = Directory.GetFiles(directory)
                .Where(f => exts.Contains(Path.GetExtension(f)))
                .OrderBy(f => f, System.StringComparer.OrdinalIgnoreCase);

            foreach (var path in files)
            {
                // FileShare.ReadWrite lets files that another process has open still be read. The
                // bitmap is copied and converted to PArgb, so no file stays locked and drawing is
                // faster. Files that cannot be decoded as images are skipped.
                try
                {
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var src = new DrawingBitmap(fs))
                    {
                        sequenceBitmaps.Add(GdiBitmapHelper.ConvertToPArgb(new DrawingBitmap(src)));
                    }
                }
                catch (System.ArgumentException)
                {
                }
            }

            // The fallback is also tried when the directory exists but holds no image that can be
            // decoded.
            if (sequenceBitmaps.Count == 0)
            {
                TryLoadFromCatalogFallback();
            }
        }

        /// <summary>
        /// Each failed lookup returns and leaves the list empty. Moves then draw nothing, and the
        /// spacing falls back to the gap alone.
        /// </summary>
        private void TryLoadFromCatalogFallback()
        {
            if (context == null || !ClothDrawBrushIds.IsShapeSequenceBrush(context.LineType))
            {
                return;
            }

            if (!ClothPenTypeImageCatalog.TryFindEntryByLineType(context.LineType, out var entry))
            {
                return;
            }

            if (!ClothRasterBrushFactory.TryResolveShapeAssetDirectory(entry, out var directory))
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(directory) || !Directory.Exists(directory))
            {
                return;
            }

            var exts = new HashSet<string>(System.StringComparer.OrdinalIgnoreCase)
            {
                ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp",
            };
            var files = Directory.GetFiles(directory)
                .Where(f => exts.Contains(Path.GetExtension(f)))
                .OrderBy(f => f, System.StringComparer.OrdinalIgnoreCase);

            foreach (var path in files)
            {
                try
                {
                    using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var src = new DrawingBitmap(fs))
                    {
                        sequenceBitmaps.Add(GdiBitmapHelper.ConvertToPArgb(new DrawingBitmap(src)));
                    }
                }
                catch (System.ArgumentException)
                {
                }
            }
        }

        /// <summary>
        /// Uses only the first image. For example, width 64 at scale 0.5 gives 32, and with an 8 px
        /// gap the spacing is 40. Width is used because rotation lines the image's x axis up with
        /// the path.
        /// </summary>
        private void RecalculateDrawDistance()
        {
            if (sequenceBitmaps.Count == 0)
            {
                minDrawDistancePx = System.Math.Max(1f, stampGapPx);
                return;
            }

            var first = sequenceBitmaps[0];
            float scale = ComputeStampScale(first.Width, first.Height);
            float stampLength = first.Width * scale;
            minDrawDistancePx = System.Math.Max(1f, stampLength + stampGapPx);
        }

        protected override void OnDispose()
        {
            foreach (var bmp in sequenceBitmaps)
            {
                bmp.Dispose();
            }

            sequenceBitmaps.Clear();
        }
    }
}
