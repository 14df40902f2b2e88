/*
 * Gathers local network facts and classifies connection failures for API error reporting.
 * GetLocalIpAddress and IsNetworkAvailable read the machine's interfaces, while ExtractHostFromUrl
 * and PingHost probe a server. DiagnoseNetworkConnection chains them to pick an ApiErrorType and
 * message: local adapter state first, then the server host, then a ping to the server. If that
 * ping fails, it pings an external host to tell a local outage from a server outage. All calls
 * block the caller, and the helpers turn exceptions into fallback values instead of rethrowing.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp.V3_X64_Uwp.ModelsServer.Services {
    /// <summary>
    /// 网络检测和诊断工具类
    /// </summary>
    public static class NetworkHelper {
        /// <summary>
        /// 获取本地IP地址（优先获取已启用网卡的IPv4地址）
        /// </summary>
        /// <returns>本地IP地址字符串</returns>
        public static string GetLocalIpAddress() {
            // Only interfaces that are up and not loopback count, ordered fastest first by their
            // reported Speed. So an adapter reporting 1000000000 bps is tried before one reporting
            // 100000000, and the first IPv4 address of the first adapter that has one is returned.
            try {
                // 获取所有网络接口
                var interfaces = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => ni.OperationalStatus == OperationalStatus.Up &&
                               ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    .OrderByDescending(ni => ni.Speed);

                // 尝试从网卡获取IPv4地址
                foreach (var ni in interfaces) {
                    var ipProperties = ni.GetIPProperties();
                    var ipAddresses = ipProperties.UnicastAddresses
                        .Where(addr => addr.Address.AddressFamily == AddressFamily.InterNetwork)
                        .Select(addr => addr.Address)
                        .ToList();

                    // Only IPv4 addresses are kept, so an interface with only IPv6 addresses is
                    // passed over.
                    if (ipAddresses.Any()) {
                        return ipAddresses.First().ToString();
                    }
                }

                // 如果没有找到网卡IP，尝试获取主机名对应的IP
                var host = Dns.GetHostEntry(Dns.GetHostName());
                // Reached only when no qualifying interface has an IPv4 address. It falls back to
                // the DNS entry for the host name and returns "未知" when that holds no IPv4 address
                // either.
                var hostIp = host.AddressList.FirstOrDefault(ip => ip.AddressFamily == AddressFamily.InterNetwork);
                return hostIp?.ToString() ?? "未知";
            } catch (Exception ex) {
                // Any exception from enumeration or DNS is logged and yields the same "未知" string,
                // so callers cannot tell a failure from a missing address.
                Loger.error($"获取本地IP地址失败: {ex}");
                return "未知";
            }
        }

        /// <summary>
        /// 检查网络接口是否可用（本地网卡是否已连接）
        /// </summary>
        /// <returns>本地网络是否可用</returns>
        public static bool IsNetworkAvailable() {
            try {
                // Reports only whether some interface is connected, not whether the server or the
                // internet is reachable. An exception is treated as no network.
                return NetworkInterface.GetIsNetworkAvailable();
            } catch {
                return false;
            }
        }

        /// <summary>
        /// 从URL中提取主机名/IP地址
        /// </summary>
        public static string ExtractHostFromUrl(string url) {
            try {
                // Null, empty or whitespace input returns null without attempting to parse.
                if (string.IsNullOrWhiteSpace(url)) {
                    return null;
                }

                var uri = new Uri(url);
                return uri.Host;
            } catch {
                // 如果URI解析失败，尝试简单提取
                try {
                    var parts = url.Replace("https://", "").Replace("http://", "").Split('/');
                    return parts.FirstOrDefault();
                } catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// Ping测试主机连通性
        /// </summary>
        public static PingResult PingHost(string host, int timeout = 3000) {
            // The result starts as a failure, so any path that never gets a successful reply
            // leaves Success false.
            var result = new PingResult {
                Host = host,
                Success = false,
                ErrorMessage = ""
            };

            try {
                using (var ping = new Ping()) {
                    // Ping.Send blocks the calling thread for up to timeout milliseconds.
                    // RoundtripTime is filled only on success and stays 0 otherwise.
                    var reply = ping.Send(host, timeout);
                    
                    if (reply.Status == IPStatus.Success) {
                        result.Success = true;
                        result.RoundtripTime = reply.RoundtripTime;
                        result.ErrorMessage = "连接成功";
                    } else {
                        result.Success = false;
                        result.ErrorMessage = $"Ping失败: {reply.Status}";
                    }
                }
            } catch (PingException ex) {
                // PingException and any other exception are both reported as failures with
                // different message prefixes, and neither escapes the method.
                result.Success = false;
                result.ErrorMessage = $"Ping异常: {ex.Message}";
            } catch (Exception ex) {
                result.Success = false;
                result.ErrorMessage = $"Ping失败: {ex.Message}";
            }

            return result;
        }

        /// <summary>
        /// 综合网络诊断 - 更精确地判断断网原因
        /// </summary>
        public static NetworkDiagnosticResult DiagnoseNetworkConnection(string serverUrl) {
            // Each early return leaves later fields unset, so PingResult and possibly ServerHost
            // are null when the local network or host check fails.
            var result = new NetworkDiagnosticResult {
                ServerUrl = serverUrl,
                Timestamp = DateTime.Now
            };

            // 1. 检查本地网络接口是否可用
            result.IsLocalNetworkAvailable = IsNetworkAvailable();
            
            if (!result.IsLocalNetworkAvailable) {
                result.DiagnosticMessage = "本地网络不可用（网卡未连接或已禁用）";
                result.ErrorType = ApiErrorType.NetworkDisconnected;
                return result;
            }

            // 2. 提取服务器主机名
            result.ServerHost = ExtractHostFromUrl(serverUrl);
            
            // An unparsable or empty URL is classed as ConfigurationError without any network
            // probe.
            if (string.IsNullOrWhiteSpace(result.ServerHost)) {
                result.DiagnosticMessage = "无法从URL中提取服务器主机名";
                result.ErrorType = ApiErrorType.ConfigurationError;
                return result;
            }

            // 3. 尝试Ping服务器
            result.PingResult = PingHost(result.ServerHost, 5000);
            
            // The server ping uses a 5000 ms timeout, and a failure adds a 3000 ms ping to an
            // external host. So this method can block for about eight seconds plus name
            // resolution.
            if (!result.PingResult.Success) {
                // Ping失败，可能是网络问题或服务器离线
                // 再ping一个已知稳定的地址判断是否是本地网络问题
                var baiduPing = PingHost("www.baidu.com", 3000);
                
                // If the external host is also unreachable, the fault is taken as local
                // (NetworkDisconnected). If it answers, the server itself is blamed
                // (ServerNoResponse).
                if (!baiduPing.Success) {
                    // 连国内常用网站都ping不通，说明本地网络有问题
                    result.DiagnosticMessage = "本地网络连接异常，无法访问外部网络";
                    result.ErrorType = ApiErrorType.NetworkDisconnected;
                } else {
                    // 能访问外网，但ping不通目标服务器
                    result.DiagnosticMessage = $"服务器 {result.ServerHost} 无法连接（{result.PingResult.ErrorMessage}），服务器可能离线或被防火墙拦截";
                    result.ErrorType = ApiErrorType.ServerNoResponse;
                }
                
                return result;
            }

            // 4. Ping成功但应用返回空响应 - 可能是服务器应用问题
            result.DiagnosticMessage = $"网络连接正常（Ping: {result.PingResult.RoundtripTime}ms），但服务器返回空响应，服务器应用可能处于故障或维护状态";
            result.ErrorType = ApiErrorType.ServerMaintenance;
            
            return result;
        }
    }

    /// <summary>
    /// Ping结果
    /// </summary>
    public class PingResult {
        /// <summary>主机地址</summary>
        public string Host { get; set; }
        
        /// <summary>是否成功</summary>
        public bool Success { get; set; }
        
        /// <summary>往返时间（毫秒）</summary>
        public long RoundtripTime { get; set; }
        
        /// <summary>错误信息</summary>
        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// 网络诊断结果
    /// </summary>
    public class NetworkDiagnosticResult {
        /// <summary>服务器URL</summary>
        public string ServerUrl { get; set; }
        
        /// <summary>服务器主机名/IP</summary>
        public string ServerHost { get; set; }
        
        /// <summary>诊断时间</summary>
        public DateTime Timestamp { get; set; }
        
        /// <summary>本地网络是否可用</summary>
        public bool IsLocalNetworkAvailable { get; set; }
        
        /// <summary>Ping测试结果</summary>
        public PingResult PingResult { get; set; }
        
        /// <summary>诊断消息</summary>
        public string DiagnosticMessage { get; set; }
        
        /// <summary>推荐的错误类型</summary>
        public ApiErrorType ErrorType { get; set; }
    }
}
