/*
 * Static helpers that run two blocking jobs and report the outcome as a bool instead of throwing.
 * One muxes a video file with a separate audio track through a bundled ffmpeg executable, and the
 * other downloads a URL to a local file over HTTP. Each checks its inputs first and logs progress
 * and failures through Loger. Each turns any exception into a false return, so callers only test
 * the result. Both block the calling thread until the process or transfer finishes.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Tool2
{
    /// <summary>
    /// 管理工具类
    /// </summary>
    class AdminTool
    {
        
        
        /// <summary>
        /// 合并视频和音频
        /// </summary>
        /// <param name="fileVideo">视频文件路径</param>
        /// <param name="fileAudio">音频文件路径</param>
        /// <param name="outputFile">输出文件路径</param>
        /// <returns>是否成功</returns>
        public static bool DoMergeVideoAndAudio(string fileVideo, string fileAudio, int secAll, string outputFile)
        {
            // Any exception from the file checks or from starting the process is logged and mapped
            // to false, the same as the early-return failures below.
            try
            {
                Loger.info("开始合并视频和音频");
                Loger.info($"视频文件: {fileVideo}");
                Loger.info($"音频文件: {fileAudio}");
                
                // Both inputs are checked before the command is built, so a missing file is
                // reported by name rather than as a generic process failure.
                if (!File.Exists(fileVideo))
                {
                    Loger.error($"视频文件不存在: {fileVideo}");
                    return false;
                }
                if (!File.Exists(fileAudio))
                {
                    Loger.error($"音频文件不存在: {fileAudio}");
                    return false;
                }

                // 使用ffmpeg合并音视频的参数
                // -c:v copy 表示视频直接复制，不重新编码
                // -c:a aac 表示音频转换为AAC格式
                // -map 0:v:0 表示使用第一个输入的第一个视频流
                // -map 1:a:0 表示使用第二个输入的第一个音频流
                // -y 表示覆盖输出文件
                var args = $"-i \"{fileVideo}\" -i \"{fileAudio}\" -c:v copy -c:a aac -map 0:v:0 -map 1:a:0 -y   -t {secAll}  \"{outputFile}\"";
                // The relative path climbs out of vmerge, so it resolves to
                // <base>api\img2vd\ffmpeg.exe. -t {secAll} sits just before the output name, so it
                // caps the output length: secAll = 30 gives "-t 30" and a result no longer than 30
                // seconds.
                var success = ProcessHelper.CallExe_Hide_LogNone(AppDomain.CurrentDomain.BaseDirectory + "api\\vmerge\\..\\img2vd\\ffmpeg.exe", args, 120000); // 2分钟超时
                // Only the helper's boolean is checked; the output file is not inspected, so
                // success means the helper reported success.
                if (!success)
                {
                    Loger.info($"视频和音频合并失败");
                    return false;
                }

                
                Loger.info($"视频和音频合并成功: {outputFile}");
                return true;
            }
            catch (Exception ex)
            {
                Loger.error($"视频和音频合并失败: {ex}");
                return false;
            }
        }
        
        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="url">文件下载URL</param>
        /// <param name="file_local">本地保存路径</param>
        /// <returns>是否成功</returns>
        internal static bool DownLoadFile(string url, string file_local)
        {
            // Each failure kind below gets its own log message, and all return false; nothing
            // propagates to the caller.
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    Loger.error("下载URL为空");
                    return false;
                }
                
                if (string.IsNullOrWhiteSpace(file_local))
                {
                    Loger.error("本地文件路径为空");
                    return false;
                }
                
                // 确保目标目录存在
                var directory = Path.GetDirectoryName(file_local);
                // GetDirectoryName gives an empty string for a bare name such as "a.jpg"; no
                // folder is created then, and the file lands relative to the current directory.
                if (!string.IsNullOrWhiteSpace(directory) && !Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                
                Loger.info($"开始下载文件: {url} 到 {file_local}");
                
                using (var httpClient = new HttpClient())
                {
                    httpClient.Timeout = TimeSpan.FromMinutes(10); // 设置10分钟超时
                    
                    // The async calls are waited on with GetResult. ConfigureAwait(false) lets
                    // their continuations run without the calling thread's synchronization
                    // context, so this blocking wait does not need that thread to be free.
                    var response = httpClient.GetAsync(url).ConfigureAwait(false).GetAwaiter().GetResult();
                    // A non-success status such as 404 throws HttpRequestException here, which the
                    // first catch handles.
                    response.EnsureSuccessStatusCode(); // 确保响应成功
                    
                    // The whole body is buffered in memory and then written in one call, replacing
                    // any existing file at file_local.
                    var fileBytes = response.Content.ReadAsByteArrayAsync().ConfigureAwait(false).GetAwaiter().GetResult();
                    File.WriteAllBytes(file_local, fileBytes);
                    
                    // The size is shown in kilobytes with two decimals: 1536 bytes gives 1.50KB.
                    Loger.info($"文件下载成功: {file_local}, 大小: {fileBytes.Length / 1024.0:F2}KB");
                    return true;
                }
            }
            catch (HttpRequestException httpEx)
            {
                Loger.error($"网络请求失败: {httpEx}");
                return false;
            }
            catch (TaskCanceledException timeoutEx)
            {
                // HttpClient reports its 10-minute timeout as a TaskCanceledException, which is
                // why it is logged as a timeout.
                Loger.error($"下载超时: {timeoutEx}");
                return false;
            }
            catch (UnauthorizedAccessException accessEx)
            {
                Loger.error($"文件访问权限不足: {accessEx}");
                return false;
            }
            catch (DirectoryNotFoundException dirEx)
            {
                // DirectoryNotFoundException derives from IOException, so this catch must stay
                // above the IOException one to be reached.
                Loger.error($"目录不存在: {dirEx}");
                return false;
            }
            catch (IOException ioEx)
            {
                Loger.error($"文件IO错误: {ioEx}");
                return false;
            }
            catch (Exception ex)
            {
                Loger.error($"下载文件异常: {ex}");
                return false;
            }
        }
        
        /// <summary>
        /// 测试方法
        /// </summary>
        internal static void test()
        {
        }
    }
}
