using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Cache;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;
using Microsoft.Win32;

namespace SolviMex
{
    /// <summary>
    /// Detection, manifest, download and silent install behind the window and the command line.
    /// The tool sits in &lt;Dalmero&gt;\tool\environment: manifest.json and package\ beside it are the
    /// bundled copy; the platform (--plat, else plat-url of PhotoApp.exe.config) names a newer
    /// package directory with the same layout (manifest.json, package\&lt;file&gt;).
    /// </summary>
    public class Engine
    {
        const string VcTarget = "14.51.36247.0", Net6Target = "6.0.36";
        public string Root, PepeDir, Plat, Regnum, RemoteBase = "", LogPath, CacheDir;
        public Manifest Manifest;
        public readonly List<string> EarlyLines = new List<string>();
        public Action<string> Notify;

        public Engine(string root) : this(root, new Options()) { }

        public Engine(string root, Options o)
        {
            Root = root;
            CacheDir = Path.Combine(root, "cache");
            string logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolviMex", "logs");
            Directory.CreateDirectory(logs);
            LogPath = Path.Combine(logs, "env-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".log");
            // The tool lives two levels below the Dalmero folder, which is the default when none is given.
            if (o.Dalmero == "") o.Dalmero = Path.GetFullPath(Path.Combine(root, "..", ".."));
            PepeDir = o.Dalmero;
            Plat = o.Plat != "" ? o.Plat : PlatFromPepeConfig();
            Regnum = o.Regnum != "" ? o.Regnum : RegnumFromPepeLog();
            if (Plat != "")
            {
                try
                {
                    ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
                    var answer = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(Fetch(Plat + "/cam/EnvPackage?deviceCode=" + Uri.EscapeDataString(Regnum)));
                    string remote = NormalizeBase(Convert.ToString(answer["url"]));
                    Manifest = ParseManifest(Fetch(remote + "/manifest.json"), remote);
                    RemoteBase = remote;
                    Log("平台清单：" + remote + "（" + Manifest.created + "）");
                }
                catch (Exception ex) { Log("平台清单不可用，改用包内清单：" + ex.Message); }
            }
            if (Manifest == null)
            {
                string local = Path.Combine(root, "manifest.json");
                if (File.Exists(local)) Manifest = ParseManifest(File.ReadAllText(local, Encoding.UTF8), local);
                else if (o.Verify) throw new FileNotFoundException("包内没有环境清单：" + local);
                else { Manifest = new Manifest { created = "", packages = new List<Package>(), drivers = new List<DriverPackage>() }; Log("包内没有环境清单：" + local); }
            }
        }

        static string Fetch(string url)
        {
            using (var web = new WebClient { Encoding = Encoding.UTF8, CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) })
                return web.DownloadString(url);
        }

        public static bool Admin
        {
            get { using (WindowsIdentity id = WindowsIdentity.GetCurrent()) return new WindowsPrincipal(id).IsInRole(WindowsBuiltInRole.Administrator); }
        }

        public void Log(string line)
        {
            string text = DateTime.Now.ToString("HH:mm:ss ") + line;
            lock (EarlyLines)
            {
                File.AppendAllText(LogPath, text + Environment.NewLine, Encoding.UTF8);
                if (Notify != null) Notify(text); else EarlyLines.Add(text);
            }
        }

        // Windows 10/11 (build 10240 and later), 64-bit, desktop edition only.
        public static bool Supported(int build, bool x64, string installationType)
        {
            return build >= 10240 && x64 && installationType == "Client";
        }

        // .NET Framework 4.8.1 installs from Windows 10 20H2 (19042) on; older builds take 4.8.
        public static string FrameworkId(int build)
        {
            return build >= 19042 ? "net481" : "net48";
        }

        static Version Parse(string v)
        {
            Version r;
            return Version.TryParse((v ?? "").Trim().TrimStart('v', 'V'), out r) ? r : null;
        }

        public static bool AtLeast(string installed, string target)
        {
            Version i = Parse(installed), t = Parse(target);
            return i != null && t != null && i >= t;
        }

        public static string MaxVersion(IEnumerable<string> versions)
        {
            return versions.Where(v => Parse(v) != null && Parse(v) > new Version(0, 0, 0, 0)).OrderByDescending(Parse).FirstOrDefault() ?? "";
        }

