using System;
using System.Drawing;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>喷枪笔刷（lineType 202）：沿笔迹在笔刷半径内随机喷洒半透明小点。</summary>
internal sealed class SprayRasterBrush : ClothRasterBrushBase
{
    private Random random = new Random();
    private SolidBrush? dotBrush;
    private PointF lastPoint;
    private float dotRadiusPx = 1f;
    private int dotsPerSpray = 12;
    private float sprayStepPx = 4f;

    public override int LineType => ClothDrawBrushIds.Spray;

    protected override void OnSessionStarted()
    {
        // Dot size, density and spacing follow the brush size; the colour is the pen colour at
        // partial alpha so repeated passes darken the area.
        dotBrush?.Dispose();
        dotBrush = new SolidBrush(Color.FromArgb(160, context.PenColor.R, context.PenColor.G, context.PenColor.B));
        dotRadiusPx = Math.Max(0.75f, brushSizePx / 28f);
        dotsPerSpray = Math.Max(6, brushSizePx / 2);
        sprayStepPx = Math.Max(2f, brushSizePx / 6f);
        random = new Random(context.Width * 31 + context.Height);
    }

    protected override void OnNextStrokePrepared()
    {
        lastPoint = PointF.Empty;
    }

    protected override void OnDrawDown(float x, float y)
    {
        lastPoint = new PointF(x, y);
        SprayAt(x, y);
    }

    protected override void OnDrawMove(float x, float y)
    {
        var current = new PointF(x, y);
        var length = Distance(lastPoint, current);
        if (length < sprayStepPx) return;

        // One spray per step along the segment, so fast moves do not leave gaps.
        var steps = (int)(length / sprayStepPx);
        for (var i = 1; i <= steps; i++)
        {
            var t = (float)i / steps;
            SprayAt(lastPoint.X + (x - lastPoint.X) * t, lastPoint.Y + (y - lastPoint.Y) * t);
        }
        lastPoint = current;
    }

    private void SprayAt(float cx, float cy)
    {
        if (sessionGraphics is null || dotBrush is null) return;
        var radius = brushSizePx / 2f;
        for (var i = 0; i < dotsPerSpray; i++)
        {
            // The square root spreads the dots evenly over the disc instead of crowding the centre.
            var angle = random.NextDouble() * Math.PI * 2;
            var dist = Math.Sqrt(random.NextDouble()) * radius;
            var px = cx + (float)(Math.Cos(angle) * dist);
            var py = cy + (float)(Math.Sin(angle) * dist);
            sessionGraphics.FillEllipse(dotBrush, px - dotRadiusPx, py - dotRadiusPx, dotRadiusPx * 2, dotRadiusPx * 2);
        }
    }

    protected override void OnDispose()
    {
        dotBrush?.Dispose();
        dotBrush = null;
    }
}
