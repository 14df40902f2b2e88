/*
 * Runs the main window's startup and shutdown, and turns global keyboard-hook events into
 * key-combination messages. The constructor wires the page, texts and event handlers. On the first
 * Loaded event the window starts a once-a-minute resource monitor, runs DoWhenInit (storyboards,
 * hidden containers, button style, keyboard hook), then starts network and UV setup in the
 * background. Key-down and key-up events keep a timestamped set of held keys, publish the
 * combination as PressKeyChanged, and OnPressKeyChanged passes it to check_key for fast keys and
 * the unlock page. Closing asks about unprinted jobs in do_bedore_closing, hides the window, then
 * do_animation_beforeclosing kills helper processes, releases resources, optionally starts
 * thirdexe and exits the process.
 */
using Camera_NET;
using PhotoApp.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using PhotoApp.Tool;
using Application = System.Windows.Application;
using Keys = System.Windows.Forms.Keys;
using Point = System.Windows.Point;

namespace PhotoApp
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        protected bool OnListenFileChangedGoing = false;
        private object task_queue_dict_locker = new object();
        private Dictionary<string, List<do_event_info>> task_queue_dict = new Dictionary<string, List<do_event_info>>();
        private Dictionary<string, Thread> taskqueeuname_thread = new Dictionary<string, Thread>();
        private Dictionary<string, MethodInfo> name_method_dict = new Dictionary<string, MethodInfo>();
        private List<condition_event_info> events_after_pho = new List<condition_event_info>();



        private Dictionary<string, bool> MP4LoadedOK = new Dictionary<string, bool>();
        bool isFullScreen = false;
        public Canvas gridContainer = null;
        public Action<List<condition_event_info>> send_msg_to_parent_win_after_loaded = null;
        /// <summary>
        /// Set to false by the first MainWindow_Loaded call, so later Loaded events return at once
        /// and the monitor, hook and background setup are not started twice.
        /// </summary>
        private bool load_first = true;
        private bool isUIHealthy = false;
        private List<FrameworkElement> pop_common_eles = new List<FrameworkElement>();
        internal List<Windows.UI.Xaml.FrameworkElement> pop_common_eles_uwp = new List<Windows.UI.Xaml.FrameworkElement>();
        /// <summary>
        /// Global keyboard hook; DoWhenInit subscribes its down and up events and starts it, and
        /// those events maintain keys_downing.
        /// </summary>
        private KeyboardHook key = new KeyboardHook();
        internal Pages.Page_MenuCamera menuCameraSet = null;
        private IntPtr curr_window_active_handle = IntPtr.Zero;
        private int windowModeTransitioning = 0;
        private bool do_set_uwp_content_win_loc_go = true;
        internal Window win_normal = null;
        private UserControl cc_bg = null;
        private UserControl cc_pho = null;
        internal CameraChoice curr_camManager_usb = null;
        private bool load_done = false;
        private int pipeWaitMaxSec = 60;
        private StreamWriter pipe_writer = null;
        private bool progress_pipe_go = true;
        private bool enable_pre_loading = true;
        private IntPtr process_loading = IntPtr.Zero;
        private bool renderenable = true;
        private NamedPipeServerStream pipeServer = null;
        private bool isRunning = true;
        private ConcurrentBag<Task> clientTasks = new ConcurrentBag<Task>();
        private double content_show_max_wd = 0d;
        private double content_show_max_ht = 0d;
        private uiitem_base ui_test_pho = null;
        private uiitem_base ui_test_live = null;
        private bool cfg_openned_usb_cam_preview = false;
        private bool mouse_assist_going = false;
        private Point pt_source_center = default(Point);
        private double dist_before_dn = 0d;
        private Ellipse ell_moving = null;
        private double ag_before_dn = 0d;
        private Point pt_mouse_dn = default(Point);
        private FrameworkElement fe_mouse_action = null;
        private DateTime dt_last_win_mousedown = DateTime.MinValue;
        private Dictionary<Windows.UI.Xaml.FrameworkElement, List<Windows.UI.Xaml.Media.LoadedImageSurface>> fe_surface_dict = new Dictionary<Windows.UI.Xaml.FrameworkElement, List<Windows.UI.Xaml.Media.LoadedImageSurface>>();
        private Dictionary<Windows.UI.Xaml.FrameworkElement, Windows.UI.Composition.CompositionSurfaceBrush> fe_surfacebrush_dict = new Dictionary<Windows.UI.Xaml.FrameworkElement, Windows.UI.Composition.CompositionSurfaceBrush>();
        private Visibility _PrinterOkVisible = Visibility.Collapsed;
        private Visibility _PrinterErrorVisible = Visibility.Visible;
        private Visibility _CameraOkVisible = Visibility.Collapsed;
        private Visibility _CameraErrorVisible = Visibility.Visible;
        private Visibility _NetworkOkVisible = Visibility.Collapsed;
        private Visibility _NetworkErrorVisible = Visibility.Visible;

        /// <summary>
        /// InitializeComponent must run first, because the named elements used below (cv_camera,
        /// runVersion, tb_device_id, gridContainerUI, gridroot) are not created until then.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Stores this instance in winmain before anything else can reach the window through
            // it.
            winmain = this;
            menuCameraSet = new Pages.Page_MenuCamera();
            cv_camera.Content = menuCameraSet;

            runVersion.Text = "V" + GlobalInfo.deviceVer;
            
            tb_device_id.Text = GlobalInfo.DeviceCode;
            // Exposes the XAML container through the public gridContainer field so code outside
            // the window can use it.
            gridContainer = gridContainerUI;
            // Bindings in the window's XAML resolve against this instance's own properties, such
            // as the printer, camera and network visibility values.
            this.DataContext = this;

            PepeLang.trans(gridroot);



            // Places the window at the top-left corner of desktop coordinates.
            Left = 0;
            Top = 0;
            // The handlers are attached at the end of construction, after the named elements and
            // translated texts are in place.
            init_events();
            Loaded += MainWindow_Loaded;
            Closing += MainWindow_Closing;
            Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Marking the key handled stops other handlers from reacting to Escape. This path calls
        /// do_animation_beforeclosing directly, so it skips the unprinted-job prompt that OnClosing
        /// runs through do_bedore_closing.
        /// </summary>
        private void win_PreviewKeyDown_EscapeExit(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key== System.Windows.Input.Key.Escape)
            {
                e.Handled = true;
                do_animation_beforeclosing();
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (!this.load_first) return;
            this.load_first = false;

            // 【白屏优化】记录MainWindow Loaded时间
            mainWindowLoadStartTime = DateTime.Now;

            // 【白屏优化】启动进程资源监控，及时捕获资源接近系统配额
            StartProcessResourceMonitor();

            // DoWhenInit logs and rethrows its own errors. Catching them here lets Loaded still
            // call EnsureUIVisibility and start the background setup below.
            try
            {
                this.DoWhenInit();
            }
            catch (System.Exception)
            {
                // 出现异常时确保UI仍然可见
                EnsureUIVisibility();
            }

            // The source cancels itself 30 seconds after it is created. Only NetHelper.InitAsync
            // receives its token, so that limit applies to network setup alone.
            var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30));

            StaticTool.do_thread_action(() =>
            {
                // Marks the end of the "UIInitBackground" startup step for MainWindow in the
                // startup monitor.
                Comm.StartupDebugMonitor.StopStep("MainWindow", "UIInitBackground");
            });

            // Both tasks run on the thread pool and nothing awaits them, so Loaded returns at once
            // and the UI thread is not held up by network or UV setup.
            Task.Run(async () => await NetHelper.Inst.InitAsync(cts.Token));
            Task.Run(async () =>
            {
                // UV setup starts 3000 ms after Loaded, so network setup gets a head start.
                await Task.Delay(3000);
                await new UVHelper().InitUVAsync();
            });
        }
        /// <summary>
        /// Stops both monitors. Any exception is logged and swallowed so the handler does not throw
        /// during window close.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // 窗口关闭前停止监控，快速完成清理以避免阻塞
            try
            {
                Loger.info("【白屏优化】窗口正在关闭，停止UI健康监控");
                StopUIHealthMonitor();
                StopProcessResourceMonitor();
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】窗口关闭事件处理异常：{ex}");
            }
        }

        /// <summary>
        /// Disposes uiHealthMonitorTimer directly and nulls it. It then calls
        /// StopProcessResourceMonitor again, which is harmless after a call from Closing because
        /// the second Exchange gets null and disposes nothing.
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // 窗口已关闭，执行最终清理
            try
            {
                Loger.info("【白屏优化】窗口已关闭，执行最终清理");

                // 确保监控完全停止
                if (uiHealthMonitorTimer != null)
                {
                    uiHealthMonitorTimer.Stop();
                    uiHealthMonitorTimer.Dispose();
                    uiHealthMonitorTimer = null;
                }
                StopProcessResourceMonitor();

                Loger.info("【白屏优化】窗口关闭清理完成");
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】窗口已关闭事件处理异常：{ex}");
            }
        }

        /// <summary>
        /// Divides by 1024 twice in double arithmetic, e.g. 52428800 bytes gives 50.0 MB; the log
        /// formats it as F1.
        /// </summary>
        private static double BytesToMB(long bytes)
        {
            return bytes / 1024d / 1024d;
        }

        /// <summary>
        /// The null check keeps repeated calls from creating a second timer. The callback runs on a
        /// thread-pool timer, first at once (due time zero) and then every minute, until
        /// StopProcessResourceMonitor disposes it.
        /// </summary>
        private void StartProcessResourceMonitor()
        {
            if (processResourceMonitorTimer != null)
                return;

            processResourceMonitorTimer = new Timer(_ =>
            {
                try
                {
                    // A new Process object is taken and disposed on each tick, and Refresh makes
                    // sure the memory and handle figures are current rather than cached.
                    using (var process = Process.GetCurrentProcess())
                    {
                        process.Refresh();
                        // The flags 0 and 1 ask GetGuiResources for this process's GDI and USER
                        // object counts.
                        var gdi = GetGuiResources(process.Handle, 0);
                        var user = GetGuiResources(process.Handle, 1);
                        var summary = $"【资源监控】内存:{BytesToMB(process.WorkingSet64):F1}MB, 私有内存:{BytesToMB(process.PrivateMemorySize64):F1}MB, 句柄:{process.HandleCount}, GDI:{gdi}, USER:{user}, 线程:{process.Threads.Count}";
                        // Any one of GDI ≥ 7000, USER ≥ 7000 or handles ≥ 8000 raises the line to
                        // error level. Windows' usual per-process default for GDI and USER objects
                        // is 10,000, so this warns before that limit. For example, GDI 7200 with
                        // USER 300 is logged as an error.
                        if (gdi >= 7000 || user >= 7000 || process.HandleCount >= 8000)
                            Loger.error(summary + "，资源接近系统配额，请尽快重启并提取日志。");
                        else
                            Loger.info(summary);
                    }
                }
                catch (Exception ex)
                {
                    // Only the message is logged. The timer keeps running, so the next minute
                    // tries again.
                    Loger.error("【资源监控】采集失败：" + ex.Message);
                }
            }, null, TimeSpan.Zero, TimeSpan.FromMinutes(1));
        }

        private void StopProcessResourceMonitor()
        {
            // Interlocked.Exchange takes the timer and clears the field in one atomic step. If
            // Closing and Closed both call this, only one of them gets the timer and disposes it.
            var monitor = System.Threading.Interlocked.Exchange(ref processResourceMonitorTimer, null);
            if (monitor != null)
            {
                try { monitor.Dispose(); } catch { }
            }
        }

        /// <summary>
        /// Returns true (allowed) when the event parameter's ext_2 is "ui-event-enable", or when
        /// its key is "ui-event-disable" and its val is "false". Otherwise it returns true unless
        /// the global "ui-event-disable" entry reads "true" in any case. For example, with a null
        /// evinfo and a global value "TRUE" it returns false. This overload writes no log.
        /// </summary>
        private static bool LogMethodCall(System.Reflection.MethodBase mb, do_event_info evinfo)
        {
            if (evinfo != null && evinfo.do_event_param != null && evinfo.do_event_param.ext_2 == "ui-event-enable") return true;
            if (evinfo != null && evinfo.do_event_param != null && evinfo.do_event_param.key == "ui-event-disable" && evinfo.do_event_param.val == "false") return true;
            return !GlobalInfo.key_val_dict.ContainsKey("ui-event-disable") || StaticTool.ValStr(GlobalInfo.key_val_dict["ui-event-disable"]).ToLower() != "true";
        }
        /// <summary>
        /// Same rule as the overload above, but it first logs the event id and the method's
        /// declaring type and name under "test"; mb must not be null because DeclaringType is read.
        /// </summary>
        private static bool LogMethodCall(string eventid, System.Reflection.MethodBase mb, do_event_info evinfo)
        {
            Loger.info("test", "进入方法：" + eventid + ", " + mb.DeclaringType.ToString() + "." + mb.Name);
            if (evinfo != null && evinfo.do_event_param != null && evinfo.do_event_param.ext_2 == "ui-event-enable") return true;
            if (evinfo != null && evinfo.do_event_param != null && evinfo.do_event_param.key == "ui-event-disable" && evinfo.do_event_param.val == "false") return true;
            return !GlobalInfo.key_val_dict.ContainsKey("ui-event-disable") || StaticTool.ValStr(GlobalInfo.key_val_dict["ui-event-disable"]).ToLower() != "true";
        }

        private void InitAnimationLocal()
        {
            // Takes the first merged dictionary whose Source contains "animation.xaml" in any
            // letter case. If none matches, nothing is loaded.
            var resdict = Application.Current.Resources.MergedDictionaries.FirstOrDefault(a => a.Source.ToString().ToLower().Contains("animation.xaml"));
            if (resdict != null)
            {
                foreach (string name in resdict.Keys)
                {
                    // Existing names in the shared dictionary are overwritten. A value that is not
                    // a Storyboard is stored as null because of the as cast, and a key that is not
                    // a string throws when the loop casts it.
                    AnimationHelper.key_storyboard_local_dict[name] = resdict[name] as Storyboard;
                }
            }
        }

        /// <summary>
        /// Runs storyboard loading, container hiding, the button-style lookup and the keyboard-hook
        /// start, in that order, timing each step in the log. On any exception it logs, calls
        /// EmergencyUIRestore and rethrows, so MainWindow_Loaded's catch also runs.
        /// </summary>
        private void DoWhenInit()
        {
            DateTime methodStartTime = DateTime.Now;
            Loger.info($"【白屏优化】DoWhenInit开始执行，时间戳：{methodStartTime:HH:mm:ss.fff}");



            try
            {
                isFullScreen = true;

                // 📦 步骤1：加载资源文件
                DateTime stepStart = DateTime.Now;
                InitAnimationLocal();
                Loger.info($"【白屏优化】InitAnimationLocal完成，耗时：{(DateTime.Now - stepStart).TotalMilliseconds:F2}ms");
                stepStart = DateTime.Now;


                // 🎯 先隐藏UI元素（避免空白页显示）
                cv_camera_bg.Visibility = System.Windows.Visibility.Collapsed;
                cv_camera.Visibility = System.Windows.Visibility.Collapsed;
                cv_solu_bg.Visibility = System.Windows.Visibility.Collapsed;
                cv_solu.Visibility = System.Windows.Visibility.Collapsed;

                Loger.info($"【白屏优化】UI容器隐藏完成，耗时：{(DateTime.Now - stepStart).TotalMilliseconds:F2}ms");


                stepStart = DateTime.Now;
                // FindResource throws if the key is not found, which sends control to the catch
                // below. A resource that exists but is not a Style becomes null.
                GlobalInfo.Instance.Stl_Button_FrameworkElement = this.FindResource("FrameworkElementButtonStyle") as Style;
                Loger.info($"【白屏优化】FrameworkElementButtonStyle资源加载完成，耗时：{(DateTime.Now - stepStart).TotalMilliseconds:F2}ms");

                // ⌨️ 步骤3：初始化键盘钩子
                stepStart = DateTime.Now;
                // Handlers are attached before Start so that no hook event can arrive without a
                // subscriber.
                key.OnKeyDownEvent += key_OnKeyDownEvent;
                key.OnKeyUpEvent += key_OnKeyUpEvent;
                key.Start();
                Loger.info($"【白屏优化】键盘钩子初始化完成，耗时：{(DateTime.Now - stepStart).TotalMilliseconds:F2}ms");


                // 全部初始化完成，总时间统计
                Loger.info($"【白屏优化】DoWhenInit全部完成，总耗时：{(DateTime.Now - methodStartTime).TotalMilliseconds:F2}ms");
            }
            catch (Exception ex)
            {
                Loger.error($"【白屏优化】DoWhenInit执行异常：{ex}");
                EmergencyUIRestore();
                throw;
            }
        }


        #region "消息处理" 

        /// <summary>
        /// Ignores its argument. It force-removes every element that currently maps to a non-null
        /// UI item, then opens the first non-null child page of the default solution. If there is
        /// no such child, it stops after the removal.
        /// </summary>
        private void OnStartCapturePhoTimer(object[] param)
        {
            try
            {
                if (UI_INST.uielement_uiitem.Values.Any(a => a != null))
                {
                    // The element list is copied first, so remove_element does not run while the
                    // live dictionary is being enumerated.
                    var uis = UI_INST.uielement_uiitem.ToList();
                    var eles = uis.Where(a => a.Value != null).Select(a => a.Key).ToList();
                    foreach (FrameworkElement fe_current in eles) remove_element(fe_current, clear_level_all: true); //退出当前页面。执行强制退出，
                }
                uiitem_base ui_target = GlobalInfo.Instance.DefaultSolution.solu.ele_childs.FirstOrDefault(a => a != null);
                if (ui_target == null) return;

                // Navigation is handed to StaticTool.do_ui with Application.Current, so goto_page
                // is called there rather than directly on this thread.
                StaticTool.do_ui(Application.Current, () => { goto_page(ui_target, true); }, 10);




            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// param[0] is expected to be a uiitem_base. The target is the solution child whose uicode
        /// equals that item's goto_page_code; if none matches, nothing happens. A wrong argument
        /// type or a null child throws inside the try and is only logged.
        /// </summary>
        private void OnGoToNextPhoTake(object[] param)
        {
            try
            {
                var uiitem = param[0] as uiitem_base;

                var ui_target = GlobalInfo.Instance.DefaultSolution.solu.ele_childs.FirstOrDefault(a => a.uicode == uiitem.goto_page_code);
                if (ui_target == null) return;

                StaticTool.do_ui(Application.Current, () => { goto_page(ui_target, true); }, 10);
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        private void OnPressKeyChanged(object[] ps)
        {
            try
            {
                // The combination string is cast before the KeyListenGo check, so a non-string
                // argument is logged as an error even while listening is off.
                var keys_curr = (string)ps[0];
                if (!GlobalInfo.Instance.KeyListenGo) return;
                check_key(keys_curr);

            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }

        #endregion
        /// <summary>
        /// The lock-key test is an exact string match against the whole combination. Fast keys are
        /// published unless disable_fastkey_inpage is set, but the lock key is still handled when
        /// fast keys are turned off.
        /// </summary>
        private void check_key(string keys_curr)
        {
            try
            {
                AppLockInfo appLockInfo = GlobalInfo.Instance.pho_group_set_lock;
                bool is_press_lock = appLockInfo.presskey == keys_curr;
                if (!appLockInfo.disable_fastkey_inpage)
                {
                    var sourcenames = FastKeyDict.GetFastKey(appLockInfo, keys_curr);
                    foreach (var sourcename in sourcenames)
                    {
                        // Each source name mapped to this combination is published without waiting
                        // for subscribers to finish.
                        MsgManager.PublishMsgToSubscriber_NoWait(sourcename);
                    }
                }
                if (is_press_lock)
                {
                    // on_key_lock runs through StaticTool.do_thread_action instead of on the
                    // calling thread.
                    System.StaticTool.do_thread_action(this, on_key_lock);
                }
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        private void key_OnKeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                // Events with no key data are ignored, so they never enter keys_downing.
                if (e.KeyData == Keys.None) return;
                var lstkey = new List<string>();
                lock (keys_downing_locker)
                {
                    // Keyboard auto-repeat sends repeated key-downs, which refresh the timestamp,
                    // so a key held down stays in the set.
                    keys_downing[e.KeyData] = DateTime.Now;
                    var dtfrom = DateTime.Now.AddSeconds(-5);
                    // Entries whose last key-down is more than 5 seconds old are dropped. A key
                    // whose key-up never arrived therefore leaves the combination after at most 5
                    // seconds.
                    var keys = keys_downing.Where(a => a.Value < dtfrom).Select(a => a.Key).ToList();
                    foreach (Keys key in keys)
                    {
                        keys_downing.Remove(key);
                    }
                    // The key names are copied while the lock is held, so the published lambda
                    // works on its own list and not the shared dictionary.
                    lstkey = keys_downing.Select(a => a.Key.ToString()).ToList();
                }
                System.StaticTool.do_thread_action(this, () =>
                {
                    // Sorting makes the string independent of press order: names are sorted by
                    // length, longest first, then alphabetically. For example, F12 with A gives
                    // "F12+A" whichever key went down first.
                    var keys_curr = string.Join("+", lstkey.OrderByDescending(a => a.Length).ThenBy(a => a));
                    MsgManager.PublishMsgAsyn(PubMsgType.PressKeyChanged, keys_curr);

                });


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }
        /// <summary>
        /// Maps each held key to its last key-down time. Every access shown here goes through
        /// keys_downing_locker, because hook callbacks add, prune and read it.
        /// </summary>
        Dictionary<Keys, DateTime> keys_downing = new Dictionary<Keys, DateTime>();
        /// <summary>
        /// Removing the released key means the next key-down publishes a combination without it.
        /// Key-up publishes nothing itself.
        /// </summary>
        private void key_OnKeyUpEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyData == Keys.None) return;

                lock (keys_downing_locker)
                {
                    if (keys_downing.ContainsKey(e.KeyData)) keys_downing.Remove(e.KeyData);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Does nothing unless GlobalInfo.is_lock_open is set. The confirmation is scheduled with
        /// begin_do_ui, and Yes calls Close, which goes through OnClosing and its print-queue
        /// check.
        /// </summary>
        private void on_key_eacape()
        {
            if (!GlobalInfo.is_lock_open) return;
            StaticTool.begin_do_ui(this, () =>
            {
                if (MessageBoxExt.Show(PepeLang.trans("是否确认退出系统？"), PepeLang.trans("确认"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                {
                    return;
                }
                this.Close();
            });

        }

        /// <summary>
        /// Exists so that do_unlock, run through do_thread_action, has its errors logged here.
        /// </summary>
        private void on_key_lock()
        {
            try
            {
                do_unlock();
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// When an unlock key is configured, one Page_UnLock2 is kept in pop_common_eles and shown
        /// again on later presses, instead of creating a new page each time. With no unlock key, it
        /// reports an error and offers to open the configuration.
        /// </summary>
        private void do_unlock()
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(GlobalInfo.Instance.pho_group_set_lock.unlock_key))
                {
                    if (pop_common_eles.Any(a => a is Pages.Page_UnLock2))
                    {
                        System.StaticTool.begin_do_ui(this, () =>
                        {
                            var ele = pop_common_eles.First(a => a is Pages.Page_UnLock2);
                            ele.MaxHeight = 300;
                            show_pop_common(ele);
                        });
                        return;
                    }
                    System.StaticTool.begin_do_ui(this, () =>
                    {
                        var frm = new Pages.Page_UnLock2();
                        frm.MaxWidth = 300;
                        pop_common_eles.Add(frm);
                        show_pop_common(frm);
                    });


                }
                else
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("当前未设置解锁密码！"));
                    if (MessageBoxExt.Show(PepeLang.trans("当前未设置解锁密码，是否现在设置？"), "", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        // Asks for the multi-item configuration view through a DoEventCommon
                        // message carrying the val_text and val shown, instead of opening it here.
                        MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info()
                        {
                            do_event = eventtype.show_cfg_multi,
                            do_event_param = new param_info() { val_text = "快捷键", val = "enbale_focus_animation" }
                        });
                    }


                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }








        /// <summary>
        /// 获取屏幕边界信息
        /// </summary>
        /// <returns>屏幕边界矩形</returns>
        private Rect GetScreenBounds()
        {
            try
            {
                // 使用WinForms的Screen类获取当前窗口所在的屏幕
                var screen = System.Windows.Forms.Screen.FromHandle(
                    new System.Windows.Interop.WindowInteropHelper(this).Handle);

                // 获取屏幕完整区域
                var bounds = screen.Bounds;

                // 转换为WPF的Rect类型
                var rect = new Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height);

                return rect;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                // On failure returns an all-zero Rect, so callers see zero width and height rather
                // than an exception.
                return new Rect();
            }
        }






        /// <summary>
        /// Returns false only when unprinted copies remain and the user does not answer Yes; the
        /// window then stays open. The count is the sum of pcount over every item in every printer
        /// queue. For example, queues holding 2 and 1 copies give 3. Any exception is logged and
        /// the method returns true, so an error never blocks exit.
        /// </summary>
        internal static bool do_bedore_closing()
        {
            try
            {
                // 检查打印队列，若尚有未打印任务则提示是否仍然退出
                int pending = PrintPool.printer_queue_dict.Any()
                    ? PrintPool.printer_queue_dict.Sum(a => a.Value.Sum(b => b.pcount))
                    : 0;
                // With an empty queue dictionary or a zero total, no prompt is shown and the
                // method goes straight to killing process_msg.
                if (pending > 0)
                {
                    var msg = PepeLang.trans_fmt("打印队列仍有 {0} 份未打印，退出后将在下次登录时提醒。是否仍然退出？", pending);
                    if (MessageBoxExt.Show(msg, PepeLang.trans("打印任务提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return false;
                    }
                }
                // 【白屏优化】关闭编辑器器进程，防止进程残留
                if (process_msg != null)
                {
                    try
                    {
                        process_msg.Kill();  // 直接kill，不调用WaitForExit阻塞
                    }
                    catch (Exception)
                    {
                        // 进程已退出时不算异常，忽略即可
                    }
                }
            }
            catch (Exception ex)
            {
                // 忽略对话框异常，避免在关闭流程中再次抛出
                Loger.error(ex);
            }
            return true;
        }

        /// <summary>
        /// Despite its name, it plays no animation. On a thread reached through do_thread_action,
        /// it kills helper processes, closes the local server, releases app resources, optionally
        /// launches thirdexe, and ends the process with exit code 0.
        /// </summary>
        internal static void do_animation_beforeclosing()
        {
            StaticTool.do_thread_action(Application.Current.MainWindow, () =>
            {
                try
                {
                    // Collects every .exe name under the api folder, searching all subfolders,
                    // without the extension. If that folder does not exist, GetFiles throws, the
                    // catch logs it, and none of the later steps, including Environment.Exit, run.
                    var lstname = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory + "api", "*.exe", SearchOption.AllDirectories).Select(a => new System.IO.FileInfo(a).Name.Replace(".exe", string.Empty)).ToList();
                    lstname.Add(MainWindow.pname_loading);
                    foreach (var pname in lstname)
                    {
                        // Skips this application's own process name, so a file named PhotoApp.exe
                        // under api does not kill the running app before its cleanup.
                        if (pname == "PhotoApp") continue;
                        foreach (var item in Process.GetProcessesByName(pname))
                        {
                            try
                            {
                                // A kill failure, such as a process that has already exited, is
                                // ignored so the remaining names are still handled.
                                item.Kill();
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    ServerLocalHelper.close_server();
                    App.release_all();
                    // The restart target is started only when is_need_restart is set and the
                    // thirdexe file exists, and before the exit so it outlives this process.
                    if (is_need_restart)
                    {
                        if (File.Exists(thirdexe))
                        {
                            ProcessStartInfo pinfo = new ProcessStartInfo();
                            pinfo.FileName = thirdexe; Process.Start(pinfo);
                        }
                    }
                    // Ends the process at once with exit code 0; control does not return to the
                    // caller's closing sequence.
                    Environment.Exit(0);
                }
                catch (Exception e)
                {
                    Loger.error(e);
                }
            });
        }

        /// <summary>
        /// Cancels the close when do_bedore_closing returns false. Otherwise it hides the window at
        /// once, so it disappears while the helper-process and server cleanup run, and then starts
        /// the shutdown.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (!do_bedore_closing())
            {
                e.Cancel = true;
                return;
            }

            this.Hide();
            do_animation_beforeclosing();
        }
    }
}
