/*
 * Re-queues a stored AI-generation group for another attempt, and once its group callback fires
 * for group 1 it finishes the group in the background. AddTaskToQueue_AigcRetry clears the
 * context's error state and re-registers the context by merge name in the global dictionary and
 * the context cache. It requests the photo QR code and points Action_Aigc_Group_Finish at
 * do_aigc_group_finish. do_aigc_group_finish reads the make-photo event, upload event and print
 * parameters already cached on the context, then on a pool thread runs these steps in order: set
 * AigcDone, save, merge, raster, second platform pass, queue printing, set LayoutMergeDone, clear
 * the task UID, save again, then fire the upload events. A failing step calls restore_gctask,
 * which resets the element queue from its initial list, and only these failure branches write the
 * collected step log out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PhotoApp.ModelsServer;
using PhotoApp.Enums;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using Lib.Model;
using Newtonsoft.Json;

namespace PhotoApp
{
    /// <summary>
    /// Holds only static methods and keeps no state of its own; all shared data lives on the
    /// GlobalInfoInst passed in.
    /// </summary>
    public class BackgroundTaskManager_Ai_1_Retry
    {
        /// <summary>
        /// Does not rebuild the cached events or print parameters. do_aigc_group_finish later reads
        /// the aigccache_* fields from this same object, so inst must already carry them.
        /// </summary>
        internal static void AddTaskToQueue_AigcRetry(GlobalInfoInst inst)
        {
            string mergename = FileNameHelper.GetFmtName("{mergename}", "", inst);
            // Records this entry point and the group's merge name with TaskRetryHelper.
            PhotoApp.Module.TaskRetryHelper.AddApiCall("AddTaskToQueue_AigcRetry", FileNameHelper.GetFmtName("{mergename}", "", inst));



            // ginfo is the same object as inst, not a copy, so every change below is visible to
            // the caller.
            GlobalInfoInst ginfo = inst;
            PhotoApp.ModelsServer.Step_Watch.ResetGinfoErrorStateForRetryClone(ginfo);
            // Clearing the listener turns the two null-conditional invocations in
            // do_aigc_group_finish into no-ops unless something assigns a new one before the group
            // finishes.
            ginfo.ContextProcessStateChangeAction = null;
            // Indexer assignment replaces any context already registered under this merge name.
            GlobalInfo.mergename_global_dict[mergename] = ginfo;
            // The save runs on a pool thread and is not awaited, so it overlaps with the steps
            // that follow.
            Task.Run(PlatHelper.save_aigc_task);
            // The JSON snapshot is taken at this point, so the key_val_dict change and the
            // callback assigned below are not part of this cached string.
            PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache[FileNameHelper.GetFmtName("{mergename}", "", ginfo)] = 
                ImgHelper.ToJsonStr(ginfo);
            // This cache save is synchronous, unlike the fire-and-forget task save above.
            PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache_save();

            ginfo.key_val_dict[@"slt-effect-no"] = "1";

            // First asks the platform helper for the QR code, then runs the main window's QR event
            // for the same context.
            bool b_pho_qr = ServerVersionHelper.do_ext_get_ephoto_qr(null, ginfo);
            b_pho_qr = MainWindow.winmain.EVENT_make_pho_qr(new do_event_info(), ginfo);

            // The group-finish pipeline starts only when this callback is invoked;
            // do_aigc_group_finish acts only on group number 1.
            ginfo.Action_Aigc_Group_Finish = (groupnum) =>
            {
                do_aigc_group_finish(ginfo, groupnum);
            };

            // Queues the extended UI event reload_hist_data for the element with ui code
            // "hist-lst", with a do_event_delay of 50, so the history list reloads with the
            // re-queued group.
            UI_INST.do_events(new do_event_info()
            {
                do_event = eventtype.event_ext,
                do_event_delay = 50,
                do_event_param = new param_info()
                {
                    target_uicode = "hist-lst"
                },
                event_ext_name = @"reload_hist_data",
            });
        }
 
        /// <summary>
        /// Returns at once in every case. Any group other than 1 is ignored, and for group 1 the
        /// work is handed to Task.Run. Outcomes therefore reach the caller only through logs, group
        /// error reports, UI messages and the saved task state.
        /// </summary>
        internal static void do_aigc_group_finish(GlobalInfoInst ginfo, int groupnum)
        {
            var ev_makepho = ginfo.aigccache_ev_makepho;
            var ev_upload = ginfo.aigccache_ev_upload;
            var print_param_lst = ginfo.aigccache_print_param_lst;
            
            // 详细日志收集
            var detailedLog = new System.Text.StringBuilder();
            // Captured before step 7 clears the UID, so error messages and the log file key still
            // show the original UID; "N/A" stands in when there is none.
            string taskUid = ginfo.curr_aigc_taskuid ?? "N/A";
            string mergeName = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            
            detailedLog.AppendLine($"========== AI合成后台处理详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailedLog.AppendLine($"[入参] TaskUID: {taskUid}, MergeName: {mergeName}, GroupNum: {groupnum}");
            
            // For any other group number, the log header built above is discarded and nothing else
            // happens.
            if (groupnum != 1)
            {
                return;
            }

            Task.Run(new Action(
                () =>
                {
                    // The background work waits 200 ms before its first step.
                    System.Threading.Thread.Sleep(200);
                    
                    try
                    {
                        detailedLog.AppendLine($"[步骤1] 设置上下文状态为AigcDone");
                        // The steps match do_group_finish, but run on a thread-pool thread started
                        // by Task.Run, so any caller returns at once.
                        ginfo.ContextProcessState = PhotoApp.Enums.ContextProcessState.AigcDone;

                        detailedLog.AppendLine($"[步骤2] 保存AIGC任务到本地");
                        // The result is checked; false stops the pipeline before any merge work.
                        bool bresult = PlatHelper.save_aigc_task();
                        if (!bresult)
                        {
                            // The element queue is restored before the error is reported, so the
                            // task is left in a retryable state even if reporting throws.
                            restore_gctask(ginfo);
                            
                            // Severity comes from the error type's GetSeverity; the message embeds
                            // the task UID and merge name captured at the start.
                            var diagError = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.LocalStorageFailed,
                                ErrorMessage = $"后台流程存储失败：TaskUID={taskUid}, MergeName={mergeName}",
                                Severity = ApiErrorType.LocalStorageFailed.GetSeverity(),
                                CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                                ApiUrl = "LocalStorage/save_aigc_task"
                            };
                            diagError.UserFriendlyMessage = "后台流程保存失败，请检查磁盘空间或重试！";
                            detailedLog.AppendLine($"[错误] {diagError.ErrorMessage}");
                            
                            // 输出详细日志到文件
                            Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                            
                            // The full step log rides along as InnerExceptionMessage, showing how
                            // far the pipeline got before failing.
                            diagError.InnerExceptionMessage = detailedLog.ToString();
                            // The error is filed under the group's merge name.
                            Step_Watch.Report_Error_InGroup(mergeName, diagError);
                            
                            Loger.error(diagError.ErrorMessage);
                            // The user-facing text is translated with PepeLang.trans and published
                            // as a UI_Error message.
                            MsgManager.PublishMsg(
                                PubMsgType.Message,
                                new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans(diagError.UserFriendlyMessage) }
                            );
                            return;
                        }
                        detailedLog.AppendLine($"[步骤2完成] AIGC任务保存成功");
                        try
                        {
                            // A listener exception is logged and swallowed so the pipeline carries
                            // on. The listener is null after AddTaskToQueue_AigcRetry unless it
                            // was reassigned.
                            ginfo.ContextProcessStateChangeAction?.Invoke();
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }

                        detailedLog.AppendLine($"[步骤3] 开始执行照片结果合成");
                        // Merges the result from the cached make-photo event and print parameters,
                        // with false as the final argument.
                        bresult = MainWindow.winmain.EVENT_make_pho_result_actualdo(ev_makepho, ginfo, print_param_lst, false);

                        if (!bresult)
                        {
                            restore_gctask(ginfo);
                            
                            var diagError = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.ImageMergeFailed,
                                ErrorMessage = $"后台流程合成失败：TaskUID={taskUid}, MergeName={mergeName}",
                                Severity = ApiErrorType.ImageMergeFailed.GetSeverity(),
                                CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                                ApiUrl = "LocalProcess/EVENT_make_pho_result_actualdo"
                            };
                            diagError.UserFriendlyMessage = "照片合成失败，请检查模板配置或重新拍照！";
                            detailedLog.AppendLine($"[错误] {diagError.ErrorMessage}");
                            
                            // 输出详细日志到文件
                            Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                            
                            diagError.InnerExceptionMessage = detailedLog.ToString();
                            Step_Watch.Report_Error_InGroup(mergeName, diagError);
                            
                            Loger.error(diagError.ErrorMessage);
                            MsgManager.PublishMsg(
                                PubMsgType.Message,
                                new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans(diagError.UserFriendlyMessage) }
                            );
                            return;
                        }
                        detailedLog.AppendLine($"[步骤3完成] 照片结果合成成功");

                        detailedLog.AppendLine($"[步骤4] 开始光栅处理");
                        // rasterError is filled by ExecuteBackgroundRaster and used only when it
                        // returns false.
                        bresult = RasterHelper.ExecuteBackgroundRaster(ginfo, out string rasterError);
                        if (!bresult)
                        {
                            // This failure branch restores and logs but files no group error
                            // report and publishes no UI message, unlike the other steps.
                            restore_gctask(ginfo);
                            detailedLog.AppendLine($"[错误] {rasterError}");
                            Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                            Loger.error($"后台重试光栅处理失败，停止上传和完成：组号={mergeName}，{rasterError}");
                            return;
                        }
                        detailedLog.AppendLine($"[步骤4完成] 光栅处理完成");

                        detailedLog.AppendLine($"[步骤5] 开始对截过图进行二次平台处理");
                        // The second platform pass gets a fresh, empty do_event_info plus this
                        // context.
                        bresult = ServerVersionHelper.do_ext_mergeresult_ai_process(new do_event_info(), ginfo);

                        if (!bresult)
                        {
                            restore_gctask(ginfo);
                            
                            var diagError = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.AiProcessFailed,
                                ErrorMessage = $"后台流程对截过图进行二次平台请求时失败：TaskUID={taskUid}, MergeName={mergeName}",
                                Severity = ApiErrorType.AiProcessFailed.GetSeverity(),
                                CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                                ApiUrl = "ServerVersionHelper/do_ext_mergeresult_ai_process"
                            };
                            diagError.UserFriendlyMessage = "图片二次处理失败，请重试或联系客服！";
                            detailedLog.AppendLine($"[错误] {diagError.ErrorMessage}");
                            
                            // 输出详细日志到文件
                            Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                            
                            diagError.InnerExceptionMessage = detailedLog.ToString();
                            Step_Watch.Report_Error_InGroup(mergeName, diagError);
                            
                            Loger.error(diagError.ErrorMessage);
                            MsgManager.PublishMsg(
                                PubMsgType.Message,
                                new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans(diagError.UserFriendlyMessage) }
                            );
                            return;
                        }
                        detailedLog.AppendLine($"[步骤5完成] 二次平台处理成功");
                        {
                            {
                                // Printing is queued on another pool thread that is not awaited.
                                // Steps 6–8 run without waiting for it, and a failure at step 8
                                // does not withdraw the print.
                                string mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo); Task.Run(new Action(() =>
                                {
                                    try
                                    {
                                        BackgroundTaskManager.AddPrintTask(mergename);
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error(ex);
                                    }
                                }));
                            }
                            detailedLog.AppendLine($"[步骤6] 设置上下文状态为LayoutMergeDone");
                            // The state is set before the final save, so the saved task records
                            // LayoutMergeDone.
                            ginfo.ContextProcessState = PhotoApp.Enums.ContextProcessState.LayoutMergeDone;

                            detailedLog.AppendLine($"[步骤7] 清空AIGC任务UID");
                            ServerVersionHelper.do_ext_empty_aigc_taskuid(null, ginfo);
                            detailedLog.AppendLine($"[步骤8] 保存最终任务状态");
                            // The final save persists the new state and the cleared task UID; on
                            // failure the queue is restored as in step 2.
                            bresult = PlatHelper.save_aigc_task();
                            if (!bresult)
                            {
                                restore_gctask(ginfo);
                                
                                var diagError = new ApiErrorDiagnostics
                                {
                                    ErrorType = ApiErrorType.LocalStorageFailed,
                                    ErrorMessage = $"后台流程存储完成状态时失败：TaskUID={taskUid}, MergeName={mergeName}",
                                    Severity = ApiErrorType.LocalStorageFailed.GetSeverity(),
                                    CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                                    ApiUrl = "LocalStorage/save_aigc_task"
                                };
                                diagError.UserFriendlyMessage = "任务最终状态保存失败，请检查磁盘空间！";
                                detailedLog.AppendLine($"[错误] {diagError.ErrorMessage}");
                                
                                // 输出详细日志到文件
                                Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                                
                                diagError.InnerExceptionMessage = detailedLog.ToString();
                                Step_Watch.Report_Error_InGroup(mergeName, diagError);
                                
                                Loger.error(diagError.ErrorMessage);
                                MsgManager.PublishMsg(
                                    PubMsgType.Message,
                                    new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans(diagError.UserFriendlyMessage) }
                                );
                                return;
                            }
                            
                            try
                            {
                                Loger.info("后台流程存储完成，成功：aigc-taskuid:" + ginfo.curr_aigc_taskuid + "，" + FileNameHelper.GetFmtName("{mergename}", "", ginfo));
                                // This is the second notification to the listener, now after the
                                // final save; history clients are then told to reload.
                                ginfo.ContextProcessStateChangeAction?.Invoke();
                                PhoHistClient.Hist_Msg_Server.TellClient_ReloadHistData();
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        try
                        { 
                            // Each do_event_info that SearchObjectsWithAttribute finds in
                            // ev_upload is pointed at this context and merge name, so the upload
                            // acts on this group.
                            foreach (var item_uidto in StaticTool.SearchObjectsWithAttribute<do_event_info>(ev_upload))
                            {
                                item_uidto.ginfo = ginfo;
                                item_uidto.aigc_mergename = mergeName;
                            }
                            // The upload runs only after every step succeeded. Its own catch means
                            // an upload exception is logged without triggering the restore in the
                            // outer catch.
                            UI_INST.do_events(ev_upload);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        } 
                    }
                    catch (Exception ex)
                    { 
                        // For exceptions not handled inside the steps, the restore is attempted in
                        // its own try so that a second failure is only logged. A generic message
                        // is then shown, and no group error report is filed.
                        Loger.error(ex);
                        try { restore_gctask(ginfo); } catch (Exception rex) { Loger.error(rex); }
                        MsgManager.PublishMsg(PubMsgType.Message, new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans("后台处理异常，任务已保留，请重试！") });
                    }
                }
                ));
        }

        /// <summary>
        /// Runs only when the initial list is non-null and non-empty. In that case the current
        /// queue is replaced by a new list holding the same items and the task is saved; the save
        /// result is not checked. For example, init ["a","b"] with current ["b"] leaves current as
        /// ["a","b"]. A null or empty init leaves everything unchanged and skips the save.
        /// </summary>
        private static void restore_gctask(GlobalInfoInst ginfo)
        {
            if(ginfo.gc_task_ele_queue_dict_init!=null && ginfo.gc_task_ele_queue_dict_init.Any())
            {
                ginfo.gc_task_ele_queue_dict = new List<string>();
                ginfo.gc_task_ele_queue_dict.AddRange(ginfo.gc_task_ele_queue_dict_init);
                PlatHelper.save_aigc_task();
            }
        }
    }
}
