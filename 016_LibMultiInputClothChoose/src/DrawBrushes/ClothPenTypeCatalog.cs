namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>核验页可选的光栅笔类型（与绘图面板第二行一致）。</summary>
internal static class ClothPenTypeCatalog
{
    /// <summary>柔边累积印章（发散荧光印章，无白芯）。</summary>
    public const int Watercolor = ClothDrawBrushIds.Divergent;
    public const int Fluorescent = ClothDrawBrushIds.Fluorescent;
    public const int Spray = ClothDrawBrushIds.Spray;
}
