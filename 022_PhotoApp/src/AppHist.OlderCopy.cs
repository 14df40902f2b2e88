/*
 * Starts a WPF application that hosts UWP XAML content for a history screen. On startup it kills
 * other processes with the same name, hooks exception and exit handlers, and sets up the XAML host
 * on the UI thread. It then loads local settings, picks a large-screen, horizontal or vertical
 * layout, patches items from a cached JSON file and shows the window. Next it starts a message
 * client and two background delegates: one polls the host until a message sets
 * PhoHistHelper.UiInitDone, the other starts the standby screen after a delay. The
 * WindowsXamlManager field is created at startup, and each close or exit handler disposes it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Lib.Model;
using Newtonsoft.Json;
using PhotoApp.PhoHistClient;
using PhotoApp.Tool;
using Windows.UI.Popups;
using Windows.UI.Xaml.Controls;

namespace PhotoApp
{
    /// <summary>
    /// Interaction logic for AppHist.xaml
    /// </summary>
    public partial class AppHist : Application
    {
        /// <summary>
        /// Null until startup sets it on the dispatcher thread, so every dispose handler checks for
        /// null first.
        /// </summary>
        Windows.UI.Xaml.Hosting.WindowsXamlManager windowsXamlManager = null;
        /// <summary>
        /// Because this is async void, the await below hands control back to the dispatcher. Any
        /// later exception is caught by the outer try, which logs it and ends the process with exit
        /// code 0.
        /// </summary>
        protected async override void OnStartup(StartupEventArgs e)
        {
            try
            {
                Loger.log_info = true;

                // True only when the first command-line argument is exactly "pepehost". It decides
                // whether the UI polls the host for its layout or applies the cached UI at once.
                bool start_from_host = false;
                if (e.Args != null && e.Args.Length > 0)
                {
                    if (e.Args[0] == "pepehost")
                    {
                        start_from_host = true;
                    }
                }

                // Every process with this name except the current one is killed, so a repeated
                // launch replaces the older instance.
                var processName = "photo.hist";
                var currentProcess = Process.GetCurrentProcess();
                foreach (var process in Process.GetProcessesByName(processName))
                {
                    try
                    {
                        // The current process shares the name, so it is skipped here or it would
                        // kill itself.
                        if (process.Id == currentProcess.Id) continue;

                        //杀死重复启动的进程
                        process.Kill();
                        // Failures such as access denied or a process that has already exited land
                        // in the empty catch and do not stop startup.
                        process.WaitForExit(); // 等待进程完全退出
                    }
                    catch (Exception ex)
                    {
                    }
                }


                this.DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

                // With explicit shutdown, closing windows does not end the application; it runs
                // until Shutdown is called or the process exits.
                this.ShutdownMode = ShutdownMode.OnExplicitShutdown;

                this.Exit += App_Exit;
                AppDomain.CurrentDomain.ProcessExit += CurrentDomain_ProcessExit;

                // InitializeForCurrentThread binds XAML hosting to the calling thread. It must run
                // on the dispatcher thread before Get_View builds any UWP element below.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    windowsXamlManager = global::Windows.UI.Xaml.Hosting.WindowsXamlManager.InitializeForCurrentThread();
                });

                GlobalInfo.MouseSimulateTouch = false;
                GlobalInfo.IsUwp = true;

                // Fills the GlobalInfo configuration groups before the layout decisions below read
                // settings.
                LocalCfg_Load();

                // A stored UI type of "2" selects large-screen mode; a missing value defaults to
                // "1", the normal mode.
                bool uimode_largescreen = CfgHelper.GetCommonSetVal("server-last-ui-type", "1") == "2";

                bool is_hor = enable_hor();
                // Large-screen mode overrides the orientation setting, so the window takes the
                // vertical 200x300 size.
                if (uimode_largescreen) is_hor = false;
                WinUwpHist mainwin = new WinUwpHist();
                if (is_hor) mainwin.init(300, 200);
                else mainwin.init(200, 300);

                //------------------------------
                GlobalInfo.DefaultSolution = new PSolu();
                // Three layouts are possible: large-screen video, horizontal or vertical, and each
                // takes its solu tree from a freshly built solution object.
                if (uimode_largescreen)
                {
                    GlobalInfo.DefaultSolution.solu = new solu_hist_ver_ar_video().solu;
                }
                else
                {
                    if (is_hor) GlobalInfo.DefaultSolution.solu = new solu_hist_hor_ar().solu;
                    else GlobalInfo.DefaultSolution.solu = new solu_hist_ver_ar().solu;
                }

                // The same lock configuration is captured by the standby delegate below, which
                // reads its standby style and interval.
                var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                var itemsinsolu = GlobalInfo.DefaultSolution.solu.SearchObjectsWithAttribute<uiitem_base>();
                // Only the first item with the standby background code gets the configured image
                // path.
                var bgitem = itemsinsolu.FirstOrDefault(a => a.uicode == "standby-bg-img");
                if (bgitem != null)
                {
                    bgitem.file_path = cfginfo.standby_normal_bg;
                }

                // Runs before Get_View so that changed layer types are already in place when the
                // view tree is built.
                change_api_items_to_gif(itemsinsolu);

                Windows.UI.Xaml.UIElement uc_content = UI_INST_Uwp.Get_View(GlobalInfo.DefaultSolution.solu);

                mainwin.gridContainer.Children.Add(uc_content);

                Application.Current.MainWindow = mainwin;
                mainwin.Show();
                mainwin.Closed += Mainwin2_Closed;

                // The history container and window are published on UI_INST so other code can
                // reach them.
                UI_INST_Uwp.curr_win_hist_container = mainwin.gridContainer;
                UI_INST.curr_win_uwp_hist = mainwin;

                // Clears winloc after 500 ms on the UI thread.
                StaticTool.begin_do_ui(Application.Current, () =>
                {
                    mainwin.winloc = false;
                }, 500);


                //-------------------------
                var mainappwin = new MainWindow();

                // This WinUwp is given the history window's grid, so code that targets
                // curr_win_uwp draws into the same container.
                UI_INST_Uwp.curr_win_uwp = new WinUwp();
                UI_INST_Uwp.curr_win_uwp.gridContainer = mainwin.gridContainer;

                PhotoApp.MainWindow.reset_and_ready_cache_for_eles(GlobalInfo.DefaultSolution.solu);
                PlatHelper.load_context_global_cache();


                // Queues the reload_hist_data extension event for the "hist-lst" item, delayed
                // 1500 ms so it fires after the view is built.
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    do_event_delay = 1500,
                    do_event_param = new param_info { target_uicode = "hist-lst" },
                    event_ext_name = "reload_hist_data",
                });


                //启动消息监听客户端
                Hist_Msg_Client.Start(null);
                // Every message the client processes goes to do_process_msg, which can end the
                // polling loop below.
                Hist_Msg_Client.action_msg_process_success = (string msg) =>
                {
                    do_process_msg(msg);
                };
                // Runs asynchronously through the delegate's BeginInvoke, so its sleeps do not
                // block the UI thread.
                Action act = () =>
                {

                    if (start_from_host)
                    {
                        // Host mode asks for a UI update every 2 seconds until do_process_msg
                        // receives "response-push-hist-ui-bg" and sets UiInitDone. The loop has no
                        // time limit.
                        while (true)
                        {
                            Thread.Sleep(2000);
                            if (!PhoHistHelper.UiInitDone)
                            {
                                Hist_Msg_Client.RequestUiUpdate();
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Without a host, the UI counts as done at once and is built from the
                        // cached data.
                        PhoHistHelper.UiInitDone = true;
                        Hist_Msg_Client.apply_ui_fromcache();
                    }
                };
                act.BeginInvoke(null, null);


                // Three one-second sleeps delay the standby setup by about 3 seconds so it does
                // not compete with startup work.
                Action act_startup = () =>
                {
                    //降低启动负载.直接延时3秒.后面放到一起才处理
                    for (int i = 0; i < 3; i++) Thread.Sleep(1000);

                    IStandbyScreenHelper standbyhelper = null;
                    // Style type 0 uses the plain standby helper and 1 the web-based one, both
                    // with an empty image list and the configured interval.
                    if (cfginfo.standby_pho_style_type == 0) standbyhelper = new StandbyScreenHelper(new List<string>(), cfginfo.standby_playinteval_sec);
                    else if (cfginfo.standby_pho_style_type == 1) standbyhelper = new StandbyScreenHelper_Web(new List<string>(), cfginfo.standby_playinteval_sec);

                    // The refresh runs before EnterMode_Init, so the standby content exists before
                    // standby mode starts.
                    standbyhelper.standby_screen_refresh();

                    //待机界面换图
                    standbyhelper.EnterMode_Init();
                };
                act_startup.BeginInvoke(null, null);






                //测试代码
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    // Only when a debugger is attached, and 2000 ms later on the UI thread.
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        goto_dev_mode();
                    }, 2000);
                }


                // Raises the Startup event only after the window is shown and the background work
                // is running.
                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                // Any failure during startup is logged, and the process then exits.
                Loger.error(ex);
                Environment.Exit(0);
            }
        }
        /// <summary>
        /// Reads cache\hst.ui.h or cache\hst.ui.v, depending on screen orientation, as a JSON array
        /// and takes element 2 as text. Each line with at least three colon-separated fields adds
        /// its second field's non-blank comma-separated codes; for example "a:btn1,btn2:x" adds
        /// btn1 and btn2, while "a:b" is skipped. Matching items become Media layers. A missing
        /// file returns without changes, and any parse error is logged before any item is changed.
        /// </summary>
        private static void change_api_items_to_gif(List<uiitem_base> imgitems)
        {
            try
            {
                var settings = new JsonSerializerSettings() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore, };

                var path = AppDomain.CurrentDomain.BaseDirectory + "cache\\hst.ui." + (GlobalInfo.plat_is_screen_hor ? "h" : "v");
                if (!File.Exists(path)) return;

                var bytes = File.ReadAllBytes(path);
                var json = System.Text.UTF8Encoding.UTF8.GetString(bytes);
                var mainargs = JsonConvert.DeserializeObject<object[]>(json, settings);

                string anistr = StaticTool.ValStr(mainargs[2]);
                // Empty, so its split yields one empty line that the blank check skips.
                string shdstr = string.Empty;

                var lines_ani = anistr.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                var lines_shd = shdstr.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

                var lines = lines_ani.ToList();
                lines.AddRange(lines_shd);/**根据需求决定shd是否需要*/
                List<string> uicodes_to_replace = new List<string>();

                foreach (var item in lines)
                {
                    if (string.IsNullOrWhiteSpace(item)) continue;

                    var strarr1 = item.Split(':');
                    if (strarr1.Length < 3) continue;

                    var strarr2 = strarr1[1].Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                    if (strarr2.Count > 0)
                    {
                        uicodes_to_replace.AddRange(strarr2);
                    }
                }

                // Codes listed more than once do no harm; each matching item is simply set to
                // Media.
                foreach (var item in imgitems.Where(a => uicodes_to_replace.Contains(a.uicode))) item.layer_type = layertype.Media;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void goto_dev_mode()
        {
            try
            {
            }
            catch (Exception ex) {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Handles two message strings and ignores all others. The first ends the host polling loop
        /// in OnStartup; the second disables clicks on page_epho, plays an 801 ms slide-and-fade
        /// animation that leaves it visible, and brings the main window forward.
        /// </summary>
        private void do_process_msg(string msg)
        {
            if (msg == "response-push-hist-ui-bg")
            {
                PhoHistHelper.UiInitDone = true;
            }
            else if (msg == "request-mainwin-animation-show")
            {
                UI_INST.do_events(new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        events = new List<do_event_info>
                        {
                            new do_event_info{ do_event = eventtype.enable_click_false, is_asyn=false, do_event_param= new param_info{  target_uicode = "page_epho" } },
                            new do_event_info //标签页动画显示
                            {
                                do_event= eventtype.event_ext, do_event_delay = 0, do_event_param= new param_info{ animation_dur_millsec= 801, visible_after_event = true, target_uicode="page_epho", val= "animation_slide_fade_show_from_bottom"  },
                                event_ext_name = "animation_local"
                            }
                        }
                    }
                });

                // Invoke runs the call on the UI thread and waits for it, so it works whatever
                // thread delivers the message.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Application.Current.MainWindow.Show();
                    Application.Current.MainWindow.Activate();
                });
            }
        }


        /// <summary>
        /// Works in three passes, and their order matters. The first maps each child id to its
        /// parent in UI_INST.item_parent_dict; if two parents list the same child, the last one
        /// wins. The second gives fit-to-screen items the configured history size. The third copies
        /// each mapped parent's current size to fit-to-parent items, so a parent just set to
        /// 1080x1920 passes 1080x1920 to its child. A grandchild gets its parent's size as it
        /// stands when its turn comes in the list.
        /// </summary>
        private void do_correct_uisize()
        {
            var itemsinsolu_smallest = GlobalInfo.DefaultSolution.solu.SearchObjectsWithAttribute<uiitem_base, SearchableAttribute>();

            foreach (var item in itemsinsolu_smallest)
            {
                if (item.ele_childs != null && item.ele_childs.Any())
                {
                    foreach (var item2 in item.ele_childs)
                    {
                        UI_INST.item_parent_dict[item2.id] = item;
                    }
                }
            }

            var uimode = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
            foreach (var item in itemsinsolu_smallest)
            {
                if (item.fit_to_screen_scl == false) continue;

                item.width = uimode.screenhist_loc_width;
                item.height = uimode.screenhist_loc_height;
            }


            foreach (var item in itemsinsolu_smallest)
            {
                if (item.fit_to_parent_scl == false) continue;
                if (!UI_INST.item_parent_dict.ContainsKey(item.id)) continue;

                item.width = UI_INST.item_parent_dict[item.id].width;
                item.height = UI_INST.item_parent_dict[item.id].height;
            }
        }

        /// <summary>
        /// Returns the configured horizontal flag, or false when no lock configuration is loaded.
        /// </summary>
        private bool enable_hor()
        {
            var uimode = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
            var result = false;
            if (uimode != null) { return uimode.screenhist_ishor; }
            return result;
        }
        private void LocalCfg_Load()
        {

            try
            {
                var file = GlobalInfo.file_localsett_cam;
                // The settings file is decrypted before it is deserialized. When the file is
                // missing, a built-in JSON default sets camera, crop, size and rotation values.
                if (System.IO.File.Exists(file)) GlobalInfo.curr_localcfg = JsonConvert.DeserializeObject<LocalCfgInfo>(EncHelper.get_dec_str_safe(System.IO.File.ReadAllText(file)));
                else GlobalInfo.curr_localcfg = JsonConvert.DeserializeObject<LocalCfgInfo>("{\"Camera_Pho\":\"Canon EOS R100\",\"Camera_Live\":\"Canon EOS R100\",\"Camera_Pho_AutoFocus\":false,\"LiveFrameCount\":15,\"Camera_Live_Cut_Left\":0,\"Camera_Live_Cut_Top\":0,\"Camera_Live_Cut_Width\":960,\"Camera_Live_Cut_Height\":640,\"Camera_Live_Rotate\":0,\"Camera_Pho_Rotate\":0,\"curr_live_rotate_angle_str\":\"None\",\"curr_live_flip_str\":\"None\",\"curr_pho_rotate_angle_str\":\"None\",\"curr_pho_flip_str\":\"None\",\"Camera_Pho_Cut_Left\":0,\"Camera_Pho_Cut_Top\":0,\"Camera_Pho_Size\":\"2400, 1600\",\"Camera_Pho_Size_Init\":\"2400, 1600\",\"Camera_Live_Size\":\"960, 640\",\"Camera_Live_Size_Init\":\"960, 640\",\"Camera_Pho_Cut_Width\":2400,\"Camera_Pho_Cut_Height\":1600,\"Camera_Type\":0,\"TakeArea_Type\":0,\"pho_auto_start\":false,\"pho_continue\":false,\"pho_audio\":true}");
                // If an earlier step throws, the catch logs it and the remaining groups below stay
                // unassigned.
                GlobalInfo.pho_group_set_filename = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);
                GlobalInfo.pho_group_set_prt = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                GlobalInfo.pho_group_set_lock = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                GlobalInfo.pho_group_set_upload = LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);
                GlobalInfo.pho_group_set_watchdir = LocalCfgGetter.GetCfg_WatchDir(GlobalInfo.file_localset_watchdir);
            }
            catch (Exception ex) { Loger.error(ex); }

        }

        private void CurrentDomain_ProcessExit(object sender, EventArgs e)
        {
            // Called from process exit as well as window close and application exit, so Dispose
            // may run more than once; exceptions from it are swallowed.
            try { if (windowsXamlManager != null) windowsXamlManager.Dispose(); } catch (Exception ex) { }
            // Logs that the software has exited.
            Loger.info("软件已退出");

        }

        /// <summary>
        /// Disposes the XAML manager when the history window closes, although the application keeps
        /// running under explicit shutdown.
        /// </summary>
        private void Mainwin2_Closed(object sender, EventArgs e)
        {
            try { if (windowsXamlManager != null) windowsXamlManager.Dispose(); } catch (Exception ex) { }
        }
        private void App_Exit(object sender, ExitEventArgs e)
        {
            try { if (windowsXamlManager != null) windowsXamlManager.Dispose(); } catch (Exception ex) { }
        }

        /// <summary>
        /// Passes the task's exception to HandleException, and falls back to logging and handling
        /// any error raised while doing so. SetObserved in finally runs even if that fails.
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
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            try
            {

                try
                {
                    // ExceptionObject is typed object, so a thrown value that is not an Exception
                    // is skipped.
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
        /// Any failure while handling is logged and handled as well.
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
                // Marking every dispatcher exception handled in finally keeps the application
                // running instead of ending it.
                e.Handled = true;
            }

        }
        private static void HandleException(Exception e)
        {
        }
    }
}
