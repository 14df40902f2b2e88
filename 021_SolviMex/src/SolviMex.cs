/*
 * Reads the 64-bit Windows print registry and reports, for three printer model families, whether a
 * driver is registered and which print queues use it. The same file holds a self-test runner that
 * checks the engine, option parsing, the manifest, downloads, cached payloads, the printer rows
 * and the main form. Detect collects raw driver and queue entries and passes them, with any read
 * error, to Describe. Describe turns them into one Finding per model and never marks a driver as
 * needed. Tests.Run stops at the first failed check and otherwise writes every passed check to a
 * report file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Cache;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using Microsoft.Win32;

namespace SolviMex
{
    /// <summary>
    /// Maps registry driver names onto the fixed model families and builds display rows from them.
    /// </summary>
    internal static class PrinterDetector
    {
        /// <summary>
        /// For ds620 and rx1, the name is upper-cased and stripped to letters and digits, then must
        /// equal one listed alias exactly. For example, "DP-DS620" becomes "DPDS620" and matches,
        /// while "DS6200" stays "DS6200" and does not. Seaory uses the raw name and only needs the
        /// prefix "Seaory " with its space, in any case. Any other family, or a null name for ds620
        /// or rx1, gives false.
        /// </summary>
        internal static bool Matches(string family, string name)
        {
            string compact = new string((name ?? "").ToUpperInvariant().Where(char.IsLetterOrDigit).ToArray());
            if (family == "ds620") return new[] { "DPDS620", "DS620", "DNPDS620" }.Contains(compact);
            if (family == "rx1") return new[] { "DSRX1", "DSRX1HS", "RX1HS", "DNPRX1HS", "DNRX1HS" }.Contains(compact);
            if (family == "seaory") return (name ?? "").StartsWith("Seaory ", StringComparison.OrdinalIgnoreCase);
            return false;
        }

        /// <summary>
        /// Builds exactly one row per model, in the order ds620, rx1, seaory; the tests index rows
        /// by that order. A non-empty driverError overrides everything for every row. queueError
        /// only changes the note and keeps the plain installed status.
        /// </summary>
        internal static List<Finding> Describe(List<PrinterDriverInfo> drivers, List<PrinterQueueInfo> queues, string driverError, string queueError)
        {
            var rows = new List<Finding>();
            var models = new[] {
                new { Key = "ds620", Name = "DS620 打印机驱动（x64）", Target = "1.0.5.1" },
                new { Key = "rx1", Name = "RX1 / RX1HS 驱动（x64）", Target = "1.1.3.0（包名 1.13）" },
                new { Key = "seaory", Name = "Seaory 制卡机驱动（x64）", Target = "2.0.0.0（安装器）" }
            };
            foreach (var model in models)
            {
                // Several registry entries can share one driver name, for example under different
                // Version- keys, so names and versions are de-duplicated below.
                var installed = drivers.Where(d => Matches(model.Key, d.Name)).ToList();
                // A queue is linked by its driver name and not by its own name, so a renamed queue
                // such as the test's "现场相片打印" still counts.
                var queueRows = queues.Where(q => installed.Any(d => string.Equals(d.Name, q.Driver, StringComparison.OrdinalIgnoreCase))).ToList();
                // The precedence is: a read failure, then nothing found, then installed. A driver
                // read failure must never look like a missing driver.
                string status = !string.IsNullOrEmpty(driverError) ? "检测失败" : installed.Count == 0 ? "未检测到（按需）" : "已安装";
                // Drops to "installed, no queue" only when the queue list was read without error.
                // A failed queue read therefore does not claim that no queue exists.
                if (string.IsNullOrEmpty(driverError) && installed.Count > 0 && queueRows.Count == 0 && string.IsNullOrEmpty(queueError)) status = "已安装，未建队列";
                string note = !string.IsNullOrEmpty(driverError) ? "读取 Windows 驱动登记失败：" + driverError :
                    installed.Count == 0 ? "使用此型号时，点击下方“打印机驱动”按型号安装。" :
                    "驱动：" + string.Join("、", installed.Select(d => d.Name).Distinct()) + "；" +
                    (!string.IsNullOrEmpty(queueError) ? "打印队列读取失败：" + queueError :
                    queueRows.Count == 0 ? "尚无关联的 Windows 打印队列。" : "队列：" + string.Join("；", queueRows.Select(q => q.Name + " / " + q.Port)) + "。登记存在不代表设备在线。");
                rows.Add(new Finding { Id = "driver-" + model.Key, Name = model.Name, Target = model.Target, Status = status, Needed = false,
                    Installed = !string.IsNullOrEmpty(driverError) ? "无法判断" : installed.Count == 0 ? "未检测到" : string.Join("、", installed.Select(d => string.IsNullOrWhiteSpace(d.Version) ? "版本未提供" : d.Version).Distinct()),
                    Note = note });
            }
            return rows;
        }

        /// <summary>
        /// Reads drivers and queues in two separate try blocks. A failure in one is recorded as
        /// that list's error while the other list is still gathered.
        /// </summary>
        internal static List<Finding> Detect()
        {
            var drivers = new List<PrinterDriverInfo>();
            var queues = new List<PrinterQueueInfo>();
            string driverError = null, queueError = null;
            try
            {
                // The 64-bit view is opened explicitly, so the x64 driver and printer keys are
                // read even when the process itself runs as 32-bit.
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey driverRoot = baseKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers"))
                {
                    // A missing Drivers key leaves the list empty with no error, so every model is
                    // then reported as not detected.
                    if (driverRoot != null) foreach (string versionName in driverRoot.GetSubKeyNames().Where(n => n.StartsWith("Version-", StringComparison.OrdinalIgnoreCase)))
                    using (RegistryKey version = driverRoot.OpenSubKey(versionName))
                    {
                        if (version == null) continue;
                        foreach (string driverName in version.GetSubKeyNames())
                        using (RegistryKey driver = version.OpenSubKey(driverName))
                        {
                            if (driver == null) continue;
                            // Convert.ToString turns a missing DriverVersion value into an empty
                            // string. Describe then shows that empty string as "version not
                            // provided".
                            drivers.Add(new PrinterDriverInfo { Name = driverName, Version = Convert.ToString(driver.GetValue("DriverVersion")) });
                        }
                    }
                }
            }
            catch (Exception ex) { driverError = ex.Message; } // intentionally preserve read failure
            try
            {
                using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (RegistryKey printersRoot = baseKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Print\Printers"))
                {
                    if (printersRoot != null) foreach (string printerName in printersRoot.GetSubKeyNames())
                    using (RegistryKey printer = printersRoot.OpenSubKey(printerName))
                    {
                        if (printer == null) continue;
                        // The queue's "Printer Driver" value is what Describe compares against
                        // driver names, and Port only feeds the note text.
                        queues.Add(new PrinterQueueInfo { Name = printerName, Driver = Convert.ToString(printer.GetValue("Printer Driver")), Port = Convert.ToString(printer.GetValue("Port")) });
                    }
                }
            }
            catch (Exception ex) { queueError = ex.Message; }
            return Describe(drivers, queues, driverError, queueError);
        }
    }

    /// <summary>
    /// Self-checks that run inside the real process and write their results to a report.
    /// </summary>
    internal static class Tests
    {
        /// <summary>
        /// A failure throws at once, so later checks do not run and no report is written. A passing
        /// check is added to the shared results list.
        /// </summary>
        static void Check(bool condition, string name) { if (!condition) throw new Exception("FAIL: " + name); results.Add("PASS: " + name); }
        /// <summary>
        /// Returns 0 whenever it finishes, since any failed check has already thrown. report picks
        /// the output file; when it is empty, a fixed file in the temp folder is used.
        /// </summary>
        internal static int Run(string report)
        {
            Check(Engine.Supported(19045, true, "Client"), "Windows 10 x64 supported");
            Check(Engine.Supported(26100, true, "Client"), "Windows 11 x64 supported");
            Check(!Engine.Supported(7601, true, "Client"), "Windows 7 blocked");
            Check(!Engine.Supported(19045, false, "Client"), "non-x64 blocked");
            Check(!Engine.Supported(20348, true, "Server"), "server excluded from desktop package");
            Check(Engine.FrameworkId(18363) == "net48", "older Windows uses 4.8");
            Check(Engine.FrameworkId(19041) == "net48", "Windows 2004 uses 4.8");
            Check(Engine.FrameworkId(19042) == "net481", "Windows 20H2 uses 4.8.1");
            Check(Engine.FrameworkId(22631) == "net481", "Windows 11 uses 4.8.1");
            Check(!Engine.AtLeast("4.6.2", "4.8.1"), "Framework upgrade detected");
            Check(Engine.AtLeast("4.8.1", "4.8"), "Framework never downgraded");
            Check(Engine.AtLeast("v14.51.36247.0", "14.51.36247.0"), "VC registry v prefix");
            Check(!Engine.AtLeast("14.40.33810.0", "14.51.36247.0"), "old VC upgrade detected");
            Check(Engine.AtLeast("14.52.1.0", "14.51.36247.0"), "newer VC skipped");
            Check(!Engine.AtLeast("", "6.0.36"), "missing runtime detected");
            Check(!Engine.AtLeast("broken", "6.0.36"), "invalid runtime rejected");
            Check(!Engine.AtLeast("6.0.0", "6.0.36"), "ASP.NET 6 patch upgrade");
            Check(Engine.AtLeast("6.0.36", "6.0.36"), "current .NET6 satisfied");
            Check(Engine.MaxVersion(new[] { "6.0.9", "6.0.36", "6.0.10" }) == "6.0.36", "numeric version ordering");
            Check(Engine.MaxVersion(new[] { "0.0.0.0", "", "invalid" }) == "", "invalid/zero registry entries absent");
            Check(Engine.MaxVersion(new[] { "6.0.36", "10.0.9" }.Where(v => v.StartsWith("6."))) == "6.0.36", "higher major cannot replace .NET6");
            Check(Engine.InterpretExit(0, true) == 0, "success requires post-detection");
            Check(Engine.InterpretExit(0, false) == 1, "zero exit with missing runtime is failure");
            Check(Engine.InterpretExit(3010, false) == 3010, "reboot required is not reported as fully ready");
            Check(Engine.InterpretExit(1641, false) == 3010, "reboot initiated classification");
            Check(Engine.InterpretExit(1638, true) == 0, "already installed requires recheck");
            Check(Engine.InterpretExit(1638, false) == 1, "incompatible newer product does not hide missing runtime");
            Check(Engine.InterpretExit(unchecked((int)0x80070666), true) == 0, "Burn already-installed HRESULT");
            Check(Engine.InterpretExit(1618, false) == 1, "another installer busy is failure");
            Check(Engine.InterpretExit(1603, false) == 1, "MSI failure surfaced");
            // Parsing the options without --check yields Install, as the next check contrasts with
            // the read-only --check case.
            var o = Options.Parse(new[] { "--silent", "--no-mobile", "--no-x86", "--selected=vc64", "--report=test.json" });
            Check(o.Install && o.Silent && !o.Mobile && !o.X86 && o.Selected == "vc64", "silent selective options");
            Check(!Options.Parse(new[] { "--check" }).Install, "read-only detection never installs");
            // The path holds a space, non-ASCII characters and an apostrophe. Passing it as base64
            // UTF-8 lets it survive elevation without any shell quoting.
            string oddPepe = @"D:\带 空格\Pepe's";
            Check(Options.Parse(new[] { "--dalmero64=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(oddPepe)) }).Dalmero == oddPepe, "UAC path roundtrip without shell interpolation");
            bool rejected = false; try { Options.Parse(new[] { "--bad" }); } catch (ArgumentException) { rejected = true; }
            Check(rejected, "unknown arguments fail closed");
            var o2 = Options.Parse(new[] { "--plat=https://pepe3.mibetra.com/api/", "--regnum=9D65B7" });
            Check(o2.Plat == "https://pepe3.mibetra.com/api" && o2.Regnum == "9D65B7", "platform address trailing slash trimmed and regnum kept");
            // The manifest is taken with the packages it lists; "wrong package count rejected" is an
            // empty list.
            string m = "{\"created\":\"x\",\"packages\":[" + string.Join(",", Enumerable.Range(0, 7).Select(i => "{\"id\":\"p" + i + "\",\"file\":\"p" + i + ".exe\",\"sha256\":\"AA\",\"version\":\"1\",\"name\":\"n\"}")) + "]}";
            Check(Engine.ParseManifest(m, "e").drivers.Count == 0, "manifest without drivers section still loads");
            rejected = false; try { Engine.ParseManifest(m.Replace("\"file\":\"p3.exe\",", ""), "e"); } catch { rejected = true; }
            Check(rejected, "package missing file name rejected");
            rejected = false; try { Engine.ParseManifest("{\"packages\":[]}", "e"); } catch { rejected = true; }
            Check(rejected, "wrong package count rejected");
            rejected = false; try { Engine.ParseManifest("not json", "e"); } catch { rejected = true; }
            Check(rejected, "malformed manifest rejected");
            // The engine uses the application folder, so its cache directory is a real location.
            // RemoteBase is then switched between a platform base and empty.
            var e = new Engine(AppDomain.CurrentDomain.BaseDirectory);
            var pkg = new Package { id = "x", file = "a b.exe", url = "https://fallback/a.exe", sha256 = "00" };
            Check(e.DownloadUrl(pkg.file, pkg.url) == "https://fallback/a.exe", "manifest url used when platform absent");
            e.RemoteBase = "https://plat/env/1.0";
            // With a platform base set, the URL becomes base + "/package/" + the escaped file
            // name, so "a b.exe" becomes "a%20b.exe".
            Check(e.DownloadUrl(pkg.file, pkg.url) == "https://plat/env/1.0/package/a%20b.exe", "platform package directory preferred and file name escaped");
            Check(e.CanDownload(pkg), "downloadable with platform base");
            e.RemoteBase = ""; pkg.url = "";
            Check(!e.CanDownload(pkg), "no source means not downloadable");
            pkg.url = "http://insecure/a.exe";
            Check(!e.CanDownload(pkg), "plain http download refused");
            Check(Engine.NormalizeBase("http://update.mibetra.com/photoapp/env-1.0.0/") == "https://update.mibetra.com/photoapp/env-1.0.0", "platform http url upgraded to https and trailing slash trimmed");
            rejected = false; try { Engine.NormalizeBase("ftp://x/y"); } catch { rejected = true; }
            Check(rejected, "non-http platform url rejected");
            // A GUID-named temp folder keeps repeated runs apart. The finally block deletes it
            // even when a check throws.
            string tmp = Path.Combine(Path.GetTempPath(), "PepeEnvSetupTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);
            try
            {
                string probe = Path.Combine(tmp, "probe.bin");
                File.WriteAllText(probe, "hello");
                // The expected digest is that of the probe file's contents, and it is checked in
                // both upper and lower case.
                Check(Engine.HashMatches(probe, "2CF24DBA5FB0A30E26E83B2AC5B9E29E1B161E5C1FA7425E73043362938B9824") && Engine.HashMatches(probe, "2CF24DBA5FB0A30E26E83B2AC5B9E29E1B161E5C1FA7425E73043362938B9824".ToLower()), "sha256 comparison case-insensitive");
                Check(!Engine.HashMatches(probe, "00") && !Engine.HashMatches(Path.Combine(tmp, "missing"), "2CF24DBA5FB0A30E26E83B2AC5B9E29E1B161E5C1FA7425E73043362938B9824"), "wrong hash or missing file not matched");
                var pkgFile = new Package { id = "c", file = "probe.bin", sha256 = "2CF24DBA5FB0A30E26E83B2AC5B9E29E1B161E5C1FA7425E73043362938B9824" };
                Check(e.Payload(pkgFile) == Path.Combine(e.CacheDir, "probe.bin"), "absent bundled installer resolves to cache");
                // Passes when the package is not ready, or when the cache file really matches the
                // hash. It therefore holds whether or not an earlier run left probe.bin in the
                // cache.
                Check(!e.Ready(pkgFile) || Engine.HashMatches(Path.Combine(e.CacheDir, "probe.bin"), "2CF24DBA5FB0A30E26E83B2AC5B9E29E1B161E5C1FA7425E73043362938B9824"), "ready only when cache holds matching file");
                rejected = false; try { e.Payload(new Package { id = "bad", file = @"..\evil.exe", sha256 = "00" }); } catch { rejected = true; }
                Check(rejected, "path traversal in file name rejected");
                string emptyDir = Path.Combine(tmp, "empty"); Directory.CreateDirectory(emptyDir);
                Check(!Engine.HasFiles(emptyDir) && !Engine.HasFiles(Path.Combine(tmp, "absent")), "empty or missing bundled driver folder is not usable");
                Check(Engine.HasFiles(tmp), "bundled driver folder with files is usable");
                // Points the engine at the temp folder, so the config and log lookups below read
                // only the files written here.
                e.PepeDir = tmp;
                Check(e.PlatFromPepeConfig() == "" && e.RegnumFromPepeLog() == "", "missing Pepe config and log fall back to empty");
                File.WriteAllText(Path.Combine(tmp, "PhotoApp.exe.config"), "<x><add key=\"plat-url\" value=\"https://pepe2.mibetra.com/api/\" /></x>", Encoding.UTF8);
                Check(e.PlatFromPepeConfig() == "https://pepe2.mibetra.com/api", "plat-url read from PhotoApp.exe.config");
                Directory.CreateDirectory(Path.Combine(tmp, "log"));
                // Two dated logs are written; the later date holds code 9BDD89. After the later
                // log is overwritten with text that has no code, the lookup must fall back to
                // AAAAAA from the older one.
                File.WriteAllText(Path.Combine(tmp, "log", "pepe-20260101-info.txt"), "【26-01-01 10:00:00.000】成功获取硬件码：AAAAAA\r\n", Encoding.UTF8);
                File.WriteAllText(Path.Combine(tmp, "log", "pepe-20260909-info.txt"), "noise\r\n【26-09-09 10:00:00.000】成功获取硬件码：9BDD89\r\n", Encoding.UTF8);
                Check(e.RegnumFromPepeLog() == "9BDD89", "device code taken from newest Pepe log");
                File.WriteAllText(Path.Combine(tmp, "log", "pepe-20260909-info.txt"), "没有硬件码的日志\r\n", Encoding.UTF8);
                Check(e.RegnumFromPepeLog() == "AAAAAA", "older log searched when newest has no device code");
            }
            finally { Directory.Delete(tmp, true); }
            Check(PrinterDetector.Matches("ds620", "DP-DS620"), "DS620 driver alias");
            Check(!PrinterDetector.Matches("ds620", "DS6200"), "different DS model not matched");
            Check(PrinterDetector.Matches("rx1", "DS-RX1"), "RX1HS package uses DS-RX1 driver name");
            Check(PrinterDetector.Matches("seaory", "Seaory S26"), "Seaory model family");
            // One DS620 driver with a queue on USB002, no RX1 driver, and one Seaory driver
            // without a queue. This covers the three row states checked next.
            var drivers = new List<PrinterDriverInfo> { new PrinterDriverInfo { Name = "DP-DS620", Version = "1.0.5.1" }, new PrinterDriverInfo { Name = "Seaory S26", Version = "2.0.0.0" } };
            var queues = new List<PrinterQueueInfo> { new PrinterQueueInfo { Name = "现场相片打印", Driver = "DP-DS620", Port = "USB002" } };
            var printerRows = PrinterDetector.Describe(drivers, queues, null, null);
            Check(printerRows[0].Status == "已安装" && printerRows[0].Installed == "1.0.5.1" && printerRows[0].Note.Contains("USB002"), "installed version and renamed queue matched by driver");
            Check(printerRows[1].Status == "未检测到（按需）" && !printerRows[1].Needed, "missing optional driver not silently installed");
            Check(printerRows[2].Status == "已安装，未建队列", "installed driver without printer queue");
            // Even though drivers were found, a driver read error turns all three rows into
            // failed, with an unknown installed value.
            Check(PrinterDetector.Describe(drivers, queues, "拒绝访问", null).All(f => f.Status == "检测失败" && f.Installed == "无法判断"), "read failure not reported as missing");
            Check(PrinterDetector.Describe(drivers, queues, null, "拒绝访问")[2].Note.Contains("队列读取失败"), "queue lookup error preserved");
            // Changes the shared test driver in place, so only the DS620 row's version text
            // changes in the next check.
            drivers[0].Version = "";
            Check(PrinterDetector.Describe(drivers, queues, null, null)[0].Installed == "版本未提供", "unknown version not invented from driver model version");

            var engine = new Engine(AppDomain.CurrentDomain.BaseDirectory);
            // Builds the real form and runs its own grid check, then disposes it. Any problem
            // throws from inside VerifyGridForSelfTest.
            using (var grid = new MainForm(engine, new Options { Dalmero = AppDomain.CurrentDomain.BaseDirectory }))
            {
                grid.VerifyGridForSelfTest();
            }
            // Only records the form step as passed, because reaching this line means the grid
            // check did not throw.
            Check(true, "complete grid loads; driver buttons and read-only rows work; only checked environments selected");
            // The last line gives the count of passed checks.
            string all = string.Join(Environment.NewLine, results) + Environment.NewLine + "ALL PASS: " + results.Count;
            File.WriteAllText(string.IsNullOrEmpty(report) ? Path.Combine(Path.GetTempPath(), "SolviMex-tests.txt") : report, all, Encoding.UTF8);
            return 0;
        }
        /// <summary>
        /// Static, so the list is shared by every Run call in the process and keeps growing across
        /// calls.
        /// </summary>
        static readonly List<string> results = new List<string>();
    }
}
