/*
 * Makes sure that images a solution references by a server file key exist in the local asset
 * cache, and points each item at its cached copy. The two LoadAllResourceAsync overloads walk page
 * items or event items. They build a cache file name from the key and the last segment of the
 * current path. They call curl_get only when that file is not already cached. curl_get runs the
 * bundled curl executable into a temporary file and moves it to the target only after curl exits
 * cleanly and the file is non-empty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;

namespace PhotoApp.Tool
{
    public class ResourceHelper
    {
        /// <summary>
        /// 加载网络默认资源
        /// </summary>
        internal static async Task<bool> LoadAllResourceAsync(List<uiitem_base> pages_in_solu)
        {
            string msg = "";
            try
            {
                var tmplst = pages_in_solu;

                // A null list throws here; the catch turns that into a false result.
                if (tmplst.Any())
                {
                    // Distinct keeps the same item from being handled twice in one pass.
                    foreach (var item in tmplst.Distinct())
                    {
                        if (string.IsNullOrWhiteSpace(item.bg_img_file_key)) continue;
                        // Only items whose image comes from the server are cached; other items
                        // keep their path unchanged.
                        if (item.bg_img_file_type != bg_img_file_type.file_key_from_server) continue;

                        string fname = item.file_path.Split('\\').Last();
                        // Example: key k1 with file_path x\y\bg.png gives k1_bg.png, which is both
                        // the cache file name and the last part of the download address.
                        string dname = item.bg_img_file_key + "_" + fname;

                        string filePathLocal = Path.Combine(GlobalInfo.dir_cache_assets, dname);

                        // The path is switched to the cache location before the existence check,
                        // so items that are already cached are also repointed.
                        item.file_path = filePathLocal;

                        if (File.Exists(filePathLocal)) continue;

                        curl_get("http://localhost:12569/upld/" + dname, filePathLocal);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// 加载网络默认资源
        /// </summary>
        internal static async Task<bool> LoadAllResourceAsync(List<do_event_info> pages_in_solu)
        {
            string msg = "";
            try
            {
                var tmplst = pages_in_solu;

                if (tmplst.Any())
                {
                    foreach (var item in tmplst.Distinct())
                    {
                        var pinfo = item.do_event_param;
                        // Same flow as the page overload, but keyed on the event's parameter
                        // object; events with no parameter object or no key are skipped.
                        if (pinfo == null || string.IsNullOrWhiteSpace(pinfo.val_img_path_key)) continue;

                        if (pinfo.val_img_source_type != bg_img_file_type.file_key_from_server) continue;

                        string fname = pinfo.val_img_path.Split('\\').Last();
                        string dname = pinfo.val_img_path_key + "_" + fname;

                        string filePathLocal = Path.Combine(GlobalInfo.dir_cache_assets, dname);

                        // Rewrites the parameter's image path in place to the cached file.
                        pinfo.val_img_path = filePathLocal;

                        if (File.Exists(filePathLocal)) continue;

                        curl_get("http://localhost:12569/upld/" + dname, filePathLocal);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Returns true only if curl exits with code 0 within timeoutSec seconds, the temporary
        /// file is non-empty, and StaticTool.Try_Move_To succeeds.
        /// </summary>
        internal static bool curl_get(string url, string path_local, int timeoutSec = 60, int connectTimeoutSec = 10)
        {
            // 1. 创建临时下载文件
            string tempFile = AppDomain.CurrentDomain.BaseDirectory + @"cache\" + Guid.NewGuid().ToString() + ".tmp";
            try
            {
                // 2. 确保目录、并清理旧文件
                FileNameHelper.CheckDir(path_local);
                // The old target is asked to be removed before downloading, so a failed download
                // does not leave a stale file at path_local.
                StaticTool.Try_Delete(path_local, 3, 500);
                FileNameHelper.CheckDir(tempFile);

                // 3. 参数兜底（避免超时时间不合理）
                if (connectTimeoutSec < 1) connectTimeoutSec = 10;
                // Example: timeoutSec 5 with connectTimeoutSec 0 becomes a 10 s connect limit and
                // a 10 s overall limit, because the overall limit may not be shorter than the
                // connect limit.
                if (timeoutSec < connectTimeoutSec) timeoutSec = connectTimeoutSec;

                // 4. 构建curl命令（核心优化：
                // -f：失败时返回非0退出码（如404、超时）
                // -s：静默模式（隐藏进度条，但保留错误信息）
                // --connect-timeout：连接超时（秒）
                // --max-time：整体超时（秒）
                // -o：输出到临时文件
                // -sS：静默时仍显示错误
                var startInfo = new ProcessStartInfo
                {
                    FileName = AppDomain.CurrentDomain.BaseDirectory + @"tool\curl\curl.exe",
                    Arguments = $" -f -sS --connect-timeout {connectTimeoutSec} --max-time {timeoutSec} -o \"{tempFile}\" \"{Uri.EscapeUriString(url)}\"",
                    RedirectStandardOutput = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                // 5. 启动进程（核心：添加超时等待，避免死等）
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardOutput = false;
                startInfo.RedirectStandardError = false;

                var process = new Process { StartInfo = startInfo };

                process.OutputDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        Loger.info(e.Data); // 输出标准日志
                    }
                };
                process.Start();
                // 关键：等待进程退出，避免死等
                bool exited = process.WaitForExit(1000 * timeoutSec);

                // A process still running after the wait, or any non-zero exit such as an HTTP
                // error under -f, counts as a failure, and nothing is moved to the target.
                if (!exited || process.ExitCode != 0)
                {
                    Loger.error($"curl 下载失败，退出码：{(exited ? process.ExitCode.ToString() : "超时未退出")}，url：{url}");
                    return false;
                }

                // 6. 校验临时文件是否有效（避免下载空文件）
                bool isFileValid = File.Exists(tempFile) && new FileInfo(tempFile).Length > 0;
                if (!isFileValid)
                {
                    return false;
                }

                // 7. 移动文件到目标路径（避免下载中断产生半成品）
                return StaticTool.Try_Move_To(tempFile, path_local);
            }
            catch (Exception ex)
            {
                // Any exception yields false; the finally block still runs afterwards.
                Loger.error(ex);
                return false;
            }
            finally
            {
                // 8. 确保清理临时文件（无论成功失败）
                StaticTool.Try_Delete(tempFile);
            }
        }


        
    }
}
