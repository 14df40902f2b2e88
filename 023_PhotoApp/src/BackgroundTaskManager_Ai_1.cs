/*
 * Queues a photo group for deferred AI-generated processing and finishes it later on background
 * threads. AddTaskToQueue_Aigc must run while GlobalInfo.Instance still describes the current
 * session. It copies that state into a standalone GlobalInfoInst (ginfo) and caches cloned
 * template events and print parameters in it. It registers ginfo under its merge name in memory
 * and in the on-disk cache, switches the UI to the QR and print-wait view, and attaches
 * do_aigc_group_finish as ginfo.Action_Aigc_Group_Finish. When that callback fires for group 1, a
 * worker runs these steps in order: persist, compose, raster, server processing, print queue,
 * final persist, enable upload. Each checked step that fails calls restore_gctask, which refills
 * the work list from its initial copy and saves it, so the task stays retryable.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using PhotoApp.Data;
using PhotoApp.Enums;
using PhotoApp.Module;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
namespace PhotoApp
{
    /// <summary>
    /// Holds only static methods; state is shared through GlobalInfo, PhoContextCache and the
    /// per-task ginfo object passed between the methods.
    /// </summary>
    public class BackgroundTaskManager_Ai_1
    {
        /// <summary>
        /// Order matters here: every value is read from the live GlobalInfo.Instance before its
        /// task uid is cleared further down, and the callback attached at the end is the only link
        /// to the finishing step.
        /// </summary>
        internal static void AddTaskToQueue_Aigc()
        {
            string currentGroupName = GlobalInfo.Instance.curr_aigc_taskuid;
            // Resolved from the live instance, this name keys the global ginfo dictionary below
            // and appears in the log messages.
            string fmtname = FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance);
            // Registers the call under the merge name for retry, marks that group's step state,
            // and asks subscribers to refresh task status without waiting for them.
            TaskRetryHelper.AddApiCall("AddTaskToQueue_Aigc", FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance));
            Step_Watch_DataHelper.UpdateTaskState_Back_1(FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance));
            MsgManager.PublishMsgToSubscriber_NoWait("refresh_taskstatus");
            ServerVersionHelper.do_ext_set_upload_item_enable(new do_event_info(), GlobalInfo.Instance);
            // 先获取 "img_real_1_next_tmplt-edit"
            var currentGroupInfo = MainWindow.solu_code_item_dict["img_real_1_next_tmplt-edit"];
            // Works on a clone so that convert_vars_to_static and later edits never touch the
            // shared template held in solu_code_item_dict.
            currentGroupInfo = StaticTool.DeepCopy(currentGroupInfo);
            BackgroundTaskManager.convert_vars_to_static(currentGroupInfo); //转静态类型对象序列化
            // 提取当前分组对象中的所有 do_event_info 类型对象
            var eventSearchItems = StaticTool.SearchObjectsWithAttribute<do_event_info>(currentGroupInfo);
            //先去拿到对应的 ev_makepho 的克隆事件
            do_event_info ev_makepho = StaticTool.DeepCopy(eventSearchItems.FirstOrDefault(A => A.id == ("id-ev-make-pho-result-merge")));
            do_event_info ev_upload = StaticTool.DeepCopy(eventSearchItems.FirstOrDefault(A => A.id == ("id-upload-merge-result")));
            // Print parameters, such as QR settings, are computed now from the current session and
            // cached for the composition step that runs later.
            var print_param_lst = MainWindow.winmain.EVENT_make_pho_result_prepareparam(ev_makepho);
            //id-ev-api-3d
            //2024-12-02  notes : BUG修复开启 ：必须要克隆方式去拿，不能直接从 dict 引用 ，这样会在之后流程中修改原数据引发BUG
            var ev_api3d_item = eventSearchItems.Where(A => A.id == ("id-ev-api-3d")).FirstOrDefault();
            // The 3D event is optional: when the template has no event with this id, null is
            // passed on to raster preparation.
            do_event_info ev_api3d = ev_api3d_item == null ? null : StaticTool.DeepCopy(ev_api3d_item);
            // Builds ginfo by deep-copying the global instance, serializing it to JSON, passing
            // that text through GetFmtNameForJsonStringValues and deserializing the result. The
            // snapshot is therefore detached from later changes to the live instance.
            GlobalInfoInst ginfo = JsonConvert.DeserializeObject<GlobalInfoInst>(FileNameHelper.GetFmtNameForJsonStringValues(ImgHelper.ToJsonStr(StaticTool.DeepCopy(GlobalInfo.Instance))));
            //【修复-20260321】 后台跑发送AIGC请求时，改掉缓存目录常量，否则容易和实时的互相覆盖影响
            ginfo.key_val_dict["{cache-dir-name}"] = FileNameHelper.GetFmtName("{cache-dir-name}", "");
            ginfo.key_val_dict["{cache-dir-path}"] = FileNameHelper.GetFmtName("{cache-dir-path}", "");
            // 【2026-04-01 光栅化改造 P1】预构建光栅化快照
            // 此时 ginfo 包含本轮拍摄+用户选择的模板，快照为"第一次"展示值
            bool rasterPrepared = RasterHelper.PrepareBackgroundRasterEvent(ginfo, ev_api3d, print_param_lst, out var ev_api3d_raster, out var rasterErrorMsg);
            if (!rasterPrepared) {
                ginfo.key_val_dict["background-raster-prepare-error"] = rasterErrorMsg;
                Loger.error($"稍后领取光栅快照准备失败：组号={fmtname}，{rasterErrorMsg}");
            }
            // These cached fields are what do_aigc_group_finish reads back instead of querying the
            // template again.
            ginfo.aigccache_ev_makepho = ev_makepho;
            ginfo.aigccache_ev_upload = ev_upload;
            ginfo.aigccache_ev_3d = ev_api3d_raster; // 使用光栅化后的事件定义
            //存储打印 二维码 等参数
            ginfo.aigccache_print_param_lst = print_param_lst;
            //将数据设置成对应 全局 缓存进来【分组顺序命名】
            GlobalInfo.mergename_global_dict[fmtname] = ginfo;
            //【2026-03-21】在线程后台流程中，数据流转后必须将新的上下文存储定稿到本地缓存文件
            PhoContextCache.groupno_ginfo_dict_cache[FileNameHelper.GetFmtName("{mergename}", "", ginfo)] = ImgHelper.ToJsonStr(ginfo);
            // The JSON saved here was taken on the previous line, before slt-effect-no is set
            // below, so the cached copy holds the value from before that change.
            PhoContextCache.groupno_ginfo_dict_cache_save();
            //设置彩白色模式为1，由AI确定为不动图： Photo\template\test-project-v2\s4-img_id_tmplt-mergeaigc
            ginfo.key_val_dict["slt-effect-no"] = "1";
            //先显示二维码（轻量级阻塞，为了有使用计数）
            bool result = ServerVersionHelper.do_ext_get_ephoto_qr(null, ginfo);
            //设置二维码图片
            result = MainWindow.winmain.EVENT_make_pho_qr(new do_event_info() { }, ginfo);
            //【2026-03-19 重要】在后台流程中清空当前AIGC任务标记
            ServerVersionHelper.do_ext_empty_aigc_taskuid(null, GlobalInfo.Instance);
            //都处理完成后延时保存任务到硬盘 500ms
            Task.Delay(500).ContinueWith(t => { try { PlatHelper.save_aigc_task(); Loger.info("AI任务数据保存成功"); } catch (Exception ex) { Loger.error($"[P0-1修复] AI任务数据保存失败: {ex.Message}"); Loger.error($"堆栈: {ex.StackTrace}"); try { System.Threading.Thread.Sleep(1000); PlatHelper.save_aigc_task(); Loger.info("AI任务数据保存重试成功"); } catch (Exception retryEx) { Loger.error($"[P0-1修复] AI任务数据保存重试失败: {retryEx}"); } } });//异步保存到本地,
            // The delegate captures this ginfo, so whoever invokes Action_Aigc_Group_Finish later
            // drives the finishing step for exactly this task.
            ginfo.Action_Aigc_Group_Finish = delegate (int groupnum)
            {
                do_aigc_group_finish(ginfo, groupnum);
            };
            // Queued with a 50 ms delay so the history list reloads after the task has been
            // registered.
            UI_INST.do_events(new do_event_info() { do_event = eventtype.event_ext, do_event_delay = 50, do_event_param = new param_info() { target_uicode = "hist-lst" }, event_ext_name = "reload_hist_data" });//刷新历史记录列表
            // Target codes are comma-separated lists; this call and the next three refresh the QR
            // and print-template images, hide the loading and print containers, show the QR and
            // waiting indicators, and open the print page.
            result = MainWindow.winmain.EVENT_update_img_source_uwp(new do_event_info() { do_event = eventtype.update_img_source, is_asyn= false, do_event_param = new param_info() { target_uicode = "curr_qr_printtmplt,s2-curr_qr_printtmplt,print-curr_slt_printtmplt-init,print-curr_slt_printtmplt-init2," } }, ginfo);
            result = MainWindow.winmain.EVENT_hide_uwp(new do_event_info() { do_event = eventtype.hide, do_event_param = new param_info() { target_uicode = "loading-when-qr,s2-loading-when-qr,container_prt_phoresult,container-print-all" } }, ginfo);
            result = MainWindow.winmain.EVENT_visible_uwp(new do_event_info() { do_event = eventtype.visible, do_event_param = new param_info() { target_uicode = "curr_qr_printtmplt,s2-curr_qr_printtmplt,container_modeback_prt_phoinit,loading-when-aigcdoing,loading-when-prt-init" } }, ginfo);
            result = MainWindow.winmain.EVENT_add_page(new do_event_info() { do_event = eventtype.add_page, do_event_param = new param_info() { target_uicode = "page_to_print" } }, ginfo);
            // The 1000 ms delay lets the loading animation resume only after the page has opened.
            result = MainWindow.winmain.EVENT_event_ext_uwp(new do_event_info() { do_event = eventtype.event_ext, do_event_delay = 1000, event_name = "延迟于页面打开，防止被暂停所有动画", do_event_param = new param_info() { target_uicode = "loading-when-prt-init" }, event_ext_name = "resume-loading" }, ginfo);
            // Fire-and-forget: it reads the size of the first init image, whose path is formatted
            // from ginfo (for example the cache directory name, then init, then the merge name
            // followed by -1.jpg), and scales the print containers to it; a missing or unreadable
            // file is only logged.
            Task.Run(()=> 
            {
                try
                {
                    var srcdstfilepath_internal = FileNameHelper.absolutePath(FileNameHelper.GetFmtName($"{{cache-dir-name}}\\init\\{{mergename}}-1.jpg", "", ginfo));
                    var img = System.Drawing.Image.FromFile(srcdstfilepath_internal);
                    var imgsize = img.Size;
                    // Disposed as soon as the size is read, so the file is not left locked while
                    // later steps may still need it.
                    img.Dispose();
                    foreach (var uicode in new string[] { "d3-prt-common" })
                    {
                        ServerVersionHelper.set_size_to_scale_baseon_sizeinit(uicode,imgsize.Width,imgsize.Height,true);

                    }
                    ServerVersionHelper.set_size_to_scale_baseon_sizeinit("container_modeback_prt_phoinit", imgsize.Width, imgsize.Height);
                }
                catch (Exception ex)
                {
                     Loger.error(ex);

                }
            });
        }
        /// <summary>
        /// =====【静态后台流程】AIGC结果合成与数据处理流程
        /// </summary>
        /// <param name="ginfo"></param>
        /// <param name="groupnum"></param>
        internal static void do_aigc_group_finish(GlobalInfoInst ginfo, int groupnum)
        {
            // Uses the events and print parameters cached in ginfo by AddTaskToQueue_Aigc. The
            // caller returns at once because all work runs in Task.Run, and only group number 1
            // starts the pipeline.
            var ev_makepho = ginfo.aigccache_ev_makepho;
            var ev_upload = ginfo.aigccache_ev_upload;
            var print_param_lst = ginfo.aigccache_print_param_lst;

            // 【2026-04-11 日志打通】: 构建本次执行的详细日志
            var detailedLog = new System.Text.StringBuilder();
            // A null uid is shown as N/A; this local keeps the value for messages even after the
            // uid is cleared in step 7.
            string taskUid = ginfo.curr_aigc_taskuid ?? "N/A";
            string mergeName = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            detailedLog.AppendLine($"========== AI合成后台处理详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailedLog.AppendLine($"[入参] TaskUID: {taskUid}, MergeName: {mergeName}, GroupNum: {groupnum}");
            // Any other group number returns here, and the log header built so far is dropped
            // without being written.
            if (groupnum != 1)
            {
                return;
            }

            // 使用 new Action 然后 Task.Run 的方式执行异步操作
            Task.Run(new Action(() =>
            {
                Thread.Sleep(200);
                // [P0-2修复] 步骤1-6: 执行核心业务逻辑,包裹nested try-catch
                try
                {
                    // 步骤1: 设置上下文状态
                    detailedLog.AppendLine("[步骤1] 设置上下文状态为AigcDone");
                    // The state is set before the first save so that the persisted record already
                    // shows AigcDone.
                    ginfo.ContextProcessState = ContextProcessState.AigcDone;

                    // [P0-1修复] 步骤2: 第一次保存,使用强保存方法
                    detailedLog.AppendLine("[步骤2] 保存AIGC任务到本地");
                    bool stepResult = PlatHelper.save_aigc_task();
                    if (!stepResult)
                    {
                        // Each failure block follows the same pattern: restore the queue first,
                        // then write the accumulated step log, report diagnostics for the group,
                        // log the error, show a translated message and return, so no later step
                        // runs.
                        restore_gctask(ginfo);
                        ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.LocalStorageFailed,
                            ErrorMessage = $"后台流程存储失败：TaskUID={taskUid}, MergeName={mergeName}",
                            Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.LocalStorageFailed),
                            CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                            ApiUrl = "LocalStorage/save_aigc_task"
                        };
                        diagnostics.UserFriendlyMessage = "后台流程保存失败，请检查磁盘空间或重试！";
                        //加入日志集中打通
                        detailedLog.AppendLine($"[错误] {diagnostics.ErrorMessage}");
                        // The log key joins the prefix, merge name and task uid; merge name G1
                        // with uid u7 gives API-G1-u7.
                        Loger.info_detail_group_api($"{"API-" +mergeName+ "-" +taskUid}", detailedLog.ToString());
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Step_Watch.Report_Error_InGroup(mergeName, diagnostics);
                        Loger.error(diagnostics.ErrorMessage);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                        return;
                    }
                    detailedLog.AppendLine("[步骤2完成] AIGC任务保存成功");

                    // Listener exceptions are swallowed so a faulty state-change handler cannot
                    // abort the pipeline.
                    try { ginfo.ContextProcessStateChangeAction?.Invoke(); } catch (Exception exx) { Loger.error(exx); }
                    
                    // 步骤3: 合成本地打印图【部分拍摄模式需要跳过】
                    detailedLog.AppendLine("[步骤3] 开始执行照片结果合成");
                    // Composition uses the event and print parameters prepared at queue time, not
                    // the current session's values.
                    stepResult = MainWindow.winmain.EVENT_make_pho_result_actualdo(ev_makepho, ginfo, print_param_lst);
                    if (!stepResult)
                    {
                        restore_gctask(ginfo);
                        ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.ImageMergeFailed,
                            ErrorMessage = $"后台流程合成失败：TaskUID={taskUid}, MergeName={mergeName}",
                            Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.ImageMergeFailed),
                            CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                            ApiUrl = "LocalProcess/EVENT_make_pho_result_actualdo"
                        };
                        diagnostics.UserFriendlyMessage = "照片合成失败，请检查模板配置或重新拍照！";
                        //加入日志集中打通
                        detailedLog.AppendLine($"[错误] {diagnostics.ErrorMessage}");
                        Loger.info_detail_group_api($"{"API-" +mergeName+ "-" +taskUid}", detailedLog.ToString());
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Step_Watch.Report_Error_InGroup(mergeName, diagnostics);
                        Loger.error(diagnostics.ErrorMessage);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                        return;
                    }
                    detailedLog.AppendLine("[步骤3完成] 照片结果合成成功");

                    // 步骤3补充: 在服务器接口接收前，先执行后台光栅【用于分享成功后生成光栅图绑定二维码】
                    detailedLog.AppendLine("[步骤4] 开始光栅处理");
                    // Must succeed before the server step, since its output is bound to the QR
                    // after sharing. On failure the queue is restored and an error is logged and
                    // shown, but no Step_Watch diagnostics are reported, unlike the other steps.
                    stepResult = RasterHelper.ExecuteBackgroundRaster(ginfo, out var rasterErrorMsg);
                    if (!stepResult)
                    {
                        // 失败回退：清理任务状态，保留任务不阻塞主流程
                        restore_gctask(ginfo);
                        detailedLog.AppendLine($"[错误] {rasterErrorMsg}");
                        Loger.info_detail_group_api($"{"API-" +mergeName+ "-" +taskUid}", detailedLog.ToString());
                        Loger.error($"稍后领取光栅处理失败，停止上传和完成：组号={mergeName}，{rasterErrorMsg}");
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("后台光栅处理失败，任务已保留，请重试！"));
                        return;
                    }
                    detailedLog.AppendLine("[步骤4完成] 光栅处理完成");

                    //步骤4: 对截图后，请求平台接口，进行二次处理
                    detailedLog.AppendLine("[步骤5] 开始对截过图进行二次平台处理");
                    // Sends the composed result for processing on the platform; a false result
                    // restores the queue and stops before printing.
                    stepResult = ServerVersionHelper.do_ext_mergeresult_ai_process(new do_event_info() { }, ginfo);
                    if (!stepResult)
                    {
                        //一旦失败，回退此次任务出队
                        restore_gctask(ginfo);
                        ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.AiProcessFailed,
                            ErrorMessage = $"后台流程对截过图进行二次平台请求时失败：TaskUID={taskUid}, MergeName={mergeName}",
                            Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.AiProcessFailed),
                            CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                            ApiUrl = "ServerVersionHelper/do_ext_mergeresult_ai_process"
                        };
                        diagnostics.UserFriendlyMessage = "图片二次处理失败，请重试或联系客服！";
                        //加入日志集中打通
                        detailedLog.AppendLine($"[错误] {diagnostics.ErrorMessage}");
                        Loger.info_detail_group_api($"{"API-" +mergeName+ "-" +taskUid}", detailedLog.ToString());
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Step_Watch.Report_Error_InGroup(mergeName, diagnostics);
                        Loger.error(diagnostics.ErrorMessage);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                        return;
                    }
                    detailedLog.AppendLine("[步骤5完成] 二次平台处理成功");

                    //步骤5: 将截图加入打印队列
                    //异步加入打印队列，防止卡死UI
                    var code = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
                    Task.Run(new Action(() =>
                    {
                        try { BackgroundTaskManager.AddPrintTask(code); }
                        catch (Exception ex) { Loger.error(ex); }
                    }));

                    detailedLog.AppendLine("[步骤6] 设置上下文状态为LayoutMergeDone");
                    ginfo.ContextProcessState = ContextProcessState.LayoutMergeDone;

                    //清空AIGC标记
                    detailedLog.AppendLine("[步骤7] 清空AIGC任务UID");
                    // This clears the uid on ginfo itself, now that the pipeline has passed its
                    // last remote step.
                    ServerVersionHelper.do_ext_empty_aigc_taskuid(null, ginfo);

                    // [P0-1修复] 步骤8: 最后一次保存 - 【2026-03-22 开始启用强保存】确保状态已持久化,防止应用退出后数据丢失
                    detailedLog.AppendLine("[步骤8] 保存最终任务状态");
                    // If this final save fails, the queue is restored even though composition and
                    // server processing already succeeded, so a retry repeats them.
                    stepResult = PlatHelper.save_aigc_task(); // 先保存到硬盘，确保结果不丢失
                    if (!stepResult)
                    {
                        restore_gctask(ginfo);
                        ApiErrorDiagnostics diagnostics = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.LocalStorageFailed,
                            ErrorMessage = $"后台流程存储完成状态时失败：TaskUID={taskUid}, MergeName={mergeName}",
                            Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.LocalStorageFailed),
                            CallerMethod = "BackgroundTaskManager_Ai_1.do_aigc_group_finish",
                            ApiUrl = "LocalStorage/save_aigc_task"
                        };
                        diagnostics.UserFriendlyMessage = "任务最终状态保存失败，请检查磁盘空间！";
                        //加入日志集中打通
                        detailedLog.AppendLine($"[错误] {diagnostics.ErrorMessage}");
                        Loger.info_detail_group_api($"{"API-" +mergeName+ "-" +taskUid}", detailedLog.ToString());
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Step_Watch.Report_Error_InGroup(mergeName, diagnostics);
                        Loger.error(diagnostics.ErrorMessage);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                        return;
                    }

                    try
                    {
                        // Listeners and the history client are notified only after the final state
                        // has been saved.
                        Loger.info("后台流程存储完成，成功：aigc-taskuid:" + ginfo.curr_aigc_taskuid + "，" + FileNameHelper.GetFmtName("{mergename}", "", ginfo));
                        ginfo.ContextProcessStateChangeAction?.Invoke();
                        PhoHistClient.Hist_Msg_Server.TellClient_ReloadHistData();
                    }
                    catch (Exception exx) { Loger.error(exx); }

                    //开放手动上传
                    try
                    {
                        // Every event nested in the cached upload event is pointed at this task's
                        // ginfo and merge name before dispatch, so the upload acts on this task
                        // rather than on the live session; errors here are only logged.
                        var upload_events = StaticTool.SearchObjectsWithAttribute<do_event_info>(ev_upload);
                        foreach (var item in upload_events)
                        {
                            item.ginfo = ginfo; item.aigc_mergename = mergeName;
                        }
                        UI_INST.do_events(ev_upload);
                    }
                    catch (Exception exx) { Loger.error(exx); }
                }
                catch (Exception exx)  // 这是 [P0-2修复] 的外层 try-catch
                {
                    // Catches anything the inner steps did not handle so an exception cannot
                    // escape the background delegate; the task is restored to the queue here too.
                    Loger.error(exx);
                    // Restoring has its own guard so a second failure inside the catch cannot
                    // escape the background delegate.
                    try { restore_gctask(ginfo); } catch (Exception rex) { Loger.error(rex); }
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("后台处理异常，任务已保留，请重试！"));
                }
            }));
        }
        /// <summary>
        /// 还原task
        /// </summary>
        /// <param name="ginfo"></param>
        private static void restore_gctask(GlobalInfoInst ginfo)
        {
            //将任务重新归队回数据
            if (ginfo.gc_task_ele_queue_dict_init != null && ginfo.gc_task_ele_queue_dict_init.Any())
            {
                // A fresh list is filled from the initial copy, so later changes to the working
                // list leave the initial list untouched. If the initial list has two entries, the
                // working list ends up with those two whatever it held before. A null or empty
                // initial list leaves everything as it is and saves nothing.
                ginfo.gc_task_ele_queue_dict = new List<string>();
                ginfo.gc_task_ele_queue_dict.AddRange(ginfo.gc_task_ele_queue_dict_init);
                // The save's return value is ignored, so a failed restore save goes unreported
                // here.
                PlatHelper.save_aigc_task();  //重试会再次添加任务
            }
        }
    }
}
