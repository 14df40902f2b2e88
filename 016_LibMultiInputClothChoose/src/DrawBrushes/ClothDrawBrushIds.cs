namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>
/// 笔类型编号：0-6 为 Ink 线条笔；200/201/202 为光栅笔；101-199 为 pentype-img 图片序列笔（100 + 编号）。
/// </summary>
internal static class ClothDrawBrushIds
{
    public const int Divergent = 200;
    public const int Fluorescent = 201;
    public const int Spray = 202;
    public const int ShapeSequenceFirst = 100;
    public const int ShapeSequenceLast = 199;

    public static bool IsShapeSequenceBrush(int lineType)
    {
        return lineType >= ShapeSequenceFirst && lineType <= ShapeSequenceLast;
    }

    /// <summary>Raster brushes draw through a GDI session; every other type is InkCanvas ink.</summary>
    public static bool IsRasterBrush(int lineType)
    {
        return lineType == Divergent || lineType == Fluorescent || lineType == Spray
               || IsShapeSequenceBrush(lineType);
    }
}
