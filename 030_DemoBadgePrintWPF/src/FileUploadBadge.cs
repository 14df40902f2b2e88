/*
 * Uploads a local image by running an external uploader process, and returns the text the uploader
 * reports for the stored file. On failure it returns an empty string and msg explains why. An
 * upload token is fetched first. Every argument, the token included, is Base64-encoded and passed
 * on the command line. The process's standard output is then parsed for a Base64 success flag and
 * result. Up to three attempts are made, with a one-second pause before each retry.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace Demo.BadgePrint.WPF
{
    class FileUploadBadge
    {
        public static string QiniuUpload(string path_local, out string msg)
        {
            msg = "";
            try
            {
                string token = "";  
                // If the token fetch fails or yields a blank token, any message it set is replaced
                // by the fixed message below, and no process is started.
                if(!PlatHelperUv.Get_QiniuToken(out token,out msg) || string.IsNullOrWhiteSpace(token))
                {
                    msg = "获取七牛云上传凭证失败，请确保该设备已在pepe平台成功注册！";
                    return string.Empty;
                }
                var proc_start = new ProcessStartInfo();
                proc_start.FileName = AppDomain.CurrentDomain.BaseDirectory + "api\\Qiniu\\qiniuu.exe";
                // Each of the twelve values is turned into text (booleans become "False", numbers
                // "0") and Base64-encoded, so a path containing spaces still arrives as one
                // space-free argument. The remote name comes from the current time to the
                // millisecond plus ".png". It is computed once here, so every retry reuses the
                // same name.
                proc_start.Arguments = string.Join(" ", new object[] {
                    "123456",
                    "123456",
                    "pepephoto",
                    "AI/BadgePrintTest/",
                    "https://photos.cdn-host.example/",
                    path_local,
                    DateTime.Now.ToString("yyyyMMddHHmmssfff")+".png",
                    false,
                    false,
                    0,
                    0,
                    token
                }.Select(a => a.ToString().StringToBase64_Uv()));
                proc_start.UseShellExecute = false;
                proc_start.CreateNoWindow = true;
                proc_start.WindowStyle = ProcessWindowStyle.Hidden;
                proc_start.RedirectStandardOutput = true;

                string file_remote_json = "";
                bool bok = false;
                for (int a = 0; a < 3; ++a)
                {
                    LogerUv.info($"准备第{a + 1}次上传文件：" + path_local);
                    if (a > 0)
                        System.Threading.Thread.Sleep(1000);
                    Process objProc = Process.Start(proc_start);
                    // Read before waiting, so output larger than the pipe buffer cannot block it.
                    string objResult = objProc.StandardOutput.ReadToEnd();
                    objProc.WaitForExit();
                    LogerUv.info("七牛云上传输出：" + objResult);

                    if (string.IsNullOrWhiteSpace(objResult))
                    {
                        msg = "处理可能被中断";
                        continue;
                    }

                    // Splitting on '\r' and trimming each piece also drops the '\n' of "\r\n"
                    // endings. Only the last two lines matter: the second-to-last is the Base64
                    // success flag, and the last is the Base64 result or error text.
                    var ary1 = objResult.Trim().Split('\r').Select(line => line.Trim()).ToArray();

                    if (ary1.Length < 2)
                    {
                        msg = "返回结果错误";
                        continue;
                    }

                    // The flag is compared case-insensitively with "true". Anything else counts as
                    // failure, including text the decoder hands back unchanged because it is not
                    // Base64.
                    bok = ary1[ary1.Length - 2].Base64ToString_Uv().ToLower() == "true";
                    if (bok)
                        file_remote_json = ary1[ary1.Length - 1].Base64ToString_Uv();
                    else msg = ary1[ary1.Length - 1].Base64ToString_Uv();

                    LogerUv.info("日志上传结果：" + bok.ToString());
                    if (!bok)
                    {
                        LogerUv.error(msg);
                        continue;
                    }

                    LogerUv.info($"成功完成第{a + 1}次上传文件：" + path_local);
                    return file_remote_json;
                }
                // Reached after three failed attempts; msg holds the reason from the last one.
                return string.Empty;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                msg = ex.Message;
                return string.Empty;
            }
        }
    }
}
