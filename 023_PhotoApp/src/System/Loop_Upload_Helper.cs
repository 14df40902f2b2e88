using Newtonsoft.Json;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace System
{
    public partial class Loop_Upload_Helper
    {
        /// <summary>
        /// loop_upload keeps cycling while this stays true.
        /// </summary>
        private static bool task_going = true;

        /// <summary>
        /// Every task loop_upload scans on each pass. While it is null the loop only sleeps for one
        /// second and checks again. curr_tasklst_upload_group_load creates it if needed and appends
        /// every restored task.
        /// </summary>
        public static System.Collections.Generic.List<UploadTaskInfo> curr_tasklst_upload { get; set; }
        /// <summary>
        /// Called at the end of add_to_watch_group_list with the group that just received a task,
        /// while that method's lock is still held.
        /// </summary>
        public static Action<UploadTaskInfoGroup> curr_tasklst_upload_group_itemadd_action;
        /// <summary>
        /// Groups keyed by group_name, each holding its tasks in UploadBaseFiles. This dictionary
        /// is what curr_tasklst_upload_group_save persists and curr_tasklst_upload_group_load
        /// rebuilds.
        /// </summary>
        public static System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup> curr_tasklst_upload_group = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup>();
        private static System.Collections.Generic.Dictionary<string, string> last_upload_init_1_file_dict = new System.Collections.Generic.Dictionary<string, string>();
        /// <summary>
        /// Cache behind url_qiniu_token. While it is null or blank the getter reads the setting
        /// again.
        /// </summary>
        protected static string _url_qiniu_token;
        protected static string url_qiniu_token
        {
            get
            {
               if (string.IsNullOrWhiteSpace(_url_qiniu_token))
                {
                    // Reads the "qntk" app setting, then trims whitespace and trailing slashes.
                    // For example, " abc// " becomes "abc".
                    _url_qiniu_token = System.Configuration.ConfigurationManager.AppSettings["qntk"].ValStr().Trim().TrimEnd('/');
                }
                return _url_qiniu_token;
            }
        }

        /// <summary>
        /// 方法是否被调用
        /// </summary>
        private static bool LogMethodCall(MethodBase mb)
        {
            // Writes an entry line with the declaring type and method name to the "test" log. It
            // returns true in every case, so the guards in loop_upload and single_upload always go
            // on.
            Loger.info("test", "进入方法：" + mb.DeclaringType.ToString() + "." + mb.Name);

            return true;
        }


        /// <summary>
        /// 循环处理每个上传任务
        /// <para>当上传失败的任务，如果该任务还有重试次数，则间隔一定时间会重试上传</para>
        /// </summary>
        public static void loop_upload()
        {
            if (!LogMethodCall(MethodBase.GetCurrentMethod())) return;

            while (task_going)
            {
                try
                {
                    if (curr_tasklst_upload == null)
                    {
                        Thread.Sleep(1000);
                        continue;
                    }

                    // Copies the list so this pass works on a fixed set of tasks even if tasks are
                    // added during it.
                    List<UploadTaskInfo> local_upload_task = curr_tasklst_upload.ToList();
                    for (int i = 0; i < local_upload_task.Count; i++)
                    {
                       
                            var task = local_upload_task[i];
                        // A task flagged simulate_upload_again skips the retry-limit, success and
                        // manual checks below and goes straight to single_upload, which handles it
                        // without a real upload.
                        if (task.simulate_upload_again)
                        {
                            
                        }
                        else
                        {
                            // Exhausted tasks are checked first. They are switched to manual and
                            // skipped even if they are also flagged for automatic upload.
                            if (task.try_done_time >= task.try_max_time)
                            {
                                // 已经尝试了最大重试次数--不尝试了
                                if (task.is_upload_manual == false)
                                {
                                    task.is_upload_manual = true;
                                }
                                continue;
                            }
                            else if (task.last_try_status == UploadStatus.Successed)
                            {
                                // 最后一次上传已经成功了--不尝试了
                                continue;
                            }
                            else if (task.is_upload_manual)
                            {
                                // 手动上传的任务
                                continue;
                            }
                        }
                            // 尝试上传
                            single_upload(task);
                        // single_upload increments try_done_time after the attempt. So a failure
                        // that used up the last try is marked manual right away, not on the next
                        // pass. Example: with try_max_time 3 and try_done_time 2, the attempt
                        // raises the count to 3, fails, and the task becomes manual.
                        if (task.last_try_status == UploadStatus.Failed)
                        {
                            // 每次都是失败的状态时
                            if (task.try_done_time >= task.try_max_time)
                            {
                                // 已经尝试了最大重试次数--不尝试了
                                if (task.is_upload_manual == false)
                                {
                                    task.is_upload_manual = true;
                                }
                            }
                        }
                    }

                    // Polls again after 200 ms while any task has not succeeded and still has
                    // tries left, and otherwise after 2 s. Manual tasks count here too, even
                    // though the loop skips them.
                    var hasNoneSuccessed = curr_tasklst_upload != null && curr_tasklst_upload.Any(a => a.last_try_status != UploadStatus.Successed && a.try_done_time < a.try_max_time);
                    if (hasNoneSuccessed)
                        Thread.Sleep(200);
                    else
                        Thread.Sleep(2000);
                }
                catch (Exception ex)
                {
                    // Any exception in a pass is logged and the loop waits 2 s before the next
                    // pass. One bad pass never ends the worker.
                    Loger.error(ex);
                    Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// 上传单个任务
        /// </summary>
        /// <returns></returns>
        public static bool single_upload(UploadTaskInfo task)
        {
            if (!LogMethodCall(MethodBase.GetCurrentMethod())) return false;

            // 需要后台光栅的普通合成图，须等光栅完成后才能上传
            GlobalInfoInst merge_inst = null;
            // Raster gating applies only when all of these hold: curr_photype is 4, the task is a
            // merge result, the group's GlobalInfoInst exists with a key_val_dict, and
            // "background-raster-required" reads "true". In every other case the upload goes ahead
            // directly.
            bool raster_required = task != null && task.curr_photype == 4 && task.is_merge_result
                && GlobalInfo.mergename_global_dict.TryGetValue(StaticTool.ValStr(task.group_name), out merge_inst)
                && merge_inst?.key_val_dict != null
                && StaticTool.ValStr(StaticTool.Get(merge_inst.key_val_dict, "background-raster-required")) == "true";
            if (raster_required)
            {
                string raster_state = StaticTool.ValStr(StaticTool.Get(merge_inst.key_val_dict, "background-raster-state"));
                // While the raster is pending, the method returns before the try block. Status and
                // try_done_time stay unchanged, so waiting uses no retry and loop_upload calls
                // again on a later pass.
                if (raster_state == "pending")
                {
                    Loger.info("后台光栅尚未完成，暂缓上传普通合成图：组号=" + task.group_name + "，文件=" + task.path_local);
                    return false;
                }
                // Any other state, including a missing or empty one, fails the task for good.
                // try_done_time is set to try_max_time and the task is marked manual, so
                // loop_upload never retries it.
                if (raster_state != "success")
                {
                    task.last_try_status = UploadStatus.Failed;
                    task.last_try_msg = "后台光栅失败，已阻止上传普通合成图：" + StaticTool.ValStr(StaticTool.Get(merge_inst.key_val_dict, "background-raster-error"));
                    task.is_upload_manual = true;
                    task.try_done_time = task.try_max_time;
                    Loger.error(task.last_try_msg + "，组号=" + task.group_name + "，文件=" + task.path_local);
                    return false;
                }
            }

            // A task with another upload method returns false with no change to its status or try
            // count. loop_upload therefore keeps offering it on every pass.
            if (task.upload_method != UploadMethod.Qiniu)
                return false;

            try
            {
                string result_msg = "";
                string result_qr = "";
                bool result_state = false;
                // Simulated re-upload: the flag is cleared so it happens once, the stored
                // result_qr is reused and nothing is sent. The platform report runs in the
                // background with isLast passed as null. try_done_time still increments in
                // finally.
                if (task.simulate_upload_again)
                {
                    task.simulate_upload_again = false;
                    result_state = true;
                    result_qr = task.result_qr;

                    if(task.need_report_to_plat)
                    {
                        Task.Run(new Action(() =>
                            {
                                ServerVersionHelper.do_ext_report_all_qiniu_urls(task.ephoto_phonumb, task.curr_task_upload_count, null);
                            }));
                    }
                }
                else
                {
                    // The Uploading status and timestamp are set before the transfer starts.
                    // curr_tasklst_upload_group_load turns a persisted Uploading into Failed, so
                    // an interrupted upload is retried and not left hanging.
                    task.last_try_msg = "";
                    task.last_try_status = UploadStatus.Uploading;
                    task.last_try_time = DateTime.Now;

                    // Uses only the part after the last backslash as the remote name. For example,
                    // "a\b\c.jpg" is uploaded as "c.jpg".
                    string upload_name_arr = task.upload_name.Split('\\').Last();

                    // Uploads with the global key, bucket, directory and URL settings. The fourth
                    // flag is true only when curr_photype is 2, and the task supplies its
                    // compression settings. The remote result is returned through result_qr and
                    // the error text through result_msg.
                    result_state = do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key,
                                                                                        GlobalInfo.qiniu_bucket, GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url,
                                                                                        task.path_local, upload_name_arr,
                                                                                        task.curr_photype == 2,
                                                                                        task.enable_compress, 1, 1, 100L,
                                                                                     out result_qr, out result_msg, task.is_merge_result, false,
                                                                                        task.enable_compress_wd, task.enable_compress_ht, task.enable_compress_pct);
                    // Step_Watch reports the group's state. If the group was canceled, a completed
                    // transfer is still treated as failed, so the task ends up Failed and stores
                    // result_msg.
                    var state = Step_Watch.UpdateUploadTask(task, result_state, result_qr, result_msg);
                    if (state == (int)TaskState.Canceled)
                    {
                        Loger.info(task.group_name + " 任务被取消了，不再继续执行");
                        result_state = false;
                    }
                    if (result_state)
                    {
                        // The UI message is published only when the log-name set contains
                        // "msg-info-import", and the same rule holds for the failure message
                        // below.
                        if (Loger.lns_all.Contains("msg-info-import"))
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, "上传成功：".trans() + upload_name_arr);
                        // 上传成功后的处理
                        task.result_qr = result_qr;
                        task.last_try_status = UploadStatus.Successed;
                        // Looks up the electronic-album info for the task. Its EphoNum replaces
                        // the task's value, and the result URL goes into qiniu_url_lst at
                        // url_lst_idx. The lock serializes writes to that shared list. url_lst_idx
                        // must be inside the list; otherwise the exception reaches the catch
                        // below, which marks the task Failed.
                        var ephonum = UploadHelper.EnsureEphonumInfo(task.ephoto_phonumb, task.group_name);
                        if (ephonum != null)
                        {
                            task.ephoto_phonumb = ephonum.EphoNum;
                            lock (ephonum.qiniu_url_lst)
                            {
                                ephonum.qiniu_url_lst[task.url_lst_idx] = result_qr;
                            }
                            Loger.info($"上传结果已关联电子相册业务身份：mergename={task.group_name}，businessTaskId={ephonum.group_uid_upload}，ephonum={ephonum.EphoNum}，isMerge={task.is_merge_result}，isLast={task.isLast}");
                        }
                        else
                        {
                            // The task stays Successed, but no URL is recorded in the album list.
                            Loger.error($"上传成功但无法恢复电子相册业务身份，暂不误报完成：mergename={task.group_name}，ephonum={task.ephoto_phonumb}");
                        }
                        // 只有真正完成合成并写入电子相册results时，isLast才能为true。
                        if (task.need_report_to_plat)
                        {
                            // Reports in the background so the upload loop is not blocked. It
                            // passes task.isLast, and per the note above that flag marks the
                            // upload that completes the album.
                            Task.Run(new Action(() =>
                            {
                                Loger.info($"准备执行 do_ext_report_all_qiniu_urls：{task.group_name}");
                                Loger.info($"电子相册补报判定：mergename={task.group_name}，businessEphonum={task.ephoto_phonumb}，isMerge={task.is_merge_result}，isLast={task.isLast}");
                                ServerVersionHelper.do_ext_report_all_qiniu_urls(task.ephoto_phonumb, task.curr_task_upload_count, task.isLast);
                            }));
                        }
                    }
                    else
                    {
                        if (Loger.lns_all.Contains("msg-info-import"))
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, "上传失败：".trans() + upload_name_arr);
                        task.last_try_status = UploadStatus.Failed;
                    }
                }
                // Covers real failures and canceled groups. On the simulated path result_state is
                // true, so the previous message is kept.
                if(!result_state)
                    task.last_try_msg = result_msg;
                // Returns whatever status the task now holds. On the simulated path that is the
                // status it had before.
                return task.last_try_status == UploadStatus.Successed;
            }
            catch (Exception ee)
            {
                // On an exception the task is marked Failed with the exception text. The retry
                // count still rises in finally.
                Loger.error(ee);
                task.last_try_status = UploadStatus.Failed;
                task.last_try_msg = ee.Message;
                return false;
            }
            finally
            {
                // Runs after every attempt that reached the try block, including simulated and
                // throwing ones. It does not run for the early returns above it.
                task.try_done_time++;
            }

        }

        /// <summary>
        /// 从多个目录中获取文件，创建ZIP文件
        /// </summary>
        /// <param name="dirFilesDict"></param>
        /// <param name="zipFilePath"></param>
        /// <returns></returns>
        public static bool CreateZipFromFiles(Dictionary<string, System.Collections.Generic.List<string>> dirFilesDict, string zipFilePath)
        {
            // Each dictionary key becomes a folder name inside the archive, and each file in its
            // list that exists on disk is stored as key\filename. Missing files are skipped
            // silently. The whole archive is built up to 3 times, 500 ms apart, and the method
            // returns true on the first complete build.
            try
            {
                if (dirFilesDict == null)
                {
                    // A null dictionary is rejected before any file is touched, so an existing
                    // archive at zipFilePath stays as it is.
                    Loger.error("参数 dirFilesDict 不能为 null。");
                    return false;
                }

                // 检查目标ZIP文件是否存在，如果存在则尝试删除
                if (File.Exists(zipFilePath))
                {
                    StaticTool.Try_Delete(zipFilePath, 3, 500);
                }
                for (int i = 0; i < 3; i++)
                {
                    // Waits only before the second and third attempts.
                    if (i > 0) Thread.Sleep(500);
                    try
                    {
                        // 创建一个新的ZIP文件
                        using (FileStream zipToOpen = new FileStream(zipFilePath, FileMode.Create))
                        using (System.IO.Compression.ZipArchive archive = new System.IO.Compression.ZipArchive(zipToOpen, System.IO.Compression.ZipArchiveMode.Update))
                        {
                            foreach (var curr_tasklst_upload_groupEntry in dirFilesDict)
                            {
                                string dirPath = curr_tasklst_upload_groupEntry.Key;
                                System.Collections.Generic.List<string> filePaths = curr_tasklst_upload_groupEntry.Value;

                                foreach (string filePath in filePaths)
                                {
                                    // 检查文件是否存在
                                    if (File.Exists(filePath))
                                    {
                                        // 添加文件到ZIP存档，放在其所在目录的名称下
                                        string entryName = Path.Combine(dirPath, Path.GetFileName(filePath));
                                        // Example: key "photos" and file "D:\x\a.jpg" give the
                                        // entry "photos\a.jpg". FileMode.Create above truncates
                                        // anything left by an earlier failed attempt.
                                        archive.CreateEntryFromFile(filePath, entryName, System.IO.Compression.CompressionLevel.Optimal);
                                    }
                                }
                            }
                        }

                        // Returns only after both using blocks have closed the archive and the
                        // stream.
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // A failed attempt is logged and the loop tries again. After the third
                        // failure the method returns false.
                        Loger.error(ex);
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// 从目录中获取文件和目录，创建ZIP文件
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="sourceDirName"></param>
        /// <param name="entryName"></param>
        private static void AddDirectoryToZip(System.IO.Compression.ZipArchive archive, string sourceDirName, string entryName)
        {
            // Recursively copies a directory tree into the archive under entryName. Files come
            // first, then each subdirectory under its own name. Example: source\a.txt and
            // source\sub\b.txt with entryName "root" give "root\a.txt" and "root\sub\b.txt". A
            // missing directory only prints a console message.
            if (!Directory.Exists(sourceDirName))
            {
                Console.WriteLine($"目录 {sourceDirName} 不存在！");
                return;
            }

            // 处理当前目录下的文件
            string[] files = Directory.GetFiles(sourceDirName);
            foreach (string file in files)
            {
                string entry = Path.Combine(entryName, Path.GetFileName(file));
                archive.CreateEntryFromFile(file, entry, System.IO.Compression.CompressionLevel.Optimal);
            }

            // 递归处理子目录
            string[] subDirs = Directory.GetDirectories(sourceDirName);
            foreach (string subDir in subDirs)
            {
                string subDirName = Path.GetFileName(subDir);
                string subEntryName = Path.Combine(entryName, subDirName);
                AddDirectoryToZip(archive, subDir, subEntryName);
            }
        }


        /// <summary>
        /// 加载保存的上传信息
        /// </summary>
        internal static void curr_tasklst_upload_group_load()
        {
            try
            {
                // Without a saved file the groups dictionary is only guaranteed to exist. The flat
                // task list is left as it is.
                string local_file_path = AppDomain.CurrentDomain.BaseDirectory + "cache\\upload.data";
                if (!File.Exists(local_file_path))
                {
                    if (curr_tasklst_upload_group == null)
                        curr_tasklst_upload_group = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup>();
                    return;
                }
                var load_data = File.ReadAllText(local_file_path);
                var curr_tasklst_upload_group_temp = JsonConvert.DeserializeObject<curr_tasklst_upload_group_savedata>(load_data);
                // GlobalInfo.ephonum_info_dict is replaced by the saved map, even though no tasks
                // are rebuilt yet.
                if (curr_tasklst_upload_group_temp != null)
                {
                    // 恢复本机 ephonum 映射表
                    GlobalInfo.ephonum_info_dict = curr_tasklst_upload_group_temp.ephonum_info_dict;
                    // 恢复本机任务信息
                    curr_tasklst_upload_group = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup>();
                    // Turns each serialized group and task back into runtime objects. The doing
                    // flag is reset to false and a persisted Uploading status becomes Failed,
                    // because no upload survives a restart.
                    foreach (var curr_tasklst_upload_group_entry in curr_tasklst_upload_group_temp.curr_tasklst_upload_group_ser)
                    {
                        curr_tasklst_upload_group[curr_tasklst_upload_group_entry.Key] = new UploadTaskInfoGroup
                        {
                            curr_task_upload_count = curr_tasklst_upload_group_entry.Value.curr_task_upload_count,
                            ephoto_phonumb = curr_tasklst_upload_group_entry.Value.ephoto_phonumb,
                            file_merge = curr_tasklst_upload_group_entry.Value.file_merge,
                            file_merge_ar = curr_tasklst_upload_group_entry.Value.file_merge_ar,
                            group_name = curr_tasklst_upload_group_entry.Value.group_name,
                            recording_type = curr_tasklst_upload_group_entry.Value.recording_type,
                            report_all_qiniu_urls_and_uploadarrecord_doing = false,
                            report_all_qiniu_urls_and_uploadarrecord_done = curr_tasklst_upload_group_entry.Value.report_all_qiniu_urls_and_uploadarrecord_done,
                            report_all_qiniu_urls_and_uploadarrecord_successed = curr_tasklst_upload_group_entry.Value.report_all_qiniu_urls_and_uploadarrecord_successed,
                            task_time = curr_tasklst_upload_group_entry.Value.task_time,
                            UploadBaseFiles = curr_tasklst_upload_group_entry.Value.UploadBaseFiles.Select(a => new UploadTaskInfo()
                            {
                                curr_photype = a.curr_photype,
                                task_time = a.task_time,
                                curr_task_upload_count = a.curr_task_upload_count,
                                enable_compress = a.enable_compress,
                                enable_compress_ht = a.enable_compress_ht,
                                enable_compress_pct = a.enable_compress_pct,
                                enable_compress_wd = a.enable_compress_wd,
                                ephoto_phonumb = a.ephoto_phonumb,
                                group_name = a.group_name,
                                id = a.id,
                                is_merge_result = a.is_merge_result,
                                is_upload_auto = a.is_upload_auto,
                                is_upload_manual = a.is_upload_manual,
                                last_try_msg = a.last_try_msg,
                                last_try_status = a.last_try_status == UploadStatus.Uploading ? UploadStatus.Failed : a.last_try_status,
                                last_try_time = a.last_try_time,
                                need_report_to_plat = a.need_report_to_plat,
                                path_local = a.path_local,
                                recording_type = a.recording_type,
                                result_qr = a.result_qr,
                                simulate_upload_again = a.simulate_upload_again,
                                tag = a.tag,
                                try_done_time = a.try_done_time,
                                upload_method = a.upload_method,
                                upload_name = a.upload_name,
                                url_lst_idx = a.url_lst_idx,
                            }).ToList()
                        };
                    }
                }
                // Flattens all tasks and appends them to any list that already exists. Nothing
                // checks for tasks already in it, so each call adds the restored tasks again.
                var curr_tasklst_upload_temp = curr_tasklst_upload_group.Values.SelectMany(a => a.UploadBaseFiles).ToList();
                if (curr_tasklst_upload == null)
                    curr_tasklst_upload = new System.Collections.Generic.List<UploadTaskInfo>();
                foreach (var info in curr_tasklst_upload_temp)
                {
                    // 自动上传标记变了，改为手动。
                    info.is_upload_auto = false;
                    // Every restored task becomes manual, so loop_upload skips it. The exception
                    // is a task still flagged simulate_upload_again, which goes around that check.
                    info.is_upload_manual = true;
                    curr_tasklst_upload.Add(info);
                }
                // 绑定数据变化时的保存动作
                foreach (var info in curr_tasklst_upload_temp)
                {
                    // Restored tasks and groups come back without save_data_action, because the
                    // serialized types carry no delegates. It is bound again here with the same
                    // 1000 ms delay and the "UploadDataListChanged" key that
                    // add_to_watch_group_list uses.
                    info.save_data_action = () =>
                    {
                        MsgManager.DelayToDoUtilQuite(1000, "UploadDataListChanged", curr_tasklst_upload_group_save);
                    };
                }
                // 绑定数据变化时的保存动作
                foreach (var info in curr_tasklst_upload_group.Values)
                {
                    info.save_data_action = () =>
                    {
                        MsgManager.DelayToDoUtilQuite(1000, "UploadDataListChanged", curr_tasklst_upload_group_save);
                    };
                }
            }
            catch (Exception ee)
            {
                Loger.error(ee);
            }
        }

        private static object curr_tasklst_upload_group_save_locker = new object();
        internal static void curr_tasklst_upload_group_save()
        {
            // Builds serializable copies of every group and task and writes them as JSON together
            // with GlobalInfo.ephonum_info_dict. The copies are made outside the lock and only the
            // file write is inside it. Errors are logged and swallowed, so the previous file stays
            // if the write fails.
            try
            {
                string local_file_path = AppDomain.CurrentDomain.BaseDirectory + "cache\\upload.data";
                // Makes sure the cache directory exists before the file is written.
                FileNameHelper.CheckDir(local_file_path);
                if (curr_tasklst_upload_group == null)
                    curr_tasklst_upload_group = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup>();
                System.Collections.Generic.Dictionary<string, UploadTaskInfoGroupSer> curr_tasklst_upload_group_ser = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroupSer>();
                foreach (var group in curr_tasklst_upload_group)
                {
                    curr_tasklst_upload_group_ser[group.Key] = new UploadTaskInfoGroupSer
                    {
                        curr_task_upload_count = group.Value.curr_task_upload_count,
                        ephoto_phonumb = group.Value.ephoto_phonumb,
                        file_merge = group.Value.file_merge,
                        file_merge_ar = group.Value.file_merge_ar,
                        group_name = group.Value.group_name,
                        recording_type = group.Value.recording_type,
                        report_all_qiniu_urls_and_uploadarrecord_doing = group.Value.report_all_qiniu_urls_and_uploadarrecord_doing,
                        report_all_qiniu_urls_and_uploadarrecord_done = group.Value.report_all_qiniu_urls_and_uploadarrecord_done,
                        report_all_qiniu_urls_and_uploadarrecord_successed = group.Value.report_all_qiniu_urls_and_uploadarrecord_successed,
                        task_time = group.Value.task_time,
                        UploadBaseFiles = group.Value.UploadBaseFiles.Select(a => new UploadTaskInfoSer
                        {
                            curr_photype = a.curr_photype,
                            task_time = a.task_time,
                            curr_task_upload_count = a.curr_task_upload_count,
                            enable_compress = a.enable_compress,
                            enable_compress_ht = a.enable_compress_ht,
                            enable_compress_pct = a.enable_compress_pct,
                            enable_compress_wd = a.enable_compress_wd,
                            ephoto_phonumb = a.ephoto_phonumb,
                            group_name = a.group_name,
                            id = a.id,
                            is_merge_result = a.is_merge_result,
                            is_upload_auto = a.is_upload_auto,
                            is_upload_manual = a.is_upload_manual,
                            last_try_msg = a.last_try_msg,
                            last_try_status = a.last_try_status,
                            last_try_time = a.last_try_time,
                            need_report_to_plat = a.need_report_to_plat,
                            path_local = a.path_local,
                            recording_type = a.recording_type,
                            result_qr = a.result_qr,
                            simulate_upload_again = a.simulate_upload_again,
                            tag = a.tag,
                            try_done_time = a.try_done_time,
                            try_max_time = a.try_max_time,
                            upload_method = a.upload_method,
                            upload_name = a.upload_name,
                            url_lst_idx = a.url_lst_idx,
                        }).ToList(),
                    };
                }
                var save_data = JsonConvert.SerializeObject(new curr_tasklst_upload_group_savedata
                {
                    curr_tasklst_upload_group_ser = curr_tasklst_upload_group_ser,
                    ephonum_info_dict = GlobalInfo.ephonum_info_dict,
                });
                lock (curr_tasklst_upload_group_save_locker)
                {
                    File.WriteAllText(local_file_path, save_data);
                }
            }
            catch (Exception ee)
            {
                Loger.error(ee);
            }
        }

        /// <summary>
        /// Lock that serializes add_to_watch_group_list, so two tasks of a new group cannot both
        /// create it.
        /// </summary>
        private static object add_to_watch_group_list_locker = new object();
        /// <summary>
        /// 创建或者加入合成列表监控
        /// </summary>
        /// <param name="tinfo"></param>
        internal static void add_to_watch_group_list(UploadTaskInfo tinfo)
        {
            // The first task of a group_name creates the group. Its path_local becomes file_merge,
            // and its frame path is built from the group name under the cache video result folder.
            // curr_task_upload_count is read from GlobalInfo at that moment. Later tasks are only
            // appended to the existing group.
            lock (add_to_watch_group_list_locker)
            {
                if (curr_tasklst_upload_group == null)
                    curr_tasklst_upload_group = new System.Collections.Generic.Dictionary<string, UploadTaskInfoGroup>();
                if (!curr_tasklst_upload_group.ContainsKey(tinfo.group_name))
                {
                    string path_thumb_dir = Path.Combine(FileNameHelper.GetFmtName("{cache-dir-path}"), "thumb");
                    // Creates the cache thumb folder if it is not there yet.
                    if (!Directory.Exists(path_thumb_dir)) Directory.CreateDirectory(path_thumb_dir);
                    string file_merge = tinfo.path_local;
                    string file_merge_ar = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\video\\result\\" + tinfo.group_name + ".frame.first.jpg"));
                    curr_tasklst_upload_group[tinfo.group_name] = new UploadTaskInfoGroup()
                    {
                        group_name = tinfo.group_name,
                        group_uid = tinfo.group_uid,
                        ephoto_phonumb = tinfo.ephoto_phonumb,
                        curr_task_upload_count = GlobalInfo.curr_task_upload_count,
                        task_time = DateTime.Now,
                        file_merge = file_merge,
                        file_merge_ar = file_merge_ar,
                        recording_type = tinfo.recording_type,
                    };
                }
                var group_info_test = curr_tasklst_upload_group[tinfo.group_name];
                // The first task decides whether the group takes part in the album URL report. If
                // it needs no report, the group is marked done and successful at once, and later
                // tasks do not change that.
                if (group_info_test.UploadBaseFiles == null)
                {
                    group_info_test.UploadBaseFiles = new System.Collections.Generic.List<UploadTaskInfo>();
                    // 非电子相册业务任务不应参与电子相册url补报，直接标记为已完成。
                    if (!tinfo.need_report_to_plat)
                    {
                        group_info_test.report_all_qiniu_urls_and_uploadarrecord_done = true;
                        group_info_test.report_all_qiniu_urls_and_uploadarrecord_successed = true;
                    }
                }
                group_info_test.UploadBaseFiles.Add(tinfo);
                // 绑定数据变化时的保存动作
                tinfo.save_data_action = () =>
                {
                    // Each change to this task schedules a save of the whole group table.
                    MsgManager.DelayToDoUtilQuite(1000, "UploadDataListChanged", curr_tasklst_upload_group_save);
                };
                group_info_test.save_data_action = () =>
                {
                    MsgManager.DelayToDoUtilQuite(1000, "UploadDataListChanged", curr_tasklst_upload_group_save);
                };
                // Runs inside the lock, so the callback sees the group with the new task already
                // added.
                curr_tasklst_upload_group_itemadd_action?.Invoke(group_info_test);
            }
        }


    }

    public class curr_tasklst_upload_group_savedata
    {
        public System.Collections.Generic.Dictionary<string, UploadTaskInfoGroupSer> curr_tasklst_upload_group_ser { get; set; }
        public System.Collections.Generic.Dictionary<string, PhotoApp.Models.EphonumInfo> ephonum_info_dict { get; set; }
    }
}
