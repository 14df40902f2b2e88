/*
 * Keeps the main WPF window from staying blank at startup. A repeating 5-second timer passes each
 * tick to a thread-pool task, and that task re-posts CheckUIHealth onto the window's dispatcher,
 * so every visibility read and write happens on the UI thread. If the window, gridroot or
 * gridContainer look wrong after more than 10 seconds since mainWindowLoadStartTime, and
 * isUIHealthy is still false, it queues a recovery that forces key panels visible and redraws. The
 * same file maps printer, camera and network status onto paired ok/error visibilities for the WPF
 * or UWP status bar, and publishes preview mouse events with coordinates relative to
 * grid_mouse_assit_drag. It also holds static tables indexing a loaded solution's items, events
 * and children by string keys.
 */
using Lib.Trans;
using Newtonsoft.Json;
using OpenCvSharp;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Windows.ApplicationModel;
using Windows.Data.Json;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Networking.Sockets;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI.Popups;

namespace PhotoApp
{
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        #region 白屏超级强力修复 - 启动超时监控
        /// <summary>
        /// 启动UI健康监控定时器
        /// </summary>
        private void StartUIHealthMonitor()
        {
            // A failure while creating or starting the timer is only logged, so startup continues
            // without health monitoring instead of throwing.
            try
            {
                Loger.info("【白屏优化】启动UI健康监控定时器");
                // 创建定时器，每5秒检查一次UI状态
                uiHealthMonitorTimer = new System.Timers.Timer(5000);
                // System.Timers.Timer raises Elapsed on a thread-pool thread, not the UI thread,
                // so the handler never touches controls itself.
                uiHealthMonitorTimer.Elapsed += UIHealthMonitorTimer_Elapsed;
                // With AutoReset true the check repeats every 5000 ms until StopUIHealthMonitor
                // stops and disposes the timer.
                uiHealthMonitorTimer.AutoReset = true;
                // The first timed tick comes about 5 s after Start, so the Task.Run below gives
                // one check straight away.
                uiHealthMonitorTimer.Start();

                // 立即执行一次健康检查
                Task.Run(() => CheckUIHealth());
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】启动UI健康监控失败：{ex}");
            }
        }

