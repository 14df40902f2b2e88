/*
 * Caches what the template-edit next step needs so the group can be finished later, then runs that
 * finishing pipeline. AddOperateCache_TemplateEditNext copies the "img_real_1_next_tmplt-edit" ui
 * item and takes its make-photo, upload and optional 3D events. It also builds print parameters,
 * makes a detached copy of the context and prepares the raster event. All of these are stored in
 * the copy's aigccache_* fields, and the copy is registered by merge name in the global dictionary
 * and the context cache. do_group_finish later reads those fields and runs the same ordered steps
 * as the AI retry path, but synchronously on the caller's thread and with no group-number check.
 * restore_gctask resets the element queue after a failed step.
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
    /// Static helpers only; the state they share travels on GlobalInfoInst objects and the global
    /// dictionaries.
    /// </summary>
    public class BackgroundTaskManager_TemplateEditNext
    { 
        /// <summary>
        /// The context registered here is a JSON round-trip copy of inst, so later edits to inst do
        /// not reach the background run, and inst itself is not modified.
        /// </summary>
        internal static void AddOperateCache_TemplateEditNext(GlobalInfoInst inst)
        {
            string mergename = FileNameHelper.GetFmtName("{mergename}", "", inst);
            PhotoApp.Module.TaskRetryHelper.AddApiCall("AddOperateCache_TemplateEditNext", FileNameHelper.GetFmtName("{mergename}", "", inst));
 
            // convert_vars_to_static is applied to the DeepCopy result rather than to the entry
            // held in solu_code_item_dict.
            uiitem_base uiitem_base = MainWindow.solu_code_item_dict["img_real_1_next_tmplt-edit"];
            uiitem_base = StaticTool.DeepCopy<uiitem_base>(uiitem_base);
            BackgroundTaskManager.convert_vars_to_static(uiitem_base);

            List<do_event_info> event_lst = StaticTool.SearchObjectsWithAttribute<do_event_info>(uiitem_base);

            // FirstOrDefault takes the first event with the matching id and yields null when none
            // exists.
            do_event_info ev_makepho = StaticTool.DeepCopy(event_lst.FirstOrDefault(a => a.id == "id-ev-make-pho-result-merge"));
            do_event_info ev_upload = StaticTool.DeepCopy(event_lst.FirstOrDefault(a => a.id == "id-upload-merge-result"));

            // Print parameters are prepared now, with null as the second argument, and kept for
            // the later merge.
            Dictionary<int, object> print_param_lst = MainWindow.winmain.EVENT_make_pho_result_prepareparam(ev_makepho, null);

            do_event_info ev_3d_src = event_lst.FirstOrDefault(a => a.id == "id-ev-api-3d");
            // The 3D event is optional: null when the item has none, otherwise a copy.
            do_event_info ev_3d = ev_3d_src == null ? null : StaticTool.DeepCopy(ev_3d_src);

            // Copies inst, serializes it, passes the JSON text through
            // GetFmtNameForJsonStringValues and deserializes the result. The cached context
            // therefore holds what that call returns rather than inst's raw string values.
            GlobalInfoInst ginfo_cache = JsonConvert.DeserializeObject<GlobalInfoInst>
                (FileNameHelper.GetFmtNameForJsonStringValues(ImgHelper.ToJsonStr(StaticTool.DeepCopy(inst))));

            // Stores the cache directory name and path as they are at caching time, for the
            // background run to use.
            ginfo_cache.key_val_dict["{cache-dir-name}"] = FileNameHelper.GetFmtName("{cache-dir-name}");
            ginfo_cache.key_val_dict["{cache-dir-path}"] = FileNameHelper.GetFmtName("{cache-dir-path}");

            // A failed raster preparation does not stop caching. The error is kept under
            // "background-raster-prepare-error" and logged, and whatever raster_event holds is
            // still stored below.
            if (!RasterHelper.PrepareBackgroundRasterEvent(ginfo_cache, ev_3d, print_param_lst, out do_event_info raster_event, out string rasterError))
            {
                ginfo_cache.key_val_dict["background-raster-prepare-error"] = rasterError;
                Loger.error($"编辑页后台光栅快照准备失败：组号={mergename}，{rasterError}");
            }

            // These four fields are the inputs do_group_finish reads back; it does not rebuild
            // them.
            ginfo_cache.aigccache_ev_makepho = ev_makepho;
            ginfo_cache.aigccache_ev_upload = ev_upload;
            ginfo_cache.aigccache_ev_3d = raster_event;
            ginfo_cache.aigccache_print_param_lst = print_param_lst;
             
            // Replaces any context already registered under this merge name.
            GlobalInfo.mergename_global_dict[mergename] = ginfo_cache;
            // Both saves run on pool threads and are not awaited, so this method returns before
            // either finishes.
            Task.Run(PlatHelper.save_aigc_task);

            PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache[FileNameHelper.GetFmtName("{mergename}", "", ginfo_cache)] = 
                ImgHelper.ToJsonStr(ginfo_cache);
            Task.Run(PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache_save);
        }

        /// <summary>
        /// Runs every step on the calling thread and returns nothing. Results surface through logs,
        /// group error reports, UI messages and the saved task state. It depends on the aigccache_*
        /// fields set by AddOperateCache_TemplateEditNext.
        /// </summary>
        internal static void do_group_finish(GlobalInfoInst ginfo)
        {
            var ev_makepho = ginfo.aigccache_ev_makepho;
            var ev_upload = ginfo.aigccache_ev_upload;
            var print_param_lst = ginfo.aigccache_print_param_lst;
            
            var detailedLog = new System.Text.StringBuilder();
            // Captured before step 7 clears the UID, so later messages and the log file key keep
            // the original value; "N/A" is used when it is null.
            string taskUid = ginfo.curr_aigc_taskuid ?? "N/A";
            string mergeName = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            
            detailedLog.AppendLine($"========== AI合成后台处理详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailedLog.AppendLine($"[入参] TaskUID: {taskUid}, MergeName: {mergeName} ");
            
            try
            {
                detailedLog.AppendLine($"[步骤1] 设置上下文状态为AigcDone");
                ginfo.ContextProcessState = PhotoApp.Enums.ContextProcessState.AigcDone;
                
                detailedLog.AppendLine($"[步骤2] 保存AIGC任务到本地");
                // Step 2 has to succeed before any merge work starts; on false the queue is
                // restored and the pipeline stops.
                bool bresult = PlatHelper.save_aigc_task();
                
                if (!bresult)
                {
                    // Restoring first leaves the element queue at its initial list before the
                    // failure is reported.
                    restore_gctask(ginfo);
                    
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
                    
                    Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                    
                    // The step log so far becomes InnerExceptionMessage, so the group error report
                    // shows which step failed.
                    diagError.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(mergeName, diagError);
                    
                    Loger.error(diagError.ErrorMessage);
                    MsgManager.PublishMsg(
                        PubMsgType.Message,
                        new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans(diagError.UserFriendlyMessage) }
                    );
                    return;
                }
                detailedLog.AppendLine($"[步骤2完成] AIGC任务保存成功");
                try
                {
                    // An exception from the listener is logged and does not abort the pipeline.
                    ginfo.ContextProcessStateChangeAction?.Invoke();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
                
                detailedLog.AppendLine($"[步骤3] 开始执行照片结果合成");
                // Merges using the cached make-photo event and print parameters, with false as the
                // last argument.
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
                // rasterError is meaningful only when ExecuteBackgroundRaster returns false.
                bresult = RasterHelper.ExecuteBackgroundRaster(ginfo, out string rasterError);
                if (!bresult)
                {
                    restore_gctask(ginfo);
                    detailedLog.AppendLine($"[错误] {rasterError}");
                    Loger.info_detail_group_api("API-" + mergeName + "-" + taskUid, detailedLog.ToString());
                    Loger.error($"编辑页后台光栅处理失败，停止上传和完成：组号={mergeName}，{rasterError}");
                    // This branch publishes a fixed translated message and files no group error
                    // report, unlike the other failing steps.
                    MsgManager.PublishMsg(
                        PubMsgType.Message,
                        new object[] { PhotoApp.Enums.LogMessageType.UI_Error, PepeLang.trans("后台光栅处理失败，任务已保留，请重试！") }
                    );
                    return;
                }
                detailedLog.AppendLine($"[步骤4完成] 光栅处理完成");
                
                detailedLog.AppendLine($"[步骤5] 开始对截过图进行二次平台处理");
                // The second platform pass receives a new, empty do_event_info together with this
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
                        // Printing is queued on a separate pool thread that nothing waits for, so
                        // steps 6–8 continue at once.
                        string mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo); Task.Run(new Action(() =>
                        {
                            try
                            {
                                // Exceptions from queueing the print are caught inside the
                                // delegate, because a Task.Run task that nobody awaits would
                                // otherwise lose them.
                                BackgroundTaskManager.AddPrintTask(mergename);
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    
                    detailedLog.AppendLine($"[步骤6] 设置上下文状态为LayoutMergeDone");
                    // Set before the final save, so LayoutMergeDone is what gets persisted.
                    ginfo.ContextProcessState = PhotoApp.Enums.ContextProcessState.LayoutMergeDone;

                    detailedLog.AppendLine($"[步骤7] 清空AIGC任务UID");
                    // Clears the context's AIGC task UID; the taskUid local above keeps the old
                    // value for messages.
                    ServerVersionHelper.do_ext_empty_aigc_taskuid(null, ginfo);
                    detailedLog.AppendLine($"[步骤8] 保存最终任务状态");
                    // The final save; on false the queue is restored and the upload events never
                    // run.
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
                        // The listener is notified a second time after the final save, and history
                        // clients are then told to reload.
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
                    // Each do_event_info found in ev_upload is bound to this context and merge
                    // name before the upload runs.
                    foreach (var item_uidto in StaticTool.SearchObjectsWithAttribute<do_event_info>(ev_upload))
                    {
                        item_uidto.ginfo = ginfo;
                        item_uidto.aigc_mergename = mergeName;
                    }
                    // The upload has its own catch, so its exceptions are logged here and never
                    // reach the outer catch.
                    UI_INST.do_events(ev_upload);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                } 
            }
            catch (Exception ex)
            { 
                // Exceptions not handled above are only logged; this path neither restores the
                // element queue nor shows a message.
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Runs only when the initial list is non-null and non-empty. It then replaces the current
        /// queue with a new list of the same items and saves the task without checking the result.
        /// Init ["x","y"] with current ["y"] becomes ["x","y"]; a null or empty init changes
        /// nothing.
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
