/*
 * Starts the history window process: a WPF application whose window hosts Windows.UI.Xaml content
 * through a WindowsXamlManager. OnStartup handles the command line (an optional host process to
 * watch), ends other "photo.hist" processes, registers exception and exit handlers, loads local
 * settings and picks a layout solution by screen mode and orientation. It then builds the UWP view
 * into the window's grid, records the window handle and process id in cache\hst.p, and starts the
 * message client. Background tasks finish UI sync and the standby screen. The XAML manager must
 * exist before any UWP element is built, and the exit and close handlers dispose it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Lib.Model;
using Windows.UI.Xaml.Hosting;
using Newtonsoft.Json;
using PhotoApp;
using PhotoApp.PhoHistClient;
using PhotoApp.Pages;
using PhotoApp.Tool;
using PlatHelper = PhotoApp.PlatHelper;

namespace PhotoApp
{
    /// <summary>
    /// AppHist.xaml 的交互逻辑
    /// </summary>
    public partial class AppHist : Application
    {

        /// <summary>
        /// Created on the UI thread during OnStartup and disposed by Mainwin_Closed, App_Exit and
        /// CurrentDomain_ProcessExit; those handlers check for null because startup can fail before
        /// it is assigned.
        /// </summary>
        private WindowsXamlManager windowsXamlManager = null;

         /// <summary>
         /// Set only in host mode with a numeric process id; its Exited event ends this process.
         /// </summary>
         private System.Diagnostics.Process hostProcessWatch;

        /// <summary>
        /// Win32 calls used by EmbedIntoHostWindow to read and change window styles, reparent a
        /// window, resize it and check the host window's visibility.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// GWL_STYLE (-16) selects the style value for Get/SetWindowLong; the WS_ values are Win32
        /// style bits combined with bitwise operators.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_CAPTION = 0x00C00000;
        private const int WS_BORDER = 0x00800000;
        private const int WS_CHILD = 0x40000000;

        /// <summary>
        /// Because this is async void, the method returns to WPF at the first await and the rest
        /// runs later on the dispatcher. Any exception in the body is logged and ends the process
        /// with exit code 0.
        /// </summary>
        protected override async void OnStartup(StartupEventArgs e)
        {

         try
            {
                Loger.log_info = true;

            // Host mode requires the first argument to be exactly "pepehost". For example, args
            // ["pepehost","1234"] sets host mode and watches process 1234. If the id is missing or
            // not numeric, host mode still applies but no watcher is started.
            bool start_from_host = e.Args != null && e.Args.Length > 0 && e.Args[0] == "pepehost";

            if (start_from_host && e.Args.Length > 1 && int.TryParse(e.Args[1], out int hostProcessId))
            {
                StartHostProcessWatch(hostProcessId);
            }

                string processName = "photo.hist";

                // 获取任何匹配的进程
                Process[] processes = System.Diagnostics.Process.GetProcessesByName(processName);


                // Kills every other process with this name and waits for each one to end. Errors
                // are swallowed per process (for example, one that exits on its own first), so one
                // failure does not stop the loop.
                foreach (Process process in processes)
                {
                  try
                    {
                        //可以选择终止或继续处理这些进程
                        if (process.Id != System.Diagnostics.Process.GetCurrentProcess().Id)
                        {
                            process.Kill(); // 终止进程
                            process.WaitForExit(); // 等待进程退出
                        }

                    }
                    catch (Exception ex)
                    {
                        // 捕获并处理可能发生的异常
                    }

                }

                // These handlers are registered only after the kill loop; earlier failures reach
                // only the outer catch.
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                // Closing windows never ends the process; closing mainwin only disposes the XAML
                // manager.
                ShutdownMode = ShutdownMode.OnExplicitShutdown;
                // Both exit paths are hooked. Environment.Exit, used by the host watcher and the
                // outer catch, ends the process without Application.Shutdown, so ProcessExit is
                // the cleanup that runs in those cases.
                Exit += App_Exit;
                AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

                // Read once here; the standby-background item below and the standby task closure
                // both use this same instance.
                AppLockInfo cfginfo=  LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);

                GlobalInfo.MouseSimulateTouch = false;
                GlobalInfo.IsUwp = true;

                LocalCfg_Load();

                // Large-screen mode applies only when the stored value is "2"; a missing setting
                // defaults to "1", which gives normal mode. Large-screen mode always forces
                // vertical orientation.
                bool uimode_largescreen = CfgHelper.GetCommonSetVal("server-last-ui-type","1") == "2";

                bool is_hor = this.enable_hor();


                if (uimode_largescreen) is_hor = false;



                DateTime dt_beforeshow = System.DateTime.Now;
                var mainwin = new WinUwpHist();
                // The native handle exists by Loaded, so this writes two lines to cache\hst.p: the
                // window handle in decimal, then this process's id. It creates the cache folder if
                // needed. Failures are only logged and startup continues.
                mainwin.Loaded += (a, b) =>
                {
                    try
                    {

                        var folder = AppDomain.CurrentDomain.BaseDirectory + "cache";
                        if(!Directory.Exists(folder)) Directory.CreateDirectory(folder);


                        var helper = new System.Windows.Interop.WindowInteropHelper(mainwin);
                        var handle = helper.Handle;
                        File.WriteAllLines(folder + "\\hst.p", new string[] {
                            handle.ToString(),
                            System.Diagnostics.Process.GetCurrentProcess().Id.ToString() });
                    }
                    catch (Exception ex)
                    {
                        Loger.error("获取窗口句柄失败："+ex.Message);
                    }
                };

                // Set before Show so that do_process_msg later shows and activates this same
                // window through Application.Current.MainWindow.
                Application.Current.MainWindow = mainwin;
                mainwin.Show();


                // The XAML manager has to be initialised on the UI thread before Get_View creates
                // any Windows.UI.Xaml element below; awaiting InvokeAsync ensures that order.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    windowsXamlManager = WindowsXamlManager.InitializeForCurrentThread();
                });


                // The window starts at 1x1 in host mode and 333x333 standalone; in standalone mode
                // set_winloc later places it.
                int initsize = 1;

                if (!start_from_host) initsize = 333;

                if (is_hor) mainwin.init(initsize, initsize); else mainwin.init(initsize, initsize);




                // Solution choice: large screen uses the vertical video layout; otherwise is_hor
                // picks the horizontal or vertical AR layout.
                GlobalInfo.DefaultSolution = new PSolu();


                if (uimode_largescreen)
                {
                    //大屏宣传
                    //false 竖屏  true 横屏
                    GlobalInfo.DefaultSolution.solu = new solu_hist_ver_ar_video().solu;
                }
                else
                {
                    if (is_hor) GlobalInfo.DefaultSolution.solu = new solu_hist_hor_ar().solu; else GlobalInfo.DefaultSolution.solu = new solu_hist_ver_ar().solu;
                }


                // Collects every uiitem_base in the solution tree. The standby background path and
                // any Gif layer changes are applied to these objects before Get_View, so they
                // appear in the built view.
                List<uiitem_base> itemsinsolu = StaticTool.SearchObjectsWithAttribute<uiitem_base>(GlobalInfo.DefaultSolution.solu);

                var bgitem = itemsinsolu.FirstOrDefault(a=>a.uicode== "standby-bg-img");
                if (bgitem != null)
                {
                    bgitem.file_path = cfginfo.standby_normal_bg;

                }




                change_api_items_to_gif(itemsinsolu);

                // Builds the UWP element tree from the solution and places it in the history
                // window's grid.
                Windows.UI.Xaml.UIElement uc_content = UI_INST_Uwp.Get_View(GlobalInfo.DefaultSolution.solu);

                mainwin.gridContainer.Children.Add(uc_content);

                Application.Current.MainWindow = mainwin;



                mainwin.Closed += Mainwin_Closed;

                // Static references through which other code reaches this window and its grid.
                UI_INST_Uwp.curr_win_hist_container = mainwin.gridContainer;
                UI_INST.curr_win_uwp_hist = mainwin;

                if (!start_from_host)
                {
                    // Standalone only: about 500 ms later the window is placed on the configured history screen.
                    StaticTool.begin_do_ui(this, () =>
                    {
                        mainwin.set_winloc(false);

                    }, 500);
                }




                MainWindow winmain = new MainWindow();
                UI_INST_Uwp.curr_win_uwp = new WinUwp();

                // WinUwp shares mainwin's grid, so code that targets curr_win_uwp draws into the
                // history window.
                UI_INST_Uwp.curr_win_uwp.gridContainer = mainwin.gridContainer;

                // Resets the element caches for this solution and loads the global context cache
                // before the first event below runs.
                PhotoApp.MainWindow.reset_and_ready_cache_for_eles(GlobalInfo.DefaultSolution.solu);
                PhotoApp.PlatHelper.load_context_global_cache();

                // Queues the "reload_hist_data" extension event on item "hist-lst" with a 200 ms
                // delay.
                UI_INST.do_events(new List<do_event_info>() {
                    new do_event_info(){ do_event=eventtype.event_ext,
                        do_event_delay=200,
                        do_event_param=new param_info()
                        {
                            target_uicode= "hist-lst"
                        },
                        event_ext_name="reload_hist_data"
                    },
                });



                PhotoApp.PhoHistClient.Hist_Msg_Client.Start();

                // Each message string the client reports as processed is routed to do_process_msg.
                Hist_Msg_Client.action_msg_process_success = (msg) =>
                {
                    do_process_msg(msg);
                };

                //同一进程对象模式,用于兼容 已经集成进 photo3.5.3+ 之后的 使用模式


                Task.Run(new Action(() =>
                {
                    // In host mode this polls every 500 ms, requesting a UI update until
                    // do_process_msg sets UiInitDone on "response-push-hist-ui-bg". Standalone
                    // mode marks init done at once and applies the cached UI.
                    if (start_from_host)
                    {
                        while (true)
                        {
                            System.Threading.Thread.Sleep(500);
                            if (!PhoHistHelper.UiInitDone)
                            {
                                PhotoApp.PhoHistClient.Hist_Msg_Client.RequestUiUpdate();

                            }
                            else
                            {
                                break;
                            }

                        }
                    }
                    else
                    {
                        //同一对象实例模式
                        PhoHistHelper.UiInitDone = true;
                        PhotoApp.PhoHistClient.Hist_Msg_Client.apply_ui_fromcache();
                    }


                }));

                //同一进程对象模式
                Task.Run(new Action(() =>
                {
                    //预处理 因为split模式 启动分屏程序的会慢点，可以在这自行设置延迟参数

                    int i = 0;
                    // Waits 3 s (three 1000 ms sleeps) on a pool thread before setting up standby.
                    // Style type 0 picks the normal helper and 1 the web helper. The helper then
                    // refreshes the screen before EnterMode_Init.
                    for (; i < 3; i++)System.Threading.Thread.Sleep(1000);

                    IStandbyScreenHelper helper = null;

                    if (cfginfo.standby_pho_style_type == 0)
                        helper = new StandbyScreenHelper(new List<string>(), cfginfo.standby_playinteval_sec);
                    else if (cfginfo.standby_pho_style_type == 1)
                        helper = new StandbyScreenHelper_Web(new List<string>(), cfginfo.standby_playinteval_sec);


                    helper.standby_screen_refresh();
                    helper.EnterMode_Init();
                }));





                //测试代码
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        goto_dev_mode();
                    }, 2000);
                }


                // Runs after the await and all setup above, not at the start of startup.
                base.OnStartup(e);
            }
         catch (Exception ex)
            {
                Loger.error(ex);
              
                System.Environment.Exit(0);

            }

        }


        /// <summary>
        /// Marks solution items as Gif layers based on cache\hst.ui.h or cache\hst.ui.v, chosen by
        /// GlobalInfo.plat_is_screen_hor. The file holds a JSON array whose element at index 2 is
        /// multi-line text. Each line "a:b,c:d" names uicodes b and c in its second colon field,
        /// and every item with one of those uicodes becomes layertype.Gif. A missing file changes
        /// nothing; parse errors or a short array are logged.
        /// </summary>
        private static void change_api_items_to_gif(List<uiitem_base> imgitems)
        {
            try
            {
                //串行调用 api 图片转成  gif播放
                var settings = new JsonSerializerSettings()
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                string l_save_data_path = AppDomain.CurrentDomain.BaseDirectory + "cache\\hst.ui." + (GlobalInfo.plat_is_screen_hor ? "h" : "v");
                if (!File.Exists(l_save_data_path))
                {
                    return;
                }
                byte[] filedata = System.IO.File.ReadAllBytes(l_save_data_path);

                string str = System.Text.Encoding.UTF8.GetString(filedata);
                object[] objs = JsonConvert.DeserializeObject<object[]>(str, settings);

                string uicodesstr = StaticTool.ValStr(objs[2]);
                string uicodesstr2 = string.Empty;

                // "\r\n" is listed first, so a CRLF pair splits as one separator; the resulting
                // blank lines are skipped below.
                string[] datalist = uicodesstr.Split(new string[] { "\r\n", "\r", "\n" },StringSplitOptions.None);

                string[] datalist2 = uicodesstr2.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                var lines = datalist.ToList();
                lines.AddRange(datalist2);

                List<string> uicodes_to_replace = new List<string>();

                foreach (string line in lines)
                {
             
                    if (string.IsNullOrWhiteSpace(line))
                    {
                        continue;
                    }


                    string[] parts = line.Split(':');
                    // A line needs at least three colon-separated fields. For example, "a:b" is
                    // ignored, while "a:x,,y:z" yields uicodes x and y because empty entries are
                    // dropped.
                    if (parts.Length < 3)
                    {
                        continue;
                    }

                    List<string> uicodes = parts[1].Split(',').Where(a=>!string.IsNullOrWhiteSpace(a)).ToList();
                    if (uicodes.Count > 0)
                    {
                        uicodes_to_replace.AddRange(uicodes);
                    }
                

                }


                // Matching compares the whole uicode exactly, case-sensitive.
                foreach (uiitem_base imgitem in imgitems.Where(a=> uicodes_to_replace.Contains(a.uicode)))
                {
                   imgitem.layer_type = layertype.Gif;
                }



            }

            catch (Exception ex)
            {

                Loger.error(ex);
            }

        }

        /// <summary>
        /// Called only from the debugger-attached branch of OnStartup.
        /// </summary>
        private void goto_dev_mode()
        {
            try
            {
              
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Handles client messages by exact text; other strings do nothing.
        /// "response-push-hist-ui-bg" ends the host-mode polling loop.
        /// "request-mainwin-animation-show" makes "page_epho" visible synchronously and then runs
        /// the 801 ms slide-and-fade-from-bottom animation on it.
        /// </summary>
        private void do_process_msg(string msg)
        {
            if (msg == "response-push-hist-ui-bg")
            {
                PhoHistHelper.UiInitDone = true;
            }
            else if (msg=="request-mainwin-animation-show")
            {
                UI_INST.do_events(new List<condition_event_info>() { new condition_event_info()
                {   events=new List<do_event_info>(){new do_event_info()
                {
                    do_event=eventtype.visible,
                    is_asyn=false,
                    do_event_param=new param_info(){ target_uicode="page_epho"},
                },new do_event_info()
                                    {
                                        do_event=eventtype.event_ext,
                                        do_event_delay=0,
                                        do_event_param=new param_info()
                                        {
                                           animation_dur_millsec=801,
                                           visible_after_event = true,
                                            target_uicode="page_epho",
                                            val="animation_slide_fade_show_from_bottom"
                                        },
                                        event_ext_name="animation_local"
                                    }}

                }




                    });


                // Dispatcher.Invoke blocks the calling thread until the UI thread has shown and
                // activated the window, so the message callback can run on any thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Activate();
                 

                          });



            }
        }

        /// <summary>
        /// Three passes over the searchable items. The first maps each child id to its parent in
        /// UI_INST.item_parent_dict; a later parent overwrites an earlier one for the same id. The
        /// second gives screen-fit items the configured history screen size. The third copies the
        /// parent's current size to parent-fit items in list order, so a parent sized in the second
        /// pass passes that size on.
        /// </summary>
        private void do_correct_uisize()
        {
            List<uiitem_base> items = StaticTool.SearchObjectsWithAttribute<uiitem_base, SearchableAttribute>(GlobalInfo.DefaultSolution.solu);

            foreach (uiitem_base item in items)
            {
                if (item.ele_childs != null && item.ele_childs.Any())
                {
                    foreach (uiitem_base child in item.ele_childs)
                    {
                        UI_INST.item_parent_dict[child.id] = item;
                    }
                }
            }

            var cfginfo =LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);

            foreach (uiitem_base item in items)
            {
                if (!item.fit_to_screen_scl)
                {
                    continue;
                }
                //设置为接受主窗口设置
                item.width = cfginfo.screenhist_loc_width;

                item.height = cfginfo.screenhist_loc_height;
            }

            foreach (uiitem_base item in items)
            {
                if (!item.fit_to_parent_scl)
                {
                    continue;
                }

                if (!UI_INST.item_parent_dict.ContainsKey(item.id))
                {
                    continue;
                }

                item.width = UI_INST.item_parent_dict[item.id].width;
                item.height = UI_INST.item_parent_dict[item.id].height;
            }
        }

        /// <summary>
        /// Returns the configured history screen orientation, or false when no lock config is
        /// returned.
        /// </summary>
        private bool enable_hor()
        {
            bool r = false;
            var lock_cfg = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
            if (lock_cfg != null)
            {
                r = lock_cfg.screenhist_ishor;
            }
         
            return r;
        }


        private void LocalCfg_Load()
        {
            PhotoApp.MainWindow.LocalCfg_Read();
        }

        /// <summary>
        /// 启动宿主进程监听器
        /// </summary>
        /// <param name="hostProcessId">宿主进程ID</param>
        private void StartHostProcessWatch(int hostProcessId)
        {
            try
            {
                hostProcessWatch?.Dispose();
                hostProcessWatch = System.Diagnostics.Process.GetProcessById(hostProcessId);

                if (hostProcessWatch.HasExited ||
                !string.Equals(hostProcessWatch.ProcessName, "PhotoApp",
                                   StringComparison.OrdinalIgnoreCase))
                {
                    Environment.Exit(0);
                    return;
                }

                hostProcessWatch.EnableRaisingEvents = true;
                hostProcessWatch.Exited += (sender, args) => Environment.Exit(0);

                if (hostProcessWatch.HasExited)
                    Environment.Exit(0);
            }
            catch (ArgumentException)
            {
                Environment.Exit(0);
            }
            catch (InvalidOperationException)
            {
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Last cleanup at process end: releases the host watcher and the XAML manager, ignoring
        /// dispose errors, then logs the exit.
        /// </summary>
        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            hostProcessWatch?.Dispose();

            try
            {
                if (windowsXamlManager != null)
                    windowsXamlManager.Dispose();
            }
            catch (Exception xe)
            {
            }

            Loger.info("软件已退出");
        }

        /// <summary>
        /// Only the XAML manager is released here; because of OnExplicitShutdown the process keeps
        /// running after this window closes.
        /// </summary>
        private void Mainwin_Closed(object sender, EventArgs e)
        {
            try
            {
                if (windowsXamlManager != null)
                    windowsXamlManager.Dispose();
            }
            catch (Exception xe)
            {
            }
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            hostProcessWatch?.Dispose();

            try
            {
                if (windowsXamlManager != null)
                    windowsXamlManager.Dispose();
            }
            catch (Exception xe)
            {
            }
        }

        /// <summary>
        /// Passes the task's exception to HandleException; the finally always marks it observed,
        /// even if handling throws.
        /// </summary>
        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                try
                {
                    var exception = e.Exception;

                    if (exception != null)
                    {
                        HandleException(exception);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    HandleException(ex);
                }
            }
            finally
            {
                e.SetObserved();
            }
        }

        /// <summary>
        /// The runtime may still terminate after this event. Only objects that are Exception
        /// instances reach HandleException; other thrown objects are ignored.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                try
                {
                    var exception = e.ExceptionObject as Exception;

                    if (exception != null)
                    {
                        HandleException(exception);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    HandleException(ex);
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// Setting Handled in finally keeps the dispatcher running after any UI-thread exception,
        /// even if handling itself throws.
        /// </summary>
        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            try
            {
                try
                {
                    HandleException(e.Exception);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    HandleException(ex);
                }
            }
            finally
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// 将子窗口嵌入到宿主窗口中
        /// </summary>
        /// <param name="childWindow">要嵌入的WPF窗口</param>
        /// <param name="hostWindowHandleFile">包含宿主窗口句柄的文件路径</param>
        private void EmbedIntoHostWindow(Window childWindow, string hostWindowHandleFile)
        {
            try
            {
                // 1. 获取子窗口句柄
                if (childWindow == null)
                {
                    Loger.error("子窗口对象为空，无法嵌入");
                    return;
                }

                // 2. 从文件读取宿主窗口句柄
                if (!File.Exists(hostWindowHandleFile))
                {
                    Loger.error($"宿主窗口句柄文件不存在: {hostWindowHandleFile}");
                    return;
                }

                string hostHandleStr = File.ReadAllText(hostWindowHandleFile);
                if (!long.TryParse(hostHandleStr, out long hostHandleValue))
                {
                    Loger.error($"无效的宿主窗口句柄: {hostHandleStr}");
                    return;
                }

                IntPtr hostWindowHandle = new IntPtr(hostHandleValue);
                if (hostWindowHandle == IntPtr.Zero || !IsWindowVisible(hostWindowHandle))
                {
                    Loger.error("宿主窗口无效或不可见");
                    return;
                }
                // 获取子窗口句柄
                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(childWindow);
                IntPtr childWindowHandle = helper.Handle;

                if (childWindowHandle == IntPtr.Zero)
                {
                    Loger.error("无法获取子窗口句柄");
                    return;
                }
                Loger.info($"反向嵌入", $"准备将窗口 {childWindowHandle} 嵌入到宿主窗口 {hostWindowHandle}");

                // 3. 修改子窗口样式为子窗口样式
                int style = GetWindowLong(childWindowHandle, GWL_STYLE);
                // Clearing 0x00C00000 with & ~ and setting 0x40000000 with | changes only those
                // bits and leaves the rest of the style intact.
                style &= ~WS_CAPTION;  // 移除标题栏
                style |= WS_CHILD;     // 设置为子窗口
                SetWindowLong(childWindowHandle, GWL_STYLE, style);

                // 4. 设置父窗口关系
                SetParent(childWindowHandle, hostWindowHandle);

                // 5. 设置子窗口大小
                int width = 1920;
                int height = 1080;
                MoveWindow(childWindowHandle, 0, 0, width, height, true);

                // 6. 当子窗口关闭时，恢复其样式并断开父子关系
                childWindow.Closed += (s, e) =>
                {
                    try
                    {
                        // Detaches first, then restores the caption bits and clears WS_CHILD,
                        // which is the reverse of the embed steps.
                        SetParent(childWindowHandle, IntPtr.Zero);
                        // 恢复窗口样式
                        int currentStyle = GetWindowLong(childWindowHandle, GWL_STYLE);
                        currentStyle |= WS_CAPTION;
                        currentStyle &= ~WS_CHILD;
                        SetWindowLong(childWindowHandle, GWL_STYLE, currentStyle);
                        Loger.info($"反向嵌入", "窗口已从宿主窗口分离并恢复样式");
                    }
                    catch (Exception ex)
                    {
                        Loger.error("恢复窗口样式失败：" + ex.Message);
                    }
                };

                Loger.info($"反向嵌入", $"成功将窗口 {childWindowHandle} 嵌入到宿主窗口 {hostWindowHandle}");
            }
            catch (Exception ex)
            {
                Loger.error("反向嵌入失败: " + ex.Message);
            }
        }
        private static void HandleException(Exception e)
        {
        }



    }
}
