using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PhotoApp.Models;

namespace PhotoApp
{
    /// <summary>
    /// Holds no connection state itself; SendMessageAsync, Disconnect and the two reply handlers
    /// all work on BackgroundTaskManager's static _client and _stream.
    /// </summary>
    class SmartControlHelper
    {
        /// <summary>
        /// Callback the host sets to show user-facing text; while it is null, the print-branch
        /// messages are silently dropped by the ?. invoke.
        /// </summary>
        internal Action<string>? action_msg;
        /// <summary>
        /// Navigation callback, used only by the "Main" command to open the home page element.
        /// </summary>
        internal Action<uiitem_base?>? action_goto_page_uwp;
        /// <summary>
        /// Returns as soon as the process is started and the connect loop is launched; it does not
        /// wait for the connection.
        /// </summary>
        internal void startSmartControlService()
        {
            try
            {
                // Start PicControl.exe
                string picControlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PicCotorlServer/PicControl.exe");
                if (File.Exists(picControlPath))
                {
                    // UseShellExecute false with CreateNoWindow hides any console window; the
                    // working directory is the server folder, so its relative paths resolve there.
                    var startInfo = new ProcessStartInfo
                    {
                        FileName = picControlPath,
                        WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PicCotorlServer"),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    // The returned Process is not stored, so nothing here watches or stops the
                    // service.
                    Process? process = Process.Start(startInfo);  
                }
                else
                {
                    Loger.error("手机控制服务组件缺失：PicControl");
                } 
                // The connection attempt always runs, even when the service executable is missing,
                // and is not awaited; a refused connect is logged and retried rather than reaching
                // this catch.
                _ = ConnectWithRetryAsync("127.0.0.1", 5001);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Retries forever with a fixed one-second delay: if the service starts listening three
        /// seconds late, the first failure is logged, about two more fail silently, and the next
        /// attempt returns.
        /// </summary>
        private async Task ConnectWithRetryAsync(string serverIp, int port)
        {
            // Only the first failure is logged, so a missing service does not fill the log.
            var failures = 0;
            while (true)
            {
                try
                {
                    await ConnectAsync(serverIp, port);
                    return;
                }
                catch (Exception ex)
                {
                    if (failures++ == 0) Loger.error(ex);
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>
        /// Replaces the static client on every attempt; the stream is set before the receive loop
        /// starts because that loop reads _stream. Subscriptions are added only after a connect
        /// succeeds.
        /// </summary>
        public async Task ConnectAsync(string serverIp, int port)
        {
            BackgroundTaskManager._client = new TcpClient();
            await BackgroundTaskManager._client.ConnectAsync(serverIp, port);
            BackgroundTaskManager._stream = BackgroundTaskManager._client.GetStream();
            // Not awaited, so ConnectAsync completes while reading goes on in the background.
            _ = Task.Run(ReceiveMessagesAsync);
            MsgManager.AddActionToSubscriber("styletask-failed", TellLocalWeb_GoHome);
            MsgManager.AddActionToSubscriber("aigc-task-stared-success", TellLocalWeb_AiSuccessed);
        }

        /// <summary>
        /// Each ReadAsync result, at most 1024 bytes, is decoded and handled as one command.
        /// </summary>
        async Task ReceiveMessagesAsync()
        {
            try
            {
                byte[] buffer = new byte[1024];
                while (true)
                {
                    int bytesRead = await BackgroundTaskManager._stream.ReadAsync(buffer, 0, buffer.Length);
                    // A zero-byte read ends the loop without reaching the catch, so this path does
                    // not start reconnecting.
                    if (bytesRead == 0)
                    {
                        // 连接关闭
                        break;
                    }

                    string message = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                    Console.WriteLine($"收到消息: {message}");
                    // The Contains checks run before the exact-match switch, so any text
                    // containing "Print" goes to this branch.
                    if (message.Contains("Print"))
                    {
                        // Expects "Print;<json>": the segment after the first ';' is a
                        // PrintRequest, e.g. "Print;{\"imagePath\":\"x/AB12.jpg\",\"quantity\":2}"
                        // gives code "AB12" and quantity 2.
                        var printlist = message.Split(';');
                        {
                            if (printlist.Length > 1)
                            {
                                var printRequest = JsonConvert.DeserializeObject<PrintRequest>(printlist[1]);
                                var code = Path.GetFileNameWithoutExtension(printRequest.imagePath);
                                // The history file holds lines of the form "code:json", one per
                                // printed image.
                                var datafile = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\prt.hist";
                                if (!File.Exists(datafile))
                                {
                                    action_msg?.Invoke(PepeLang.trans("未检测到该图片的打印数据！"));
                                    continue;
                                }
                                var lns = File.ReadAllLines(datafile);
                                // Matching on code plus ':' keeps "AB12" from matching a line for
                                // "AB123".
                                var row_item = lns.FirstOrDefault(a => a.StartsWith(code + ":"));
                                if (string.IsNullOrEmpty(row_item))
                                {
                                    action_msg?.Invoke(PepeLang.trans("未检测到该图片的有效打印数据！"));
                                    continue;
                                }
                                // Removing the "code:" text leaves only the JSON of the stored
                                // queue entry.
                                row_item = row_item.Replace(code + ":", string.Empty);
                                PrintQueueItemInfoHist row_info = JsonConvert.DeserializeObject<PrintQueueItemInfoHist>(row_item);
                                // The printer parameters are chosen by aiStyle; null means no
                                // printer fits, and the message names the photo type instead.
                                var pinfo = PrintPool.get_print_param_info(row_info.aiStyle);
                                if (pinfo is null)
                                {
                                    action_msg?.Invoke(PepeLang.trans("未检测到该图片类型的适用打印机：") + ((pho_type)row_info.pho_type).GetEnumDescription());
                                    continue;
                                }
                                // Only the count comes from the request; every other field is
                                // copied from the history row.
                                int p_count = printRequest.quantity;
                                // A new guid per request makes repeated prints of the same image
                                // separate jobs; the item gets a deep copy of pinfo while the
                                // original is passed alongside.
                                PrintPool.print_item_into_queue(new PrintQueueItemInfo()
                                {
                                    guid = Guid.NewGuid().ToString(),
                                    code = row_info.code,
                                    group_uid = row_info.group_uid,
                                    fname = row_info.fname,
                                    pcount = p_count,
                                    template_wd = row_info.template_wd,
                                    template_ht = row_info.template_ht,
                                    pinfo = pinfo.DeepCopy(),
                                    cut_type = row_info.cut_type,
                                    isClient = row_info.isClient,
                                    aiStyle = row_info.aiStyle,
                                }, pinfo);
                                // Set after queuing, in the shared key/value dictionary.
                                GlobalInfo.key_val_dict["slt-hist-can-print"] = "true";
                            }
                        }
                    }
                    else if(message.Contains("SytleID"))
                    {
                        // "SytleID:7" yields "7" and SelectID 7; a message without ':' or with a
                        // non-numeric value throws, ending the loop through the outer catch, which
                        // reconnects.
                        var id = message.Split(':')[1];
                        if (!string.IsNullOrEmpty(id))
                        {
                            BackgroundTaskManager.SelectID = Convert.ToInt32(id);
                            var extname = "do_ext_style_fastkey_slt_Select";
                            // The selection event runs only after SelectID is updated, so the
                            // handler sees the new ID.
                            UI_INST.do_events(new List<condition_event_info>()
                        {
                            new condition_event_info()
                            {
                                events =new List<do_event_info>()
                                {
                                    new ()
                                    {
                                        do_event = eventtype.event_ext,
                                        event_ext_name = extname
                                    }
                                }
                            }
                        });

                            // Both remake messages follow, as for "restart_AI".
                            MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_repho");
                            MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_remake");
                        }

                    }
                    else
                    {
                        // Read for every keyword message, though only "Wait" uses it.
                        var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                        // Exact, case-sensitive match; unknown text falls to default and is
                        // ignored.
                        switch (message)
                        {
                            case "Capture":
                                // Start then finish, so one command both begins and completes a
                                // capture.
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:start_pho");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:finish_pho");
                                break;
                            case "restart_pho":
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:restart_pho");
                                break;

                            case "restart_AI":
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_repho");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_remake");
                                break;
                            case "down":
                                {
                                    // Moves the style selection forward, then publishes the
                                    // category change and the remake messages.
                                    var extname = "style-fastkey-slt-next";
                                    UI_INST.do_events(new List<condition_event_info>()
                                    {
                                        new condition_event_info()
                                        {
                                            events =new List<do_event_info>()
                                            {
                                                new ()
                                                {
                                                    do_event = eventtype.event_ext,
                                                    event_ext_name = extname
                                                }
                                            }
                                        }
                                    });
                                }
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_photype_catchange");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_repho");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_remake");
                                break;
                            case "Main":
                                // Only the first child of the default solution is tried, and only
                                // if its uicode is "page-default".
                                var homePage = GlobalInfo.DefaultSolution.solu.ele_childs.FirstOrDefault();
                                if (homePage is not null && homePage.uicode == "page-default")
                                { 
                                    action_goto_page_uwp?.Invoke(homePage);
                                }else
                                {
                                    MessageBoxExt.Show(PepeLang.trans("未找到主页页面！"));
                                }
                                break;
                            case "Cel":
                                // Each page's handler gets its own message; which one reacts
                                // depends on what is subscribed.
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_pho_pageup");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_styleslt_pageup");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_pay_return");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_pageup");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_pageup");
                                break;
                            case "up":
                                {
                                    var extname = "style-fastkey-slt-pre";
                                    UI_INST.do_events(new List<condition_event_info>()
                                    {
                                        new condition_event_info()
                                        {
                                            events =new List<do_event_info>()
                                            {
                                                new ()
                                                {
                                                    do_event = eventtype.event_ext,
                                                    event_ext_name = extname
                                                }
                                            }
                                        }
                                    });
                                }
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_repho");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_remake");
                                break;
                            case "Confirm":
                                // Publishes the confirm action for every page in one burst.
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:finish_pho");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_photype_confirm");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_idx_start");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_styleslt_confirm");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_vdconfirm_next");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_aigc_next");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_template_next");
                                MsgManager.PublishMsgToSubscriber_NoWait("fastkey:page_prt_prt");
                                break;
                            case "Wait":
                                // Queues a background AIGC task only when background mode is
                                // enabled in the local config.
                                if (cfginfo.EnableModeBackground)
                                {
                                    BackgroundTaskManager.AddTaskToQueue_Aigc();
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch 
            {
                // Any exception, from the read or from a command handler, ends this receive task
                // and starts a new connect loop that replaces the client.
                Console.WriteLine("与服务器的连接已断开");
                _ = ConnectWithRetryAsync("127.0.0.1", 5001);
            }
        }

        /// <summary>
        /// Sends raw UTF-8 with no delimiter; a null or closed stream throws inside the try and is
        /// only logged.
        /// </summary>
        public async Task SendMessageAsync(string message)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(message);
                await BackgroundTaskManager._stream.WriteAsync(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Loger.error($"发送消息失败: {ex}");
            }
        }

        public void Disconnect()
        {
            // Stream is closed before the client that owns its socket.
            BackgroundTaskManager._stream?.Close();
            BackgroundTaskManager._client?.Close();
        }

        /// <summary>
        /// Static handler for "aigc-task-stared-success"; replies "True" or "False" from
        /// bool.ToString. The write is not awaited, so the catch sees only errors raised before it
        /// starts.
        /// </summary>
        static void TellLocalWeb_AiSuccessed()
        {
            try
            {
                var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                string message = cfginfo.EnableModeBackground.ToString();
                byte[] data2 = Encoding.UTF8.GetBytes(message);
                BackgroundTaskManager._stream?.WriteAsync(data2, 0, data2.Length);
            }
            catch (Exception ex) { Loger.error(ex); }
        }
        /// <summary>
        /// Static handler for "styletask-failed"; sends "Main", the same text the service sends to
        /// request the home page.
        /// </summary>
        static void TellLocalWeb_GoHome()
        {
            try
            {
                string message = "Main";
                byte[] data2 = Encoding.UTF8.GetBytes(message);
                BackgroundTaskManager._stream?.WriteAsync(data2, 0, data2.Length);
            }
            catch (Exception ex) { Loger.error(ex); }

        }
    }
}
