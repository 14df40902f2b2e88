using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SolviMex;
using Xunit;

namespace Tests.SolviMex
{
    /// <summary>SolviMex.exe run as the host runs it; the window in this process.</summary>
    public class SolviMexTests : IDisposable
    {
        static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SolviMex.exe");
        readonly string tmp = Path.Combine(Path.GetTempPath(), "solvimex-test-" + Guid.NewGuid().ToString("N"));

        public SolviMexTests() { Directory.CreateDirectory(tmp); }
        public void Dispose() { Directory.Delete(tmp, true); }

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        // Logs (XDG_DATA_HOME) and the trusted certificates (XDG_CONFIG_HOME) stay in the test folder.
        int Run(string exe, string args, string trustHome = null)
        {
            var psi = new ProcessStartInfo("xvfb-run", "-a mono \"" + exe + "\" " + args) { UseShellExecute = false };
            psi.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(tmp, "data");
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = trustHome ?? Path.Combine(tmp, "config");
            using (Process p = Process.Start(psi)) { Assert.True(p.WaitForExit(120000)); return p.ExitCode; }
        }

        string StartupErrors => Path.Combine(tmp, "data", "SolviMex", "logs", "startup-errors.log");

        [Fact]
        public void Self_test_passes_and_writes_its_list()
        {
            string report = Path.Combine(tmp, "self.txt");
            Assert.Equal(0, Run(Exe, "--self-test --report=\"" + report + "\""));
            Assert.Contains("ALL PASS", File.ReadAllText(report));
        }

        [Fact]
        public void Check_writes_the_report_the_host_reads_and_fails_on_this_os()
        {
            string report = Path.Combine(tmp, "check.json"), dalmero = Path.Combine(tmp, "带 空格") + Path.DirectorySeparatorChar;
            Assert.Equal(5, Run(Exe, "--check --dalmero64=" + B64(dalmero) + " --report=\"" + report + "\""));
            JObject json = JObject.Parse(File.ReadAllText(report, Encoding.UTF8));
            Assert.Equal(dalmero, (string)json["dalmeroFolder"]);
            Assert.NotNull(json["time"]); Assert.NotNull(json["packageDate"]);
            Assert.True(File.Exists((string)json["log"]));
            Assert.Equal("os", (string)json["findings"][0]["Id"]);
            Assert.Equal("不支持", (string)json["findings"][0]["Status"]);
        }

