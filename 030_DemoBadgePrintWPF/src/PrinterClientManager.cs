/*
 * Holds the application's single PrinterClient behind a lazily created singleton. It re-raises
 * each of the client's events through events of its own, so subscribers attach to the manager
 * once. Calls reach the client through GetPrinterClient, which creates and rewires a new client
 * after Dispose. Subscriptions on the manager's events survive that swap. Connection settings are
 * written into the client before ConnectAsync connects.
 */
using Newtonsoft.Json;
using System;
using System.Net.WebSockets;
using System.Threading.Tasks;

namespace Demo.BadgePrint.WPF
{
    public class PrinterClientManager
    {
        // 单例实例
        private static PrinterClientManager _instance;

        // 打印机客户端实例
        private PrinterClient _printerClient;

        // 事件定义
        public event EventHandler<PrintHeartBeatCallback> OnHeartBeatChanged;
        public event EventHandler<PrintTaskStatusCallback> OnTaskStatusChanged;
        public event EventHandler<PrinterStatusCallback> OnPrinterStatusChanged;
        public event EventHandler<PrinterInkCallback> OnInkStatusChanged;
        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;
        public event EventHandler<string> OnError;
        public event EventHandler<string> OnMessageReceived;

        // 单例属性
        public static PrinterClientManager Instance
        {
            get
            {
                // Double-checked locking: the outer null test avoids the lock once the instance
                // exists. The inner test stops two threads that both saw null from building two
                // managers.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = new PrinterClientManager();
                        }
                    }
                }
                return _instance;
            }
        }

        private static readonly object _lock = new object();
        private bool _isInitialized = false;
        private PrinterClientManager()
        {
            // 初始化打印机客户端
            InitializePrinterClient();
        }

        // 初始化打印机客户端
        private void InitializePrinterClient()
        {
            // The flag keeps events from being wired twice onto the same client; only Dispose
            // clears it.
            if (_isInitialized) return;
            _printerClient = new PrinterClient();
            _isInitialized = true;

            // 注册事件处理程序
            _printerClient.OnConnected += (s, e) => OnConnected?.Invoke(s, e);
            _printerClient.OnDisconnected += (s, e) => OnDisconnected?.Invoke(s, e);
            _printerClient.OnHeartBeatChanged += (s, taskStatus) => OnHeartBeatChanged?.Invoke(s, taskStatus);
            _printerClient.OnTaskStatusChanged += (s, taskStatus) => OnTaskStatusChanged?.Invoke(s, taskStatus);
            _printerClient.OnPrinterStatusChanged += (s, printerStatus) => OnPrinterStatusChanged?.Invoke(s, printerStatus);
            _printerClient.OnInkStatusChanged += (s, inkStatus) => OnInkStatusChanged?.Invoke(s, inkStatus);
            _printerClient.OnError += (s, errorMsg) => OnError?.Invoke(s, errorMsg);
            _printerClient.OnMessageReceived += (s, message) => OnMessageReceived?.Invoke(s, message);
        }

        // 获取打印机客户端实例
        public PrinterClient GetPrinterClient()
        {
            if (!_isInitialized)
            {
                InitializePrinterClient();
            }
            // After Dispose this returns a new client whose ServerIp and ServerPort the manager
            // has not set, so they must be set again before connecting.
            return _printerClient;
        }

        // 直接连接方法
        public async Task<bool> ConnectAsync(string serverIp, int serverPort)
        {
            var client = GetPrinterClient();
            // Address and port are written into the client before the connect call reads them.
            client.ServerIp = serverIp;
            client.ServerPort = serverPort;
            return await client.ConnectAsync();
        }

        // 直接断开连接方法
        public void Disconnect()
        {
            GetPrinterClient()?.Disconnect();
        }

        // 直接取消打印任务方法
        public async Task<bool> CancelPrintTaskAsync(string taskId)
        {
            return await GetPrinterClient()?.CancelPrintTaskAsync(taskId);
        }

        // 属性访问方法
        public bool IsConnected => GetPrinterClient()?.IsConnected ?? false;
        public string ServerIp => GetPrinterClient()?.ServerIp ?? "";
        public int ServerPort => GetPrinterClient()?.ServerPort ?? 0;

        // 配置方法
        public void SetServerIp(string ip)
        {
            GetPrinterClient().ServerIp = ip;
        }

        public void SetServerPort(int port)
        {
            GetPrinterClient().ServerPort = port;
        }

        // 释放资源
        public void Dispose()
        {
            _printerClient?.Dispose();
            // Clearing the flag makes the next GetPrinterClient build and wire a new client.
            _isInitialized = false;
        }
    }
}
