/*
 * Runs a background watcher that checks this device's authorization about every ten seconds and
 * tracks accumulated usage time in a local encoded file. It also queues and sends device status
 * and heartbeat messages over the shared WebSocket `client`. `ReportDeviceStatus` and
 * `ReportDeviceHeatbeat` build a payload, store it in static pending fields, set a need flag and a
 * prepare time, then call their `TrySend...Immediately` method. Each of those claims its own send
 * slot under a per-message lock, then serializes the actual `SendAsync` through
 * `semaphore_send_all`. `CheckAndRetryPendingMessages` re-triggers payloads left pending too long.
 * Failure counts and last-send times hold retries back after repeated failures.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Security.Policy;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;
using CameraControl.Devices;
using DirectShowLib;
using Lib.Model;
using Microsoft.Toolkit.Wpf.UI.XamlHost;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using OpenCvSharp;
using QRCoder;
using System.Text.Json;
using System.Text.Json.Serialization;
using PhotoApp.Enums;
using Window = System.Windows.Window;
using MessageBox = System.Windows.MessageBox;
using CheckBox = System.Windows.Controls.CheckBox;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace PhotoApp.Tool
{
    public partial class WebSocketHelper
    {
        /// <summary>
        /// Each counted failure has already been confirmed by two server checks one second apart.
        /// The count must reach this value in a row before `auth_unvalid` is published and the
        /// watcher loop stops. Every round sleeps at least twelve seconds, so reaching ten takes
        /// well over a minute and a half from the first failure.
        /// </summary>
        private const int AUTH_WATCHER_FAIL_CONFIRM_COUNT = 10; // 授权检测连续失败阈值，需达到该次数才停止图片传输
        /// <summary>
        /// Backing field for `url_domain`. It is filled lazily from configuration on first read.
        /// </summary>
        protected static string _url_domain;
        /// <summary>
        /// Plain static wrapper over `_LastHeatTime`, with no checks on the value assigned.
        /// </summary>
        public static DateTime LastHeatTime { get => _LastHeatTime; set => _LastHeatTime = value; }
        /// <summary>
        /// Starts one endless worker via `StaticTool.do_thread_new`. Each round runs in this order:
        /// sleep 10 s, server authorization check, 1 s pause, publish status and heartbeat plus
        /// retry pending sends, then add the elapsed seconds to the `au` file. The loop ends by
        /// `break` after the failure threshold, or the process ends through `Environment.Exit` on
        /// expiry or an invalid `au` file.
        /// </summary>
        internal void start_auth_watcher()
        {
            //检查授权是否存在, 设备是否有效
            StaticTool.do_thread_new(async () =>
            {
                // The only ways out are the `break` statements: one after the confirmed-failure
                // threshold, the others right after `Environment.Exit`.
                while (true)
                {
                    // Seeds the usage timestamp on the first round, so the first `durNew` measures
                    // from watcher start and not from `DateTime.MinValue`, which would add a huge
                    // number of seconds.
                    if(timedur_last_cache==DateTime.MinValue)timedur_last_cache=DateTime.Now;
                    // Blocks this worker thread, not the UI. The sleep sets the basic pace of
                    // every round.
                    Thread.Sleep(10000);
                    try
                    {
                        try
                        {
                            //从服务端网络检测
                            {

                                string msg = "";                            
                                bool netError = false;
                                var device_un_regist =(bool?)null;
                                var local_shouquan_unmatch =(bool?)null;
                                // Returns the authorization result and fills the out flags.
                                // `netError`, `device_un_regist` and `local_shouquan_unmatch` are
                                // only logged on failure, except that `netError` picks the
                                // local-expiry branch below.
                                var authok = PlatHelper.IsDeviceActive(GlobalInfo.DeviceCode, GlobalInfo.DeviceId, false, out msg, out netError, out device_un_regist, out local_shouquan_unmatch, true);
                                if (authok == false)
                                {
                                    //若服务器返回false，等1秒再检测一次
                                    Thread.Sleep(1000);
                                    // Second check after one second. Only a repeated false counts
                                    // toward the streak, so a single transient false from the
                                    // server is ignored.
                                    authok = PlatHelper.IsDeviceActive(GlobalInfo.DeviceCode, GlobalInfo.DeviceId, false, out msg, out netError, out device_un_regist, out local_shouquan_unmatch, true);
                                    //若仍然是false，说明服务器确认授权无效
                                    if (authok == false)
                                    {
                                        // Consecutive-failure count. Both other branches reset it
                                        // to 0, so nine failures followed by one success start
                                        // over from zero.
                                        _auth_watcher_fail_count = _auth_watcher_fail_count + 1;
                                        // Keeps the time of the first failure in the current
                                        // streak, so the error log can report how long the whole
                                        // streak lasted.
                                        if (_auth_watcher_first_fail_time == DateTime.MinValue)
                                        {
                                            _auth_watcher_first_fail_time = DateTime.Now;
                                        }

                                        // Logs every counted failure with the server's flags and
                                        // message. This is the only place these out values are
                                        // recorded.
                                        Loger.warn($"授权检测失败（连续{_auth_watcher_fail_count}/{AUTH_WATCHER_FAIL_CONFIRM_COUNT}次），netError={netError}, device_un_regist={device_un_regist}, local_unmatch={local_shouquan_unmatch}, msg={msg}");
                                        // At the threshold the event is published asynchronously
                                        // and the loop is left for good. From then on, no further
                                        // status reports, heartbeats or `au` file updates come
                                        // from this thread.
                                        if (_auth_watcher_fail_count >= AUTH_WATCHER_FAIL_CONFIRM_COUNT)
                                        {
                                            Loger.error($"授权检测已连续失败{_auth_watcher_fail_count}次（约{(DateTime.Now - _auth_watcher_first_fail_time).TotalSeconds:0}秒），判定为稳定失效。");
                                            // The `auth_unvalid` event goes out through
                                            // `DoEventCommon`. What happens next is left to
                                            // whoever subscribes to that message type.
                                            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info
                                            {
                                                do_event = eventtype.event_ext,
                                                event_ext_name = "auth_unvalid"
                                            });//授权无效！
                                            // Leaves the `while (true)` loop, which ends the
                                            // worker thread.
                                            break;
                                        }
                                    }
                                }
                                else if (netError)
                                {
                                    // Reached when `IsDeviceActive` returns true with `netError`
                                    // set. The failure streak is reset, and the locally stored
                                    // remaining days, login count and duration seconds decide
                                    // instead.
                                    _auth_watcher_fail_count = 0;
                                    _auth_watcher_first_fail_time = DateTime.MinValue;
                                    var days = 0;
                                    var count = 0;
                                    var durSec = 0;
                                    // Fills the three local limits. Any one of them at zero or
                                    // below ends the program after a dialog.
                                    PlatHelper.get_au_info_detail(out days, out count, out durSec);
                                    // Example: days = -3, count = 5, durSec = 100 gives only the
                                    // expiry part, "过期 3 天！", then the dialog and exit.
                                    if (days <= 0 || count <= 0 || durSec <= 0)
                                    {

                                        // The dialog must run on the UI thread. Awaiting the
                                        // returned dispatcher operation resumes only after the
                                        // queued delegate has finished, so `Environment.Exit` runs
                                        // after the dialog call returns.
                                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            try
                                            {
                                                // Clears `msg`, which still holds the server message
                                                // from `IsDeviceActive`, before building the expiry
                                                // text.
                                                msg = "";
                                                // `Math.Abs` turns a negative day count into the
                                                // number of days past expiry.
                                                if (days <= 0)
                                                    msg += PepeLang.trans_fmt("过期 {0} 天！", Math.Abs(days));
                                                if (count <= 0)
                                                {
                                                    msg += PepeLang.trans("剩余登录次数 0 次 ！");
                                                }
                                                if (durSec <= 0)
                                                {
                                                    msg += PepeLang.trans("剩余登录时长 0分钟 ！");
                                                }
                                                MessageBoxExt.Show(
                                                    PepeLang.trans_fmt("授权已过期！{0}\r\n程序即将退出！", msg), "授权过期", MessageBoxButton.OK,
                                                    MessageBoxImage.Hand, false, null, false, "", "", "");
                                            }
                                            catch (Exception ex)
                                            {
                                                // A failure while showing the dialog is only logged.
                                                // The exit that follows still runs.
                                                Loger.error(ex);
                                            }
                                        }));
                                        // Ends the process. The following `break` also keeps the
                                        // loop from continuing should control ever return here.
                                        Environment.Exit(0);
                                        break;
                                    }

                                }
                                else
                                {
                                    // A clean server success ends any failure streak.
                                    _auth_watcher_fail_count = 0;
                                    _auth_watcher_first_fail_time = DateTime.MinValue;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Errors from the authorization check are logged, and the round goes
                            // on to status reporting and the `au` file update.
                            Loger.error(ex);
                        }

                        
                        Thread.Sleep(1000);
                        //-上报设备状态                    

                        try
                        {
                            // Announces a status change, rebuilds and queues the status and
                            // heartbeat payloads, then re-triggers any payload that has waited
                            // past the forced-retry interval.
                            MsgManager.PublishMsgAsyn(PubMsgType.Ext, "DeviceStatusChanged");                        
                            ReportDeviceStatus(true);
                            ReportDeviceHeatbeat();
                            
                            // 检查是否有待发送的消息，如果发送器空闲则重试
                            CheckAndRetryPendingMessages();
                        }
                        catch(Exception ex)
                        {
                            // A reporting error is logged only, so the usage-time update below
                            // still runs this round.
                            Loger.error($"上报设备状态异常: {ex}");
                        }

                                            
                        
                        // Guards against the clock moving backwards. If the stored time is in the
                        // future, it is set to five seconds ago, so `durNew` comes out near 5 and
                        // not negative.
                        if (DateTime.Now < timedur_last_cache)
                            timedur_last_cache = DateTime.Now.AddSeconds(-5);
                        // Seconds since the previous round, rounded by `RoundInt`. Example: about
                        // 12.3 s since the last round adds 12.
                        var durNew = (DateTime.Now - timedur_last_cache).TotalSeconds.RoundInt();
                        // Taken before the file checks, so the next round measures from this point
                        // even if the write below fails.
                        timedur_last_cache = DateTime.Now;
                        //检查登录必要记录文件,不存在则退出
                        {
                            // Expected format: four lines, each stored through `SecHelper.Enc_C7`.
                            // The third line holds an integer counter that this loop increases.
                            var logintimesFile = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\au";
                            // A missing file ends the program at once.
                            if (!File.Exists(logintimesFile))
                            {
                                Loger.error("-检测到非法登录，未检测到授权信息！");
                                Environment.Exit(0);
                                break;
                            }
                            var lns = File.ReadAllLines(logintimesFile);
                            lns = lns.Select(a=> SecHelper.Dec_C7(a)).ToArray();
                            // After decoding there must be exactly four lines and none may be
                            // blank. Otherwise the program exits.
                            if (lns == null || lns.Length != 4 || lns.Any(a => string.IsNullOrWhiteSpace(a)))
                            {
                                Loger.error("-检测到非法登录，未检测到授权信息！！");
                                Environment.Exit(0);
                                break;
                            }

                            // `strvalid` starts true, so the integer parse always runs. The third
                            // line must parse as an `int`, or the program exits.
                            var strvalid = true;
                            var strvalid_dec = lns[2];
                            if (strvalid)
                            {
                                var intv = 0;
                                if (!int.TryParse(strvalid_dec, out intv)) strvalid = false;
                            }
                            if (!strvalid)
                            {
                                Loger.error("-检测到非法登录，未检测到授权信息！！！");
                                Environment.Exit(0);
                                break;

                            }

                            // Adds this round's seconds to the counter. Example: stored "3600"
                            // plus `durNew` 12 is written back as "3612". The other three lines
                            // are rewritten unchanged.
                            var ln2 = (StaticTool.ValInt(strvalid_dec) + durNew).ToString();
                            // Writes happen under `GlobalInfo.LoginAuthFileLocker`, so they are
                            // serialized with any other holder of that lock. A failed write is
                            // logged and the round simply ends.
                            lock (GlobalInfo.LoginAuthFileLocker)
                            {
                                try
                                {
                                    File.WriteAllLines(logintimesFile, new[]{lns[0], lns[1], ln2, lns[3]}.Select(a=>SecHelper.Enc_C7(a)).ToArray());
                                }
                                catch (Exception e)
                                {
                                    Loger.error(e);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Keeps the loop alive after any error not caught inside the round.
                        Loger.error(ex);
                    }
                }
            }, 0);
        }

        /// <summary>
        /// Queries printers whose names contain "620" or "RX1" and updates the printer fields in
        /// `GlobalInfo`. It works out whether both configured cameras are present, then builds a
        /// `DevStatus` JSON message and hands it to `TrySendDeviceStatusImmediately`. `deviceOk`
        /// maps to 1 for true and 2 for false.
        /// </summary>
        internal static void ReportDeviceStatus(bool deviceOk=true)
        {
            try
            {
                string print_msg = "";
                var print_count = 0;
                var page_all = 0;
                string print_ex_text = "";
                bool print_query_ok = false;
                
                // 620打印机型号已知时，防止并行查询触发驱动崩溃
                try
                {
                    
                    // Printer list read from the local printer settings file. A failure here skips
                    // all printer updates but still reports the cameras and sends.
                    List<PrintParamInfo> plist = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                    // Starts true. With no matching printer, the report then says printing is OK
                    // with 0 pages left and 0 in total.
                    var print_sta_tudata = true;
                    var list_620 = plist.Where(a => StaticTool.ValStr(a.printer_name).Contains("620") || StaticTool.ValStr(a.printer_name).Contains("RX1")).ToList();
                    if (list_620 != null && list_620.Any())
                    {
                        // Distinct names in reverse order, so the printers are queried from the
                        // last configured one to the first. A printer that queries OK and raises
                        // no low-paper warning stops the loop.
                        var queryList = list_620.Select(a => StaticTool.ValStr(a.printer_name)).Distinct().ToList();
                        queryList.Reverse();
                        foreach (var pname in queryList)
                        {
                            var local_print_sta_tudata = true;
                            // Default model 1, kept when the query fails or times out.
                            var model = 1; // 1=通规620 2=RXS
                            // Reset for each printer, so a failed or timed-out query marks this
                            // printer as not OK.
                            print_sta_tudata = false;
                            try
                            {
                                // Results are written into temporaries captured by the task. They
                                // are copied out only if the query finishes within the time limit.
                                int temp_papercount = 0;
                                string temp_printerSta = "";
                                string temp_msg = "";
                                bool temp_is68_half_count = true;
                                int temp_PrintDeviceModel = 1;
                                // 使用异步方式等待6秒
                                var task = Task.Run(() => PrintPool.do_query_printer_sta(pname, out temp_papercount, out temp_printerSta, out temp_msg, out temp_is68_half_count, out temp_PrintDeviceModel));
                                // 等待最多6秒
                                if (task.Wait(TimeSpan.FromSeconds(6)))
                                {
                                    // 任务在6秒内完成
                                    print_sta_tudata = task.Result;
                                    // Copies the query results only on completion within six
                                    // seconds. `print_query_ok` records that at least one query
                                    // completed.
                                    print_count = temp_papercount;
                                    print_msg = temp_printerSta;
                                    print_ex_text = temp_msg;
                                    // The half-count flag from the query selects which page
                                    // capacity applies below.
                                    local_print_sta_tudata = temp_is68_half_count;
                                    model = temp_PrintDeviceModel;
                                    print_query_ok = true;
                                }
                                else
                                {
                                    // 超过6秒，超时处理
                                    print_ex_text = PepeLang.trans("查询打印机状态超时（超过6秒）");
                                    Loger.error($"ReportDeviceStatus: 打印机查询超时 - {pname}");
                                    // The query task keeps running after a timeout. Its later
                                    // writes land only in the temporaries, which are no longer
                                    // read.
                                    print_sta_tudata = false;
                                    try
                                    {
                                        if (!task.IsCompleted)
                                        {
                                            Loger.warn("ReportDeviceStatus: 打印机查询任务仍在运行，但已超时，继续执行 - " + pname);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                
                            }
                            catch (Exception ex)
                            {
                                // An exception marks this printer as not OK. The loop moves on to
                                // the next name.
                                print_ex_text = "查询打印机状态异常: " + ex.Message;
                                // 记录异常日志，避免异常被静默忽略
                                Loger.error($"ReportDeviceStatus: 打印机查询异常 - {pname}, {ex}");
                                print_sta_tudata = false;
                            }

                            // Total pages: with the half-count flag, model 2 gives 700 and others
                            // give 400. Without it, model 2 gives 700 and others give 200.
                            if (local_print_sta_tudata)
                            {
                                //是68单边半张，还是每次消耗两张
                                if (model == 2)
                                {
                                    //RXS单边打印中心仍为10*15
                                    page_all = 350 * 2;
                                }
                                else
                                    page_all = 200 * 2;
                            }
                            else
                            {
                                if(model==2)
                                {
                                    page_all = 700;
                                }
                                else
                                    page_all = 200;
                            }

                            // 始终更新 GlobalInfo 里的印相机打印情况
                            GlobalInfo._620_DeviceStatus_Print_OK = print_sta_tudata;
                            // Page count and status text come from this printer's last completed
                            // query. After a timeout they keep earlier values.
                            GlobalInfo._620_DeviceStatus_Print_Count = print_count;
                            GlobalInfo._620_DeviceStatus_Print_Status = print_msg;
                            // Written on every query attempt, even after a timeout or error.
                            GlobalInfo._620_DeviceStatus_Print_Time = DateTime.Now;
                            // `_620_Tip_Warning_Once` is set by either warning and is never
                            // cleared in this code, so at most one printer warning is shown. The
                            // check is also skipped while a `MessageBoxExt` dialog is on screen.
                            if (!_620_Tip_Warning_Once && !MessageBoxExt.MsgShowing)
                            {
                                // 检测 620打印机 状态 是否异常
                                if (!GlobalInfo._620_DeviceStatus_Print_OK)
                                {
                                    // Records the warning as shown and when it was shown, then
                                    // publishes a warning dialog event naming the printer.
                                    _620_Tip_Warning_Once = true;
                                    GlobalInfo._620_DeviceStatus_Print_Warning_Time = DateTime.Now;
                                    MsgManager.PublishMsg(PubMsgType.DoEventCommon, new do_event_info
                                    {
                                        do_event = eventtype.event_ext,
                                        event_ext_name = "tip_dialog_warning",
                                        do_event_param = new param_info
                                        {
                                            val_text = PepeLang.trans_fmt("打印机（{0}）状态异常，请及时检查！", pname)
                                        }
                                    });

                                }
                                else if (GlobalInfo._620_DeviceStatus_Print_OK && GlobalInfo._620_DeviceStatus_Print_Count < GlobalInfo._620_DeviceStatus_Print_WarningCount)
                                {
                                    // Low-paper warning, used when the printer is OK but its count
                                    // is below `_620_DeviceStatus_Print_WarningCount`.
                                    _620_Tip_Warning_Once = true;
                                    GlobalInfo._620_DeviceStatus_Print_Warning_Time = DateTime.Now;
                                    MsgManager.PublishMsg(PubMsgType.DoEventCommon, new do_event_info
                                    {
                                        do_event = eventtype.event_ext,
                                        event_ext_name = "tip_dialog_warning",
                                        do_event_param = new param_info
                                        {
                                            val_text = PepeLang.trans_fmt("打印机（{0}）纸张即将耗尽（剩余 {1} 张），\r\n请暂停新增打印任务。\r\n待当前任务打印完成后，再更换耗材",pname,GlobalInfo._620_DeviceStatus_Print_Count)
                                        }
                                    });
                                    // Skips the `break` below, so the next printer in the list is
                                    // also queried. The final status then reflects that later
                                    // printer.
                                    continue;
                                }
                            }

                            // Stops at the first printer whose query reported OK.
                            if(print_sta_tudata) break;
                        }
                        
                    }
                    // Lower-cased so the "error" keyword test below matches any letter case.
                    print_msg = StaticTool.ValStr(print_msg).ToLower();
                    // When not OK, zero pages are reported, and the timeout or exception text goes
                    // to the info log.
                    if (!print_sta_tudata)
                    {
                        Loger.info("打印机状态：" + print_sta_tudata.ToString() + "," + print_ex_text);
                        GlobalInfo.DeviceStatus_Print_PageLeft = 0;
                        GlobalInfo.DeviceStatus_Print_PageAll = 0;
                        GlobalInfo.DeviceStatus_Print = false;
                    }
                    else
                    {
                        GlobalInfo.DeviceStatus_Print_PageLeft = print_count;
                        GlobalInfo.DeviceStatus_Print_PageAll = page_all;
                        // Printing counts as working only if the status text contains none of
                        // "error", "错误" or "异常".
                        GlobalInfo.DeviceStatus_Print = !print_msg.Contains("error") && !print_msg.Contains("错误") && !print_msg.Contains("异常");
                    }
                }
                catch (Exception ex)
                {
                    // Printer errors don't stop the camera checks or the send.
                    Loger.error($"ReportDeviceStatus: 获取打印机列表异常 - {ex}");
                }
                // A camera counts as present only if its configured name is not blank and appears
                // in the list for the current camera type. Digital cameras are matched by
                // `DeviceName`, USB cameras by the name string itself.
                GlobalInfo.DeviceStatus_Camera_Live = GlobalInfo.curr_localcfg != null && !string.IsNullOrWhiteSpace(GlobalInfo.curr_localcfg.Camera_Live) &&  ((GlobalInfo.Curr_Camera_Type != Camera_Type.USB && GlobalInfo.curr_camera_lst_dig != null && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live)) || (GlobalInfo.Curr_Camera_Type == Camera_Type.USB && GlobalInfo.curr_camera_lst_usb != null && GlobalInfo.curr_camera_lst_usb.Any(a => a == GlobalInfo.curr_localcfg.Camera_Live)));
                GlobalInfo.DeviceStatus_Camera_Pho = GlobalInfo.curr_localcfg != null && !string.IsNullOrWhiteSpace(GlobalInfo.curr_localcfg.Camera_Pho) && ((GlobalInfo.Curr_Camera_Type != Camera_Type.USB && GlobalInfo.curr_camera_lst_dig != null && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho)) || (GlobalInfo.Curr_Camera_Type == Camera_Type.USB && GlobalInfo.curr_camera_lst_usb != null && GlobalInfo.curr_camera_lst_usb.Any(a => a == GlobalInfo.curr_localcfg.Camera_Pho)));
                
                // Message code 8. Each flag is 1 for OK and 2 for not OK. The camera flag is 1
                // only when both the live and the photo camera are present.
                string content = JsonConvert.SerializeObject(new devstatus(8, new devstatusItem(
                    deviceOk ? 1 : 2,
                    GlobalInfo.DeviceStatus_Camera_Live && GlobalInfo.DeviceStatus_Camera_Pho ? 1 : 2,
                    GlobalInfo.DeviceStatus_Print ? 1 : 2,
                    GlobalInfo.DeviceStatus_Print_PageLeft,
                    GlobalInfo.DeviceStatus_Print_PageAll,
                    GlobalInfo.DeviceStatus_Qiniu_DiskSize
                    )));
                
                // Wraps the serialized status as a one-element argument array under the target
                // "DevStatus".
                var data = new devstatus_wrapped(new[] { content }, "0", "DevStatus", 1);
                // Appends the character with code 30 after the JSON, as the message terminator.
                var dataStr = JsonConvert.SerializeObject(data) + char.ConvertFromUtf32(30);
                
                // 将生成的数据存储，由WebSocket的SendAsync调用时发送
                bytes_report_device_status = Encoding.UTF8.GetBytes(dataStr);
                need_report_device_status = true;
                device_status_prepare_send_time = DateTime.Now; // 设置待发送开始时间
                
                // 尝试立即发送（仅在发送器空闲时）
                TrySendDeviceStatusImmediately();
                
            }
            catch(Exception ex)
            {
                // Any failure while building the message is logged, and nothing new is queued.
                Loger.error($"ReportDeviceStatus: 生成上报数据异常 - {ex}");
            }
        }

        /// <summary>
        /// 检查是否有待发送的消息，如果发送器空闲则重试
        /// </summary>
        private static void CheckAndRetryPendingMessages()
        {
            // Called once per watcher round. It re-triggers a pending payload only when it has
            // waited longer than `FORCE_RETRY_INTERVAL_SECONDS` since its prepare time.
            try
            {
                // ========== 检查设备状态是否需要重试 =========
                if (need_report_device_status && bytes_report_device_status != null)
                {
                    // 如果距离待发送开始时间超过强制重试间隔，重置失败计数并重试
                    double timeSincePrepare = (DateTime.Now - device_status_prepare_send_time).TotalSeconds;
                    // `MinValue` means no prepare time has been set yet. Zeroing the fail count
                    // bypasses the backoff in `TrySendDeviceStatusImmediately`. Resetting the
                    // prepare time spaces forced retries at least one interval apart.
                    if (device_status_prepare_send_time != DateTime.MinValue && timeSincePrepare > FORCE_RETRY_INTERVAL_SECONDS)
                    {
                        // 强制重置失败计数，允许重试
                        device_status_send_fail_count = 0;
                        // Restarts the clock, so the next forced retry waits a full interval
                        // again.
                        device_status_prepare_send_time = DateTime.Now;
                        TrySendDeviceStatusImmediately();
                        Loger.info($"CheckAndRetryPendingMessages: 设备状态待发送超过{FORCE_RETRY_INTERVAL_SECONDS}秒，强制重试");
                    }
                }

                // ========== 检查心跳是否需要重试 ==========
                if (need_report_heatbeat && bytes_report_heatbeat != null)
                {
                    // 如果距离待发送开始时间超过强制重试间隔，重置失败计数并重试
                    double timeSincePrepare = (DateTime.Now - heatbeat_prepare_send_time).TotalSeconds;
                    // Same forced retry for the heartbeat, without a log entry.
                    if (heatbeat_prepare_send_time != DateTime.MinValue && timeSincePrepare > FORCE_RETRY_INTERVAL_SECONDS)
                    {
                        // 强制重置失败计数，允许重试
                        heatbeat_send_fail_count = 0;
                        heatbeat_prepare_send_time = DateTime.Now;
                        TrySendHeatbeatImmediately();
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged only, so the watcher round continues.
                Loger.error($"CheckAndRetryPendingMessages: 异常 - {ex}");
            }
        }

        /// <summary>
        /// 尝试立即发送设备状态（根据当前发送器状态决定）
        /// </summary>
        private static async void TrySendDeviceStatusImmediately()
        {
            // 检查是否可以发送
            bool shouldSend = false;
            // Runs in two phases. First, under `lock_send_device_status`, it decides whether to
            // send and claims the slot by setting `is_sending_device_status`. Then, outside the
            // lock, it awaits `semaphore_send_all`, shared with the heartbeat, so only one
            // `SendAsync` runs on `client` at a time. As `async void`, callers never wait for it.
            byte[] dataToSend = null;

            lock (lock_send_device_status)
            {
                // 如果正在发送中，直接返回
                if (is_sending_device_status)
                {
                    // A send is already in flight. The need flag stays set, so a later call or
                    // `CheckAndRetryPendingMessages` will send the newest bytes.
                    return;
                }
                
                // 如果没有待发送的数据，直接返回
                if (bytes_report_device_status == null || !need_report_device_status)
                {
                    // Nothing pending, for example after a successful send cleared the flag.
                    return;
                }

                // 检查 WebSocket 连接状态
                if (client == null || client.State != System.Net.WebSockets.WebSocketState.Open)
                {
                    // 连接未打开，不重置待发送状态（保留数据待重连后重发）
                    return;
                }

                // 如果失败次数超过限制，按时间判断：20秒内不重试，超过20秒后重置计数并重试
                if (device_status_send_fail_count >= MAX_SEND_FAIL_COUNT)
                {
                    // Backoff after `MAX_SEND_FAIL_COUNT` failures. Until
                    // `SEND_RETRY_INTERVAL_SECONDS` have passed since the last failure it returns
                    // without sending. After that the count is zeroed and a send is tried.
                    double timeSinceLastFail = (DateTime.Now - last_send_device_status_time).TotalSeconds;
                    if (timeSinceLastFail < SEND_RETRY_INTERVAL_SECONDS)
                    {
                        // 20秒内失败次数过多，等待20秒
                        return;
                    }
                    // 超过20秒，重置失败计数并重试
                    device_status_send_fail_count = 0;
                }

                // 标记正在发送
                is_sending_device_status = true;
                // The byte array reference is captured under the lock, so a later
                // `ReportDeviceStatus` that replaces `bytes_report_device_status` does not change
                // this send.
                shouldSend = true;
                dataToSend = bytes_report_device_status;
            }

            // 在 lock 外执行异步发送
            if (shouldSend && dataToSend != null)
            {
                // Waits if a heartbeat send holds the semaphore. The `finally` below releases it
                // on every path, including the early returns.
                await semaphore_send_all.WaitAsync();
                try
                {
                    // 双重检查发送器对象
                    System.Net.WebSockets.ClientWebSocket currentClient;
                    try
                    {
                        // The connection is checked again after waiting, since it may have closed
                        // meanwhile. On failure only the in-flight flag is cleared, and the
                        // payload stays pending.
                        currentClient = client;
                        if (currentClient == null || currentClient.State != System.Net.WebSockets.WebSocketState.Open)
                        {
                            lock (lock_send_device_status)
                            {
                                is_sending_device_status = false;
                            }
                            return;
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        lock (lock_send_device_status)
                        {
                            is_sending_device_status = false;
                        }
                        return;
                    }

                    // 发送数据，超时3秒
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                    {
                        // One complete text message with a three-second limit. A timeout arrives
                        // as `OperationCanceledException`.
                        await currentClient.SendAsync(
                            new ArraySegment<byte>(dataToSend),
                            System.Net.WebSockets.WebSocketMessageType.Text,
                            true,
                            cts.Token);
                        
                        // 发送成功
                        lock (lock_send_device_status)
                        {
                            // Only a successful send clears the need flag and the fail count.
                            // Every failure path leaves the payload pending for a retry.
                            need_report_device_status = false;
                            device_status_send_fail_count = 0; // 重置失败计数
                            last_send_device_status_time = DateTime.Now;
                            is_sending_device_status = false;
                        }
                        
                        Loger.info("TrySendDeviceStatusImmediately: 设备状态上报成功");
                    }
                }
                catch (OperationCanceledException)
                {
                    // 超时
                    lock (lock_send_device_status)
                    {
                        Loger.error("TrySendDeviceStatusImmediately: 发送设备状态超时（3秒）");
                        // Each failure raises the count and stamps the time, which drives the
                        // backoff check above.
                        device_status_send_fail_count++;
                        last_send_device_status_time = DateTime.Now;
                        is_sending_device_status = false;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // WebSocket 对象已释放
                    lock (lock_send_device_status)
                    {
                        Loger.error("TrySendDeviceStatusImmediately: WebSocket 对象已释放");
                        device_status_send_fail_count++;
                        last_send_device_status_time = DateTime.Now;
                        is_sending_device_status = false;
                    }
                }
                catch (Exception sendEx)
                {
                    // 其他异常
                    lock (lock_send_device_status)
                    {
                        Loger.error($"TrySendDeviceStatusImmediately: 发送设备状态异常 - {sendEx}");
                        device_status_send_fail_count++;
                        last_send_device_status_time = DateTime.Now;
                        is_sending_device_status = false;
                    }
                }
                finally
                {
                    // Lets a waiting heartbeat or status send proceed.
                    semaphore_send_all.Release();
                }
            }
        }

        /// <summary>
        /// Builds the `DevOnline` heartbeat from `GlobalInfo.socket_token` once, then reuses the
        /// cached bytes. Nothing here clears `heartBeatBytes`, so later token changes are not
        /// reflected. The payload is queued and sent like the device status.
        /// </summary>
        internal static void ReportDeviceHeatbeat()
        {
            try
            {
                // 心跳消息是静态的，缓存后每次直接复用
                if (heartBeatBytes == null)
                {
                    // Uses the same wrapper layout as the status message, with the token as the
                    // only argument.
                    var data = new devheat_wrapped(new[] { GlobalInfo.socket_token },"0","DevOnline",1);
                    var dataStr = JsonConvert.SerializeObject(data) + char.ConvertFromUtf32(30);
                    heartBeatBytes = Encoding.UTF8.GetBytes(dataStr);
                }
                
                // 将生成的数据存储，由WebSocket的SendAsync调用时发送
                bytes_report_heatbeat = heartBeatBytes;
                // Marks the heartbeat as pending and starts its forced-retry clock.
                need_report_heatbeat = true;
                heatbeat_prepare_send_time = DateTime.Now; // 设置待发送开始时间
                
                // 尝试立即发送（仅在发送器空闲时）
                TrySendHeatbeatImmediately();
            }
            catch(Exception ex)
            {
                // Errors are logged, and nothing is queued.
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 尝试立即发送心跳（根据当前发送器状态决定）
        /// </summary>
        private static async void TrySendHeatbeatImmediately()
        {
            // 检查是否可以发送
            bool shouldSend = false;
            // Mirrors `TrySendDeviceStatusImmediately`, but with its own lock, flags and counters.
            // It shares only `semaphore_send_all`, so a heartbeat and a status message never call
            // `SendAsync` at the same time.
            byte[] dataToSend = null;

            lock (lock_send_heatbeat)
            {
                // 如果正在发送中，直接返回
                if (is_sending_heatbeat)
                {
                    // Another heartbeat is in flight. The pending flag stays set for a later
                    // retry.
                    return;
                }
                
                // 如果没有待发送的数据，直接返回
                if (bytes_report_heatbeat == null || !need_report_heatbeat)
                {
                    return;
                }

                // 检查 WebSocket 连接状态
                if (client == null || client.State != System.Net.WebSockets.WebSocketState.Open)
                {
                    // 连接未打开，不重置待发送状态
                    return;
                }

                // 如果失败次数超过限制，按时间判断：20秒内不重试，超过20秒后重置计数并重试
                if (heatbeat_send_fail_count >= MAX_SEND_FAIL_COUNT)
                {
                    // Same backoff as the status path, measured from `last_send_heatbeat_time`.
                    double timeSinceLastFail = (DateTime.Now - last_send_heatbeat_time).TotalSeconds;
                    if (timeSinceLastFail < SEND_RETRY_INTERVAL_SECONDS)
                    {
                        // 20秒内失败次数过多，等待20秒
                        return;
                    }
                    // 超过20秒，重置失败计数并重试
                    heatbeat_send_fail_count = 0;
                }

                // 标记正在发送
                is_sending_heatbeat = true;
                // The cached bytes are captured under the lock before the await.
                shouldSend = true;
                dataToSend = bytes_report_heatbeat;
            }

            // 在 lock 外执行异步发送
            if (shouldSend && dataToSend != null)
            {
                // Waits for any status send to finish first.
                await semaphore_send_all.WaitAsync();
                try
                {
                    // 双重检查发送器对象
                    System.Net.WebSockets.ClientWebSocket currentClient;
                    try
                    {
                        // The connection is rechecked after the wait. Only the in-flight flag is
                        // cleared, and the heartbeat stays pending.
                        currentClient = client;
                        if (currentClient == null || currentClient.State != System.Net.WebSockets.WebSocketState.Open)
                        {
                            lock (lock_send_heatbeat)
                            {
                                is_sending_heatbeat = false;
                            }
                            return;
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        lock (lock_send_heatbeat)
                        {
                            is_sending_heatbeat = false;
                        }
                        return;
                    }

                    // 发送数据，超时3秒
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                    {
                        // Three-second limit on a single complete text message.
                        await currentClient.SendAsync(
                            new ArraySegment<byte>(dataToSend),
                            System.Net.WebSockets.WebSocketMessageType.Text,
                            true,
                            cts.Token);
                        
                        // 发送成功
                        lock (lock_send_heatbeat)
                        {
                            // Success clears the pending state. Unlike the status path, a success
                            // is not logged.
                            need_report_heatbeat = false;
                            heatbeat_send_fail_count = 0; // 重置失败计数
                            last_send_heatbeat_time = DateTime.Now;
                            is_sending_heatbeat = false;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // 超时
                    lock (lock_send_heatbeat)
                    {
                        // A timeout counts as a failure for the backoff but is not logged.
                        heatbeat_send_fail_count++;
                        last_send_heatbeat_time = DateTime.Now;
                        is_sending_heatbeat = false;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // WebSocket 对象已释放
                    lock (lock_send_heatbeat)
                    {
                        Loger.error("TrySendHeatbeatImmediately: WebSocket 对象已释放");
                        heatbeat_send_fail_count++;
                        last_send_heatbeat_time = DateTime.Now;
                        is_sending_heatbeat = false;
                    }
                }
                catch (Exception sendEx)
                {
                    // 其他异常
                    lock (lock_send_heatbeat)
                    {
                        Loger.error($"TrySendHeatbeatImmediately: 发送心跳异常 - {sendEx}");
                        heatbeat_send_fail_count++;
                        last_send_heatbeat_time = DateTime.Now;
                        is_sending_heatbeat = false;
                    }
                }
                finally
                {
                    // Released on every path so the other sender can proceed.
                    semaphore_send_all.Release();
                }
            }
        }

        #region ==================常量==================
        /// <summary>
        /// Reads `plat-domain` from the application settings and trims it on first access. A blank
        /// result is not cached as a value, so the setting is read again on each access until it is
        /// non-blank.
        /// </summary>
        protected static string url_domain
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_url_domain))
                {
                    _url_domain = StaticTool.ValStr(System.Configuration.ConfigurationManager.AppSettings["plat-domain"]).Trim();
                }
                return _url_domain;
            }
        }
        #endregion
    }
}
