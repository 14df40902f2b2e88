/*
 * Turns an edited template's visible GIF layers into one video (or GIF) and prepares the AR record
 * for it. do_ext_upload_ar_record_local chooses the output path and print image, then calls
 * merge_video_local_gif2video. That method reads the saved template data, collects the GIF layers
 * and measures their durations with GetGifSec. It then crops, resizes and uploads a recognition
 * image taken from the print image, and scales every layer to the output frame. make_video_job
 * writes the layers as a JSON job file and runs the merge tool. Results and failures are passed
 * back through reportArInfo and msg, and a detailed step log is built along the way.
 */
using System;
using Tool.VMerge;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using OpenCvSharp;
using PhotoApp.Models;
using PhotoApp.Tool;
using ApiModels = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// GIF转视频本地合成流程
    /// </summary>
    internal class _Step_VideoMaker_Gif2Video
    {
        /// <summary>
        /// GIF转视频本地合成 - 主入口
        /// </summary>
        internal static bool do_ext_upload_ar_record_local(
            int pho_count_sum,
            pho_type pho_Type,
            string mergename,
            string styleid,
            int SltEffectIdx,
            ref ReportArInfo reportArInfo,
            out string msg)
        {
            msg = "";
            // A missing global info leaves the group ids as empty strings; they are only used to
            // label log entries.
            var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mergename);
            string curr_group_uid = glbinfo?.curr_group_uid ?? "";
            string curr_pho_group_no = glbinfo?.pho_group_set_filename?.curr_pho_group_no ?? "";
            try
            {
                var aistyle = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == styleid);
                bool succ = true;

                string param_output_file_ext_str = "mp4";
                // The output extension depends on the configured GIF conversion format, so the
                // same merge job can produce either an mp4 or a gif file.
                if (VideoUploadHelper_Gif2Video.Fmt_Gif_To_Video() == Gif2VdFmt.gif) param_output_file_ext_str = "gif";
                var param_output_file = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\result\" + mergename + "." + param_output_file_ext_str, "", glbinfo));

                #region 合成AR视频并上传
                string param_audio_file = PhotoApp.Tool.ServerVersionHelper.url_plat_to_local_path(DataCache.get_style_property(aistyle.aistyle_id, "arVideoMp3"));
                string End_With_Png = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\" + mergename + ".jpg", "", glbinfo));
                string End_With_Png_tmp = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\" + mergename + ".png", "", glbinfo));
                // The .jpg merge image is preferred. The .png is used only when the .jpg is
                // missing and the .png exists; otherwise the .jpg path is kept and its absence is
                // reported later, when the print image is checked.
                if(!File.Exists(End_With_Png) && File.Exists(End_With_Png_tmp)) End_With_Png= End_With_Png_tmp;


                var param_print_file = End_With_Png;
                bool arsubmit = PhotoApp.Tool.ServerVersionHelper.get_arsubmit(aistyle.aistyle_id);
                msg = "";

                // Any exception thrown inside the merge, such as a missing style or an effect
                // index outside the template list, ends up in the catch below and returns false.
                if (!merge_video_local_gif2video(
                        pho_Type, styleid, mergename, SltEffectIdx, param_print_file, param_audio_file,
                        param_output_file, ref reportArInfo, out msg))
                {
                    succ = false;
                    return false;
                }
                // videoPath is set only after a successful merge, so on failure reportArInfo keeps
                // whatever the recognition-image step already wrote.
                reportArInfo.videoPath = param_output_file;
                Loger.info_detail_group_api("API-" + curr_pho_group_no + "-" + curr_group_uid, $"本地AR视频合成上传成功完成: MergeName={mergename}");
                #endregion

                return succ;
            }
            catch (Exception ex)
            {
                // Overwrites any message set by the merge with the exception text, so callers see
                // only why the run stopped.
                msg = "_Step_VideoMaker_Gif2Video.do_ext_upload_ar_record_local处理发生了异常：" + ex.Message;
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// GIF转视频合成核心方法
        /// </summary>
        static bool merge_video_local_gif2video(
            pho_type photype, string aiStyle, string mergename, int SltEffectIdx,
            string param_print_file, string param_audio_file,
            string output_file, ref ReportArInfo reportArInfo, out string msg)
        {
            msg = "";
            string currdir = AppDomain.CurrentDomain.BaseDirectory;
            // The template data is read from the application base directory's cache, not the
            // per-group cache directory used for the other paths.
            var girvideoeditdatafile = currdir + "cache\\gifvideo\\" + mergename + ".data";

            if (!File.Exists(girvideoeditdatafile))
            {
                msg = "无法合成，因为未找到gifvideo的可打印数据文件：" + girvideoeditdatafile;
                return false;
            }

            // The JSON holds the edited template as a tree of uiitem_base objects; the search
            // below flattens it into a list.
            var docrawdata = JsonConvert.DeserializeObject<uiitem_base>(File.ReadAllText(girvideoeditdatafile));
            var alliems = StaticTool.SearchObjectsWithAttribute<uiitem_base>(docrawdata);
            // Visibility is pushed down: every item found under a hidden item is marked hidden as
            // well, so a hidden group's layers are removed by the filter that follows.
            foreach (var item in alliems)
            {
                if (item.visible == false)
                {
                    foreach (var child in StaticTool.SearchObjectsWithAttribute<uiitem_base>(item))
                    {
                        child.visible = false;
                    }
                }
            }
            // Only visible layers that are GIF layers, or whose layer type value is 204, are kept
            // as video layers.
            alliems = alliems.Where(a => a.visible && (a.layer_type == layertype.Gif || a.layer_type.GetHashCode() == 204)).ToList();
            // A layer counts as a video only when its file path ends in .gif, compared without
            // regard to case; a null path becomes a string that fails the test.
            var videos = alliems.Where(a => StaticTool.ValStr(a.file_path).ToLower().EndsWith(".gif")).ToList();

            if (videos.Count == 0)
            {
                msg = $"无法合成，因为编辑后模版不包含视频文件，不需要合成视频：拍照类型：{photype},风格：{aiStyle},名称：{mergename},打印文件：{param_print_file}";
                Loger.info($"编辑后模版不包含视频文件，不需要合成视频：拍照类型：{photype},风格：{aiStyle},名称：{mergename},打印文件：{param_print_file}");
                return false;
            }

            // The video length is the longest GIF, not the sum. GetGifSec returns -1 on failure,
            // so unreadable GIFs never raise the maximum. For example, GIFs of 2 s, -1 and 5 s
            // give 5.
            int total_duration = 0;
            foreach (var vditem in videos)
            {
                var dur = GetGifSec(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(vditem.file_path, "", GlobalInfo.GetGlobalInfoByMergeName(mergename))));
                if (dur > total_duration) { total_duration = dur; }
            }
            Loger.info("gif将要合成的视频，使用最大gif时长为：" + total_duration);
            // Stays 0 when every GIF failed to load, which stops the merge here.
            if (total_duration <= 0)
            {
                msg = "无法合成，因为需要合成的gif文件时长为0：" + videos.First().file_path;
                return false;
            }

            var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mergename);
            string curr_group_uid = glbinfo?.curr_group_uid ?? "";
            string curr_pho_group_no = glbinfo?.pho_group_set_filename?.curr_pho_group_no ?? "";

            var detailLog = new System.Text.StringBuilder();
            detailLog.AppendLine($"========== AR视频本地合成详细日志（Gif to Video） [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailLog.AppendLine($"[入参] MergeName: {mergename}, StyleId: {aiStyle}, EffectIdx: {SltEffectIdx}");
            detailLog.AppendLine($"[步骤1] 开始AR视频本地合成");

            var printStyle = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == aiStyle);
            var printTmpltArr = GlobalInfo.curr_print_tmplt_lst[""].Where(a => a.aistyle_id == aiStyle).ToList();
            // The effect index selects one of the templates for this style, and its width and
            // height set the target size of the print frame.
            var printItemInfo = printTmpltArr[SltEffectIdx];
            int targetWidth = 0, targetHeight = 0;
            if (printItemInfo != null)
            {
                targetWidth = printItemInfo.width.RoundInt();
                targetHeight = printItemInfo.height.RoundInt();
            }
            var videoLayerInfo = new List<VideoLayerActionInfo>();
            // Scales template coordinates to the target size. For example, a template 600 wide
            // with a target of 1200 gives 2.0, so a layer at left 50 becomes x = 100.
            double dRation = targetWidth / (double)docrawdata.width;

            // All kept layers are added, not only the .gif ones, and each spans the whole video
            // from 0 to total_duration.
            foreach (var item in alliems)
            {
                videoLayerInfo.Add(new VideoLayerActionInfo()
                {
                    url = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(item.file_path, "", glbinfo)),
                    url_init = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(item.file_path, "", glbinfo)),
                    property_info = new VideoPropertyInfo()
                    {
                        x = (item.left * dRation).RoundInt(),
                        y = (item.top * dRation).RoundInt(),
                        w = (item.width * dRation).RoundInt(),
                        h = (item.height * dRation).RoundInt(),
                        rotate = item.render_rotate_angle,
                        scale = item.render_scale_x
                    },
                    start = 0,
                    end = total_duration
                });
            }

            // 识别图：从打印图裁剪
            detailLog.AppendLine($"[步骤2] 处理识别图");
            string printImagePath = param_print_file;
            detailLog.AppendLine($"[步骤2.1] 打印图路径: {printImagePath}");
            // Each failure below follows the same pattern: build a diagnostic, attach the detailed
            // log as its inner message, log it to the group log, report it for the merge name, and
            // return false with the user-facing text in msg.
            if (!File.Exists(printImagePath))
            {
                msg = $"无法合成，因为检测到打印图不存在：{printImagePath}";
                detailLog.AppendLine($"[错误] 打印图文件不存在：{printImagePath}");
                var fileNotFoundError = new ApiModels.ApiErrorDiagnostics
                {
                    ErrorType = ApiModels.ApiErrorType.ImageFileNotFound,
                    ErrorMessage = $"打印图文件不存在：{printImagePath}",
                    UserFriendlyMessage = "未找到打印图，无法生成识别图，请重新拍照！",
                    Severity = ApiModels.ErrorSeverity.Error
                };
                msg = fileNotFoundError.UserFriendlyMessage;
                Loger.info_detail_group_api("API-" + curr_pho_group_no + "-" + curr_group_uid, detailLog.ToString());
                fileNotFoundError.InnerExceptionMessage = detailLog.ToString();
                Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fileNotFoundError);
                return false;
            }

            // The crop rectangle is cut down to even sides, e.g. 1201x1801 becomes 1200x1800. The
            // same rectangle later sets the output aspect and the reported image size.
            var rect = new OpenCvSharp.Rect(0, 0, targetWidth, targetHeight);
            if (rect.Width % 2 != 0) rect.Width--;
            if (rect.Height % 2 != 0) rect.Height--;

            detailLog.AppendLine($"[步骤2.2] 生成识别图");
            string printImagePathCopy = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\result\" + mergename + ".rec.jpg", "", glbinfo));
            FileNameHelper.CheckDir(printImagePathCopy);

            // The image is loaded as 3-channel colour; an empty Mat means it could not be decoded.
            using (var sourceImage = Cv2.ImRead(printImagePath, ImreadModes.Color))
            {
                if (sourceImage.Empty())
                {
                    detailLog.AppendLine($"[错误] 无法读取打印图：{printImagePath}");
                    var imageLoadError = new ApiModels.ApiErrorDiagnostics
                    {
                        ErrorType = ApiModels.ApiErrorType.LocalDataProcessingError,
                        ErrorMessage = $"无法读取打印图：{printImagePath}",
                        UserFriendlyMessage = "打印图无法读取，可能已损坏，请重新拍照！",
                        Severity = ApiModels.ErrorSeverity.Error
                    };
                    msg = imageLoadError.UserFriendlyMessage;
                    Loger.info_detail_group_api("API-" + curr_pho_group_no + "-" + curr_group_uid, detailLog.ToString());
                    imageLoadError.InnerExceptionMessage = detailLog.ToString();
                    Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), imageLoadError);
                    return false;
                }

                // The crop is written only when the rectangle lies inside the loaded image.
                // Otherwise no file is written here, and the resize step's result decides whether
                // the run goes on.
                if (VideoUploadHelper.IsRoiValid(rect, sourceImage))
                {
                    using (var croppedImage = new Mat(sourceImage, rect))
                    {
                        Cv2.ImWrite(printImagePathCopy, croppedImage);
                    }
                }
            }
            detailLog.AppendLine($"[步骤2.3] 识别图已生成：{printImagePathCopy}");

            detailLog.AppendLine($"[步骤2.4] 调整识别图尺寸 (最小480x640)");
            // Resizes the recognition image in place, toward a minimum of 480x640.
            bool resizeResult = VideoUploadHelper.ResizeImageToMinimum(printImagePathCopy, printImagePathCopy, 480, 640);
            if (!resizeResult)
            {
                msg = $"无法合成，因为调整识别图尺寸失败：{printImagePathCopy}";
                detailLog.AppendLine($"[错误] 调整识别图尺寸失败");
                var resizeError = new ApiModels.ApiErrorDiagnostics
                {
                    ErrorType = ApiModels.ApiErrorType.LocalDataProcessingError,
                    ErrorMessage = $"调整识别图尺寸失败：{printImagePathCopy}",
                    UserFriendlyMessage = "识别图调整失败，请重试或联系客服！",
                    Severity = ApiModels.ErrorSeverity.Error
                };
                msg = resizeError.UserFriendlyMessage;
                Loger.info_detail_group_api("API-" + curr_pho_group_no + "-" + curr_group_uid, detailLog.ToString());
                resizeError.InnerExceptionMessage = detailLog.ToString();
                Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), resizeError);
                return false;
            }
            detailLog.AppendLine($"[步骤2.4完成] 识别图尺寸调整完成");

            detailLog.AppendLine($"[步骤3] 上传识别图");

            string uploadedJpgUrl = "";
            string upload_name = FileNameHelper.GetFmtName("INIT-" + mergename + "-1.rec.jpg", "", glbinfo);
            // The upload name is built from the merge name with an INIT- prefix. The flag passed
            // after it is true only for the 传统照相 photo type.
            bool changeimgRes = Loop_Upload_Helper.do_qiniu_upload(
                GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket, GlobalInfo.qiniu_uploaddir,
                GlobalInfo.qiniu_url, printImagePathCopy, upload_name, photype.GetHashCode() == pho_type.传统照相.GetHashCode(),
                false, 1, 1, 100, out uploadedJpgUrl, out msg);
            // On failure, msg first gets the upload helper's error appended for the detailed log,
            // then is replaced by the user-friendly message.
            if (!changeimgRes)
            {
                msg = $"无法合成，因为识别图上传失败：{printImagePathCopy}:{msg}";
                detailLog.AppendLine($"[错误] 识别图上传失败：{msg}");
                var uploadError = new ApiModels.ApiErrorDiagnostics
                {
                    ErrorType = ApiModels.ApiErrorType.QiniuUploadFailed,
                    ErrorMessage = $"识别图上传失败：{msg}",
                    UserFriendlyMessage = ApiModels.ApiErrorTypeExtensions.GetUserFriendlyMessage(ApiModels.ApiErrorType.QiniuUploadFailed, "", upload_name),
                    Severity = ApiModels.ErrorSeverity.Error
                };
                msg = uploadError.UserFriendlyMessage;
                Loger.info_detail_group_api("API-" + curr_pho_group_no + "-" + curr_group_uid, detailLog.ToString());
                uploadError.InnerExceptionMessage = detailLog.ToString();
                Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), uploadError);
                return false;
            }
            else
            {
                detailLog.AppendLine($"[步骤3完成] 识别图上传成功：{uploadedJpgUrl}");
            }


            // The reported image size is the even-cropped rectangle, not the size after the resize
            // step.
            reportArInfo.imgUrl = uploadedJpgUrl;
            reportArInfo.imgWidth = rect.Width.RoundInt().ToString();
            reportArInfo.imgHeight = rect.Height.RoundInt().ToString();

            // 素材视频（2d）
            string video2d_name = 
                new[] { "mp4" }.Select(str_tail => FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\cut\" + mergename + "-cut-" + (1).ToString() + ".init." + str_tail, "", glbinfo))).FirstOrDefault(a => System.IO.File.Exists(a));
            if (string.IsNullOrWhiteSpace(video2d_name)) video2d_name = 
                new[] { "mp4" }.Select(str_tail => FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\cut\" + mergename + "-cut-" + (1).ToString() + "." + str_tail, "", glbinfo))).FirstOrDefault(a => System.IO.File.Exists(a));

            int outwidth = 0, outheight = 0;
            // The longer side of the crop becomes 1080 and the other side keeps the aspect. For
            // example, a 1200x1800 crop is portrait, so outheight = 1080 and outwidth =
            // 1200/1800*1080 = 720.
            if (rect.Width > rect.Height)
            {
                outwidth = 1080;
                outheight = (rect.Height / (double)rect.Width * outwidth).RoundInt();
            }
            else
            {
                outheight = 1080;
                outwidth = (rect.Width / (double)rect.Height * outheight).RoundInt();
            }

            detailLog.AppendLine($"[步骤4完成] 视频时长：{total_duration}秒，分辨率：{outwidth}x{outheight}");

            // Maps print-frame pixels to output pixels. For 1200x1800 this is 1080/1800 = 0.6, so
            // a layer at x = 100 moves to 60.
            double dRatio2dVideo = outheight / (double)rect.Height;
            var videoLayerInfo2 = new List<VideoLayerActionInfo>();
            // The new list holds the same layer objects, so the scaling below also changes the
            // entries of videoLayerInfo.
            videoLayerInfo2.AddRange(videoLayerInfo);
            foreach (var video in videoLayerInfo2)
            {
                video.end = total_duration;
                video.property_info.x = (video.property_info.x * dRatio2dVideo).RoundInt();
                video.property_info.y = (video.property_info.y * dRatio2dVideo).RoundInt();
                video.property_info.w = (video.property_info.w * dRatio2dVideo).RoundInt();
                video.property_info.h = (video.property_info.h * dRatio2dVideo).RoundInt();
                // Sizes here are scaled a second time by the same ratio. With outwidth 720,
                // outheight 1080 and ratio 0.6, the ratio string is 432:648 and the resolution is
                // 648.
                video.videoInfo = new VideoInfo()
                {
                    ratio = (outwidth * dRatio2dVideo).RoundInt().ToString() + ":" + (outheight * dRatio2dVideo).RoundInt().ToString(),
                    resolution = (outheight * dRatio2dVideo).RoundInt().ToString()
                };
            }

            // When the style's arVideoMp3 property maps to an existing local file, it is added as
            // an unmuted layer with default placement for the full duration.
            string video2d_name_check = PhotoApp.Tool.ServerVersionHelper.url_plat_to_local_path(DataCache.get_style_property(printStyle.aistyle_id, "arVideoMp3"));
            if (!string.IsNullOrWhiteSpace(video2d_name_check) && System.IO.File.Exists(video2d_name_check))
            {
                videoLayerInfo2.Add(new VideoLayerActionInfo()
                {
                    start = 0,
                    end = total_duration,
                    property_info = new VideoPropertyInfo(),
                    muted = false,
                    url = video2d_name_check,
                    url_init = video2d_name_check
                });
            }


            #region 生成GIF视频
            string vmergeExePath = AppDomain.CurrentDomain.BaseDirectory + "api\\img2vd\\ffmpeg.exe";
            var vmergeExeParamArr = new List<string>();
            // Any earlier output is deleted first, so a result file left from a previous run
            // cannot be mistaken for this one.
            StaticTool.Try_Delete(output_file);

            // The final frame size is the crop scaled to the output. For a 1200x1800 crop at 0.6
            // this gives 720x1080, matching outwidth by outheight.
            int w = (rect.Width * dRatio2dVideo).RoundInt();
            int h = (rect.Height * dRatio2dVideo).RoundInt();
            bool re = make_video_job(videoLayerInfo2, w, h, total_duration, output_file, curr_pho_group_no, curr_group_uid, mergename, detailLog, out msg);

            return re;
            #endregion
        }

        /// <summary>
        /// Writes the vmerge job for these layers (w x h, total_duration seconds) and runs the merge tool on it
        /// (VideoUploadHelper.MakeVideoExe), which writes output_file. Also used for the AR video template.
        /// </summary>
        internal static bool make_video_job(List<VideoLayerActionInfo> videoLayerInfo2, int w, int h, double total_duration, string output_file,
            string curr_pho_group_no, string curr_group_uid, string mergename, System.Text.StringBuilder detailLog, out string msg)
        {
            // The anonymous object is the JSON schema the merge tool reads. The fps and GIF output
            // settings come from common settings, with the shown defaults when unset, and every
            // layer is sent with keepRatio false so it is stretched to its w and h.
            var videoMake2dPackage = new
            {
                resolution = w.ToString() + ":" + h.ToString(),
                outh = "1080",
                OutFile = output_file,
                totalTime = total_duration,
                width = w,
                height = h,
                fps = StaticTool.ValInt(PhotoApp.Tool.CfgHelper.GetCommonSetVal("ar_video_out_fps", "30")),
                gif_out_resolution = StaticTool.ValInt(PhotoApp.Tool.CfgHelper.GetCommonSetVal("gif_out_resolution", "480")),
                gif_out_framerate = StaticTool.ValInt(PhotoApp.Tool.CfgHelper.GetCommonSetVal("gif_out_framerate", "30")),
                gif_out_colorcount = StaticTool.ValInt(PhotoApp.Tool.CfgHelper.GetCommonSetVal("gif_out_colorcount", "256")),
                videoList = videoLayerInfo2.Select(a => new
                {
                    muted = a.muted,
                    zIndex = a.zIndex,
                    zIndexParent = a.zIndexParent,
                    id = a.id,
                    idParent = a.idParent,
                    start = a.start,
                    end = a.end,
                    url = a.url,
                    url_init = a.url_init,
                    name = a.name,
                    x = a.property_info.x,
                    y = a.property_info.y,
                    w = a.property_info.w,
                    h = a.property_info.h,
                    keepRatio = false,
                    rotate = a.property_info.rotate,
                    scale = a.property_info.scale
                }).ToList()
            };
            // Job files go to a shared cache under the application base; the GUID file name keeps
            // concurrent jobs from overwriting each other.
            string pptmp = AppDomain.CurrentDomain.BaseDirectory + @"api\vmerge\cache";
            if (!Directory.Exists(pptmp)) Directory.CreateDirectory(pptmp);
            string cfgditem = Path.Combine(pptmp, Guid.NewGuid().ToString() + ".data");
            string jsonobj = JsonConvert.SerializeObject(videoMake2dPackage);
            File.WriteAllText(cfgditem, jsonobj);
            // The output directory must exist before the tool runs, because the tool writes
            // output_file directly.
            FileNameHelper.CheckDir(output_file);

            bool re = VideoUploadHelper.MakeVideoExe(cfgditem, curr_pho_group_no, curr_group_uid, mergename, detailLog, out msg);

            return re;
        }

        /// <summary>
        /// Returns a GIF's length in whole seconds, rounded up, with a minimum of 1, or -1 when the
        /// path is empty or missing, the file is not a GIF, it has no frames, or loading throws.
        /// </summary>
        internal static int GetGifSec(string file)
        {
            try
            {
                if (string.IsNullOrEmpty(file))
                {
                    Loger.error("GetGifSec: 文件路径为空");
                    return -1;
                }

                if (!System.IO.File.Exists(file))
                {
                    Loger.error($"GetGifSec: 文件不存在 - {file}");
                    return -1;
                }

                // The file is opened read-only with shared read, so other readers of the same GIF
                // are not blocked while it is measured.
                using (var fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                {
                    using (var image = System.Drawing.Image.FromStream(fs, false, false))
                    {
                        // The format is checked from the decoded header, not the file extension,
                        // so a renamed non-GIF is rejected.
                        if (image.RawFormat.Guid != System.Drawing.Imaging.ImageFormat.Gif.Guid)
                        {
                            Loger.error($"GetGifSec: 文件不是GIF格式 - {file}");
                            return -1;
                        }

                        // Frames are counted along the image's first frame dimension.
                        var frameDimension = new System.Drawing.Imaging.FrameDimension(image.FrameDimensionsList[0]);
                        var frameCount = image.GetFrameCount(frameDimension);

                        if (frameCount == 0)
                        {
                            Loger.error($"GetGifSec: GIF文件没有帧 - {file}");
                            return -1;
                        }

                        System.Drawing.Imaging.PropertyItem propertyItem = null;
                        try
                        {
                            // The code treats this property as the per-frame delay list. When it
                            // is absent, GDI+ throws ArgumentException, which the catch below
                            // handles.
                            propertyItem = image.GetPropertyItem(0x5100);
                        }
                        catch (ArgumentException)
                        {
                            Loger.error($"GetGifSec: 无法获取帧延迟信息，使用默认值 - {file}");
                            // The fallback assumes 100 ms per frame. For example, 25 frames give
                            // 2500 ms, which rounds up to 3 s.
                            int fallbackDuration = frameCount * 100;
                            return (int)Math.Ceiling(fallbackDuration / 1000.0);
                        }

                        if (propertyItem == null || propertyItem.Value == null)
                        {
                            int fallbackDuration = frameCount * 100;
                            return (int)Math.Ceiling(fallbackDuration / 1000.0);
                        }

                        int totalDuration = 0;
                        // The values are read as one 4-byte integer per frame in hundredths of a
                        // second, since the total is divided by 100 below.
                        byte[] frameDelays = propertyItem.Value;

                        // When the delay array is shorter than the frame count, each frame without
                        // an entry counts as 10 hundredths, i.e. 0.1 s.
                        for (int i = 0; i < frameCount; i++)
                        {
                            int offset = i * 4;
                            if (offset + 3 < frameDelays.Length)
                            {
                                int delay = BitConverter.ToInt32(frameDelays, offset);
                                totalDuration += delay;
                            }
                            else
                            {
                                totalDuration += 10;
                            }
                        }

                        // Example: three frames of 10 hundredths each give 30, which is 0.3 s and
                        // rounds up to 1.
                        double durationSeconds = totalDuration / 100.0;
                        int result = (int)Math.Ceiling(durationSeconds);

                        // A GIF whose delays are all 0 still reports 1 second, so it never brings
                        // total_duration down to zero on its own.
                        return result > 0 ? result : 1;
                    }
                }
            }
            catch (OutOfMemoryException ex)
            {
                Loger.error($"GetGifSec: 无法加载图像文件（格式不支持） - {file}: {ex.Message}{ex}");
                return -1;
            }
            catch (Exception ex)
            {
                Loger.error($"GetGifSec: 获取GIF时长失败 - {file}: {ex.Message}{ex}");
                return -1;
            }
        }

    }
}
