/*
 * Draws a fluorescent stroke by repeatedly stamping one tinted, scaled stamp bitmap onto the
 * session graphics along the pointer path. At session start it builds the stamp and switches the
 * graphics to fast modes. A pointer-down stamps the first point. Each later move is first filtered
 * for jitter. Once four samples exist, the span between the middle two is drawn as a smoothed
 * cubic curve; before that, a straight line is drawn from the previous sample. Every stamp goes
 * through one spacing check against the last drawn stamp, which keeps the density even.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>发散荧光笔刷。</summary>
internal sealed class FluorescentRasterBrush : ClothRasterBrushBase
{
    /// <summary>
    /// A move closer than this to the last recorded sample adds no point and draws nothing.
    /// </summary>
    private const float MoveSampleThresholdPx = 0.05f;
    /// <summary>
    /// The sampling step as a fraction of stamp width. A 100 px stamp gives 4.5 px, and
    /// DenseStepMinPx keeps the step at 0.7 px or more.
    /// </summary>
    private const float DenseStepFactor = 0.045f;
    private const float DenseStepMinPx = 0.7f;

    /// <summary>
    /// The stamp tinted to the pen color and scaled to the brush size. It is rebuilt each session
    /// and released in OnDispose.
    /// </summary>
    private Bitmap? stampBitmap;
    private PointF lastStampedPoint;
    /// <summary>
    /// The spacing check uses lastStampedPoint only while this flag is set, and each new stroke
    /// clears it.
    /// </summary>
    private bool hasLastStampedPoint;
    /// <summary>
    /// Raw input samples of the current stroke. The last four define each curve segment.
    /// </summary>
    private readonly List<PointF> strokePoints = new();
    /// <summary>
    /// Minimum distance between stamp centres. It is replaced from the brush size at every session
    /// start.
    /// </summary>
    private float minStampSpacingPx = 2f;

    public override int LineType => 201;

    protected override void OnSessionStarted()
    {
        minStampSpacingPx = ClothRasterBrushScale.FluorescentStampSpacingPx(brushSizePx);
        // The previous session's stamp is disposed before it is replaced, so its GDI+ resources
        // are released.
        stampBitmap?.Dispose();
        stampBitmap = LoadTintedScaledStamp();
        strokePoints.Clear();
        hasLastStampedPoint = false;

        if (sessionGraphics is not null)
        {
            // These modes favour speed over quality, because a single stroke draws many stamps.
            sessionGraphics.CompositingQuality = CompositingQuality.HighSpeed;
            sessionGraphics.InterpolationMode = InterpolationMode.Low;
            sessionGraphics.SmoothingMode = SmoothingMode.None;
            sessionGraphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;
        }
    }

    /// <summary>
    /// The reset means a new stroke neither curves through the previous stroke's samples nor is
    /// spaced against its last stamp.
    /// </summary>
    protected override void OnNextStrokePrepared()
    {
        strokePoints.Clear();
        hasLastStampedPoint = false;
    }

    /// <summary>
    /// Returns a copy of the session bitmap, so later drawing does not change what the caller
    /// holds. It returns null when no session bitmap exists.
    /// </summary>
    public override Bitmap? OnPointerUp()
    {
        isDrawing = false;
        OnDrawUp();
        return sessionBitmap is not null ? GdiBitmapHelper.CloneBitmap(sessionBitmap) : null;
    }

    protected override void OnDrawDown(float x, float y)
    {
        strokePoints.Clear();
        strokePoints.Add(new PointF(x, y));
        DrawStampAtWithSpacing(x, y);
        // The last stamp position is set to the down point even if the spacing check skipped that
        // stamp.
        lastStampedPoint = new PointF(x, y);
        hasLastStampedPoint = true;
    }

    protected override void OnDrawMove(float x, float y)
    {
        if (stampBitmap is null || sessionGraphics is null)
        {
            return;
        }

        var sample = new PointF(x, y);
        // This requires OnDrawDown to have seeded the list for the current stroke.
        var lastInput = strokePoints[strokePoints.Count - 1];
        if (Distance(lastInput, sample) < MoveSampleThresholdPx)
        {
            return;
        }

        strokePoints.Add(sample);
        // With four samples, the curve covers the span from the third-last to the second-last
        // sample, so it trails the pointer by one sample.
        if (strokePoints.Count >= 4)
        {
            DrawBezierStampedSegment(
                strokePoints[strokePoints.Count - 4],
                strokePoints[strokePoints.Count - 3],
                strokePoints[strokePoints.Count - 2],
                strokePoints[strokePoints.Count - 1]);
        }
        else
        {
            DrawLineStamped(lastInput, sample);
        }
    }

    /// <summary>
    /// Converts a Catmull-Rom span into cubic Bezier control points that use one sixth of the
    /// neighbour differences. For samples at x = 0, 6, 12 and 18 on one line, c1 is 8 and c2 is 10.
    /// The control polygon length is 2 + 2 + 2 = 6.
    /// </summary>
    private void DrawBezierStampedSegment(PointF p0, PointF p1, PointF p2, PointF p3)
    {
        var c1 = new PointF(p1.X + (p2.X - p0.X) / 6f, p1.Y + (p2.Y - p0.Y) / 6f);
        var c2 = new PointF(p2.X - (p3.X - p1.X) / 6f, p2.Y - (p3.Y - p1.Y) / 6f);
        var approxLength = Distance(p1, c1) + Distance(c1, c2) + Distance(c2, p2);
        var stepPx = Math.Max(DenseStepMinPx, stampBitmap!.Width * DenseStepFactor);
        // At least 8 samples are taken. With a length of 6 and a step of 4.5, the count of 1 is
        // raised to 8.
        var steps = Math.Max(8, (int)(approxLength / stepPx));

        // At t = 0 the point is p1, which is usually already stamped, so the spacing check drops
        // it.
        for (var i = 0; i <= steps; i++)
        {
            var t = (float)i / steps;
            var point = EvaluateCubicBezier(p1, c1, c2, p2, t);
            DrawStampAtWithSpacing(point.X, point.Y);
        }
    }

    private void DrawLineStamped(PointF start, PointF end)
    {
        var length = Distance(start, end);
        var stepPx = Math.Max(DenseStepMinPx, stampBitmap!.Width * DenseStepFactor);
        // The loop starts at i = 1, so the already-stamped start is skipped. At least one step
        // means the end point is always tried.
        var steps = Math.Max(1, (int)(length / stepPx));
        for (var i = 1; i <= steps; i++)
        {
            var t = (float)i / steps;
            DrawStampAtWithSpacing(
                start.X + (end.X - start.X) * t,
                start.Y + (end.Y - start.Y) * t);
        }
    }

    private void DrawStampAtWithSpacing(float x, float y)
    {
        var cur = new PointF(x, y);
        // With a spacing of 2, a point 1.5 px from the last stamp is skipped.
        if (hasLastStampedPoint && Distance(lastStampedPoint, cur) < minStampSpacingPx)
        {
            return;
        }

        DrawStampAt(x, y);
        // Only an actual stamp moves the reference point. Distance is therefore measured from the
        // last drawn stamp, not from the last sample.
        lastStampedPoint = cur;
        hasLastStampedPoint = true;
    }

    private void DrawStampAt(float centerX, float centerY)
    {
        if (stampBitmap is null)
        {
            return;
        }

        // Centres the stamp on the point. For a 33 px stamp at x = 10, the value 10 − 16.5 = −6.5
        // rounds to even, giving −6.
        var drawX = (int)Math.Round(centerX - stampBitmap.Width / 2f);
        var drawY = (int)Math.Round(centerY - stampBitmap.Height / 2f);
        sessionGraphics!.DrawImageUnscaled(stampBitmap, drawX, drawY);
    }

    /// <summary>
    /// Falls back to a generated 128 px soft stamp when no file loads. It then maps the stamp's
    /// dominant tone to the pen color and scales the result to the brush size. The master and
    /// tinted bitmaps are disposed on return, so only the result of ScaleStampBitmap is kept.
    /// </summary>
    private Bitmap LoadTintedScaledStamp()
    {
        using var master = TryLoadStampMaster() ?? ClothRasterBrushBase.CreateSoftAccumulativeBrushStamp(128);
        var sourceColor = RasterBrushToneHelper.DetectDominantTone(master);
        using var tinted = RasterBrushToneHelper.RemapMonochromeStampTone(
            master,
            sourceColor,
            context.PenColor);
        return ClothRasterBrushBase.ScaleStampBitmap(tinted, brushSizePx);
    }

    /// <summary>
    /// Returns null when the file is missing or fails to load, which makes the caller use the
    /// generated stamp.
    /// </summary>
    private static Bitmap? TryLoadStampMaster()
    {
        var stampPath = ClothDrawBrushPaths.DivergentFluorescentStamp;
        if (!System.IO.File.Exists(stampPath))
        {
            return null;
        }

        try
        {
            using var fs = new System.IO.FileStream(
                stampPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            using var src = new Bitmap(fs);
            // The copy detaches the pixels from the stream, which is closed on return.
            // ConvertToPArgb disposes that copy and returns a new bitmap.
            return GdiBitmapHelper.ConvertToPArgb(new Bitmap(src));
        }
        catch
        {
            return null;
        }
    }

    protected override void OnDispose()
    {
        stampBitmap?.Dispose();
        stampBitmap = null;
    }
}
