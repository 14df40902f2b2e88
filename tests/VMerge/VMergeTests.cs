using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.VMerge
{
    /// <summary>
    /// vmerge.exe run as PhotoApp runs it: from api/vmerge/ (here: links to the built
    /// files) with Debian's ffmpeg/ffprobe linked in as api/img2vd/ffmpeg.exe and ffprobe.exe, on
    /// a job made of a PNG, a 1.5 s video with sound and a GIF made here by ffmpeg.
    /// </summary>
    public class VMergeTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "vmerge-test-" + Guid.NewGuid().ToString("N"));
        readonly string app, media;

        public VMergeTests()
        {
            app = Path.Combine(root, "api", "vmerge"); media = Path.Combine(root, "media");
            Directory.CreateDirectory(app); Directory.CreateDirectory(Path.Combine(root, "api", "img2vd")); Directory.CreateDirectory(media);
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)) Ln(f, Path.Combine(app, Path.GetFileName(f)));
            Ln("/usr/bin/ffmpeg", Path.Combine(root, "api", "img2vd", "ffmpeg.exe"));
            Ln("/usr/bin/ffprobe", Path.Combine(root, "api", "img2vd", "ffprobe.exe"));
            Tool("ffmpeg", "-v error -f lavfi -i color=c=red:s=64x48 -frames:v 1 img.png", media);
            Tool("ffmpeg", "-v error -f lavfi -i testsrc=size=160x120:rate=10 -f lavfi -i sine=frequency=440:sample_rate=22050 -t 1.5 -pix_fmt yuv420p -c:v libx264 -c:a aac -shortest vid.mp4", media);
            Tool("ffmpeg", "-v error -f lavfi -i testsrc=size=48x48:rate=5 -t 1 anim.gif", media);
        }

        public void Dispose() { Directory.Delete(root, true); }

        static void Ln(string target, string link) { Tool("ln", "-s \"" + target + "\" \"" + link + "\""); }

        static string Tool(string exe, string args, string dir = null)
        {
            var psi = new ProcessStartInfo(exe, args) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = dir ?? Path.GetTempPath() };
            using (Process p = Process.Start(psi)) { string o = p.StandardOutput.ReadToEnd(); p.WaitForExit(); Assert.Equal(0, p.ExitCode); return o; }
        }

        string Job(string output, double sec = 1.5, bool fit = true, double vidStart = 0)
        {
            string[] urls = { "vid.mp4", "img.png", "anim.gif" };
            double[][] boxes = { new double[] { 0, 0, 320, 240 }, new double[] { 10, 10, 64, 48 }, new double[] { 200, 100, 48, 48 } };
            var layers = new JArray(urls.Select((u, i) => new JObject { ["url"] = Path.Combine(media, u), ["url_init"] = Path.Combine(media, u), ["zIndex"] = (i + 1).ToString(),
                ["x"] = boxes[i][0], ["y"] = boxes[i][1], ["w"] = boxes[i][2], ["h"] = boxes[i][3], ["start"] = i == 0 ? vidStart : 0, ["end"] = sec, ["video_resize_to_fit_selfscale"] = fit }));
            var job = new JObject { ["video_filepath"] = Path.Combine(root, output), ["video_sec"] = sec, ["video_width"] = 320, ["video_height"] = 240, ["video_framerate"] = 10,
                ["gif_resolution"] = 100, ["gif_framerate"] = 5, ["gif_colorcount"] = 32, ["allLayers"] = layers };
            string file = Path.Combine(app, "cache", Guid.NewGuid() + ".data");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, job.ToString());
            return file;
        }

        // The two Base64 lines vmerge prints, decoded.
        string[] Run(string jobFile, string lang = null)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(app, "vmerge.exe") + "\" " + Convert.ToBase64String(Encoding.UTF8.GetBytes(jobFile)))
                { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = root };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            if (lang != null) psi.EnvironmentVariables["LANG"] = lang;
            using (Process p = Process.Start(psi))
            {
                p.ErrorDataReceived += delegate { }; p.BeginErrorReadLine();
                string[] lines = p.StandardOutput.ReadToEnd().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
                Assert.True(p.WaitForExit(120000));
                return lines.Select(l => Encoding.UTF8.GetString(Convert.FromBase64String(l.Trim()))).ToArray();
            }
        }

        // "codec,width,height" per stream, then the duration, from ffprobe.
        string Probe(string file) => Tool("ffprobe", "-v error -show_entries stream=codec_name,width,height:format=duration -of csv=p=0 \"" + file + "\"").Trim();

        static double Duration(string probe) => double.Parse(probe.Split('\n').Last(), System.Globalization.CultureInfo.InvariantCulture);

        // The mean luma (signalstats YAVG) of the frame at t seconds, from ffprobe.
        static double Luma(string file, string t) => double.Parse(Tool("ffprobe", "-v error -f lavfi -i \"movie=" + file + ",trim=start=" + t + ",signalstats\" -show_entries frame_tags=lavfi.signalstats.YAVG -of csv=p=0 -read_intervals %+#1").Trim(), System.Globalization.CultureInfo.InvariantCulture);

        [Fact]
        public void New_pipeline_makes_the_mp4_with_the_mixed_sound_and_deletes_the_job()
        {
            string job = Job("out.mp4");
            Assert.Equal(new[] { "true", "ok" }, Run(job));
            Assert.False(File.Exists(job));
            string probe = Probe(Path.Combine(root, "out.mp4"));
            // the 160 px source shown 320 px wide: made at the source's scale (video_scale 0.5), then scaled back
            Assert.StartsWith("h264,320,240", probe);
            Assert.Contains("aac", probe);
            Assert.InRange(Duration(probe), 1.3, 1.8);
        }

        [Fact]
        public void New_pipeline_plays_a_video_placed_later_from_its_own_start()
        {
            // the 1.5 s clip placed at 1.5 s of 3 s: at 2.2 s it shows its own 0.7 s, as its sound
            // does; cut from its own 1.5 s on, it had nothing left and never showed
            Assert.Equal(new[] { "true", "ok" }, Run(Job("later.mp4", 3, vidStart: 1.5)));
            double own = Luma(Path.Combine(media, "vid.mp4"), "0.7");
            Assert.InRange(Luma(Path.Combine(root, "later.mp4"), "2.2"), own - 5, own + 5);
        }

        [Fact]
        public void New_pipeline_makes_a_gif_when_the_output_is_a_gif()
        {
            Assert.Equal(new[] { "true", "ok" }, Run(Job("out.gif")));
            string probe = Probe(Path.Combine(root, "out.gif"));
            Assert.StartsWith("gif,100,", probe);
            Assert.InRange(Duration(probe), 1.3, 1.8);
        }

        [Fact]
        public void Old_pipeline_renders_frames_into_the_mp4_when_enableold_exists()
        {
            File.WriteAllText(Path.Combine(app, "enableold.txt"), "");
            Assert.Equal(new[] { "true", "ok" }, Run(Job("old.mp4", 2)));
            string probe = Probe(Path.Combine(root, "old.mp4"));
            Assert.StartsWith("h264,320,240", probe);
            Assert.Contains("aac", probe);
            // 20 frames at 10 fps, not 21
            Assert.Equal("2.000000", Tool("ffprobe", "-v error -select_streams v -show_entries stream=duration -of csv=p=0 \"" + Path.Combine(root, "old.mp4") + "\"").Trim());
        }

        [Fact]
        public void Old_pipeline_without_the_source_size_keeps_the_job_size()
        {
            // layers not fitted to their source: no w_videoinit, so nothing to scale back. A scale
            // by 1/0 would go to ffmpeg as the culture writes Infinity: es-MX's "Infinito" (like
            // other cultures' spellings) is no number to ffmpeg, which then fails.
            File.WriteAllText(Path.Combine(app, "enableold.txt"), "");
            Assert.Equal(new[] { "true", "ok" }, Run(Job("nofit.mp4", fit: false), "es_MX.UTF-8"));
            Assert.StartsWith("h264,320,240", Probe(Path.Combine(root, "nofit.mp4")));
        }

        [Fact]
        public void Force_vd_init_copies_the_first_mp4_layer()
        {
            File.WriteAllText(Path.Combine(app, "enableold.txt"), "");
            File.WriteAllText(Path.Combine(app, "force.vd.init"), "");
            Assert.Equal(new[] { "true", "ok", "true", "ok" }, Run(Job("forced.mp4")));
            Assert.Equal(File.ReadAllBytes(Path.Combine(media, "vid.mp4")), File.ReadAllBytes(Path.Combine(root, "forced.mp4")));
        }

        [Fact]
        public void A_missing_job_file_gives_the_failure_lines()
        {
            Assert.Equal(new[] { "false", "参数文件无效" }, Run(Path.Combine(root, "missing.data")));
        }
    }
}
