/*
 * Holds mutable drawing settings that a raster brush reads: canvas size, brush size, a thickness
 * range defaulting to 10 to 80, a pen color defaulting to black, an asset folder and a line type.
 */
using System.Drawing;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>笔刷绘制上下文。</summary>
internal sealed class ClothRasterBrushContext
{
    public int Width { get; set; }
    public int Height { get; set; }
    public int BrushSizePx { get; set; }
    public int ThicknessMin { get; set; } = 10;
    public int ThicknessMax { get; set; } = 80;
    public float PenThickness { get; set; }
    public Color PenColor { get; set; } = Color.Black;
    public string AssetDirectory { get; set; }
    public int LineType { get; set; }
}
