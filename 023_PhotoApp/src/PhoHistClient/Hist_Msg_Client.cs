/*
 * Runs in the history process as the client end of the shared-memory link to the main process.
 * Start creates the client helper once and routes incoming messages to action_when_receivemsg,
 * which branches on the header in slot 0. A UI payload is applied through apply_ui and its raw
 * bytes are cached to disk. Reload data replaces the merge-name dictionary and refreshes the list
 * page and the standby screen. Any other header is only handed to the caller's callback.
 * apply_ui_fromcache replays the cached payload for the current screen orientation, and the
 * TellServer methods send one-way header arrays that do nothing if Start failed.
 */
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// 为<see cref="WinUwpHist"/>提供sharemem交互管道
    /// </summary>
    public static class Hist_Msg_Client
    {
        static Action<string> action_msg_come;
        /// <summary>
        /// Callback that receives the header string; it is called after a UI payload and for every
        /// unrecognised header, but not for reload data.
        /// </summary>
        public static Action<string> action_msg_process_success;
        public static void Start(Action<string> p_action_process_success = null)
        {
            // The callback is replaced on every call, even when the helper already exists, so a
            // later Start only swaps the callback.
            action_msg_process_success = p_action_process_success;
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
            {
                try
                {
                    GlobalInfo.ShareMemHelperPhoHist_Client = new Hist_ShareMemHelper_Client();
                    GlobalInfo.ShareMemHelperPhoHist_Client.OnReceiveServerMsg = action_when_receivemsg;
                    GlobalInfo.ShareMemHelperPhoHist_Client.StartTimer_ReadFromServer();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    // A null helper makes every send in this class a no-op and lets the next Start
                    // try again.
                    GlobalInfo.ShareMemHelperPhoHist_Client = null;
                }
            }
        }

        /// <summary>
        /// The reply arrives later as "response-push-hist-ui-bg" and is handled by
        /// action_when_receivemsg, not returned here.
        /// </summary>
        public static void RequestUiUpdate()
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "request-push-hist-ui-bg" });
        }

        /// <summary>
        /// 处理来自PhotoApp的消息.
        /// <para>接收消息 : "response-push-hist-ui-bg"- PhotoApp应用反馈的最新UI数据 </para>
        /// <para>接收消息 : "request-reload-hist-data"- PhotoApp应用推送的最新历史数据 </para>
        /// <para>-------------------------------------- </para>
        /// <para>发送消息 : "request-push-hist-ui-bg"- hist应用向PhotoApp应用请求获取最新的UI数据</para>
        /// <para>发送消息 : "request-print-new"- hist应用向PhotoApp请求打印任务 </para>
        /// <para>发送消息 : "topmost" - 请求PhotoApp置顶指定打印任务</para>
        /// <para>发送消息 : "topmost-cancel" - 请求PhotoApp取消指定打印任务的 置顶状态 </para>
        /// <para>发送消息 : "taskretry-confirm" - KioskHist向PhotoApp请求PhotoApp主进程弹出确认是否重新打印</para>
        /// <para>发送消息 : "taskretry" - KioskHist向PhotoApp请求重新执行指定任务</para>
        /// </summary>
        private static void action_when_receivemsg(byte[] msgBs)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null) 
                return;
            try
            {
                var tempSettings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
                };

                var json = System.Text.Encoding.UTF8.GetString(msgBs);
                var arr = Newtonsoft.Json.JsonConvert.DeserializeObject<object[]>(json, tempSettings);

                var val_header = StaticTool.ValStr(arr[0]);
                switch (val_header)
                {
                    case "response-push-hist-ui-bg":
                        {
                            // Slots 1 to 3 are required; slot 4, the default uicode, is optional
                            // and becomes empty when absent, which apply_ui ignores.
                            apply_ui(
                                StaticTool.ValStr(arr[1])
                                , StaticTool.ValStr(arr[2])
                                , StaticTool.ValStr(arr[3]),
                                arr.Length >4? StaticTool.ValStr(arr[4]):string.Empty);
                            action_msg_process_success?.Invoke(val_header);
                            //在此本地进行缓存，以方便下次客户端程序启动时，直接从缓存加载
                            var cacheFile = $@"{AppDomain.CurrentDomain.BaseDirectory}cache\hst.ui." + (GlobalInfo.plat_is_screen_hor ? "h" : "v");
                            FileNameHelper.CheckDir(cacheFile);
                            // The raw message bytes are stored unchanged, so apply_ui_fromcache
                            // can parse them with the same slot layout.
                            File.WriteAllBytes(cacheFile, msgBs);
                        }
                        break;
                    case "request-reload-hist-data":
                        {
                            // 从PhotoApp接收最新的历史数据，更新缓存并刷新hist-lst显示
                            var mergeNameData = StaticTool.ValStr(arr[1]);
                            // The whole dictionary is replaced, not merged, before the list page
                            // is told to reload.
                            GlobalInfo.mergename_global_dict = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, GlobalInfoInst>>(mergeNameData, tempSettings);

                            // 刷新hist-lst page显示最新数据
                            UI_INST.do_events(new do_event_info()
                            {
                                do_event = eventtype.event_ext,
                                do_event_param = new param_info() { target_uicode = "hist-lst" },
                                event_ext_name = "reload_hist_data"
                            });


                            //刷新待机屏幕显示（添加延迟确保数据已完全加载）
                            if (Tool.StandbyScreenHelper.Inst != null)
                            {
                                // Runs 500 ms later on the thread pool; the outer catch does not
                                // cover this continuation, so it catches and logs its own errors.
                                Task.Delay(500).ContinueWith(_ =>
                                {
                                    try
                                    {
                                        Tool.StandbyScreenHelper.Inst.standby_screen_refresh();
                                        Loger.info("待机屏幕刷新成功");
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error($"[P0-1修复] 待机屏幕刷新失败: {ex}");
                                        Loger.error($"堆栈: {ex.StackTrace}");
                                    }
                                });
                            }
                        }
                        break;
                    default:
                        // Headers with no branch here, such as "request-mainwin-animation-show",
                        // only reach the callback.
                        action_msg_process_success?.Invoke(val_header);
                        break;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 用于将主程序的消息应用到本地，包括Logo、标题等
        /// </summary>
        private static void apply_ui(string param_1, string param_2, string param_3, string param_4)
        {
            try
            {
                var val_photype_ui_dic = Newtonsoft.Json.JsonConvert.DeserializeObject<dynamic>(param_1)!;
                var val_text_set_local_all = param_2;
                GlobalInfo.HistSltBorder = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<pho_type, System.Collections.Generic.List<string>>>(param_3)!;
                var val_default_uicode = param_4;
                if (!string.IsNullOrWhiteSpace(val_default_uicode))
                {
                    GlobalInfo.DefaultSolution.solu.uicode = val_default_uicode;
                }
                ServerVersionHelper.dynamic_param_and_video_set(val_photype_ui_dic, val_text_set_local_all);
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    if (System.Windows.Application.Current.MainWindow is WinUwpHist history)
                    {
                        history.set_bgimg();
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Lets the window show the last known layout before the main process answers; a missing
        /// file applies nothing, and slot 0 of the cached array is skipped.
        /// </summary>
        public static void apply_ui_fromcache()
        {
            try
            {
                var cacheFile = $@"{AppDomain.CurrentDomain.BaseDirectory}cache\hst.ui." + (GlobalInfo.plat_is_screen_hor ? "h" : "v");
                if (!File.Exists(cacheFile))
                    return;
                var bytes = File.ReadAllBytes(cacheFile);
                var json = Encoding.UTF8.GetString(bytes);
                var tempSettings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
                };
                var arr = Newtonsoft.Json.JsonConvert.DeserializeObject<object[]>(json, tempSettings)!;
                apply_ui(
                    StaticTool.ValStr(arr[1])
                    , StaticTool.ValStr(arr[2])
                    , StaticTool.ValStr(arr[3])
                    , arr.Length>4? StaticTool.ValStr(arr[4]):string.Empty );
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 通知主进程进行打印
        /// </summary>
        /// <param name="printInfo"></param>
        /// <param name="pinfo"></param>
        internal static void TellServer_AddPrintTask(PrintQueueItemInfo printInfo, PrintParamInfo pinfo)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null) return;
            // The main process reads slot 1 as the print item and copies four selection keys from
            // slot 3's key_val_dict; it does not read pinfo in slot 2 and looks up print
            // parameters itself.
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "request-print-new", printInfo, pinfo, GlobalInfo.Instance });
        }

        /// <summary>
        /// 通知主进程：TopMostCancel 请求
        /// </summary>
        internal static void TellServer_TopMostCancel(string groupNo)
        {
            // This and the sends below are fire-and-forget: no reply is awaited, and the main
            // process acts on its own threads.
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "topmost-cancel", groupNo });
        }

        /// <summary>
        /// 通知主进程：全部清除TopMostCancel状态
        /// </summary>
        internal static void TellServer_TopMostCancelAll()
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "topmost-cancel-all" });
        }

        /// <summary>
        /// 通知主进程：TopMost 请求
        /// </summary>
        internal static void TellServer_TopMost(string groupNo)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "topmost", groupNo });
        }

        /// <summary>
        /// 通知主进程：询问是否确认重打印
        /// </summary>
        internal static void TellServer_RequestRetryConfirm(string groupNo)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "taskretry-confirm", groupNo });
        }

        /// <summary>
        /// 通知主进程：重打印
        /// </summary>
        internal static void TellServer_TaskRetry(string groupNo)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "taskretry", groupNo });
        }

        /// <summary>
        /// 通知主进程：隐藏KioskHist界面
        /// </summary>
        internal static void TellServer_HideHistUI()
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Client == null)
                return;
            GlobalInfo.ShareMemHelperPhoHist_Client.SendTaskToServer(new object[] { "hide-hist-ui" });
        }
    }
}
