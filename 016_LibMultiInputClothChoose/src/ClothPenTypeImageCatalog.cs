/*
 * Builds the list of image-based pen types found under a pentype-img resource folder and answers
 * lookups on it. The folder is the first of three candidate roots that exists. Subfolders that
 * ClothRasterBrushFactory reports as holding sequence images become entries first, in name order.
 * After them, loose image files whose base names resolve to a sequence directory not yet used add
 * further entries. Each entry takes its LineType from a number in its name or from its position,
 * and its preview image is found in, or copied into, the preview subfolder. The list is cached in
 * a static field after the first load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lib.MultiInput.ClothChoose.DrawBrushes;
using Windows.UI;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 笔类型「图片」条目：由 pentype-img 下的序列帧文件夹或图片文件生成。
    /// </summary>
    public sealed class ClothPenTypeImageEntry
    {
        /// <summary>
        /// The preview file's name when a preview exists; otherwise the group folder name or the
        /// loose image's file name.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// The name with its last '_' and suffix removed by BuildDisplayName, e.g. "brush_12" gives
        /// "brush".
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>笔描边样式（由文件夹名或文件名中的编号推算：100 + 编号）。</summary>
        public int LineType { get; set; }
        /// <summary>预览图路径（可空）。</summary>
        public string ImagePath { get; set; }
        /// <summary>
        /// pentype-img 下的序列帧文件夹（可空）。
        /// </summary>
        public string AssetDirectory { get; set; }
    }

    internal static class ClothPenTypeImageCatalog
    {
        /// <summary>
        /// Null until the first LoadExtraPenTypes call, then never reset, so folder changes after
        /// that call are not seen.
        /// </summary>
        private static IReadOnlyList<ClothPenTypeImageEntry> cachedExtraPenTypes;
        /// <summary>
        /// Compared case-insensitively with file extensions; the order also sets which extension
        /// wins when several previews share a base name.
        /// </summary>
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".webp", ".bmp" };
        /// <summary>图片型笔统一预览背景（深灰紫）。</summary>
        public static Color DarkPreviewBackgroundColor { get; } = Color.FromArgb(255, 42, 38, 48);

        /// <summary>
        /// Resolved again on every read, unlike the cached entry list.
        /// </summary>
        public static string PenTypeImgDirectory => ResolvePenTypeImgDirectory();

        /// <summary>图片型笔专用预览子文件夹（pentype-img/preview），与序列帧分组文件夹分开存放。</summary>
        public const string ShapeDemoPreviewSubDir = "preview";

        /// <summary>
        /// Only a path; EnsureShapeDemoPreviewPath creates the folder when it first copies a
        /// preview into it.
        /// </summary>
        public static string ShapeDemoPreviewDirectory => Path.Combine(PenTypeImgDirectory, ShapeDemoPreviewSubDir);

        /// <summary>
        /// Returns the full path of the first candidate that exists; if none exists it falls back
        /// to the first candidate as given, so callers still check existence.
        /// </summary>
        private static string ResolvePenTypeImgDirectory()
        {
            string[] candidates =
            {
                Path.Combine(ClothChooseUi.GetResourceRoot(), "Resources", "pentype-img"),
                Path.Combine(ClothChooseResourcePaths.RefResourcesBin, "pentype-img"),
                Path.Combine(ClothChooseResourcePaths.RefResourcesSrc, "pentype-img")
            };

            foreach (var dir in candidates)
            {
                // Path.GetFullPath can throw on a malformed path; the empty catch moves on to the
                // next candidate.
                try
                {
                    if (Directory.Exists(dir))
                    {
                        return Path.GetFullPath(dir);
                    }
                }
                catch
                {
                }
            }

            return candidates[0];
        }

        /// <summary>
        /// LoadExtraPenTypesCore never returns null, so an empty result is cached as well and the
        /// folder is not scanned again.
        /// </summary>
        public static IReadOnlyList<ClothPenTypeImageEntry> LoadExtraPenTypes()
        {
            if (cachedExtraPenTypes != null)
            {
                return cachedExtraPenTypes;
            }

            cachedExtraPenTypes = LoadExtraPenTypesCore();
            return cachedExtraPenTypes;
        }

        /// <summary>
        /// Works in two passes: group folders first, then loose image files, with a shared sequence
        /// counter and a shared set of used directories.
        /// </summary>
        private static IReadOnlyList<ClothPenTypeImageEntry> LoadExtraPenTypesCore()
        {
            var result = new List<ClothPenTypeImageEntry>();
            string dir;
            try
            {
                // A failed resolve or a missing folder yields an empty list instead of an
                // exception.
                dir = ResolvePenTypeImgDirectory();
                if (!Directory.Exists(dir))
                {
                    return result;
                }
            }
            catch
            {
                return result;
            }

            IEnumerable<string> files;
            try
            {
                // The query is lazy: the directory is only read when the second loop runs, after
                // the group folders are processed.
                files = Directory.EnumerateFiles(dir)
                    .Where(f => ImageExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase);
            }
            catch
            {
                return result;
            }

            // Counts each group folder added and each loose file visited, skipped ones included,
            // and feeds the LineType fallback of 100 + sequence + 1.
            int sequence = 0;
            var shapeSeen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (string shapeDir in EnumerateShapeGroupDirectories(dir))
            {
                // Folders without sequence images are skipped without advancing sequence, unlike
                // skipped loose files below.
                if (!ClothRasterBrushFactory.HasSequenceImages(shapeDir))
                {
                    continue;
                }

                string assetFull = Path.GetFullPath(shapeDir);
                if (shapeSeen.Contains(assetFull))
                {
                    continue;
                }

                // The last path segment, e.g. "s003", drives the preview lookup, the display name
                // and LineType 103.
                string groupFolder = Path.GetFileName(shapeDir) ?? string.Empty;
                // Null when no preview exists and none could be copied; FileName then falls back
                // to the folder name and ImagePath stays null.
                string previewPath = EnsureShapeDemoPreviewPath(dir, groupFolder, assetFull);
                shapeSeen.Add(assetFull);
                result.Add(new ClothPenTypeImageEntry
                {
                    FileName = previewPath != null ? Path.GetFileName(previewPath) : groupFolder,
                    DisplayName = BuildDisplayName(groupFolder),
                    LineType = ResolveLineType(groupFolder, sequence),
                    ImagePath = previewPath,
                    AssetDirectory = assetFull
                });
                sequence++;
            }

            foreach (string file in files)
            {
                // The loose file supplies only its name: ImagePath comes from the preview lookup,
                // and AssetDirectory from the directory resolved for that name.
                string name = Path.GetFileName(file);
                string nameWithoutExt = Path.GetFileNameWithoutExtension(name) ?? name;
                string shapeDirPath = ClothRasterBrushFactory.ResolveShapeSequenceDirectory(
                    dir,
                    nameWithoutExt);

                // Skipped files still advance sequence, so fallback LineType values follow each
                // file's position in the sorted file list.
                if (string.IsNullOrWhiteSpace(shapeDirPath) || shapeSeen.Contains(shapeDirPath))
                {
                    sequence++;
                    continue;
                }

                shapeSeen.Add(shapeDirPath);
                // E.g. "flow_07" gives 107 through its suffix; a name with no number at sequence 2
                // gives 103.
                int lineType = ResolveLineType(nameWithoutExt, sequence);
                string previewForSeqFile = EnsureShapeDemoPreviewPath(dir, nameWithoutExt, shapeDirPath);
                result.Add(new ClothPenTypeImageEntry
                {
                    FileName = previewForSeqFile != null ? Path.GetFileName(previewForSeqFile) : name,
                    DisplayName = BuildDisplayName(nameWithoutExt),
                    LineType = lineType,
                    ImagePath = previewForSeqFile,
                    AssetDirectory = shapeDirPath
                });
                sequence++;
            }

            return result;
        }

        /// <summary>
        /// A linear search over the cached list; if several entries share a LineType, the first in
        /// list order wins, group folders before loose files. On a miss, entry is null.
        /// </summary>
        public static bool TryFindEntryByLineType(int lineType, out ClothPenTypeImageEntry entry)
        {
            entry = LoadExtraPenTypes().FirstOrDefault(e => e.LineType == lineType);
            return entry != null;
        }

        /// <summary>
        /// Also matches any preview file whose base name is "005", whatever its extension, e.g.
        /// "005.webp".
        /// </summary>
        public static bool UsesDarkPreviewBackground(ClothPenTypeImageEntry entry)
        {
            if (entry == null)
            {
                return false;
            }

            if (entry.LineType == 105)
            {
                return true;
            }

            if (string.Equals(entry.DisplayName, "005", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (!string.IsNullOrWhiteSpace(entry.FileName) &&
                string.Equals(
                    Path.GetFileNameWithoutExtension(entry.FileName),
                    "005",
                    StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Ordered case-insensitively by folder name, which fixes the sequence numbers of group
        /// entries. The preview subfolder is listed too and becomes an entry only if
        /// HasSequenceImages accepts it.
        /// </summary>
        private static IEnumerable<string> EnumerateShapeGroupDirectories(string pentypeImgDir)
        {
            if (string.IsNullOrWhiteSpace(pentypeImgDir) || !Directory.Exists(pentypeImgDir))
            {
                return Array.Empty<string>();
            }

            try
            {
                return Directory.EnumerateDirectories(pentypeImgDir)
                    .OrderBy(d => Path.GetFileName(d), StringComparer.OrdinalIgnoreCase);
            }
            catch
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// 取笔型缩略图路径。
        /// 若不存在，则自动从序列帧中复制第一张到 <see cref="ShapeDemoPreviewSubDir"/>。
        /// </summary>
        private static string EnsureShapeDemoPreviewPath(
            string pentypeImgDir,
            string groupName,
            string assetDir)
        {
            // An existing preview always wins, so a preview placed by hand is never replaced by a
            // copied frame.
            string previewPath = ResolveShapeDemoPreviewPath(pentypeImgDir, groupName);
            if (!string.IsNullOrWhiteSpace(previewPath))
            {
                return previewPath;
            }

            if (string.IsNullOrWhiteSpace(assetDir) || !Directory.Exists(assetDir))
            {
                return null;
            }

            // The first frame by ordinal case-insensitive name order, so "10.png" sorts before
            // "2.png".
            string sequenceFile = GetFirstSequenceImage(assetDir);
            if (string.IsNullOrWhiteSpace(sequenceFile))
            {
                return null;
            }

            string previewDir = Path.Combine(pentypeImgDir, ShapeDemoPreviewSubDir);
            try
            {
                if (!Directory.Exists(previewDir))
                {
                    Directory.CreateDirectory(previewDir);
                }
            }
            catch
            {
                return null;
            }

            // E.g. group "s7" is copied as "007.png", while "glow" stays "glow.png";
            // ResolveShapeDemoPreviewPath tries both forms on later loads.
            string targetName = groupName;
            if (TryParseShapeGroupNumber(groupName, out int groupNumber))
            {
                targetName = groupNumber.ToString("D3");
            }

            string ext = Path.GetExtension(sequenceFile);
            if (string.IsNullOrWhiteSpace(ext))
            {
                ext = ".png";
            }

            string targetPath = Path.Combine(previewDir, targetName + ext);
            try
            {
                // Overwrite is off and the copy runs only when the target is missing; the second
                // check also returns a target that already existed. Any IO error gives null.
                if (!File.Exists(targetPath))
                {
                    File.Copy(sequenceFile, targetPath, overwrite: false);
                }

                if (File.Exists(targetPath))
                {
                    return Path.GetFullPath(targetPath);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Null for a folder with no matching images or when enumeration throws.
        /// </summary>
        private static string GetFirstSequenceImage(string assetDir)
        {
            try
            {
                return Directory.EnumerateFiles(assetDir)
                    .Where(f => ImageExtensions.Contains(Path.GetExtension(f), StringComparer.OrdinalIgnoreCase))
                    .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                    .FirstOrDefault();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 在 pentype-img/preview 下按分组名查找笔型缩略图，如 s001.png 或 001.png。
        /// </summary>
        private static string ResolveShapeDemoPreviewPath(string pentypeImgDir, string groupName)
        {
            if (string.IsNullOrWhiteSpace(groupName))
            {
                return null;
            }

            string previewDir = Path.Combine(pentypeImgDir, ShapeDemoPreviewSubDir);
            // Candidate names: "s001" tries "s001" and then "001"; "1" tries "1" and then "001";
            // "001" is tried once after Distinct. Every extension is tried for one name before the
            // next name.
            var candidateNames = new List<string> { groupName };
            if (TryParseShapeGroupNumber(groupName, out int groupNumber))
            {
                candidateNames.Add(groupNumber.ToString("D3"));
            }

            foreach (string baseName in candidateNames.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                foreach (string ext in ImageExtensions)
                {
                    string filePath = Path.Combine(previewDir, baseName + ext);
                    if (File.Exists(filePath))
                    {
                        return Path.GetFullPath(filePath);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Tries the whole name first, then the text after the last underscore, then the position:
        /// "s003" gives 103, "brush_12" gives 112, and "glow" at sequence 4 gives 105.
        /// </summary>
        private static int ResolveLineType(string nameWithoutExt, int sequence)
        {
            if (TryParseShapeGroupNumber(nameWithoutExt, out int groupNumber))
            {
                return 100 + groupNumber;
            }

            int sep = nameWithoutExt.LastIndexOf('_');
            // The range check keeps the suffix non-empty, so "brush_" goes straight to the
            // position fallback.
            if (sep >= 0 && sep < nameWithoutExt.Length - 1 &&
                TryParseShapeGroupNumber(nameWithoutExt.Substring(sep + 1), out groupNumber))
            {
                return 100 + groupNumber;
            }

            return 100 + sequence + 1;
        }

        /// <summary>
        /// Accepts 1 to 99, either plain or after one leading 's' or 'S': "s05" gives 5 and "42"
        /// gives 42, while "s0" and "100" fail. An 's' form that parses but is out of range, e.g.
        /// "s150", fails at once and leaves number set to 150.
        /// </summary>
        private static bool TryParseShapeGroupNumber(string text, out int number)
        {
            number = 0;
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }

            if (text.Length > 1 && (text[0] == 's' || text[0] == 'S'))
            {
                if (int.TryParse(text.Substring(1), out number))
                {
                    return number >= 1 && number <= 99;
                }
            }

            return int.TryParse(text, out number) && number >= 1 && number <= 99;
        }

        /// <summary>
        /// Strips only when '_' is not the first character: "a_b_3" gives "a_b", and "_12" stays
        /// "_12".
        /// </summary>
        private static string BuildDisplayName(string nameWithoutExt)
        {
            int sep = nameWithoutExt.LastIndexOf('_');
            if (sep > 0)
            {
                return nameWithoutExt.Substring(0, sep);
            }

            return nameWithoutExt;
        }
    }
}
