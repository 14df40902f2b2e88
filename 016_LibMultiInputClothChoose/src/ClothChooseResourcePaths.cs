using System;
using System.IO;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>素材路径：宿主素材根下的 Resources，以及查找笔型素材时的备选 Resources 目录。</summary>
    internal static class ClothChooseResourcePaths
    {
        /// <summary>
        /// Resources under the host's resource root; "/" and "\" in the relative path both work.
        /// </summary>
        public static string UnderResources(string relativePath)
        {
            var rel = (relativePath ?? string.Empty)
                .Replace('/', Path.DirectorySeparatorChar)
                .Replace('\\', Path.DirectorySeparatorChar)
                .TrimStart(Path.DirectorySeparatorChar);
            return Path.Combine(ClothChooseUi.GetResourceRoot(), "Resources", rel);
        }

        /// <summary>Resources beside the running program, used when the host moved the root.</summary>
        public static string RefResourcesBin => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        /// <summary>
        /// Resources of the project source folder, three levels above bin\Debug\&lt;tfm&gt;, for runs
        /// from a build output.
        /// </summary>
        public static string RefResourcesSrc => Path.GetFullPath(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "Resources"));
    }
}
