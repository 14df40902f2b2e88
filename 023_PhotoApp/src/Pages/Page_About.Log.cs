using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Newtonsoft.Json;

namespace PhotoApp.Pages
{
    public partial class Page_About
    {
        /// <summary>
        /// 上报日志：把时间范围内（0 当天、1 一周内、2 一个月内、3 全部）log 目录下的日志打包上传到七牛，
        /// url 为下载地址，再把地址报给平台（cam/DeviceLog）。by_remote 为平台下发的上报指令。
        /// 结束时清除 log_upload_going。
        /// </summary>
        internal static bool do_upload_log(int upload_time_type_idx, out string url, bool by_remote)
        {
            url = "";
            try
            {
                string log_dir = AppDomain.CurrentDomain.BaseDirectory + "log";
                if (!Directory.Exists(log_dir))
                {
                    Loger.error("上报日志失败：没有日志目录 " + log_dir);
                    return false;
                }
                DateTime from = upload_time_type_idx == 0 ? DateTime.Today
                    : upload_time_type_idx == 1 ? DateTime.Today.AddDays(-7)
                    : upload_time_type_idx == 2 ? DateTime.Today.AddMonths(-1)
                    : DateTime.MinValue;
                var files = Directory.GetFiles(log_dir, "*", SearchOption.AllDirectories).Where(a => File.GetLastWriteTime(a) >= from).ToList();
                if (!files.Any())
                {
                    Loger.error("上报日志失败：时间范围内没有日志");
                    return false;
                }
                string name = GlobalInfo.DeviceCode + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".zip";
                string zip = AppDomain.CurrentDomain.BaseDirectory + "cache\\log-upload\\" + name;
                FileNameHelper.CheckDir(zip);
                using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
                {
                    foreach (var f in files)
                    {
                        // Log files are still being written, so each is read with sharing.
                        using (var src = new FileStream(f, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var dst = archive.CreateEntry(Path.GetRelativePath(log_dir, f)).Open())
                        {
                            src.CopyTo(dst);
                        }
                    }
                }
                if (!Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket, GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url,
                    zip, "log-" + name, false, false, 1, 1, 300, out url, out string msg))
                {
                    Loger.error("上报日志失败：" + msg);
                    return false;
                }
                // The time, the range and the link of this upload, which the range window shows again.
                File.WriteAllLines(file_logupload_time, new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), upload_time_type_idx.ToString(), url });
                var body = JsonConvert.SerializeObject(new { deviceCode = GlobalInfo.DeviceCode, url, range = upload_time_type_idx, remote = by_remote });
                if (!PlatHelper.PostCommonWithRetry(PlatHelper.url_device_log, body, GlobalInfo.curr_group_uid, out string rst, "DeviceLog"))
                    Loger.error("上报日志地址到平台失败：" + rst);
                Loger.info("成功上报日志：" + url);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
            finally
            {
                log_upload_going = false;
            }
        }
    }
}
