using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PanoramaPrintSample;
using Xunit;

namespace Tests.Panorama
{
    /// <summary>
    /// PanoramaPrintSample and Tool.PanoramaPrint print panoramas on the CUPS queue "PDF"
    /// (stubs/cups/setup.sh) through the DNP stand-ins of stubs/Panorama; every strip becomes a PDF
    /// in /var/spool/cups-pdf/&lt;user&gt;. The programs run from the test folder, with their
    /// table files in ..\..\ParameterFiles (made here, removed after).
    /// </summary>
    public class PanoramaTests : IDisposable
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "/";
        static readonly string Tables = Path.GetFullPath(Path.Combine(Dir, "../../ParameterFiles"));
        static readonly string PdfDir = Path.Combine("/var/spool/cups-pdf", Environment.UserName);
        readonly string tmp = Path.Combine(Path.GetTempPath(), "panorama-" + Guid.NewGuid().ToString("N"));

        public PanoramaTests()
        {
            Directory.CreateDirectory(tmp);
            Directory.CreateDirectory(Tables);
            foreach (string name in new[] { "ICCTblData_0010", "LUTData_0010", "CorrectTableData" })
            {
                File.WriteAllText(Path.Combine(Tables, name + ".csv"), "0,0,0\n255,255,255\n");
            }
        }

        public void Dispose()
        {
            Directory.Delete(tmp, true);
            Directory.Delete(Tables, true);
            foreach (string f in new[] { "none.txt", "none.txt.rst.txt", "pano.json" }) File.Delete(Dir + f);
        }

