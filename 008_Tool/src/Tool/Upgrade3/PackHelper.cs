using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Tool.Upgrade3
{
    /// <summary>
    /// One line of the release's files.txt ("relpath,size,hash"), or one local file to compare with it.
    /// (Written for UpgradeHelper's callers; the first commit had none.)
    /// </summary>
    public class FileHashInfo
    {
        public string FilePath { get; set; }
        public long FileSize { get; set; }
        public string HashValue { get; set; }
    }

    /// <summary>
    /// Lists the files of the app folder as files.txt lists the release: path, size in bytes and the file's MD5
    /// (lowercase hex, as the project's other MD5 helpers write it).
    /// </summary>
    public static class PackHelper
    {
        /// <summary>
        /// Every file under dir with its full path, size and hash. Files under any of excludePaths (full folder
        /// paths, e.g. the user-data folders cache\, log\) and files inside a folder named as one of
        /// excludeDirNames are left out.
        /// </summary>
        public static List<FileHashInfo> GetAllFilesWithHash(string dir, List<string> excludePaths, List<string> excludeDirNames)
        {
            var lst = new List<FileHashInfo>();
            foreach (var file in Directory.GetFiles(dir, "*.*", SearchOption.AllDirectories))
            {
                if (excludePaths != null && excludePaths.Any(a => file.StartsWith(a, StringComparison.OrdinalIgnoreCase)))
                {
                    continue;
                }
                var rel = file.Substring(dir.Length).Trim('\\', '/');
                var dirnames = rel.Split('\\', '/');
                if (excludeDirNames != null && dirnames.Take(dirnames.Length - 1).Any(a => excludeDirNames.Contains(a, StringComparer.OrdinalIgnoreCase)))
                {
                    continue;
                }
                lst.Add(new FileHashInfo() { FilePath = file, FileSize = new FileInfo(file).Length, HashValue = GetFileMd5(file) });
            }
            return lst;
        }

        public static string GetFileMd5(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] hashBytes = md5.ComputeHash(stream);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