        /// <summary>
        /// UI健康监控定时器事件处理
        /// </summary>
        private void UIHealthMonitorTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Ticks do not wait for each other: if the UI thread is blocked, each tick queues
            // another BeginInvoke, and the queued checks run back to back once it is free.
            Task.Run(() => CheckUIHealth());
        }

        /// <summary>
        /// 检查UI健康状态
        /// </summary>
        private void CheckUIHealth()
        {
            // Both shown callers arrive on worker threads, so the first pass re-posts itself with
            // BeginInvoke and returns, and the re-entered call passes CheckAccess and does the
            // work. Reading Visibility from a worker thread would throw InvalidOperationException
            // instead.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.BeginInvoke(new Action(CheckUIHealth));
                return;
            }
            // Any exception is logged and the next 5 s tick simply tries again.
            try
            {
                // 检查主窗口是否可见
                bool windowVisible = this.Visibility == Visibility.Visible;

                // 检查网格根容器是否可见
                bool gridRootVisible = gridroot?.Visibility == Visibility.Visible;

                // 检查UI元素是否存在
                bool hasGridContainer = gridContainer != null;
                // A null gridroot already makes gridRootVisible false through the null-conditional
                // comparison, because null never equals Visible; hasGridRoot keeps that cause
                // separate in the log.
                bool hasGridRoot = gridroot != null;

                // 检查加载时间是否超过10秒
                bool loadTimeoutExceeded = (DateTime.Now - mainWindowLoadStartTime).TotalSeconds > 10;

                // 汇总健康状态
                bool isHealthy = windowVisible && gridRootVisible && hasGridContainer && hasGridRoot;

                // Example: 12 s after the load start, with gridroot Collapsed, isHealthy is false
                // and loadTimeoutExceeded is true, so recovery runs if isUIHealthy is false. At 8
                // s the same state only logs a warning. While the conditions hold, recovery
                // repeats on every tick.
                if (!isHealthy)
                {
                    // The last value printed is loadTimeoutExceeded, meaning more than 10 s have
                    // passed since mainWindowLoadStartTime.
                    Loger.warn($"【白屏优化】UI健康检查发现问题 - 主窗口可见:{windowVisible}, gridRoot可见:{gridRootVisible}, 有gridContainer:{hasGridContainer}, 有gridRoot:{hasGridRoot}, 初始化完成:{loadTimeoutExceeded}");

                    // 如果加载超时且UI不健康，触发恢复
                    if (loadTimeoutExceeded && !isUIHealthy)
                    {
                        Loger.error("【白屏优化】检测到白屏状态，尝试恢复UI");
                        // RecoverFromWhiteScreen queues its work with BeginInvoke even though this
                        // already runs on the UI thread, so the restore runs after this check
                        // returns, not inside it.
                        RecoverFromWhiteScreen();
                    }
                }
                else if (!isUIHealthy)
                {
                    // While this stays true, the recovery branch above is skipped, and any later
                    // unhealthy check only logs a warning.
                    isUIHealthy = true;
                    Loger.info("【白屏优化】UI健康状态恢复正常");
                }
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】UI健康检查异常：{ex}");
            }
        }
        /// <summary>
        /// 确保UI可见性
        /// </summary>
        private void EnsureUIVisibility()
        {
            // Unlike the recovery methods below, this writes Visibility and calls Activate with no
            // dispatcher hop, so callers must already be on the UI thread. Any exception,
            // including a cross-thread one, is only logged.
            try
            {
                Loger.warn("【白屏优化】执行UI可见性确保操作");

                // 强制设置主窗口为可见
                this.Visibility = Visibility.Visible;

                // 强制设置网格根容器为可见
                if (gridroot != null)
                {
                    // Only gridroot is forced here; the camera and solution areas are left as they
                    // are, unlike EmergencyUIRestore.
                    gridroot.Visibility = Visibility.Visible;
                }

                // 激活窗口，确保不被其他窗口遮挡
                this.Activate();

                Loger.info("【白屏优化】UI可见性确保操作完成");
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】UI可见性确保操作失败：{ex}");
            }
        }

        /// <summary>
        /// 强制恢复UI（最后手段）
        /// </summary>
        private void EmergencyUIRestore()
        {
            // Writes controls directly, so it must run on the UI thread. Each element has its own
            // null check, so a missing one is skipped without stopping the rest.
            try
            {
                Loger.warn("【白屏优化】执行紧急UI恢复操作");

                // 显示摄像头和方案区域
                if (cv_camera_bg != null) cv_camera_bg.Visibility = Visibility.Visible;
                if (cv_camera != null) cv_camera.Visibility = Visibility.Visible;
                if (cv_solu_bg != null) cv_solu_bg.Visibility = Visibility.Visible;
                if (cv_solu != null) cv_solu.Visibility = Visibility.Visible;

                // 强制显示主窗口的所有元素
                if (gridroot != null) gridroot.Visibility = Visibility.Visible;

                // 强制刷新窗口
                this.Show();
                // Show makes the window visible if it was hidden, and Activate then brings it to
                // the foreground.
                this.Activate();

                Loger.info("【白屏优化】紧急UI恢复操作完成");
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】紧急UI恢复操作失败：{ex}");
            }
        }

        /// <summary>
        /// 从白屏状态恢复
        /// </summary>
        private void RecoverFromWhiteScreen()
        {
            // The dispatcher hop lets this be called from any thread. The outer catch covers only
            // queuing the BeginInvoke; failures inside the queued lambda are caught by the inner
            // try.
            try
            {
                Loger.warn("【白屏优化】开始从白屏状态恢复");

                // 在UI线程上执行恢复操作
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // 确保主网格可见
                        if (gridroot != null)
                        {
                            // Only gridroot and cv_camera are restored on this path; cv_camera_bg,
                            // cv_solu_bg and cv_solu are not touched.
                            gridroot.Visibility = Visibility.Visible;
                            Loger.info("【白屏优化】gridRoot可见性已恢复");
                        }

                        // 确保摄像头显示区域可见
                        if (cv_camera != null)
                        {
                            cv_camera.Visibility = Visibility.Visible;
                            Loger.info("【白屏优化】cv_camera可见性已恢复");
                        }

                        // 强制重新布局UI
                        this.Activate();
                        // InvalidateVisual asks WPF for a new render pass, after Activate has
                        // brought the window forward.
                        this.InvalidateVisual();

                        Loger.info("【白屏优化】白屏状态恢复完成");
                    }
                    catch (Exception ex)
                    {
                        Loger.error($"【白屏优化】白屏状态恢复失败：{ex}");
                    }
                }));
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】白屏状态恢复异常：{ex}");
            }
        }

        /// <summary>
        /// 从异步初始化失败中恢复
        /// </summary>
        private void RecoverFromAsyncInitFailure()
        {
            // Like RecoverFromWhiteScreen, the real work is queued on the dispatcher, so callers
            // on any thread are handled. This path also sets the window's own Visibility.
            try
            {
                Loger.warn("【白屏优化】开始从异步初始化失败中恢复");

                // 在UI线程上执行恢复操作
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // 强制显示主窗口
                        if (gridroot != null)
                        {
                            gridroot.Visibility = Visibility.Visible;
                        }

                        this.Visibility = Visibility.Visible;
                        // Show after setting Visibility makes sure the window is displayed even if
                        // it was Hidden or Collapsed.
                        this.Show();

                        Loger.info("【白屏优化】异步初始化失败恢复完成");
                    }
                    catch (Exception ex)
                    {
                        Loger.error($"【白屏优化】异步初始化失败恢复异常：{ex}");
                    }
                }));
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】异步初始化失败恢复失败：{ex}");
            }
        }

        /// <summary>
        /// 停止UI健康监控
        /// </summary>
        private void StopUIHealthMonitor()
        {
            try
            {
                // The null check, plus clearing the field afterwards, makes a second call do
                // nothing. A tick that has already started may still post one more check after
                // Stop.
                if (uiHealthMonitorTimer != null)
                {
                    uiHealthMonitorTimer.Stop();
                    uiHealthMonitorTimer.Dispose();
                    // Clearing the field lets a later StartUIHealthMonitor create a fresh timer.
                    uiHealthMonitorTimer = null;
                    Loger.info("【白屏优化】UI健康监控定时器已停止");
                }
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】停止UI健康监控失败：{ex}");
            }
        }

        /// <summary>
        /// 加载相机设置并记录耗时
        /// </summary>
        private void load_set_camera_timed()
        {
            // Times the load with DateTime.Now wall-clock differences. Example: a start at .100 s
            // and an end at .350 s logs "250.00ms" because of the F2 format. Exceptions from
            // load_set_camera are logged, not rethrown.
            try
            {
                DateTime start = DateTime.Now;
                menuCameraSet.load_set_camera();
                Loger.info($"【白屏优化】相机设置加载完成，耗时：{(DateTime.Now - start).TotalMilliseconds:F2}ms");
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】相机设置加载失败：{ex}");
            }
        }
        #endregion
        #region 代码相关
        /// <summary>
        /// Static, so one lock object is shared across every MainWindow instance and thread; the
        /// same holds for keyvalue_locker.
        /// </summary>
        protected static readonly object counter_locker = new object();
        protected static readonly object keyvalue_locker = new object();
        #endregion

        /// <summary>
        /// Public static array of two event types, do_animation and add_page; being an array, its
        /// elements can be replaced by any caller.
        /// </summary>
        public static eventtype[] events_selfdo_afterdone = new eventtype[] { eventtype.do_animation, eventtype.add_page };

        #region 底部状态栏
        /// <summary>
        /// 刷新底部打印机、相机、网络状态
        /// </summary>
        internal void set_status_bottom()
        {
            // Camera status is derived per camera type. For any type not listed, both DeviceStatus
            // camera flags keep the values they already had.
            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital || GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
            {
                // A null list gives false, and Any on an empty list gives false. Example:
                // Camera_Live "A" with devices "A" and "B" gives true, while Camera_Pho "C" gives
                // false, so camera_ok below becomes false.
                GlobalInfo.DeviceStatus_Camera_Live = GlobalInfo.curr_camera_lst_dig != null && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live);
                GlobalInfo.DeviceStatus_Camera_Pho = GlobalInfo.curr_camera_lst_dig != null && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);
            }
            else if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
            {
                // USB entries are compared directly with the configured names using ==, not
                // through a DeviceName property.
                GlobalInfo.DeviceStatus_Camera_Live = GlobalInfo.curr_camera_lst_usb != null && GlobalInfo.curr_camera_lst_usb.Any(a => a == GlobalInfo.curr_localcfg.Camera_Live);
                GlobalInfo.DeviceStatus_Camera_Pho = GlobalInfo.curr_camera_lst_usb != null && GlobalInfo.curr_camera_lst_usb.Any(a => a == GlobalInfo.curr_localcfg.Camera_Pho);
            }
            else if (GlobalInfo.Curr_Camera_Type == Camera_Type.Remote)
            {
                // A remote camera has a single communication flag, so live and photo status always
                // match.
                bool remote_ok = Lib.CameraRemote.CameraRemoteHelper.IsCommunicationOk;
                GlobalInfo.DeviceStatus_Camera_Live = remote_ok;
                GlobalInfo.DeviceStatus_Camera_Pho = remote_ok;
            }

            bool printer_ok = GlobalInfo.DeviceStatus_Print;
            // Both the live and the photo camera must be present, so one missing camera shows the
            // camera error icon.
            bool camera_ok = GlobalInfo.DeviceStatus_Camera_Live && GlobalInfo.DeviceStatus_Camera_Pho;
            // A missing helper instance, or a missing CurrentStatus, counts as disconnected
            // instead of throwing.
            bool network_ok = NetworkMonitorHelper.Instance != null
                && NetworkMonitorHelper.Instance.CurrentStatus != null
                && NetworkMonitorHelper.Instance.CurrentStatus.State == NetworkState.Connected;

            // Each ok/error pair is always set to opposite values, so exactly one icon of each
            // pair is visible.
            if (!GlobalInfo.IsUwp)
            {
                // 打印机状态
                if (printer_ok)
                {
                    PrinterOkVisible = Visibility.Visible;
                    PrinterErrorVisible = Visibility.Collapsed;
                }
                else
                {
                    PrinterOkVisible = Visibility.Collapsed;
                    PrinterErrorVisible = Visibility.Visible;
                }
                // 相机状态
                if (camera_ok)
                {
                    CameraOkVisible = Visibility.Visible;
                    CameraErrorVisible = Visibility.Collapsed;
                }
                else
                {
                    CameraOkVisible = Visibility.Collapsed;
                    CameraErrorVisible = Visibility.Visible;
                }
                // 网络状态
                if (network_ok)
                {
                    NetworkOkVisible = Visibility.Visible;
                    NetworkErrorVisible = Visibility.Collapsed;
                }
                else
                {
                    NetworkOkVisible = Visibility.Collapsed;
                    NetworkErrorVisible = Visibility.Visible;
                }
            }
            else if (UI_INST_Uwp.curr_win_uwp != null && UI_INST_Uwp.curr_win_uwp.viewboxRoot != null)
            {
                // The UWP bar is updated only when the UWP window and its viewboxRoot exist;
                // otherwise this call changes nothing. The lambda captures the three local
                // booleans, so it shows this call's values even if GlobalInfo changes before it
                // runs.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, new Action(() =>
                {
                    var bar = UI_INST_Uwp.curr_win_uwp.uC_DeviceStatusBar;
                    if (printer_ok)
                    {
                        bar.grid_device_ok.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        bar.grid_device_error.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    else
                    {
                        bar.grid_device_ok.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        bar.grid_device_error.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                    if (camera_ok)
                    {
                        bar.grid_camera_ok.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        bar.grid_camera_error.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    else
                    {
                        bar.grid_camera_ok.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        bar.grid_camera_error.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                    if (network_ok)
                    {
                        bar.grid_net_ok.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        bar.grid_net_error.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    else
                    {
                        bar.grid_net_ok.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        bar.grid_net_error.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    }
                }), 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
            }
        }
        #endregion

        #region 鼠标事件转发
        /// <summary>
        /// The position is taken relative to grid_mouse_assit_drag, not the window. Subscribers
        /// receive fe_mouse_action, X and Y as an object array, so that order must be kept. Preview
        /// events tunnel, so this runs before child elements handle the event.
        /// </summary>
        private void win_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Point pos = e.GetPosition(grid_mouse_assit_drag);
                MsgManager.PublishMsg(PubMsgType.MouseUp, new object[] { fe_mouse_action, pos.X, pos.Y });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same payload layout as mouse up, published as MouseDn.
        /// </summary>
        private void win_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Windows.Point pos = e.GetPosition(grid_mouse_assit_drag);
                MsgManager.PublishMsg(PubMsgType.MouseDn, new object[] { fe_mouse_action, pos.X, pos.Y });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same payload layout again, published on every move, so this handler runs often and does
        /// only a position read and a publish.
        /// </summary>
        private void win_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                System.Windows.Point pos = e.GetPosition(grid_mouse_assit_drag);
                MsgManager.PublishMsg(PubMsgType.MouseMove, new object[] { fe_mouse_action, pos.X, pos.Y });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// This handler and the two below have empty bodies, so raising them has no effect.
        /// </summary>
        private void Rectangle_MouseLeave(object sender, MouseButtonEventArgs e)
        {
        }

        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region 关闭与进度
        /// <summary>
        /// Hides the window before starting do_animation_beforeclosing, so the window is no longer
        /// shown while that runs.
        /// </summary>
        private void hide_and_animate_closing(object sender, EventArgs e)
        {
            Hide();
            do_animation_beforeclosing();
        }

        /// <summary>
        /// This callback and the two below all pass their value unchanged to progress_goto; they
        /// differ only in name.
        /// </summary>
        private void on_progress_pcttmp(double pcttmp)
        {
            progress_goto(pcttmp);
        }

        private void on_progress_pct(double pct)
        {
            progress_goto(pct);
        }

        private void on_progress_pcttmp2(double pcttmp)
        {
            progress_goto(pcttmp);
        }
        #endregion

        #region 客显相关
        /// <summary>
        /// 引用自身
        /// </summary>
        public static MainWindow winmain = null;
        #endregion

        #region 下载日志

        /// <summary>
        /// Static, so the text and its enable flag are shared by every instance; the text starts
        /// empty and the flag starts false.
        /// </summary>
        internal static string download_log_str = "";
        internal static bool download_log_str_enable = false;
        #endregion
        /// <summary>
        /// 所有id,断线续传临时记录
        /// </summary>
        static Dictionary<string, int> name_count_lst = new Dictionary<string, int>();
        /// <summary>
        /// 快捷键操作，上次用户不在主屏操作的时间(操作结束后,2分钟以后才进入主屏)
        /// </summary>
        internal static DateTime lasttime_fastkey_inpage_do = DateTime.MinValue;
        /// <summary>
        /// Static lock object shared by all threads and instances.
        /// </summary>
        private static readonly object keys_downing_locker = new object();
        #region 第三方调用exe        
        /// <summary>
        /// Built by joining AppDomain.BaseDirectory, which normally ends with a path separator,
        /// with "res.exe" to get a path in the application folder.
        /// </summary>
        static string thirdexe = AppDomain.CurrentDomain.BaseDirectory + "res.exe";
        
        /// <summary>
        /// Both process handles start null and are static, so at most one of each is held across
        /// all windows.
        /// </summary>
        static Process process_going = null;
        static Process process_msg = null;
        /// <summary>
        /// These three names are used as given; they are only identifiers held in static fields.
        /// </summary>
        static string pname_photohist = "photo.hist";
        static string pname_loading = "tool.load";
        static string pname_msg = "tool.msg";


        /// <summary>
        /// Static reader and writer that start null and are shared across instances.
        /// </summary>
        static StreamReader reader = null;
        static StreamWriter writer = null;
        #endregion

        #region 解决方案中所有对象
        /// <summary>
        /// 解决方案中所有对象(文件中Id,对象)
        /// </summary>
        internal static Dictionary<string, object> solu_id_objectall_dict = new Dictionary<string, object>();

        /// <summary>
        /// 解决方案中区域项对象(文件中Id,对象)
        /// </summary>
        internal static Dictionary<string, uiitem_base> solu_id_item_dict = new Dictionary<string, uiitem_base>();
        /// <summary>
        /// 解决方案中区域项对象(文件中trackingcode,对象)
        /// </summary>
        internal static Dictionary<string, uiitem_base> solu_code_item_dict = new Dictionary<string, uiitem_base>();
        /// <summary>
        /// 解决方案中区域项对象(文件中trackingcode,对话框中的区域列表)
        /// </summary>
        internal static List<uiitem_base> solu_item_visible_ref_dict = new List<uiitem_base>();
        /// <summary>
        /// Companion list to solu_item_visible_ref_dict, with matching string-keyed effect maps
        /// below.
        /// </summary>
        internal static List<uiitem_base> solu_item_hide_ref_dict = new List<uiitem_base>();
        internal static Dictionary<string, List<string>> solu_item_visible_ref_dict_effect = new Dictionary<string, List<string>>();
        internal static Dictionary<string, List<string>> solu_item_hide_ref_dict_effect = new Dictionary<string, List<string>>();
        /// <summary>
        /// 解决方案中开启拍照的场景(筛选，没有从实际拍照加入的图片对象)(文件中Id,场景对象)
        /// </summary>
        internal static Dictionary<string, uiitem_base> solu_item_cut_by_pho = new Dictionary<string, uiitem_base>();
        /// <summary>
        /// 解决方案-现有模板中开启拍照的场景(筛选，没有从实际拍照加入的图片对象),模板名-场景
        /// </summary>
        internal static Dictionary<string, uiitem_base> solu_item_cut_by_template = new Dictionary<string, uiitem_base>();        
        /// <summary>
        /// 解决方案中元素事件(文件中Id,对象)
        /// </summary>
        internal static Dictionary<string, List<do_event_info>> solu_itemid_events_dict = new Dictionary<string, List<do_event_info>>();
        /// <summary>
        /// Two more string-keyed indexes of do_event_info lists next to solu_itemid_events_dict;
        /// all three are plain Dictionary instances, not thread-safe.
        /// </summary>
        internal static Dictionary<string, List<do_event_info>> solu_evid_events_dict = new Dictionary<string, List<do_event_info>>();
        internal static Dictionary<string, List<do_event_info>> solu_allid_events_dict = new Dictionary<string, List<do_event_info>>();
        /// <summary>
        /// 解决方案中元素对象里面子对象(文件中uiitem_btn的Id,子对象)
        /// </summary>
        internal static Dictionary<string, List<uiitem_base>> solu_itemid_childs_dict = new Dictionary<string, List<uiitem_base>>();
        /// <summary>
        /// Same key as solu_itemid_childs_dict, but holds children as plain objects instead of
        /// uiitem_base.
        /// </summary>
        internal static Dictionary<string, List<object>> solu_itemid_childsall_dict = new Dictionary<string, List<object>>();
        #endregion
        #region  重启相关相关业务逻辑
        /// <summary>
        /// 重启标记
        /// </summary>
        internal static bool is_need_restart = false;
        #endregion
        #region MakeImageFromTask相关
        /// <summary>
        /// List&lt;T&gt; is not thread-safe, so concurrent access needs a lock such as
        /// task_lst_make_locker below.
        /// </summary>
        static List<ListenTaskInfo> task_lst_make = new List<ListenTaskInfo>();
        private static readonly object task_lst_make_locker = new object();
        #endregion

        /// <summary>
        /// Both message ids start as empty strings.
        /// </summary>
        private static string net_msg_id_ok = string.Empty;
        private static string net_msg_id_error = string.Empty;

        /// <summary>
        /// Keys are case-insensitive, so "A.jpg" and "a.JPG" map to the same FinalMergeFlight.
        /// ConcurrentDictionary allows lookups and adds without an outer lock.
        /// </summary>
        private static readonly ConcurrentDictionary<string, FinalMergeFlight> finalMergeFlights =
            new ConcurrentDictionary<string, FinalMergeFlight>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Cache of PropertyInfo objects keyed by string. A plain Dictionary is not thread-safe, so
        /// it comes with the lock object below.
        /// </summary>
        private static readonly Dictionary<string, PropertyInfo> type_pname_propertyinfo_dict = new Dictionary<string, PropertyInfo>();
        private static readonly object type_pname_propertyinfo_dict_locker = new object();

        /// <summary>
        /// Holds the outcome of one merge. Completed starts unset, and Wait on it blocks until
        /// someone calls Set, after which Result and OwnerSource can be read.
        /// </summary>
        private sealed class FinalMergeFlight
        {
            internal readonly ManualResetEventSlim Completed = new ManualResetEventSlim(false);
            internal bool Result;
            internal string OwnerSource;
        }

        /// <summary>
        /// Pairs a uiitem_base template with values in a dictionary nested two string keys deep.
        /// </summary>
        private sealed class MergeUiSnapshot
        {
            internal uiitem_base Template;
            internal Dictionary<string, Dictionary<string, object>> PrimitiveValues;
        }
    }
}
