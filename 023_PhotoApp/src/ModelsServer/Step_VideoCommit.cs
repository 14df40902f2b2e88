using System;
using System.Collections.Generic;
using System.IO;
using PhotoApp.Models;
using PhotoApp.Tool;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// 最后一张上传后的第二步：视频数据录入。把 Step_VideoMaker 做好的视频和封面上传到七牛，
    /// 再按视频的上报方式向平台上报（AR：识别图+视频+签名图；ARNot：仅视频；Gif：gif 转视频），
    /// 并把结果记到上传组（SignArDone）。
    /// </summary>
    internal class Step_VideoCommit
    {
        internal static bool do_work(EphonumInfo epho_info, List<VideoTypeInfo> merge_video_lst)
        {
            // 没有要提交的视频
            if (merge_video_lst == null || merge_video_lst.Count == 0) return true;

            string mergename = epho_info.mergename;
            string group_uid = epho_info.group_uid_upload;
            var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mergename);
            try
            {
                foreach (var video in merge_video_lst)
                {
                    var reportArInfo = new ReportArInfo();
                    string video_url, frame_url = "", msg;
                    var upload_name = mergename + "-" + Guid.NewGuid().ToString().Replace("-", string.Empty) + Path.GetExtension(video.video_path);
                    if (!Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                            GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, video.video_path, upload_name,
                            false, false, 3, 1, 300L, out video_url, out msg, false, false))
                    {
                        Loger.info("视频上传失败：" + video.video_path + "，" + msg);
                        return false;
                    }
                    if (!string.IsNullOrWhiteSpace(video.frame_path) && File.Exists(video.frame_path))
                    {
                        Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                            GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, video.frame_path, Path.GetFileNameWithoutExtension(upload_name) + ".jpg",
                            true, false, 3, 1, 100L, out frame_url, out msg, false, false);
                    }
                    reportArInfo.videoUrl = video_url;
                    reportArInfo.videoImgUrl = frame_url;
                    reportArInfo.videoSize = Math.Round(new FileInfo(video.video_path).Length / 1024.0 / 1024.0, 2);
                    reportArInfo.videoPath = video.video_path;

                    string taskUid = Guid.NewGuid().ToString();
                    V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool> result;
                    string inJson, outJson;
                    if (video.commit_type == VideoCommitType.Gif)
                    {
                        result = PlatHelper.ReportAfterArVideoLocalFinish_GifCommon_V2(mergename, taskUid, group_uid, reportArInfo, out inJson, out outJson);
                    }
                    else if (video.commit_type == VideoCommitType.ARNot)
                    {
                        result = PlatHelper.ReportAfterArVideoLocalFinish_ARNot_V2(mergename, taskUid, group_uid, reportArInfo, out inJson, out outJson);
                    }
                    else
                    {
                        // 识别图：打印图（原图地址，键 -1）及其尺寸
                        string img_url;
                        lock (epho_info.qiniu_url_lst)
                        {
                            epho_info.qiniu_url_lst.TryGetValue(-1, out img_url);
                        }
                        reportArInfo.imgUrl = img_url ?? "";
                        string print_file = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\" + mergename + ".jpg", "", glbinfo));
                        if (File.Exists(print_file))
                        {
                            using (var img = System.Drawing.Image.FromFile(print_file))
                            {
                                reportArInfo.imgWidth = img.Width.ToString();
                                reportArInfo.imgHeight = img.Height.ToString();
                            }
                        }
                        reportArInfo.url_signimg = upload_sign_img(mergename);
                        result = PlatHelper.ReportAfterArVideoLocalFinish_V2(mergename, taskUid, group_uid, reportArInfo);
                    }
                    if (!(result.Success && result.Data))
                    {
                        Loger.info("视频上报平台失败：" + mergename + "，" + result.ErrorMessage);
                        return false;
                    }
                    Loger.info("视频上报平台成功：" + mergename + "，" + video_url);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 最后一次AR提交的结果记到上传组：完成、是否成功、不再进行中。
        /// </summary>
        internal static void SignArDone(string mergeName, bool result)
        {
            if (Loop_Upload_Helper.curr_tasklst_upload_group == null) return;
            if (Loop_Upload_Helper.curr_tasklst_upload_group.TryGetValue(mergeName, out UploadTaskInfoGroup group))
            {
                group.report_all_qiniu_urls_and_uploadarrecord_successed = result;
                group.report_all_qiniu_urls_and_uploadarrecord_doing = false;
                group.report_all_qiniu_urls_and_uploadarrecord_done = true;
            }
        }

        /// <summary>
        /// 上传本组的签名图（SignHelper.save_sign_img 存的 {cache-dir-name}\sign\{mergename}-sign.png），
        /// 返回其地址；没有签名图或上传失败时为空。
        /// </summary>
        internal static string upload_sign_img(string mergename)
        {
            try
            {
                var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mergename);
                var sign = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\sign\" + mergename + "-sign.png", "", glbinfo));
                if (!File.Exists(sign)) return "";
                if (Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                        GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, sign, mergename + "-sign.png",
                        true, false, 3, 1, 100L, out string url, out string msg, false, false))
                    return url;
                Loger.info("签名图上传失败：" + msg);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return "";
        }
    }
}
