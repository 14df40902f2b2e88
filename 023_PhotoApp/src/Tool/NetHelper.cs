using System;
using System.Threading;
using System.Threading.Tasks;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The network start-up: waits (until the token cancels) for a network to come up, then checks
    /// the platform once, so the log tells whether the station started with a working connection.
    /// </summary>
    internal class NetHelper
    {
        internal static NetHelper Inst { get; } = new NetHelper();

        /// <summary>True once the network and the platform check are done.</summary>
        internal bool Ready { get; private set; }

        internal async Task InitAsync(CancellationToken token)
        {
            try
            {
                while (!NetworkHelper.IsNetworkAvailable())
                {
                    await Task.Delay(1000, token);
                }
                var status = NetworkMonitorHelper.Instance.Check();
                Loger.info("网络启动检查：" + status.State + "，" + status.Quality + "，" + status.LatencyMs + "ms");
                Ready = true;
            }
            catch (TaskCanceledException)
            {
                Loger.info("网络启动检查：等待网络超时");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