        // Maps an installer exit code: reboot requests stay 3010, "done" codes count only when the
        // runtime is detected afterwards, everything else is a failure (1).
        public static int InterpretExit(int code, bool detectedAfter)
        {
            if (code == 3010 || code == 1641) return 3010;
            if (code == 0 || code == 1638 || code == unchecked((int)0x80070666)) return detectedAfter ? 0 : 1;
            return 1;
        }

        public static Manifest ParseManifest(string json, string source)
        {
            Manifest m = new JavaScriptSerializer().Deserialize<Manifest>(json);
            if (m == null || m.packages == null || m.packages.Count == 0) throw new InvalidDataException("环境清单没有安装包：" + source);
            foreach (Package p in m.packages)
                if (string.IsNullOrWhiteSpace(p.id) || string.IsNullOrWhiteSpace(p.file) || string.IsNullOrWhiteSpace(p.sha256)) throw new InvalidDataException("环境清单条目不完整：" + source + " " + p.id);
            if (m.drivers == null) m.drivers = new List<DriverPackage>();
            return m;
        }

        public static string NormalizeBase(string url)
        {
            url = (url ?? "").Trim().TrimEnd('/');
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) url = "https://" + url.Substring(7);
            if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) throw new ArgumentException("平台地址无效：" + url);
            return url;
        }

        public static bool HashMatches(string path, string sha256)
        {
            if (!File.Exists(path)) return false;
            using (var sha = SHA256.Create())
            using (FileStream f = File.OpenRead(path))
                return string.Equals(BitConverter.ToString(sha.ComputeHash(f)).Replace("-", ""), sha256, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasFiles(string dir)
        {
            return Directory.Exists(dir) && Directory.EnumerateFiles(dir, "*", SearchOption.AllDirectories).Any();
        }

        public string DownloadUrl(string file, string url)
        {
            return RemoteBase != "" ? RemoteBase + "/package/" + Uri.EscapeDataString(file) : url ?? "";
        }

        public bool CanDownload(Package p)
        {
            return DownloadUrl(p.file, p.url).StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }

        // The bundled installer (package\ beside the tool) wins; otherwise the download cache.
        public string Payload(Package p)
        {
            if (string.IsNullOrWhiteSpace(p.file) || p.file.IndexOfAny(new[] { '\\', '/', ':' }) >= 0 || p.file.Trim('.') == "") throw new InvalidDataException("安装包文件名无效：" + p.file);
            string bundled = Path.Combine(Root, "package", p.file);
            return File.Exists(bundled) ? bundled : Path.Combine(CacheDir, p.file);
        }

        public bool Ready(Package p)
        {
            return HashMatches(Payload(p), p.sha256);
        }

        public void Verify(Package p)
        {
            string path = Payload(p);
            if (p.bytes > 0 && new FileInfo(path).Length != p.bytes) throw new InvalidDataException("安装包大小不符：" + p.file);
            if (!HashMatches(path, p.sha256)) throw new InvalidDataException("安装包校验失败：" + p.file);
        }

        // Downloads to the cache and keeps the file only when its SHA-256 matches the manifest.
        string Download(string file, string url, string sha256)
        {
            if (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) throw new InvalidOperationException("没有可用的下载地址：" + file);
            Directory.CreateDirectory(CacheDir);
            string target = Path.Combine(CacheDir, file), part = target + ".part";
            Log("下载 " + url);
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            using (var web = new WebClient { CachePolicy = new RequestCachePolicy(RequestCacheLevel.NoCacheNoStore) }) web.DownloadFile(url, part);
            if (!HashMatches(part, sha256)) { File.Delete(part); throw new InvalidDataException("下载的文件校验失败：" + file); }
            if (File.Exists(target)) File.Delete(target);
            File.Move(part, target);
            return target;
        }

        public string PlatFromPepeConfig()
        {
            string config = Path.Combine(PepeDir, "PhotoApp.exe.config");
            if (!File.Exists(config)) return "";
            Match m = Regex.Match(File.ReadAllText(config, Encoding.UTF8), "<add\\s+key=\"plat-url\"\\s+value=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value.Trim().TrimEnd('/') : "";
        }

        // The newest log (by the date in its name) that holds a device code wins; within a file the last one.
        public string RegnumFromPepeLog()
        {
            string dir = Path.Combine(PepeDir, "log");
            if (!Directory.Exists(dir)) return "";
            foreach (string file in Directory.GetFiles(dir, "pepe-*-info.txt").OrderByDescending(f => Path.GetFileName(f), StringComparer.OrdinalIgnoreCase))
            {
                string text;
                using (var s = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                using (var r = new StreamReader(s, Encoding.UTF8)) text = r.ReadToEnd();
                MatchCollection found = Regex.Matches(text, "成功获取硬件码：(\\w+)");
                if (found.Count > 0) return found[found.Count - 1].Groups[1].Value;
            }
            return "";
        }

        static string Reg(RegistryView view, string key, string name)
        {
            try
            {
                using (RegistryKey b = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey k = b.OpenSubKey(key))
                    return k == null ? "" : Convert.ToString(k.GetValue(name));
            }
            catch { return ""; }
        }

        static string[] RegNames(RegistryView view, string key)
        {
            try
            {
                using (RegistryKey b = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                using (RegistryKey k = b.OpenSubKey(key))
                    return k == null ? new string[0] : k.GetValueNames();
            }
            catch { return new string[0]; }
        }

        static string FrameworkVersion()
        {
            int release;
            if (!int.TryParse(Reg(RegistryView.Registry64, @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full", "Release"), out release)) return "";
            var known = new[] { new { R = 533320, V = "4.8.1" }, new { R = 528040, V = "4.8" }, new { R = 461808, V = "4.7.2" }, new { R = 461308, V = "4.7.1" }, new { R = 460798, V = "4.7" },
                new { R = 394802, V = "4.6.2" }, new { R = 394254, V = "4.6.1" }, new { R = 393295, V = "4.6" }, new { R = 379893, V = "4.5.2" }, new { R = 378675, V = "4.5.1" }, new { R = 378389, V = "4.5" } };
            return known.Where(k => release >= k.R).Select(k => k.V).FirstOrDefault() ?? "";
        }

        static Finding Runtime(string id, string name, string installed, string target, string note)
        {
            bool needed = !AtLeast(installed, target);
            return new Finding { Id = id, Name = name, Installed = installed == "" ? "未安装" : installed, Target = target, Needed = needed,
                Status = !needed ? "通过" : installed == "" ? "未安装" : "需升级", Note = note };
        }

        /// <summary>
        /// The OS row always comes first (the host checks findings[0].Id == "os"), then the runtimes
        /// whose ids match the manifest package ids, then the printer driver rows.
        /// </summary>
        public List<Finding> Detect(Options o)
        {
            if (!string.IsNullOrWhiteSpace(o.Dalmero)) PepeDir = o.Dalmero;
            const string nt = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion";
            int build; int.TryParse(Reg(RegistryView.Registry64, nt, "CurrentBuildNumber"), out build);
            string type = Reg(RegistryView.Registry64, nt, "InstallationType"), product = Reg(RegistryView.Registry64, nt, "ProductName");
            bool x64 = Environment.Is64BitOperatingSystem, ok = Supported(build, x64, type);
            var rows = new List<Finding>();
            rows.Add(new Finding { Id = "os", Name = "Windows 系统", Installed = (product == "" ? Environment.OSVersion.VersionString : product + " " + build) + (x64 ? " 64 位" : " 32 位"),
                Target = "Windows 10/11 64 位桌面版", Status = ok ? "通过" : "不支持", Needed = false, Note = ok ? "" : "本软件只支持 Windows 10/11 64 位桌面版。" });
            string fx = FrameworkId(build);
            rows.Add(Runtime(fx, ".NET Framework", FrameworkVersion(), fx == "net481" ? "4.8.1" : "4.8", "从不降级已安装的更高版本。"));
            const string vc = @"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\";
            rows.Add(Runtime("vc64", "VC++ 运行库（x64）", Reg(RegistryView.Registry64, vc + "x64", "Version"), VcTarget, ""));
            if (o.X86) rows.Add(Runtime("vc86", "VC++ 运行库（x86）", Reg(RegistryView.Registry32, vc + "x86", "Version"), VcTarget, "32 位打印组件使用。"));
            // dotnet records its shared runtimes in the 32-bit registry view, one value per version.
            const string fxr = @"SOFTWARE\dotnet\Setup\InstalledVersions\";
            Func<string, string, string> net6 = (arch, fw) => MaxVersion(RegNames(RegistryView.Registry32, fxr + arch + @"\sharedfx\" + fw).Where(v => v.StartsWith("6.")));
            rows.Add(Runtime("desktop6x64", ".NET 6 桌面运行时（x64）", net6("x64", "Microsoft.WindowsDesktop.App"), Net6Target, ""));
            if (o.X86) rows.Add(Runtime("desktop6x86", ".NET 6 桌面运行时（x86）", net6("x86", "Microsoft.WindowsDesktop.App"), Net6Target, "32 位打印组件使用。"));
            if (o.Mobile) rows.Add(Runtime("aspnet6", "ASP.NET Core 6 运行时", net6("x64", "Microsoft.AspNetCore.App"), Net6Target, "手机控制服务使用。"));
            rows.AddRange(PrinterDetector.Detect());
            return rows;
        }

        public void Export(Options o, List<Finding> findings, string path)
        {
            string json = new JavaScriptSerializer().Serialize(new { time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), packageDate = Manifest.created, dalmeroFolder = o.Dalmero, log = LogPath, findings = findings });
            File.WriteAllText(path, json, Encoding.UTF8);
            Log("检测报告：" + path);
        }

        /// <summary>
        /// Installs the selected (else every needed) runtime from its bundled or downloaded
        /// installer, silently, one after another. Returns 0, 3010 (restart needed) or 1.
        /// </summary>
        public int Install(Options o)
        {
            List<Finding> findings = Detect(o);
            HashSet<string> selected = new HashSet<string>(string.IsNullOrEmpty(o.Selected) ? findings.Where(f => f.Needed).Select(f => f.Id) : o.Selected.Split(','));
            int result = 0;
            foreach (Package p in Manifest.packages.Where(p => selected.Contains(p.id)))
            {
                Finding before = findings.FirstOrDefault(f => f.Id == p.id);
                if (before == null || !before.Needed) { Log("无需安装：" + p.name); continue; }
                int code;
                try
                {
                    string payload = Ready(p) ? Payload(p) : Download(p.file, DownloadUrl(p.file, p.url), p.sha256);
                    Log("安装 " + p.name + " " + p.version);
                    using (Process process = Process.Start(new ProcessStartInfo(payload, p.args ?? "") { UseShellExecute = false, CreateNoWindow = true }))
                    {
                        process.WaitForExit();
                        Finding after = Detect(o).FirstOrDefault(f => f.Id == p.id);
                        code = InterpretExit(process.ExitCode, after != null && !after.Needed);
                        Log(p.name + " 安装器返回 " + process.ExitCode + " → " + code);
                    }
                }
                catch (Exception ex) { code = 1; Log(p.name + " 安装失败：" + ex.Message); }
                if (code == 1) result = 1; else if (code == 3010 && result == 0) result = 3010;
            }
            return result;
        }

        /// <summary>
        /// The folder to open for one printer model ("driver-ds620") or for all (null): the bundled
        /// drivers\ folder when it holds files, else the manifest's zip downloaded and unpacked.
        /// </summary>
        public string DriverFolder(string id)
        {
            string key = id == null ? null : id.Substring("driver-".Length);
            string bundled = key == null ? Path.Combine(Root, "drivers") : Path.Combine(Root, "drivers", key);
            if (HasFiles(bundled)) return bundled;
            string folder = Path.Combine(CacheDir, "drivers");
            foreach (DriverPackage d in Manifest.drivers.Where(d => key == null || d.id == key))
            {
                string target = Path.Combine(folder, d.id);
                if (HasFiles(target)) continue;
                string zip = HashMatches(Path.Combine(CacheDir, d.file), d.sha256) ? Path.Combine(CacheDir, d.file) : Download(d.file, DownloadUrl(d.file, d.url), d.sha256);
                ZipFile.ExtractToDirectory(zip, target);
            }
            string result = key == null ? folder : Path.Combine(folder, key);
            if (!HasFiles(result)) throw new FileNotFoundException("清单中没有该型号的驱动包。");
            return result;
        }
    }
}
