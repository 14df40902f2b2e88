using System;
using System.IO;

namespace PhotoApp.Camera
{
    /// <summary>
    /// 录像输出目录的规范化。
    /// </summary>
    internal static class VideoRecordingPaths
    {
        /// <summary>
        /// <paramref name="resolvedDirectory"/> 经 <see cref="Path.GetFullPath(string)"/>；为空时用当前进程 <see cref="AppDomain.BaseDirectory"/>。
        /// </summary>
        internal static string GetOutputDirectory(string resolvedDirectory)
        {
            // A blank or whitespace-only input falls back to the application base directory. A
            // relative path is resolved against the current working directory.
            return Path.GetFullPath(string.IsNullOrWhiteSpace(resolvedDirectory)
                ? AppDomain.CurrentDomain.BaseDirectory
                : resolvedDirectory
            );
        }
    }
}
