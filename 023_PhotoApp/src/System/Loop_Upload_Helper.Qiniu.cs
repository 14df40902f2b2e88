using Newtonsoft.Json;
using PhotoApp;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace System
{
    public partial class Loop_Upload_Helper
    {
        /// <summary>
        /// The normal Qiniu upload node; api\Qiniu\domain.upload.txt can switch to the global
        /// upload host (GlobalUpHost, use-global-upload-domain:1).
        /// </summary>
        private const string qiniu_upload_host_default = "upload.qiniup.com";

        private static string get_qiniu_upload_host()
        {
            try
            {
                string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "api", "Qiniu", "domain.upload.txt");
                if (File.Exists(cfg))
                {
                    var lines = File.ReadAllLines(cfg, Encoding.Default);
                    string val(string key) => lines.FirstOrDefault(a => a.StartsWith(key + ":", StringComparison.OrdinalIgnoreCase))?.Substring(key.Length + 1).Trim();
                    var host = val("GlobalUpHost");
                    if (val("use-global-upload-domain") == "1" && !string.IsNullOrWhiteSpace(host)) return host;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return qiniu_upload_host_default;
        }

        /// <summary>
        /// The upload token: the platform's (cam/QiniuUploadToken); without one, signed here from
        /// the access and secret keys for bucket:key (Qiniu's put policy, valid one hour).
        /// </summary>
        private static string get_qiniu_upload_token(string a_key, string s_key, string bucket, string key, out string msg)
        {
            msg = "";
            var rst = PlatHelper.Get_QiniuToken_V2();
            if (rst.Success && !string.IsNullOrWhiteSpace(rst.Data)) return rst.Data;
            msg = rst.ErrorMessage;
            if (string.IsNullOrWhiteSpace(a_key) || string.IsNullOrWhiteSpace(s_key) || string.IsNullOrWhiteSpace(bucket)) return null;
            string b64(byte[] bs) => Convert.ToBase64String(bs).Replace('+', '-').Replace('/', '_');
            var policy = JsonConvert.SerializeObject(new { scope = bucket + ":" + key, deadline = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 });
            var encoded_policy = b64(Encoding.UTF8.GetBytes(policy));
            using (var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(s_key)))
            {
                return a_key + ":" + b64(hmac.ComputeHash(Encoding.UTF8.GetBytes(encoded_policy))) + ":" + encoded_policy;
            }
        }

        /// <summary>
        /// 上传一个文件到七牛：对象名为 uploaddir/upload_name，成功时 result_url 为访问域名 url 下的地址。
        /// 失败时重试 retry 次，每次间隔 wait 秒，每次请求超时 timeout 秒。
        /// write_down：先写下一份压缩图（宽 compress_wd、高 compress_ht，两者都大于 0 时缩放；JPG 质量 compress_pct）再上传它；
        /// set_preview：按扩展名标明图片/视频类型，链接在浏览器中可直接预览。
        /// </summary>
        public static bool do_qiniu_upload(string a_key, string s_key, string bucket, string uploaddir, string url,
            string path_local, string upload_name, bool is_gif, bool write_down, int retry, int wait, long timeout,
            out string result_url, out string msg, bool is_merge_result = false, bool set_preview = false,
            int compress_wd = 0, int compress_ht = 0, int compress_pct = 100)
        {
            result_url = "";
            msg = "";
            string local = FileNameHelper.absolutePath(path_local);
            if (!File.Exists(local))
            {
                msg = "上传的文件不存在：" + local;
                Loger.error(msg);
                return false;
            }
            string small = null;
            if (write_down && !is_gif)
            {
                small = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
                if (compress_wd > 0 && compress_ht > 0)
                    ImgHelper.ResizeAndComppressJPG(local, small, compress_wd, compress_ht, compress_pct);
                else
                    ImgHelper.ComppressJPG(local, small, compress_wd, compress_ht, compress_pct);
                local = small;
            }
            string ext = Path.GetExtension(upload_name).ToLower();
            string mime = is_gif ? "image/gif" : !set_preview ? "application/octet-stream"
                : ext == ".png" ? "image/png" : ext == ".mp4" ? "video/mp4" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream";
            string key = (string.IsNullOrWhiteSpace(uploaddir) ? "" : uploaddir.Trim().Trim('/') + "/") + upload_name;
            string host = get_qiniu_upload_host();
            for (int i = 0; i <= Math.Max(0, retry); i++)
            {
                if (i > 0) Thread.Sleep(Math.Max(0, wait) * 1000);
                try
                {
                    string token = get_qiniu_upload_token(a_key, s_key, bucket, key, out msg);
                    if (string.IsNullOrWhiteSpace(token))
                    {
                        msg = "获取七牛上传凭证失败：" + msg;
                        continue;
                    }
                    using (var client = new HttpClient() { Timeout = TimeSpan.FromSeconds(timeout > 0 ? timeout : 100) })
                    using (var form = new MultipartFormDataContent())
                    {
                        form.Add(new StringContent(token), "token");
                        form.Add(new StringContent(key), "key");
                        var file = new ByteArrayContent(File.ReadAllBytes(local));
                        file.Headers.ContentType = new Net.Http.Headers.MediaTypeHeaderValue(mime);
                        form.Add(file, "file", Path.GetFileName(upload_name));
                        var resp = client.PostAsync("https://" + host + "/", form).Result;
                        string body = resp.Content.ReadAsStringAsync().Result;
                        if (!resp.IsSuccessStatusCode)
                        {
                            msg = "七牛上传失败：" + (int)resp.StatusCode + "," + body;
                            Loger.error(msg);
                            continue;
                        }
                        string rkey = (string)JsonConvert.DeserializeObject<dynamic>(body)?["key"] ?? key;
                        result_url = (url ?? "").Trim().TrimEnd('/') + "/" + rkey;
                        msg = "上传成功";
                        Loger.info("成功上传到七牛：" + local + " => " + result_url + (is_merge_result ? "（合成结果）" : ""));
                        if (small != null) StaticTool.Try_Delete(small);
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    msg = "七牛上传发生了异常：" + ex.Message;
                    Loger.error(ex);
                }
            }
            if (small != null) StaticTool.Try_Delete(small);
            return false;
        }
    }
}
