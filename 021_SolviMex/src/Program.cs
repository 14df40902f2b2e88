/*
 * Picks one mode from the parsed options: self-test, package verification, a detection report, a
 * silent install, or the window (or a screenshot preview). The return value is the process exit
 * code. Any exception is appended to a per-user startup log and returns 1.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SolviMex {
 static class Program {
  [STAThread]
  static int Main(string[] args) {
   try {
    Options options = Options.Parse(args);
    if (options.SelfTest) return Tests.Run(options.Report);
    Engine engine = new Engine(AppDomain.CurrentDomain.BaseDirectory, options);
    if (options.Verify) {
     foreach (Package p in engine.Manifest.packages) {
      if (!engine.Ready(p)) throw new Exception("本地缺少或不匹配：" + p.file);
      engine.Verify(p); engine.Log("Verified " + p.id);
     }
     return 0;
    }
    if (options.Check) {
     var findings = engine.Detect(options);
     engine.Export(options, findings, string.IsNullOrWhiteSpace(options.Report) ? Path.ChangeExtension(engine.LogPath, ".json") : options.Report);
     // Exits 5 when the first finding's status is not "通过", 2 when anything needs installing, and
     // 0 otherwise.
     return findings[0].Status != "通过" ? 5 : (findings.Any(f => f.Needed) ? 2 : 0);
    }
    if (options.Silent) return engine.Install(options);
    Application.EnableVisualStyles(); Application.SetCompatibleTextRenderingDefault(false);
    using (MainForm form = new MainForm(engine, options)) {
     if (options.Preview != "") form.Preview(options.Preview); else Application.Run(form);
    }
    return 0;
   } catch (Exception ex) {
    string logs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "SolviMex", "logs");
    Directory.CreateDirectory(logs); File.AppendAllText(Path.Combine(logs, "startup-errors.log"), DateTime.Now + " " + ex + Environment.NewLine);
    // The raw args are checked because Options.Parse may itself have thrown. Interactive runs also
    // get a message box.
    if (!args.Contains("--silent") && !args.Contains("--check") && !args.Contains("--verify") && !args.Contains("--self-test"))
     MessageBox.Show(ex.Message, "Dalmero 环境工具", MessageBoxButtons.OK, MessageBoxIcon.Error);
    return 1;
   }
  }
 }
}
