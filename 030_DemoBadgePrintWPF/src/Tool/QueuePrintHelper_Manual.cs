/*
 * Runs the manual-mode UV badge print pipeline, in which imported image tasks move through numeric
 * statuses: waiting (0), merging (0.1), merged (0.2), uploading (0.3), uploaded (0.4) and command
 * sent (0.5), on toward 0.6, printing (1) and done (2), with 3 for cleared tasks. Service_Init
 * starts four endless background loops: one merges waiting tasks into a print file, one uploads
 * that file, one sends it to the printer client as a new order, and one writes changed tasks to
 * the database. Every state change goes through update_device_data, which only queues the task by
 * guid, and the write loop saves the queue in batches. The task list itself lives in
 * QueuePrintHelper, and printer status callbacks update it under QueuePrintHelper.QueueSync. The
 * loops act only while both service_going and the static service_enable are true.
 */
using Demo.BadgePrint.WPF.Pages;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;

namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// The instance getter sets this class's service_enable and
    /// QueuePrintHelper_Auto.service_enable opposite to each other from the ModeAuto setting, and
    /// Add_One_Img_Task also switches the auto service off.
    /// </summary>
    public class QueuePrintHelper_Manual
    {
        #region 静态区 
        /// <summary>
        /// All four background loops read this together with service_going.
        /// Instance_OnTaskStatusChanged drops printer callbacks while it is false, so turning it
        /// off also stops status updates from the device.
        /// </summary>
        public static bool service_enable = false; // 整个服务的开关
        /// <summary>
        /// The merge loop reads this on every pass, so a change takes effect on the next pass.
        /// False packs as many waiting tasks as there are enabled holes into one file. True prints
        /// one task per file at that task's own target_holeid.
        /// </summary>
        public static bool enable_target_hole = false;//是否启用指定孔位模式

        private static QueuePrintHelper_Manual _instance = null;
        private static MainWindowSettings mainWindowSettings = null;
        /// <summary>
        /// Builds the single instance lazily. It reloads settings, sets the manual and auto
        /// switches from ModeAuto, and creates, initialises and starts an instance only when the
        /// mode is manual and EnableUV is set. In every other case it returns null, and each later
        /// read repeats the settings reload and switch assignment until an instance exists.
        /// </summary>
        public static QueuePrintHelper_Manual instance
        {
            get
            {
                if (_instance == null)
                {
                    AppSettingsManager jsonmgr = AppSettingsManager.Instance;
                    jsonmgr.ResetSettings();
                    MainWindowSettings cfg = jsonmgr.GetMainWindowSettings();
                    if (cfg.ModeAuto)
                    {
                        QueuePrintHelper_Manual.service_enable = false;
                        QueuePrintHelper_Auto.service_enable = true;
                    }
                    else
                    {
                        QueuePrintHelper_Manual.service_enable = true;
                        QueuePrintHelper_Auto.service_enable = false;
                    }
                    if (cfg.ModeAuto == false && cfg.EnableUV)
                    {
                        // Service_Init loads the tasks and starts the loops with service_going
                        // false. Service_StartAll then sets both flags, so the loops begin working
                        // on their next pass.
                        _instance = new QueuePrintHelper_Manual();
                        _instance.Service_Init();
                        _instance.Service_StartAll();
                    }
                }
                return _instance;
            }
        }


        private static int LastServiceCheckResult = -1;
        /// <summary>
        /// CheckService calls this with the LastServiceCheckResult code and a translated message.
        /// CheckService raises only this connection callback; the other three are never invoked by
        /// it.
        /// </summary>
        public static Action<int, string> ActionServiceCheck_Conn;
        public static Action<int, string> ActionServiceCheck_Heartbeat;
        public static Action<int, string> ActionServiceCheck_Printer;
        public static Action<int, string> ActionServiceCheck_Ink;


        #endregion

        #region 实例区
        /// <summary>
        /// This is a per-instance flag that the loops check together with the static
        /// service_enable. Service_Init clears it, and Service_StartAll and Service_StopAll set and
        /// clear it.
        /// </summary>
        private bool service_going = false;
        /// <summary>
        /// Holds pending database writes keyed by task guid. A second update for the same guid
        /// replaces the first, so each task is written at most once per flush.
        /// </summary>
        private Dictionary<string, ImportPrtTaskInfo> uid_item_dict = new Dictionary<string, ImportPrtTaskInfo>();
        /// <summary>
        /// Guards uid_item_dict between the many callers of update_device_data (the loops, printer
        /// callbacks and UI actions) and the write loop that empties it.
        /// </summary>
        private object update_device_data_locker = new object();
        public event Action<float, string> ActionWhenStateChange;
        public event Action<ImportPrtTaskInfo, string> ActionWhenPrintItemChange;
        public event Action<string> ActionWhenMsgInfo;
        public event Action<string> ActionWhenMsgError;
        /// <summary>
        /// Holds the task last reported as printing (status 1). queue_to_device compares its
        /// device_task_id with the current printing task to decide when to raise
        /// ActionWhenPrintItemChange.
        /// </summary>
        public ImportPrtTaskInfo curr_print_item = null;

        public QueuePrintHelper_Manual()
        {
        }
        /// <summary>
        /// Clearing both flags does not end the loops. They keep running but only idle, about 2.5 s
        /// per pass (500 ms plus 2000 ms), and printer callbacks are ignored while service_enable
        /// is false.
        /// </summary>
        public void Service_StopAll()
        {
            service_going = false;
            service_enable = false;
            ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("手动服务已暂停"));
        }
        /// <summary>
        /// The loops pick up work again on their next pass, which is at most about 2.5 s away.
        /// </summary>
        public void Service_StartAll()
        {
            service_going = true;
            service_enable = true;
            ActionWhenPrintItemChange?.Invoke(null, UiTransExt.trans("手动服务已启动"));
        }
        /// <summary>
        /// Reloads the cached settings whose BadgeLocations decide how many holes the merge
        /// routines fill. The loops read only this cached copy, so later changes to the print
        /// settings need this call to take effect.
        /// </summary>
        public static void Refresh_Config()
        {
            var cfgmgr = AppSettingsManager.Instance;
            mainWindowSettings = cfgmgr.GetMainWindowSettings();
        }
        /// <summary>
        /// Loads the saved tasks, repairs statuses left mid-step by an earlier run, hooks the
        /// printer status callback and starts four background loops. Each call starts a new set of
        /// four loops.
        /// </summary>
        public void Service_Init()
        {
            // Keeps the new loops idle until Service_StartAll is called.
            this.service_going = false;
            DataSaveHelper.check_database();
            string apimsg = "";
            curr_import_prt_lst = DataSaveHelper.LoadData(out apimsg);
            List<ImportPrtTaskInfo> needsave = new List<ImportPrtTaskInfo>();
            int correct_wait = 0;
            int correct_end = 0;
            int correct_uu = 0;
            // A task stuck in merging (0.1) goes back to waiting. A printing task (1) whose print
            // file is no longer a valid image goes back to waiting with its order id cleared, so
            // it is merged and sent again. A task stuck in uploading (0.3) returns to merged
            // (0.2), so the upload loop retries it. All other statuses stay as loaded.
            foreach (var iminfo in curr_import_prt_lst)
            {
                if (iminfo.status == 0.1f)
                {
                    iminfo.status = 0f;
                    needsave.Add(iminfo);
                    correct_wait++;
                }
                else if (iminfo.status == 1f && ImgHelperB.IsFileValidImg(iminfo.imgpath_prt) != ImgErrorType.Valid)
                {
                    iminfo.status = 0f;
                    iminfo.device_order_id = "";
                    needsave.Add(iminfo);
                    correct_end++;
                }
                else if (iminfo.status == 0.3f)
                {
                    iminfo.status = 0.2f;
                    needsave.Add(iminfo);
                    correct_uu++;
                }
            }
            // The repaired tasks are only queued here. The write loop started below saves them
            // once the service is running.
            update_device_data(needsave);
            if (curr_import_prt_lst != null)
            {
                for (int j = 0; j < curr_import_prt_lst.Count; j++)
                {
                    // Numbers tasks in reverse list order. With 3 tasks, index 0 shows "3" and
                    // index 2 shows "1".
                    curr_import_prt_lst[j].shownumber = (curr_import_prt_lst.Count - j).ToString();
                    curr_import_prt_lst[j].EnableAutoSave = true;
                }
            }
            var cfgmgr = AppSettingsManager.Instance;
            mainWindowSettings = cfgmgr.GetMainWindowSettings();
            // Removing the handler before adding it means a repeated Service_Init on the same
            // instance still leaves only one subscription.
            PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
            PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;
            // The merge loop picks the merge routine from enable_target_hole on each pass, about
            // every 500 ms, and waits an extra 2000 ms while the service is off. It logs
            // exceptions and keeps looping, so a failed pass does not end the loop.
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);
                    try
                    {
                        if (service_going && service_enable)
                        {
                            if (enable_target_hole == false)
                            {
                                await queue_to_device_local_mergeAsync();
                            }
                            else
                            {
                                await queue_to_device_local_mergeAsync_targethole();
                            }
                        }
                        else
                        {
                            await Task.Delay(2000);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            });
            // The upload loop has the same timing and error handling as the merge loop and works
            // on tasks at status 0.2.
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);
                    try
                    {
                        if (service_going && service_enable)
                        {
                            await queue_to_device_local_upload();
                        }
                        else
                        {
                            await Task.Delay(2000);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex.Message ?? "");
                    }
                }
            });
            // The send loop has the same timing and error handling. It tracks the printing task
            // and sends uploaded files (0.4) to the printer.
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);
                    try
                    {
                        if (service_going && service_enable)
                        {
                            await queue_to_device();
                        }
                        else
                        {
                            await Task.Delay(2000);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            });

            // The write loop takes the whole pending dictionary under the lock and empties it.
            // Callers of update_device_data therefore add to a fresh dictionary while this batch
            // is being written.
            Task.Run(async () =>
            {
                while (true)
                {
                    await Task.Delay(500);
                    try
                    {
                        if (service_going && service_enable)
                        {
                            if (uid_item_dict.Any())
                            {
                                List<ImportPrtTaskInfo> lstinfo = null;
                                lock (update_device_data_locker)
                                {
                                    lstinfo = uid_item_dict.Values.ToList();
                                    uid_item_dict.Clear();
                                }
                                // DB save happens outside the lock (only the dict snapshot is taken under it)
                                string apimsg = "";
                                bool saved = DataSaveHelper.UpdateMany(lstinfo, out apimsg);
                                // A failed batch goes back into the dictionary under its guids, so
                                // the next pass tries it again. The error log includes the whole
                                // batch as JSON.
                                if (!saved)
                                {
                                    lock (update_device_data_locker)
                                    {
                                        foreach (var it in lstinfo)
                                        {
                                            uid_item_dict[it.guid] = it;
                                        }
                                    }
                                    LogerUv.error("更新失败：" + JsonConvert.SerializeObject(lstinfo) + ": " + apimsg);
                                }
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
        // manual mode — mark a task as "已打印"
        public bool MarkTaskAsCompleted(string guid)
        {
            // Any exception is logged and the method returns false, so a UI caller gets a plain
            // result.
            try
            {
                // Looks the task up by guid in the shared store. An unknown guid is logged and the
                // method returns false.
                var task = curr_import_prt_lst.FirstOrDefault(a => a.guid == guid);
                if (task == null)
                {
                    LogerUv.error("手动标记失败：找不到任务 " + guid);
                    return false;
                }
                var oldStatus = task.status;
                var oldUiStatus = task.ui_status;
                // expand to tasks sharing the same order or print file
                List<ImportPrtTaskInfo> targetTasks = new List<ImportPrtTaskInfo>();
                // The mark spreads to every task in the same printer order or, when no order
                // exists yet, to every task merged into the same print file, because such tasks
                // were placed together in one file. Example: order X holds three tasks and one is
                // already at 2, so the other two are marked and the method returns true.
                if (!string.IsNullOrWhiteSpace(task.device_order_id))
                {
                    targetTasks = curr_import_prt_lst.Where(a => a.device_order_id == task.device_order_id && !string.IsNullOrWhiteSpace(a.device_order_id)).ToList();
                }
                else if (!string.IsNullOrWhiteSpace(task.imgpath_prt))
                {
                    targetTasks = curr_import_prt_lst.Where(a => a.imgpath_prt == task.imgpath_prt && !string.IsNullOrWhiteSpace(a.imgpath_prt)).ToList();
                }
                else
                {
                    targetTasks.Add(task);
                }
                List<ImportPrtTaskInfo> updated = new List<ImportPrtTaskInfo>();
                foreach (var item in targetTasks)
                {
                    // Done (2) and cleared (3) tasks are left as they are. If every target is
                    // already in one of those states, nothing is queued and the method returns
                    // false.
                    if (item.status == 2f || item.status == 3f)
                    {
                        continue;
                    }
                    // Status 2 on the shared object also makes any merge, upload or send step
                    // still holding this task skip it when it writes back its own result.
                    item.status = 2f;
                    item.device_status = "2";
                    item.remark = "手动标记为打印完成";
                    updated.Add(item);
                }
                if (updated.Count > 0)
                {
                    update_device_data(updated);
                    var guids = string.Join(", ", updated.Select(a => a.guid));
                    LogerUv.info($"手动标记 {updated.Count} 个任务为打印完成：[{guids}]，原状态：{oldUiStatus}({oldStatus})");
                    ActionWhenMsgInfo?.Invoke(UiTransExt.trans_fmt("已标记 {0} 个任务为打印完成", updated.Count));
                    return true;
                }
                else
                {
                    LogerUv.error($"任务 {guid} 无需标记（当前状态：{oldUiStatus}）");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("手动标记任务 " + guid + " 为打印完成失败：" + ex.Message + ex);
                return false;
            }
        }

        /// <summary>
        /// Marks every task as cleared (3) and sends a printer cancel for each task that was at
        /// 0.6. It then deletes every task from the database and empties the shared store. It
        /// returns true in every path, including a null or empty list.
        /// </summary>
        public bool clear_data()
        {
            LogerUv.info("[QueuePrintHelper_Manual.clear_data] 开始清空所有数据");
            var templst = curr_import_prt_lst;
            if (templst == null)
            {
                return true;
            }
            if (templst.Count == 0)
            {
                LogerUv.info("[QueuePrintHelper_Manual.clear_data] 队列为空，无需清空");
                return true;
            }
            LogerUv.info($"[QueuePrintHelper_Manual.clear_data] 准备清空 {templst.Count} 个任务");
            List<ImportPrtTaskInfo> needsavelst = new List<ImportPrtTaskInfo>();
            foreach (var iminfo in templst)
            {
                // The old status is read before it is overwritten with 3, because only tasks that
                // were at 0.6 get a cancel command.
                bool was_printing = iminfo.status == 0.6f;
                iminfo.status = 3f;
                needsavelst.Add(iminfo);
                if (was_printing)
                {
                    // Each cancel runs on the thread pool and is not awaited, so clear_data
                    // returns before the printer answers, and the outcome arrives later through
                    // the message events. Each lambda uses the device_task_id of its own loop
                    // item.
                    System.Threading.Tasks.Task.Run(new Action(async () =>
                    {
                        try
                        {
                            var manager = PrinterClientManager.Instance;
                            var result = await manager.CancelPrintTaskAsync(iminfo.device_task_id);
                            if (result)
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
            // Status 3 is set on the shared objects before they are deleted, so merge, upload and
            // send steps still running see the change and skip these tasks.
            update_device_data(needsavelst);
            foreach (var item in templst.ToList())
            {
                // Delete results are thrown away, so a failed delete is not logged here.
                DataSaveHelper.DeleteOne(item.guid, out _);
            }
            QueuePrintHelper.ClearTasks();
            LogerUv.info("[QueuePrintHelper_Manual.clear_data] 数据清空完成");
            return true;
        }
        /// <summary>
        /// Only records the tasks for the write loop; nothing reaches the database here. Null or
        /// empty input does nothing, and the result is true in every case.
        /// </summary>
        public bool update_device_data(List<ImportPrtTaskInfo> infos)
        {
            if (infos == null || infos.Count == 0) return true;
            LogerUv.info($"[QueuePrintHelper_Manual.update_device_data] 更新 {infos.Count} 个任务数据到待保存队列");
            lock (update_device_data_locker)
            {
                foreach (var item in infos)
                {
                    uid_item_dict[item.guid] = item;
                }
            }
            return true;
        }
        /// <summary>
        /// This is the single-task form of the method above. A null task is ignored and the method
        /// returns true.
        /// </summary>
        public bool update_device_data(ImportPrtTaskInfo info)
        {
            if (info == null) return true;
            LogerUv.info($"[QueuePrintHelper_Manual.update_device_data] 更新任务数据到待保存队列 - GUID: {info.guid}, 状态: {info.status}");
            lock (update_device_data_locker)
            {
                uid_item_dict[info.guid] = info;
            }
            return true;
        }
        /// <summary>
        /// Writes to the database at once instead of going through the write queue. A failed insert
        /// is logged with the task serialized as JSON.
        /// </summary>
        private bool add_device_data(ImportPrtTaskInfo info)
        {
            string apimsg = "";
            bool result = DataSaveHelper.InsertOne(info, out apimsg);
            if (!result)
            {
                LogerUv.error("新增失败：" + JsonConvert.SerializeObject(info) + ": " + apimsg);
            }
            return result;
        }
        /// <summary>
        /// Deletes from the database at once and logs the guid with the error text when the delete
        /// fails.
        /// </summary>
        private bool delete_device_data(string guid)
        {
            string apimsg = "";
            bool result = DataSaveHelper.DeleteOne(guid, out apimsg);
            if (!result)
            {
                LogerUv.error("删除失败: " + guid + "：" + apimsg);
            }
            return result;
        }
        /// <summary>
        /// Handles printer status callbacks. A callback is dropped while the service switch is off
        /// or when the payload is null.
        /// </summary>
        private void Instance_OnTaskStatusChanged(object sender, PrintTaskStatusCallback e)
        {
            if (!service_enable) return;
            if (e == null) return;
            LogerUv.info("[UV回执] event=" + e.@event + ", code=" + e.code + ", order=" + e.order_id + ", task=" + e.task_id + ", status=" + e.status + ", msg=" + e.msg);

            List<ImportPrtTaskInfo> updated;
            // The reducer runs under QueueSync, the same lock queue_to_device holds while it sets
            // order ids and statuses. A callback therefore cannot interleave with those writes.
            lock (QueuePrintHelper.QueueSync)
            {
                updated = UvTaskStatusReducer.Apply(curr_import_prt_lst, e);
            }
            // Only the tasks the reducer returns as changed are queued for saving and reported.
            if (updated.Count == 0) return;

            update_device_data(updated);
            LogerUv.info($"[UV回执] 更新任务数={updated.Count}, order={e.order_id}, status={e.status}");

            // report print record for tasks that are printing (1) or done (2)
            foreach (var item in updated)
            {
                // The status is truncated to an int when passed to the report call. The report is
                // not awaited, so it does not delay the callback.
                if (e.@event == "03" && (item.status == 1f || item.status == 2f))
                {
                    PrintRecordReporter.ReportAsync(item, (int)item.status);
                }
            }
        }
        /// <summary>
        /// Takes up to one waiting task per enabled hole, renders them into one print file through
        /// Prt_Common_Manual, and moves them to merged (0.2) with each task's place in the layout.
        /// </summary>
        private async Task queue_to_device_local_mergeAsync()
        {
            // With no enabled hole, the method raises an error message and waits 3 s before
            // returning, which also slows the loop.
            if (mainWindowSettings.BadgeLocations == null || mainWindowSettings.BadgeLocations.Count(a => a.IsEnabled) == 0)
            {
                ActionWhenMsgError?.Invoke(UiTransExt.trans("打印设置中未检测到任何有效孔位！"));
                await Task.Delay(3000);
                return;
            }
            int validholecount = mainWindowSettings.BadgeLocations.Count(a => a.IsEnabled);
            List<ImportPrtTaskInfo> time_safe_lst = curr_import_prt_lst.ToList();
            var waiting_count = time_safe_lst.Count(a => a.status == 0);
            if (time_safe_lst.Any(a => a.status == 0) == false)
            {
                await Task.Delay(1000);
                return;
            }

            // A full batch is merged at once. Example: with 3 enabled holes and 5 waiting tasks,
            // the 3 tasks taken below are merged and 2 stay waiting.
            var need_merge = time_safe_lst.Count(a => a.status == 0) >= validholecount;
            if (need_merge == false)
            {
                // A partial batch waits until the newest import_time in the whole list is at least
                // 5 s old and no task is at status 1 or 0.6. Example: 3 holes, 2 waiting tasks,
                // last import 6 s ago and nothing printing, so those 2 are merged into one file.
                var dtmax = time_safe_lst.Max(a => a.import_time);
                var timesafe = (DateTime.Now - dtmax).TotalSeconds >= 5;
                LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device_local_mergeAsync] 等待数量不足，检查静息时间 - 最大导入时间: {dtmax}, 静息时间: {(DateTime.Now - dtmax).TotalSeconds}秒, 是否安全: {timesafe}");
                if (timesafe)
                {
                    var has_printing = time_safe_lst.Any(a => a.status == 1);
                    var has_waiting = time_safe_lst.Any(a => a.status == 0.6f);
                    need_merge = !has_printing && !has_waiting;
                    LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device_local_mergeAsync] 静息时间满足，检查打印状态 - 有打印中: {has_printing}, 有等待中: {has_waiting}, 需要合成: {need_merge}");

                    // 2026-06-14: manual marked tasks don't need to wait in queue
                    if (need_merge == false)
                    {
                        // A waiting task flagged not_wait_in_queue overrides the printing check,
                        // but only after the 5 s quiet time has passed.
                        var has_not_wait = time_safe_lst.Any(a => a.status == 0 && a.not_wait_in_queue);
                        if (has_not_wait)
                        {
                            need_merge = true;
                            LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device_local_mergeAsync] 发现手动标记不需要等待的任务");
                        }
                    }
                }
            }

            if (need_merge == false)
            {
                await Task.Delay(1000);
                return;
            }
            // Because the list is reversed before Take, the waiting tasks nearest the end of the
            // snapshot are merged first.
            var lst_todo = time_safe_lst.Where(a => a.status == 0).ToList();
            lst_todo.Reverse();
            lst_todo = lst_todo.Take(validholecount).ToList();
            bool mergeSuccess = false;
            try
            {
                List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                foreach (var v in lst_todo)
                {
                    // Status 0.1 is saved before the slow merge, so a restart finds these tasks in
                    // merging and Service_Init returns them to waiting.
                    v.imgpath_prt = "";
                    v.status = 0.1f;
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                List<string> img_path_to_print = lst_todo.Select(a => a.imgpath).ToList();
                List<string> img_path_to_print_uid = lst_todo.Select(a => a.guid).ToList();
                string mergeExt = Prt_Common_Manual.GetMergeOutputExtension();
                // The output goes under cache-pho in the application folder, in a folder per day,
                // with a fresh GUID name and the extension Prt_Common_Manual returns.
                string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\" + DateTime.Now.ToString("yyyyMMdd") + "\\merge-device\\" + Guid.NewGuid().ToString() + mergeExt;
                StaticToolUv.CheckDirUv(imgfilerst);
                string msg = "";
                List<Print_BadgeLocInfo> mergeDetailLst = new List<Print_BadgeLocInfo>();
                // The merge counts only if the builder succeeds and its output is a valid image.
                // Otherwise the return below leaves mergeSuccess false, and the finally block puts
                // the tasks back to waiting.
                bool ok = Prt_Common_Manual.MakePrintFile_FromSavedConfig(img_path_to_print, img_path_to_print_uid, imgfilerst, "", out msg, out mergeDetailLst) && ImgHelperB.IsFileValidImg(imgfilerst) == ImgErrorType.Valid;
                if (ok == false)
                {
                    return;
                }
                // When a simu_delay.txt file exists in the application folder, each merge is held
                // up by an extra second.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "simu_delay.txt"))
                {
                    Thread.Sleep(1000);
                }
                lst_to_save.Clear();
                for (int i = 0; i < lst_todo.Count; i++)
                {
                    var v = lst_todo[i];
                    // Skips tasks set to 3 by clear_data, or marked done (2), while the merge was running.
                    if (v.status == 3 || v.status == 2) continue;
                    v.imgpath_prt = imgfilerst;
                    // Layout results are matched to tasks by position, so mergeDetailLst[i]
                    // describes lst_todo[i]. If the builder returns fewer entries than tasks, the
                    // rest keep their earlier merge fields.
                    if (mergeDetailLst != null && mergeDetailLst.Count > i)
                    {
                        v.mergeresult_holeid = mergeDetailLst[i].holeid;
                        v.mergeresult_uniquecode = mergeDetailLst[i].uid;
                        v.mergeresult_loc_x = mergeDetailLst[i].curr_x;
                        v.mergeresult_loc_y = mergeDetailLst[i].curr_y;
                        v.mergeresult_loc_w = mergeDetailLst[i].curr_w;
                        v.mergeresult_loc_h = mergeDetailLst[i].curr_h;
                        v.mergeresult_usb = mergeDetailLst[i].usb;
                    }
                    // merge_time starts the 1 s delay the upload loop waits before picking the
                    // task up.
                    v.status = 0.2f;
                    v.merge_time = DateTime.Now;
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                mergeSuccess = true;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
            finally
            {
                // Any failure, whether the early return above or an exception, sends the tasks
                // back to waiting with no print file, so a later pass merges them again.
                if (!mergeSuccess)
                {
                    List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                    foreach (var v in lst_todo)
                    {
                        // 2026-06-13: do not revert tasks already marked as completed (status=2 or 3)
                        if (v.status == 3 || v.status == 2) continue;
                        v.imgpath_prt = "";
                        v.status = 0;
                        lst_to_save.Add(v);
                    }
                    update_device_data(lst_to_save);
                }
            }
        }
        

        // target hole merge: one task per print file
        private async Task queue_to_device_local_mergeAsync_targethole()
        {
            // Each file holds one waiting task, placed at its target_holeid. The merge fields
            // record that hole and the task guid instead of layout data from the builder.
            if (mainWindowSettings.BadgeLocations == null || mainWindowSettings.BadgeLocations.Count(a => a.IsEnabled) == 0)
            {
                ActionWhenMsgError?.Invoke(UiTransExt.trans("打印设置中未检测到任何有效孔位！"));
                await Task.Delay(3000);
                return;
            }
            int validholecount = mainWindowSettings.BadgeLocations.Count(a => a.IsEnabled);
            if (validholecount == 0)
            {
                await Task.Delay(1000);
                return;
            }
            List<ImportPrtTaskInfo> time_safe_lst = curr_import_prt_lst.ToList();
            var waiting_count2 = time_safe_lst.Count(a => a.status == 0);
            if (time_safe_lst.Any(a => a.status == 0) == false)
            {
                await Task.Delay(1000);
                return;
            }
            // target hole: 1 ready task is enough to print
            var need_merge = time_safe_lst.Count(a => a.status == 0) >= 1;
            if (need_merge == false)
            {
                await Task.Delay(1000);
                return;
            }
            var lst_todo = time_safe_lst.Where(a => a.status == 0).ToList();
            lst_todo.Reverse();
            // target hole: only take the first task
            lst_todo = lst_todo.Take(1).ToList();
            bool mergeSuccess = false;
            try
            {
                List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                foreach (var v in lst_todo)
                {
                    v.imgpath_prt = "";
                    v.status = 0.1f;//正在合成中
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                List<string> img_path_to_print = lst_todo.Select(a => a.imgpath).ToList();
                string mergeExt = Prt_Common_Manual.GetMergeOutputExtension();
                string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\" + DateTime.Now.ToString("yyyyMMdd") + "\\merge-device\\" + Guid.NewGuid().ToString() + mergeExt;
                StaticToolUv.CheckDirUv(imgfilerst);
                string msg = "";
                // This builder overload gets the target hole id of the one task. The result is
                // accepted only if the output file is a valid image; otherwise the finally block
                // restores the task to waiting.
                bool ok = Prt_Common_Manual.MakePrintFile_FromSavedConfig(img_path_to_print, imgfilerst, lst_todo.First().target_holeid, out msg) && ImgHelperB.IsFileValidImg(imgfilerst) == ImgErrorType.Valid;
                if (ok == false)
                {
                    return;
                }
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "simu_delay.txt"))
                {
                    Thread.Sleep(1000);
                }
                lst_to_save.Clear();
                foreach (var v in lst_todo)
                {
                    // 2026-06-13: do not revert tasks already marked as completed (status=2 or 3)
                    if (v.status == 3 || v.status == 2) continue;
                    v.imgpath_prt = imgfilerst;
                    v.status = 0.2f;//合成完毕，准备上传到服务器
                    v.merge_time = DateTime.Now;
                    // No layout list comes back from this overload, so the requested hole and the
                    // task guid are copied into the merge result.
                    v.mergeresult_holeid = v.target_holeid;
                    v.mergeresult_uniquecode = v.guid;
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                mergeSuccess = true;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
            finally
            {
                if (!mergeSuccess)
                {
                    List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                    // 合成失败时要恢复为待合成状态
                    foreach (var v in lst_todo)
                    {
                        // 2026-06-13: do not revert tasks already marked as completed (status=2 or 3)
                        if (v.status == 3 || v.status == 2) continue;
                        v.imgpath_prt = "";
                        v.status = 0;
                        lst_to_save.Add(v);
                    }
                    update_device_data(lst_to_save);
                }
            }
        }

        /// <summary>
        /// Uploads one merged print file per pass and moves its tasks from 0.2 to 0.4 with the
        /// returned URL.
        /// </summary>
        private async Task queue_to_device_local_upload()
        {
            // Only tasks merged at least 1 s ago are taken.
            List<ImportPrtTaskInfo> time_safe_lst = curr_import_prt_lst.Where
                (
                    a =>
                    a.status == 0.2f
                    && (DateTime.Now - a.merge_time.Value).TotalSeconds >= 1
                ).ToList();
            if (time_safe_lst.Count == 0)
            {
                await Task.Delay(1000);
                return;
            }
            var lst_todo = time_safe_lst;
            // Tasks whose print file no longer exists go back to waiting (0) so they are merged
            // again. The candidate list is then rebuilt from the store without them.
            var lst_error = lst_todo.Where(a => !File.Exists(a.imgpath_prt)).ToList();
            if (lst_error.Any())
            {
                foreach (var v in lst_error)
                {
                    v.status = 0;
                }
                update_device_data(lst_error);
                time_safe_lst = curr_import_prt_lst.Where(a => a.status == 0.2f && (DateTime.Now - a.merge_time.Value).TotalSeconds >= 1).ToList();
                if (time_safe_lst.Count == 0)
                {
                    await Task.Delay(1000);
                    return;
                }
                lst_todo = time_safe_lst;
            }
            lst_todo.Reverse();
            // After the reverse, the first task's print file picks the group, and every task
            // merged into that file is uploaded together. Example: three tasks sharing one file
            // give one upload and one URL; other files wait for later passes.
            lst_todo = lst_todo.Where(a => a.imgpath_prt == lst_todo.First().imgpath_prt).ToList();
            bool mergeSuccess = false;
            try
            {
                List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                foreach (var v in lst_todo)
                {
                    // Status 0.3 is saved first, so a restart during the upload finds the tasks in
                    // uploading and Service_Init returns them to 0.2.
                    v.status = 0.3f;//正在上传到本地文件服务器
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                var imgfilerst = lst_todo.First().imgpath_prt;
                var apimsg = "";
                string imgfilerst_url = "";
                // A FileUploadMethold of 1 uploads to Qiniu cloud storage; any other value uses
                // the local file service.
                if (QueuePrintHelper.FileUploadMethold == 1)
                {
                    LogerUv.info("[QueuePrintHelper_Manual.queue_to_device_local_upload] 使用七牛云上传: " + imgfilerst);
                    imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                }
                else
                {
                    LogerUv.info("[QueuePrintHelper_Manual.queue_to_device_local_upload] 使用本地文件服务上传: " + imgfilerst);
                    imgfilerst_url = FileUploadLocal.Upload(imgfilerst, out apimsg);
                }
                // An empty URL counts as failure. Returning here lets the finally block put the
                // tasks back to 0.2 for the next pass.
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    LogerUv.error("[QueuePrintHelper_Manual.queue_to_device_local_upload] 上传失败: " + apimsg);
                    return;
                }
                LogerUv.info("[QueuePrintHelper_Manual.queue_to_device_local_upload] 上传成功，URL: " + imgfilerst_url);
                // As in the merge, a simu_delay.txt file adds a pause, here two seconds.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "simu_delay.txt"))
                {
                    Thread.Sleep(2000);
                }
                lst_to_save.Clear();
                foreach (var v in lst_todo)
                {
                    // Tasks cleared (3) or marked done (2) during the upload keep that status and
                    // get no URL.
                    if (v.status == 3 || v.status == 2) continue;
                    v.upload_time = DateTime.Now;
                    v.imgpath_url = imgfilerst_url;
                    v.status = 0.4f;//上传完毕，准备发送到打印机
                    lst_to_save.Add(v);
                }
                update_device_data(lst_to_save);
                LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device_local_upload] 上传流程完成，更新了 {lst_to_save.Count} 个任务状态");
                mergeSuccess = true;
            }
            catch (Exception ex)
            {
                LogerUv.error("[QueuePrintHelper_Manual.queue_to_device_local_upload] 上传过程发生异常: " + ex.Message);
                LogerUv.error(ex);
            }
            finally
            {
                // After any failure the tasks return to 0.2 with their print file kept, so the
                // same file is uploaded again on a later pass.
                if (!mergeSuccess)
                {
                    LogerUv.info("[QueuePrintHelper_Manual.queue_to_device_local_upload] 上传失败，恢复任务状态");
                    List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
                    foreach (var v in lst_todo)
                    {
                        if (v.status == 3 || v.status == 2) continue;
                        v.status = 0.2f;
                        lst_to_save.Add(v);
                    }
                    update_device_data(lst_to_save);
                }
            }
        }
        /// <summary>
        /// First keeps curr_print_item in step with the task at status 1, then brings order members
        /// up to date, then sends one print file as a new printer order and moves its tasks to 0.5.
        /// </summary>
        private async Task queue_to_device()
        {
            if (curr_import_prt_lst != null && curr_import_prt_lst.Any())
            {
                // Only the first task at status 1 is tracked. The event fires when such a task
                // first appears, when its device_task_id differs from the tracked one, or when no
                // task is printing any more.
                var prtitem = curr_import_prt_lst.FirstOrDefault(a => a.status == 1);
                if (prtitem != null && curr_print_item == null)
                {
                    curr_print_item = prtitem;
                    ActionWhenPrintItemChange?.Invoke(prtitem, "");
                }
                else if (prtitem != null && curr_print_item != null && prtitem.device_task_id != curr_print_item.device_task_id)
                {
                    //任务发生了变化，开始处理新任务
                    curr_print_item = prtitem;
                    ActionWhenPrintItemChange?.Invoke(prtitem, "");
                }
                else if (prtitem == null && curr_print_item != null)
                {
                    //没有任务在打印，暂停处理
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

            // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>数据校准
            List<ImportPrtTaskInfo> lst_to_correct_send = new List<ImportPrtTaskInfo>();
            // A task still at 0.5 is raised to 0.6 when another task with the same device_order_id
            // is already at 0.6, so all tasks of one order move together.
            foreach (var item in curr_import_prt_lst.Where(a => a.status == 0.5f))
            {
                if (curr_import_prt_lst.Any(a => a.status == 0.6f && a.device_order_id == item.device_order_id))
                {
                    item.status = 0.6f;
                    lst_to_correct_send.Add(item);
                }
            }
            if (lst_to_correct_send.Count > 0)
            {
                LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 数据校准：修复 {lst_to_correct_send.Count} 个任务状态");
            }
            // This is called even for an empty list, which update_device_data ignores.
            update_device_data(lst_to_correct_send);

            // >>>>>>>>>>>>>>>>>>>>>>>>>>>>>队列发送
            List<ImportPrtTaskInfo> time_safe_lst = curr_import_prt_lst.Where
                (
                    a =>
                        a.status == 0.4f
                        && (DateTime.Now - a.upload_time.Value).TotalSeconds >= 1
                ).ToList();
            if (time_safe_lst.Count == 0)
            {
                await Task.Delay(1000);
                return;
            }
            var lst_todo = time_safe_lst;
            lst_todo.Reverse();
            if (lst_todo == null || lst_todo.Count == 0)
            {
                await Task.Delay(1000);
                return;
            }

            // take the tasks that share the first task's print file
            lst_todo = lst_todo.Where(a => a.imgpath_prt == lst_todo.First().imgpath_prt).ToList();
            LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 准备发送到打印机 - 任务数量: {lst_todo.Count}, 图片URL: {lst_todo.First().imgpath_url}");
            LogerUv.info("[TRACE-MIX][MANUAL][QueueGroup] groupBy=imgpath_prt, firstImgPathPrt=" + lst_todo.First().imgpath_prt + ", taskCount=" + lst_todo.Count + ", taskGuids=[" + string.Join(", ", lst_todo.Select(a => a.guid)) + "], existingOrders=[" + string.Join(", ", lst_todo.Select(a => a.device_order_id)) + "]");

            // if some tasks already have an order id or are already sent, skip this cycle
            if (lst_todo.Any(a => !string.IsNullOrWhiteSpace(a.device_order_id) || a.status > 0.4f))
            {
                LogerUv.info("[QueuePrintHelper_Manual.queue_to_device] 发现待发送任务中存在已有订单号或更高状态的任务，跳过本次发送。任务列表: [" + string.Join(", ", lst_todo.Select(a => $"{a.guid}(status={a.status},order={a.device_order_id})")) + "]");
                await Task.Delay(1000);
                return;
            }
            PrinterClientManager manager = PrinterClientManager.Instance;
            LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 检查打印机连接状态 - 服务器: {manager.ServerIp}:{manager.ServerPort}, 已连接: {manager.IsConnected}");
            // Without a connection nothing changes and the pass waits 3 s, so the tasks stay at
            // 0.4 until the printer client is connected.
            if (manager.IsConnected == false)
            {
                LogerUv.info("[QueuePrintHelper_Manual.queue_to_device] 打印机未连接");
                ActionWhenMsgInfo?.Invoke(UiTransExt.trans_fmt("未连接到打印机服务：{0}:{1}", manager.ServerIp, manager.ServerPort));
                await Task.Delay(3000);
                return;
            }
            // The new order id is set on the tasks under QueueSync and queued for saving before
            // the send. A status callback handled under the same lock therefore already finds the
            // order id on the tasks.
            var newOrderId = Prt_Common_Manual.GetNewOrderId();
            LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 开始处理订单 {newOrderId}，包含 {lst_todo.Count} 个任务: [{string.Join(", ", lst_todo.Select(a => a.guid))}]");
            LogerUv.info("[QueuePrintHelper_Manual.queue_to_device] 设置订单ID: " + newOrderId);
            lock (QueuePrintHelper.QueueSync)
            {
                foreach (var v in lst_todo)
                {
                    v.device_order_id = newOrderId;
                    v.remark = "正在发送打印命令...";
                }
            }
            LogerUv.info("[TRACE-MIX][MANUAL][AssignOrder] assignedOrder=" + newOrderId + ", taskCount=" + lst_todo.Count + ", taskGuids=[" + string.Join(", ", lst_todo.Select(a => a.guid)) + "]");
            update_device_data(lst_todo);
            LogerUv.info("[QueuePrintHelper_Manual.queue_to_device] 调用SendPrintFileToDeviceAsync_ByUrl发送打印命令");
            // .Result blocks this loop until the printer client answers. Progress messages from
            // the send go out through ActionWhenMsgInfo.
            var prtInfo = Prt_Common_Manual.SendPrintFileToDeviceAsync_ByUrl(lst_todo.First().imgpath_url, (string msg) =>
            {
                ActionWhenMsgInfo?.Invoke(msg);
            }, newOrderId).Result;
            // On failure the order id is cleared and the tasks fall back to 0.4, which lets the
            // check above pass on the next try, under a fresh order id. Tasks a callback already
            // moved to 0.6 or beyond keep their state.
            if (prtInfo == null || prtInfo.SendCommandOk == false)
            {
                LogerUv.error("[QueuePrintHelper_Manual.queue_to_device] 订单 " + newOrderId + " 发送命令失败");
                lock (QueuePrintHelper.QueueSync)
                {
                    foreach (var v in lst_todo)
                    {
                        if (v.status >= 0.6f)
                        {
                            continue;
                        }
                        v.device_order_id = "";
                        v.remark = "命令发送失败";
                        v.status = 0.4f;
                    }
                }
                ActionWhenMsgError?.Invoke(UiTransExt.trans("发送到设备失败!"));
                update_device_data(lst_todo);
                return;
            }
            LogerUv.info("[QueuePrintHelper_Manual.queue_to_device] 订单 " + newOrderId + " 命令发送成功，开始更新状态");
            List<ImportPrtTaskInfo> lst_to_save = new List<ImportPrtTaskInfo>();
            // On success the tasks move to 0.5 and get sendcmd_time. Cleared tasks (3) and tasks
            // already at 0.6 or beyond stay as they are and are not queued again here.
            lock (QueuePrintHelper.QueueSync)
            {
                foreach (var v in lst_todo)
                {
                    if (v.status == 3)
                    {
                        continue;
                    }
                    if (v.status >= 0.6f)
                    {
                        LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 任务 {v.guid} 状态已是 {v.status}，跳过更新为0.5f");
                        continue;
                    }
                    v.remark = "命令发送成功";
                    v.sendcmd_time = DateTime.Now;
                    v.status = 0.5f;
                    lst_to_save.Add(v);
                }
            }
            update_device_data(lst_to_save);
            LogerUv.info($"[QueuePrintHelper_Manual.queue_to_device] 订单 {newOrderId} 处理完成，更新了 {lst_to_save.Count} 个任务状态为0.5f");
        }
        #endregion

        /// <summary>
        /// This class keeps no list of its own. Every read goes through QueuePrintHelper.Snapshot,
        /// and the setter replaces the tasks held by QueuePrintHelper.
        /// </summary>
        public List<ImportPrtTaskInfo> curr_import_prt_lst
        {
            get
            {
                return QueuePrintHelper.Snapshot();
            }
            set
            {
                QueuePrintHelper.ReplaceTasks(value);
            }
        }
        /// <summary>
        /// Adds one image as a waiting task. The task is inserted into the database first and added
        /// to the shared store only if the insert succeeds. A failed insert or an exception returns
        /// null with nothing added.
        /// </summary>
        public ImportPrtTaskInfo Add_One_Img_Task(string imgpath, string uniqueuecode = "", string holeid = "", string nfcurl = "")
        {
            // Adding a task here switches the automatic service off.
            QueuePrintHelper_Auto.service_enable = false;
            LogerUv.info("[QueuePrintHelper_Manual.Add_One_Img_Task] 开始添加任务 - 图片路径: " + imgpath + ", 唯一编码: " + uniqueuecode);
            try
            {
                ImportPrtTaskInfo info = new ImportPrtTaskInfo
                {
                    guid = uniqueuecode,
                    imgpath = imgpath,
                    import_time = DateTime.Now,
                    status_update_time = DateTime.Now,
                    status = 0,
                    EnableAutoSave = true,
                    uv_mode = 0,
                    target_holeid = holeid,
                    mergeresult_uniqueurl = nfcurl,
                };
                // An empty uniqueuecode gets a new GUID; any other value is used as the guid as
                // given.
                if (string.IsNullOrEmpty(uniqueuecode))
                {
                    info.guid = Guid.NewGuid().ToString();
                }
                var result = DataSaveHelper.InsertOne(info, out string errorMsg);
                if (!result)
                {
                    LogerUv.error("[QueuePrintHelper_Manual.Add_One_Img_Task] 新增任务失败: " + errorMsg);
                    return null;
                }
                LogerUv.info("[QueuePrintHelper_Manual.Add_One_Img_Task] 数据库插入成功");
                // With status 0 in the store, the task is picked up by the merge loop on its next
                // pass.
                QueuePrintHelper.InsertTask(info);
                LogerUv.info($"[QueuePrintHelper_Manual.Add_One_Img_Task] 任务添加成功 - GUID: {info.guid}, 状态: {info.status}");
                return info;
            }
            catch (Exception ex)
            {
                LogerUv.error("[QueuePrintHelper_Manual.Add_One_Img_Task] 添加任务异常: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Applies the current settings to the service. In manual UV mode it starts the service and
        /// reconnects the printer client; otherwise it stops an existing instance. The outcome goes
        /// to ActionServiceCheck_Conn with the LastServiceCheckResult code.
        /// </summary>
        public static async Task CheckService()
        {
            try
            {
                AppSettingsManager settingsManager = AppSettingsManager.Instance;
                MainWindowSettings mainWindowSettings = settingsManager.GetMainWindowSettings();
                if (mainWindowSettings.EnableUV && mainWindowSettings.ModeAuto == false)
                {
                    // Reading instance creates and starts the service on first use.
                    // Service_StartAll is then called anyway, which raises the started message
                    // again.
                    instance.Service_StartAll();
                    PrinterClientManager manager = PrinterClientManager.Instance;
                    // Disconnecting first means every check opens a fresh connection with the IP
                    // and port from the settings.
                    manager.Disconnect();
                    string ip = settingsManager.Settings.MainWindow.PrintIP;
                    string port = settingsManager.Settings.MainWindow.PrintPort;
                    // A port that is not a number makes int.Parse throw. The catch below then
                    // reports code 1.
                    bool success = await manager.ConnectAsync(ip, int.Parse(port));
                    if (!success || !manager.IsConnected)
                    {
                        LastServiceCheckResult = 1;
                        ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("连接uv服务失败：{0}：{1}", manager.ServerIp, manager.ServerPort));
                        LogerUv.error("连接uv服务失败：" + manager.ServerIp + "：" + manager.ServerPort.ToString());
                    }
                    else
                    {
                        LastServiceCheckResult = 0;
                        ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("连接uv服务成功：{0}：{1}", manager.ServerIp, manager.ServerPort));
                        LogerUv.info("连接uv服务成功：" + manager.ServerIp + "：" + manager.ServerPort.ToString());
                    }
                }
                else
                {
                    // Here the settings are either automatic mode or UV off, so the instance
                    // getter does not create an instance. Only one made earlier is stopped, and
                    // without one nothing is stopped or reported.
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
                LastServiceCheckResult = 1;// -1-检测中，0-成功，1-失败， 2-不检测
                ActionServiceCheck_Conn?.Invoke(LastServiceCheckResult, UiTransExt.trans_fmt("uv服务检测发生了异常：{0}", ex.Message));
                LogerUv.error(string.Format("连接异常: {0}", ex.Message));
            }
        }
    }
}
