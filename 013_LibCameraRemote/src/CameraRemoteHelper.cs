/*
 * Controls a remote camera over one TCP connection using framed packets: a one-byte type, a
 * four-byte little-endian payload length, then the payload. Init stores the application's
 * callbacks and starts a background loop that reconnects when needed and sends a "heartbeat"
 * command every two seconds. The public start and stop methods update host and port, make sure a
 * connection exists, and send a text command. Each connection gets its own receive task, which
 * turns preview packets into throttled frame callbacks and capture packets into JPEG files under
 * the application's cache folder. All state is static and shared across threads: conn_lock
 * serializes connecting and disconnecting, and send_lock serializes writes.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Lib.CameraRemote
{
    public class CameraRemoteHelper
    {
        /// <summary>
        /// Application callbacks set by Init. Each one is called through SafeInvoke, so a null
        /// callback is skipped and any exception it throws is swallowed.
        /// </summary>
        private static Action<string> action_canon_pho_done;
        private static Action<byte[]> action_canon_frame_done;
        private static Action<IntPtr> action_canon_video_done;
        private static Action action_canon_camera_connected;
        private static Action action_canon_camera_disconnected;

        /// <summary>
        /// Values for the first header byte. Only CommandPacket is sent; ReceiveLoop recognizes the
        /// other three.
        /// </summary>
        private const byte CommandPacket = 1;
        private const byte PreviewFramePacket = 2;
        private const byte CapturePacket = 3;
        private const byte StatusPacket = 4;

        /// <summary>
        /// send_lock has a single slot, so keep-alive and command callers never interleave the
        /// header and payload of different packets on the stream.
        /// </summary>
        private static readonly object conn_lock = new object();
        private static readonly SemaphoreSlim send_lock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Replaced on every new connection; cancelling the old source tells that connection's
        /// receive loop it has ended.
        /// </summary>
        private static CancellationTokenSource cts;
        private static TcpClient tcp_client;
        private static Task receive_task;
        private static Task keep_alive_task;
        /// <summary>
        /// Volatile so the keep-alive task sees Close clearing the flag without taking a lock.
        /// </summary>
        private static volatile bool keep_alive_enabled;
        /// <summary>
        /// Set when a connection is made and on every received packet; IsCommunicationOk reads it.
        /// </summary>
        private static DateTime last_packet_time = DateTime.MinValue;

        /// <summary>
        /// True only if the client reports connected and the last packet (or the connect) was at
        /// most 8 seconds ago. For example, a socket that still reports connected but last received
        /// 9 seconds ago gives false.
        /// </summary>
        public static bool IsCommunicationOk
        {
            get
            {
                try
                {
                    bool connected = tcp_client != null && tcp_client.Connected;
                    if (!connected)
                        return false;

                    if (last_packet_time == DateTime.MinValue)
                        return false;

                    return (DateTime.UtcNow - last_packet_time).TotalSeconds <= 8.0;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Defaults stay in effect until a caller passes a non-blank host or a port in 1..65535.
        /// </summary>
        private static string remote_host = "127.0.0.1";
        private static int remote_port = 8080;
        /// <summary>
        /// Time of the last frame handed to the application, not the last frame received.
        /// </summary>
        private static DateTime last_frame_time = DateTime.MinValue;
        private static string curr_capturepho_savepath_full = "";
        private static string curr_capturepho_savepath_cut = "";
        private static string curr_capturepho_savepath = "";
        private static string curr_capturepho_savepath_thumb = "";
        /// <summary>
        /// Minimum milliseconds between forwarded preview frames; zero or negative forwards every
        /// frame.
        /// </summary>
        private static int live_frame_interval_millsec = 0;

        public static void Init(
            Action<string> action_pho_done,
            Action<byte[]> action_frame_done,
            Action<IntPtr> action_video_done,
            Action action_camera_connected,
            Action action_camera_disconnected)
        {
            try
            {
                action_canon_pho_done = action_pho_done;
                action_canon_frame_done = action_frame_done;
                action_canon_video_done = action_video_done;
                action_canon_camera_connected = action_camera_connected;
                action_canon_camera_disconnected = action_camera_disconnected;

                StartKeepAliveLoop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true once the capture command is written, not once the photo is saved. The photo
        /// arrives later as a CapturePacket and is reported through action_canon_pho_done.
        /// </summary>
        public static bool pho_start(
            string host,
            int port,
            string savepathfull,
            string savepathcut,
            string savepath,
            string savepath_thumb,
            bool isTest = false)
        {
            try
            {
                // A blank host or out-of-range port keeps the previous value. A new host only
                // takes effect on the next connection, because EnsureConnected returns at once
                // while the current client is connected.
                if (!string.IsNullOrWhiteSpace(host))
                    remote_host = host.Trim();
                if (port > 0 && port <= 65535)
                    remote_port = port;

                curr_capturepho_savepath_full = savepathfull;
                curr_capturepho_savepath_cut = savepathcut;
                curr_capturepho_savepath = savepath;
                curr_capturepho_savepath_thumb = savepath_thumb;

                if (!EnsureConnected())
                    return false;

                SendCommand("capture");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool do_start_live(
            string host,
            int port,
            int liveFrameInterval)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(host))
                    remote_host = host.Trim();
                if (port > 0 && port <= 65535)
                    remote_port = port;

                // Stored before connecting so it already applies to the first frames that arrive.
                live_frame_interval_millsec = liveFrameInterval;

                if (!EnsureConnected())
                    return false;

                SendCommand("start_preview");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool do_stop_live()
        {
            try
            {
                // Uses the last host and port that were set, connecting first if needed.
                if (!EnsureConnected())
                    return false;

                SendCommand("stop_preview");
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void Close()
        {
            try
            {
                // Cleared first so the keep-alive loop exits after its current sleep instead of
                // reconnecting. Closing the client ends the receive loop, which then fires the
                // disconnected callback because tcp_client is null.
                keep_alive_enabled = false;
                Disconnect();
            }
            catch
            {
            }
        }

        public static bool Connect(string host, int port)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(host))
                    remote_host = host.Trim();
                if (port > 0 && port <= 65535)
                    remote_port = port;

                return EnsureConnected();
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Relies on TcpClient.Connected, which reflects the last socket operation, so a dead peer
        /// can still count as connected until a read or write fails.
        /// </summary>
        private static bool EnsureConnected()
        {
            lock (conn_lock)
            {
                if (tcp_client != null && tcp_client.Connected)
                    return true;

                try
                {
                    // Cancels and drops any previous client. If the old receive loop is still
                    // running, it sees its token cancelled and a non-null new client, so it leaves
                    // the new connection alone.
                    Disconnect();

                    cts = new CancellationTokenSource();
                    tcp_client = new TcpClient();
                    tcp_client.NoDelay = true;
                    // A blocking connect made while holding conn_lock, so concurrent callers wait
                    // for it to finish.
                    tcp_client.Connect(remote_host, remote_port);

                    try
                    {
                        tcp_client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                    }
                    catch
                    {
                    }

                    receive_task = Task.Run(() => ReceiveLoop(cts.Token));
                    // Set here so IsCommunicationOk reports true right after connecting, before
                    // the peer has sent anything.
                    last_packet_time = DateTime.UtcNow;
                    TrySendCommandNoThrow("heartbeat");

                    // Runs on the connecting thread while conn_lock is held.
                    SafeInvoke(action_canon_camera_connected);
                    return true;
                }
                catch
                {
                    // Discards the partly built client; no disconnected callback fires on this
                    // path.
                    Disconnect();
                    return false;
                }
            }
        }

        /// <summary>
        /// Takes no lock itself. Cancelling before closing ensures the receive loop's token is
        /// already cancelled when its blocked read fails.
        /// </summary>
        private static void Disconnect()
        {
            try
            {
                if (cts != null && !cts.IsCancellationRequested)
                    cts.Cancel();
            }
            catch
            {
            }

            try
            {
                if (tcp_client != null)
                    tcp_client.Close();
            }
            catch
            {
            }

            // Nulling the client makes the next EnsureConnected build a fresh connection.
            cts = null;
            receive_task = null;
            tcp_client = null;
        }

        /// <summary>
        /// Sends text as a CommandPacket. For example, "heartbeat" goes out as header bytes 01 09
        /// 00 00 00 followed by 9 UTF-8 bytes. The method throws when there is no connection, and
        /// write errors propagate after the lock is released.
        /// </summary>
        private static void SendCommand(string command)
        {
            send_lock.Wait();
            try
            {
                if (tcp_client == null || !tcp_client.Connected)
                    throw new InvalidOperationException("remote camera not connected");

                // A null command becomes a header-only packet with length 0.
                byte[] payload = Encoding.UTF8.GetBytes(command ?? string.Empty);
                WritePacket(tcp_client.GetStream(), CommandPacket, payload);
            }
            finally
            {
                send_lock.Release();
            }
        }

        /// <summary>
        /// Runs on a pool thread, one per connection. It ends when the peer closes, when a length
        /// is rejected, or when a read fails after Disconnect.
        /// </summary>
        private static void ReceiveLoop(CancellationToken token)
        {
            try
            {
                if (tcp_client == null)
                    return;

                NetworkStream stream = tcp_client.GetStream();
                while (!token.IsCancellationRequested)
                {
                    byte packetType;
                    byte[] packet;
                    if (!TryReadPacket(stream, out packetType, out packet))
                        break;

                    // Every packet type refreshes liveness, including ones this loop ignores.
                    last_packet_time = DateTime.UtcNow;

                    if (packetType == PreviewFramePacket)
                    {
                        // Throttled frames are dropped, not queued.
                        if (ShouldPushFrame())
                        {
                            SafeInvoke(action_canon_frame_done, packet);
                        }
                    }
                    else if (packetType == CapturePacket)
                    {
                        // Runs on the receive thread, so the file write delays reading the next
                        // packet.
                        SaveCapture(packet);
                    }
                    else if (packetType == StatusPacket)
                    {
                        // 给控件层预留状态扩展，当前库接口里没有单独状态回调。
                    }
                }
            }
            catch
            {
            }
            finally
            {
                // Runs however the loop ends: peer close, bad length, or cancellation. The app is
                // told the camera disconnected unless a newer connection has replaced this one.
                bool replaced;
                lock (conn_lock)
                {
                    // When Close caused the cancellation, tcp_client is already null, so this
                    // counts as not replaced and the callback fires.
                    replaced = token.IsCancellationRequested && tcp_client != null;
                    if (!replaced)
                        Disconnect();
                }
                if (!replaced)
                    SafeInvoke(action_canon_camera_disconnected);
            }
        }

        /// <summary>
        /// A second Init while the loop is running only sets the flag again; no second task is
        /// started.
        /// </summary>
        private static void StartKeepAliveLoop()
        {
            keep_alive_enabled = true;
            if (keep_alive_task != null && !keep_alive_task.IsCompleted)
                return;

            keep_alive_task = Task.Run(() =>
            {
                while (keep_alive_enabled)
                {
                    try
                    {
                        if (EnsureConnected())
                        {
                            TrySendCommandNoThrow("heartbeat");
                        }
                    }
                    catch
                    {
                    }

                    // The 8-second window in IsCommunicationOk spans four of these periods, but it
                    // stays open only if the peer sends packets back.
                    Thread.Sleep(2000);
                }
            });
        }

        /// <summary>
        /// Treats a failed write as a lost connection: it drops the client and notifies the
        /// application, and the next keep-alive tick reconnects.
        /// </summary>
        private static void TrySendCommandNoThrow(string command)
        {
            try
            {
                SendCommand(command);
            }
            catch
            {
                Disconnect();
                SafeInvoke(action_canon_camera_disconnected);
            }
        }

        /// <summary>
        /// For example, with an interval of 100 and frames arriving at 0, 40 and 100 ms, the first
        /// and third are forwarded and the second is dropped.
        /// </summary>
        private static bool ShouldPushFrame()
        {
            if (live_frame_interval_millsec <= 0)
                return true;

            DateTime now = DateTime.UtcNow;
            if (last_frame_time == DateTime.MinValue || (now - last_frame_time).TotalMilliseconds >= live_frame_interval_millsec)
            {
                last_frame_time = now;
                return true;
            }

            return false;
        }

        private static void SaveCapture(byte[] jpegBytes)
        {
            try
            {
                // The application receives an empty string both for an empty payload and for any
                // failure to save.
                if (jpegBytes == null || jpegBytes.Length == 0)
                {
                    SafeInvoke(action_canon_pho_done, string.Empty);
                    return;
                }

                string cacheDir = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(cacheDir))
                    Directory.CreateDirectory(cacheDir);

                cacheDir = AppDomain.CurrentDomain.BaseDirectory + "cache\\capture";
                if (!Directory.Exists(cacheDir))
                    Directory.CreateDirectory(cacheDir);

                // Each capture gets a new GUID name, so earlier files are never overwritten.
                // Backslash separators assume Windows paths under the application's base
                // directory.
                string filePath = AppDomain.CurrentDomain.BaseDirectory + "cache\\capture\\" + Guid.NewGuid().ToString() + ".jpg";
                File.WriteAllBytes(filePath, jpegBytes);
                SafeInvoke(action_canon_pho_done, filePath);
            }
            catch
            {
                SafeInvoke(action_canon_pho_done, string.Empty);
            }
        }

        /// <summary>
        /// Returns the path written, or null for a blank path or any I/O error. Missing directories
        /// are created; a bare file name is written relative to the current directory.
        /// </summary>
        private static string SaveToPath(string filePath, byte[] bytes)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return null;

            try
            {
                string dir = Path.GetDirectoryName(filePath);
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);

                File.WriteAllBytes(filePath, bytes);
                return filePath;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Example: ("", " ", "a") returns "a"; a null array or all-blank values return null.
        /// </summary>
        private static string FirstNonEmpty(params string[] values)
        {
            if (values == null)
                return null;

            foreach (string v in values)
            {
                if (!string.IsNullOrWhiteSpace(v))
                    return v;
            }
            return null;
        }

        /// <summary>
        /// Uses the same layout TryReadPacket reads. For example, a 300-byte payload gets length
        /// bytes 2C 01 00 00 whatever the host byte order.
        /// </summary>
        private static void WritePacket(NetworkStream stream, byte packetType, byte[] payload)
        {
            if (payload == null)
                payload = new byte[0];

            byte[] header = new byte[5];
            header[0] = packetType;
            byte[] lenBytes = BitConverter.GetBytes(payload.Length);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(lenBytes);
            Buffer.BlockCopy(lenBytes, 0, header, 1, 4);

            stream.Write(header, 0, header.Length);
            if (payload.Length > 0)
                stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        /// <summary>
        /// Returns false when the stream ends before a full packet arrives. It throws
        /// InvalidDataException for lengths that are negative or above 32 MiB (33554432), and the
        /// receive loop's catch then ends that loop. A zero length yields an empty array.
        /// </summary>
        private static bool TryReadPacket(NetworkStream stream, out byte packetType, out byte[] payload)
        {
            packetType = 0;
            payload = null;

            byte[] header = new byte[5];
            if (!ReadExactly(stream, header, 5))
                return false;

            packetType = header[0];
            byte[] lenBytes = new byte[4];
            Buffer.BlockCopy(header, 1, lenBytes, 0, 4);
            if (!BitConverter.IsLittleEndian)
                Array.Reverse(lenBytes);

            int payloadLen = BitConverter.ToInt32(lenBytes, 0);
            if (payloadLen < 0 || payloadLen > 32 * 1024 * 1024)
                throw new InvalidDataException("invalid packet length");

            payload = new byte[payloadLen];
            if (payloadLen > 0 && !ReadExactly(stream, payload, payloadLen))
                return false;

            return true;
        }

        /// <summary>
        /// A single Read can return fewer bytes than asked, so this loops. A return of 0 means the
        /// peer closed, and any partial data is discarded.
        /// </summary>
        private static bool ReadExactly(NetworkStream stream, byte[] buffer, int length)
        {
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }

        /// <summary>
        /// Swallows callback exceptions so a failing handler cannot stop the receive loop or the
        /// keep-alive task.
        /// </summary>
        private static void SafeInvoke(Action action)
        {
            try
            {
                if (action != null)
                    action.Invoke();
            }
            catch
            {
            }
        }

        private static void SafeInvoke<T>(Action<T> action, T arg)
        {
            try
            {
                if (action != null)
                    action.Invoke(arg);
            }
            catch
            {
            }
        }
    }
}
