/*
 * Holds the static state shared by the WebSocketHelper partial class: one ClientWebSocket,
 * timestamps, failure counters, and separate buffers, pending flags and guards for device-status
 * and heartbeat messages.
 */
using System;
using System.Net.WebSockets;
using System.Threading;
using Tool;
namespace PhotoApp.Tool
{
    public partial class WebSocketHelper 
    {

        /// <summary>
        /// Timestamps start at DateTime.MinValue, so the time elapsed since them stays very large
        /// until they are first set.
        /// </summary>
        private static DateTime _LastHeatTime = DateTime.MinValue;

        internal static int socket_data_receive_inteval_millsec = 1000;

        // ---------------------------------------------------------
        // 上次缓存心跳包的时间
        // ---------------------------------------------------------
        private static DateTime timedur_last_cache = DateTime.MinValue;

        // ---------------------------------------------------------
        // 620 远程授权验签连续失败计数
        // ---------------------------------------------------------
        private static int _auth_watcher_fail_count = 0;
        private static DateTime _auth_watcher_first_fail_time = DateTime.MinValue;

        private static ClientWebSocket client = null;


        private static bool _620_Tip_Warning_Once = false;

        // ====== 上报设备状态并发相关的字段和锁对象 ======

        private static byte[] bytes_report_device_status = null;
        private static byte[] bytes_report_heatbeat = null;


        private static bool need_report_device_status = false;
        private static bool need_report_heatbeat = false;

        private static DateTime last_send_device_status_time = DateTime.MinValue;
        private static DateTime last_send_heatbeat_time = DateTime.MinValue;

        private static DateTime device_status_prepare_send_time = DateTime.MinValue;
        private static DateTime heatbeat_prepare_send_time = DateTime.MinValue;

        private static int device_status_send_fail_count = 0;
        private static int heatbeat_send_fail_count = 0;

        /// <summary>
        /// These limits are readonly, so they stay fixed for the process lifetime: a count of 3 and
        /// intervals of 5 and 15 seconds.
        /// </summary>
        private static readonly int MAX_SEND_FAIL_COUNT = 3;
        private static readonly int SEND_RETRY_INTERVAL_SECONDS = 5;
        private static readonly int FORCE_RETRY_INTERVAL_SECONDS = 15;

        /// <summary>
        /// Each message type has its own lock object, so device-status and heartbeat state can be
        /// guarded independently.
        /// </summary>
        private static readonly object lock_send_device_status = new object();
        private static readonly object lock_send_heatbeat = new object();

        private static bool is_sending_device_status = false;
        private static bool is_sending_heatbeat = false;

        /// <summary>
        /// Created with an initial and maximum count of 1, so at most one caller holds it at a
        /// time.
        /// </summary>
        private static readonly SemaphoreSlim semaphore_send_all = new SemaphoreSlim(1, 1);

        private static byte[] heartBeatBytes = null;

    }
}
