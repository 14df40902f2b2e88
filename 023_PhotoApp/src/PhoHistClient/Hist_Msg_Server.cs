/*
 * Runs in the main process as the server end of the shared-memory link to the history window.
 * Start creates the helper once, in the same way as the face server, and action_when_receivemsg
 * branches on the header in slot 0. A UI-data request is answered with a five-slot reply that
 * matches the client's apply_ui. A print request copies four selection keys from the client's
 * state and queues a history reprint on the thread pool. Topmost changes and hiding also run on
 * the thread pool. A retry either publishes "try-task-again" at once or only after a confirmation
 * dialog on the UI thread. The TellClient methods push animation and reload messages to the
 * client.
 */
using PhotoApp.Models;
using PhotoApp.Pages;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// 为<see cref="WinHistory"/>提供sharemem交互管道
    /// </summary>
    public class Hist_Msg_Server
    {
        public static void Start(bool force_start_procee = false)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Server == null)
            {
                try
                {
                    GlobalInfo.ShareMemHelperPhoHist_Server = new Hist_ShareMemHelper_Server();
                    GlobalInfo.ShareMemHelperPhoHist_Server.OnReceiveClientMsg = action_when_receivemsg;
                    GlobalInfo.ShareMemHelperPhoHist_Server.StartTimer_ReadFromClient();
                    GlobalInfo.ShareMemHelperPhoHist_Server.CheckProcessorValid(force_start_procee);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    GlobalInfo.ShareMemHelperPhoHist_Server = null;
                }
            }
        }

        /// <summary>
        /// 处理来自hist应用的请求.
        /// <para>接收消息 : "request-push-hist-ui-bg"- hist应用向PhotoApp应用请求获取最新的UI数据</para>
        /// <para>接收消息 : "request-print-new"- hist应用向PhotoApp请求打印任务 </para>
        /// <para>接收消息 : "topmost"- hist应用向PhotoApp 请求 置顶指定打印任务 </para>
        /// <para>接收消息 : "topmost-cancel" - hist应用向PhotoApp 取消指定打印任务的 置顶状态 </para>
        /// <para>接收消息 : "taskretry-confirm" - hist应用向PhotoApp 请求指定打印任务弹出提示</para>
        /// <para>接收消息 : "taskretry" - hist应用向PhotoApp </para>
        /// <para>-------------------------------------- </para>
        /// <para>发送消息 : "response-push-hist-ui-bg" - PhotoApp应用向hist应用反馈 最新的UI数据</para>
        /// </summary>
        private static void action_when_receivemsg(byte[] msgBs)
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Server == null) 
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
                if (val_header == "request-push-hist-ui-bg")
                {
                    // The settings key is "photype_ui_" followed by the integer value of
                    // pho_type.merge, sent as text.
                    var val_param_1 = Tool.ServerVersionHelper.sett_glob.GetProperty("photype_ui_" + ((int)pho_type.merge).ToString()).ToString();
                    var val_param_2 = Tool.ServerVersionHelper.text_set_local_all;
                    var val_param_3 = GlobalInfo.HistSltBorder;
                    var val_param_6 = GlobalInfo.DefaultSolution.solu.uicode;
                    // Slot order must match the client's apply_ui parameters: UI JSON, text
                    // settings, border lists, then the default uicode in slot 4.
                    GlobalInfo.ShareMemHelperPhoHist_Server.SendTaskToClient(new object[]
                    {
                        "response-push-hist-ui-bg"
                        , val_param_1
                        , val_param_2
                        , val_param_3
                        ,val_param_6
                    });
                }
                else if (val_header == "request-print-new")
                {
                    var printInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Models.PrintQueueItemInfo>(StaticTool.ValStr(arr[1]), tempSettings)!;
                    var local_info = Newtonsoft.Json.JsonConvert.DeserializeObject<GlobalInfoInst>(StaticTool.ValStr(arr[3]), tempSettings)!;
                    Loger.info("主进程收到了打印任务:" + printInfo.fname);
                    var need_key = new string[] { "slt-hist-code", "slt-hst-item-path-border", "slt-hst-item-path-merge", "slt-hst-item-path-print" };
                    // The indexer on local_info throws if the client lacks any of these keys; the
                    // whole message is then only logged and nothing is queued.
                    foreach (var _key in need_key)
                    {
                        GlobalInfo.Instance.key_val_dict[_key] = local_info.key_val_dict[_key];
                    }
                    // The printer lookup and queuing run off the read callback, so their errors
                    // and dialogs do not pass through the outer catch.
                    Task.Run(() =>
                    {
                        var pinfo = PrintPool.get_print_param_info(printInfo.aiStyle, true);
                        if (pinfo == null)
                        {
                            string stylename = DataCache.get_stylename_by_styleid(printInfo.aiStyle);
                            MessageBoxExt.Show(PepeLang.trans("未检测到该风格类型的适用打印机：")+ stylename, "");
                            return;
                        }
                        // 检测打印机类型与地址前缀是否一致（用于修正历史数据中存储的错误类型）
                        if (Uri.TryCreate(pinfo.printer_name, UriKind.Absolute, out var printerUri)
                            && (printerUri.Scheme == Uri.UriSchemeHttp || printerUri.Scheme == Uri.UriSchemeHttps)
                            && pinfo.printer_type != 1)
                        {
                            // Copying first leaves the parameters returned by get_print_param_info
                            // at their stored type; only this job is treated as type 1.
                            pinfo = StaticTool.DeepCopy(pinfo);
                            Loger.info($"历史打印方案类型与HTTP地址不一致，已仅对本次历史补打按HTTP中控处理：printer={pinfo.printer_name}，oldType={pinfo.printer_type}，newType=1");
                            pinfo.printer_type = 1;
                        }
                        printInfo.is_history_reprint = true;
                        // Keeps any id the client sent; otherwise it builds one, for example code
                        // "A1" gives "hist-A1-" plus 32 hex digits, and a null code gives "hist--"
                        // plus the digits.
                        if (string.IsNullOrWhiteSpace(printInfo.print_request_id))
                            printInfo.print_request_id = "hist-" + (printInfo.code ?? string.Empty) + "-" + Guid.NewGuid().ToString("N");
                        printInfo.pinfo = pinfo;
                        bool isSuccess = PrintPool.print_item_into_queue(printInfo, pinfo, true);
                        // A false return is taken to mean this history photo is already queued,
                        // and only a warning is shown.
                        if (!isSuccess)
                        {
                            MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Warning, PepeLang.trans("该历史照片已有打印任务正在排队，请等待完成后再补打") });
                        }
                    });
                }
                else if (val_header == "topmost")
                {
                    var groupno = StaticTool.ValStr(arr[1]);
                    Task.Run(() =>
                    {
                        // The flag selects the action: true adds the group to topmost, and false
                        // in the branch below removes it.
                        DataGetter_Uwp.update_topmost_add(groupno,true);
                    });
                }
                else if (val_header == "topmost-cancel")
                {
                    var groupno = StaticTool.ValStr(arr[1]);
                    Task.Run(() =>
                    {
                        DataGetter_Uwp.update_topmost_add(groupno, false);
                    });
                }
                else if (val_header == "taskretry-confirm")
                {
                    var groupno = StaticTool.ValStr(arr[1]);
                    // Unlike "taskretry", this only shows a dialog; the same publish happens from
                    // the dialog's callback.
                    ShowRetryConfirmOnMainUi(groupno);
                }
                else if (val_header == "taskretry")
                {
                    var groupno = StaticTool.ValStr(arr[1]);
                    var actionkey = "try-task-again";
                    var message = new object[] { groupno };
                    MsgManager.PublishMsgToSubscriber_NoWait(actionkey, message);
                }
                else if (val_header == "topmost-cancel-all")
                {
                    Task.Run(() =>
                    {
                        DataGetter_Uwp.update_topmost_cancelall();
                    });
                }
                else if (val_header == "hide-hist-ui")
                {
                    Task.Run(() =>
                    {
                        WinHistProcessHelper.HideExistsHistUI();
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 通知hist应用：显示主界面动画
        /// </summary>
        internal static void TellClient_MainWinAnimation()
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Server == null)
                return;
            // The client has no branch for this header, so it only reaches the client's callback.
            GlobalInfo.ShareMemHelperPhoHist_Server.SendTaskToClient(new object[] { "request-mainwin-animation-show" });
        }

        /// <summary>
        /// 通知hist应用：重新加载历史记录数据
        /// </summary>
        internal static void TellClient_ReloadHistData()
        {
            if (GlobalInfo.ShareMemHelperPhoHist_Server == null)
                return;
            // Sends the whole merge-name dictionary; the client replaces its copy with it and
            // reloads the list page.
            GlobalInfo.ShareMemHelperPhoHist_Server.SendTaskToClient(new object[] { "request-reload-hist-data", GlobalInfo.mergename_global_dict });
        }

        /// <summary>
        /// A blank group number is ignored. The dialog runs through the main window's dispatcher
        /// when one exists, otherwise through the application's, or directly on the calling thread
        /// when neither exists. The callback given to the dialog publishes "try-task-again" with
        /// the group number.
        /// </summary>
        private static void ShowRetryConfirmOnMainUi(string groupno)
        {
            if (string.IsNullOrWhiteSpace(groupno))
                return;
            try
            {
                Action doInUi = () =>
                {
                    Win_RetryConfirmAlert.ShowForRetryConfirm(groupno, () =>
                    {
                        var actionkey = "try-task-again";
                        var message = new object[] { groupno };
                        MsgManager.PublishMsgToSubscriber_NoWait(actionkey, message);
                    });
                };
                if (MainWindow.winmain != null)
                    StaticTool.do_ui(MainWindow.winmain, doInUi);
                else if (System.Windows.Application.Current != null)
                    StaticTool.do_ui(System.Windows.Application.Current, doInUi);
                else
                    doInUi();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
