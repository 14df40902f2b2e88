/*
 * Registers a local file with an HTTP file service at QueuePrintHelper.LocalFileServerUrl and
 * returns the URL the service assigns to it. Upload checks the path and base address, posts a
 * hand-built JSON body, then scans the reply text for a success code and a url field instead of
 * parsing it. Each failure returns an empty string and sets msg to the reason, so callers test the
 * return value and show msg.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Demo.BadgePrint.WPF.Pages;


namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// 本地文件服务器上传（注册到本地文件服务）
    /// </summary>
    public static class FileUploadLocal
    {
        /// <summary>
        /// 上传文件到本地服务器并获取 URL
        /// </summary>
        public static string Upload(string localFilePath, out string msg)
        {
            // Starts empty so a successful call leaves msg blank.
            msg = "";
            try
            {
                if (string.IsNullOrWhiteSpace(localFilePath))
                {
                    msg = "文件路径为空";
                    return string.Empty;
                }
                if (!File.Exists(localFilePath))
                {
                    msg = "文件不存在: " + localFilePath;
                    return string.Empty;
                }

                // 本地服务地址
                string baseUrl = QueuePrintHelper.LocalFileServerUrl;
                if (string.IsNullOrWhiteSpace(baseUrl))
                {
                    msg = "本地文件服务地址未配置（QueuePrintHelper.LocalFileServerUrl）";
                    return string.Empty;
                }
                string url = baseUrl.TrimEnd('/') + "/api/file/register";
              
                // 路径中的反斜杠需要转义
                string escapedPath = localFilePath.Replace("\\", "\\\\").Replace("\"", "\\\"");
                // The body is built by concatenation, so the escaping above is what keeps it valid
                // JSON: a path C:\a.png is sent as {"path":"C:\\a.png"}.
                string jsonBody = "{\"path\":\"" + escapedPath + "\"}";
                byte[] postData = System.Text.Encoding.UTF8.GetBytes(jsonBody);

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf-8";
                // ContentLength is the UTF-8 byte count, which is larger than the character count
                // when the path holds non-ASCII characters.
                request.ContentLength = postData.Length;
                // Timeout covers getting the request stream and the response; ReadWriteTimeout
                // covers the stream reads and writes.
                request.Timeout = 10000;           // 10秒连接超时
                request.ReadWriteTimeout = 10000;  // 10秒读取超时

                // 写入请求体
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(postData, 0, postData.Length);
                }

                // 读取响应
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    {
                        string responseText = reader.ReadToEnd();

                        // An empty body and a body lacking the exact text "code":0, with no space
                        // after the colon, both fail; only the second is logged.
                        if (string.IsNullOrWhiteSpace(responseText))
                        {
                            msg = "服务端返回空响应";
                            return string.Empty;
                        }

                        // 解析响应 JSON
                        if (!responseText.Contains("\"code\":0"))
                        {
                            msg = "注册文件失败，服务端响应: " + responseText;
                            LogerUv.error("[FileUploadLocal.Upload] " + msg);
                            return string.Empty;
                        }

                        // 提取 url 字段
                        string urlPrefix = "\"url\":\"";
                        int startIndex = responseText.IndexOf(urlPrefix);
                        if (startIndex < 0)
                        {
                            msg = "响应中未找到 url 字段: " + responseText;
                            return string.Empty;
                        }
                        startIndex += urlPrefix.Length;
                        int endIndex = responseText.IndexOf("\"", startIndex);
                        if (endIndex < 0)
                        {
                            msg = "响应格式异常: " + responseText;
                            return string.Empty;
                        }
                        string fileUrl = responseText.Substring(startIndex, endIndex - startIndex);
                        LogerUv.info("[FileUploadLocal.Upload] 文件注册成功: " + localFilePath + " -> " + fileUrl);
                        return fileUrl;
                    }
                }
            }
            catch (WebException webEx)
            {
                // A response here means the server answered with an error status, so its body
                // becomes msg; without one nothing came back, as on a refused connection or a
                // timeout.
                if (webEx.Response != null)
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(webEx.Response.GetResponseStream(), Encoding.UTF8))
                        {
                            msg = "本地文件服务返回错误: " + reader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        // If the error body cannot be read, the exception message is used instead.
                        msg = "本地文件服务连接失败: " + webEx.Message;
                    }
                }
                else
                {
                    msg = "无法连接到本地文件服务(" + QueuePrintHelper.LocalFileServerUrl + "): " + webEx.Message;
                }
                LogerUv.error("[FileUploadLocal.Upload] " + msg);
                return string.Empty;
            }
            catch (Exception ex)
            {
                msg = "本地上传异常: " + ex.Message;
                LogerUv.error("[FileUploadLocal.Upload] " + msg);
                return string.Empty;
            }
        }
    }
}
