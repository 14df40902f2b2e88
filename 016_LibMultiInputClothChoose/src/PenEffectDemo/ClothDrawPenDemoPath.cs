/*
 * Builds a sample pen path inside a drawing area and densifies polylines into evenly spaced points
 * for bitmap brushes. Build maps four normalized control points of one cubic Bézier into a padded
 * rectangle and samples 26 points along it. BuildRasterSamplePositions inserts linearly
 * interpolated points along each segment of any polyline at a pixel spacing. EstimateRasterSteps
 * counts the same per-segment steps without building the list. The methods share no state.
 */
using System;
using System.Collections.Generic;
using Windows.Foundation;

namespace Lib.MultiInput.ClothChoose.PenEffectDemo
{
    /// <summary>
    /// 笔描边示意路径（归一化坐标铺满绘图区）。
    /// </summary>
    internal static class ClothDrawPenDemoPath
    {
        /// <summary>
        /// 在绘图区内（留出边距）生成一段三次贝塞尔示意笔迹，共 26 个采样点。
        /// </summary>
        public static List<Point> Build(double width, double height)
        {
            var pts = new List<Point>();
            // A non-positive width or height returns an empty list, so callers must handle a path
            // with zero points.
            if (width <= 0 || height <= 0)
            {
                return pts;
            }

            const double insetX = 0.1;
            const double insetY = 0.14;
            // Example: width 500 gives padX 50 and w 400, so normalized x 0..1 lands on 50..450;
            // height 300 gives padY 42 and h 216.
            double padX = width * insetX;
            double padY = height * insetY;
            double w = width - 2.0 * padX;
            double h = height - 2.0 * padY;

            // 归一化控制点
            var start = N(0.08, 0.38);
            // The curve passes through start and end only; corner1 and corner2 are pulls that
            // shape the bend and are not themselves on the path.
            var corner1 = N(0.32, 0.76);
            var corner2 = N(0.58, 0.16);
            var end = N(0.92, 0.54);

            const int total = 26;
            // skipFirst stays false, so the mapped start point is included and the list holds
            // exactly 26 points.
            SampleCubicSegment(start, corner1, corner2, end, total, padX, padY, w, h, pts);
            return pts;
        }

        private static Point N(double x, double y)
        {
            // Values stay normalized here; SampleCubicSegment applies the padding and scale.
            return new Point(x, y);
        }

        private static void SampleCubicSegment(
            Point p0,
            Point p1,
            Point p2,
            Point p3,
            int pointCount,
            double padX,
            double padY,
            double w,
            double h,
            List<Point> output,
            bool skipFirst = false)
        {
            // Clamping to 2 keeps pointCount - 1 from being zero in the t division below.
            if (pointCount < 2)
            {
                pointCount = 2;
            }

            for (int i = 0; i < pointCount; i++)
            {
                // When set, the t = 0 point is omitted, so a segment chained after one ending at
                // the same point does not repeat it.
                if (skipFirst && i == 0)
                {
                    continue;
                }

                // t runs from 0 to 1 inclusive; with 26 points the step is 1/25 = 0.04.
                double t = (double)i / (pointCount - 1);
                double nx = CubicComponent(p0.X, p1.X, p2.X, p3.X, t);
                double ny = CubicComponent(p0.Y, p1.Y, p2.Y, p3.Y, t);
                double x = padX + nx * w;
                double y = padY + ny * h;
                output.Add(new Point(x, y));
            }
        }

        private static double CubicComponent(double a, double b, double c, double d, double t)
        {
            double u = 1.0 - t;
            double tt = t * t;
            double uu = u * u;
            // Bernstein form of the cubic: t = 0 returns a, t = 1 returns d, and at t = 0.5 the
            // weights are 1/8, 3/8, 3/8, 1/8.
            return uu * u * a + 3.0 * uu * t * b + 3.0 * u * tt * c + tt * t * d;
        }

        /// <summary>
        /// 按像素间距在折线各段上线性插值，供位图笔刷逐点落笔；<paramref name="subStepPx"/> 非正时取 8。
        /// </summary>
        public static List<Point> BuildRasterSamplePositions(IReadOnlyList<Point> path, float subStepPx)
        {
            var r = new List<Point>();
            if (path == null || path.Count == 0)
            {
                return r;
            }

            // The first point is added once; each segment then adds points for s = 1..subSteps
            // ending exactly on b, so shared endpoints are not duplicated.
            r.Add(path[0]);
            if (subStepPx <= 0f)
            {
                subStepPx = 8f;
            }

            for (int i = 1; i < path.Count; i++)
            {
                var a = path[i - 1];
                var b = path[i];
                double dx = b.X - a.X;
                double dy = b.Y - a.Y;
                double len = Math.Sqrt(dx * dx + dy * dy);
                // Example: a 20 px segment with step 8 gives ceil(2.5) = 3 sub-steps at t = 1/3,
                // 2/3, 1; a zero-length segment still adds one point.
                int subSteps = Math.Max(1, (int)Math.Ceiling(len / subStepPx));
                for (int s = 1; s <= subSteps; s++)
                {
                    float t = s / (float)subSteps;
                    r.Add(new Point(a.X + dx * t, a.Y + dy * t));
                }
            }

            return r;
        }

        /// <summary>估算按 <paramref name="subStepPx"/> 间距插值后的总步数（至少为 1）。</summary>
        public static int EstimateRasterSteps(IReadOnlyList<Point> path, float subStepPx = 12f)
        {
            if (path == null || path.Count < 2)
            {
                return 1;
            }

            int total = 0;
            for (int i = 1; i < path.Count; i++)
            {
                var dx = path[i].X - path[i - 1].X;
                var dy = path[i].Y - path[i - 1].Y;
                double len = Math.Sqrt(dx * dx + dy * dy);
                // Same per-segment count as BuildRasterSamplePositions, so for equal positive
                // steps the total is that method's point count minus the first point; the default
                // step here is 12, not 8.
                total += Math.Max(1, (int)Math.Ceiling(len / subStepPx));
            }

            return Math.Max(1, total);
        }
    }
}
