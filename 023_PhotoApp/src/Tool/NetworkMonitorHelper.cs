using System;
using System.Threading;
using System.Threading.Tasks;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp.Tool
{
    /// <summary>The network as last checked: connected or not, and how good.</summary>
    public class NetworkStatus
    {
        public NetworkState State { get; set; } = NetworkState.Unknown;
        public NetworkQuality Quality { get; set; } = NetworkQuality.Unknown;
        /// <summary>Round trip to the platform host in ms (-1 when it did not answer).</summary>
        public long LatencyMs { get; set; } = -1;
        public DateTime CheckTime { get; set; } = DateTime.Now;
    }

    /// <summary>
    /// Watches the network every few seconds (is a network up, does the platform host answer a
    /// ping and how fast) and raises NetworkStatusChanged when the state or quality changes.
    /// </summary>
    public class NetworkMonitorHelper
    {
        public static NetworkMonitorHelper Instance { get; } = new NetworkMonitorHelper();

        public event EventHandler<NetworkStatusChangedEventArgs> NetworkStatusChanged;
        public NetworkStatus CurrentStatus { get; private set; } = new NetworkStatus();

        /// <summary>Time between two checks.</summary>
        public int IntervalMs { get; set; } = 10000;

        private CancellationTokenSource cts;

        public void StartMonitoring()
        {
            if (cts != null) return;
            cts = new CancellationTokenSource();
            var token = cts.Token;
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try { Check(); }
                    catch (Exception ex) { Loger.error(ex); }
                    try { await Task.Delay(IntervalMs, token); }
                    catch (TaskCanceledException) { break; }
                }
            });
        }

        public void StopMonitoring()
        {
            cts?.Cancel();
            cts = null;
        }

        /// <summary>Checks once and raises the event when something changed.</summary>
        public NetworkStatus Check()
        {
            var status = new NetworkStatus { CheckTime = DateTime.Now };
            if (!NetworkHelper.IsNetworkAvailable())
            {
                status.State = NetworkState.Disconnected;
            }
            else
            {
                var host = NetworkHelper.ExtractHostFromUrl(PlatHelper.url_base);
                var ping = string.IsNullOrWhiteSpace(host) ? null : NetworkHelper.PingHost(host);
                if (ping != null && ping.Success)
                {
                    status.State = NetworkState.Connected;
                    status.LatencyMs = ping.RoundtripTime;
                    status.Quality = ping.RoundtripTime < 50 ? NetworkQuality.Excellent
                        : ping.RoundtripTime < 150 ? NetworkQuality.Good
                        : ping.RoundtripTime < 400 ? NetworkQuality.Fair : NetworkQuality.Poor;
                }
                else
                {
                    // A network is up but the platform does not answer.
                    status.State = NetworkState.Limited;
                    status.Quality = NetworkQuality.Poor;
                }
            }

            var old = CurrentStatus;
            CurrentStatus = status;
            if (old.State != status.State || old.Quality != status.Quality)
                NetworkStatusChanged?.Invoke(this, new NetworkStatusChangedEventArgs(old, status));
            return status;
        }
    }
}
