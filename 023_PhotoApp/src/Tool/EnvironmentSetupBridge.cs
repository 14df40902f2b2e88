/*
 * Runs an external environment self-check executable found under the given folder and turns the
 * JSON report it writes into an EnvironmentCheckReport, or opens the same executable for the user.
 * ToolPath finds the executable and throws if it is missing. Arguments builds the command line
 * that both launch paths share. Check runs the tool hidden with --check, waits for it, and passes
 * the report file to ParseReport for validation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace PhotoApp.Tool
{
    public sealed class EnvironmentFinding
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Installed { get; set; }
        public string Target { get; set; }
        public string Status { get; set; }
        public string Note { get; set; }
        public bool Needed { get; set; }
    }

    public sealed class EnvironmentCheckReport
    {
        public string time { get; set; }
        public string packageDate { get; set; }
        public string dalmeroFolder { get; set; }
        public string log { get; set; }
        public List<EnvironmentFinding> findings { get; set; }
    }

    internal static class EnvironmentSetupBridge
    {
        internal static string ToolPath(string dalmeroDirectory)
        {
            string path = Path.Combine(dalmeroDirectory, "tool\\environment\\SolviMex.exe");
            if (!File.Exists(path)) throw new FileNotFoundException("缺少环境自检工具，请补齐软件包中的 tool\\environment 文件夹。");
            return path;
        }

        internal static string Arguments(string dalmeroDirectory, bool mobile, bool x86)
        {
            string baseUrl = VersionApiHelper.url_base();
            string device = GlobalInfo.DeviceCode ?? string.Empty;
            // The folder is passed as Base64 of its UTF-8 bytes, so spaces, quotes or non-ASCII
            // characters in the path need no quoting. A false option adds --no-mobile or --no-x86,
            // and an empty base URL or device code is left out.
            return "--dalmero64=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(dalmeroDirectory))
                + (mobile ? "" : " --no-mobile") + (x86 ? "" : " --no-x86")
                + (string.IsNullOrEmpty(baseUrl) ? "" : " --plat=" + QuoteArgument(baseUrl))
                + (string.IsNullOrEmpty(device) ? "" : " --regnum=" + QuoteArgument(device));
        }

        /// <summary>
        /// Quotes a value by the Windows command-line rules. Backslashes before a quote are doubled
        /// and the quote is escaped. Trailing backslashes are doubled so they don't escape the
        /// closing quote, e.g. C:\dir\ becomes "C:\dir\\".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            escaped = Regex.Replace(escaped, "(\\\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        internal static EnvironmentCheckReport Check(string dalmeroDirectory, bool mobile, bool x86)
        {
            string tool = ToolPath(dalmeroDirectory);
            string temp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolviMex", "reports");
            Directory.CreateDirectory(temp);
            // Each run gets a new GUID-named report file, so concurrent checks never share one.
            // The finally block deletes it whether parsing succeeds or throws.
            string report = Path.Combine(temp, Guid.NewGuid().ToString("N") + ".json");
            try
            {
                var p = new ProcessStartInfo(tool, "--check " + Arguments(dalmeroDirectory, mobile, x86) + " --report=\"" + report + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WorkingDirectory = Path.GetDirectoryName(tool)
                };
                using (Process process = Process.Start(p))
                {
                    // Waits at most 60 seconds. On timeout it kills the process, allows 3 more
                    // seconds, ignores any kill error and throws TimeoutException.
                    if (!process.WaitForExit(60000))
                    {
                        try { process.Kill(); process.WaitForExit(3000); } catch { }
                        throw new TimeoutException("环境检测超时，请重新检测或打开独立工具。");
                    }
                    if (!File.Exists(report)) throw new IOException("自检程序未生成报告，请打开独立工具查看日志。");
                    return ParseReport(process.ExitCode, File.ReadAllText(report, Encoding.UTF8), dalmeroDirectory);
                }
            }
            finally
            {
                try { if (File.Exists(report)) File.Delete(report); } catch { }
            }
        }

        internal static EnvironmentCheckReport ParseReport(int exitCode, string json, string dalmeroDirectory)
        {
            // Only exit codes 0, 2 and 5 are accepted. Any other code throws before the JSON is
            // read.
            if (exitCode != 0 && exitCode != 2 && exitCode != 5)
                throw new InvalidOperationException("自检程序执行失败（" + exitCode + "），请打开独立工具查看日志。");

            EnvironmentCheckReport report = JsonConvert.DeserializeObject<EnvironmentCheckReport>(json);
            // Rejects a report that is empty, holds a null entry, doesn't start with the "os"
            // finding, or names a different folder (compared ignoring case). This keeps an
            // unrelated report from being taken as this check's result.
            if (report == null || report.findings == null || report.findings.Count == 0 ||
                report.findings.Exists(f => f == null) || report.findings[0].Id != "os" ||
                !string.Equals(report.dalmeroFolder, dalmeroDirectory, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("检测报告无效，请重新检测。");
            return report;
        }

        internal static void OpenInstaller(string dalmeroDirectory, bool mobile, bool x86)
        {
            string tool = ToolPath(dalmeroDirectory);
            // Unlike Check, this runs without --check, goes through the shell, and returns at once
            // without waiting or reading a report.
            Process.Start(new ProcessStartInfo(tool, Arguments(dalmeroDirectory, mobile, x86))
            {
                UseShellExecute = true,
                WorkingDirectory = Path.GetDirectoryName(tool)
            });
        }
    }
}
