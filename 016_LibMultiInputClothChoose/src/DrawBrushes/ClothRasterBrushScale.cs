using System;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>
/// 粗细滑块值 → 光栅笔刷像素尺寸。画布上光栅笔按 ×2 的画布倍率放大（印章有柔边，视觉宽度小于直径）；
/// 预览图不套用该倍率。
/// </summary>
internal static class ClothRasterBrushScale
{
    public const double CanvasRasterScale = 2.0;

    /// <summary>
    /// The thickness is clamped into min..max before scaling; for example 20 in 10..80 gives 40 px.
    /// </summary>
    public static int MapToBrushSizePx(int lineType, double penThickness, int thicknessMin, int thicknessMax)
    {
        double lo = Math.Min(thicknessMin, thicknessMax);
        double hi = Math.Max(thicknessMin, thicknessMax);
        double t = double.IsNaN(penThickness) ? lo : Math.Max(lo, Math.Min(hi, penThickness));
        return Math.Max(1, (int)Math.Round(t * CanvasRasterScale));
    }

    /// <summary>
    /// Preview size is the ink preview thickness, kept below half the preview height so the stroke
    /// stays inside the thumbnail.
    /// </summary>
    public static int MapToPreviewBrushSizePx(int lineType, double inkPreviewThickness, double previewHeight)
    {
        double size = inkPreviewThickness;
        if (previewHeight > 0)
            size = Math.Min(size, previewHeight * 0.5);
        return Math.Max(1, (int)Math.Round(size));
    }

    /// <summary>White core of the fluorescent pen: a quarter of the glow, at least 1 px.</summary>
    public static float FluorescentCoreWidthPx(int brushSizePx)
    {
        return Math.Max(1f, brushSizePx * 0.25f);
    }

    /// <summary>Minimum distance between glow stamps: 8 % of the brush, at least 1 px.</summary>
    public static float FluorescentStampSpacingPx(int brushSizePx)
    {
        return Math.Max(1f, brushSizePx * 0.08f);
    }

    /// <summary>Gap between two shape stamps: a quarter of the brush, at least 2 px.</summary>
    public static float ShapeStampGapPx(int brushSizePx)
    {
        return Math.Max(2f, brushSizePx * 0.25f);
    }
}