        [Fact]
        public void Verify_checks_local_packages_against_the_platform_manifest_of_five()
        {
            string site = Path.Combine(tmp, "site"), tool = Path.Combine(tmp, "dalmero", "tool", "environment");
            Directory.CreateDirectory(Path.Combine(site, "package")); Directory.CreateDirectory(Path.Combine(tool, "package"));
            File.Copy(Exe, Path.Combine(tool, "SolviMex.exe"));
            var entries = Enumerable.Range(0, 5).Select(i =>
            {
                string file = "p" + i + ".exe", path = Path.Combine(site, "package", file);
                File.WriteAllText(path, "installer " + i);
                File.Copy(path, Path.Combine(tool, "package", file));
                using (var sha = SHA256.Create())
                    return new JObject { ["id"] = "p" + i, ["name"] = "n" + i, ["version"] = "1", ["file"] = file, ["bytes"] = new FileInfo(path).Length,
                        ["sha256"] = BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(path))).Replace("-", "") };
            });
            File.WriteAllText(Path.Combine(site, "manifest.json"), new JObject { ["created"] = "2026-12-01", ["packages"] = new JArray(entries) }.ToString());
            using (var server = new SolviMexServer.Server(site))
            {
                string exe = Path.Combine(tool, "SolviMex.exe"), args = "--verify --plat=" + server.Plat + " --regnum=9BDD89";
                Assert.Equal(0, Run(exe, args, server.TrustHome));
                File.WriteAllText(Path.Combine(tool, "package", "p3.exe"), "tampered");
                Assert.Equal(1, Run(exe, args, server.TrustHome));
                Assert.Contains("本地缺少或不匹配：p3.exe", File.ReadAllText(StartupErrors));
                Assert.True(server.Requests >= 4);
            }
        }

        [Fact]
        public void Verify_fails_without_a_manifest()
        {
            string tool = Path.Combine(tmp, "dalmero", "tool", "environment");
            Directory.CreateDirectory(tool);
            File.Copy(Exe, Path.Combine(tool, "SolviMex.exe"));
            Assert.Equal(1, Run(Path.Combine(tool, "SolviMex.exe"), "--verify --plat=https://127.0.0.1:1/api --regnum=9BDD89"));
            Assert.Contains("包内没有环境清单", File.ReadAllText(StartupErrors));
        }
            // The window: the grid as the engine detects it, "重新检测" and "导出报告" (the save dialog is
        // answered with a path in the test folder). "一键安装" is not pressed here: it would run
        // installers (or relaunch elevated).
        [Fact]
        public void Window_shows_the_grid_redetects_and_exports_the_report()
        {
            if (Environment.GetEnvironmentVariable("DISPLAY") == null) StartXvfb();
            var options = Options.Parse(new[] { "--dalmero64=" + B64(tmp) });
            var engine = new Engine(AppDomain.CurrentDomain.BaseDirectory, options);
            string report = Path.Combine(tmp, "export.json");
            using (var form = (Form)Activator.CreateInstance(typeof(Engine).Assembly.GetType("SolviMex.MainForm", true), engine, options))
            {
                form.Show(); Application.DoEvents();
                var all = Descendants(form).ToList();
                var grid = all.OfType<DataGridView>().Single();
                Label summary = all.OfType<Label>().Single(l => l.Text.StartsWith("检测完成："));
                Assert.Equal(engine.Detect(options).Count, grid.Rows.Count);
                // (Mono's DataGridView inserts the replaced column-0 cell instead of swapping it, so
                // the text columns move right by one there: rows are checked by their Tag.)
                Assert.Equal("os", ((Finding)grid.Rows[0].Tag).Id);
                Assert.IsType<DataGridViewCheckBoxCell>(grid.Rows[1].Cells[0]);
                Assert.IsType<DataGridViewButtonCell>(grid.Rows[grid.Rows.Count - 1].Cells[0]);
                grid.Rows.Clear(); summary.Text = "";
                all.OfType<Button>().Single(b => b.Text == "重新检测").PerformClick();
                Assert.Equal(engine.Detect(options).Count, grid.Rows.Count);
                Assert.StartsWith("检测完成：", summary.Text);
                var answer = new Timer { Interval = 300 };
                answer.Tick += delegate
                {
                    Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                    if (dialog == null) return;
                    answer.Stop();
                    Descendants(dialog).OfType<ComboBox>().First(c => c.Text.EndsWith(".json")).Text = report;
                    Descendants(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Save").PerformClick();
                };
                answer.Start();
                all.OfType<Button>().Single(b => b.Text == "导出报告").PerformClick();
                Assert.Equal("检测报告已导出。", summary.Text);
                JObject json = JObject.Parse(File.ReadAllText(report, Encoding.UTF8));
                Assert.Equal(tmp, (string)json["dalmeroFolder"]);
                Assert.Equal(grid.Rows.Count, ((JArray)json["findings"]).Count);
                form.Close();
            }
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));

        // Without a display (test.sh not under xvfb-run): a private Xvfb on a free number, ended when
        // the test domain unloads. Mono's X11 layer reads DISPLAY from the C environment, hence setenv.
        static void StartXvfb()
        {
            int n = 70; while (File.Exists("/tmp/.X" + n + "-lock")) n++;
            Process x = Process.Start(new ProcessStartInfo("Xvfb", ":" + n + " -nolisten tcp") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            EventHandler end = delegate { try { x.Kill(); } catch (InvalidOperationException) { } };
            AppDomain.CurrentDomain.ProcessExit += end; AppDomain.CurrentDomain.DomainUnload += end;
            for (int i = 0; i < 50 && !File.Exists("/tmp/.X11-unix/X" + n); i++) System.Threading.Thread.Sleep(100);
            setenv("DISPLAY", ":" + n, 1);
        }

        [System.Runtime.InteropServices.DllImport("libc")] static extern int setenv(string name, string value, int overwrite);
    }
}
