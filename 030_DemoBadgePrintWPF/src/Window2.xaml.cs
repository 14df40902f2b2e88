/*
 * Hosts the control window for a badge printer service: it connects through the shared
 * PrinterClientManager, tracks connection and heartbeat health, mirrors server-pushed task status
 * into a grid-bound list backed by PrintTaskDatabase, persists IP, port and the heartbeat option
 * through AppSettingsManager, and keeps a capped on-screen log. The constructor fixes the setup
 * order: list and database first, then saved settings, then manager event subscriptions, and only
 * then the handlers that auto-save settings. Timer callbacks run on pool threads, and these and
 * the manager event handlers hop onto the Dispatcher before touching controls or the task list.
 * The flags _isManualDisconnect, _isReconnecting and _isHeartbeatConnected are shared between
 * those paths and decide whether a lost link starts the five-second reconnect loop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

using Demo.BadgePrint.WPF.Tool;
namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// Window2.xaml 的交互逻辑
    /// </summary>
    public partial class Window2 : Window
    {
        /// <summary>
        /// Shared client taken from PrinterClientManager; used for heartbeat control, IsConnected
        /// checks and the reconnect loop's ConnectAsync, while the connect and disconnect buttons
        /// go through the manager itself.
        /// </summary>
        private PrinterClient _printerClient;
        /// <summary>
        /// One-second timer that drives CheckHeartbeatStatus; it is null while monitoring is
        /// stopped, and its callback runs on a thread-pool thread.
        /// </summary>
        private Timer _heartbeatTimer;
        /// <summary>
        /// Five-second timer that drives AttemptReconnect; created only in StartReconnectAttempts,
        /// where _isReconnecting makes a second start while a loop is active a no-op.
        /// </summary>
        private Timer _reconnectTimer;
        /// <summary>
        /// Result of the previous heartbeat check. CheckHeartbeatStatus acts only when this was
        /// true and the new check fails, so a lost link starts one reconnect rather than one per
        /// tick.
        /// </summary>
        private bool _isHeartbeatConnected = false;
        /// <summary>
        /// Time of the last heartbeat message, or of the last monitoring start; written on the UI
        /// thread and compared against a 6-second limit by the timer callback.
        /// </summary>
        private DateTime _lastHeartbeatTime;
        /// <summary>
        /// Suppresses reconnecting in the disconnect and error handlers and makes AttemptReconnect
        /// return early. UpdateConnectionStatus overwrites it from its second parameter on every
        /// call.
        /// </summary>
        private bool _isManualDisconnect = false;
        /// <summary>
        /// Cleared only by StopReconnectAttempts.
        /// </summary>
        private bool _isReconnecting = false;
        /// <summary>
        /// Timestamp of the most recent reconnect try, used only for that try's status text and log
        /// lines.
        /// </summary>
        private DateTime _lastReconnectAttempt;
        /// <summary>
        /// Set as the grid's ItemsSource, so adds, updates and clears show up in the grid; every
        /// change to it in this window happens on the UI thread.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PrintTaskInfo> _taskList;
        private PrintTaskDatabase _database;
        /// <summary>
        /// Taken around each access to _taskList in this window, including the snapshot
        /// ClearAllTasks takes before its awaits.
        /// </summary>
        private readonly object _taskListLock = new object(); // 线程安全锁
        /// <summary>
        /// AddLog trims the text box to this many non-empty lines, dropping the oldest first.
        /// </summary>
        private const int MAX_LOG_LINES = 500; // 日志最大行数

        /// <summary>
        /// The order matters: InitializeData creates the list and database used by later steps,
        /// LoadSavedSettings sets the checkbox that InitializePrinterClient reads, and the
        /// auto-save handlers are attached last so filling the fields from stored settings does not
        /// immediately write them back.
        /// </summary>
        public Window2()
        {
            InitializeComponent();
            this.trans();

            InitializeData();

            LoadSavedSettings();

            InitializePrinterClient();


            AttachSettingsChangeHandlers();

            // 调试模式下设置默认IP
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // The change handlers are already attached at this point, so this assignment runs
                // SaveCurrentSettings and stores the loopback address through AppSettingsManager.
                txtPrinterIP.Text = "127.0.0.1";
            }
        }


        private void InitializeData()
        {
            // 初始化任务列表
            _taskList = new System.Collections.ObjectModel.ObservableCollection<PrintTaskInfo>();
            // Bound before the database load so rows added by LoadTasksFromDatabase appear through
            // the binding.
            dgTaskList.ItemsSource = _taskList;

            // 初始化数据库
            try
            {
                // If this constructor throws, _database stays null and history is not loaded; the
                // window still opens, and later database calls report their failures through their
                // own catch blocks.
                _database = new PrintTaskDatabase();
                AddLog($"数据库初始化成功: {_database.GetDatabasePath()}");

                // 从数据库加载历史任务
                LoadTasksFromDatabase();
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"数据库初始化失败: {ex.Message}");
            }
        }

        private void LoadSavedSettings()
        {
            // Fills the IP, port and heartbeat controls from stored settings. This runs before the
            // save handlers are attached, so these assignments do not trigger SaveCurrentSettings;
            // on an exception the controls keep whatever values they had.
            try
            {
                var settingsManager = AppSettingsManager.Instance;
                var printerSettings = settingsManager.GetPrinterSettings();

                // 加载设置到UI（IP格式在加载时已验证，直接使用）
                txtPrinterIP.Text = printerSettings.IpAddress;
                txtPrinterPort.Text = printerSettings.Port.ToString();

                // 加载心跳检测CheckBox状态
                cbEnableHeartbeat.IsChecked = printerSettings.EnableHeartbeat;

                AddLog($"已加载配置: IP={printerSettings.IpAddress}, Port={printerSettings.Port}, Heartbeat={printerSettings.EnableHeartbeat}");

                // 显示配置文件位置
                var settingsInfo = settingsManager.GetSettingsInfo();
                AddLog(settingsInfo);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"加载配置失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 附加设置变化的事件处理器
        /// </summary>
        private void AttachSettingsChangeHandlers()
        {
            // 当IP地址或端口发生变化时自动保存
            txtPrinterIP.TextChanged += (s, e) => SaveCurrentSettings();
            // Every keystroke in either box saves at once; for example typing 9100 into an empty
            // port box saves 9, 91, 910 and 9100 in turn, and an empty or non-numeric port is
            // logged and not saved.
            txtPrinterPort.TextChanged += (s, e) => SaveCurrentSettings();

            // 心跳检测CheckBox状态变化时自动保存
            cbEnableHeartbeat.Checked += (s, e) => SaveCurrentSettings();
            cbEnableHeartbeat.Unchecked += (s, e) => SaveCurrentSettings();
        }

        /// <summary>
        /// 保存当前设置到配置文件
        /// </summary>
        private void SaveCurrentSettings()
        {
            // Takes the trimmed IP as-is and saves only when the trimmed port parses as an int.
            // The heartbeat flag is true only for a checked box, so a null IsChecked counts as
            // off. Failures come back either as a false result or an exception, and both are only
            // logged.
            try
            {
                // IP格式在输入时已验证，直接使用
                string ipAddress = txtPrinterIP.Text.Trim();

                // 尝试解析端口
                if (int.TryParse(txtPrinterPort.Text.Trim(), out int port))
                {
                    var settingsManager = AppSettingsManager.Instance;

                    // 从CheckBox获取心跳检测状态
                    bool enableHeartbeat = cbEnableHeartbeat.IsChecked == true;

                    bool success = settingsManager.SavePrinterSettings(ipAddress, port, enableHeartbeat);

                    if (success)
                    {
                        AddLog($"配置已保存: IP={ipAddress}, Port={port}, Heartbeat={enableHeartbeat}");
                    }
                    else
                    {
                        AddLog("保存配置失败");
                    }
                }
                else
                {
                    AddLog("端口格式错误，未保存配置");
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"保存配置异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 从数据库加载任务
        /// </summary>
        private void LoadTasksFromDatabase()
        {
            // Replaces the in-memory list with every stored task, building fresh PrintTaskInfo
            // rows from the stored identity, status and time fields; a failure is logged and
            // leaves the list as the lock block left it.
            try
            {
                var tasks = _database.GetAllTasks();
                lock (_taskListLock)
                {
                    _taskList.Clear();
                    foreach (var task in tasks)
                    {
                        var taskInfo = new PrintTaskInfo
                        {
                            TaskId = task.TaskId,
                            OrderId = task.OrderId,
                            TaskName = task.TaskName,
                            Status = task.Status,
                            CreateTime = task.CreateTime,
                            UpdateTime = task.UpdateTime
                        };
                        _taskList.Add(taskInfo);
                    }
                }
                AddLog($"从数据库加载了 {tasks.Count} 个任务");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"从数据库加载任务失败: {ex.Message}");
            }
        }

        /// <summary>
        /// 保存任务到数据库
        /// </summary>
        private void SaveTaskToDatabase(PrintTaskInfo taskInfo)
        {
            // Maps a grid row, including its display-text fields, to PrintTaskDbModel and hands it
            // to SaveOrUpdateTask, which callers here use both for new tasks and for later status
            // changes of the same task. Exceptions are logged and swallowed, so callers carry on
            // when a save fails.
            try
            {
                var dbModel = new PrintTaskDbModel
                {
                    TaskId = taskInfo.TaskId,
                    OrderId = taskInfo.OrderId,
                    TaskName = taskInfo.TaskName,
                    Status = taskInfo.Status,
                    StatusText = taskInfo.StatusText,
                    CreateTime = taskInfo.CreateTime,
                    UpdateTime = taskInfo.UpdateTime,
                    UpdateTimeText = taskInfo.UpdateTimeText,
                    CanCancel = taskInfo.CanCancel
                };
                AddLog("本地存储了: " + dbModel.TaskId + "," + dbModel.OrderId);
                _database.SaveOrUpdateTask(dbModel);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"保存任务到数据库失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Takes the shared client, sets the heartbeat label from the checkbox state
        /// LoadSavedSettings restored, then subscribes to the manager's events. Each handler runs
        /// its body through Dispatcher.Invoke so it touches controls and the task list on the UI
        /// thread whatever thread raises the event.
        /// </summary>
        private void InitializePrinterClient()
        {
            var clientManager = PrinterClientManager.Instance;
            _printerClient = clientManager.GetPrinterClient();

            // 初始化心跳检测状态显示
            if (cbEnableHeartbeat.IsChecked == true)
            {
                txtHeartbeatRunningStatus.Text = "[等待连接]".trans();
                txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Blue;
            }
            else
            {
                txtHeartbeatRunningStatus.Text = "[已禁用]".trans();
                txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Gray;
            }

            // UpdateConnectionStatus(true) also stops any reconnect loop. The client's heartbeat
            // is started only when the checkbox is ticked and it is not already running, and the
            // monitoring timer is restarted so the 6-second window begins now.
            clientManager.OnConnected += (s, e) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    UpdateConnectionStatus(true);
                    AddLog("已连接到打印机服务（全局连接）");

                    // 只有在心跳检测启用时才启动心跳检测
                    if (cbEnableHeartbeat.IsChecked == true)
                    {
                        if (_printerClient.IsHeartbeatRunning)
                        {
                            AddLog("心跳检测已在运行中");
                        }
                        else
                        {
                            AddLog("启动心跳检测...");
                            _printerClient.StartHeartbeatDetection();
                            AddLog($"心跳检测已启动，运行状态: {_printerClient.IsHeartbeatRunning}");

                            // 更新运行状态显示
                            txtHeartbeatRunningStatus.Text = "[运行中]".trans();
                            txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Green;
                        }
                        StartHeartbeatMonitoring();
                    }
                    else
                    {
                        AddLog("心跳检测已禁用，不启动心跳");
                    }
                });
            };

            // For a drop that was not user-initiated, UpdateConnectionStatus(false) starts the
            // five-second reconnect loop. For a manual disconnect the button handler has already
            // set the flag, so this only logs.
            clientManager.OnDisconnected += (s, e) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // 只有在非手动断开的情况下才启动重连
                    if (!_isManualDisconnect)
                    {
                        UpdateConnectionStatus(false);
                        AddLog("连接被断开，开始自动重连（全局连接）");
                    }
                    else
                    {
                        AddLog("手动断开连接完成（全局连接）");
                    }
                });
            };

            // UpdateTaskStatus takes the list lock and may add, update and save tasks.
            clientManager.OnTaskStatusChanged += (s, taskStatus) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    UpdateTaskStatus(taskStatus);
                    AddLog($"任务状态更新: {taskStatus.task_id} - {taskStatus.msg}");
                });
            };
            // Server heartbeats are logged only while the checkbox is ticked; this handler does
            // not touch _lastHeartbeatTime, which the raw message handler below sets.
            clientManager.OnHeartBeatChanged += (s, taskStatus) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    if (cbEnableHeartbeat.IsChecked == true) AddLog($"收到服务端心跳: {taskStatus.data}");
                });
            };

            clientManager.OnPrinterStatusChanged += (s, printerStatus) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    UpdatePrinterStatus(printerStatus);
                    AddLog($"打印机状态更新: {printerStatus.msg}");
                });
            };

            clientManager.OnInkStatusChanged += (s, inkStatus) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    UpdateInkStatus(inkStatus);
                    AddLog($"墨水状态更新: {inkStatus.msg}");
                });
            };

            // An error text containing any of the four connection keywords (connect, disconnect,
            // network, timeout) marks the link down and starts reconnecting unless a manual
            // disconnect is in effect; any other error is only logged.
            clientManager.OnError += (s, errorMsg) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    AddLog($"错误: {errorMsg}");

                    // 检测连接错误或超时，触发自动重连
                    if (errorMsg.Contains("连接") || errorMsg.Contains("断开") || errorMsg.Contains("网络") || errorMsg.Contains("超时"))
                    {
                        if (!_isManualDisconnect)
                        {
                            UpdateConnectionStatus(false);
                            AddLog($"检测到连接错误，开始自动重连 - {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
                        }
                    }
                });
            };

            // The heartbeat test is a plain substring match for the fragment "event":"00" in the
            // raw text; matching messages refresh _lastHeartbeatTime instead of being logged.
            clientManager.OnMessageReceived += (s, message) =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    // 过滤掉心跳消息，不显示在日志中
                    if (message.Contains("\"event\":\"00\"")) // 心跳消息
                    {
                        _lastHeartbeatTime = DateTime.Now;
                    }
                    else
                    {
                        AddLog($"收到消息: {message}");
                    }
                });
            };
        }

        /// <summary>
        /// Central state switch. Connected: buttons flip, the heartbeat timer restarts and any
        /// reconnect loop stops. Disconnected: the heartbeat timer stops and the indicator turns
        /// red; a manual disconnect stops reconnecting, any other drop starts it. The first line
        /// overwrites _isManualDisconnect from the parameter, so a call with the default false
        /// clears a manual flag set earlier.
        /// </summary>
        private void UpdateConnectionStatus(bool isConnected, bool isManualDisconnect = false)
        {
            _isManualDisconnect = isManualDisconnect;

            if (isConnected)
            {
                btnConnect.IsEnabled = false;
                btnDisconnect.IsEnabled = true;
                txtConnectionStatus.Text = "已连接".trans();
                txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Green;

                // Runs whether or not heartbeat checking is enabled, and also resets the 6-second
                // window.
                StartHeartbeatMonitoring();
                StopReconnectAttempts();
                _isManualDisconnect = false; // 重置手动断开标志
            }
            else
            {
                btnConnect.IsEnabled = true;
                btnDisconnect.IsEnabled = false;

                StopHeartbeatMonitoring();

                // 无论心跳检测是否启用，都更新状态显示
                UpdateHeartbeatStatus(false);

                if (isManualDisconnect)
                {
                    txtConnectionStatus.Text = "手动断开 - {0}".trans_fmt(DateTime.Now.ToString("HH:mm:ss"));
                    txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Orange;
                    StopReconnectAttempts(); // 手动断开时停止重连
                }
                else
                {
                    txtConnectionStatus.Text = "连接断开 - {0}".trans_fmt(DateTime.Now.ToString("HH:mm:ss"));
                    txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;

                    // 只有在非手动断开的情况下才启动重连
                    StartReconnectAttempts();
                }
            }
        }

        /// <summary>
        /// Disposes any earlier timer so only one check loop exists, then schedules
        /// CheckHeartbeatStatus at once and every 1000 ms.
        /// </summary>
        private void StartHeartbeatMonitoring()
        {
            // 启动心跳监控定时器，每秒检查一次
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = new System.Threading.Timer(CheckHeartbeatStatus, null, 0, 1000);
            // Resetting the timestamp starts the 6-second allowance from now rather than from a
            // heartbeat of an earlier connection.
            _lastHeartbeatTime = DateTime.Now;
        }

        /// <summary>
        /// A null timer is skipped, so this can be called repeatedly.
        /// </summary>
        private void StopHeartbeatMonitoring()
        {
            _heartbeatTimer?.Dispose();
            _heartbeatTimer = null;
        }

        /// <summary>
        /// Returns at once when a loop is already running, so repeated down signals from the
        /// disconnect event, error texts and heartbeat timeouts do not stack timers. The timer
        /// fires immediately and then every 5000 ms until StopReconnectAttempts disposes it, which
        /// happens on connect, manual disconnect and window close.
        /// </summary>
        private void StartReconnectAttempts()
        {
            if (_isReconnecting) return;

            _isReconnecting = true;
            // 启动重连定时器，每5秒尝试重连一次
            _reconnectTimer = new System.Threading.Timer(AttemptReconnect, null, 0, 5000);
            AddLog("开始自动重连...");
        }

        private void StopReconnectAttempts()
        {
            if (_reconnectTimer != null)
            {
                _reconnectTimer.Dispose();
                _reconnectTimer = null;
            }
            _isReconnecting = false;
        }

        /// <summary>
        /// Timer callback on a pool thread; as async void, the part after the await runs detached
        /// from the timer, so a new tick can start while an earlier ConnectAsync is pending. This
        /// method never stops the loop itself; it ends when UpdateConnectionStatus(true) or a
        /// manual disconnect stops it.
        /// </summary>
        private async void AttemptReconnect(object state)
        {
            // Checked on each tick so a manual disconnect made while the timer is still alive
            // stops further attempts before any UI work.
            if (_isManualDisconnect) return;

            try
            {
                _lastReconnectAttempt = DateTime.Now;
                this.Dispatcher.Invoke(() =>
                {
                    txtConnectionStatus.Text = "重连中... - {0}".trans_fmt(_lastReconnectAttempt.ToString("HH:mm:ss"));
                    txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;
                    AddLog($"尝试重连 - {_lastReconnectAttempt.ToString("yyyy-MM-dd HH:mm:ss")}");
                });

                await _printerClient?.ConnectAsync();
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                this.Dispatcher.Invoke(() =>
                {
                    txtConnectionStatus.Text = "重连失败 - {0}".trans_fmt(_lastReconnectAttempt.ToString("HH:mm:ss"));
                    txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;
                    AddLog($"重连失败: {ex.Message} - {_lastReconnectAttempt.ToString("yyyy-MM-dd HH:mm:ss")}");
                });
            }
        }

        /// <summary>
        /// Runs every second on a pool thread. Example: last heartbeat at 10:00:00; a tick at
        /// 10:00:05.4 gives 5.4 s and stays OK, one at 10:00:06.2 gives 6.2 s and fails. A failed
        /// heartbeat or a closed TCP link causes a disconnect only if the previous tick was good.
        /// </summary>
        private void CheckHeartbeatStatus(object state)
        {
            var timeSpan = DateTime.Now - _lastHeartbeatTime;
            bool isHeartbeatOk = timeSpan.TotalSeconds < 6; // 6秒超时

            // 检查TCP连接状态
            bool isTcpConnected = _printerClient?.IsConnected ?? false;

            this.Dispatcher.Invoke(() =>
            {
                // Captured before UpdateHeartbeatStatus overwrites the flag, so the condition
                // compares the previous tick with this one.
                bool wasHeartbeatConnected = _isHeartbeatConnected;
                UpdateHeartbeatStatus(isHeartbeatOk);

                // 如果心跳超时或TCP连接断开，且之前是连接状态，则开始重连
                if ((!isHeartbeatOk || !isTcpConnected) && wasHeartbeatConnected)
                {
                    // A socket still open is dropped first; otherwise ConnectAsync returns at once
                    // without OnConnected and the reconnect loop never ends.
                    if (isTcpConnected) _printerClient?.Disconnect();
                    // Marks the link down, which disposes this timer and starts the reconnect
                    // loop; when both checks failed the log reason names the TCP loss.
                    UpdateConnectionStatus(false);
                    string reason = !isTcpConnected ? "TCP连接断开".trans() : "心跳超时".trans();
                    AddLog($"{reason}，连接已断开，开始自动重连 - {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
                }
            });
        }

        /// <summary>
        /// Sets the flag the next heartbeat check compares against and paints the indicator and
        /// label.
        /// </summary>
        private void UpdateHeartbeatStatus(bool isConnected)
        {
            _isHeartbeatConnected = isConnected;
            ellipseHeartbeat.Fill = isConnected ?
                System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
            txtHeartbeatStatus.Text = isConnected ? "正常".trans() : "断开".trans();
        }

        /// <summary>
        /// Parses the status as an int and casts it to PrinterStatus; the label shows the enum
        /// member name, or the bare number for a value with no member, in which case no case
        /// matches and the indicator keeps its colour. A non-numeric status changes nothing.
        /// </summary>
        private void UpdatePrinterStatus(PrinterStatusCallback status)
        {
            if (int.TryParse(status.status, out int statusCode))
            {
                PrinterStatus printerStatus = (PrinterStatus)statusCode;
                txtPrinterStatus.Text = printerStatus.ToString();

                switch (printerStatus)
                {
                    case PrinterStatus.离线:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Gray;
                        break;
                    case PrinterStatus.正常:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Green;
                        break;
                    case PrinterStatus.打印中:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Blue;
                        break;
                    case PrinterStatus.故障:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Red;
                        break;
                    case PrinterStatus.维护:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Orange;
                        break;
                    case PrinterStatus.警告提示:
                        ellipsePrinterStatus.Fill = System.Windows.Media.Brushes.Red;
                        break;
                }
            }
        }

        /// <summary>
        /// Only a parseable code counts: 0 shows the sufficient-ink text in green, any other
        /// integer such as 1 or -1 the low-ink text in red, and a non-numeric code leaves the
        /// display as it was.
        /// </summary>
        private void UpdateInkStatus(PrinterInkCallback status)
        {
            if (int.TryParse(status.code, out int code))
            {
                bool isNormal = code == 0;
                txtInkStatus.Text = isNormal ? "墨充足".trans() : "墨量不足".trans();
                ellipseInkStatus.Fill = isNormal ? System.Windows.Media.Brushes.Green : System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// Dispatches on the event code under the list lock: "01" adds a task unless one already
        /// matches, "02" updates a match or adds one, "03" updates one task or all of them, and any
        /// other code is ignored. Each add or update is written to the database right away.
        /// </summary>
        private void UpdateTaskStatus(PrintTaskStatusCallback taskStatus)
        {
            // 使用线程安全的方式访问任务列表
            lock (_taskListLock)
            {
                // 处理不同类型的事件
                if (taskStatus.@event == "01")
                {
                    // 验证订单创建信息的有效性
                    if (string.IsNullOrWhiteSpace(taskStatus.task_id) && string.IsNullOrWhiteSpace(taskStatus.order_id))
                    {
                        // Rejected only when both ids are blank; a message carrying just one of
                        // them goes on to the lookups below.
                        AddLog($"收到了无效的订单创建信息: {taskStatus.task_id} - {taskStatus.msg}");
                        return; // 跳过无效的订单创建信息
                    }

                    // 先检查是否已存在具有该任务ID或订单ID的任务
                    var existingTask = _taskList.FirstOrDefault(t =>
                        (!string.IsNullOrWhiteSpace(t.TaskId) && t.TaskId == taskStatus.task_id));

                    // 如果按任务ID找不到，再按订单ID查找
                    if (existingTask == null)
                    {
                        // This lookup runs only without a task-id match. Example: a stored task
                        // with TaskId "A" and OrderId "X" blocks a create for task "B" with order
                        // "X", so no second row appears.
                        existingTask = _taskList.FirstOrDefault(t =>
                            (!string.IsNullOrWhiteSpace(t.OrderId) && t.OrderId == taskStatus.order_id));
                    }

                    // 如果确实没有找到任何相关任务，则创建新任务
                    if (existingTask == null)
                    {
                        // The row is added to the bound list, so it shows in the grid, and then
                        // saved.
                        var newTask = new PrintTaskInfo(taskStatus);
                        _taskList.Add(newTask);
                        SaveTaskToDatabase(newTask);
                        AddLog($"创建新任务: {taskStatus.task_id} - {taskStatus.msg}");
                    }
                    else
                    {
                        // 任务已存在，忽略创建命令
                        AddLog($"任务已存在，忽略创建操作: {taskStatus.task_id}");
                    }
                }
                else if (taskStatus.@event == "02")
                {
                    // 更新任务状态（成功回传或失败回传）
                    var existingTask = _taskList.FirstOrDefault(t => t.TaskId == taskStatus.task_id);
                    // A known task id is updated in place; otherwise the order id is tried and
                    // finally a new row is added, so an "02" for an unknown task still produces a
                    // row.
                    if (existingTask != null)
                    {
                        existingTask.UpdateStatus(taskStatus);
                        SaveTaskToDatabase(existingTask);
                        AddLog($"更新任务状态: {taskStatus.task_id} - {taskStatus.msg}");
                    }
                    else
                    {
                        // 如果按任务ID找不到，尝试按订单ID查找
                        var taskByOrderId = _taskList.FirstOrDefault(t => !string.IsNullOrWhiteSpace(t.OrderId) && t.OrderId == taskStatus.order_id);
                        if (taskByOrderId != null)
                        {
                            taskByOrderId.UpdateStatus(taskStatus);
                            SaveTaskToDatabase(taskByOrderId);
                            AddLog($"根据订单ID更新任务状态: {taskStatus.task_id} - {taskStatus.msg}");
                        }
                        else
                        {
                            // 如果没有找到匹配的任务，创建新任务
                            var newTask = new PrintTaskInfo(taskStatus);
                            _taskList.Add(newTask);
                            SaveTaskToDatabase(newTask);
                            AddLog($"添加新任务: {taskStatus.task_id} - {taskStatus.msg}");
                        }
                    }
                }
                else if (taskStatus.@event == "03")
                {
                    // 取消任务：task_id与order_id为"0"且status为"3"时表示全部任务
                    bool isClearAll = taskStatus.task_id == "0" &&
                                    taskStatus.order_id == "0" &&
                                    taskStatus.status == "3";

                    // All three values must match exactly; task_id "0", order_id "0" with status
                    // "2" falls through to a single lookup for task id "0". In the clear-all case
                    // every row, whatever its state, gets the same callback status and is saved.
                    if (isClearAll)
                    {
                        // 情况1：更新全部任务状态
                        foreach (var task in _taskList)
                        {
                            task.UpdateStatus(taskStatus);
                            SaveTaskToDatabase(task);
                            AddLog($"更新任务状态: {task.TaskId} - {taskStatus.msg}");
                        }
                    }
                    else
                    {
                        // 情况2：按任务ID更新状态
                        var existingTask = _taskList.FirstOrDefault(t => t.TaskId == taskStatus.task_id);
                        // Unlike "02", an unknown id under "03" is only logged and no row is
                        // added.
                        if (existingTask != null)
                        {
                            existingTask.UpdateStatus(taskStatus);
                            SaveTaskToDatabase(existingTask);
                            AddLog($"更新任务状态: {taskStatus.task_id} - {taskStatus.msg}");
                        }
                        else
                        {
                            // 情况3：打印服务推送的消息是本地没有的
                            AddLog($"服务端主动推送了本地没有的任务: {taskStatus.task_id} - {taskStatus.msg}");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepends a millisecond timestamp and appends one line. It rereads the whole text box on
        /// every call, so it must run on the UI thread; timer and event paths reach it through
        /// Dispatcher.Invoke.
        /// </summary>
        private void AddLog(string message)
        {
            var logMessage = $"[{DateTime.Now.ToString("HH:mm:ss.fff")}] {message}";

            // 获取当前日志内容
            string currentText = txtLog.Text;

            // 按换行符分割，并移除空字符串
            string[] lines = currentText.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            // 如果行数已经达到最大值，移除最早的记录
            if (lines.Length >= MAX_LOG_LINES)
            {
                // 创建新的数组，保留后面的MAX_LOG_LINES-1行
                string[] newLines = new string[MAX_LOG_LINES];
                Array.Copy(lines, lines.Length - (MAX_LOG_LINES - 1), newLines, 0, MAX_LOG_LINES - 1);
                newLines[MAX_LOG_LINES - 1] = logMessage;

                // 设置文本内容
                txtLog.Text = string.Join("\r\n", newLines) + "\r\n";
            }
            else
            {
                // 行数未达到最大值，直接追加
                txtLog.AppendText(logMessage + "\r\n");
            }

            txtLog.ScrollToEnd();
        }

        /// <summary>
        /// The button is disabled before the await so a second click cannot start another connect
        /// while one is pending. On success the green status comes from the OnConnected handler,
        /// not from this method, and the current settings are saved.
        /// </summary>
        private async void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnConnect.IsEnabled = false;
                txtConnectionStatus.Text = "连接中...".trans();
                txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;
                AddLog("正在连接打印机服务（全局连接）...");

                // 使用全局连接管理器
                var manager = PrinterClientManager.Instance;
                string serverIp = txtPrinterIP.Text;
                if (int.TryParse(txtPrinterPort.Text, out int port))
                {
                    // 使用新的ConnectAsync方法，支持传递IP和端口参数
                    bool success = await manager.ConnectAsync(serverIp, port);
                    if (!success)
                    {
                        AddLog("连接失败");
                        btnConnect.IsEnabled = true;
                        txtConnectionStatus.Text = "连接失败 - {0}".trans_fmt(DateTime.Now.ToString("HH:mm:ss"));
                        txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;
                    }
                    else
                    {
                        // 连接成功，保存当前设置
                        SaveCurrentSettings();

                        // 不在这里立即更新心跳检测状态，而是等待PrinterClient的OnConnected事件处理
                        // 这样可以确保TCP连接真正稳定后再更新状态
                    }
                }
                else
                {
                    AddLog("端口格式错误，连接失败");
                    btnConnect.IsEnabled = true;
                    txtConnectionStatus.Text = "连接失败 - {0}".trans_fmt(DateTime.Now.ToString("HH:mm:ss"));
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"连接异常: {ex.Message}");
                btnConnect.IsEnabled = true;
                txtConnectionStatus.Text = "连接异常 - {0}".trans_fmt(DateTime.Now.ToString("HH:mm:ss"));
                txtConnectionStatus.Foreground = System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// The flag is set before calling Disconnect so a disconnect event raised by that call is
        /// treated as manual and starts no reconnect; UpdateConnectionStatus(false, true) then
        /// keeps the flag set, stops any reconnect loop and shows the orange manual status.
        /// </summary>
        private void BtnDisconnect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _isManualDisconnect = true; // 设置手动断开标志，防止自动重连

                var clientManager = PrinterClientManager.Instance;
                clientManager.Disconnect();

                UpdateConnectionStatus(false, true); // 传递true表示手动断开
                AddLog($"手动断开连接（全局连接） - {DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")}");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"断开连接异常: {ex.Message}");
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                var clientManager = PrinterClientManager.Instance;
                // Opens MainWindow_Manual only while the manager reports a connection; Show
                // returns at once, so several such windows can be open together.
                if (!clientManager.IsConnected)
                {
                    MessageBoxTrans.Show("请先连接到打印机服务！".trans(), "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 采用非模态窗口
                var mainWindow = new MainWindow_Manual();
                mainWindow.Show();
                AddLog("已打开打印窗口");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"打开打印窗口失败: {ex.Message}");
                MessageBoxTrans.Show("打开打印窗口失败: {0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Same connection guard, opening MainWindowV_Auto instead; a failure to create the window
        /// is logged and also shown in a message box.
        /// </summary>
        private void BtnOpenMainWindow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var clientManager = PrinterClientManager.Instance;
                if (!clientManager.IsConnected)
                {
                    MessageBoxTrans.Show("请先连接到打印机服务！".trans(), "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 采用非模态窗口
                var mainWindow = new MainWindowV_Auto();
                mainWindow.Show();
                AddLog("已打开打印窗口");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"打开打印窗口失败: {ex.Message}");
                MessageBoxTrans.Show("打开打印窗口失败: {0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Does the same as BtnOpenMainWindow_Click: the same connection check, then a new
        /// MainWindowV_Auto.
        /// </summary>
        private void BtnOpenMainWindow_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                var clientManager = PrinterClientManager.Instance;
                if (!clientManager.IsConnected)
                {
                    MessageBoxTrans.Show("请先连接到打印机服务！".trans(), "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 采用非模态窗口
                var mainWindow = new MainWindowV_Auto();
                mainWindow.Show();
                AddLog("已打开打印窗口");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"打开打印窗口失败: {ex.Message}");
                MessageBoxTrans.Show("打开打印窗口失败: {0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }


        /// <summary>
        /// The task id comes from the clicked button's Tag; a sender that is not a Button or a Tag
        /// that is not a string makes the click do nothing. Only a true result is logged, and the
        /// local list is not changed here.
        /// </summary>
        private async void BtnCancelTask_Click(object sender, RoutedEventArgs e)
        {
            // 获取要取消的任务ID
            if (sender is System.Windows.Controls.Button button && button.Tag is string taskId)
            {
                try
                {
                    AddLog($"正在取消任务: {taskId}");

                    // 使用全局客户端管理器取消任务
                    var manager = PrinterClientManager.Instance;
                    bool result = await manager.CancelPrintTaskAsync(taskId);

                    if (result)
                    {
                        AddLog($"取消任务结果: {result}");
                    }
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                    AddLog($"取消任务异常: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// 清空所有任务
        /// </summary>
        private async void BtnClearAllTasks_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is cancelled unless the user answers Yes; exceptions from ClearAllTasks
            // surface here because it is awaited.
            try
            {
                var result = MessageBoxTrans.Show(
                    "确定要清空所有任务吗？这将取消所有未完成的任务。".trans(),
                    "确认清空".trans(),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    await ClearAllTasks();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"清空任务异常: {ex.Message}");
            }
        }

        /// <summary>
        /// 执行清空任务
        /// </summary>
        private async Task ClearAllTasks()
        {
            // An entry is recorded only for a true result or an exception; a false result adds
            // nothing and counts toward neither total. Example: three cancellable tasks returning
            // true, false and throwing give 2 entries, successCount 1 and failCount 1.
            var cancelResults = new List<string>();

            // 创建任务列表的副本，避免在遍历时下修改集合（线程安全）
            var tasksToCancel = new List<PrintTaskInfo>();
            lock (_taskListLock)
            {
                // Only rows with CanCancel are sent to the printer, copied out under the lock so
                // the list can change during the awaits below.
                tasksToCancel.AddRange(_taskList.Where(t => t.CanCancel));
            }

            AddLog($"开始取消 {tasksToCancel.Count} 个任务...");

            foreach (var task in tasksToCancel)
            {
                try
                {
                    // 使用打印机端的取消任务API
                    var manager = PrinterClientManager.Instance;
                    // Cancels run one after another, each awaited before the next starts.
                    bool result = await manager.CancelPrintTaskAsync(task.TaskId);
                    if (result)
                    {
                        cancelResults.Add($"任务 {task.TaskId}: 取消成功");
                    }
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                    cancelResults.Add($"任务 {task.TaskId}: 取消失败 - {ex.Message}");
                }
            }

            // 等待一段时间让打印机处理取消命令
            await Task.Delay(2000);

            // 统计取消结果
            int successCount = cancelResults.Count(r => r.Contains("成功"));
            // Success is counted by the success word in each entry; every other entry is a
            // failure.
            int failCount = cancelResults.Count - successCount;

            string summary = $"清空任务完成: 成功取消 {successCount} 个，失败 {failCount} 个";
            AddLog(summary);

            // 显示详细结果
            string detailMessage = string.Join("\r\n", cancelResults);
            MessageBoxTrans.Show(
                "{0}\r\n\r\n详细信息:\r\n{1}".trans_fmt(summary, detailMessage),
                "清空任务结果".trans(),
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            // **清空本地客户端的任务列表**
            lock (_taskListLock)
            {
                // The local list and the database are cleared after the summary is shown and
                // regardless of how many cancels succeeded, including rows that were never
                // cancellable.
                _taskList.Clear();
            }

            // 清空数据库
            try
            {
                _database.ClearAllTasks();
                AddLog("数据库已清空");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"清空数据库失败: {ex.Message}");
            }
        }

        /// <summary>
        /// Writes every row back through SaveOrUpdateTask, then disposes the client obtained from
        /// the manager and stops both timers before the base class raises Closed.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // 程序关闭前保存所有任务到数据库
            try
            {
                lock (_taskListLock)
                {
                    foreach (var task in _taskList)
                    {
                        SaveTaskToDatabase(task);
                    }
                }
                AddLog("程序关闭，已保存所有任务到数据库");
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                AddLog($"程序关闭时保存数据失败: {ex.Message}");
            }

            _printerClient?.Dispose();
            StopHeartbeatMonitoring();
            StopReconnectAttempts();
            base.OnClosed(e);
        }

        /// <summary>
        /// While connected, starts the client's heartbeat unless it already runs and restarts the
        /// monitoring timer; while disconnected it only logs, and OnConnected starts both later
        /// because it reads the same checkbox.
        /// </summary>
        private void CbEnableHeartbeat_Checked(object sender, RoutedEventArgs e)
        {
            AddLog("已启用心跳检测");

            // 立即启动心跳检测
            if (_printerClient != null)
            {
                if (_printerClient.IsConnected)
                {
                    if (_printerClient.IsHeartbeatRunning)
                    {
                        AddLog("心跳检测已在运行中");
                    }
                    else
                    {
                        AddLog("启动心跳检测...");
                        _printerClient.StartHeartbeatDetection();
                        AddLog($"心跳检测已启动，运行状态: {_printerClient.IsHeartbeatRunning}");

                        // 更新运行状态显示
                        txtHeartbeatRunningStatus.Text = "[运行中]".trans();
                        txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Green;
                    }
                }
                else
                {
                    AddLog("打印机未连接，将在连接后自动启动心跳检测");
                }
            }

            // 立即启动心跳监控以显示状态
            if (_printerClient?.IsConnected == true)
            {
                StartHeartbeatMonitoring();
            }
        }

        /// <summary>
        /// Only sets EnableHeartbeatPrt on the client; heartbeat detection and the monitoring timer
        /// are not touched.
        /// </summary>
        private void CbEnableHeartbeat_Checked2(object sender, RoutedEventArgs e)
        {
            AddLog("已启用心跳检测输出");

            // 开启心跳输出
            if (_printerClient != null)
            {
                _printerClient.EnableHeartbeatPrt = true;
            }
        }

        /// <summary>
        /// Stops the client's heartbeat if it runs and always stops the monitoring timer, then
        /// shows the indicator as down; the connection stays open and no reconnect starts, because
        /// this path does not go through UpdateConnectionStatus.
        /// </summary>
        private void CbEnableHeartbeat_Unchecked(object sender, RoutedEventArgs e)
        {
            AddLog("已禁用心跳检测");

            // 停止心跳检测
            if (_printerClient != null)
            {
                if (_printerClient.IsHeartbeatRunning)
                {
                    AddLog("停止心跳检测...");
                    _printerClient.StopHeartbeatDetection();
                    AddLog($"心跳检测已停止，运行状态: {_printerClient.IsHeartbeatRunning}");

                    // 更新运行状态显示
                    txtHeartbeatRunningStatus.Text = "[已停止]".trans();
                    txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Orange;
                }
                else
                {
                    AddLog("心跳检测未在运行");
                    txtHeartbeatRunningStatus.Text = "[未运行]".trans();
                    txtHeartbeatRunningStatus.Foreground = System.Windows.Media.Brushes.Gray;
                }
            }

            // 停止心跳监控并更新显示
            StopHeartbeatMonitoring();
            UpdateHeartbeatStatus(false);
        }

        /// <summary>
        /// Counterpart of CbEnableHeartbeat_Checked2: clears EnableHeartbeatPrt and nothing else.
        /// </summary>
        private void CbEnableHeartbeat_Unchecked2(object sender, RoutedEventArgs e)
        {
            AddLog("已禁用心跳检测输出");
            if (_printerClient != null)
            {
                _printerClient.EnableHeartbeatPrt = false;
            }
        }

        /// <summary>
        /// Opens WinSimple_Auto non-modally with no connection check, unlike the print-window
        /// buttons above.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            WinSimple_Auto winSimple_Auto = new WinSimple_Auto();
            winSimple_Auto.Show();

        }
        /// <summary>
        /// Same as Button_Click, for WinSimple_Manual.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            WinSimple_Manual winSimple_Manual = new WinSimple_Manual();
            winSimple_Manual.Show();

        }

        /// <summary>
        /// Opens WinSimpleQueue_Auto non-modally with no connection check.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            WinSimpleQueue_Auto winSimpleQueue_Auto = new WinSimpleQueue_Auto();
            winSimpleQueue_Auto.Show();

        }
        /// <summary>
        /// Same as Button_Click_1, for WinSimpleQueue_Manual.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            WinSimpleQueue_Manual winSimpleQueue_Manual = new WinSimpleQueue_Manual();
            winSimpleQueue_Manual.Show();

        }
    }
}
