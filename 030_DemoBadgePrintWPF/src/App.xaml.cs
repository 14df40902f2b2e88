/*
 * Trims the cache-cfg folder beside the executable at startup: for each of two file-name prefixes
 * it keeps only the most recently created matching file and deletes the rest, ignoring any error
 * from a deletion.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;

namespace Demo.BadgePrint.WPF
{
    public partial class App : System.Windows.Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            var dir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg");
            var keys = new[] { "uv.templt_", "uv.photo_" };
            foreach (var preKey in keys)
            {
                var newFile1 = Path.Combine(dir, preKey + Guid.NewGuid().ToString() + ".png");
                newFile1.CheckDirUv();
                // The name is taken after the last backslash, and sorting newest first then
                // skipping one keeps the newest, so of three matching files the two older ones are
                // deleted.
                var oldFiles = Directory.GetFiles(dir)
                     .Where(item => (item.Split('\\').Last().StartsWith(preKey)))
                     .OrderByDescending(item => new FileInfo(item).CreationTime)
                     .Skip(1).ToList();
                foreach (var file in oldFiles)
                {
                    try
                    {
                        file.Try_DeleteUv(3, 500);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
