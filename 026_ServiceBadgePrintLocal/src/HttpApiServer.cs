/*
 * Runs a small HTTP server on HttpListener that takes print-record reports as JSON, stores them
 * through PrintRecordDatabase, and offers list, statistics, clear, ping, file-registration and
 * file-download endpoints. Start first binds every interface and drops back to localhost when that
 * fails. A background thread accepts each request and passes it to a thread-pool task, where
 * ProcessRequest routes on the lower-cased path. File downloads go to HandleFileServe, which
 * writes raw bytes; every other route returns an ApiResponse that SendResponse writes as JSON.
 * Registration and serving share a static key-to-path map behind a lock, so registered keys
 * outlive Stop and Start within the process.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Service.BadgePrint.Local
{
    /// <summary>
    /// HTTP API 服务器（局域网监听）
    /// </summary>
    public class HttpApiServer
    {
        // ==================== 字段 ====================
        private HttpListener _listener;
        private Thread _listenerThread;
        /// <summary>
        /// Read by ListenLoop on the listener thread and cleared by Stop before the listener is
        /// closed, so the loop's while condition ends.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// True only when the wildcard prefix bound successfully; HandleFileRegister uses it to
        /// pick the host placed in returned URLs.
        /// </summary>
        private bool _isLanAccessible;
        private int _port;
        private readonly JavaScriptSerializer _serializer = new JavaScriptSerializer();

        // 文件路径映射表（fileKey → 绝对路径）
        private static readonly System.Collections.Generic.Dictionary<string, string> _fileMap =
            new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Needed because requests run concurrently on thread-pool tasks, and registration, serving
        /// and the count property all touch the same dictionary.
        /// </summary>
        private static readonly object _fileMapLock = new object();

        // ==================== 事件 ====================
        public event Action<PrintRecordModel> OnRecordReceived;
        /// <summary>
        /// Handlers get text already prefixed by Log and run on whichever listener or worker thread
        /// raised it.
        /// </summary>
        public event Action<string> OnLog;

        // ==================== 属性 ====================
        public int Port => _port;
        public bool IsRunning => _isRunning;
        public bool IsLanAccessible => _isLanAccessible;

        // ==================== 启动/停止 ====================

        public bool Start(int port)
        {
            // A running server is stopped first so its port prefix is released before the new
            // listener tries to bind it.
            if (_isRunning)
                Stop();

            _port = port;

            // 第1步：尝试监听所有网卡（需要管理员权限或已配置 urlacl）
            try
            {
                _listener = new HttpListener();
                // The "+" prefix matches any host name on the port; on Windows binding it normally
                // needs admin rights or a URL reservation, otherwise Start throws and control
                // falls to the localhost attempt.
                _listener.Prefixes.Add($"http://+:{port}/");
                _listener.Start();

                _isRunning = true;
                _isLanAccessible = true;

                // A background thread does not keep the process alive after the main window exits.
                _listenerThread = new Thread(ListenLoop) { IsBackground = true };
                _listenerThread.Start();

                // Used only for the log message; the listener itself is bound to every interface.
                string lanIp = GetLanIp();
                Log($"HTTP文件服务已启动（局域网模式），端口: {port}，局域网地址: http://{lanIp}:{port}/");
                return true;
            }
            catch
            {
                // 监听所有网卡失败（可能权限不足），降级到 localhost
                try { _listener?.Close(); } catch { }
            }

            // 第2步：降级方案——只监听 localhost（普通权限可用，但PDA无法访问文件服务）
            try
            {
                // A fresh listener is needed here because the failed one was closed in the catch
                // above.
                _listener = new HttpListener();
                _listener.Prefixes.Add($"http://localhost:{port}/");
                _listener.Start();

                _isRunning = true;
                // In this mode other machines cannot reach the server, so registered file URLs use
                // localhost.
                _isLanAccessible = false;

                _listenerThread = new Thread(ListenLoop) { IsBackground = true };
                _listenerThread.Start();

                Log($"HTTP文件服务已启动（仅本机模式），端口: {port}");
                Log($"提示：如需局域网访问，请以管理员权限运行，或执行：netsh http add urlacl url=http://+:{port}/ user=Everyone");
                return true;
            }
            catch (Exception ex)
            {
                // Reached only when both the wildcard and the localhost bindings failed, for
                // example because another process already holds the port.
                Log("启动HTTP服务失败: " + ex.Message);
                _isRunning = false;
                return false;
            }
        }

        public void Stop()
        {
            // Clearing the flag first means that, once Stop below unblocks GetContext with an
            // HttpListenerException, the loop exits instead of waiting again.
            _isRunning = false;
            try
            {
                _listener?.Stop();
                _listener?.Close();
            }
            catch { }
            _listener = null;
            Log("HTTP服务已停止");
        }

        // ==================== 监听循环 ====================

        private void ListenLoop()
        {
            while (_isRunning)
            {
                try
                {
                    // GetContext blocks until a request arrives; each context goes to the thread
                    // pool so a slow handler never delays accepting the next request, and the task
                    // is not awaited because ProcessRequest catches its own errors.
                    var context = _listener.GetContext();
                    Task.Run(() => ProcessRequest(context));
                }
                catch (HttpListenerException)
                {
                    // 监听器关闭，正常退出
                    break;
                }
                catch (Exception ex)
                {
                    // Any other error is logged and the loop goes on to wait for the next request.
                    Log("监听循环错误: " + ex.Message);
                }
            }
        }

        private void ProcessRequest(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;

            try
            {
                // 设置CORS和策略头部
                response.Headers.Add("Access-Control-Allow-Origin", "*");
                // The CORS headers are added before any routing so preflight replies, JSON replies
                // and error replies all carry them.
                response.Headers.Add("Access-Control-Allow-Methods", "GET, POST, OPTIONS");
                response.Headers.Add("Access-Control-Allow-Headers", "Content-Type");

                // 处理OPTIONS预检请求
                if (request.HttpMethod == "OPTIONS")
                {
                    // Preflight requests get an empty 200 and never reach a handler.
                    response.StatusCode = 200;
                    response.Close();
                    return;
                }

                var path = request.Url.AbsolutePath;
                // Routing compares the lower-cased path, but the file key below is cut from the
                // original path because dictionary lookup is case-sensitive; for "/Files/ab12.PNG"
                // the key is "ab12.PNG", and a bare "/files/" fails the length check and falls
                // through to the API switch.
                var lowerPath = path.ToLower();

                // ===== 文件服务路由（特殊处理，返回图片不是JSON） =====
                if (lowerPath.StartsWith("/files/") && lowerPath.Length > 7)
                {
                    string fileKey = path.Substring(7); // 去掉 "/files/" 前缀
                    HandleFileServe(context, fileKey);
                    return;
                }

                // Only API calls are logged; file downloads return above without logging.
                Log($"收到请求: {request.HttpMethod} {path}");

                ApiResponse result;

                // AbsolutePath excludes the query string, so "/api/list?limit=5" matches, but a
                // trailing slash such as "/api/ping/" does not and ends in the default branch.
                switch (lowerPath)
                {
                    case "/api/report":
                        result = HandleReport(request);
                        break;
                    case "/api/list":
                        result = HandleList(request);
                        break;
                    case "/api/stats":
                        result = HandleStats();
                        break;
                    case "/api/clear":
                        result = HandleClear(request);
                        break;
                    case "/api/ping":
                        result = ApiResponse.Success("pong");
                        break;
                    case "/api/file/register":
                        result = HandleFileRegister(request);
                        break;
                    default:
                        // The 404 is carried inside the JSON body; SendResponse never sets
                        // StatusCode, so the HTTP status stays at its default of 200.
                        result = ApiResponse.Error("未知接口", 404);
                        break;
                }

                SendResponse(response, result);
            }
            catch (Exception ex)
            {
                Log("处理请求错误: " + ex.Message);
                // Handler exceptions become an error reply carrying the exception message.
                SendResponse(response, ApiResponse.Error(ex.Message));
            }
        }

        // ==================== 接口处理 ====================

        /// <summary>
        /// POST /api/report - 接收单条数据上报
        /// </summary>
        private ApiResponse HandleReport(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                return ApiResponse.Error("请使用POST方法");
            }

            string body;
            // The body is decoded with the encoding the request declares.
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            if (string.IsNullOrWhiteSpace(body))
            {
                return ApiResponse.Error("请求体为空");
            }

            Log($"收到上报数据: {body}");

            try
            {
                // 解析多种格式的JSON
                var singleRequest = _serializer.Deserialize<PrintRecordRequest>(body);

                // A guid is required; a body that parses but lacks one is rejected without
                // touching the database.
                if (singleRequest != null && !string.IsNullOrWhiteSpace(singleRequest.guid))
                {
                    // An unparsable or empty import_time becomes DateTime.MinValue, while
                    // merge_time and upload_time become null; CreateTime and UpdateTime are set to
                    // now on every report, whether the database inserts or updates.
                    var model = new PrintRecordModel
                    {
                        Guid = singleRequest.guid,
                        DeviceOrderId = singleRequest.device_order_id,
                        DeviceTaskId = singleRequest.device_task_id,
                        Status = singleRequest.status,
                        ImgPath = singleRequest.imgpath,
                        ImgPathPrt = singleRequest.imgpath_prt,
                        ImgPathUrl = singleRequest.imgpath_url,
                        MergeResultHoleId = singleRequest.mergeresult_holeid,
                        MergeResultUniqueCode = singleRequest.mergeresult_uniquecode,
                        MergeResultUniqueUrl = singleRequest.mergeresult_uniqueurl,
                        MergeResultLocX = singleRequest.mergeresult_loc_x,
                        MergeResultLocY = singleRequest.mergeresult_loc_y,
                        MergeResultLocW = singleRequest.mergeresult_loc_w,
                        MergeResultLocH = singleRequest.mergeresult_loc_h,
                        MergeResultUsb = singleRequest.mergeresult_usb,
                        Remark = singleRequest.remark,
                        ImportTime = ParseDateTime(singleRequest.import_time),
                        MergeTime = ParseNullableDateTime(singleRequest.merge_time),
                        UploadTime = ParseNullableDateTime(singleRequest.upload_time),
                        CreateTime = DateTime.Now,
                        UpdateTime = DateTime.Now
                    };

                    // On failure the database's error text is returned and OnRecordReceived is not
                    // raised.
                    if (!PrintRecordDatabase.InsertOrUpdate(model, out string err))
                    {
                        return ApiResponse.Error($"保存失败: {err}");
                    }

                    // Raised on the worker thread, and only after the record has been saved.
                    OnRecordReceived?.Invoke(model);
                    Log($"成功保存记录: {model.Guid}, 状态: {model.StatusText}");

                    return ApiResponse.Success("上报成功");
                }
                else
                {
                    return ApiResponse.Error("数据格式错误或GUID为空");
                }
            }
            catch (Exception ex)
            {
                // Covers malformed JSON and values that cannot convert to the request's member
                // types.
                return ApiResponse.Error($"解析数据失败: {ex.Message}");
            }
        }

        /// <summary>
        /// GET /api/list - 获取打印记录列表
        /// </summary>
        private ApiResponse HandleList(HttpListenerRequest request)
        {
            int? status = null;
            // Without parameters the list is unfiltered and capped at 1000; "?status=2&limit=50"
            // gives status 2 and limit 50, while non-numeric values are ignored and zero or
            // negative numbers are passed through unchanged.
            int limit = 1000;

            // 解析参数
            string statusStr = request.QueryString["status"];
            if (!string.IsNullOrEmpty(statusStr) && int.TryParse(statusStr, out int parsedStatus))
            {
                status = parsedStatus;
            }

            string limitStr = request.QueryString["limit"];
            if (!string.IsNullOrEmpty(limitStr) && int.TryParse(limitStr, out int parsedLimit))
            {
                limit = parsedLimit;
            }

            var records = PrintRecordDatabase.LoadAll(status, limit);

            return ApiResponse.Success("success", records);
        }

        /// <summary>
        /// GET /api/stats - 获取统计信息
        /// </summary>
        private ApiResponse HandleStats()
        {
            var stats = PrintRecordDatabase.GetStatistics();

            // The anonymous object serializes with the lower-case names total, printing and
            // completed.
            var data = new
            {
                total = stats.Total,
                printing = stats.Printing,
                completed = stats.Completed
            };

            return ApiResponse.Success("success", data);
        }

        /// <summary>
        /// True for a request from this machine that no web page sent (a page's request carries an
        /// http(s) Origin).
        /// </summary>
        private static bool IsLocalNotWebPage(HttpListenerRequest request)
        {
            string origin = request.Headers["Origin"];
            bool fromWebPage = origin != null
                && (origin.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    || origin.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
            // IsLocal is true when the request arrives from this computer.
            return request.IsLocal && !fromWebPage;
        }

        /// <summary>
        /// POST /api/clear - 清空所有记录
        /// </summary>
        private ApiResponse HandleClear(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                return ApiResponse.Error("请使用POST方法");
            }

            // Both conditions are required: the caller must be on this machine and must not be a
            // web page.
            if (!IsLocalNotWebPage(request))
            {
                return ApiResponse.Error("仅允许本机清空记录", 403);
            }

            if (PrintRecordDatabase.ClearAll(out string err))
            {
                return ApiResponse.Success("清空成功");
            }
            return ApiResponse.Error($"清空失败: {err}");
        }

        /// <summary>
        /// POST /api/file/register - 注册本地文件路径到HTTP文件服务
        /// 客户端发送 { "path": "d:\\aaa\\idphoto.png" }，返回 { "url": "http://IP:port/files/uuid.png" }
        /// </summary>
        private ApiResponse HandleFileRegister(HttpListenerRequest request)
        {
            if (request.HttpMethod != "POST")
            {
                return ApiResponse.Error("请使用POST方法");
            }

            string body;
            using (var reader = new StreamReader(request.InputStream, request.ContentEncoding))
            {
                body = reader.ReadToEnd();
            }

            if (string.IsNullOrWhiteSpace(body))
            {
                return ApiResponse.Error("请求体为空");
            }

            try
            {
                // Deserializing into a dictionary lets only the "path" member be checked; a
                // non-string value such as a number turns into null through the cast below and is
                // reported as an empty path.
                var jsonObj = _serializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(body);
                if (jsonObj == null || !jsonObj.ContainsKey("path"))
                {
                    return ApiResponse.Error("缺少 path 参数");
                }

                string filePath = jsonObj["path"] as string;
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    return ApiResponse.Error("path 参数为空");
                }

                // The origin check comes after body parsing, so a missing or empty path is
                // reported before the local-only refusal.
                if (!IsLocalNotWebPage(request))
                {
                    return ApiResponse.Error("仅允许本机注册文件", 403);
                }

                if (!File.Exists(filePath))
                {
                    return ApiResponse.Error($"文件不存在: {filePath}");
                }

                string ext = Path.GetExtension(filePath);
                // The key is 32 lowercase hex digits plus the original extension, so
                // "d:\aaa\idphoto.png" maps to a key of the form "<hex>.png", which also drives
                // the MIME type when served.
                string fileKey = Guid.NewGuid().ToString("N") + ext;

                lock (_fileMapLock)
                {
                    // Each call makes a new key, so the same file registered twice gets two keys
                    // pointing to one path.
                    _fileMap[fileKey] = filePath;
                }

                // In localhost mode the returned URL works only on this machine.
                string host = _isLanAccessible ? GetLanIp() : "localhost";
                string url = $"http://{host}:{_port}/files/{fileKey}";

                Log($"文件已注册: {fileKey} -> {filePath}");
                return ApiResponse.Success("success", new { url = url, key = fileKey });
            }
            catch (Exception ex)
            {
                return ApiResponse.Error($"注册文件失败: {ex.Message}");
            }
        }

        /// <summary>
        /// GET /files/uuid.ext - 文件资源服务（特殊处理，不返回JSON）
        /// </summary>
        private void HandleFileServe(HttpListenerContext context, string fileKey)
        {
            var response = context.Response;
            try
            {
                response.Headers.Add("Access-Control-Allow-Origin", "*");

                string filePath;
                lock (_fileMapLock)
                {
                    // Only the lookup is under the lock; the disk check and file read below run
                    // without holding it.
                    if (!_fileMap.TryGetValue(fileKey, out filePath))
                    {
                        response.StatusCode = 404;
                        byte[] notFoundBuf = Encoding.UTF8.GetBytes("File not found");
                        response.ContentLength64 = notFoundBuf.Length;
                        response.OutputStream.Write(notFoundBuf, 0, notFoundBuf.Length);
                        return;
                    }
                }

                if (!File.Exists(filePath))
                {
                    response.StatusCode = 404;
                    byte[] notFoundBuf = Encoding.UTF8.GetBytes("File has been deleted");
                    response.ContentLength64 = notFoundBuf.Length;
                    response.OutputStream.Write(notFoundBuf, 0, notFoundBuf.Length);
                    // The stale key is removed, so later requests for it get "File not found"
                    // instead.
                    lock (_fileMapLock) { _fileMap.Remove(fileKey); }
                    return;
                }

                // Lower-casing lets ".PNG" and ".png" map to the same content type.
                string ext = Path.GetExtension(filePath).ToLower();
                string contentType = GetMimeType(ext);
                response.ContentType = contentType;

                // The whole file is read into memory and sent with an exact content length.
                byte[] fileBuf = File.ReadAllBytes(filePath);
                response.ContentLength64 = fileBuf.Length;
                response.OutputStream.Write(fileBuf, 0, fileBuf.Length);
            }
            catch (Exception ex)
            {
                Log("文件服务错误: " + ex.Message);
                // Setting the status can throw once headers have been sent, so that failure is
                // ignored.
                try { response.StatusCode = 500; } catch { }
            }
            finally
            {
                // The response is always closed, including after a 404 return or an error.
                try { response.Close(); } catch { }
            }
        }

        /// <summary>
        /// 获取本机局域网IP
        /// </summary>
        public static string GetLanIp()
        {
            try
            {
                // The first IPv4 address that is not loopback is returned, in the order DNS lists
                // them, so with several adapters the result is whichever comes first.
                var host = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                        && !System.Net.IPAddress.IsLoopback(ip))
                    {
                        return ip.ToString();
                    }
                }
            }
            catch { }
            // Used when no such address exists or the lookup throws.
            return "localhost";
        }

        /// <summary>
        /// 根据扩展名获取MIME类型
        /// </summary>
        private static string GetMimeType(string ext)
        {
            // Any extension not listed is served as a generic binary stream.
            switch (ext)
            {
                case ".png": return "image/png";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".webp": return "image/webp";
                case ".tif": case ".tiff": return "image/tiff";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }

        /// <summary>
        /// 获取已注册文件数量
        /// </summary>
        public int RegisteredFileCount
        {
            // Counts every key in the shared map, including keys whose files have been deleted but
            // not yet requested.
            get { lock (_fileMapLock) { return _fileMap.Count; } }
        }

        private void SendResponse(HttpListenerResponse response, ApiResponse apiResponse)
        {
            try
            {
                response.ContentType = "application/json; charset=utf-8";
                string json = _serializer.Serialize(apiResponse);
                byte[] buffer = Encoding.UTF8.GetBytes(json);
                response.ContentLength64 = buffer.Length;
                response.OutputStream.Write(buffer, 0, buffer.Length);
            }
            finally
            {
                // The response is closed even when serialization or writing throws; that exception
                // still reaches the caller.
                response.Close();
            }
        }

        private void Log(string message)
        {
            // Every message gets an hour:minute:second prefix before reaching subscribers.
            OnLog?.Invoke($"[{DateTime.Now:HH:mm:ss}] {message}");
        }

        private static DateTime ParseDateTime(string str)
        {
            if (string.IsNullOrWhiteSpace(str))
                return DateTime.MinValue;

            // TryParse uses the current culture, so the same text can parse differently on
            // machines with different regional settings.
            if (DateTime.TryParse(str, out DateTime result))
                return result;

            return DateTime.MinValue;
        }

        private static DateTime? ParseNullableDateTime(string str)
        {
            // Unlike ParseDateTime, empty or unparsable text yields null rather than
            // DateTime.MinValue.
            if (string.IsNullOrWhiteSpace(str))
                return null;

            if (DateTime.TryParse(str, out DateTime result))
                return result;

            return null;
        }
    }
}
