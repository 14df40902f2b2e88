/*
 * Runs the main window's startup sequence once it has loaded. It registers helper subscribers and
 * starts the loading and message processes. It loads local settings and the AI task cache, starts
 * background threads for uploading and the server connection, and brings up the camera for the
 * configured camera type. It then loads the default solution while raising a progress value from
 * 0.1 to 1, and navigates to the first page. Afterwards it increments a counter in an encoded
 * login file, checks for a newer version, offers to resume pending print jobs, and runs settings
 * checks that can open the settings view; a named pipe server turns JSON lines from child
 * processes into UI_INST.do_events calls.
 */
using msg.tool;
using PhotoApp.Enums;
using PhotoApp.功能;
using PhotoApp.Models;
using PhotoApp.Tool;
using Tool.Upgrade3;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Because this handler is async void, exceptions cannot reach the caller, so everything is
        /// wrapped in one try. The outer catch still pushes progress to 1 and clears
        /// progress_pipe_go, so the loading progress reaches its end even when startup fails
        /// partway.
        /// </summary>
        async private void MainWindow_LoadedAsync(object sender, RoutedEventArgs e)
        {
            try
            {
                Loger.info("当前版本：" + GlobalInfo.deviceVer);

                // load_done is set before the first await, so a second Loaded event returns here
                // even while the first run is still awaiting, and the whole sequence runs at most
                // once.
                if (load_done == true)
                    return;

                load_done = true;
                MainWindow_LoadedAsync_SmartControl(sender, e);

                // The helpers' subscribers and stop checkers, registered once (the built-in pages register
                // their own helpers in GetPage()).
                PayHelper.InitEvent();
                Module.TaskRetryHelper.InitEvent();
                WebView2Helper.InitEvent();
                ServerVersionHelper.InitEvent();
                StopCheckerHelper.InitEvent();

                // The loading process is started only when pre-loading is enabled; the message
                // process is always attempted, and each start is skipped if its exe is absent.
                if (enable_pre_loading)
                    start_exe_loading();
                start_exe_msg();

                await LocalCfg_Load();

                PipeMessageService.SendMessage_Loading_MsgDetail_Common(PepeLang.trans("正在加载AI任务缓存.."));
                PlatHelper.load_context_global_cache();
                PipeMessageService.SendMessage_Loading_MsgDetail_Common(PepeLang.trans("完成加载AI任务缓存"));

                #region 具体的方案操作
                // bool.ToString() yields "True"/"False", so ToLower stores "true" or "false" in
                // the shared key-value dictionary.
                GlobalInfo.Instance.key_val_dict["enable-screen2"] = GlobalInfo.enable_screen2.ToString().ToLower();

                #region 启动上传任务
                // The upload loop runs on its own thread, and its exceptions are logged there so a
                // failure in loop_upload does not abort the rest of startup.
                StaticTool.do_thread_new(this, () =>
                {
                    try
                    {
                        Loger.info("开始启动上传任务");
                        Loop_Upload_Helper.loop_upload(); //上传人脸和照片到服务和获取AI相关的内容。；
                        Loger.info("完成启动上传任务");
                    }
                    catch (Exception ex1)
                    {
                        Loger.error(ex1);
                    }
                }, 3000);
                #endregion

                #region 处理连接到本地服务器
                Loger.info("开始启动WEB设置服务");
                // The local settings URL comes from the "plat-set-url" app setting and is stored
                // before the WebSocket thread starts.
                ServerLocalHelper.server_local_url = StaticTool.ValStr(ConfigurationManager.AppSettings["plat-set-url"]);
                // start_auth_watcher is called before initAsync. A connection failure is reported
                // twice, to the loading screen through the pipe and as a UI error message, and
                // startup carries on without the connection.
                StaticTool.do_thread_new(this, async () =>
                {
                    try
                    {
                        Loger.info("开始连接到服务器");
                        WebSocketHelper wsh = new WebSocketHelper();
                        wsh.start_auth_watcher();
                        await wsh.initAsync();
                        Loger.info("完成连接到服务器");
                    }
                    catch (Exception ex1)
                    {
                        PipeMessageService.SendMessage_Loading_MsgDetail_Common_Error(PepeLang.trans("连接到服务器失败！"));
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("连接到服务器失败！"));
                        Loger.error(ex1);
                    }
                }, 1000);
                #endregion

                #region 启动相机
                progress_goto(0.1);
                {
                    PipeMessageService.SendMessage_Loading_MsgDetail_Common(PepeLang.trans("正在启动相机.."));
                    CameraManager curr_camManager = new CameraManager();
                    curr_camManager.InitEvent();
                    Loger.info("开始启动相机管理-Digital，相机模式：" + GlobalInfo.Instance.Curr_Camera_Type);
                    // Digital, CanonNative and Remote share CameraManager.StartManage on a worker
                    // action. USB instead collapses the photo camera settings panel to height 1
                    // and creates a Camera_NET.CameraChoice in curr_camManager_usb. Any other type
                    // gets only InitEvent.
                    if (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.Digital ||
                        GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.CanonNative ||
                        GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.Remote)
                    {
                        StaticTool.do_thread_action(this, () =>
                        {
                            curr_camManager.StartManage();
                            Loger.info("完成启动相机管理-Digital");
                        }, 0);
                    }
                    else if (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.USB)
                    {
                        // Awaiting the DispatcherOperation makes the panel change finish on the UI
                        // thread before CameraChoice is created.
                        await this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                if (menuCameraSet != null)
                                    menuCameraSet.sp_cfg_camera_pho.Height = 1;
                            }
                            catch (Exception ex1)
                            {
                                Loger.error(ex1);
                            }
                        }));

                        curr_camManager_usb = new Camera_NET.CameraChoice();
                        Loger.info("完成启动相机管理-Usb");
                    }
                }
                #endregion
                progress_goto(0.2);

                #region 启动声音图像相关设备
                {
                    CameraManager.video_wave.Init();
                }
                #endregion

                ResourceGetter.LoadResource();

                // The WebView2 check touches grid_webview2 and its transforms, which belong to the
                // UI thread, so it is marshalled through the dispatcher and awaited.
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WebView2Helper.CheckWebview2ForInsertPage(grid_webview2, webview2trans, webview2contenttrans, webview2masktrans);
                }));
                Loger.info("完成加载方案列表");
                progress_goto(0.3);

                Loger.info("开始加载默认方案");
                // InitAndGotoDefaultSolu receives the 0.3 to 0.9 slice of the progress range;
                // progress then jumps straight to 1.
                await InitAndGotoDefaultSolu(0.3, 0.9);
                Loger.info("完成加载默认方案");



                progress_goto(1);

                // Sends progress 1 five more times with growing pauses of 100, 200, 300, 400 and
                // 500 ms, which repeats the final value for about 1.5 s after loading.
                Task.Run(new Action(() =>
                {
                    for (int i = 0; i < 5; i++)
                    {
                        System.Threading.Thread.Sleep(100 * (i + 1));
                        progress_goto(1);
                    }
                }));
                #endregion

                Loger.info("开始加载设置..");

                // Settings are loaded a second time after the default solution is in place. A null
                // config, or a default (empty) photo or live size, then produces a back-end error
                // message asking to check the camera settings.
                await LocalCfg_Load();
                if (GlobalInfo.curr_localcfg == null || GlobalInfo.curr_localcfg.Camera_Pho_Size == default || GlobalInfo.curr_localcfg.Camera_Live_Size == default)
                {
                    StaticTool.do_thread_action(this, () =>
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("请检查相机设置！确保原始尺寸有效！"));
                    }, 1000);
                }
                Loger.info("完成加载设置..");


                TipCfg();

                // Clears progress_pipe_go once startup has reached this point; the outer catch
                // clears it too.
                progress_pipe_go = false;
                // The window handle is read inside the dispatcher because WPF objects belong to
                // their UI thread; if that throws, handle stays IntPtr.Zero.
                IntPtr handle = IntPtr.Zero;
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        handle = new WindowInteropHelper(this).Handle;
                    }
                    catch (Exception ex1)
                    {
                        Loger.error(ex1);
                    }
                }));
                // Unless "no-top-most" is in Loger.lns_all, a worker loops for 3000 ms. Every 500
                // ms it posts an Activate, sets Topmost (unless log_notcloseserver) and calls
                // SetForegroundWindow, giving about six posts starting at 0, 500, … 2500 ms. It
                // finally clears Topmost, so the window does not stay pinned above others.
                if (!Loger.lns_all.Contains("no-top-most"))
                {
                    StaticTool.do_thread_action(this, () =>
                    {
                        DateTime start = DateTime.Now;
                        while ((DateTime.Now - start).TotalMilliseconds < 3000)
                        {
                            System.Threading.Thread.Sleep(500);
                            StaticTool.begin_do_ui(this, () =>
                            {
                                Activate();   // 激活窗口
                                if (!Loger.log_notcloseserver)
                                    Topmost = true;   // 强制设置为最前
                                SetForegroundWindow(handle);
                            });
                        }
                        StaticTool.begin_do_ui(this, () =>
                        {
                            Topmost = false;
                        });
                    });
                }



                // The first child element of the default solution is the start page, and its
                // uicode is the navigation target.
                uiitem_base pageStart = GlobalInfo.DefaultSolution.solu.ele_childs.FirstOrDefault();
                Loger.info("开始跳转到首页.");

                // Navigation is forced with EVENT_add_page. A ref event (do_event_delay 100) then
                // replays "events_after_click" of element "container-lock-copy-copy", and the AIGC
                // query loop starts.
                StaticTool.do_thread_action(this, () =>
                {
                    //强制跳转到相应的页面
                    EVENT_add_page(new do_event_info() { do_event_param = new param_info() { target_uicode = pageStart.uicode } }, null);

                    var cfg = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);

                    UI_INST.do_events(new List<condition_event_info>() { new condition_event_info() { events = new List<do_event_info>() { new do_event_info() { do_event_delay = 100, do_event = eventtype.do_event_ref, do_event_param = new param_info() { target_uicode = "container-lock-copy-copy", ref_event_name = "events_after_click" } } } } });

                    PlatHelper.start_query_aigc_loop();

                    // do_auto_set is queued from inside this action, so it starts only after
                    // navigation has been triggered.
                    StaticTool.do_thread_action(this, () =>
                    {
                        
                        Loger.info("开始初始化自动设置");
                        do_auto_set();
                        Loger.info("完成初始化自动设置");
                    }, 1000);

                    // The network monitor subscription is attempted first. The two
                    // PageStaredSuccessed flags are set outside its try, so they are set even if
                    // monitoring fails to start.
                    StaticTool.begin_do_ui(this, () =>
                    {
                        try
                        {
                            NetworkMonitorHelper.Instance.NetworkStatusChanged += OnNetworkStatusChanged;

                            NetworkMonitorHelper.Instance.StartMonitoring();
                        }
                        catch (Exception ex1)
                        {
                            Loger.error(ex1);
                        }
                        GlobalInfo.PageStaredSuccessed = true;
                        GlobalInfo.PageStaredSuccessed_ReportStatus = true;
                    }, 3000);

                }, 20);

                Loger.info("完成跳转到首页..");

                #region 补充登录次数验证
                // The login file must exist, hold exactly four lines that are non-blank after
                // SecHelper.Dec_C7, and have a second line that parses as an int; any failure logs
                // and exits with Environment.Exit(0). Example: a decoded second line of "41" is
                // written back as "42", the other three lines unchanged, all re-encoded with
                // Enc_C7.
                string logintimesFile = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\au";
                if (!File.Exists(logintimesFile))
                {
                    Loger.error("检测到非法登录，未检测到授权信息！");
                    Environment.Exit(0);
                    return;
                }
                string[] lns = File.ReadAllLines(logintimesFile);
                lns = lns.Select(a => SecHelper.Dec_C7(a)).ToArray();

                if (lns.Length != 4 || lns.Any(a => string.IsNullOrWhiteSpace(a)))
                {
                    Loger.error("检测到非法登录，未检测到授权信息！！");
                    Environment.Exit(0);
                    return;
                }
                var strvalid = true;
                var strvalid_dec = lns[1];

                if (strvalid)
                {
                    // int.TryParse rejects values such as "abc" or " ", which makes the process
                    // exit below; StaticTool.ValInt is used only after this check passes.
                    int intv = 0;
                    if (!int.TryParse(strvalid_dec, out intv))
                        strvalid = false;
                }

                if (!strvalid)
                {
                    Loger.error("检测到非法登录，未检测到授权信息！！！");
                    Environment.Exit(0);
                    return;
                }
                string str = (StaticTool.ValInt(strvalid_dec) + 1).ToString();
                // LoginAuthFileLocker serialises writes to the login file. A failed write is only
                // logged, and startup continues with the old count on disk.
                lock (GlobalInfo.LoginAuthFileLocker)
                {
                    try
                    {
                        File.WriteAllLines(logintimesFile, new string[] {

                    lns[0] ,
                    str ,
                    lns[2] ,
                        lns[3] }.Select(a => SecHelper.Enc_C7(a)));
                    }
                    catch (Exception exv1)
                    {
                        Loger.error(exv1);
                    }
                }
                #endregion


                #region 版本升级
                // After a restart caused by an upgrade, a task waits 300 ms, then launches the
                // loading exe with "animation_version <deviceVer>" and records the current version
                // in cache-cfg\last.v.cache.
                if (GlobalInfo.is_startnew_by_upgrade)
                {
                    Task.Run(new Action(() =>
                    {
                        System.Threading.Thread.Sleep(300);
                        try
                        {
                            string fileName = AppDomain.CurrentDomain.BaseDirectory + pname_loading + ".exe";
                            System.Diagnostics.Process.Start(fileName, "animation_version " + GlobalInfo.deviceVer);
                            string version_file = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\last.v.cache";
                            File.WriteAllText(version_file, GlobalInfo.deviceVer);
                        }
                        catch (Exception ex1)
                        {
                            Loger.error(ex1);
                        }
                    }));
                }


                // A fire-and-forget task waits 1.5 s and asks for the newest version. Only a
                // non-null result that isVersionNewer accepts sets exists_new_version and
                // publishes the "exists_new_version" event.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(1500);
                    var vnew = await UpgradeHelper.GetNewVersion();
                    if (vnew != null)
                    {
                        if (UpgradeHelper.isVersionNewer(vnew))
                        {
                            GlobalInfo.exists_new_version = true;
                            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "exists_new_version");
                        }
                    }
                });

                #endregion


                #region 照片区域提示
                // check_pho_scale does nothing unless a photo template size has been set.
                check_pho_scale();
                #endregion

                #region 打印任务提示
                // After the delay, the saved print queue is read. If any copies remain, the user
                // chooses between two outcomes. Yes re-enables every job, writes each printer's
                // list back into printer_queue_dict, and starts one queue processor per distinct
                // printer name. No deletes the queue. The listing shows only jobs with pcount > 0,
                // for example "A01=>2份、B07=>1份".
                StaticTool.do_thread_from_pool(this, () =>
                {
                    try
                    {
                        var task_count_sum = 0;
                        var lst = PrintPool.get_print_queue(out task_count_sum);
                        if (task_count_sum > 0)
                        {
                            var codelst = lst.SelectMany(a => a.Value.Where(b => b.pcount > 0)).Select(a => a.code + "=>" + a.pcount + "份");
                            StaticTool.begin_do_ui(this, () =>
                            {
                                if (MessageBoxExt.Show(PepeLang.trans_fmt("检测到有 【{0}】 份待打印的照片，\r\n包含：{1}，\r\n如果本次不打印，则将丢弃！！！\r\n是否继续打印？", task_count_sum, string.Join("、", codelst)), PepeLang.trans("打印任务提醒"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                                {
                                    foreach (var it in lst)
                                    {
                                        foreach (var gv in it.Value)
                                        {
                                            gv.disable = false;
                                        }
                                        PrintPool.printer_queue_dict[it.Key] = it.Value;
                                    }
                                    var lstprinter = lst.SelectMany(a => a.Value).Select(a => a.pinfo.printer_name).Distinct().ToList();
                                    foreach (var cp in lstprinter)
                                    {
                                        PrintPool.start_print_queue_processor(cp);
                                    }
                                    MessageBoxExt.Show(PepeLang.trans("成功添加到了打印队列，请注意打印机！"));
                                }
                                else
                                {
                                    PrintPool.delete_print_queue();
                                }
                            }, 0);


                        }


                    }
                    catch (Exception ex1)
                    {
                        Loger.error(ex1);
                    }
                }, 3000);
                #endregion

                #region 补充超时检测
                // curr_tasklst_upload_group_load is run on a pool thread for the upload timeout
                // handling.
                StaticTool.do_thread_from_pool(this, Loop_Upload_Helper.curr_tasklst_upload_group_load, 2000);
                #endregion
            }
            catch (Exception ex)
            {
                progress_goto(1);
                progress_pipe_go = false;
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Accept loop. Each pass creates a new "pepepage" pipe instance (MaxAllowedServerInstances
        /// allows several at once) and blocks in WaitForConnection. It then hands the pipe to
        /// HandleClient without awaiting it, so the next instance can wait for another client.
        /// isRunning is checked only between connections.
        /// </summary>
        private void StartPipeServer()
        {
            StaticTool.do_thread_new(this, () =>
            {
                while (isRunning)
                {
                    var pipe = new NamedPipeServerStream("pepepage", PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);

                    // 等待客户端连接
                    pipe.WaitForConnection();
                    var clientTask = HandleClient(pipe);
                    clientTasks.Add(clientTask);
                }
            });
        }
        /// <summary>
        /// Each new client overwrites the static reader and writer, so send_msg_to_child_win always
        /// writes to the latest client. Every line is one JSON CmdInfo.
        /// "do_events:events_after_loaded" runs events_after_loaded of page PageToCode from
        /// solu_code_item_dict, "do_events:" reads a JSON event list from
        /// cache\childp\&lt;PageToCode&gt;, and any other CmdType is ignored.
        /// </summary>
        async Task HandleClient(NamedPipeServerStream pipe)
        {
            var clientReader = new StreamReader(pipe);
            var clientWriter = new StreamWriter(pipe) { AutoFlush = true };
            reader = clientReader;
            writer = clientWriter;

            await Task.Run(async () =>
            {
                try
                {
                    string clientId = pipe.GetHashCode().ToString();
                    // 持续读取消息
                    string message;
                    // ReadLineAsync returns null when the client closes its end, which ends the
                    // loop. An IOException is treated as a disconnect, and finally disposes the
                    // reader, writer and pipe either way.
                    while ((message = await clientReader.ReadLineAsync()) != null)
                    {
                        CmdInfo info = Newtonsoft.Json.JsonConvert.DeserializeObject<CmdInfo>(message);
                        if (info.CmdType == "do_events:events_after_loaded")
                        {
                            var page_to = solu_code_item_dict[info.PageToCode];
                            // The events run on a pool thread, so the read loop is free to take
                            // the next line while they execute.
                            StaticTool.do_thread_from_pool(this, () =>
                            {
                                UI_INST.do_events(page_to.events_after_loaded);
                            });
                        }
                        else if (info.CmdType == "do_events:")
                        {
                            string file_taskid = AppDomain.CurrentDomain.BaseDirectory + @"cache\childp\" + info.PageToCode;
                            var evs = Newtonsoft.Json.JsonConvert.DeserializeObject<List<condition_event_info>>(File.ReadAllText(file_taskid, Encoding.UTF8));
                            StaticTool.do_thread_from_pool(this, () =>
                            {
                                UI_INST.do_events(evs);
                            });
                        }

                    }
                }
                catch (IOException)
                {
                    // 客户端断开连接
                }
                finally
                {
                    clientReader.Dispose();
                    clientWriter.Dispose();
                    pipe.Dispose();
                }
            });
        }

        /// <summary>
        /// Serialises the command to one JSON line and starts the write without awaiting it;
        /// AutoFlush on the writer pushes it to the pipe immediately.
        /// </summary>
        internal static void send_msg_to_child_win(CmdInfo info)
        {
            writer.WriteLineAsync(Newtonsoft.Json.JsonConvert.SerializeObject(info));
        }
        /// <summary>
        /// Existing message processes are closed first. The message exe then receives "mp X Y W H"
        /// for the screen that holds the main window, read on the UI thread via do_ui, with
        /// App.curr_scrren as the initial value. Example: a 1920×1080 screen at (1920,0) gives "mp
        /// 1920 0 1920 1080".
        /// </summary>
        private void start_exe_msg()
        {
            try
            {
                close_msg_all();
                System.Drawing.Rectangle rect_target = App.curr_scrren;
                string fileName_loading = AppDomain.CurrentDomain.BaseDirectory + pname_msg + ".exe";
                if (File.Exists(fileName_loading))
                {
                    ProcessStartInfo ProInfo = new ProcessStartInfo();
                    ProInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + pname_msg + ".exe";
                    StaticTool.do_ui(this, () =>
                    {
                        WindowInteropHelper helper = new WindowInteropHelper(Application.Current.MainWindow);
                        IntPtr ptrw = helper.Handle;
                        rect_target = System.Windows.Forms.Screen.FromHandle(helper.Handle).Bounds;
                    });
                    ProInfo.Arguments = string.Format("mp {0} {1} {2} {3}", rect_target.X, rect_target.Y, rect_target.Width, rect_target.Height);

                    process_msg = Process.Start(ProInfo);
                }

            }
            catch (Exception ex1)
            {
                Loger.error(ex1);
            }
        }
        /// <summary>
        /// Existing loading processes are closed first. The loading exe then receives "mp X Y" from
        /// App.curr_scrren's top-left corner. The Process is kept in process_going and its handle
        /// in process_loading.
        /// </summary>
        private void start_exe_loading()
        {
            try
            {
                close_loading_all();
                System.Drawing.Point pt_target = App.curr_scrren.Location;
                string fileName_loading = AppDomain.CurrentDomain.BaseDirectory + pname_loading + ".exe";
                if (File.Exists(fileName_loading))
                {
                    ProcessStartInfo ProInfo = new ProcessStartInfo();
                    ProInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + pname_loading + ".exe";
                    ProInfo.Arguments = string.Format("mp {0} {1}", pt_target.X, pt_target.Y);

                    process_going = Process.Start(ProInfo);
                    process_loading = process_going.Handle;

                }

            }
            catch (Exception ex1)
            {
                Loger.error(ex1);
            }
        }
        /// <summary>
        /// Aspect ratios are compared as strings rounded to one decimal. Example: a 1200×1800
        /// template gives 0.666…→"0.7", a 1000×1500 photo cut also gives "0.7" and matches, and a
        /// 1920×1080 live cut gives 1.777…→"1.8" and differs. The Trim drops the leading separator
        /// when only the live area differs. A mismatch shows a dialog and publishes show_cfg_multi.
        /// </summary>
        private void check_pho_scale()
        {
            if (GlobalInfo.curr_phoing_tmplt_size != default)
            {
                StaticTool.do_thread_action(this, () =>
                {

                    double tmp_scale = GlobalInfo.curr_phoing_tmplt_size.Width * 1.0 / GlobalInfo.curr_phoing_tmplt_size.Height;
                    double pho_scale = GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width * 1.0 / GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height;
                    double live_scale = GlobalInfo.curr_localcfg.Camera_Live_Cut_Width * 1.0 / GlobalInfo.curr_localcfg.Camera_Live_Cut_Height;

                    string tipstr = "";
                    if (tmp_scale.ToString("0.0") != pho_scale.ToString("0.0"))
                    {
                        tipstr = PepeLang.trans("拍照区域");
                    }
                    if (tmp_scale.ToString("0.0") != live_scale.ToString("0.0"))
                    {
                        tipstr += PepeLang.trans("、预览区域");
                    }
                    tipstr = tipstr.Trim('、');
                    if (!string.IsNullOrWhiteSpace(tipstr))
                    {
                        StaticTool.begin_do_ui(this, () =>
                        {
                            MessageBoxExt.Show(PepeLang.trans_fmt("当前 {0} 中的截取区域比例与照片模板中不一致，请尽快更正设置！", tipstr));
                        });

                        MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.show_cfg_multi });
                    }
                }, 1500);
            }
        }

        /// <summary>
        /// When auto-lock at start is off, or no unlock key is set, is_lock_open is flipped rather
        /// than set, and "unlock-success" is published without waiting.
        /// </summary>
        private void do_auto_set()
        {
            try
            {
                if (!GlobalInfo.pho_group_set_lock.auto_lock_whenstart || string.IsNullOrWhiteSpace(GlobalInfo.pho_group_set_lock.unlock_key))
                {
                    GlobalInfo.is_lock_open = !GlobalInfo.is_lock_open;
                    MsgManager.PublishMsgToSubscriber_NoWait("unlock-success");
                }
            }
            catch (Exception ex1)
            {
                Loger.error(ex1);
            }

        }

        /// <summary>
        /// Checks run in order: the file-name setting, then the printer list, then the lock
        /// setting. The first failure shows a dialog and returns, so at most one dialog appears.
        /// The printer list fails when it is null, empty, or every entry is invalid; All stops at
        /// the first valid entry, so msg then holds the last entry's message.
        /// </summary>
        void TipCfg()
        {
            StaticTool.do_thread_action(this, () =>
            {

                try
                {
                    var msg = "";
                    if (!DataCheck.IsValid(GlobalInfo.pho_group_set_filename, out msg))
                    {
                        tip_cfg_invalid("当前 系统设置-文件名称 无效！请检查设置！", msg, "本地文件");
                        return;
                    }
                    if (GlobalInfo.pho_group_set_prt == null || GlobalInfo.pho_group_set_prt.Count == 0 || GlobalInfo.pho_group_set_prt.All(a => !DataCheck.IsValid(a, out msg)))
                    {
                        tip_cfg_invalid("当前 系统设置-打印机 无效！请检查设置！", msg, "打印方案");
                        return;
                    }
                    if (!DataCheck.IsValid(GlobalInfo.pho_group_set_lock, out msg))
                    {
                        tip_cfg_invalid("当前 系统设置-锁定 无效！请检查设置！", msg, "快捷键");
                        return;
                    }
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                }
            }, 100);
        }

        /// <summary>
        /// The dialog shows the translated tip followed by msg, with "前往设置"/"稍后设置" buttons. Only
        /// Yes publishes show_cfg_multi, carrying set_cat as val_text and the name
        /// "enbale_focus_animation" as val.
        /// </summary>
        private void tip_cfg_invalid(string tip, string msg, string set_cat)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                var result = MessageBoxExt.Show(PepeLang.trans(tip) + msg, "", MessageBoxButton.YesNo, MessageBoxImage.None, false, null, false, "", PepeLang.trans("前往设置"), PepeLang.trans("稍后设置"));

                if (result != MessageBoxResult.Yes)
                    return;

                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.show_cfg_multi, do_event_param = new param_info() { val_text = set_cat, val = nameof(GlobalInfo.enbale_focus_animation) } });
            });
        }
    }
}
