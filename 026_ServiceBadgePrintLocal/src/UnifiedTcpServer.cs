/*
 * Runs one TCP port that speaks two protocols: newline-delimited JSON messages and simple HTTP
 * requests. The first bytes a connection sends decide which protocol it gets. A background thread
 * polls the listener and hands each accepted socket to a pool task. That task either routes HTTP
 * requests to file-serving and registration endpoints, or splits the stream into JSON lines and
 * dispatches them by their type field. Report messages are saved through the record database,
 * raised as an event and pushed with a cropped Base64 image to the single allowed subscriber. The
 * subscriber list is shared across tasks under one lock, and registered file keys live in a static
 * map under a second lock.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace Service.BadgePrint.Local
{
    /// <summary>
    /// 统一的 TCP 服务器
    /// 支持三种客户端：订阅客户端(Client)、数据上报客户端(Printer)、订阅显示端(Subscribers)
    /// </summary>
    public class UnifiedTcpServer
    {
        /// <summary>
        /// Created by Start and set to null by Stop. ListenLoop polls it with Pending so the thread
        /// can see _isRunning go false within about 100 ms.
        /// </summary>
        private TcpListener _listener;
        private Thread _listenerThread;
        /// <summary>
        /// Read by ListenLoop and by every HandleClient loop, and clearing it ends both loops on
        /// their next check. A task blocked in Read only sees the change after Read returns or
        /// throws, which Stop forces for subscribers by closing them.
        /// </summary>
        private bool _isRunning;
        /// <summary>
        /// Guards _subscribers. PushToSubscribers, HandleSubscribe, Stop and each HandleClient
        /// cleanup all take it, so pushes to a subscriber stream never interleave with each other.
        /// </summary>
        private readonly object _clientLock = new object();
        /// <summary>
        /// Holds at most one entry, because HandleSubscribe rejects a second subscriber. It acts as
        /// an optional single slot keyed by remote address.
        /// </summary>
        private readonly List<ClientConnection> _subscribers = new List<ClientConnection>();
        /// <summary>
        /// One serializer is shared by all client tasks for both parsing and writing. MaxJsonLength
        /// is raised to 10 MiB so record messages carrying Base64 image text stay within the
        /// allowed length.
        /// </summary>
        private readonly JavaScriptSerializer _serializer = new JavaScriptSerializer { MaxJsonLength = 10 * 1024 * 1024 };
        /// <summary>
        /// Kept so HttpHandleFileRegister can put the listening port into the file URLs it returns.
        /// </summary>
        private int _port;

        /// <summary>
        /// 文件注册表：key=随机文件名（含扩展名），value=服务器本地绝对路径
        /// HTTP /files/{key} endpoint 根据此 key 查找本地文件并返回
        /// </summary>
        private static readonly Dictionary<string, string> _fileMap = new Dictionary<string, string>();
        /// <summary>
        /// Both the map and this lock are static, so all server instances share one registry.
        /// Entries are added only by registration and removed only when a served file is found
        /// missing.
        /// </summary>
        private static readonly object _fileMapLock = new object();

        /// <summary>
        /// All events are raised from pool-thread client tasks, never from the thread that called
        /// Start, so handlers must accept calls from any thread.
        /// </summary>
        public event Action<PrintRecordModel> OnRecordReceived;
        public event Action<string> OnSubscriberConnected;
        public event Action<string> OnSubscriberDisconnected;
        public event Action<string> OnNfcStatusUpdated;
        public event Action<string> OnLog;

        public int Port => _port;
        public bool IsRunning => _isRunning;
        
        /// <summary>
        /// 是否有客户端订阅
        /// </summary>
        public bool HasSubscriber
        {
            get { lock (_clientLock) return _subscribers.Count > 0; }
        }
        
        /// <summary>
        /// 订阅客户端地址（如果有）
        /// </summary>
        public string SubscriberAddress
        {
            // With the one-subscriber rule the first entry is the only one. Returns null when
            // nobody is subscribed.
            get { lock (_clientLock) return _subscribers.Count > 0 ? _subscribers[0].Address : null; }
        }

        /// <summary>
        /// 启动监听
        /// </summary>
        public bool Start(int port)
        {
            // Calling Start on a running instance first closes the subscriber and the listener, so
            // Start can be called again to switch ports.
            if (_isRunning)
                Stop();

            try
            {
                _port = port;
                _listener = new TcpListener(IPAddress.Any, port);
                // TcpListener.Start throws when the port cannot be bound. The catch below reports
                // that through OnLog and a false return instead of rethrowing.
                _listener.Start();
                _isRunning = true;

                // A background thread, so the listener does not keep the process alive once
                // foreground threads end.
                _listenerThread = new Thread(ListenLoop) { IsBackground = true };
                _listenerThread.Start();

                Log($"统一服务已启动，监听端口: {port}");
                return true;
            }
            catch (Exception ex)
            {
                Log($"启动服务失败: {ex.Message}");
                _isRunning = false;
                return false;
            }
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            // The flag is cleared first so ListenLoop exits on its next poll. Closing each
            // subscriber then makes its blocked Read fail, which ends that HandleClient task.
            _isRunning = false;

            lock (_clientLock)
            {
                foreach (var client in _subscribers)
                {
                    client.Close();
                }
                // The list is cleared without raising OnSubscriberDisconnected. The HandleClient
                // cleanup that runs afterwards finds no entry, so that event is not raised at all
                // on Stop.
                _subscribers.Clear();
            }

            // Errors from stopping are ignored, so Stop can run twice or after a failed Start.
            try { _listener?.Stop(); } catch { }
            _listener = null;

            Log("服务已停止");
        }

        /// <summary>
        /// 向所有订阅客户端推送记录
        /// </summary>
        public void PushToSubscribers(PrintRecordModel record)
        {
            // The whole push, image cropping included, runs under the lock. A subscribe or
            // disconnect therefore cannot change the list mid-push, and concurrent pushes run one
            // after another.
            lock (_clientLock)
            {
                // Returns before any image work when nobody is listening.
                if (_subscribers.Count == 0)
                    return;

                Log($"[TRACE-MIX][LOCAL][PushStart] subscribers={_subscribers.Count}, guid={record?.Guid}, order={record?.DeviceOrderId}, task={record?.DeviceTaskId}, status={record?.Status}, hole={record?.MergeResultHoleId}, unique={record?.MergeResultUniqueCode}");

                // 原始路径图裁切：优先用 imgpath_prt，回退到 imgpath（原图路径）
                string imgBase64 = null;
                try
                {
                    // Picks the print image path when set, else the original path, else null. For
                    // example, an empty ImgPathPrt with a set ImgPath yields ImgPath. Any
                    // exception here or in cropping leaves imgBase64 null, and the record is still
                    // pushed without an image.
                    string rawImgPath = !string.IsNullOrEmpty(record.ImgPathPrt) 
                        ? record.ImgPathPrt 
                        : (!string.IsNullOrEmpty(record.ImgPath) ? record.ImgPath : null);
                    if (!string.IsNullOrEmpty(rawImgPath))
                    {
                        // ImageCropHelper receives the chosen path and the merge result location
                        // X, Y, W and H. A null result means the message carries no image text.
                        imgBase64 = ImageCropHelper.CropCompressEncode(
                            rawImgPath,
                            record.MergeResultLocX,
                            record.MergeResultLocY,
                            record.MergeResultLocW,
                            record.MergeResultLocH);
                        if (imgBase64 != null)
                        {
                            Log($"图片已裁切编码: {rawImgPath} (base64长度: {imgBase64.Length})");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log($"图片裁切编码失败: {ex.Message}");
                }

                // The record goes in data and the image travels beside it in img_base64, so the
                // subscriber receives both in one JSON line.
                var msg = new TcpMessage
                {
                    type = "record",
                    data = record,
                    img_base64 = imgBase64
                };

                string json = _serializer.Serialize(msg);
                // The trailing newline is the frame delimiter that HandleClient splits on. JSON
                // escapes newlines inside strings, so each message is always exactly one line.
                byte[] buffer = Encoding.UTF8.GetBytes(json + "\n");

                // Failed clients are collected here and removed after the loop, because removing
                // from _subscribers while enumerating it would throw.
                var disconnected = new List<ClientConnection>();

                foreach (var client in _subscribers)
                {
                    try
                    {
                        // A write error is the only disconnect signal on this path, and the client
                        // is dropped without a retry.
                        client.Stream.Write(buffer, 0, buffer.Length);
                        client.Stream.Flush();
                        Log($"已推送记录到订阅客户端: {client.Address}");
                    }
                    catch
                    {
                        disconnected.Add(client);
                    }
                }

                // Each failed client is closed and reported here. Its own HandleClient cleanup
                // then finds no entry, so the event is not raised a second time.
                foreach (var client in disconnected)
                {
                    _subscribers.Remove(client);
                    client.Close();
                    Log($"订阅客户端已断开: {client.Address}");
                    OnSubscriberDisconnected?.Invoke(client.Address);
                }
            }
        }

        /// <summary>
        /// 监听循环
        /// </summary>
        private void ListenLoop()
        {
            // Polls Pending every 100 ms instead of blocking in AcceptTcpClient, so the loop can
            // re-check _isRunning.
            while (_isRunning)
            {
                try
                {
                    if (!_listener.Pending())
                    {
                        Thread.Sleep(100);
                        continue;
                    }

                    // Accept runs only after Pending reports a waiting connection, so normally
                    // this call returns without blocking.
                    var tcpClient = _listener.AcceptTcpClient();
                    // The remote ip:port string is the connection's identity. Subscriber lookups
                    // and removals compare against it.
                    string clientAddress = ((IPEndPoint)tcpClient.Client.RemoteEndPoint).ToString();

                    Log($"新客户端连接: {clientAddress}");

                    // Each connection runs on the thread pool and is not awaited, so a slow client
                    // cannot stall accepting others.
                    Task.Run(() => HandleClient(tcpClient, clientAddress));
                }
                catch (SocketException)
                {
                    // A SocketException, such as the one raised when the listener is stopped, ends
                    // the loop. Other errors are logged and polling continues.
                    break;
                }
                catch (Exception ex)
                {
                    Log($"监听循环错误: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 处理客户端连接
        /// </summary>
        private void HandleClient(TcpClient tcpClient, string clientAddress)
        {
            NetworkStream stream = null;
            try
            {
                stream = tcpClient.GetStream();
                // A 64 KiB receive buffer. One Read may return several messages, part of a
                // message, or both.
                byte[] buffer = new byte[65536];
                var messageBuffer = new StringBuilder();
                // Only the very first chunk is checked for an HTTP verb. After that the connection
                // is committed to the JSON line protocol.
                bool isFirstRead = true;

                while (_isRunning && tcpClient.Connected)
                {
                    int bytesRead;
                    try { bytesRead = stream.Read(buffer, 0, buffer.Length); }
                    catch { break; }

                    if (bytesRead == 0)
                        break;

                    // Each chunk is decoded on its own, then joined with the partial line carried
                    // over in messageBuffer before splitting.
                    string received = Encoding.UTF8.GetString(buffer, 0, bytesRead);

                    // 检测HTTP请求（浏览器GET/POST）：直接在这里分流，不进入TCP协议解析
                    if (isFirstRead)
                    {
                        isFirstRead = false;
                        if (IsHttpRequest(received))
                        {
                            // HandleHttpRequest closes the stream and client itself. The finally
                            // below still runs, finds no subscriber with this address, and repeats
                            // the close calls inside try blocks.
                            HandleHttpRequest(tcpClient, stream, received, buffer, clientAddress);
                            return; // HTTP请求处理完毕，关闭连接
                        }
                    }

                    messageBuffer.Append(received);

                    string allMessages = messageBuffer.ToString();
                    // Splits on newline and drops empty pieces, so blank lines and a trailing
                    // delimiter produce no messages.
                    string[] messages = allMessages.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    // If the text does not end in a newline, the last piece is incomplete, so it
                    // is kept in messageBuffer for the next Read and dropped from this batch.
                    // Example: "A\nB" dispatches A and keeps B; after "\n" arrives, the buffer
                    // holds "B\n" and B is dispatched.
                    if (!allMessages.EndsWith("\n") && messages.Length > 0)
                    {
                        messageBuffer.Clear();
                        messageBuffer.Append(messages[messages.Length - 1]);
                        var completeMessages = new List<string>(messages);
                        completeMessages.RemoveAt(completeMessages.Count - 1);
                        messages = completeMessages.ToArray();
                    }
                    else
                    {
                        // Text ending in a newline means every piece is complete, so nothing is
                        // carried over.
                        messageBuffer.Clear();
                    }

                    foreach (var message in messages)
                    {
                        string trimmed = message.Trim();
                        if (string.IsNullOrEmpty(trimmed))
                            continue;

                        // Messages from one connection are handled in order on this task. The
                        // return value is ignored, so a failed message does not close the
                        // connection.
                        ProcessMessage(trimmed, tcpClient, stream, clientAddress);
                    }
                }
            }
            catch (Exception ex)
            {
                Log($"处理客户端错误 [{clientAddress}]: {ex.Message}");
            }
            finally
            {
                // Runs on every exit, including a read error or a zero-byte read from the peer. If
                // this connection had subscribed, it is removed and OnSubscriberDisconnected is
                // raised once.
                lock (_clientLock)
                {
                    var client = _subscribers.Find(c => c.Address == clientAddress);
                    if (client != null)
                    {
                        _subscribers.Remove(client);
                        Log($"订阅客户端已断开: {clientAddress}");
                        OnSubscriberDisconnected?.Invoke(clientAddress);
                    }
                }

                try { stream?.Close(); } catch { }
                try { tcpClient?.Close(); } catch { }
            }
        }

        /// <summary>
        /// 处理消息（根据消息类型分发）
        /// </summary>
        /// <returns>处理是否成功</returns>
        private bool ProcessMessage(string json, TcpClient tcpClient, NetworkStream stream, string clientAddress)
        {
            try
            {
                // Parsed into the general message shape only to read type. Handlers that need a
                // typed body parse the same JSON again.
                var msg = _serializer.Deserialize<TcpMessage>(json);
                if (msg == null) return false;

                switch (msg.type)
                {
                    case "subscribe":
                        // subscribe keeps this connection's stream for later pushes. The other
                        // types answer once on the same stream.
                        return HandleSubscribe(tcpClient, stream, clientAddress);

                    case "report":
                        return HandleReport(json, stream, clientAddress);

                    case "nfc_status":
                        return HandleNfcStatus(json, stream, clientAddress);

                    case "ping":
                        // ping touches no state and always answers pong.
                        SendResponse(stream, new TcpMessage { type = "pong" });
                        return true;

                    default:
                        Log($"未知消息类型: {msg.type}");
                        return false;
                }
            }
            catch (Exception ex)
            {
                Log($"解析消息失败: {ex.Message}");
                return false;
            }
        }

        /// <summary>
        /// 处理订阅请求
        /// </summary>
        private bool HandleSubscribe(TcpClient tcpClient, NetworkStream stream, string clientAddress)
        {
            lock (_clientLock)
            {
                // A repeat subscribe from the same address gets error text in the reply but
                // returns true, since the connection is already registered.
                if (_subscribers.Exists(c => c.Address == clientAddress))
                {
                    SendResponse(stream, new TcpMessage { type = "error", msg = "已订阅" });
                    return true;
                }

                // Only one subscriber is allowed at a time. A different address gets an error
                // reply and is not added, but its connection stays open.
                if (_subscribers.Count > 0)
                {
                    SendResponse(stream, new TcpMessage { type = "error", msg = "已有其他客户端订阅" });
                    Log($"拒绝订阅请求，已有其他客户端: {clientAddress}");
                    return false;
                }

                // The stored stream is the same one HandleClient keeps reading, so pushes write to
                // it from other threads while this task reads.
                var client = new ClientConnection
                {
                    TcpClient = tcpClient,
                    Stream = stream,
                    Address = clientAddress
                };
                _subscribers.Add(client);
            }

            // Logging, the event and the reply run after the lock is released, so a handler here
            // does not hold up pushes or other subscribe attempts.
            Log($"订阅客户端已连接: {clientAddress}");
            OnSubscriberConnected?.Invoke(clientAddress);

            SendResponse(stream, new TcpMessage { type = "subscribed", msg = "订阅成功" });
            return true;
        }

        /// <summary>
        /// 处理上报请求
        /// </summary>
        private bool HandleReport(string json, NetworkStream stream, string clientAddress)
        {
            try
            {
                // The full line is parsed again as ReportMessage so that data binds to the typed
                // request fields.
                var reportMsg = _serializer.Deserialize<ReportMessage>(json);
                if (reportMsg == null || reportMsg.data == null)
                {
                    SendResponse(stream, new TcpMessage { type = "error", msg = "数据格式错误" });
                    return false;
                }

                // Request fields are copied one for one and the time strings are parsed here.
                // CreateTime and UpdateTime are set to the receive time, not taken from the
                // client.
                var record = new PrintRecordModel
                {
                    Guid = reportMsg.data.guid,
                    DeviceOrderId = reportMsg.data.device_order_id,
                    DeviceTaskId = reportMsg.data.device_task_id,
                    Status = reportMsg.data.status,
                    ImgPath = reportMsg.data.imgpath,
                    ImgPathPrt = reportMsg.data.imgpath_prt,
                    ImgPathUrl = reportMsg.data.imgpath_url,
                    MergeResultHoleId = reportMsg.data.mergeresult_holeid,
                    MergeResultUniqueCode = reportMsg.data.mergeresult_uniquecode,
                    MergeResultUniqueUrl = reportMsg.data.mergeresult_uniqueurl,
                    MergeResultLocX = reportMsg.data.mergeresult_loc_x,
                    MergeResultLocY = reportMsg.data.mergeresult_loc_y,
                    MergeResultLocW = reportMsg.data.mergeresult_loc_w,
                    MergeResultLocH = reportMsg.data.mergeresult_loc_h,
                    MergeResultUsb = reportMsg.data.mergeresult_usb,
                    Remark = reportMsg.data.remark,
                    ImportTime = ParseDateTime(reportMsg.data.import_time),
                    MergeTime = ParseNullableDateTime(reportMsg.data.merge_time),
                    UploadTime = ParseNullableDateTime(reportMsg.data.upload_time),
                    CreateTime = DateTime.Now,
                    UpdateTime = DateTime.Now
                };

                Log($"[TRACE-MIX][LOCAL][ReportIn] from={clientAddress}, guid={record.Guid}, order={record.DeviceOrderId}, task={record.DeviceTaskId}, status={record.Status}, hole={record.MergeResultHoleId}, unique={record.MergeResultUniqueCode}, imgPrt={record.ImgPathPrt}, imgUrl={record.ImgPathUrl}");

                string error;
                // The database step must succeed before anything is raised or pushed. On failure
                // the reporter gets the error text and the subscriber hears nothing.
                if (!PrintRecordDatabase.InsertOrUpdate(record, out error))
                {
                    SendResponse(stream, new TcpMessage { type = "error", msg = "保存失败: " + error });
                    return false;
                }

                Log($"收到上报数据: {record.Guid}, 状态: {record.StatusText}, 来自: {clientAddress}");
                // Event handlers run first, then the push to the subscriber. The reporter's reply
                // is sent only after both return, so a slow crop or handler delays that reply.
                OnRecordReceived?.Invoke(record);
                PushToSubscribers(record);

                SendResponse(stream, new TcpMessage { type = "reported", msg = "上报成功" });
                return true;
            }
            catch (Exception ex)
            {
                Log($"处理上报数据失败: {ex.Message}");
                SendResponse(stream, new TcpMessage { type = "error", msg = ex.Message });
                return false;
            }
        }

        /// <summary>
        /// 处理NFC状态上报
        /// </summary>
        private bool HandleNfcStatus(string json, NetworkStream stream, string clientAddress)
        {
            try
            {
                // Only guid is checked. The other fields go to the database as sent, with missing
                // ints bound as 0 and missing strings as null.
                var msg = _serializer.Deserialize<NfcStatusMessage>(json);
                if (msg == null || string.IsNullOrEmpty(msg.guid))
                {
                    SendResponse(stream, new TcpMessage { type = "error", msg = "NFC状态数据格式错误" });
                    return false;
                }

                string error;
                bool success = PrintRecordDatabase.UpdateNfcStatus(
                    msg.guid,
                    msg.nfc_status,
                    msg.nfc_tag_uid,
                    msg.nfc_retry_count,
                    msg.nfc_error_message,
                    msg.nfc_reader_name,
                    msg.nfc_write_time,
                    out error);

                if (!success)
                {
                    Log($"更新NFC状态失败: {error}");
                    SendResponse(stream, new TcpMessage { type = "error", msg = "更新NFC状态失败: " + error });
                    return false;
                }

                // Only codes 2 and 3 have their own log text. Any other code is logged as unknown
                // but is still stored, and the event carries only the guid.
                string statusText = msg.nfc_status == 2 ? "成功" : (msg.nfc_status == 3 ? "失败" : "未知");

                Log($"收到NFC状态上报: {msg.guid}, 状态: {statusText}, TagUID: {msg.nfc_tag_uid}, 来自: {clientAddress}");

                OnNfcStatusUpdated?.Invoke(msg.guid);

                SendResponse(stream, new TcpMessage { type = "nfc_status_updated", msg = "NFC状态更新成功" });
                return true;
            }
            catch (Exception ex)
            {
                Log($"处理NFC状态上报失败: {ex.Message}");
                SendResponse(stream, new TcpMessage { type = "error", msg = ex.Message });
                return false;
            }
        }

        /// <summary>
        /// 发送响应
        /// </summary>
        private void SendResponse(NetworkStream stream, TcpMessage response)
        {
            // Write failures are swallowed, so a reply to a vanished peer is dropped. The read
            // loop notices the closed connection on its own.
            try
            {
                // Every reply is one JSON line ending in a newline, matching the framing used on
                // receive.
                string json = _serializer.Serialize(response) + "\n";
                byte[] buffer = Encoding.UTF8.GetBytes(json);
                stream.Write(buffer, 0, buffer.Length);
                stream.Flush();
            }
            catch { }
        }

        /// <summary>
        /// 解析日期时间字符串为 DateTime
        /// 解析失败返回 DateTime.MinValue
        /// </summary>
        private static DateTime ParseDateTime(string str)
        {
            // Blank or unparsable import times become DateTime.MinValue, because this field is not
            // nullable. TryParse uses the current culture's formats.
            if (string.IsNullOrWhiteSpace(str)) return DateTime.MinValue;
            DateTime result;
            if (DateTime.TryParse(str, out result)) return result;
            return DateTime.MinValue;
        }

        /// <summary>
        /// 解析可空的 DateTime 字符串，空字符串或无效值返回 null
        /// </summary>
        private static DateTime? ParseNullableDateTime(string str)
        {
            // Same parsing rules as ParseDateTime, except blank or unparsable input yields null.
            if (string.IsNullOrWhiteSpace(str)) return null;
            DateTime result;
            if (DateTime.TryParse(str, out result)) return result;
            return null;
        }

        /// <summary>
        /// 记录日志
        /// </summary>
        private void Log(string message)
        {
            // Each line is prefixed with the local time as HH:mm:ss. With no OnLog handler the
            // message is dropped.
            OnLog?.Invoke($"[{DateTime.Now:HH:mm:ss}] {message}");
        }

        #region HTTP 服务（浏览器访问文件 + 文件注册）

        /// <summary>
        /// 判断是否为标准 HTTP 请求（简单关键词匹配）
        /// </summary>
        private static bool IsHttpRequest(string data)
        {
            // Checks the chunk's start for a verb followed by a space, ignoring case. A JSON line
            // starts with a brace, so it never matches.
            return data.StartsWith("GET ", StringComparison.OrdinalIgnoreCase)
                || data.StartsWith("POST ", StringComparison.OrdinalIgnoreCase)
                || data.StartsWith("PUT ", StringComparison.OrdinalIgnoreCase)
                || data.StartsWith("HEAD ", StringComparison.OrdinalIgnoreCase)
                || data.StartsWith("OPTIONS ", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 处理 HTTP 请求：根据路径分发到文件服务 / 注册API / 探测API
        /// </summary>
        private void HandleHttpRequest(TcpClient tcpClient, NetworkStream stream, string rawData, byte[] buffer, string clientAddress)
        {
            try
            {
                // 解析 HTTP 请求行和请求头
                string method, path;
                Dictionary<string, string> headers;
                string body;
                // rawData holds only the first Read, so the request line and headers must arrive
                // in that chunk. Only the body is read further.
                ParseHttpRequest(rawData, out method, out path, out headers, out body);

                // POST 请求可能在首包 body 不完整，继续读取剩余 body
                if (method == "POST" && headers.ContainsKey("content-length"))
                {
                    int contentLength;
                    // Keeps reading until the body's UTF-8 byte count reaches Content-Length or
                    // the peer closes; bytes are counted because Content-Length is in bytes.
                    // Example: Content-Length 30 with 10 body bytes in the first chunk reads until
                    // 20 more arrive.
                    if (int.TryParse(headers["content-length"], out contentLength))
                    {
                        int bodyBytes = Encoding.UTF8.GetByteCount(body);
                        while (bodyBytes < contentLength)
                        {
                            int r = stream.Read(buffer, 0, buffer.Length);
                            if (r == 0) break;
                            body += Encoding.UTF8.GetString(buffer, 0, r);
                            bodyBytes = Encoding.UTF8.GetByteCount(body);
                        }
                    }
                }

                // 路由分发：大小写无关匹配
                string pathLower = path.ToLower();

                // A preflight request gets 200 with CORS headers and an empty body.
                if (method == "OPTIONS")
                {
                    SendHttpResponse(stream, 200, "text/plain", "",
                        "Access-Control-Allow-Origin: *\r\nAccess-Control-Allow-Methods: GET, POST, OPTIONS\r\nAccess-Control-Allow-Headers: Content-Type");
                }
                else if (pathLower.StartsWith("/files/") && pathLower.Length > 7)
                {
                    // 文件服务：key 保留原始大小写
                    string fileKey = path.Substring(7);
                    // The key is everything after the 7 characters of "/files/" in the original
                    // path. Its case is kept because _fileMap compares keys case-sensitively.
                    HttpServeFile(stream, fileKey);
                }
                else if (pathLower == "/api/file/register" && method == "POST")
                {
                    // 浏览器扩展注册本地文件：只返回 URL，不做上传。仅接受本机且非网页来源的请求。
                    string origin;
                    bool fromWebPage = headers.TryGetValue("origin", out origin)
                        && (origin.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                            || origin.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
                    // Registration is handled only when the socket peer is a loopback address and
                    // no such Origin is present. Every other request gets 403.
                    if (!IPAddress.IsLoopback(((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address) || fromWebPage)
                    {
                        SendHttpJsonResponse(stream, 403, "{\"code\":403,\"msg\":\"Forbidden\"}");
                    }
                    else
                    {
                        HttpHandleFileRegister(stream, body);
                    }
                }
                else if (pathLower == "/api/ping")
                {
                    // /api/ping answers any method.
                    SendHttpJsonResponse(stream, 200, "{\"code\":0,\"msg\":\"pong\"}");
                }
                else
                {
                    // Unknown paths fall through to 404, as does /api/file/register with any verb
                    // other than POST.
                    SendHttpJsonResponse(stream, 404, "{\"code\":404,\"msg\":\"Not Found\"}");
                }
            }
            catch (Exception ex)
            {
                Log($"HTTP请求处理错误 [{clientAddress}]: {ex.Message}");
                // The 500 reply is best effort, since the stream may already be broken.
                try { SendHttpResponse(stream, 500, "text/plain", "Internal Server Error"); } catch { }
            }
            finally
            {
                // The connection is always closed after one request. Every response sends
                // Connection: close, so there is no keep-alive handling.
                try { stream?.Close(); } catch { }
                try { tcpClient?.Close(); } catch { }
            }
        }

        /// <summary>
        /// 解析 HTTP 请求行 (METHOD PATH HTTP/1.x) 和请求头
        /// </summary>
        private static void ParseHttpRequest(string raw, out string method, out string path,
            out Dictionary<string, string> headers, out string body)
        {
            // With these defaults, a malformed request ends up with an empty method and path "/",
            // which routes to 404.
            method = "";
            path = "/";
            headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            body = "";

            // 分割头部和 body（以 \r\n\r\n 分隔）
            int headerEnd = raw.IndexOf("\r\n\r\n");
            string headerPart;
            if (headerEnd >= 0)
            {
                headerPart = raw.Substring(0, headerEnd);
                // Whatever followed the blank line in the first chunk is the start of the body,
                // decoded as text.
                body = raw.Substring(headerEnd + 4);
            }
            else
            {
                // Without a blank line, the whole chunk is treated as headers and the body stays
                // empty.
                headerPart = raw;
            }

            string[] lines = headerPart.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (lines.Length == 0) return;

            // 解析请求行
            string[] reqLine = lines[0].Split(' ');
            if (reqLine.Length >= 2)
            {
                // The method is uppercased, so the later comparisons with POST and OPTIONS
                // effectively ignore case.
                method = reqLine[0].ToUpper();
                path = reqLine[1];
                // 无 query string 时解码路径
                int qIdx = path.IndexOf('?');
                // Percent-decoding happens only when there is no '?'. With a query, the raw path
                // including the query is routed, so /api/ping?x=1 does not equal /api/ping and
                // gets 404.
                if (qIdx < 0) path = Uri.UnescapeDataString(path);
            }

            // 解析请求头
            for (int i = 1; i < lines.Length; i++)
            {
                // Splits at the first colon, so values that contain colons, such as a Host with a
                // port, stay whole. A later duplicate header overwrites an earlier one.
                int sep = lines[i].IndexOf(':');
                if (sep > 0)
                {
                    string key = lines[i].Substring(0, sep).Trim();
                    string val = lines[i].Substring(sep + 1).Trim();
                    headers[key] = val;
                }
            }
        }

        /// <summary>
        /// 处理 HTTP 文件请求：根据 key 查找本地文件并返回
        /// </summary>
        private void HttpServeFile(NetworkStream stream, string fileKey)
        {
            string localPath;
            // Only the lookup runs under the lock. The file checks and reads run outside it, so
            // serving a large file does not block registration.
            lock (_fileMapLock)
            {
                if (!_fileMap.TryGetValue(fileKey, out localPath))
                {
                    SendHttpResponse(stream, 404, "text/plain", "File not found");
                    return;
                }
            }

            if (!System.IO.File.Exists(localPath))
            {
                // A key whose file has vanished is removed, so later requests for it take the
                // plain not-found path.
                lock (_fileMapLock) { _fileMap.Remove(fileKey); }
                SendHttpResponse(stream, 404, "text/plain", "File has been deleted");
                return;
            }

            try
            {
                // The whole file is read into memory and sent with an exact Content-Length.
                byte[] fileBytes = System.IO.File.ReadAllBytes(localPath);
                // The extension is lowercased, so .PNG and .png map to the same type.
                string ext = System.IO.Path.GetExtension(localPath).ToLower();
                string contentType = GetMimeType(ext);

                string header = "HTTP/1.1 200 OK\r\n" +
                    "Content-Type: " + contentType + "\r\n" +
                    "Content-Length: " + fileBytes.Length + "\r\n" +
                    "Access-Control-Allow-Origin: *\r\n" +
                    "Connection: close\r\n\r\n";

                byte[] headerBytes = Encoding.UTF8.GetBytes(header);
                stream.Write(headerBytes, 0, headerBytes.Length);
                stream.Write(fileBytes, 0, fileBytes.Length);
                stream.Flush();
            }
            catch (Exception ex)
            {
                // Errors here are only logged, and the caller then closes the connection.
                Log($"文件服务错误: {ex.Message}");
            }
        }

        /// <summary>
        /// HTTP API：注册本地文件
        /// 接收 { path: "C:\...\file.png" }，登记到文件表，返回 URL
        /// </summary>
        private void HttpHandleFileRegister(NetworkStream stream, string body)
        {
            try
            {
                // The body must be a JSON object with a string path. A non-string value becomes
                // null through the as cast and is rejected as empty.
                var dict = _serializer.Deserialize<Dictionary<string, object>>(body);
                if (dict == null || !dict.ContainsKey("path"))
                {
                    SendHttpJsonResponse(stream, 400, "{\"code\":1,\"msg\":\"缺少 path 参数\"}");
                    return;
                }

                string localPath = dict["path"] as string;
                if (string.IsNullOrWhiteSpace(localPath))
                {
                    SendHttpJsonResponse(stream, 400, "{\"code\":1,\"msg\":\"path 参数为空\"}");
                    return;
                }

                if (!System.IO.File.Exists(localPath))
                {
                    // Backslashes and quotes in the path are escaped so the error reply stays
                    // valid JSON.
                    SendHttpJsonResponse(stream, 400,
                        "{\"code\":1,\"msg\":\"文件不存在: " + localPath.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}");
                    return;
                }

                string ext = System.IO.Path.GetExtension(localPath);
                // The key is 32 hex digits from a new GUID followed by the file's extension.
                // Registering the same path twice yields two keys that both map to it.
                string fileKey = Guid.NewGuid().ToString("N") + ext;

                lock (_fileMapLock)
                {
                    _fileMap[fileKey] = localPath;
                }

                // The URL uses the address chosen by GetLanIp and the listening port, so other
                // machines on the network can fetch the file.
                string ip = GetLanIp();
                string filesUrl = "http://" + ip + ":" + _port + "/files/" + fileKey;

                Log("文件已注册: " + fileKey + " -> " + localPath + ", URL: " + filesUrl);

                // Built by string concatenation, with no escaping applied to the URL or key.
                string responseJson = "{\"code\":0,\"msg\":\"success\",\"data\":{\"url\":\"" + filesUrl + "\",\"key\":\"" + fileKey + "\"}}";
                SendHttpJsonResponse(stream, 200, responseJson);
            }
            catch (Exception ex)
            {
                // Quotes in the exception text become single quotes so the reply stays parseable.
                SendHttpJsonResponse(stream, 500, "{\"code\":1,\"msg\":\"注册文件失败: " + ex.Message.Replace("\"", "'") + "\"}");
            }
        }

        /// <summary>
        /// 发送 HTTP JSON 响应
        /// </summary>
        private static void SendHttpJsonResponse(NetworkStream stream, int statusCode, string json)
        {
            SendHttpResponse(stream, statusCode, "application/json; charset=utf-8", json);
        }

        /// <summary>
        /// 发送通用 HTTP 响应
        /// </summary>
        private static void SendHttpResponse(NetworkStream stream, int statusCode, string contentType, string body,
            string extraHeaders = null)
        {
            // Only 200, 404 and 400 get their standard reason text. Any other code, such as 403 or
            // 500, is sent with "Error".
            string statusText = statusCode == 200 ? "OK" : (statusCode == 404 ? "Not Found" : (statusCode == 400 ? "Bad Request" : "Error"));
            // Content-Length is the UTF-8 byte count rather than the string length, so non-ASCII
            // error text is sized correctly.
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body ?? "");

            StringBuilder sb = new StringBuilder();
            sb.Append("HTTP/1.1 ").Append(statusCode).Append(" ").Append(statusText).Append("\r\n");
            sb.Append("Content-Type: ").Append(contentType).Append("\r\n");
            sb.Append("Content-Length: ").Append(bodyBytes.Length).Append("\r\n");
            sb.Append("Access-Control-Allow-Origin: *\r\n");
            sb.Append("Connection: close\r\n");
            // extraHeaders must already be CRLF-separated header lines without a trailing CRLF,
            // because one is appended here.
            if (!string.IsNullOrEmpty(extraHeaders))
            {
                sb.Append(extraHeaders).Append("\r\n");
            }
            // The blank line ends the header block.
            sb.Append("\r\n");

            byte[] headerBytes = Encoding.UTF8.GetBytes(sb.ToString());
            stream.Write(headerBytes, 0, headerBytes.Length);
            // An empty body sends headers only, as for OPTIONS.
            if (bodyBytes.Length > 0)
            {
                stream.Write(bodyBytes, 0, bodyBytes.Length);
            }
            stream.Flush();
        }

        // ---- 工具方法 ----

        /// <summary>
        /// 获取本机局域网IP地址（优先返回物理网卡 IPv4 地址）
        /// 过滤 WSL/Hyper-V/VMware/VirtualBox 等虚拟网卡，确保返回的是真实局域网可达的 IP
        /// </summary>
        public static string GetLanIp()
        {
            // Scores every IPv4 address on adapters that are up and returns the lowest score. If
            // that fails, it falls back to a DNS host lookup, and finally to "localhost".
            try
            {
                // 虚拟网卡关键字黑名单
                string[] virtualKeywords = {
                    "virtual", "vmware", "vmnet", "vethernet", "hyper-v",
                    "docker", "vbox", "virtualbox", "vpn", "tap-",
                    "tunneling", "teredo", "isatap", "6to4", "bluetooth",
                    "loopback", "pseudo"
                };

                var candidates = new System.Collections.Generic.List<Tuple<int, string>>(); // (priority, ip)

                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (nic.OperationalStatus != OperationalStatus.Up)
                        continue;

                    // 跳过回环接口
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                        continue;

                    // Name and description are lowercased once, so the keyword match below ignores
                    // case.
                    string name = (nic.Name ?? "").ToLower();
                    string desc = (nic.Description ?? "").ToLower();

                    // 判断是否为虚拟网卡
                    bool isVirtual = virtualKeywords.Any(kw =>
                        name.Contains(kw) || desc.Contains(kw));

                    IPInterfaceProperties props = nic.GetIPProperties();
                    foreach (UnicastIPAddressInformation ip in props.UnicastAddresses)
                    {
                        if (ip.Address.AddressFamily != AddressFamily.InterNetwork)
                            continue; // 只取 IPv4

                        if (IPAddress.IsLoopback(ip.Address))
                            continue; // 跳过 127.0.0.1

                        string ipStr = ip.Address.ToString();

                        // 跳过 169.254 (APIPA)
                        if (ipStr.StartsWith("169.254."))
                            continue;

                        int priority = 100;

                        // 物理网卡优先
                        if (!isVirtual)
                        {
                            // 以太网优先于 WiFi
                            if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                                priority = 10;
                            else if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                                priority = 20;
                            else
                                priority = 30;
                        }
                        else
                        {
                            priority = 200; // 虚拟网卡最低优先
                        }

                        // 优先 192.168.x.x
                        if (ipStr.StartsWith("192.168."))
                            priority -= 5;
                        // 其次 10.x.x.x
                        else if (ipStr.StartsWith("10."))
                            priority -= 3;
                        // 172.16-31.x.x
                        else if (ipStr.StartsWith("172."))
                        {
                            // A 172 address only gets the bonus when its second octet is 16 to 31.
                            // For example, 172.40.x.x keeps its base score.
                            string[] octets = ipStr.Split('.');
                            if (octets.Length >= 2)
                            {
                                int second;
                                if (int.TryParse(octets[1], out second) && second >= 16 && second <= 31)
                                    priority -= 2;
                            }
                        }

                        candidates.Add(Tuple.Create(priority, ipStr));
                    }
                }

                if (candidates.Count > 0)
                {
                    // 按优先级排序，取最前的
                    candidates.Sort((a, b) => a.Item1.CompareTo(b.Item1));
                    // List.Sort is not stable, so which address wins among equal scores is not
                    // fixed.
                    var best = candidates[0].Item2;
                    return best;
                }
            }
            catch (Exception)
            {
                // 异常时回退
            }

            // 回退：用 DNS 方式获取
            try
            {
                // Used when no adapter qualified or enumeration threw. Returns the first
                // non-loopback IPv4 address the resolver lists, with no virtual-adapter filtering.
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip))
                    {
                        var fallback = ip.ToString();
                        return fallback;
                    }
                }
            }
            catch { }

            // Final fallback. URLs built with it only resolve on this machine.
            return "localhost";
        }

        /// <summary>
        /// 根据文件扩展名返回 MIME 类型
        /// </summary>
        private static string GetMimeType(string ext)
        {
            // Expects a lowercase extension including its dot. Unknown or empty extensions get the
            // generic binary type.
            switch (ext)
            {
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".gif": return "image/gif";
                case ".bmp": return "image/bmp";
                case ".webp": return "image/webp";
                case ".tif":
                case ".tiff": return "image/tiff";
                case ".pdf": return "application/pdf";
                default: return "application/octet-stream";
            }
        }

        #endregion
    }

    /// <summary>
    /// 客户端连接信息
    /// </summary>
    internal class ClientConnection
    {
        public TcpClient TcpClient { get; set; }
        public NetworkStream Stream { get; set; }
        public string Address { get; set; }

        /// <summary>
        /// Closes both the stream and the client, ignoring errors, so Stop and push cleanup can
        /// call it on connections that are already closed.
        /// </summary>
        public void Close()
        {
            try { Stream?.Close(); } catch { }
            try { TcpClient?.Close(); } catch { }
        }
    }

    /// <summary>
    /// 统一的 TCP 消息格式
    /// </summary>
    public class TcpMessage
    {
        /// <summary>
        /// type selects the handler on receive and names the reply kind on send. Properties left
        /// unset are serialized as null.
        /// </summary>
        public string type { get; set; }
        public string msg { get; set; }
        /// <summary>
        /// data is typed object so a PrintRecordModel can be sent. On receive it stays loosely
        /// typed, so report messages are parsed again as ReportMessage.
        /// </summary>
        public object data { get; set; }
        public string img_base64 { get; set; }
    }

    /// <summary>
    /// 上报消息
    /// </summary>
    internal class ReportMessage
    {
        public string type { get; set; }
        /// <summary>
        /// Binds the report body; its property names must match the snake_case keys the reporter
        /// sends.
        /// </summary>
        public PrintRecordRequest data { get; set; }
    }

    /// <summary>
    /// NFC状态上报消息
    /// </summary>
    internal class NfcStatusMessage
    {
        public string type { get; set; }
        /// <summary>
        /// The NFC fields sit at the top level of this message, not nested under data as in a
        /// report.
        /// </summary>
        public string guid { get; set; }
        public int nfc_status { get; set; }
        public string nfc_tag_uid { get; set; }
        public int nfc_retry_count { get; set; }
        public string nfc_error_message { get; set; }
        public string nfc_reader_name { get; set; }
        /// <summary>
        /// The write time is passed to the database as the raw string and is not parsed here.
        /// </summary>
        public string nfc_write_time { get; set; }
    }
}
