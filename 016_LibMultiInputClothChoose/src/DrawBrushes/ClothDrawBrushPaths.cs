namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>笔刷素材路径（Resources 下）。</summary>
internal static class ClothDrawBrushPaths
{
    /// <summary>发散荧光笔的单色印章图；缺失时笔刷改用生成的柔边印章。</summary>
    public static string DivergentFluorescentStamp =>
        ClothChooseResourcePaths.UnderResources("brush-stamp/divergent-fluorescent.png");
}
