using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Stubs.AiService;
using Xunit;

namespace Tests.AI
{
    /// <summary>
    /// Runs AI.exe (001_AI) from a copy in its own folder, so the files it reads beside itself
    /// (api.base.txt, enable.workflow.txt, test) and writes (cache, log) belong to one test only.
    /// </summary>
    public class AiTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N"));
        readonly string src;

        public AiTests()
        {
            Directory.CreateDirectory(dir);
            foreach (var f in new[] { "AI.exe", "Newtonsoft.Json.dll" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(dir, f));
            // 400x300: left half red, right half blue.
            src = Path.Combine(dir, "src.png");
            using (var b = new Bitmap(400, 300))
            {
                using (var g = Graphics.FromImage(b))
                {
                    g.FillRectangle(Brushes.Red, 0, 0, 200, 300);
                    g.FillRectangle(Brushes.Blue, 200, 0, 200, 300);
                }
                b.Save(src);
            }
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        string[] Run(string timeoutSec, string json)
        {
            var psi = new ProcessStartInfo("mono", string.Join(" ", new[] { "AI.exe", B64(src), B64("key-1"), B64(timeoutSec), B64(json) }))
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(l => Encoding.UTF8.GetString(Convert.FromBase64String(l.Trim()))).ToArray();
            }
        }

        static Bitmap Load(string path) => new Bitmap(new MemoryStream(File.ReadAllBytes(path)));

        static void AssertMirrored(Bitmap b)
        {
            // The stand-in mirrors the upload: blue now on the left, red on the right.
            Color left = b.GetPixel(b.Width / 4, b.Height / 2), right = b.GetPixel(b.Width * 3 / 4, b.Height / 2);
            Assert.True(left.B > 200 && left.R < 50, "left " + left);
            Assert.True(right.R > 200 && right.B < 50, "right " + right);
        }

        [Fact]
        public void Draw_round_trip_returns_the_services_processed_image()
        {
            using (var svc = new AiServiceHost())
            {
                File.WriteAllText(Path.Combine(dir, "api.base.txt"), svc.BaseUrl);
                var lines = Run("30", "{\"width\":400,\"height\":300,\"prompt\":\"p\",\"initImage\":\"任务图片\"}");

                Assert.Equal(new[] { "true", "OK" }, new[] { lines[0], lines[2] });
                Assert.Contains("rst-", lines[1]);
                using (var b = Load(lines[1])) { Assert.Equal(new Size(400, 300), b.Size); AssertMirrored(b); }
            }
        }

        [Fact]
        public void Workflow_mode_uses_its_endpoints_and_the_size_from_inputs()
        {
            using (var svc = new AiServiceHost())
            {
                File.WriteAllText(Path.Combine(dir, "api.base.txt"), svc.BaseUrl);
                File.WriteAllText(Path.Combine(dir, "enable.workflow.txt"), "1\n");
                var lines = Run("30", "{\"workflowId\":\"w\",\"inputs\":[{\"paramName\":\"image\",\"value\":\"任务图片\"},{\"paramName\":\"width\",\"value\":200},{\"paramName\":\"height\",\"value\":200}]}");

                Assert.Equal(new[] { "true", "OK" }, new[] { lines[0], lines[2] });
                // 200x200 asked, corrected to the image's 4:3.
                using (var b = Load(lines[1])) { Assert.Equal(new Size(200, 150), b.Size); AssertMirrored(b); }
            }
        }

        [Fact]
        public void Workflow_mode_without_size_inputs_uses_the_default_size()
        {
            using (var svc = new AiServiceHost())
            {
                File.WriteAllText(Path.Combine(dir, "api.base.txt"), svc.BaseUrl);
                File.WriteAllText(Path.Combine(dir, "enable.workflow.txt"), "1\n");
                var lines = Run("30", "{\"workflowId\":\"w\",\"inputs\":[{\"paramName\":\"image\",\"value\":\"任务图片\"}]}");

                Assert.Equal(new[] { "true", "OK" }, new[] { lines[0], lines[2] });
                // The default 900x900, corrected to the image's 4:3.
                using (var b = Load(lines[1])) { Assert.Equal(new Size(900, 675), b.Size); AssertMirrored(b); }
            }
        }

        [Fact]
        public void Test_file_mode_returns_the_resized_image_without_network()
        {
            File.WriteAllText(Path.Combine(dir, "test"), "0\n");
            var lines = Run("30", "{\"width\":200,\"height\":150,\"initImage\":\"任务图片\"}");

            Assert.Equal(new[] { "true", "OK" }, new[] { lines[0], lines[2] });
            // This path saves through GDI+ (Image.Save), which Mono's MONO_IOMAP does not map: read it the same way.
            using (var b = new Bitmap(lines[1])) Assert.Equal(new Size(200, 150), b.Size);
        }

        [Fact]
        public void Timeout_gives_the_source_image_and_the_timeout_reason()
        {
            using (var svc = new AiServiceHost { NeverFinish = true })
            {
                File.WriteAllText(Path.Combine(dir, "api.base.txt"), svc.BaseUrl);
                var lines = Run("3", "{\"width\":400,\"height\":300,\"initImage\":\"任务图片\"}");

                Assert.Equal("true", lines[0]);
                Assert.EndsWith("绘画超时，不再等待", lines[2]);
                Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(lines[1]));
            }
        }
    }
}
