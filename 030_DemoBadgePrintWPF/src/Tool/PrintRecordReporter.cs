/*
 * Reports a print task's details to a record service over TCP as one newline-terminated JSON
 * object, and offers a ping-based connection test. ReportAsync filters the call and queues Report
 * on the thread pool; Report connects with a time limit, writes the JSON from BuildJson and logs a
 * single reply. ServiceHost, ServicePort and IsEnabled are shared static settings read on each
 * call, so changes apply to the next report or test. Errors are logged or turned into false rather
 * than thrown to the caller.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Demo.BadgePrint.WPF.Pages;

namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// 打印记录回调类（Tool工程Socket通讯）
    /// 用于任务状态变更时上报给记录服务
    /// </summary>
    public static class PrintRecordReporter
    {
        /// <summary>
        /// 远程服务主机地址
        /// </summary>
        public static string ServiceHost { get; set; } = "localhost";

        /// <summary>
        /// 远程服务端口
        /// </summary>
        public static int ServicePort { get; set; } = 18080;

        /// <summary>
        /// 是否启用回调
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        /// <summary>
        /// 异步回调
        /// </summary>
        public static void ReportAsync(ImportPrtTaskInfo task, int newStatus)
        {
            // A disabled reporter or a null task returns without logging anything.
            if (!IsEnabled || task == null)
                return;

            // 仅在状态为1或2时回调
            if (newStatus != 1 && newStatus != 2)
                return;

            // The send runs on a thread-pool task that is neither returned nor awaited, so the
            // caller never blocks and cannot see the result; this catch is a backstop, since
            // Report catches its own exceptions.
            Task.Run(() =>
            {
                try
                {
                    Report(task, newStatus);
                }
                catch (Exception ex)
                {
                    LogerUv.error("[PrintRecordReporter] 上报失败: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// 执行回调
        /// </summary>
        private static void Report(ImportPrtTaskInfo task, int newStatus)
        {
            try
            {
                LogerUv.info($"[TRACE-MIX][AUTO][ReportSend] guid={task.guid}, order={task.device_order_id}, task={task.device_task_id}, status={newStatus}, hole={task.mergeresult_holeid}, unique={task.mergeresult_uniquecode}, imgPrt={task.imgpath_prt}, imgUrl={task.imgpath_url}");

                using (var client = new TcpClient())
                {
                    // 设置连接超时（5秒）
                    var connectTask = client.BeginConnect(ServiceHost, ServicePort, null, null);
                    // BeginConnect with WaitOne caps the connect at 5 seconds; on timeout the
                    // method returns and the using block closes the client.
                    bool connectSuccess = connectTask.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5));

                    if (!connectSuccess)
                    {
                        LogerUv.error("[PrintRecordReporter] 连接超时");
                        return;
                    }

                    // EndConnect finishes the attempt and throws if the connection failed, which
                    // the catch below logs.
                    client.EndConnect(connectTask);

                    using (var stream = client.GetStream())
                    {
                        // 设置读写超时
                        stream.ReadTimeout = 10000;
                        stream.WriteTimeout = 10000;

                        // 构建JSON请求
                        string json = BuildJson(task, newStatus);
                        // One request is one JSON object followed by a newline.
                        byte[] requestData = Encoding.UTF8.GetBytes(json + "\n");

                        // 发送请求
                        stream.Write(requestData, 0, requestData.Length);
                        stream.Flush();

                        // 读取响应
                        byte[] buffer = new byte[4096];
                        // One Read of up to 4096 bytes is taken as the whole reply; the reply is
                        // only logged, never checked.
                        int bytesRead = stream.Read(buffer, 0, buffer.Length);

                        // Zero bytes means the peer closed without replying, and that case logs
                        // nothing.
                        if (bytesRead > 0)
                        {
                            string response = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                            LogerUv.info($"[PrintRecordReporter] 上报成功: {task.guid}, 状态: {newStatus}, 响应: {response.Trim()}");
                            LogerUv.info($"[TRACE-MIX][AUTO][ReportAck] guid={task.guid}, order={task.device_order_id}, task={task.device_task_id}, status={newStatus}, response={response.Trim()}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("[PrintRecordReporter] 上报异常: " + ex.Message);
            }
        }

        /// <summary>
        /// 构建上报用的JSON
        /// </summary>
        private static string BuildJson(ImportPrtTaskInfo task, int newStatus)
        {
            // Strings pass through EscapeJson with null mapped to empty, status and location
            // values are written unquoted, and times go through FormatDateTime; status 2 gives
            // {"type":"report","data":{"guid":"…","status":2,…}}.
            var sb = new StringBuilder();
            sb.Append("{");
            sb.Append("\"type\":\"report\",");

            sb.Append("\"data\":{");
            sb.Append($"\"guid\":\"{EscapeJson(task.guid ?? "")}\",");
            sb.Append($"\"device_order_id\":\"{EscapeJson(task.device_order_id ?? "")}\",");
            sb.Append($"\"device_task_id\":\"{EscapeJson(task.device_task_id ?? "")}\",");
            sb.Append($"\"status\":{newStatus},");
            sb.Append($"\"imgpath\":\"{EscapeJson(task.imgpath ?? "")}\",");
            sb.Append($"\"imgpath_prt\":\"{EscapeJson(task.imgpath_prt ?? "")}\",");
            sb.Append($"\"imgpath_url\":\"{EscapeJson(task.imgpath_url ?? "")}\",");
            sb.Append($"\"mergeresult_holeid\":\"{EscapeJson(task.mergeresult_holeid ?? "")}\",");
            sb.Append($"\"mergeresult_uniquecode\":\"{EscapeJson(task.mergeresult_uniquecode ?? "")}\",");
            sb.Append($"\"mergeresult_uniqueurl\":\"{EscapeJson(task.mergeresult_uniqueurl ?? "")}\",");
            sb.Append($"\"mergeresult_loc_x\":{task.mergeresult_loc_x},");
            sb.Append($"\"mergeresult_loc_y\":{task.mergeresult_loc_y},");
            sb.Append($"\"mergeresult_loc_w\":{task.mergeresult_loc_w},");
            sb.Append($"\"mergeresult_loc_h\":{task.mergeresult_loc_h},");
            sb.Append($"\"mergeresult_usb\":\"{EscapeJson(task.mergeresult_usb ?? "")}\",");
            // nfcurl is always sent empty; no task field is read for it.
            sb.Append($"\"nfcurl\":\"{EscapeJson("")}\",");
            sb.Append($"\"remark\":\"{EscapeJson(task.remark ?? "")}\",");
            sb.Append($"\"import_time\":\"{FormatDateTime(task.import_time)}\",");
            sb.Append($"\"merge_time\":\"{FormatDateTime(task.merge_time)}\",");
            sb.Append($"\"upload_time\":\"{FormatDateTime(task.upload_time)}\"");
            sb.Append("}");

            sb.Append("}");

            return sb.ToString();
        }

        /// <summary>
        /// 格式化DateTime为字符串（兼容不同类型）
        /// </summary>
        private static string FormatDateTime(object dt)
        {
            // Taking object lets one helper serve differently typed time fields; a DateTime?
            // without a value arrives boxed as null and becomes an empty string.
            if (dt == null)
                return "";

            if (dt is DateTime)
            {
                // HH is the 24-hour clock, so half past two in the afternoon prints as 14:30:00.
                return ((DateTime)dt).ToString("yyyy-MM-dd HH:mm:ss");
            }

            // 其他类型直接ToString
            return dt.ToString();
        }

        /// <summary>
        /// JSON字符串转义
        /// </summary>
        private static string EscapeJson(string str)
        {
            if (string.IsNullOrEmpty(str))
                return "";

            // Backslash is replaced first so the backslashes added for quotes and control
            // characters are not doubled again; a"b becomes a\"b and a tab becomes \t.
            return str
                .Replace("\\", "\\\\")
                .Replace("\"", "\\\"")
                .Replace("\n", "\\n")
                .Replace("\r", "\\r")
                .Replace("\t", "\\t");
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        public static bool TestConnection()
        {
            try
            {
                using (var client = new TcpClient())
                {
                    var connectTask = client.BeginConnect(ServiceHost, ServicePort, null, null);
                    // Same bounded connect as Report, with a 3-second cap here and 5-second stream
                    // timeouts.
                    bool success = connectTask.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(3));

                    if (!success)
                        return false;

                    client.EndConnect(connectTask);

                    using (var stream = client.GetStream())
                    {
                        stream.ReadTimeout = 5000;
                        stream.WriteTimeout = 5000;

                        // 发送ping命令
                        byte[] pingData = Encoding.UTF8.GetBytes("{\"type\":\"ping\"}\n");
                        stream.Write(pingData, 0, pingData.Length);
                        stream.Flush();

                        // 读取pong响应
                        byte[] buffer = new byte[1024];
                        int bytesRead = stream.Read(buffer, 0, buffer.Length);

                        // Any non-empty reply counts as success; its text is not compared with a
                        // pong.
                        return bytesRead > 0;
                    }
                }
            }
            catch
            {
                // Refused connections, read timeouts and any other error all yield false.
                return false;
            }
        }
    }
}
