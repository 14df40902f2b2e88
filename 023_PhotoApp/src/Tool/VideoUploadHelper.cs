using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OpenCvSharp;
using PhotoApp.Enums;
using PhotoApp.Models;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Video making through the bundled merge tool api\vmerge\vmerge.exe (032): a job file (JSON:
    /// output file, size, time, frame rate, the layers) is handed over as the Base64 of its path;
    /// the tool answers on its standard output with two Base64 lines, "true"/"false" and a message.
    /// Also the two image checks the AR video step needs.
    /// </summary>
    internal static class VideoUploadHelper
    {
        static string vmerge_exe => AppDomain.CurrentDomain.BaseDirectory + "api\\vmerge\\vmerge.exe";

        /// <summary>Runs vmerge.exe on the job file; true when the tool reports success.</summary>
        internal static bool MakeVideoExe(string job_file, string curr_pho_group_no, string curr_group_uid, string mergename, StringBuilder detailLog, out string msg)
        {
            msg = "";
            var lines = new List<string>();
            var log_key = "API-" + curr_pho_group_no + "-" + curr_group_uid;
            detailLog?.AppendLine($"[视频合成] 开始：{mergename}，任务文件：{job_file}");
            var arg = Convert.ToBase64String(Encoding.UTF8.GetBytes(job_file));
            var ran = ProcessHelper.CallExe_Hide_LogInfo(vmerge_exe, arg, line => { lock (lines) lines.Add(line); }, 600000);
            bool ok = false;
            lock (lines)
            {
                var decoded = lines.Select(a => a.Trim().Base64ToString()).ToList();
                ok = ran && decoded.Count >= 1 && decoded[0] == "true";
                msg = decoded.Count >= 2 ? decoded[1] : (ran ? "" : "视频合成程序运行失败");
            }
            detailLog?.AppendLine($"[视频合成] {(ok ? "成功" : "失败")}：{msg}");
            Loger.info_detail_group_api(log_key, $"视频合成{(ok ? "成功" : "失败")}：{mergename}：{msg}");
            return ok;
        }

        /// <summary>Whether the rectangle lies inside the image.</summary>
        internal static bool IsRoiValid(Rect rect, Mat image)
        {
            return image != null && !image.Empty() && rect.Width > 0 && rect.Height > 0
                && rect.X >= 0 && rect.Y >= 0 && rect.X + rect.Width <= image.Width && rect.Y + rect.Height <= image.Height;
        }

        /// <summary>
        /// Enlarges the image, keeping its proportions, until it is at least min_w x min_h (either
        /// orientation); a big enough image is copied unchanged.
        /// </summary>
        internal static bool ResizeImageToMinimum(string src, string dst, int min_w, int min_h)
        {
            try
            {
                using (var img = Cv2.ImRead(src, ImreadModes.Unchanged))
                {
                    if (img.Empty()) return false;
                    int short_min = Math.Min(min_w, min_h), long_min = Math.Max(min_w, min_h);
                    int short_side = Math.Min(img.Width, img.Height), long_side = Math.Max(img.Width, img.Height);
                    double scale = Math.Max(1.0, Math.Max(short_min / (double)short_side, long_min / (double)long_side));
                    if (scale <= 1.0)
                    {
                        if (!string.Equals(src, dst, StringComparison.OrdinalIgnoreCase)) Cv2.ImWrite(dst, img);
                        return true;
                    }
                    using (var big = new Mat())
                    {
                        Cv2.Resize(img, big, new OpenCvSharp.Size((int)Math.Ceiling(img.Width * scale), (int)Math.Ceiling(img.Height * scale)), 0, 0, InterpolationFlags.Cubic);
                        return Cv2.ImWrite(dst, big);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Makes the AR video of a recorded clip in the style's video template
        /// (ServerVersionHelper.layout_videolayers_dict[style]): the template's layers are copied,
        /// each layer with no file of its own (the placeholder) takes the recorded clip of its shot
        /// (raw_video_inputs by shot index, else the first), and vmerge.exe writes output_file.
        /// bg_music, when given, is added as a sound layer.
        /// </summary>
        internal static bool merge_video_local_ar_normal_template(pho_type photype, string style_param_name, string mergename, int effect_idx,
            string bg_music, string overlay_img, bool upload_after, Dictionary<int, string> raw_video_inputs, string sign_img,
            string output_file, ref ReportArInfo uploaded, out string stdoutlog, bool is_preview, string init_file)
        {
            stdoutlog = "";
            try
            {
                if (!ServerVersionHelper.layout_videolayers_dict.TryGetValue(style_param_name ?? "", out var template) || template == null || template.Count == 0)
                {
                    stdoutlog = "没有该风格的视频模板：" + style_param_name;
                    return false;
                }
                if (raw_video_inputs == null || raw_video_inputs.Count == 0)
                {
                    stdoutlog = "没有可合成的视频";
                    return false;
                }
                var layers = template.Select(a => (VideoLayerActionInfo)a.Clone()).ToList();
                foreach (var layer in layers.Where(a => ImgHelper.GetFileTypeByExtension_FromServer(a.url_init) == LayerType.None))
                {
                    layer.url = raw_video_inputs.TryGetValue(layer.takepho_idx, out var clip) ? clip : raw_video_inputs.Values.First();
                }
                if (!string.IsNullOrWhiteSpace(overlay_img) && File.Exists(overlay_img))
                    layers.Add(new VideoLayerActionInfo { url = overlay_img, url_init = overlay_img, start = 0, end = layers.Max(a => a.end) });
                if (!string.IsNullOrWhiteSpace(bg_music) && File.Exists(bg_music))
                    layers.Add(new VideoLayerActionInfo { url = bg_music, url_init = bg_music, muted = false, start = 0, end = layers.Max(a => a.end) });

                var vinfo = layers.Select(a => a.videoInfo).FirstOrDefault(a => a != null);
                int w = vinfo != null && vinfo.video_width > 0 ? vinfo.video_width : 1080;
                int h = vinfo != null && vinfo.video_height > 0 ? vinfo.video_height : 1920;
                double total = layers.Max(a => a.end);
                if (total <= 0 && vinfo != null) total = vinfo.video_sec;

                var log = new StringBuilder();
                var ok = ModelsServer._Step_VideoMaker_Gif2Video.make_video_job(layers, w, h, total, output_file, mergename, "", mergename, log, out string msg);
                stdoutlog = log.ToString();
                if (ok) uploaded.videoPath = output_file;
                return ok && File.Exists(output_file);
            }
            catch (Exception ex)
            {
                stdoutlog = ex.Message;
                Loger.error(ex);
                return false;
            }
        }
    }
}