        string Image(int w, int h, string ext = "png")
        {
            string path = Path.Combine(tmp, "pano." + ext);
            using (var bmp = new Bitmap(w, h))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.SkyBlue);
                    g.FillEllipse(Brushes.Red, 0, 0, w, h);
                }
                bmp.Save(path, ext == "jpg" ? System.Drawing.Imaging.ImageFormat.Jpeg : System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        // The PDFs cups-pdf wrote since `since` (a job number may come again, so by time), waiting up
        // to 30 s for `count` of them.
        // The start of a print's window: once the earlier tests' jobs have left the queue and their files are
        // older than the one second of slack the file times need.
        static DateTime Before()
        {
            for (int i = 0; i < 150; i++)
            {
                var lp = Process.Start(new ProcessStartInfo("lpstat", "-o") { UseShellExecute = false, RedirectStandardOutput = true });
                string jobs = lp.StandardOutput.ReadToEnd(); lp.WaitForExit();
                if (jobs.Trim().Length == 0) break;
                Thread.Sleep(200);
            }
            Thread.Sleep(1100);
            return DateTime.UtcNow.AddSeconds(-1);
        }

        static string[] NewPdfs(DateTime since, int count)
        {
            Func<string[]> made = () => Directory.Exists(PdfDir)
                ? Directory.GetFiles(PdfDir, "*.pdf").Where(f => File.GetLastWriteTimeUtc(f) >= since).ToArray() : new string[0];
            for (int i = 0; i < 150 && made().Length < count; i++) Thread.Sleep(200);
            Thread.Sleep(500);
            return made();
        }

        // Runs a program of the test folder as it starts here (xvfb-run mono), with its own registry.
        string Run(string exe, string args = "")
        {
            var psi = new ProcessStartInfo("xvfb-run", "-a mono \"" + Dir + exe + "\" " + args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Dir,
            };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(tmp, "registry");
            using (Process p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                Assert.True(p.WaitForExit(120000), "the program did not end");
                return output;
            }
        }

        string[] RunJob(string image, string paper)
        {
            File.WriteAllText(Dir + "none.txt", image + "\n" + paper + "\n1\n2\n1\n0\nPDF\n");
            Run("PanoramaPrintSample.exe");
            return File.ReadAllLines(Dir + "none.txt.rst.txt", Encoding.UTF8);
        }

        [Fact]
        public void Job_file_prints_the_strips_writes_1_and_closes()
        {
            DateTime before = Before();
            string[] result = RunJob(Image(4000, 1500), "6x8");
            Assert.Equal(new[] { "1", "" }, result);
            Assert.Equal(2, NewPdfs(before, 2).Length);
        }

        [Fact]
        public void Job_file_with_a_missing_image_writes_2_and_the_error()
        {
            string[] result = RunJob(Path.Combine(tmp, "missing.png"), "6x8");
            Assert.Equal("2", result[0]);
            Assert.NotEmpty(result[1]);
        }

        [Fact]
        public void Job_file_with_an_unknown_paper_writes_2_and_closes()
        {
            string[] result = RunJob(Image(4000, 1500), "5x7");
            Assert.Equal(new[] { "2", "设置纸张尺寸失败: 未知的纸张尺寸 5x7" }, result);
        }

        static string[] Answers(string output) =>
            output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(l => Encoding.UTF8.GetString(Convert.FromBase64String(l.Trim()))).ToArray();

        [Fact]
        public void Tool_prints_the_job_file_and_answers_true()
        {
            File.WriteAllText(Dir + "pano.json", "{\"printer_name\":\"PDF\",\"img_file_path\":\"" + Image(4000, 1500) + "\"}");
            DateTime before = Before();
            string output = Run("Tool.PanoramaPrint.exe", B64("pano.json") + " " + B64("1"));
            Assert.Equal(new[] { "true" }, Answers(output));
            Assert.False(File.Exists(Dir + "pano.json"));
            Assert.Equal(2, NewPdfs(before, 2).Length);
        }

        // A 24-bit JPEG prints in its own colours: the strips' pixels (rendered at 20 dpi) are the
        // image's sky blue and red or the paper's white, not the noise of 3-byte pixels read as 4.
        [Fact]
        public void Tool_prints_a_24_bit_jpeg_in_its_colours()
        {
            File.WriteAllText(Dir + "pano.json", "{\"printer_name\":\"PDF\",\"img_file_path\":\"" + Image(400, 150, "jpg") + "\"}");
            DateTime before = Before();
            Assert.Equal(new[] { "true" }, Answers(Run("Tool.PanoramaPrint.exe", B64("pano.json") + " " + B64("1"))));
            string[] pdfs = NewPdfs(before, 2);
            Assert.Equal(2, pdfs.Length);
            Color[] colours = { Color.SkyBlue, Color.Red, Color.White };
            foreach (string pdf in pdfs)
            {
                string png = Path.Combine(tmp, Path.GetFileNameWithoutExtension(pdf));
                Process.Start(new ProcessStartInfo("pdftoppm", "-singlefile -r 20 -png \"" + pdf + "\" \"" + png + "\"") { UseShellExecute = false }).WaitForExit();
                using (var bmp = new Bitmap(png + ".png"))
                {
                    var px = Enumerable.Range(0, bmp.Width * bmp.Height).Select(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width)).ToList();
                    bool Near(Color a, Color b) => Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) < 60;
                    Assert.InRange(px.Count(c => colours.Any(k => Near(c, k))), px.Count * 9 / 10, px.Count);
                    Assert.Contains(px, c => Near(c, Color.SkyBlue));
                }
            }
        }

        [Fact]
        public void Tool_with_an_unknown_printer_answers_false()
        {
            File.WriteAllText(Dir + "pano.json", "{\"printer_name\":\"NoSuchPrinter\",\"img_file_path\":\"" + Image(400, 150) + "\"}");
            string output = Run("Tool.PanoramaPrint.exe", B64("pano.json") + " " + B64("0"));
            Assert.Equal(new[] { "false", "打印机初始化失败" }, Answers(output));
        }

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        // ---- the window, in this process ----

        static Control Find(Form form, string name) => form.Controls.Find(name, true).Single();

        // Answers the next modal dialog (the printer selector or a file dialog) once it is open.
        static void Answer(Form owner, Action<Form> answer)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != owner && f.Visible);
                if (dialog == null) return;
                timer.Stop();
                answer(dialog);
            };
            timer.Start();
        }

        static void SelectPdfPrinter(Form owner)
        {
            Answer(owner, dialog =>
            {
                var ports = (ComboBox)dialog.Controls.Find("ComboBox_Port", true).Single();
                ports.SelectedIndex = ports.Items.IndexOf("PDF");
                ((Button)dialog.Controls.Find("OK_Button", true).Single()).PerformClick();
            });
        }

        static FormPanoramaApp Open()
        {
            var form = new FormPanoramaApp();
            form.Show();
            Application.DoEvents();
            SelectPdfPrinter(form);
            form.ExecuteFormMainLoadLogic();
            return form;
        }

        [Fact]
        public void Window_selects_the_printer_picks_the_image_prints_and_restores_its_settings()
        {
            if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            {
                Process.Start(new ProcessStartInfo("Xvfb", ":77 -nolisten tcp") { UseShellExecute = false });
                Thread.Sleep(1500);
                Environment.SetEnvironmentVariable("DISPLAY", ":77");
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\PanoramaSampleApp", false);
            string cwd = Directory.GetCurrentDirectory();
            string image = Image(4000, 1500);
            string icc = Path.Combine(Tables, "ICCTblData_0010.csv");
            try
            {
                DateTime before = Before();
                using (FormPanoramaApp form = Open())
                {
                    Assert.Equal("PDF", Find(form, "Label_PrinterName").Text);
                    Answer(form, dialog =>
                    {
                        var all = dialog.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(c.Controls.Cast<Control>())).ToList();
                        all.Where(c => c.GetType() == typeof(ComboBox)).OrderBy(c => c.Top).First().Text = image; // "File name:"
                        all.OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                    });
                    ((Button)Find(form, "Button_SrcImgFilename")).PerformClick();
                    Assert.Equal(image, Find(form, "TextBox_SrcImgFilename").Text);
                    Find(form, "TextBox_ICCTblFilename").Text = icc;
                    Find(form, "TextBox_LUTFilename").Text = Path.Combine(Tables, "LUTData_0010.csv");
                    Find(form, "TextBox_CorrFilename").Text = Path.Combine(Tables, "CorrectTableData.csv");
                    ((NumericUpDown)Find(form, "Numeric_NumOfDiv")).Value = 3;
                    ((ComboBox)Find(form, "ComboBox_Resolution")).SelectedIndex = 1;
                    ((Button)Find(form, "Button_ProcAndPrint")).PerformClick();
                    Assert.Equal(3, NewPdfs(before, 3).Length);
                    // A panorama setting the printer refuses (its strip count is full) ends the print at
                    // once; it does not wait for a Printing status until Cancel.
                    var sent = typeof(DnpPrinterStandIn).GetField("StripsSent", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
                    sent.SetValue(null, 400);
                    bool cancelled = false;
                    var cancel = new System.Windows.Forms.Timer { Interval = 10000 };
                    cancel.Tick += delegate { cancel.Stop(); cancelled = true; ((Button)Find(form, "Button2")).PerformClick(); };
                    cancel.Start();
                    ((Button)Find(form, "Button_ProcAndPrint")).PerformClick();
                    cancel.Stop();
                    sent.SetValue(null, 0);
                    Assert.False(cancelled, "the print waited until Cancel");
                    // File > Exit stores the settings (and then ends the process, so it is not clicked here).
                    typeof(FormPanoramaApp).GetMethod("StoreReg", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(form, null);
                    form.Close();
                }
                using (FormPanoramaApp form = Open())
                {
                    Assert.Equal(image, Find(form, "TextBox_SrcImgFilename").Text);
                    Assert.Equal(icc, Find(form, "TextBox_ICCTblFilename").Text);
                    Assert.Equal(3, ((NumericUpDown)Find(form, "Numeric_NumOfDiv")).Value);
                    Assert.Equal(1, ((ComboBox)Find(form, "ComboBox_Resolution")).SelectedIndex);
                    Assert.True(Find(form, "Button_ProcAndPrint").Enabled);
                    form.Close();
                }
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\PanoramaSampleApp", false);
            }
        }
    }
}
