using System;
using System.IO;
using System.Linq;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>按 lineType 创建光栅笔刷，并定位图片序列笔的素材文件夹。</summary>
internal static class ClothRasterBrushFactory
{
    private static readonly string[] SequenceExtensions = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".webp" };

    /// <summary>
    /// 200 and 201 both use the divergent fluorescent stamp (201 adds the white ink core on the
    /// canvas), 202 is the spray, 100-199 are image sequences. Ink types give null.
    /// </summary>
    public static IClothRasterBrush Create(int lineType, string shapeAssetDir = null)
    {
        if (lineType == ClothDrawBrushIds.Divergent || lineType == ClothDrawBrushIds.Fluorescent)
            return new FluorescentRasterBrush();
        if (lineType == ClothDrawBrushIds.Spray)
            return new SprayRasterBrush();
        // The asset folder reaches the brush through the session context, not here.
        if (ClothDrawBrushIds.IsShapeSequenceBrush(lineType))
            return new ShapeSequenceRasterBrush();
        return null;
    }

    public static bool HasSequenceImages(string directory)
    {
        try
        {
            return !string.IsNullOrWhiteSpace(directory)
                   && Directory.Exists(directory)
                   && Directory.EnumerateFiles(directory)
                       .Any(f => SequenceExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase));
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Sequence folder for a top-level pentype-img image: the folder of the same name, else "s"
    /// plus the name (image "3.png" → folder "s3"). Null when neither holds images.
    /// </summary>
    public static string ResolveShapeSequenceDirectory(string pentypeImgDir, string nameWithoutExt)
    {
        if (string.IsNullOrWhiteSpace(pentypeImgDir) || string.IsNullOrWhiteSpace(nameWithoutExt))
            return null;

        string[] candidates =
        {
            Path.Combine(pentypeImgDir, nameWithoutExt),
            Path.Combine(pentypeImgDir, "s" + nameWithoutExt)
        };
        foreach (var dir in candidates)
        {
            if (HasSequenceImages(dir))
                return Path.GetFullPath(dir);
        }
        return null;
    }

    /// <summary>
    /// The entry's own folder when it holds images, else the folder found from its file name.
    /// </summary>
    public static bool TryResolveShapeAssetDirectory(ClothPenTypeImageEntry entry, out string directory)
    {
        directory = null;
        if (entry == null) return false;

        if (HasSequenceImages(entry.AssetDirectory))
        {
            directory = Path.GetFullPath(entry.AssetDirectory);
            return true;
        }

        var name = Path.GetFileNameWithoutExtension(entry.FileName ?? string.Empty);
        directory = ResolveShapeSequenceDirectory(ClothPenTypeImageCatalog.PenTypeImgDirectory, name);
        return directory != null;
    }
}
