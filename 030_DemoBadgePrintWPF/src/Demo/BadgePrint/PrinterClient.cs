/*
 * Sends JSON requests to a printer service over TCP and turns the JSON objects it streams back
 * into events. ConnectAsync claims a new generation number, and ConnectCoreAsync opens the socket
 * and starts a receive loop and a heartbeat loop for that Connection. A failure in either loop or
 * in a write goes through ConnectionFailed, which retires the connection and starts a reconnect
 * loop that retries every 5 seconds. The connection, the generation, the disconnect and disposed
 * flags and the reconnect token are shared and guarded by _stateLock, and work started for an
 * older generation or a replaced connection checks them and stops quietly. Handlers run in order
 * on CallbackQueues, never on the socket threads.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Demo.BadgePrint
{
    /// <summary>
    /// 工印打印机客户端类
    /// </summary>
    public class PrinterClient : IDisposable
    {
        /// <summary>
        /// Guards _connection, _generation, _manualDisconnect, _disposed, _reconnectCts and
        /// _retiring; it is only held for short synchronous sections and never across an await.
        /// </summary>
        private readonly object _stateLock = new object();
        /// <summary>
        /// Lets only one connect attempt run at a time, so a manual ConnectAsync and the reconnect
        /// loop cannot both open a socket.
        /// </summary>
        private readonly SemaphoreSlim _connectLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Serializes writes on the stream, so heartbeat pings and caller requests are never
        /// interleaved byte by byte.
        /// </summary>
        private readonly SemaphoreSlim _writeLock = new SemaphoreSlim(1, 1);
        private readonly CallbackQueue _notifications = new CallbackQueue();
        /// <summary>
        /// Task status replies have their own queue, so their handlers keep their own order
        /// independently of the general notification queue.
        /// </summary>
        private readonly CallbackQueue _taskEvents = new CallbackQueue();
        private Connection _connection;
        private CancellationTokenSource _reconnectCts;
        /// <summary>
        /// A chain of pending cleanups for retired connections; a new connect waits on it, so the
        /// old receive and heartbeat loops have ended before a new socket is opened.
        /// </summary>
        private Task _retiring = Task.FromResult(0);
        private bool _manualDisconnect;
        private bool _disposed;
        /// <summary>
        /// Incremented by every ConnectAsync and DisconnectAsync; connect attempts and reconnect
        /// loops remember the value they started with and give up as soon as it differs.
        /// </summary>
        private long _generation;

        /// <summary>
        /// 工印打印机地址
        /// </summary>
        public string ServerIp { get; set; } = "127.0.0.1";

        /// <summary>
        /// 工印打印机端口
        /// </summary>
        public int ServerPort { get; set; } = 63333;

        /// <summary>
        /// 是否启用掉线重连
        /// </summary>
        public bool EnableAutoReconnect { get; set; } = true;

        /// <summary>
        /// In milliseconds; the link counts as alive while the last pong is under three intervals
        /// old, that is 6000 ms.
        /// </summary>
        private int heart_beat_inteval = 2000;   //2秒
        /// <summary>
        /// UTC time of the last pong from the current connection; it is reset when a connection
        /// opens, so a new connection starts with a full window.
        /// </summary>
        private DateTime heart_beat_time = DateTime.MinValue;
        private DateTime state_change_time_heartbeat = DateTime.MinValue;
        private DateTime state_change_time_printer = DateTime.MinValue;
        private DateTime state_change_time_printerink = DateTime.MinValue;

        /// <summary>
        /// Starting at "-1" makes the first reported status that is not "-1" count as a change.
        /// </summary>
        private string devicepush_printer_status_last = "-1";
        private string devicepush_printerink_status_last = "-1";
        /// <summary>
        /// Starts false and is reset on each connect, so the first heartbeat pass after a connect
        /// sees a fresh timestamp and reports recovery.
        /// </summary>
        private bool heart_beat_ok = false;

        /// <summary>
        /// 是否启用心跳报文打印
        /// </summary>
        public bool EnableHeartbeatPrt { get; set; } = false;

        /// <summary>
        /// 是否启用心跳检测
        /// </summary>
        public bool EnableHeartbeat => true;

        /// <summary>
        /// 连接状态
        /// </summary>
        public bool IsConnected
        {
            // TcpClient.Connected reflects the result of the last socket operation; it does not
            // probe the link.
            get { lock (_stateLock) return _connection?.Client.Connected ?? false; }
        }

        /// <summary>
        /// 心跳检测是否运行
        /// </summary>
        public bool IsHeartbeatRunning
        {
            get
            {
                // True only while the current connection's heartbeat task is still running and has
                // not been asked to stop.
                lock (_stateLock)
                    return _connection != null && !_connection.HeartbeatTask.IsCompleted && !_connection.HeartbeatStop.IsCancellationRequested;
            }
        }

        #region 事件定义

        /// <summary>
        /// 收到回复
        /// </summary>
        public event EventHandler<string> OnMessageReceived;

        /// <summary>
        /// 打印机状态变更事件
        /// </summary>
        public event EventHandler<PrintHeartBeatCallback> OnHeartBeatChanged;

        /// <summary>
        /// 打印任务状态变更事件
        /// </summary>
        public event EventHandler<PrintTaskStatusCallback> OnTaskStatusChanged;

        /// <summary>
        /// 打印机状态变更事件
        /// </summary>
        public event EventHandler<PrinterStatusCallback> OnPrinterStatusChanged;

        /// <summary>
        /// 打印机墨水状态变更事件
        /// </summary>
        public event EventHandler<PrinterInkCallback> OnInkStatusChanged;

        /// <summary>
        /// 当发生错误时触发
        /// </summary>
        public event EventHandler<string> OnError;

        /// <summary>
        /// 连接成功事件
        /// </summary>
        public event EventHandler OnConnected;

        /// <summary>
        /// 断开连接事件
        /// </summary>
        public event EventHandler OnDisconnected;

        #endregion

        /// <summary>
        /// Handlers posted here run one at a time, in posting order, on a pool thread.
        /// </summary>
        private void Post(Action action)
        {
            _notifications.Enqueue(action);
        }

        /// <summary>
        /// Pushes a connection state code to both static hooks; here 0 is used for connected and 1
        /// for failed or lost. Each call has its own catch, so a throwing hook neither blocks the
        /// other nor escapes.
        /// </summary>
        private void PublishConnState(int state, string message)
        {
            try
            {
                WPF.Tool.QueuePrintHelper_Auto.ActionServiceCheck_Conn?.Invoke(state, message);
            }
            catch
            {
            }

            try
            {
                WPF.Tool.QueuePrintHelper_Manual.ActionServiceCheck_Conn?.Invoke(state, message);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Queued callbacks use this to drop results that belong to a connection which has since
        /// been replaced or retired.
        /// </summary>
        private bool IsCurrent(Connection connection)
        {
            lock (_stateLock)
                return ReferenceEquals(_connection, connection);
        }

        /// <summary>
        /// 连接到服务端
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            long generation;
            lock (_stateLock)
            {
                if (_disposed)
                    return false;
                _manualDisconnect = false;
                // A new generation together with cancelling any reconnect loop leaves this
                // attempt, and the retries it may start, as the only valid ones.
                generation = ++_generation;
                StopReconnectLocked();
            }

            var connected = await ConnectCoreAsync(generation, ServerIp, ServerPort).ConfigureAwait(false);
            // On failure, retries continue in the background under the same generation if auto
            // reconnect is enabled.
            if (!connected)
                StartReconnect(generation);
            return connected;
        }

        private async Task<bool> ConnectCoreAsync(long generation, string ip, int port)
        {
            // Returns true when a connection to ip:port is live afterwards, and false when the
            // attempt fails or belongs to a stale generation.
            await _connectLock.WaitAsync().ConfigureAwait(false);
            TcpClient candidate = null;
            try
            {
                Connection session;
                Task retiring;
                lock (_stateLock)
                {
                    if (_disposed || _manualDisconnect || generation != _generation)
                        return false;
                    // A live socket to the same endpoint is reused as it is; a dead socket or a
                    // different endpoint is retired and replaced.
                    if (_connection != null && _connection.Client.Connected &&
                        _connection.Ip == ip && _connection.Port == port)
                        return true;
                    RetireLocked();
                    retiring = _retiring;
                }

                // Awaited outside the lock, so the old loops can take _stateLock while they
                // finish.
                await retiring.ConfigureAwait(false);
                candidate = new TcpClient();
                var connect = candidate.ConnectAsync(ip, port);
                // Races the connect against a 5 second delay; if the delay wins, the socket is
                // closed and the pending connect is observed so that its later fault is not left
                // unobserved.
                if (await Task.WhenAny(connect, Task.Delay(5000)).ConfigureAwait(false) != connect)
                {
                    candidate.Close();
                    Observe(connect);
                    throw new TimeoutException("连接超时");
                }

                await connect.ConfigureAwait(false);
                lock (_stateLock)
                {
                    // Rechecked after the awaits, because a disconnect or a newer connect may have
                    // happened in the meantime; candidate is still set, so the finally block
                    // closes it.
                    if (_disposed || _manualDisconnect || generation != _generation)
                        return false;
                    session = new Connection(candidate, ip, port);
                    // Clearing candidate hands ownership of the socket to the session, so the
                    // finally block leaves it open.
                    candidate = null;
                    _connection = session;
                    heart_beat_time = DateTime.UtcNow;
                    heart_beat_ok = false;
                    // Both loops are started only after _connection points to the session, so
                    // IsCurrent is already true when they run.
                    session.ReceiveTask = Task.Run(() => ReceiveAsync(session));
                    StartHeartbeatLocked(session);
                }

                LogerUv.info($"[UV连接] 已连接 {ip}:{port}, generation={generation}");
                Post(() =>
                {
                    // Checked again when the queued callback runs, since the connection may have
                    // been replaced before the queue reaches it.
                    if (IsCurrent(session))
                    {
                        PublishConnState(0, $"连接uv服务成功：{ip}：{port}");
                        OnConnected?.Invoke(this, EventArgs.Empty);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                lock (_stateLock)
                {
                    // Failures of a stale or abandoned attempt are neither logged nor reported.
                    if (_disposed || _manualDisconnect || generation != _generation)
                        return false;
                }

                LogerUv.error(ex);
                Post(() =>
                {
                    lock (_stateLock)
                    {
                        if (_disposed || _manualDisconnect || generation != _generation)
                            return;
                    }

                    PublishConnState(1, $"连接uv服务失败：{ip}：{port}");
                    OnError?.Invoke(this, "连接失败: " + ex.Message);
                });
                return false;
            }
            finally
            {
                // Closes the socket only if it was not handed to a session, and always releases
                // the connect lock.
                candidate?.Close();
                _connectLock.Release();
            }
        }

        private static void Observe(Task task)
        {
            // Reading Exception inside a faulted-only continuation marks the fault as observed.
            task.ContinueWith(t =>
            {
                var e = t.Exception;
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        /// <summary>
        /// Caller must hold _stateLock. Detaches the current connection, cancels its tokens and
        /// closes the socket so that pending reads and writes end, then appends its cleanup to
        /// _retiring. Does nothing when there is no connection.
        /// </summary>
        private void RetireLocked()
        {
            var old = _connection;
            if (old == null)
                return;
            _connection = null;
            old.Stop.Cancel();
            old.HeartbeatStop?.Cancel();
            old.Client.Close();
            _retiring = Task.WhenAll(_retiring, DisposeConnectionAsync(old));
        }

        private static async Task DisposeConnectionAsync(Connection old)
        {
            try
            {
                // A loop fault is logged, and the stream, socket and token sources are disposed in
                // every case.
                await Task.WhenAll(old.ReceiveTask, old.HeartbeatTask).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
            finally
            {
                old.Stream.Dispose();
                old.Client.Close();
                old.HeartbeatStop?.Dispose();
                old.Stop.Dispose();
            }
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Disconnect()
        {
            // Does not wait for the cleanup; any fault from it is observed.
            Observe(DisconnectAsync());
        }

        /// <summary>
        /// Setting the manual flag and bumping the generation makes every running attempt and
        /// reconnect loop give up. OnDisconnected fires only if a connection existed. The returned
        /// task completes once the old loops have ended and their resources are disposed.
        /// </summary>
        public Task DisconnectAsync()
        {
            Task retiring;
            bool wasConnected;
            lock (_stateLock)
            {
                _manualDisconnect = true;
                _generation++;
                StopReconnectLocked();
                wasConnected = _connection != null;
                RetireLocked();
                retiring = _retiring;
            }
            if (wasConnected)
                Post(() => OnDisconnected?.Invoke(this, EventArgs.Empty));
            return retiring;
        }

        private void ConnectionFailed(Connection session, string reason)
        {
            long generation;
            lock (_stateLock)
            {
                // Only the current session is handled, so when the receive and heartbeat loops
                // fail together, only one retirement and one set of events result.
                if (!ReferenceEquals(_connection, session))
                    return;
                generation = _generation;
                RetireLocked();
            }
            LogerUv.info("[UV连接] 连接断开: " + reason);
            Post(() =>
            {
                PublishConnState(1, reason);
                OnDisconnected?.Invoke(this, EventArgs.Empty);
                OnError?.Invoke(this, reason);
            });
            StartReconnect(generation);
        }

        private void StopReconnectLocked()
        {
            // The loop's own finally block disposes the token source.
            _reconnectCts?.Cancel();
            _reconnectCts = null;
        }

        private void StartReconnect(long generation)
        {
            lock (_stateLock)
            {
                // Skipped when disposed, after a manual disconnect, when auto reconnect is off,
                // for a stale generation, or while a loop already runs.
                if (_disposed || _manualDisconnect || !EnableAutoReconnect ||
                    generation != _generation || _reconnectCts != null)
                    return;
                var cts = new CancellationTokenSource();
                _reconnectCts = cts;
                Task.Run(async () =>
                {
                    try
                    {
                        while (!cts.IsCancellationRequested)
                        {
                            if (await ConnectCoreAsync(generation, ServerIp, ServerPort).ConfigureAwait(false))
                                break;
                            // Cancelling the token makes Task.Delay throw
                            // OperationCanceledException, which ends the loop.
                            await Task.Delay(5000, cts.Token).ConfigureAwait(false);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                    }
                    finally
                    {
                        bool retry;
                        lock (_stateLock)
                        {
                            // A newer loop may already have replaced _reconnectCts, so it is
                            // cleared only if it is still this loop's.
                            if (ReferenceEquals(_reconnectCts, cts))
                                _reconnectCts = null;
                            // If the connection this loop made has already failed, the
                            // StartReconnect call from ConnectionFailed was refused while
                            // _reconnectCts was still set; restarting here covers that case.
                            retry = !cts.IsCancellationRequested && _connection == null &&
                                    !_manualDisconnect && !_disposed && generation == _generation;
                        }
                        cts.Dispose();
                        if (retry)
                            StartReconnect(generation);
                    }
                });
            }
        }

        private void StartHeartbeatLocked(Connection session)
        {
            session.HeartbeatStop?.Dispose();
            // Linked to the session's Stop token, so retiring the connection also ends the
            // heartbeat, while StopHeartbeatDetection can end the heartbeat alone.
            session.HeartbeatStop = CancellationTokenSource.CreateLinkedTokenSource(session.Stop.Token);
            var token = session.HeartbeatStop.Token;
            session.HeartbeatTask = Task.Run(async () =>
            {
                try
                {
                    while (!token.IsCancellationRequested)
                    {
                        // With a 2000 ms interval, a pong 4500 ms ago counts as alive, but one
                        // 6500 ms ago does not.
                        var ok = (DateTime.UtcNow - heart_beat_time).TotalMilliseconds < heart_beat_inteval * 3;
                        // Only transitions are reported, as code 3 for recovered or 4 for lost.
                        if (ok != heart_beat_ok)
                        {
                            heart_beat_ok = ok;
                            state_change_time_heartbeat = DateTime.UtcNow;
                            Post(() =>
                            {
                                if (IsCurrent(session))
                                    WPF.Tool.QueuePrintHelper_Auto.ActionServiceCheck_Heartbeat?.Invoke(ok ? 3 : 4, ok ? "UV打印机心跳恢复正常" : "UV打印机心跳断开");
                            });
                        }

                        // Each ping should draw a pong, which ReceiveAsync records in
                        // heart_beat_time. A failed send returns false after SendJsonAsync has
                        // already called ConnectionFailed, and retirement then cancels this loop.
                        await SendJsonAsync(session, JsonConvert.SerializeObject(new HeartbeatRequest()), true).ConfigureAwait(false);
                        await Task.Delay(heart_beat_inteval, token).ConfigureAwait(false);
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    // Any other fault counts as a lost connection unless the loop was already
                    // stopping.
                    if (!token.IsCancellationRequested)
                        ConnectionFailed(session, ex.Message);
                }
            });
        }

        /// <summary>
        /// 关闭心跳检测
        /// </summary>
        public void StopHeartbeatDetection()
        {
            // Only the heartbeat stops; the receive loop keeps running.
            lock (_stateLock)
                _connection?.HeartbeatStop?.Cancel();
        }

        /// <summary>
        /// 开启心跳检测
        /// </summary>
        public void StartHeartbeatDetection()
        {
            lock (_stateLock)
            {
                var session = _connection;
                // Acts only when the heartbeat was stopped. The restart waits for the old
                // heartbeat task to end and then rechecks that the session is still current and
                // still stopped, so repeated calls start only one new loop.
                if (session == null || !session.HeartbeatStop.IsCancellationRequested)
                    return;
                session.HeartbeatTask.ContinueWith(_ =>
                {
                    lock (_stateLock)
                    {
                        if (ReferenceEquals(_connection, session) && session.HeartbeatStop.IsCancellationRequested)
                            StartHeartbeatLocked(session);
                    }
                });
            }
        }

        /// <summary>
        /// 发送心跳检测
        /// </summary>
        public Task<bool> SendHeartbeatAsync()
        {
            return SendRequestAsync(new HeartbeatRequest());
        }

        /// <summary>
        /// 发送任务取消请求
        /// </summary>
        /// <param name="taskId">任务ID</param>
        public Task<bool> CancelPrintTaskAsync(string taskId)
        {
            return SendRequestAsync(new CancelPrintTaskRequest { task_id = taskId });
        }

        /// <summary>
        /// 创建打印任务
        /// </summary>
        public Task<bool> CreatePrintTaskAsync(string cmd)
        {
            // The command string is sent unchanged; the result is false when there is no
            // connection.
            return SendCurrentJsonAsync(cmd, false);
        }

        /// <summary>
        /// 发送创建打印任务请求
        /// </summary>
        public Task<bool> CreatePrintTaskAsync(
            string orderId,
            string name,
            string file,
            string width,
            string height,
            string left = "0",
            string top = "0",
            string whiteInk = "0",
            string channelType = "1",
            string channel = "1"
        )
        {
            var task = new CreatePrintTaskRequest
            {
                order_id = orderId,
                name = name,
                file = file,
                width = width,
                height = height,
                left = left,
                top = top,
                white_ink = whiteInk,
                channel_type = channelType,
                channel = channel,
            };

            return SendRequestAsync(task);
        }

        private Task<bool> SendRequestAsync(BaseRequest request)
        {
            // Event "00" marks a heartbeat, whose sends are not logged and are echoed only when
            // EnableHeartbeatPrt is set.
            return SendCurrentJsonAsync(JsonConvert.SerializeObject(request), request.@event == "00");
        }

        private Task<bool> SendCurrentJsonAsync(string json, bool heartbeat)
        {
            Connection session;
            lock (_stateLock)
                session = _connection;
            // Takes a snapshot of the connection under the lock and returns false immediately when
            // there is none.
            return session == null ? Task.FromResult(false) : SendJsonAsync(session, json, heartbeat);
        }

        /// <summary>
        /// Returns true only if the whole message was written within 5 seconds. Waiting on the
        /// session's token lets a retired connection release callers queued on the write lock.
        /// </summary>
        private async Task<bool> SendJsonAsync(Connection session, string json, bool heartbeat)
        {
            var locked = false;
            try
            {
                var token = session.Stop.Token;
                await _writeLock.WaitAsync(token).ConfigureAwait(false);
                locked = true;
                // The session may have been retired while this call waited for the lock.
                if (!IsCurrent(session) || token.IsCancellationRequested)
                    return false;

                var data = Encoding.UTF8.GetBytes(json);
                if (!heartbeat) LogerUv.info("uv-msg", "发送数据: " + json);
                var write = session.Stream.WriteAsync(data, 0, data.Length, token);
                // A timed-out write is treated like a failed one: it is observed, the connection
                // is retired and reconnecting starts.
                if (await Task.WhenAny(write, Task.Delay(5000, token)).ConfigureAwait(false) != write)
                {
                    Observe(write);
                    throw new TimeoutException("发送UV指令超时，结果待核对");
                }
                await write.ConfigureAwait(false);
                if (!heartbeat || EnableHeartbeatPrt)
                    Post(() => OnMessageReceived?.Invoke(this, $"发送: {json}"));
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation means the session was retired, so the result is false without
                // reporting another failure.
                return false;
            }
            catch (Exception ex)
            {
                if (IsCurrent(session))
                    ConnectionFailed(session, "发送请求失败: " + ex.Message);
                return false;
            }
            finally
            {
                // The lock is released only if it was acquired, since WaitAsync can throw on
                // cancellation before taking it.
                if (locked) _writeLock.Release();
            }
        }

        /// <summary>
        /// Splits the byte stream into top-level JSON objects by counting braces outside of string
        /// literals. The decoder carries incomplete UTF-8 sequences over from one read to the next.
        /// For example, the chunk x{"a":"}"}{ drops the x, ignores the brace inside quotes, emits
        /// {"a":"}"} when depth returns to 0, and then begins the next object.
        /// </summary>
        private async Task ReceiveAsync(Connection session)
        {
            var token = session.Stop.Token;
            var bytes = new byte[4096];
            var chars = new char[Encoding.UTF8.GetMaxCharCount(bytes.Length)];
            var decoder = Encoding.UTF8.GetDecoder();
            var message = new StringBuilder();
            var depth = 0;
            var quoted = false;
            var escaped = false;
            try
            {
                while (!token.IsCancellationRequested)
                {
                    var count = await session.Stream.ReadAsync(bytes, 0, bytes.Length, token).ConfigureAwait(false);
                    // A read of zero bytes means the peer has closed the connection.
                    if (count == 0)
                    {
                        ConnectionFailed(session, "UV服务端关闭连接");
                        break;
                    }

                    var length = decoder.GetChars(bytes, 0, count, chars, 0);
                    for (var i = 0; i < length; i++)
                    {
                        var c = chars[i];
                        // Text between objects, such as whitespace or separators, is skipped.
                        if (depth == 0 && c != '{')
                            continue;

                        message.Append(c);
                        if (quoted)
                        {
                            if (escaped) escaped = false;
                            else if (c == '\\') escaped = true;
                            else if (c == '"') quoted = false;
                        }
                        else if (c == '"') quoted = true;
                        else if (c == '{') depth++;
                        else if (c == '}') depth--;
                        // Exceeding 1,048,576 characters throws, and the catch below treats it as
                        // a failed connection.
                        if (message.Length > 1024 * 1024)
                            throw new InvalidOperationException("UV消息超过大小限制");
                        if (depth != 0)
                            continue;

                        var json = message.ToString();
                        message.Clear();
                        var heartbeat = false;
                        var taskReply = false;
                        try
                        {
                            // A quick look at the event decides the routing; a pong refreshes the
                            // liveness time only for the current session. Parse errors are logged,
                            // and the text still goes on to TryParseMessage.
                            var reply = JsonConvert.DeserializeObject<PrintHeartBeatCallback>(json);
                            heartbeat = reply.@event == "00";
                            taskReply = reply.@event == "01" || reply.@event == "02" || reply.@event == "03";
                            if (heartbeat && reply.data == "pong" && IsCurrent(session))
                                heart_beat_time = DateTime.UtcNow;
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error(ex);
                        }
                        if (!heartbeat)
                            LogerUv.info("uv-msg", "接收数据: " + json);
                        // Task replies for events 01, 02 and 03 go to the task queue, while their
                        // echo goes to the general queue.
                        if (taskReply)
                        {
                            _taskEvents.Enqueue(() =>
                            {
                                var reply = JsonConvert.DeserializeObject<PrintTaskStatusCallback>(json);
                                OnTaskStatusChanged?.Invoke(this, reply);
                            });
                            Post(() => OnMessageReceived?.Invoke(this, "接收: " + json));
                        }
                        else
                            Post(() =>
                            {
                                if (IsCurrent(session))
                                    TryParseMessage(json);
                            });
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                    ConnectionFailed(session, "接收消息失败: " + ex.Message);
            }
        }

        /// <summary>
        /// 尝试解析消息
        /// </summary>
        /// <param name="message">消息内容</param>
        /// <returns>是否解析成功</returns>
        private bool TryParseMessage(string message)
        {
            try
            {
                //阶段1：提取事件类型（仅解析基础结构）
                var baseResponse = JsonConvert.DeserializeObject<BaseResponse>(message);

                // 触发原始消息事件
                try { OnMessageReceived?.Invoke(this, $"接收: {message}"); } catch { }

                // 阶段2：根据事件类型分发（使用强类型事件）
                switch (baseResponse.@event)
                {
                    case "00": // 心跳响应
                        try
                        {
                            if (EnableHeartbeat)
                            {
                                var heartbeat = JsonConvert.DeserializeObject<PrintHeartBeatCallback>(message);

                                if (heartbeat != null)
                                {
                                    var ok = heartbeat.data == "pong";
                                }
                                OnHeartBeatChanged?.Invoke(this, heartbeat);
                            }
                        }
                        catch { }
                        break;

                    case "01": // 打印任务状态
                    case "02": // 取消响应
                    case "03": // 状态主动回调
                        try
                        {
                            var taskStatus = JsonConvert.DeserializeObject<PrintTaskStatusCallback>(message);
                            OnTaskStatusChanged?.Invoke(this, taskStatus);
                        }
                        catch { }
                        break;

                    case "04": // 打印机状态主动通知
                        try
                        {
                            var printerStatus = JsonConvert.DeserializeObject<PrinterStatusCallback>(message);
                            // Only a changed status reaches the hook; if int.Parse fails, the
                            // catch skips OnPrinterStatusChanged, but the new status is already
                            // stored.
                            if (devicepush_printer_status_last != printerStatus.status)
                            {
                                state_change_time_printer = DateTime.Now;
                                devicepush_printer_status_last = printerStatus.status;
                                WPF.Tool.QueuePrintHelper_Auto.ActionServiceCheck_Printer?.Invoke(int.Parse(devicepush_printer_status_last), "UV打印机状态变更：" + printerStatus.msg);
                            }
                            OnPrinterStatusChanged?.Invoke(this, printerStatus);
                        }
                        catch { }
                        break;

                    case "05": // 打印机墨水状态主动通知
                        try
                        {
                            var inkStatus = JsonConvert.DeserializeObject<PrinterInkCallback>(message);
                            // Ink changes work the same way as printer status, keyed on the code
                            // value.
                            if (devicepush_printerink_status_last != inkStatus.code)
                            {
                                state_change_time_printerink = DateTime.Now;
                                devicepush_printerink_status_last = inkStatus.code;
                                WPF.Tool.QueuePrintHelper_Auto.ActionServiceCheck_Ink?.Invoke(int.Parse(devicepush_printerink_status_last), "UV打印机墨水状态变更：" + inkStatus.msg);
                            }
                            OnInkStatusChanged?.Invoke(this, inkStatus);
                        }
                        catch { }
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                return false;
            }
        }


        /// <summary>
        /// 释放资源并断开连接
        /// </summary>
        public void Dispose()
        {
            // Setting the flag first makes in-flight attempts and reconnect loops stop before
            // Disconnect retires the connection, without waiting for cleanup.
            lock (_stateLock) _disposed = true;
            Disconnect();
        }

        /// <summary>
        /// One socket session. Stop ends both loops, and the task fields start completed so that
        /// DisposeConnectionAsync can await them even if a loop was never started.
        /// </summary>
        private sealed class Connection
        {
            internal readonly TcpClient Client;
            internal readonly NetworkStream Stream;
            internal readonly string Ip;
            internal readonly int Port;
            internal readonly CancellationTokenSource Stop = new CancellationTokenSource();
            internal CancellationTokenSource HeartbeatStop;
            internal Task ReceiveTask = Task.FromResult(0);
            internal Task HeartbeatTask = Task.FromResult(0);

            internal Connection(TcpClient client, string ip, int port)
            {
                Client = client;
                Stream = client.GetStream();
                Ip = ip;
                Port = port;
            }
        }

        /// <summary>
        /// A serial executor. Whoever flips _running from 0 to 1 starts the task that drains the
        /// queue. After draining, the flag is cleared and the queue checked again, so an item
        /// enqueued just before the reset is still run. A throwing item is logged and does not stop
        /// the queue.
        /// </summary>
        private sealed class CallbackQueue
        {
            private readonly System.Collections.Concurrent.ConcurrentQueue<Action> _queue = new System.Collections.Concurrent.ConcurrentQueue<Action>();
            private int _running;

            internal void Enqueue(Action action)
            {
                _queue.Enqueue(action);
                if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
                    return;
                Task.Run(() =>
                {
                    do
                    {
                        while (_queue.TryDequeue(out var item))
                        {
                            try { item(); } catch (Exception ex) { LogerUv.error(ex); }
                        }
                        Interlocked.Exchange(ref _running, 0);
                    } while (!_queue.IsEmpty && Interlocked.CompareExchange(ref _running, 1, 0) == 0);
                });
            }
        }
    }
}
