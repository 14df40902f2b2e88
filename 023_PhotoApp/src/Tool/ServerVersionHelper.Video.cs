using System;
using System.IO;
using System.Linq;
using System.Text;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Makes the recorded clip: the JPEG frames in inputsavePath (their byte lengths, comma
        /// separated, in inputlengthPath) become an AVI at outputPath at fps frames a second, and
        /// the AVI with the wav (when present) becomes the mp4 at outputPath_mp4. Both steps run
        /// api\img2vd\ffmpeg.exe; stdoutlog holds what it wrote.
        /// </summary>
        private static bool do_imgs_2_video(string inputsavePath, string inputlengthPath, int fps, string outputPath, string outputPath_mp4, string audioPath, out string stdoutlog)
        {
            var log = new StringBuilder();
            string frame_dir = Path.Combine(Path.GetTempPath(), "imgs2video-" + Guid.NewGuid().ToString("N"));
            try
            {
                string ffmpeg = AppDomain.CurrentDomain.BaseDirectory + @"api\img2vd\ffmpeg.exe";
                var bytes = File.ReadAllBytes(inputsavePath);
                var lens = File.ReadAllText(inputlengthPath).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => StaticTool.ValInt(a)).ToList();
                Directory.CreateDirectory(frame_dir);
                int pos = 0, idx = 0;
                foreach (var len in lens)
                {
                    if (len <= 0 || pos + len > bytes.Length) break;
                    File.WriteAllBytes(Path.Combine(frame_dir, $"f{idx++:D6}.jpg"), bytes.Skip(pos).Take(len).ToArray());
                    pos += len;
                }
                if (idx == 0)
                {
                    stdoutlog = "没有可合成的视频帧";
                    return false;
                }
                if (fps <= 0) fps = 25;
                Action<string> rcv = a => { lock (log) log.AppendLine(a); };
                bool ok = ProcessHelper.CallExe_Hide_LogInfoError(ffmpeg, $"-y -framerate {fps} -i \"{Path.Combine(frame_dir, "f%06d.jpg")}\" -c:v mjpeg -q:v 2 \"{outputPath}\"", rcv, rcv);
                if (ok)
                {
                    string audio = !string.IsNullOrWhiteSpace(audioPath) && File.Exists(audioPath) ? $" -i \"{audioPath}\" -c:a aac -shortest" : "";
                    ok = ProcessHelper.CallExe_Hide_LogInfoError(ffmpeg, $"-y -i \"{outputPath}\"{audio} -c:v libx264 -pix_fmt yuv420p \"{outputPath_mp4}\"", rcv, rcv);
                }
                lock (log) stdoutlog = log.ToString();
                return ok && File.Exists(outputPath_mp4);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                lock (log) stdoutlog = log.ToString() + ex.Message;
                return false;
            }
            finally
            {
                try { if (Directory.Exists(frame_dir)) Directory.Delete(frame_dir, true); } catch (Exception ex) { Loger.error(ex); }
            }
        }
    }
}
