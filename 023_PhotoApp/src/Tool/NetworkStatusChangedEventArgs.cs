/*
 * Event payload carrying a network status transition as the previous and current NetworkStatus
 * values. Both are set once by the constructor and are read-only afterwards.
 */
using System;
using System.Net.NetworkInformation;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 网络状态变化事件参数
    /// </summary>
    public class NetworkStatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// 旧状态
        /// </summary>
        public NetworkStatus OldStatus { get; }

        /// <summary>
        /// 新状态
        /// </summary>
        public NetworkStatus NewStatus { get; }

        /// <summary>
        /// No check is made, so old and new may be equal.
        /// </summary>
        public NetworkStatusChangedEventArgs(NetworkStatus oldStatus, NetworkStatus newStatus)
        {
            OldStatus = oldStatus;
            NewStatus = newStatus;
        }
    }
}
