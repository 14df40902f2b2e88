/*
 * Runs the process in one of two modes chosen from the command-line arguments: a silent background
 * mode that hosts a UnifiedTcpServer, or an admin mode that opens a Windows Forms window; with
 * neither, it exits at once. Silent mode takes a machine-wide named mutex so only one instance
 * runs, checks the database, resolves the port, starts the server and then blocks the main thread
 * until process exit signals it. A background watchdog polls the server and restarts it with
 * delays and a cooldown, sharing the static server and port fields with the main thread. All
 * diagnostics are appended to a daily log file under the executable's folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;

namespace Service.BadgePrint.Local
{
    static class Program
    {
        /// <summary>
        /// The "Global\" prefix puts the mutex in the machine-wide namespace, so an instance
        /// started in another user session also sees it.
        /// </summary>
        private const string MUTEX_NAME = "Global\\Service.BadgePrint.Local.SingleInstance";

        /// <summary>
        /// Shared between the main thread and the watchdog task; replaced by a new instance on each
        /// successful restart attempt.
        /// </summary>
        private static UnifiedTcpServer _silentServer;
        private static int _silentPort;
        private const int WATCHDOG_INTERVAL_MS = 5000;
        private const int RETRY_DELAY_MS = 3000;
        private const int MAX_RETRIES = 5;
        /// <summary>
        /// Waited out once consecutive watchdog failures exceed MAX_RETRIES, before the counter is
        /// reset to zero.
        /// </summary>
        private const int COOLDOWN_MS = 30000;
        /// <summary>
        /// Stays unsignaled until the ProcessExit handler sets it, which keeps RunSilentMode, and
        /// therefore the mutex, alive for the life of the process.
        /// </summary>
        private static readonly ManualResetEvent _exitEvent = new ManualResetEvent(false);

        [STAThread]
        static void Main(string[] args)
        {
            // Silent flags match at any position and ignore case, and they are checked before
            // admin, so "admin --silent" runs in silent mode.
            bool isSilentMode = args != null &&
                (args.Any(a => a.Equals("--silent", StringComparison.OrdinalIgnoreCase) ||
                              a.Equals("-silent", StringComparison.OrdinalIgnoreCase) ||
                              a.Equals("--background", StringComparison.OrdinalIgnoreCase)));
            // Admin mode needs "admin" as the first argument, compared case-sensitively.
            bool isAdminMode = args != null && args.Length > 0 && args[0] == "admin";

            if (isSilentMode)
            {
                RunSilentMode(args);
            }
            else if (isAdminMode)
            {
                System.Windows.Forms.Application.EnableVisualStyles();
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new Form1());
            }
            else
            {
                Environment.Exit(0);
            }
        }

        private static void RunSilentMode(string[] args)
        {
            bool createdNew;
            // When createdNew is false, another process already holds the name; the using block
            // disposes the handle only after the exit wait returns.
            using (new Mutex(true, MUTEX_NAME, out createdNew))
            {
                if (!createdNew)
                {
                    LogSilent("检测到已有实例在运行，本次启动已取消");
                    return;
                }

                AppDomain.CurrentDomain.ProcessExit += (s, e) =>
                {
                    StopSilentServer();
                    _exitEvent.Set();
                };
                AppDomain.CurrentDomain.UnhandledException += (s, e) =>
                {
                    LogSilent($"未处理异常: {e.ExceptionObject}");
                };

                try
                {
                    PrintRecordDatabase.CheckDatabase();
                    LogSilent("数据库初始化成功");
                }
                catch (Exception ex)
                {
                    LogSilent("数据库初始化失败: " + ex.Message);
                    // Returning leaves the using block, so the process ends without a server and
                    // the mutex is released.
                    return;
                }

                _silentPort = 18080;
                // The bound stops at Length - 1, so args[i + 1] always exists; "--port 9000" gives
                // 9000, while "--port 80" is outside 1000–65535 and keeps 18080.
                for (int i = 0; i < args.Length - 1; i++)
                {
                    if (args[i].Equals("--port", StringComparison.OrdinalIgnoreCase) &&
                        int.TryParse(args[i + 1], out int p) && p >= 1000 && p <= 65535)
                    {
                        _silentPort = p;
                        break;
                    }
                }
                // The config file is read only when no "--port" flag appears at all, so an invalid
                // "--port" value falls back to 18080 rather than to the file.
                if (!args.Any(a => a.Equals("--port", StringComparison.OrdinalIgnoreCase)))
                {
                    _silentPort = LoadPortFromConfig(_silentPort);
                }

                // A failed first start is not fatal; the watchdog notices it on its first poll,
                // five seconds later.
                if (!StartSilentServer())
                {
                    LogSilent("首次启动服务失败，将由看门狗重试");
                }
                StartWatchdog();

                LogSilent("进程已就绪，等待退出信号...");
                _exitEvent.WaitOne();
                LogSilent("进程正在退出");
            }
        }

        private static bool StartSilentServer()
        {
            try
            {
                // An already running server is kept, so repeated calls never create a second
                // listener.
                if (_silentServer != null && _silentServer.IsRunning) return true;
                _silentServer = new UnifiedTcpServer();
                _silentServer.OnLog += LogSilent;
                if (_silentServer.Start(_silentPort))
                {
                    LogSilent($"TCP服务已启动，端口: {_silentPort}");
                    return true;
                }
                LogSilent("TCP服务启动失败");
                return false;
            }
            catch (Exception ex)
            {
                LogSilent("TCP服务启动异常: " + ex.Message);
                return false;
            }
        }

        private static void StopSilentServer()
        {
            try
            {
                if (_silentServer != null && _silentServer.IsRunning)
                {
                    _silentServer.Stop();
                    LogSilent("TCP服务已停止");
                }
            }
            catch { }
        }

        private static void StartWatchdog()
        {
            Task.Run(async () =>
            {
                int consecutiveFailures = 0;
                LogSilent("看门狗已启动");
                while (true)
                {
                    try { await Task.Delay(WATCHDOG_INTERVAL_MS); } catch { break; }
                    if (_silentServer != null && _silentServer.IsRunning)
                    {
                        consecutiveFailures = 0;
                    }
                    else
                    {
                        // Trace: each poll that finds the server down adds one; on failures 1
                        // through 5 it waits 3 s before retrying, and on the sixth it waits 30 s
                        // and resets the count first.
                        consecutiveFailures++;
                        LogSilent($"看门狗检测到服务异常 (第 {consecutiveFailures} 次)");
                        if (consecutiveFailures > MAX_RETRIES)
                        {
                            LogSilent($"连续恢复失败 {MAX_RETRIES} 次，进入冷却期 {COOLDOWN_MS / 1000} 秒");
                            await Task.Delay(COOLDOWN_MS);
                            consecutiveFailures = 0;
                        }
                        else
                        {
                            await Task.Delay(RETRY_DELAY_MS);
                        }
                        StopSilentServer();
                        if (StartSilentServer())
                        {
                            LogSilent("服务已自动恢复");
                            // A successful restart clears the count, so a later outage starts
                            // again with short 3-second retries.
                            consecutiveFailures = 0;
                        }
                    }
                }
            });
        }

        private static int LoadPortFromConfig(int defaultPort)
        {
            try
            {
                string configPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
                if (File.Exists(configPath))
                {
                    string[] lines = File.ReadAllLines(configPath);
                    foreach (string line in lines)
                    {
                        // Lines with no '=' or with more than one are skipped; the first valid
                        // "port" entry wins, for example "port = 9100" gives 9100.
                        string[] parts = line.Split(new char[] { '=' });
                        if (parts.Length == 2)
                        {
                            string key = parts[0].Trim();
                            string value = parts[1].Trim();
                            if (key == "port" && int.TryParse(value, out int port) && port >= 1000 && port <= 65535)
                            {
                                return port;
                            }
                        }
                    }
                }
            }
            catch { }
            // Reached when the file is missing, unreadable, or has no valid port entry.
            return defaultPort;
        }

        private static void LogSilent(string message)
        {
            try
            {
                string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
                if (!Directory.Exists(logDir)) Directory.CreateDirectory(logDir);
                // One file per local day, named from the date in yyyyMMdd form.
                string logFile = Path.Combine(logDir, $"silent_{DateTime.Now:yyyyMMdd}.log");
                string logLine = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}";
                // Any failure here is swallowed, so logging never throws into its callers,
                // including the watchdog loop and the unhandled-exception handler.
                File.AppendAllText(logFile, logLine);
            }
            catch { }
        }
    }
}
