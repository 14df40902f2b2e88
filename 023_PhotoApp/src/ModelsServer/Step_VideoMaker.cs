using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OpenCvSharp;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.Tool;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// 最后一张上传后的第一步：本地二次加工视频。按风格的 arsubmit / arVideoSource 选出视频来源
    /// （AI 视频、录制的预览视频、模板合成；GIF 模板走 _Step_VideoMaker_Gif2Video），
    /// 需要时套用风格的视频模板（vmerge），结果放在 {cache-dir-name}\video\result\{mergename}.mp4，
    /// 并截取首帧作为封面（上传组的 file_merge_ar）。
    /// </summary>
    internal class Step_VideoMaker
    {
        /// <summary>
        /// 二次AI得到的视频是否需要下载到本地再加工：风格开启了AR提交，且AR视频来源是AI。
        /// </summary>
        internal static bool aivideo_need_local_edit(string styleid)
        {
            if (!ServerVersionHelper.get_arsubmit(styleid)) return false;
            return get_video_source(styleid, RecordingType.None.GetHashCode()) == SourceVideoOption.AI;
        }

        /// <summary>
        /// 本次拍摄已经下载到本地的AI视频（等待AI视频后下载的 video\ai\，二次AI下载的 merge-video\ 与 video\ai2\）。
        /// </summary>
        internal static List<string> get_videos_ai(EphonumInfo epho_info)
        {
            var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(epho_info.mergename);
            var lst = new List<string>();
            foreach (var fmt in new[] { @"{cache-dir-name}\video\ai\" + epho_info.mergename + ".mp4", @"{cache-dir-name}\merge-video\" + epho_info.mergename + ".mp4", @"{cache-dir-name}\video\ai2\" + epho_info.mergename + ".mp4" })
            {
                var path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(fmt, "", glbinfo));
                if (File.Exists(path) && !lst.Contains(path)) lst.Add(path);
            }
            return lst;
        }

        /// <summary>
        /// 风格的AR视频来源；0（未设置）时：有视频模板图层则合成，其次有录像则用预览视频，否则用AI视频。
        /// </summary>
        internal static SourceVideoOption get_video_source(string styleid, int recording_type)
        {
            int video_source = StaticTool.ValInt(DataCache.get_style_property(styleid, "arVideoSource"));
            if (video_source == 0)
            {
                bool has_layout_layers = ServerVersionHelper.layout_videolayers_dict != null &&
                    ServerVersionHelper.layout_videolayers_dict.ContainsKey(styleid) &&
                    GlobalInfo.root_enable_update_video_template;
                if (has_layout_layers) video_source = (int)SourceVideoOption.Synthesis;
                else if (recording_type != RecordingType.None.GetHashCode()) video_source = (int)SourceVideoOption.Preview;
                else video_source = (int)SourceVideoOption.AI;
            }
            return (SourceVideoOption)video_source;
        }

        internal static bool do_work(EphonumInfo epho_info, out List<VideoTypeInfo> merge_video_lst)
        {
            merge_video_lst = new List<VideoTypeInfo>();
            string mergename = epho_info.mergename;
            string styleid = epho_info.AiStyle;
            var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mergename);
            try
            {
                string msg;
                // GIF 模板：gif 图层合成视频
                if (epho_info.gifvideo_exists)
                {
                    var reportArInfo = new ReportArInfo();
                    if (!_Step_VideoMaker_Gif2Video.do_ext_upload_ar_record_local(epho_info.pho_count_sum, epho_info.pho_type, mergename, styleid, epho_info.SltEffectIdx, ref reportArInfo, out msg))
                    {
                        Loger.info("GIF视频本地合成失败：" + mergename + "，" + msg);
                        return false;
                    }
                    merge_video_lst.Add(new VideoTypeInfo() { video_path = reportArInfo.videoPath, frame_path = save_first_frame(reportArInfo.videoPath, mergename, glbinfo), commit_type = VideoCommitType.Gif });
                    return true;
                }

                string output_file = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\result\" + mergename + ".mp4", "", glbinfo));
                FileNameHelper.CheckDir(output_file);
                var videos_ai = get_videos_ai(epho_info);

                if (!ServerVersionHelper.get_arsubmit(styleid))
                {
                    // 非AR风格：有AI视频时原样提交（仅视频），否则没有要提交的视频
                    if (videos_ai.Count == 0) return true;
                    File.Copy(videos_ai[0], output_file, true);
                    merge_video_lst.Add(new VideoTypeInfo() { video_path = output_file, frame_path = save_first_frame(output_file, mergename, glbinfo), commit_type = VideoCommitType.ARNot });
                    return true;
                }

                var source = get_video_source(styleid, epho_info.recording_type);
                var raw_video_inputs = new Dictionary<int, string>();
                if (source == SourceVideoOption.AI)
                {
                    if (videos_ai.Count == 0)
                    {
                        Loger.info("AR视频来源为AI，但没有找到AI视频：" + mergename);
                        return false;
                    }
                    raw_video_inputs[0] = videos_ai[0];
                }
                else if (source == SourceVideoOption.Preview)
                {
                    // 录制的预览视频（已按模板加工过）：{mergename}-cut-N.mp4
                    for (int i = 0; i < Math.Max(1, epho_info.pho_count_sum); i++)
                    {
                        var cut = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\cut\" + mergename + "-cut-" + (i + 1) + ".mp4", "", glbinfo));
                        if (File.Exists(cut)) raw_video_inputs[i] = cut;
                    }
                    if (raw_video_inputs.Count == 0)
                    {
                        Loger.info("AR视频来源为预览录制，但没有找到录制的视频：" + mergename);
                        return false;
                    }
                    File.Copy(raw_video_inputs.OrderBy(a => a.Key).First().Value, output_file, true);
                    merge_video_lst.Add(new VideoTypeInfo() { video_path = output_file, frame_path = save_first_frame(output_file, mergename, glbinfo), commit_type = VideoCommitType.AR });
                    return true;
                }
                else
                {
                    // 模板合成：模板中的占位图层用打印图
                    string print_file = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\" + mergename + ".jpg", "", glbinfo));
                    raw_video_inputs[0] = print_file;
                }

                bool has_template = ServerVersionHelper.layout_videolayers_dict.ContainsKey(styleid) && GlobalInfo.root_enable_update_video_template;
                if (has_template)
                {
                    var reportArInfo = new ReportArInfo();
                    string bg_music = ServerVersionHelper.url_plat_to_local_path(DataCache.get_style_property(styleid, "arVideoMp3"));
                    bool ok = VideoUploadHelper.merge_video_local_ar_normal_template(epho_info.pho_type, styleid, mergename, epho_info.SltEffectIdx,
                        bg_music, "", false, raw_video_inputs, "", output_file, ref reportArInfo, out string stdoutlog, false, raw_video_inputs[0]);
                    if (!ok)
                    {
                        Loger.info("AR视频模板合成失败：" + mergename + "，" + stdoutlog);
                        return false;
                    }
                }
                else if (source == SourceVideoOption.AI)
                {
                    File.Copy(raw_video_inputs[0], output_file, true);
                }
                else
                {
                    Loger.info("AR视频来源为模板合成，但该风格没有视频模板：" + styleid);
                    return false;
                }
                merge_video_lst.Add(new VideoTypeInfo() { video_path = output_file, frame_path = save_first_frame(output_file, mergename, glbinfo), commit_type = VideoCommitType.AR });
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 视频首帧存为 {cache-dir-name}\video\result\{mergename}.frame.first.jpg（上传组的 file_merge_ar）。
        /// </summary>
        private static string save_first_frame(string video_path, string mergename, GlobalInfoInst glbinfo)
        {
            string frame = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\result\" + mergename + ".frame.first.jpg", "", glbinfo));
            try
            {
                FileNameHelper.CheckDir(frame);
                using (var cap = new VideoCapture(video_path))
                using (var mat = new Mat())
                {
                    if (cap.Read(mat) && !mat.Empty())
                    {
                        Cv2.ImWrite(frame, mat);
                        return frame;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return "";
        }
    }
}
