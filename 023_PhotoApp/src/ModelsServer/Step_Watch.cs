using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PhotoApp.Models;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// The task-step reporter. Every step of a photo task (keyed by its merge name) reports here
    /// whether it succeeded or failed; the step is written to the task-state store
    /// (Step_Watch_DataHelper, data\task.state.data). A report returns 2 when the user has cancelled
    /// the task (is_finish_all = 2), so the caller stops; otherwise 1 for success, 0 for failure.
    /// Steps with a TaskType below 15 are the main flow (the history's progress box lists them);
    /// 15 and up are the second AI pass.
    /// </summary>
    internal static class Step_Watch
    {
        internal const int STATE_FAILED = 0, STATE_OK = 1, STATE_CANCELLED = 2;

        // Step codes (TaskStep.TaskType) and the text shown for each.
        const float T_RequestTickcode = 1, T_UploadInitFile = 2, T_AI_1_StyleTask = 3, T_WaitAI_1_Result = 4,
            T_Phomaker_Final_Merge = 5, T_Phomaker_PrintFore = 6, T_Phomaker_Print = 7, T_Phomaker_PrintQr = 8,
            T_EPhotoV2_IsLast = 9, T_WaitVideoAfterEphoLast = 10, T_Upload = 11, T_RetryApi = 12, T_Group = 14,
            T_AI_2_StyleTask_Cienttasklist = 15, T_AI_2_StyleTask_MergeImgAI = 16, T_AI_2_Mode1_Phomaker = 17,
            T_AI_2_Mode1_Upload_ForeImg = 18, T_AI_2_Mode1_Upload_BackImg = 19, T_AI_2_Mode1_CallClienttasklist = 20,
            T_AI_2_Mode1_Result_Wait = 21, T_AI_2_Mode1_Result_Download = 22, T_AI_2_Mode1_Result_Epho_CommitLast = 23,
            T_AI_2_Mode1_Result_Wait2 = 24, T_AI_2_Mode1_Result_WaitVideo = 25, T_AI_2_Mode1_Result_DownloadVideo = 26,
            T_AI_2_Mode2_Result_Upload = 27, T_AI_2_Mode2_Result_Request = 28, T_AI_2_Mode2_Result_Wait = 29,
            T_AI_2_Mode2_Result_Download = 30, T_AI_2_Mode2_Result_Epho_CommitLast = 31;

        static readonly Dictionary<float, string> step_remark = new Dictionary<float, string>
        {
            { T_RequestTickcode, "请求单据" }, { T_UploadInitFile, "上传原图" }, { T_AI_1_StyleTask, "请求AI合成" },
            { T_WaitAI_1_Result, "等待AI结果" }, { T_Phomaker_Final_Merge, "合成图" }, { T_Phomaker_PrintFore, "合成打印图前景" },
            { T_Phomaker_Print, "合成打印图" }, { T_Phomaker_PrintQr, "打印图附加二维码" }, { T_EPhotoV2_IsLast, "提交电子相册" },
            { T_WaitVideoAfterEphoLast, "等待AI视频" }, { T_Upload, "上传文件" }, { T_RetryApi, "重试接口" }, { T_Group, "任务" },
            { T_AI_2_StyleTask_Cienttasklist, "二次AI：请求合成" }, { T_AI_2_StyleTask_MergeImgAI, "二次AI：请求合成图AI" },
            { T_AI_2_Mode1_Phomaker, "二次AI：合成" }, { T_AI_2_Mode1_Upload_ForeImg, "二次AI：上传前景图" },
            { T_AI_2_Mode1_Upload_BackImg, "二次AI：上传背景图" }, { T_AI_2_Mode1_CallClienttasklist, "二次AI：请求二次合成" },
            { T_AI_2_Mode1_Result_Wait, "二次AI：等待结果" }, { T_AI_2_Mode1_Result_Download, "二次AI：下载结果" },
            { T_AI_2_Mode1_Result_Epho_CommitLast, "二次AI：提交电子相册" }, { T_AI_2_Mode1_Result_Wait2, "二次AI：等待最终结果" },
            { T_AI_2_Mode1_Result_WaitVideo, "二次AI：等待视频" }, { T_AI_2_Mode1_Result_DownloadVideo, "二次AI：下载视频" },
            { T_AI_2_Mode2_Result_Upload, "二次AI：上传结果" }, { T_AI_2_Mode2_Result_Request, "二次AI：请求最终图" },
            { T_AI_2_Mode2_Result_Wait, "二次AI：等待结果" }, { T_AI_2_Mode2_Result_Download, "二次AI：下载结果" },
            { T_AI_2_Mode2_Result_Epho_CommitLast, "二次AI：提交电子相册" },
        };

        /// <summary>The steps a new task starts with, still to run.</summary>
        static readonly float[] plan_steps = { T_RequestTickcode, T_UploadInitFile, T_AI_1_StyleTask, T_WaitAI_1_Result, T_Phomaker_Print };

        static readonly object _lockObj = new object();

        #region task records

        /// <summary>The photo context of a task by its merge name, or null.</summary>
        internal static GlobalInfoInst FindGinfoByMergeName(string mergename)
        {
            if (string.IsNullOrWhiteSpace(mergename) || GlobalInfo.mergename_global_dict == null) return null;
            if (GlobalInfo.mergename_global_dict.TryGetValue(mergename, out GlobalInfoInst inst) && inst != null) return inst;
            return GlobalInfo.mergename_global_dict.Values.FirstOrDefault(a => a != null && FileNameHelper.GetFmtName("{mergename}", "", a) == mergename);
        }

        static TaskStep new_step(float type, bool hide = false)
        {
            return new TaskStep
            {
                TaskType = type,
                StepRemark = PepeLang.trans(step_remark.TryGetValue(type, out string r) ? r : type.ToString()),
                TaskHide = hide,
                LastModifyTime = DateTime.Now,
            };
        }

        static TaskInfo new_task(string mergename, GlobalInfoInst ginfo)
        {
            var task = new TaskInfo
            {
                MergeName = mergename,
                CreateTime = DateTime.Now,
                LastModifyTime = DateTime.Now,
                Steps = plan_steps.Select(a => new_step(a)).ToList(),
            };
            if (ginfo != null)
            {
                task.GUID = ginfo.curr_group_uid;
                task.CurrGroupUid = ginfo.curr_group_uid;
                task.TaskId = ginfo.curr_aigc_taskuid;
                task.TicketCode = ginfo.curr_paydone_ticketcode;
                task.StyleId = ginfo.key_val_dict.TryGetValue("curr-ai-style-param-name", out string sid) ? sid : "";
                task.InitImg1 = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-1.jpg", "", ginfo));
            }
            return task;
        }

        /// <summary>Loads the task of a merge name, making it when there is none yet.</summary>
        static TaskInfo load_or_new(string mergename)
        {
            var task = Step_Watch_DataHelper.LoadTaskByMergeName(mergename, out _);
            if (task == null) task = new_task(mergename, FindGinfoByMergeName(mergename));
            if (task.Steps == null) task.Steps = new List<TaskStep>();
            return task;
        }

        static void save(TaskInfo task)
        {
            task.LastModifyTime = DateTime.Now;
            __CheckFinishAll(task);
            if (!Step_Watch_DataHelper.SaveTask(task, out string msg))
                Loger.error("Step_Watch: 保存任务状态失败：" + task.MergeName + "：" + msg);
        }

        /// <summary>
        /// Sets the finish state from the steps: 1 when every shown main step ran and succeeded,
        /// else 0. A task the user cancelled (2) stays cancelled.
        /// </summary>
        internal static void __CheckFinishAll(TaskInfo task)
        {
            if (task == null || task.IsFinishAll == STATE_CANCELLED) return;
            var main = (task.Steps ?? new List<TaskStep>()).Where(a => a.TaskType < 15 && a.Enable && !a.TaskHide).ToList();
            task.IsFinishAll = main.Count > 0 && main.All(a => a.Result == true) ? 1 : 0;
        }

        internal static void CheckFinishAll(string mergename)
        {
            lock (_lockObj)
            {
                var task = Step_Watch_DataHelper.LoadTaskByMergeName(mergename, out _);
                if (task != null) save(task);
            }
        }

        /// <summary>
        /// Writes one step's outcome. idx picks the step among several of one type (photo number,
        /// list and element index); fill sets what the step carries. Returns 2 when the task is
        /// cancelled (nothing is written then), else 1 or 0 for the outcome.
        /// </summary>
        static int report(string mergename, float type, bool ok, string msg, int pho_idx = -1, int idx_lst = -1, int idx_ele = -1, Action<TaskStep> fill = null, bool set_ginfo_error = true)
        {
            if (string.IsNullOrWhiteSpace(mergename)) return ok ? STATE_OK : STATE_FAILED;
            lock (_lockObj)
            {
                try
                {
                    var task = load_or_new(mergename);
                    if (task.IsFinishAll == STATE_CANCELLED) return STATE_CANCELLED;

                    var step = task.Steps.FirstOrDefault(a => a.TaskType == type && a.PhoIdx == pho_idx && a.IdxLst == idx_lst && a.IdxEle == idx_ele)
                        ?? task.Steps.FirstOrDefault(a => a.TaskType == type && a.StepDonePct == 0 && a.PhoIdx == -1 && a.IdxLst == -1 && a.IdxEle == -1);
                    if (step == null)
                    {
                        step = new_step(type);
                        task.Steps.Add(step);
                    }
                    step.PhoIdx = pho_idx;
                    step.IdxLst = idx_lst;
                    step.IdxEle = idx_ele;
                    step.Result = ok;
                    step.StepDonePct = 100;
                    step.StepMsg = msg;
                    step.LastModifyTime = DateTime.Now;
                    fill?.Invoke(step);

                    task.CurrProcessMsg = msg;
                    task.CurrProcessTaskType = type;
                    save(task);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }

            var ginfo = FindGinfoByMergeName(mergename);
            if (!ok && set_ginfo_error && ginfo != null)
            {
                ginfo.ErrorType = 1;
                ginfo.ErrorMsg = msg;
            }
            Loger.info_detail_group("step-" + mergename, (ok ? "成功：" : "失败：") + step_remark.GetValueOrDefault(type, type.ToString()) + "：" + msg);
            return ok ? STATE_OK : STATE_FAILED;
        }

        static void set_hide(string mergename, bool hide, params float[] types)
        {
            if (string.IsNullOrWhiteSpace(mergename)) return;
            lock (_lockObj)
            {
                var task = load_or_new(mergename);
                foreach (var type in types)
                {
                    var steps = task.Steps.Where(a => a.TaskType == type).ToList();
                    if (steps.Count == 0 && !hide) task.Steps.Add(new_step(type));
                    foreach (var s in steps) s.TaskHide = hide;
                }
                save(task);
            }
        }

        /// <summary>Makes the task record of a photo context, with its plan of steps, if there is none.</summary>
        internal static void EnsureTaskWatchCreated(GlobalInfoInst ginfo)
        {
            if (ginfo == null) return;
            var mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            if (string.IsNullOrWhiteSpace(mergename)) return;
            lock (_lockObj)
            {
                if (Step_Watch_DataHelper.LoadTaskByMergeName(mergename, out _) != null) return;
                save(new_task(mergename, ginfo));
            }
        }

        #endregion

        #region pay

        /// <summary>Notes whether the chosen style is charged (GlobalInfo.plat_price_cg_prt &gt; 0).</summary>
        internal static void InitStylePayPlan(GlobalInfoInst ginfo)
        {
            if (ginfo == null) return;
            EnsureTaskWatchCreated(ginfo);
            var mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            lock (_lockObj)
            {
                var task = load_or_new(mergename);
                task.StylePayRequired = GlobalInfo.plat_price_cg_prt > 0;
                task.StyleId = ginfo.key_val_dict.TryGetValue("curr-ai-style-param-name", out string sid) ? sid : task.StyleId;
                save(task);
            }
        }

        /// <summary>The style was paid: keeps the amount (yuan) and the ticket.</summary>
        internal static void ConfirmStylePayPaid(GlobalInfoInst ginfo, decimal amountYuan, string ticketcode)
        {
            if (ginfo == null) return;
            var mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            lock (_lockObj)
            {
                var task = load_or_new(mergename);
                task.StylePayRequired = true;
                task.PaidAmountYuan = amountYuan;
                task.TicketCode = ticketcode;
                save(task);
            }
        }

        /// <summary>A free package: no charge, the ticket is kept.</summary>
        internal static void CompleteStylePayFree(GlobalInfoInst ginfo, string ticketcode)
        {
            if (ginfo == null) return;
            var mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            lock (_lockObj)
            {
                var task = load_or_new(mergename);
                task.PaidAmountYuan = 0;
                task.TicketCode = ticketcode;
                save(task);
            }
        }

        /// <summary>A charged style's task may not be run again.</summary>
        internal static bool IsPaidStyleTaskBlockedRetry(string mergename)
        {
            if (string.IsNullOrWhiteSpace(mergename)) return false;
            var task = Step_Watch_DataHelper.LoadTaskByMergeName(mergename, out _);
            return task != null && task.StylePayRequired;
        }

        internal static string FormatPaidAmountDisplay(decimal amountYuan)
        {
            return amountYuan > 0 ? amountYuan.ToString("0.##") + PepeLang.trans("元") : "";
        }

        #endregion

        #region retry

        /// <summary>Clears the error a context carries over from the task it was copied from.</summary>
        internal static void ResetGinfoErrorStateForRetryClone(GlobalInfoInst ginfo)
        {
            if (ginfo == null) return;
            ginfo.ErrorType = 0;
            ginfo.ErrorMsg = string.Empty;
        }

        /// <summary>Makes the new group's task record for a retry, with the old task's style and payment.</summary>
        internal static void PrepareTaskWatchForRetry(string groupno, string groupno_new, string curr_group_uid, string taskUid, string ticketcode)
        {
            lock (_lockObj)
            {
                var old = Step_Watch_DataHelper.LoadTaskByMergeName(groupno, out _);
                var task = new_task(groupno_new, null);
                task.GUID = curr_group_uid;
                task.CurrGroupUid = curr_group_uid;
                task.TaskId = taskUid;
                task.TicketCode = ticketcode;
                task.Remark = PepeLang.trans("重试自：") + groupno;
                if (old != null)
                {
                    task.StyleId = old.StyleId;
                    task.StyleName = old.StyleName;
                    task.StylePreviewImg = old.StylePreviewImg;
                    task.StylePayRequired = old.StylePayRequired;
                    task.PaidAmountYuan = old.PaidAmountYuan;
                    task.InitImg1 = old.InitImg1; task.InitImg2 = old.InitImg2; task.InitImg3 = old.InitImg3; task.InitImg4 = old.InitImg4;
                }
                save(task);
            }
        }

        /// <summary>One replayed API call of a retry.</summary>
        internal static int NotifyTaskWatchRetryApiProgress(string groupno_new, string ticketcode, string api_name, string msg, bool ok, string request_json, string response_json)
        {
            var type = api_name == "cam/ClientPay" ? T_RequestTickcode : T_RetryApi;
            return report(groupno_new, type, ok, msg, fill: s =>
            {
                s.ApiName = api_name;
                s.RequestJson = request_json;
                s.ResponseJson = response_json;
                s.StepRemark = s.StepRemark + (string.IsNullOrEmpty(ticketcode) ? "" : "：" + ticketcode);
            });
        }

        #endregion

        #region errors and alerts

        /// <summary>Keeps an API error of a task in the error records and the task's log.</summary>
        internal static void Report_Error_InGroup(string mergename, ApiErrorDiagnostics diag)
        {
            if (diag == null) return;
            ErrorRecordService.AddError(diag);
            Loger.info_detail_group("step-" + mergename, "接口错误：" + diag.ApiUrl + "：" + diag.ErrorMessage);
        }

        /// <summary>Keeps an error that belongs to no API call; with to_log it also goes to the error log.</summary>
        internal static void _add_error_record_common(string msg, ErrorSeverity severity, bool to_log)
        {
            var diag = new ApiErrorDiagnostics
            {
                ErrorType = ApiErrorType.UnknownError,
                Severity = severity,
                ErrorMessage = msg,
                UserFriendlyMessage = msg,
                DeviceCode = GlobalInfo.DeviceCode,
            };
            ErrorRecordService.AddError(diag);
            if (to_log) Loger.error(msg);
        }

        /// <summary>A failed main step of the task, for the upload list's marker.</summary>
        internal static bool TryGetUploadListWatchAlert(string mergename, out int alert_type, out string alert_msg)
        {
            alert_type = 0;
            alert_msg = "";
            var task = Step_Watch_DataHelper.LoadTaskByMergeName(mergename, out _);
            if (task == null || task.Steps == null || task.IsFinishAll == STATE_CANCELLED) return false;
            var failed = task.Steps.Where(a => a.TaskType < 15 && a.Enable && !a.TaskHide && a.Result == false).ToList();
            if (failed.Count == 0) return false;
            alert_type = 1;
            alert_msg = string.Join("\r\n", failed.Select(a => a.StepRemark + "：" + a.StepMsg));
            return true;
        }

        /// <summary>
        /// Tells the operator the platform failed the AI task and offers to run it again in a new
        /// task (the "try-task-again" event), unless the style is charged.
        /// </summary>
        internal static void TryShowPlatformAiErrorRetryAlertAsync(GlobalInfoInst inst, string platformErrorType, string platformErrorMessage)
        {
            if (inst == null) return;
            var groupno = FileNameHelper.GetFmtName("{mergename}", "", inst);
            Task.Run(() =>
            {
                try
                {
                    var text = PepeLang.trans("平台通知：AI任务处理失败！") + "\r\n" + platformErrorType + " " + platformErrorMessage;
                    if (IsPaidStyleTaskBlockedRetry(groupno))
                    {
                        MessageBoxExt.Show(text);
                        return;
                    }
                    if (MessageBoxExt.Show(text + "\r\n" + PepeLang.trans("是否在新任务重试？"), "", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                        MsgManager.PublishMsgToSubscriber_NoWait("try-task-again", groupno);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        #endregion

        #region shown and hidden steps

        /// <summary>No AI pass for this task: its AI steps are not waited for.</summary>
        internal static void HideTask_NoAigc(string mergename) => set_hide(mergename, true, T_AI_1_StyleTask, T_WaitAI_1_Result);
        internal static void ShowTask_WaitVideoAfterEphoLast(string mergename) => set_hide(mergename, false, T_WaitVideoAfterEphoLast);
        internal static void ShowTask_AI2_Video(string mergename) => set_hide(mergename, false, T_AI_2_Mode1_Result_WaitVideo, T_AI_2_Mode1_Result_DownloadVideo);

        #endregion

        #region steps

        internal static int Success_RequestTickcode(string mergename, string request_json, string response_json, string ticketcode, string api_name, string msg)
            => report(mergename, T_RequestTickcode, true, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; s.ApiName = api_name; s.RstFile = ticketcode; });
        internal static int Failed_RequestTickcode(string mergename, string request_json, string response_json, string ticketcode, string api_name, string msg)
            => report(mergename, T_RequestTickcode, false, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; s.ApiName = api_name; s.RstFile = ticketcode; });

        internal static int Success_UploadInitFile(string mergename, int pho_idx, string file_path, string msg)
            => report(mergename, T_UploadInitFile, true, msg, pho_idx, fill: s => s.FilePath = file_path);
        /// <summary>auto_retry: the upload is tried again by itself, so the task is not marked in error yet.</summary>
        internal static int Failed_UploadInitFile(string mergename, int pho_idx, string file_path, string msg, bool auto_retry = false, bool fromrety = false)
            => report(mergename, T_UploadInitFile, false, msg, pho_idx, fill: s => s.FilePath = file_path, set_ginfo_error: !auto_retry);

        internal static int Success_AI_1_StyleTask(string mergename, string request_json, string response_json, string msg)
            => report(mergename, T_AI_1_StyleTask, true, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });
        internal static int Failed_AI_1_StyleTask(string mergename, string request_json, string response_json, string msg)
            => report(mergename, T_AI_1_StyleTask, false, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });

        internal static int Success_WaitAI_1_Result(string mergename, int idx_lst, int idx_ele, string msg)
            => report(mergename, T_WaitAI_1_Result, true, msg, idx_lst: idx_lst, idx_ele: idx_ele);
        internal static int Failed_WaitAI_1_Result(string mergename, int idx_lst, int idx_ele, string msg)
            => report(mergename, T_WaitAI_1_Result, false, msg, idx_lst: idx_lst, idx_ele: idx_ele);
        /// <summary>The platform failed the whole AI task (polling: its url and reply).</summary>
        internal static int Failed_WaitAI_1_Result(string mergename, string url, string response_json, string msg)
            => report(mergename, T_WaitAI_1_Result, false, msg, fill: s => { s.UrlFrom = url; s.ResponseJson = response_json; });
        /// <summary>The platform failed the whole AI task (pushed over the socket).</summary>
        internal static int Failed_WaitAI_1_Result(Type from, string mergename, string api_name, string response_json, string msg)
            => report(mergename, T_WaitAI_1_Result, false, msg, fill: s => { s.ApiName = api_name; s.ResponseJson = response_json; s.StepRemark += "（" + from?.Name + "）"; });

        internal static int Success_Phomaker_Final_Merge_1To4_File(string mergename, int order, string file_path, string msg)
            => report(mergename, T_Phomaker_Final_Merge, true, msg, order, fill: s => s.RstFile = file_path);
        internal static int Failed_Phomaker_Final_Merge_1To4_File(string mergename, int order, string msg)
            => report(mergename, T_Phomaker_Final_Merge, false, msg, order);

        internal static int Success_Phomaker_PrintFore(string mergename, string msg) => report(mergename, T_Phomaker_PrintFore, true, msg);
        internal static int Failed_Phomaker_PrintFore(string mergename, string msg) => report(mergename, T_Phomaker_PrintFore, false, msg);
        internal static int Success_Phomaker_Print(string mergename, string msg) => report(mergename, T_Phomaker_Print, true, msg);
        internal static int Failed_Phomaker_Print(string mergename, string msg) => report(mergename, T_Phomaker_Print, false, msg);
        internal static int Success_Phomaker_PrintQr(string mergename, string msg) => report(mergename, T_Phomaker_PrintQr, true, msg);
        internal static int Failed_Phomaker_PrintQr(string mergename, string msg) => report(mergename, T_Phomaker_PrintQr, false, msg);

        /// <summary>The last e-album commit: success when the platform makes a video of it.</summary>
        internal static int Success_EPhotoV2_IsLastTrue(string mergename, string developStyleDir, string localNumDir, string dir_task_name_group)
            => report(mergename, T_EPhotoV2_IsLast, true, PepeLang.trans("提交电子相册成功"), fill: s => { s.UrlFrom = developStyleDir; s.PathLocal = localNumDir; s.RstFile = dir_task_name_group; });
        internal static int Failed_EPhotoV2_IsLastTrue(string mergename, string developStyleDir, string localNumDir, string dir_task_name_group)
            => report(mergename, T_EPhotoV2_IsLast, false, PepeLang.trans("提交电子相册：不是视频任务"), fill: s => { s.UrlFrom = developStyleDir; s.PathLocal = localNumDir; s.RstFile = dir_task_name_group; });

        internal static int Success_WaitVideoAfterEphoLast(string mergename, string url, string path, string msg)
            => report(mergename, T_WaitVideoAfterEphoLast, true, msg, fill: s => { s.FileUrl = url; s.FilePath = path; });
        internal static int Failed_WaitVideoAfterEphoLast(string mergename, string url, string path, string msg)
            => report(mergename, T_WaitVideoAfterEphoLast, false, msg, fill: s => { s.FileUrl = url; s.FilePath = path; });

        /// <summary>An upload of the loop: its state for the upload loop (TaskState).</summary>
        internal static int UpdateUploadTask(UploadTaskInfo task, bool ok, string result_qr, string msg)
        {
            var state = report(task.group_name, T_Upload, ok, msg, task.curr_task_upload_count, fill: s => { s.FilePath = task.path_local; s.FileUrl = result_qr; }, set_ginfo_error: false);
            return state == STATE_CANCELLED ? (int)TaskState.Canceled : ok ? (int)TaskState.Success : (int)TaskState.Failed;
        }

        internal static int Failed__Group_Common(string mergename, string msg) => report(mergename, T_Group, false, msg);

        // The second AI pass.
        internal static int Success_AI_2_StyleTask_Cienttasklist(string mergename, string msg) => report(mergename, T_AI_2_StyleTask_Cienttasklist, true, msg);
        internal static int Failed_AI_2_StyleTask_Cienttasklist(string mergename, string msg) => report(mergename, T_AI_2_StyleTask_Cienttasklist, false, msg);
        internal static int Success_AI_2_StyleTask_MergeImgAI(string mergename, string msg) => report(mergename, T_AI_2_StyleTask_MergeImgAI, true, msg);
        internal static int Failed_AI_2_StyleTask_MergeImgAI(string mergename, string msg) => report(mergename, T_AI_2_StyleTask_MergeImgAI, false, msg);

        internal static int Success_AI_2_Mode1_Phomaker(string mergename, string file_path, string msg) => report(mergename, T_AI_2_Mode1_Phomaker, true, msg, fill: s => s.RstFile = file_path);
        internal static int Failed_AI_2_Mode1_Phomaker(string mergename, string msg) => report(mergename, T_AI_2_Mode1_Phomaker, false, msg);
        internal static int Success_AI_2_Mode1_Upload_ForeImg(string mergename, string file_path, string url, string msg) => report(mergename, T_AI_2_Mode1_Upload_ForeImg, true, msg, fill: s => { s.FilePath = file_path; s.FileUrl = url; });
        internal static int Failed_AI_2_Mode1_Upload_ForeImg(string mergename, string file_path, string msg) => report(mergename, T_AI_2_Mode1_Upload_ForeImg, false, msg, fill: s => s.FilePath = file_path);
        internal static int Success_AI_2_Mode1_Upload_BackImg(string mergename, string file_path, string url, string msg) => report(mergename, T_AI_2_Mode1_Upload_BackImg, true, msg, fill: s => { s.FilePath = file_path; s.FileUrl = url; });
        internal static int Failed_AI_2_Mode1_Upload_BackImg(string mergename, string file_path, string msg) => report(mergename, T_AI_2_Mode1_Upload_BackImg, false, msg, fill: s => s.FilePath = file_path);
        internal static int Success_AI_2_Mode1_CallClienttasklist(string mergename, string request_json, string response_json, string msg) => report(mergename, T_AI_2_Mode1_CallClienttasklist, true, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });
        internal static int Failed_AI_2_Mode1_CallClienttasklist(string mergename, string request_json, string response_json, string msg) => report(mergename, T_AI_2_Mode1_CallClienttasklist, false, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });

        internal static int Success_AI_2_Mode1_Result_Wait(string mergename, string url, string msg) => report(mergename, T_AI_2_Mode1_Result_Wait, true, msg, fill: s => s.FileUrl = url);
        internal static int Failed_AI_2_Mode1_Result_Wait(string mergename, string msg) => report(mergename, T_AI_2_Mode1_Result_Wait, false, msg);
        internal static int Success_AI_2_Mode1_Result_Download(string mergename, string url, string path, string msg) => report(mergename, T_AI_2_Mode1_Result_Download, true, msg, fill: s => { s.FileUrl = url; s.FilePath = path; });
        internal static int Failed_AI_2_Mode1_Result_Download(string mergename, string url, string msg) => report(mergename, T_AI_2_Mode1_Result_Download, false, msg, fill: s => s.FileUrl = url);
        internal static int Success_AI_2_Mode1_Result_Epho_CommitLast(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode1_Result_Epho_CommitLast, true, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });
        internal static int Failed_AI_2_Mode1_Result_Epho_CommitLast(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode1_Result_Epho_CommitLast, false, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });
        internal static int Success_AI_2_Mode1_Result_Wait2(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode1_Result_Wait2, true, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });
        internal static int Failed_AI_2_Mode1_Result_Wait2(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode1_Result_Wait2, false, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });
        internal static int Success_AI_2_Mode1_Result_WaitVideo(string mergename, string msg) => report(mergename, T_AI_2_Mode1_Result_WaitVideo, true, msg);
        internal static int Failed_AI_2_Mode1_Result_WaitVideo(string mergename, string msg) => report(mergename, T_AI_2_Mode1_Result_WaitVideo, false, msg);
        internal static int Success_AI_2_Mode1_Result_DownloadVideo(string mergename, string url, string path, string msg) => report(mergename, T_AI_2_Mode1_Result_DownloadVideo, true, msg, fill: s => { s.FileUrl = url; s.FilePath = path; });
        internal static int Failed_AI_2_Mode1_Result_DownloadVideo(string mergename, string url, string msg) => report(mergename, T_AI_2_Mode1_Result_DownloadVideo, false, msg, fill: s => s.FileUrl = url);

        internal static int Success_AI_2_Mode2_Result_Upload(string mergename, string path, string url, string msg) => report(mergename, T_AI_2_Mode2_Result_Upload, true, msg, fill: s => { s.FilePath = path; s.FileUrl = url; });
        internal static int Failed_AI_2_Mode2_Result_Upload(string mergename, string path, string msg) => report(mergename, T_AI_2_Mode2_Result_Upload, false, msg, fill: s => s.FilePath = path);
        internal static int Success_AI_2_Mode2_Result_Request(string mergename, string request_json, string response_json, string msg) => report(mergename, T_AI_2_Mode2_Result_Request, true, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });
        internal static int Failed_AI_2_Mode2_Result_Request(string mergename, string request_json, string response_json, string msg) => report(mergename, T_AI_2_Mode2_Result_Request, false, msg, fill: s => { s.RequestJson = request_json; s.ResponseJson = response_json; });
        internal static int Success_AI_2_Mode2_Result_Wait(string mergename, string url, string msg) => report(mergename, T_AI_2_Mode2_Result_Wait, true, msg, fill: s => s.FileUrl = url);
        internal static int Failed_AI_2_Mode2_Result_Wait(string mergename, string msg) => report(mergename, T_AI_2_Mode2_Result_Wait, false, msg);
        internal static int Success_AI_2_Mode2_Result_Download(string mergename, string url, string path, string msg) => report(mergename, T_AI_2_Mode2_Result_Download, true, msg, fill: s => { s.FileUrl = url; s.FilePath = path; });
        internal static int Failed_AI_2_Mode2_Result_Download(string mergename, string url, string msg) => report(mergename, T_AI_2_Mode2_Result_Download, false, msg, fill: s => s.FileUrl = url);
        internal static int Success_AI_2_Mode2_Result_Epho_CommitLast(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode2_Result_Epho_CommitLast, true, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });
        internal static int Failed_AI_2_Mode2_Result_Epho_CommitLast(string mergename, string phonum, string link, string msg) => report(mergename, T_AI_2_Mode2_Result_Epho_CommitLast, false, msg, fill: s => { s.RstFile = phonum; s.FileUrl = link; });

        #endregion
    }

    /// <summary>What a step report means for the upload loop (Step_Watch.UpdateUploadTask).</summary>
    public enum TaskState
    {
        Failed = 0,
        Success = 1,
        Canceled = 2,
    }
}
