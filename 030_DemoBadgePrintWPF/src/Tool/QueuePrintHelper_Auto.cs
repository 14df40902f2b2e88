/*
 * Runs the automatic badge-printing pipeline. Each task moves up a status ladder driven by polling
 * loops started in Service_Init: one composes waiting tasks onto badge locations (0 → 0.1 → 0.2),
 * one uploads the composite (0.2 → 0.3 → 0.4), and one sends an order to the printer client (0.4 →
 * 0.5). Printer callbacks in Instance_OnTaskStatusChanged then lift tasks to 0.6 and on to the
 * status the printer reports, and 3 is treated as final. The task list is read and replaced
 * through QueuePrintHelper. Every change is queued by guid in uid_item_dict and written to the
 * database in batches by a fourth loop. All loops work only while both service_going and the
 * static service_enable are true, and events pass the current print item and messages to the UI.
 */
using Demo.BadgePrint.WPF.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Demo.BadgePrint.WPF.Tool
{
    public class QueuePrintHelper_Auto
    {
        /// <summary>
        /// Each read while _instance is null reloads settings and sets the manual and automatic
        /// service_enable flags opposite to each other from ModeAuto. The instance is created,
        /// initialised and started only when ModeAuto and EnableUV are both on. Otherwise null is
        /// returned and the next read repeats the whole check, so callers must handle null.
        /// Example: ModeAuto true with EnableUV false sets the automatic flag to true but still
        /// returns null.
        /// </summary>
        public static QueuePrintHelper_Auto instance
        {
            get
            {
                if (_instance == null)
                {

                    var appsettings = AppSettingsManager.get_instance("");

                    appsettings.ResetSettings();

                    var _mainWindowSettings = appsettings.GetMainWindowSettings();

                    if (_mainWindowSettings.ModeAuto)
                    {
                        QueuePrintHelper_Manual.service_enable = false;

                        QueuePrintHelper_Auto.service_enable = true;
                    }
                    else
                    {
                        QueuePrintHelper_Manual.service_enable = true;

                        QueuePrintHelper_Auto.service_enable = false;
                    }


                    if (_mainWindowSettings.ModeAuto && _mainWindowSettings.EnableUV)
                    {
                        _instance = new QueuePrintHelper_Auto();

                        // Service_Init must come before Service_StartAll. It loads the tasks,
                        // subscribes to printer callbacks and starts the loops that StartAll then
                        // lets do work.
                        _instance.Service_Init();

                        _instance.Service_StartAll();
                    }
                }

            
                return _instance;
            }
        }

        /// <summary>
        /// 事件通知..状态改变..主线程中改变，所以界面会跟随刷新
        /// </summary>
        public event Action<float, string> ActionWhenStateChange;//参数：状态标识..状态信息
        /// <summary>
        /// 事件通知..打印任务改变..主线程中改变，所以界面会跟随刷新
        /// </summary>
        public event Action<ImportPrtTaskInfo, string> ActionWhenPrintItemChange;
        /// <summary>
        /// 事件通知..消息通知...主线程中改变，所以界面会跟随刷新
        /// </summary>
        public event Action<string> ActionWhenMsgInfo;
        /// <summary>
        /// 事件通知..消息通知...主线程中改变，所以界面会跟随刷新
        /// </summary>
        public event Action<string> ActionWhenMsgError;

        /// <summary>
        /// These are static so the UI can subscribe before any instance exists. In this class only
        /// ActionServiceCheck_Conn is raised, and it carries the code that is also stored in
        /// LastServiceCheckResult.
        /// </summary>
        public static Action<int, string> ActionServiceCheck_Conn;
        public static Action<int, string> ActionServiceCheck_Heartbeat;//后面用来检查状态用的
        public static Action<int, string> ActionServiceCheck_Printer;
        public static Action<int, string> ActionServiceCheck_Ink;
        /// <summary>
        /// Brings the printer connection in line with the current settings. With UV and auto mode
        /// on, it restarts the loops, drops any connection and reconnects to PrintIP:PrintPort,
        /// reporting 0 on success and 1 on failure. With either off and an instance present, it
        /// stops the loops, disconnects and reports 2. Any exception, including int.Parse on a
        /// non-numeric PrintPort, is reported as 1.
        /// </summary>
        public static async Task CheckService()
        {
            try
            {
                var appsettings = AppSettingsManager.Instance;

                var mainWindowSettings = appsettings.GetMainWindowSettings();

                if (mainWindowSettings.EnableUV && mainWindowSettings.ModeAuto)
                { 
                    // Reading instance here can build and start the service if none exists yet.
                    // Service_StartAll then runs again either way, which also raises the "started"
                    // print-item event.
                    instance.Service_StartAll();

                    PrinterClientManager manager = PrinterClientManager.Instance;

                    // Disconnecting first makes every check open a fresh connection, so a changed
                    // IP or port from settings is used.
                    manager.Disconnect();

                    {
                        var ip = appsettings.Settings.MainWindow.PrintIP;
                        var port = appsettings.Settings.MainWindow.PrintPort;

                        bool ok = await manager.ConnectAsync(ip, int.Parse(port));

                        if (!ok || !manager.IsConnected)
                        {
                            LastServiceCheckResult = 1;

                            ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("连接uv服务失败：{0}：{1}", manager.ServerIp, manager.ServerPort));

                            LogerUv.error("连接uv服务失败：" + manager.ServerIp + "：" + manager.ServerPort);
                        }
                        else
                        {
                            LastServiceCheckResult = 0;

                            ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("连接uv服务成功：{0}：{1}", manager.ServerIp, manager.ServerPort));

                            LogerUv.info("连接uv服务成功：" + manager.ServerIp + "：" + manager.ServerPort);
                        }

                    }
                }
                else
                {
                    // This read of instance may also try to build it. With auto mode or UV off the
                    // getter returns null, so nothing is stopped and nothing is reported.
                    if (instance != null)
                    {
                        instance.Service_StopAll();

                        PrinterClientManager manager = PrinterClientManager.Instance;

                        manager.Disconnect();

                        LastServiceCheckResult = 2;

                        ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("UV服务已停用：{0}：{1}", manager.ServerIp, manager.ServerPort));
                    }
                }

            }
            catch (Exception ex)
            {
                LastServiceCheckResult = 1;

                ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("uv服务检测发生了异常：{0}", ex.Message));

                LogerUv.error(string.Format("连接异常: {0}", ex.Message));
            }
        }
        /// <summary>
        /// Shared gate read by all four loops and by the printer callback. The instance getter,
        /// Service_StartAll, Service_StopAll and CheckService change it.
        /// </summary>
        public static bool service_enable = false;
        /// <summary>
        /// Per-instance gate. A loop does work only while both this and service_enable are true.
        /// </summary>
        private bool service_going = false;
        /// <summary>
        /// Pending database writes keyed by task guid. Queuing the same guid twice keeps only the
        /// last object, so one flush writes each task once. Every access goes through
        /// update_device_data_locker, apart from the flush loop's quick Any() check.
        /// </summary>
        private Dictionary<string, ImportPrtTaskInfo> uid_item_dict = new Dictionary<string, ImportPrtTaskInfo>();
        private object update_device_data_locker = new object();

        public static bool enable_target_hole = false;

        private static QueuePrintHelper_Auto _instance = null;

        /// <summary>
        /// Cached settings the merge loop reads badge locations from. Only Service_Init and
        /// Refresh_Config assign it.
        /// </summary>
        private static MainWindowSettings mainWindowSettings = null;

        /// <summary>
        /// Round-robin cursor into the enabled locations, kept across passes. Starting at -1 makes
        /// the first automatic task land on index 0.
        /// </summary>
        private static int global_queue_loc_idx = -1;

        /// <summary>
        /// Outcome of the last connection check: -1 before any check, 0 connected, 1 failed or
        /// threw, 2 service turned off.
        /// </summary>
        private static int LastServiceCheckResult = -1;

        //--针对界面显示用的
        public ImportPrtTaskInfo curr_print_item = null;


        /// <summary>
        /// Clears both gates. The loops keep running but only sleep about 2.5 s per pass until
        /// started again. The null item in the event tells the UI no item is current.
        /// </summary>
        public void Service_StopAll()
        {
            service_going = false;

            QueuePrintHelper_Auto.service_enable = false;

            ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("自动服务已暂停"));
        }
        public void Service_StartAll()
        {
            service_going = true;

            QueuePrintHelper_Auto.service_enable = true;

            ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("自动服务已启动"));
        }
        /// <summary>
        /// Call this after settings change. The merge loop reads badge locations only from the
        /// cached mainWindowSettings, so new locations are not seen until then.
        /// </summary>
        public static void Refresh_Config()
        {
            var appsettings = AppSettingsManager.Instance;

            mainWindowSettings = appsettings.GetMainWindowSettings();
        }
        /// <summary>
        /// Each call starts another set of four background loops, while the callback handler is
        /// removed before being added so it stays registered once.
        /// </summary>
        public void Service_Init()
        {


            // Keeps the new loops idle until Service_StartAll sets this back to true.
            service_going = false;

            DataSaveHelper.check_database();

            string msgError = "";

            curr_import_prt_lst = DataSaveHelper.LoadData(out msgError);

            List<ImportPrtTaskInfo> tobesave = new List<ImportPrtTaskInfo>();

            int changed1 = 0, changed2 = 0, changed3 = 0;

            // Puts back states left by an interrupted run. A task caught mid-merge (0.1) returns
            // to waiting (0), and one caught mid-upload (0.3) returns to merged (0.2). A task at 1
            // whose composite is no longer a valid image goes to 0 with its order id cleared, so
            // it is composed and sent again.
            foreach (var itemtmp in curr_import_prt_lst)
            {
                if (itemtmp.status == 0.1f)
                {
                    itemtmp.status = 0f;

                    tobesave.Add(itemtmp);

                    changed1++;
                }
                else if (itemtmp.status == 1f)
                {
                    if (ImgHelperB.IsFileValidImg(itemtmp.imgpath_prt) != ImgErrorType.Valid)
                    {
                        itemtmp.status = 0f;
                        itemtmp.device_order_id = "";

                        tobesave.Add(itemtmp);

                        changed2++;
                    }
                }
                else if (itemtmp.status == 0.3f)
                {
                    itemtmp.status = 0.2f;

                    tobesave.Add(itemtmp);

                    changed3++;
                }
                else { 
                
                }
            }

            if (tobesave.Count > 0)
            { 
                
            
            }

            // The restored tasks are only queued here. The flush loop writes them once the service
            // has been started.
            update_device_data(tobesave);

            if (curr_import_prt_lst != null)
            {
                for (int i = 0; i < curr_import_prt_lst.Count; i++)
                {
                    // Numbers rows in reverse order. With 5 tasks, index 0 shows "5" and index 4
                    // shows "1".
                    curr_import_prt_lst[i].shownumber = (curr_import_prt_lst.Count - i).ToString();

                    curr_import_prt_lst[i].EnableAutoSave = true;
                }
            }

            var appsettings = AppSettingsManager.Instance;

            mainWindowSettings = appsettings.GetMainWindowSettings();

            // Removing before adding keeps a single subscription if Service_Init runs more than
            // once.
            PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
            PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;


            //处理主孔位的
            Task.Run(async () =>
            {
                // Like the other three loops, this polls every 500 ms and waits a further 2 s
                // while either gate is closed. It logs any exception and carries on, so one bad
                // pass does not end the loop.
                while (true)
                {
                    await Task.Delay(500);

                    if (!service_going || !service_enable)
                    {
                        await Task.Delay(2000);

                        continue;
                    }

                    try
                    {
                        await queue_to_device_local_mergeAsync();
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            });

            //处理上传的
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);

                    if (!service_going || !service_enable)
                    {
                        await Task.Delay(2000);

                        continue;
                    }

                    try
                    {
                        await queue_to_device_local_upload();
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex.Message ?? "");
                    }
                }
            });

            //发送到打印机
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);

                    if (!service_going || !service_enable)
                    {
                        await Task.Delay(2000);

                        continue;
                    }

                    try
                    {
                        await queue_to_device();
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            });

            //把内存中的数据更新到数据库
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);

                    if (!service_going || !service_enable)
                    {
                        await Task.Delay(2000);

                        continue;
                    }

                    try
                    {

                        // Pending writes are taken out and cleared under the lock, then written
                        // outside it, so update_device_data callers never wait on the database. If
                        // UpdateMany fails, the batch is put back under the lock to be written on
                        // a later pass.
                        if (uid_item_dict.Any())
                        {
                            List<ImportPrtTaskInfo> lst = null;
                            lock (update_device_data_locker)
                            {
                                lst = uid_item_dict.Values.ToList();

                                uid_item_dict.Clear();
                            }

                            string msg = "";

                            bool ok = DataSaveHelper.UpdateMany(lst, out msg);
                            
                            if ( !ok )
                            {
                                lock (update_device_data_locker)
                                {
                                    foreach (var item in lst)
                                    {
                                        uid_item_dict[item.guid] = item;
                                    }
                                }

                                LogerUv.error("更新失败：" + JsonConvert.SerializeObject(lst) + ": " + msg);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            });
        }



        /// <summary>
        /// 手动将指定GUID的任务标记为"已打印完成"并同步到打印机端
        /// </summary>
        /// <param name="guid">任务GUID</param>
        /// <returns>操作是否成功</returns>
        public bool MarkTaskAsCompleted(string guid)
        {
            try
            {
                // 找到任务
                var task = curr_import_prt_lst.FirstOrDefault(a => a.guid == guid);
                // An unknown guid is logged and gives false, and nothing is queued.
                if (task == null)
                {
                    LogerUv.error($"手动标记失败：找不到任务 {guid}");
                    return false;
                }

                float oldStatus = task.status;
                string oldUiStatus = task.ui_status;

                // 【关键修改】：收集所有相关联、需要一起修改状态的任务（处理拆分分组）
                List<ImportPrtTaskInfo> tasksToUpdate = new List<ImportPrtTaskInfo>();

                // Tasks sent together share device_order_id, and tasks built from one composite
                // share imgpath_prt. The whole group is marked so no member stays behind in an
                // earlier state. When the task has neither value, only the task itself is marked.
                if (!string.IsNullOrWhiteSpace(task.device_order_id))
                {
                    // 有打印机平台订单号：查出来同订单号的所有任务（不论当前是否已完成，全部刷成物理完成状态）
                    tasksToUpdate = curr_import_prt_lst.Where(a => a.device_order_id == task.device_order_id && !string.IsNullOrWhiteSpace(a.device_order_id)).ToList();
                }
                else if (!string.IsNullOrWhiteSpace(task.imgpath_prt))
                {
                    // 同订单图片路径：查出来共用同一张拼图图片的所有任务
                    tasksToUpdate = curr_import_prt_lst.Where(a => a.imgpath_prt == task.imgpath_prt && !string.IsNullOrWhiteSpace(a.imgpath_prt)).ToList();
                }
                else
                {
                    tasksToUpdate.Add(task);
                }

                var changedTasks = new List<ImportPrtTaskInfo>();
                foreach (var item in tasksToUpdate)
                {
                    // 如果状态已经是完成或失败的，跳过
                    if (item.status == 2f || item.status == 3f)
                    {
                        continue;
                    }

                    // device_status is set to "2" along with status 2, so a later printer callback
                    // reporting "2" finds no difference for these tasks. Tasks already at 2 or 3
                    // are skipped. If the whole group is already final, the method logs and
                    // returns false.
                    item.status = 2f;
                    item.device_status = "2";
                    item.remark = "手动标记为打印完成";
                    changedTasks.Add(item);
                }

                if (changedTasks.Count > 0)
                {
                    // 入队持久化
                    update_device_data(changedTasks);

                    string loopGuids = string.Join(", ", changedTasks.Select(a => a.guid));
                    LogerUv.info($"手动标记 {changedTasks.Count} 个任务为打印完成：[{loopGuids}]，原状态：{oldUiStatus}({oldStatus})");

                    ActionWhenMsgInfo?.Invoke(UiTransExt.trans_fmt("已标记 {0} 个任务为打印完成", changedTasks.Count));
                    return true;
                }

                LogerUv.error($"任务 {guid} 无需标记（当前状态：{oldUiStatus}）");
                return false;
            }
            catch (Exception ex)
            {
                LogerUv.error($"手动标记任务 {guid} 为打印完成失败：{ex.Message}{ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// Marks every task 3, asks the printer to cancel those that were at 0.6, deletes every
        /// task row by guid and empties the routing layer. Returns true on every path, including a
        /// null or empty list.
        /// </summary>
        public bool clear_data()
        {
            LogerUv.info("[QueuePrintHelper_Auto.clear_data] 开始清空所有数据");
            var lst = this.curr_import_prt_lst;
            if (lst == null)
                return true;

            if (lst.Count == 0)
            {
                LogerUv.info("[QueuePrintHelper_Auto.clear_data] 队列为空，无需清空");
                return true;
            }

            LogerUv.info($"[QueuePrintHelper_Auto.clear_data] 准备清空 {lst.Count} 个任务");

            //准备一个统一保存接口的队列
            List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();

            foreach (var iminfo in lst)
            {
                // This must be read before the status is overwritten with 3 on the next line.
                bool PrintingToCancel = 0.6f == iminfo.status;

                iminfo.status = 3f;

                lst_to_save.Add(iminfo);

                if (PrintingToCancel)
                {
                    // Each cancel runs in the background and is not awaited, so clear_data returns
                    // before the printer answers. The outcome arrives through ActionWhenMsgInfo or
                    // ActionWhenMsgError.
                    System.Threading.Tasks.Task.Run(new Action(async () =>
                    {
                        try
                        {
                            var manager = PrinterClientManager.Instance;

                            bool ok = await manager.CancelPrintTaskAsync(iminfo.device_task_id);

                            if (ok)
                            {
                                ActionWhenMsgInfo?.Invoke(UiTransExt.trans_fmt("成功发送了取消命令：{0}", iminfo.device_task_id));
                            }
                            else
                            {
                                ActionWhenMsgError?.Invoke(UiTransExt.trans_fmt("发送取消命令失败：{0}", iminfo.device_task_id));
                            }
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error(ex);

                            ActionWhenMsgError?.Invoke(UiTransExt.trans_fmt("发送取消命令失败：{0}", iminfo.device_task_id));
                        }
                    }));
                }
            }

            update_device_data(lst_to_save);

            //删除
            foreach (var nv in lst.ToList())
            {
                {
                    DataSaveHelper.DeleteOne(nv.guid, out string msgd1);
                }
            }

            // 同步清理路由层
            QueuePrintHelper.ClearTasks();

            LogerUv.info("[QueuePrintHelper_Auto.clear_data] 数据清空完成");

            return true;
        }
        // 对上游开放的接口，这是更新接口..自行攒满后再保存到数据库
        //线程会轮询更新到数据库里去的
        
        public bool update_device_data(List<ImportPrtTaskInfo> infos)
        {
            if (infos == null || infos.Count == 0)
                return true;

            LogerUv.info($"[QueuePrintHelper_Auto.update_device_data] 更新 {infos.Count} 个任务数据到待保存队列");
            
            lock (update_device_data_locker)
            {
                foreach (var info in infos)
                {
                    uid_item_dict[info.guid] = info;
                }
            }
            
            return true;
        }
         
        /// <summary>
        /// Single-task form of the list overload. A null task is ignored.
        /// </summary>
        public bool update_device_data(ImportPrtTaskInfo info)
        {
            if (info == null)
                return true;

            LogerUv.info($"[QueuePrintHelper_Auto.update_device_data] 更新任务数据到待保存队列 - GUID: {info.guid}, 状态: {info.status}");
            
            lock (update_device_data_locker)
            {
                uid_item_dict[info.guid] = info;
            }
            
            return true;
        }

        /// <summary>
        /// Inserts straight into the database without going through the pending queue. On failure
        /// it logs the task as JSON.
        /// </summary>
        private bool add_device_data(ImportPrtTaskInfo info)
        {
            string msg = "";
            bool ok = DataSaveHelper.InsertOne(info, out msg);
            if (!ok)
            {
                LogerUv.error("新增失败：" + JsonConvert.SerializeObject(info) + ": " + msg);
            }

            return ok;
        }

        /// <summary>
        /// Deletes one row by guid and logs the guid with the message on failure.
        /// </summary>
        private bool delete_device_data(string guid)
        {
            string msg = "";
            bool ok = DataSaveHelper.DeleteOne(guid, out msg);
            if (!ok)
            {
                LogerUv.error("删除失败: " + guid + "：" + msg);
            }

            return ok;
        }



        /// <summary>
        /// Handles a printer callback in three passes, in this order. First, any callback with an
        /// order id lifts that order's tasks to 0.6. Next, event 03 copies the reported status.
        /// Last, event 02 applies a cancel. Because the first pass also runs for 03 and 02, a task
        /// still below 0.6 is lifted to 0.6 before its new status is applied.
        /// </summary>
        private void Instance_OnTaskStatusChanged(object sender, PrintTaskStatusCallback e)
        {
            // Callbacks are dropped entirely while the automatic service is off.
            if (!service_enable)
                return;

            // 【透明化】：记录打印机状态回调
            LogerUv.info($"[QueuePrintHelper_Auto.Instance_OnTaskStatusChanged] 收到打印机状态回调 - 事件: {e.@event}, 订单ID: {e.order_id}, 任务ID: {e.task_id}, 状态: {e.status}, 消息: {e.msg}");
            LogerUv.info($"[TRACE-MIX][AUTO][CallbackIn] event={e.@event}, order={e.order_id}, task={e.task_id}, status={e.status}, msg={e.msg}"); 

            //所有在处理中的任务
            var lst_ready_todo = curr_import_prt_lst.Where(a => a.status >= 0.4f).ToList();

            // Some callbacks carry only a task id. The order id is then taken from the task with
            // that device_task_id, so the order-based matching below still works. For example,
            // task_id "T1" with no order id takes the order of the task whose device_task_id is
            // "T1".
            if (string.IsNullOrWhiteSpace(e.order_id) && !string.IsNullOrWhiteSpace(e.task_id) && curr_import_prt_lst != null)
            {
                var tmpinfo = curr_import_prt_lst.FirstOrDefault(a => a.device_task_id == e.task_id);

                if (tmpinfo != null)
                    e.order_id = tmpinfo.device_order_id;
            }

            LogerUv.info("[QueuePrintHelper_Auto.Instance_OnTaskStatusChanged] 处理事件：订单创建响应");
            
            bool hasOrderAndTaskId = e != null && !string.IsNullOrWhiteSpace(e.order_id);
            if (hasOrderAndTaskId)
            {
                var changedTasks = new List<ImportPrtTaskInfo>();
                bool hasChanged = false;
                
                var lstloop = curr_import_prt_lst.Where(a => a.device_order_id == e.order_id && !string.IsNullOrWhiteSpace(a.device_order_id)).ToList();
                
                LogerUv.info($"[TRACE-MIX][AUTO][CreateEventMatch] event={e.@event}, order={e.order_id}, matchCount={lstloop.Count}, guids=[{string.Join(", ", lstloop.Select(a=>a.guid))}]");
                foreach (var item in lstloop)
                {
                    if (item.status == 3f)//已经是不可逆转的..
                        continue;

                    // Only tasks below 0.6 are lifted, so a repeated callback never pulls a later
                    // state back. For event 03, device_status is left alone here. That way the
                    // status pass below still sees a difference and applies the reported status.
                    if (item.status < 0.6f)//还没有到完成状态..取消也算完成状态的
                    {
                        item.device_task_id = e.task_id;
                        if (e.@event != "03") item.device_status = e.status;
                        item.remark = "订单已创建";
                        item.status = 0.6F;
                        hasChanged = true;
                        changedTasks.Add(item);
                    }
                }
                
                if (hasChanged)
                {
                    string msg = UiTransExt.trans_fmt("收到了打印机的反馈：打印任务已创建成功！\r\n任务编号：{0}\r\n订单编号：{1}\r\n更新了 {2} 个任务状态", e.task_id, e.order_id, changedTasks.Count);
                    ActionWhenMsgInfo?.Invoke(msg);
                    LogerUv.info(msg);
                }
                
                // 合并后如果没有变化则传空列表，避免无意义插入
                var distinctChanged = changedTasks.Distinct().ToList();
                update_device_data(distinctChanged);

            } 
            
            
            
            
            // 处理状态变化事件（事件码03）
            bool isStatusChanged = e.@event == "03";
            if (isStatusChanged)
            {
                LogerUv.info("[QueuePrintHelper_Auto.Instance_OnTaskStatusChanged] 处理事件：打印状态变化");
                bool hasOrderAndTask = e != null && !string.IsNullOrWhiteSpace(e.order_id);
                if (hasOrderAndTask)
                {
                    var changedTasks = new List<ImportPrtTaskInfo>();
                    bool hasChanged = false;
                    // A callback with status "3" and both ids "0" is not tied to one order. Each
                    // task taken above that is exactly at 0.6 and has a different device_status
                    // gets the parsed status, here 3f.
                    if (e.status == "3" /*打印完成*/ && e.task_id == "0" && e.order_id == "0")
                    {
                        foreach (var item in lst_ready_todo)//本次处理的任务列表为所有已经下达命令给打印机的任务
                        {
                            if (item.status == 3f)//已经是不可逆转的..
                                continue;

                            if (item.status == 0.6F)
                            {
                                if (item.device_status != e.status)
                                {
                                    item.remark = e.msg;
                                    item.device_status = e.status;
                                    item.status = float.Parse(e.status);
                                    hasChanged = true;
                                    changedTasks.Add(item);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Tasks at 1 whose order id differs from the reported order are moved to 2
                        // when the printer reports status 1 or 2.
                        var lstnook = curr_import_prt_lst.Where(a => a.status == 1 && a.device_order_id != e.order_id && (e.status == "1" || e.status == "2")).ToList();

                        foreach (var item in lstnook)
                        {
                            item.status = 2;
                            update_device_data(item);
                        }

                        // For a specific order, each non-final task of that order whose
                        // device_status differs takes the reported code as its float status. For
                        // example, "2" gives 2f and "1" gives 1f.
                        var lstloop = curr_import_prt_lst.Where(a => a.device_order_id == e.order_id && !string.IsNullOrWhiteSpace(a.device_order_id)).ToList();

                        foreach (var item in lstloop)
                        {
                            if (item.status == 3f)//已经是不可逆转的..
                                continue;

                            if (item.device_status != e.status)//1无墨  2打印完成
                            {
                                item.remark = e.msg;
                                item.device_status = e.status;
                                item.status = float.Parse(e.status);
                                hasChanged = true;
                                changedTasks.Add(item);
                            }
                        }

                    }

                    if (hasChanged)
                    {
                        string msg = UiTransExt.trans_fmt("收到了打印机的反馈：打印状态变化：{0}，订单编号：{1}，更新了 {2} 个任务状态", e.status, e.order_id, changedTasks.Count);
                        ActionWhenMsgInfo?.Invoke(msg);
                        LogerUv.info(msg);

                        // Only statuses 1 and 2 are reported upstream, once per distinct task.
                        // ReportAsync is not awaited, so reporting runs alongside the rest of the
                        // handler.
                        if (e.status == "1" || e.status == "2")
                        {
                            int reportStatus = int.Parse(e.status);
                            LogerUv.info($"[TRACE-MIX][AUTO][ReportBatch] event={e.@event}, order={e.order_id}, status={reportStatus}, reportCount={changedTasks.Distinct().Count()}, reportGuids=[{string.Join(", ", changedTasks.Distinct().Select(a=>a.guid))}]");
                            foreach (var item in changedTasks.Distinct())
                            {
                                PrintRecordReporter.ReportAsync(item, reportStatus);
                            }
                        }
                    }

                    // Distinct keeps a task matched more than once from being queued twice in the
                    // same call.
                    update_device_data(changedTasks.Distinct().ToList());
                    
                }

            }

            // 处理取消事件（事件码02）
            bool isTaskCancelled = e.@event == "02";
            if (isTaskCancelled)
            {
                LogerUv.info("[QueuePrintHelper_Auto.Instance_OnTaskStatusChanged] 处理事件：取消打印");
                bool hasTask = e != null;
                if (hasTask)
                {

                    var changedTasks = new List<ImportPrtTaskInfo>();
                    bool hasChanged = false;

                    
                    if (!string.IsNullOrWhiteSpace(e.task_id))
                    {
                        var lstItems = curr_import_prt_lst.Where(a => a.device_task_id == e.task_id && !string.IsNullOrWhiteSpace(a.device_task_id)).ToList();

                        foreach (var item in lstItems)
                        {
                            if (item.status == 3f)//已经是不可逆转的..
                                continue;

                            // A cancel applies only when the callback's code is "0" and its status
                            // is "3". Tasks are matched by device_task_id, and tasks already at 3
                            // are left alone.
                            if (e.code == "0" && e.status == "3")
                            {
                                item.device_status = e.status;
                                item.status = 3;
                                item.remark = e.msg;
                                hasChanged = true;
                                changedTasks.Add(item);
                            }
                        }
                    }
                    
                    if (hasChanged)
                    {
                        string msg = UiTransExt.trans_fmt("收到了打印机的反馈：取消打印成功，任务编号：{0}，更新了 {1} 个任务状态", e.task_id, changedTasks.Count);
                        ActionWhenMsgInfo?.Invoke(msg);
                        LogerUv.info(msg);
                    }

                    update_device_data(changedTasks.Distinct().ToList());
                }


            }


        }



        // #################################################################################################
        // #################################################################################################
        // #################################################################################################
        // #################################################################################################


        private async Task queue_to_device_local_mergeAsync()
        {
            // With no enabled location, an error is raised and the pass waits 3 s. The message
            // therefore repeats about every 3.5 s until the cached settings gain an enabled
            // location.
            if (mainWindowSettings.BadgeLocations == null || mainWindowSettings.BadgeLocations.Count(a => a.IsEnabled) == 0)
            {
                ActionWhenMsgError?.Invoke(UiTransExt.trans("打印设置中未检测到任何有效孔位！"));

                await Task.Delay(3000);

                return;
            }

            var enable_locs = mainWindowSettings.BadgeLocations.Where(a => a.IsEnabled).ToList();

            var _mainList = this.curr_import_prt_lst;

            // One list is taken so the count, the check and the filter below all see the same
            // tasks. Status 0 means waiting to be composed.
            var time_safe_lst = _mainList.ToList();

            int waiting_count = time_safe_lst.Count(a => a.status == 0);

            if (!time_safe_lst.Any(a => a.status == 0))
            {
                await Task.Delay(1000);

                return;
            }


            bool need_merge = true;

            if (!need_merge)
            {
                await Task.Delay(1000); return;
            }


            var lst_todo = time_safe_lst.Where(a => a.status == 0).ToList();

            // Tasks are composed from the last list entry toward the first.
            lst_todo.Reverse();

            bool mergeSuccess = false;

            try
            {
                //本来要改成进程的，但是还是行性一点比较好，先这样也可以吧，如果有超载再说

                List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();

                // Every waiting task is set to 0.1 and queued before any image work. This stops a
                // later pass from picking the same tasks while this one is still composing.
                foreach (var lstitemszt in lst_todo)
                {
                    lstitemszt.imgpath_prt = "";
                    lstitemszt.status = 0.1f;
                    lst_to_save.Add(lstitemszt);
                }

                update_device_data(lst_to_save);

                foreach (var itemtodo in lst_todo)
                {
                    // 1. 获取原始图片路径
                    string img_path_to_print = itemtodo.imgpath;

                    // 2. 选择孔位：未指定孔位时轮流使用已启用的孔位
                    bool enable_auto_loc = string.IsNullOrWhiteSpace(itemtodo.target_holeid);
                    BadgeLocationSettings locinfo;

                    if (enable_auto_loc)
                    {
                        global_queue_loc_idx++;

                        // With three enabled locations the cursor runs -1→0, then 1, 2, and 3
                        // wraps to 0. The second check handles a cursor left at -1 by a failed
                        // merge.
                        if (!(global_queue_loc_idx < enable_locs.Count)) global_queue_loc_idx = 0;
                        if (global_queue_loc_idx < 0) global_queue_loc_idx = 0;

                        locinfo = enable_locs[global_queue_loc_idx];
                    }
                    else
                    {
                        // A task with a target_holeid uses that location only if it is among the
                        // enabled ones. Otherwise it is logged and skipped.
                        locinfo = enable_locs.FirstOrDefault(a => a.id == itemtodo.target_holeid);
                    }

                    if (locinfo == null)
                    {
                        LogerUv.error("未找到用户选定的孔：" + itemtodo.target_holeid);

                        
                        continue;
                    }


                    // 3. 生成合批文件
                    string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + @"cache-pho\" + DateTime.Now.ToString("yyyyMMdd") + @"\merge-device\[channel-" + locinfo.CurrentHD + "]" + Guid.NewGuid().ToString() + ".png";
                    StaticToolUv.CheckDirUv(imgfilerst);

                    string msg = "";
                
                    // Success needs both MakePrintFile_FromSavedConfig to return true and the
                    // written file to check as a valid image.
                    bool ok = Prt_Common_Auto.MakePrintFile_FromSavedConfig(img_path_to_print, locinfo, imgfilerst, out msg) && ImgHelperB.IsFileValidImg(imgfilerst) == ImgErrorType.Valid;

                    if (!ok)
                    {
                        // On a failed merge the cursor steps back, so the next automatic task gets
                        // the same slot, and the task goes back to 0 to be merged again next pass.
                        if (enable_auto_loc) global_queue_loc_idx--;
                        if (itemtodo.status == 0.1f) { itemtodo.status = 0f; update_device_data(new List<ImportPrtTaskInfo> { itemtodo }); }
                        continue;
                    }

                    // 模拟延迟测试：如果存在 simu_delay.txt 文件，则延迟1秒
                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "simu_delay.txt"))
                    {
                        Thread.Sleep(1000);
                    }

                    lst_to_save.Clear();

                    var itemmerge = itemtodo;

                    // The task may be cancelled or marked done while its composite was being made.
                    // Such a task is not moved forward.
                    if (itemmerge.status == 3f || itemmerge.status == 2f)
                    {
                        //已经取消的，直接不继续了.
                        continue;
                    }

                    // Status 0.2 hands the task to the upload loop, which waits until merge_time
                    // is at least 1 s old. hd, the location id and the guid are recorded as the
                    // merge result.
                    itemmerge.imgpath_prt = imgfilerst;
                    // 先上传服务器，然后再去设备上打印，所以把状态固定为0.2

                    itemmerge.status = 0.2f;
                    itemmerge.hd = locinfo.CurrentHD;
                    itemmerge.merge_time = DateTime.Now;
                    itemmerge.mergeresult_holeid = locinfo.id;
                    itemmerge.mergeresult_uniquecode = itemmerge.guid;
                    itemmerge.mergeresult_uniqueurl = itemmerge.mergeresult_uniqueurl;
                    lst_to_save.Add(itemmerge);

                    // 4. 保存
                    update_device_data(lst_to_save);

                }

                // Reached only when the loop ends without an exception. Failures of single tasks
                // are handled inside the loop and do not stop this being set.
                mergeSuccess = true;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
            finally
            {
                // Any exception puts the whole batch back to 0 and clears the composite path.
                // Tasks cancelled (3) or marked done (2) in the meantime are left out.
                if (!mergeSuccess)
                {


                    List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                    //变回0
                    foreach (var itemmerge in lst_todo)
                    {
                        if (itemmerge.status == 3f || itemmerge.status == 2f)
                        {
                            //取消了
                            continue;
                        }

                        itemmerge.imgpath_prt = "";
                        itemmerge.status = 0f;
                        lst_to_save.Add(itemmerge);
                    }

                    update_device_data(lst_to_save);
                }
            }

        }



        private async Task queue_to_device_local_upload()
        {
            // Picks merged tasks whose merge_time is at least 1 s old. A task whose composite file
            // is gone goes back to 0 to be composed again, and the list is then rebuilt from the
            // current tasks.
            var time_safe_lst = curr_import_prt_lst.Where(a => a.status == 0.2f && (DateTime.Now - a.merge_time.Value).TotalSeconds >= 1).ToList();

            if (time_safe_lst.Count == 0)
            {
                await Task.Delay(1000); return;
            }


            var lst_todo = time_safe_lst;

            var lst_error = lst_todo.Where(a => !System.IO.File.Exists(a.imgpath_prt)).ToList();

            if (lst_error.Any())
            {
                foreach (var lstitemszt in lst_error)
                {
                    lstitemszt.status = 0f;//搞定成空的就可以
                }

                update_device_data(lst_error);

                time_safe_lst = curr_import_prt_lst.Where(a => a.status == 0.2f && (DateTime.Now - a.merge_time.Value).TotalSeconds >= 1).ToList();

                if (time_safe_lst.Count == 0)
                {
                    await Task.Delay(1000); return;
                }

                lst_todo = time_safe_lst;
            }

            lst_todo.Reverse();

            // Only tasks sharing the first task's composite path are uploaded in this pass, which
            // is normally a single task. Inside the lambda, lst_todo still refers to the reversed
            // list, because the new list is assigned only after ToList finishes.
            lst_todo = lst_todo.Where(a => a.imgpath_prt == lst_todo.First().imgpath_prt).ToList();

            bool mergeSuccess = false;

            try
            {
                //本来要改成进程的，但是还是行性一点比较好，先这样也可以吧，如果有超载再说

                List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();

                foreach (var lstitemszt in lst_todo)
                {
                    // Status 0.3 marks an upload in progress. After a restart, Service_Init turns
                    // a leftover 0.3 back to 0.2.
                    lstitemszt.status = 0.3f;
                    lst_to_save.Add(lstitemszt);
                }

                update_device_data(lst_to_save);

                //5-传到服务器上去

                string imgfilerst = lst_todo.First().imgpath_prt;

                string apimsg = "";
                string imgfilerst_url = "";

                //使用设置中的上传方式（1=七牛云，其他=本地文件服务）
                if (QueuePrintHelper.FileUploadMethold == 1)
                {
                    LogerUv.info("[QueuePrintHelper_Auto.queue_to_device_local_upload] 使用七牛云上传: " + imgfilerst);
                    imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                }
                else
                {
                    LogerUv.info("[QueuePrintHelper_Auto.queue_to_device_local_upload] 使用本地文件服务上传: " + imgfilerst);
                    imgfilerst_url = FileUploadLocal.Upload(imgfilerst, out apimsg);
                }

                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    LogerUv.error($"[QueuePrintHelper_Auto.queue_to_device_local_upload] 上传失败: {apimsg}");

                    // Returning here leaves mergeSuccess false. The finally block then puts the
                    // tasks back to 0.2, and the next pass tries the upload again.
                    return;
                }

                LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device_local_upload] 上传成功，URL: {imgfilerst_url}");

                // 模拟后端高延迟：如果存在 simu_delay.txt 文件，则延迟2秒
                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "simu_delay.txt"))
                {
                    Thread.Sleep(2000);
                }

                lst_to_save.Clear();

                foreach (var itemmerge in lst_todo)
                {
                    if (itemmerge.status == 3f || itemmerge.status == 2f)
                    {
                        //已经取消的，直接不继续了.
                        continue;
                    }
                    itemmerge.upload_time = DateTime.Now;
                    itemmerge.imgpath_url = imgfilerst_url;
                    // Status 0.4 hands the tasks to queue_to_device, which waits until upload_time
                    // is at least 1 s old.
                    itemmerge.status = 0.4f;
                    lst_to_save.Add(itemmerge);
                }

                update_device_data(lst_to_save);

                LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device_local_upload] 上传流程完成，更新了 {lst_to_save.Count} 个任务状态");

                mergeSuccess = true;
            }
            catch (Exception ex)
            {
                LogerUv.error($"[QueuePrintHelper_Auto.queue_to_device_local_upload] 上传过程发生异常: {ex.Message}");
                LogerUv.error(ex);
            }
            finally
            {
                // Any failure, including the blank-URL return, puts non-final tasks back to 0.2 so
                // the composite is uploaded again rather than recomposed.
                if (!mergeSuccess)
                {
                    LogerUv.info("[QueuePrintHelper_Auto.queue_to_device_local_upload] 上传失败，恢复任务状态");
                    
                    List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                    //变回0.2
                    foreach (var itemmerge in lst_todo)
                    {
                        if (itemmerge.status == 3f || itemmerge.status == 2f)
                        {
                            //取消了
                            continue;
                        }

                        itemmerge.status = 0.2f;
                        lst_to_save.Add(itemmerge);
                    }

                    update_device_data(lst_to_save);
                }

            }
        }

        /// <summary>
        /// Each pass first updates the UI's current print item, then lifts stuck 0.5 tasks, then
        /// sends at most one group of uploaded tasks to the printer.
        /// </summary>
        private async Task queue_to_device()
        {
            if (curr_import_prt_lst != null && curr_import_prt_lst.Any())
            {
                //一些界面耗数据操作，如果在处理了任务后执行的话，无法确保界面能正常显示最新信息，故优先处理
                var prtitem = curr_import_prt_lst.FirstOrDefault(a => a.status == 1);

                // The shown task is the first task at status 1. The event fires only when such a
                // task appears, when its device_task_id changes, or when none is left.
                if (prtitem != null && curr_print_item == null)
                {
                    curr_print_item = prtitem;

                    ActionWhenPrintItemChange?.Invoke(prtitem, "");
                }
                else if (prtitem != null && curr_print_item != null && prtitem.device_task_id != curr_print_item.device_task_id)
                {
                    curr_print_item = prtitem;

                    ActionWhenPrintItemChange?.Invoke(prtitem, "");
                }
                else if (prtitem == null && curr_print_item != null)
                {
                    curr_print_item = null;

                    ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("当前队列没有任务！"));
                }

            }
            else
            { 
                if (curr_print_item != null)
                {
                    curr_print_item = null;

                    ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("当前队列没有任务！"));
                }
            }

            // -------------------------------------------------------------
            // 【数据校准】：状态=0.5f 但同订单已有 0.6f 任务的，校正为 0.6f
            // -------------------------------------------------------------
            var lst_to_correct_send = new List<ImportPrtTaskInfo>();
            foreach (var stuck in curr_import_prt_lst.Where(a => a.status == 0.5f).ToList())
            {
                // A 0.5 task whose order already has a 0.6 task is raised to 0.6 so the order's
                // tasks move together. With nothing to raise, the queue call below does nothing.
                bool hasBadgePrinted = curr_import_prt_lst.Any(a => a.status == 0.6f && a.device_order_id == stuck.device_order_id);
                if (hasBadgePrinted)
                {
                    stuck.status = 0.6f;
                    lst_to_correct_send.Add(stuck);
                }
            }
            if (lst_to_correct_send.Count > 0)
            {
                LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 数据校准：修复 {lst_to_correct_send.Count} 个任务状态");
            }
            update_device_data(lst_to_correct_send);

            // 3. 发送到设备
            var time_safe_lst = curr_import_prt_lst.Where(a => a.status == 0.4f && (DateTime.Now - a.upload_time.Value).TotalSeconds >= 1).ToList();

            if (time_safe_lst.Count == 0)
            {
                await Task.Delay(1000); return;
            }

            var lst_todo = time_safe_lst;

            lst_todo.Reverse();

            if (lst_todo == null || lst_todo.Count == 0)
            {
                await Task.Delay(1000); return;
            }
            // Tasks are kept only if they share the first task's composite path, so one printer
            // order always carries a single image.
            lst_todo = lst_todo.Where(a => a.imgpath_prt == lst_todo.First().imgpath_prt).ToList();

            // 【透明化】：记录发送任务信息
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 准备发送到打印机 - 任务数量: {lst_todo.Count}, 图片URL: {lst_todo.First().imgpath_url}");
            LogerUv.info($"[TRACE-MIX][AUTO][QueueGroup] groupBy=imgpath_prt, firstImgPathPrt={lst_todo.First().imgpath_prt}, taskCount={lst_todo.Count}, taskGuids=[{string.Join(", ", lst_todo.Select(a=>a.guid))}], existingOrders=[{string.Join(", ", lst_todo.Select(a=>a.device_order_id))}]");

            // [统一单批核心]：禁止对已有订单号的重复任务发起覆盖式发单，强制跳过
            if (lst_todo.Any(a => !string.IsNullOrWhiteSpace(a.device_order_id) || a.status > 0.4f))
            {
                LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 发现待发送任务中存在已有订单号或更高状态的任务，跳过本次发送。任务列表: [{string.Join(", ", lst_todo.Select(a=>$"{a.guid}(status={a.status},order={a.device_order_id})"))}]");
                await Task.Delay(1000);
                return;
            }

            PrinterClientManager manager = PrinterClientManager.Instance;

            // 【透明化】：记录打印机连接状态
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 检查打印机连接状态 - 服务器: {manager.ServerIp}:{manager.ServerPort}, 已连接: {manager.IsConnected}");

            // Without a printer connection the pass logs, tells the UI, and waits 3 s before
            // returning.
            if (!manager.IsConnected)
            {
                LogerUv.info("[QueuePrintHelper_Auto.queue_to_device] 打印机未连接");
                ActionWhenMsgInfo?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager.ServerIp, manager.ServerPort));
                await Task.Delay(3000);
                return;
            }

            // [生成订单号]：在发送前先生成订单号，避免响应超时导致任务状态不一致
            string newOrderId = Prt_Common_Auto.GetNewOrderId();
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 开始处理订单 {newOrderId}，包含 {lst_todo.Count} 个任务: [{string.Join(", ", lst_todo.Select(a => a.guid))}]");

            // 【先修改状态】：在发送之前设置订单ID并更新状态，确保时序正确
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 设置订单ID: {newOrderId}");
            foreach (var itemttt in lst_todo)
            {
                itemttt.device_order_id = newOrderId;
                itemttt.remark = "正在发送打印命令...";
            }

            // 记录分配订单号给任务的结果
            LogerUv.info($"[TRACE-MIX][AUTO][AssignOrder] assignedOrder={newOrderId}, taskCount={lst_todo.Count}, taskGuids=[{string.Join(", ", lst_todo.Select(a=>a.guid))}]");

            //8-推送到打印机处理队列
            // 提前保存一次，确保orderId被更新
            update_device_data(lst_todo);

            // 【透明化】：记录开始发送到设备的动作
            LogerUv.info("[QueuePrintHelper_Auto.queue_to_device] 调用SendPrintFileToDeviceAsync_ByUrl发送打印命令");

            // .Result blocks until the send outcome is known. Progress messages from the sender go
            // straight to ActionWhenMsgInfo.
            PrintInfo prtInfo = Prt_Common_Auto.SendPrintFileToDeviceAsync_ByUrl(lst_todo.First().imgpath_url, lst_todo.First().target_holeid, (msg2) =>
            {
                ActionWhenMsgInfo?.Invoke(msg2);
                //此方法已经在Task内.所以免去使用Task.Run
            }, newOrderId).Result;

            // On a failed send the order id is cleared and the status reset to 0.4. The next pass
            // then sends the group again under a new order id.
            if (prtInfo == null || !prtInfo.SendCommandOk)
            {
                // 【透明化】：记录发送命令失败
                LogerUv.error($"[QueuePrintHelper_Auto.queue_to_device] 订单 {newOrderId} 发送命令失败");

                // 发送失败，清除订单ID
                foreach (var itemttt in lst_todo)
                {
                    itemttt.device_order_id = "";
                    itemttt.remark = "命令发送失败";
                    itemttt.status = 0.4f;
                }

                ActionWhenMsgError?.Invoke(UiTransExt.trans("发送到设备失败!"));
                update_device_data(lst_todo);
                return;
            }

            // 发送成功，更新状态
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 订单 {newOrderId} 命令发送成功，开始更新状态");
            var lst_to_save = new List<ImportPrtTaskInfo>();
            foreach (var itemttt in lst_todo)
            {
                // Tasks cancelled in the meantime, or already raised to 0.6 or higher by a
                // callback, keep their status. Only the rest become 0.5 and get sendcmd_time.
                if (itemttt.status == 3f)//已经取消了..生成UV之类的过程中接收到服务器端的取消动作时
                {
                    continue;
                }
                else if (itemttt.status >= 0.6f)
                {
                    LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 任务 {itemttt.guid} 状态已是 {itemttt.status}，跳过更新为0.5f");
                    continue;
                }

                itemttt.remark = "命令发送成功";
                itemttt.sendcmd_time = DateTime.Now;
                itemttt.status = 0.5f;
                lst_to_save.Add(itemttt);
            }

            update_device_data(lst_to_save);
            LogerUv.info($"[QueuePrintHelper_Auto.queue_to_device] 订单 {newOrderId} 处理完成，更新了 {lst_to_save.Count} 个任务状态为0.5f");

             
        }


        //-----------------------------------------------
        //-----------------------------------------------
        //-----------------------------------------------
        // 数据接口，如果要加新的接口进来，就在这里进行修改

        public List<ImportPrtTaskInfo> curr_import_prt_lst
        {
            // Every read goes through QueuePrintHelper.Snapshot(), so each loop works on the list
            // returned at that moment. Status changes are made on the task objects it returns and
            // then queued with update_device_data.
            get
            {
                // 从路由层获取任务快照
                return QueuePrintHelper.Snapshot();
            }
            // Assigning replaces the routing layer's tasks through ReplaceTasks. Service_Init does
            // this with the rows loaded from the database.
            set
            {
                // 将新任务列表写入路由层
                QueuePrintHelper.ReplaceTasks(value);
            }
        }

        //----------------------------------------------------------------------
        //----------------------------------------------------------------------

        /// <summary>
        /// 添加一个图片打印任务
        /// </summary>
        /// <param name="imgpath">图片的可访问路径</param>
        /// <returns></returns>
        public ImportPrtTaskInfo Add_One_Img_Task(string imgpath, string uniqueuecode = "", string holeid = "", string nfcurl = "")
        {
            // Adding an automatic task turns the manual queue's service off.
            QueuePrintHelper_Manual.service_enable = false;

            // 【透明化】：记录添加任务的开始
            LogerUv.info($"[QueuePrintHelper_Auto.Add_One_Img_Task] 开始添加任务 - 图片路径: {imgpath}, 唯一编码: {uniqueuecode}");

            try
            {
                //这个为默认皆为uvfordvd，可以返回给上游，
                var _item = new ImportPrtTaskInfo()
                {
                    guid = uniqueuecode,
                    imgpath = imgpath,
                    import_time = DateTime.Now,
                    status_update_time = DateTime.Now,
                    status = 0,
                    EnableAutoSave = true,
                    uv_mode = 1,
                    target_holeid = holeid,
                    mergeresult_uniqueurl = nfcurl
                };

                // When no code is given, a new GUID is used. Otherwise the caller's code becomes
                // the guid, which keys the database row, the pending-write queue and the lookups
                // in MarkTaskAsCompleted.
                if (string.IsNullOrEmpty(uniqueuecode))
                {
                    _item.guid = Guid.NewGuid().ToString();

                    LogerUv.info($"[QueuePrintHelper_Auto.Add_One_Img_Task] 生成新的GUID: {_item.guid}");
                }

                string msg = "";

                // 【透明化】：记录数据库插入操作
                LogerUv.info($"[QueuePrintHelper_Auto.Add_One_Img_Task] 插入数据库 - GUID: {_item.guid}");
                
                // The row is inserted straight into the database rather than queued. Only after a
                // successful insert does the task go into the routing layer, where the merge loop
                // picks it up at status 0. A failed insert or any exception returns null.
                bool ok = DataSaveHelper.InsertOne(_item, out msg);
                if (!ok)
                {
                    LogerUv.error("[QueuePrintHelper_Auto.Add_One_Img_Task] 新增任务失败: " + msg);
                    return null;
                }

                LogerUv.info("[QueuePrintHelper_Auto.Add_One_Img_Task] 数据库插入成功");
                
                // 插入队列，让自动打印线程可以处理此任务
                QueuePrintHelper.InsertTask(_item);
                
                LogerUv.info($"[QueuePrintHelper_Auto.Add_One_Img_Task] 任务添加成功 - GUID: {_item.guid}, 状态: {_item.status}");

                return _item;
            }
            catch (Exception ex)
            {
                LogerUv.error("[QueuePrintHelper_Auto.Add_One_Img_Task] 添加任务异常: " + ex.Message);
                return null;
            }
        }

    }
}
