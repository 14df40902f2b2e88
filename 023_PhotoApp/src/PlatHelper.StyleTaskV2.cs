/*
 * Submits an AI style-composition task to the platform for one photo group and turns the reply
 * into an ApiResult<bool>. The request JSON is built once and posted in a loop of up to three
 * attempts, with network-type exceptions and failed posts moving on to the next attempt. The last
 * response is then checked for format and read for a suggested composition time, a top-level
 * success flag and a nested data.success value. Every failure path fills the same
 * ApiErrorDiagnostics object, reports it through Step_Watch.Report_Error_InGroup and returns it as
 * a failure result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// groupno and curr_group_uid are used only to tag log entries and error reports. inJson
        /// and outJson hand back the exact request and last response text for the caller to log or
        /// store.
        /// </summary>
        internal static ApiResult<bool> StyleTask_V2
                 (string groupno
                 , string curr_group_uid,
                 string payTicketCode
                 , string taskUid
                 , List<GcTask> tasks
                 , out string inJson, out string outJson
                 )
        {
            // Both out values are set first so that every return, including the exception paths,
            // leaves them assigned.
            inJson = string.Empty;
            outJson = string.Empty;

            // This one diagnostics object is shared by every failure branch below, so fields set
            // early, such as RequestBody, appear in every report.
            var errorDiag = new ApiErrorDiagnostics
            {
                ApiUrl = url_gc_task,
                ApiMethod = "POST",
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable()
            };
            // startTime is taken once, so ResponseTimeMs covers all attempts and the 500 ms
            // pauses, not just the last call.
            var startTime = DateTime.Now;

            string rspJson = "";
            string errmsg = "";
            bool networkFailed = false;

            try
            {
                // tasks is serialized as it stands under data.styleData; taskUid and payTicketCode
                // go through StaticTool.ValStr first.
                string requestJson = JsonConvert.SerializeObject(new
                {
                    type = 4,
                    photoUid = StaticTool.ValStr(taskUid),
                    data = new
                    {
                        photoPayUid = StaticTool.ValStr(payTicketCode),
                        styleData = tasks
                    }
                });
                errorDiag.RequestBody = requestJson;
                // If serialization throws, the outer catch runs and inJson stays empty.
                inJson = requestJson;

                // At most three posts are made: for example fail, fail, succeed means three calls
                // with two 500 ms pauses between them.
                int maxRetries = 3;
                int attempt = 0;
                while (attempt < maxRetries)
                {
                    try
                    {
                        if (attempt == 0)
                        {
                            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                                string.Format("请求Ai合成第{0}次请求开始..", attempt + 1));
                        }
                        else
                        {
                            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                                string.Format("请求Ai合成第{0}次请求将在 500 ms后开始..", attempt + 1));
                            // Thread.Sleep blocks the calling thread for the pause.
                            Thread.Sleep(500);
                        }

                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "发送：准备向平台发送（请求Ai合成）：" + requestJson);
                        // outJson is overwritten on every attempt, so after three failed posts it
                        // holds the last response.
                        bool ok = PlatHelper.PostCommonWithRetry(url_gc_task, requestJson, curr_group_uid, out rspJson, "StyleTask", groupno);
                        outJson = rspJson;

                        errorDiag.ResponseTimeMs = (long)((DateTime.Now - startTime).TotalMilliseconds);
                        errorDiag.ResponseBody = rspJson;
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "接收：准备向平台发送（请求Ai合成）：" + rspJson);

                        if (ok == false)
                        {
                            // continue skips the increment at the bottom of the loop, so attempt
                            // rises by exactly one here.
                            networkFailed = true;
                            attempt++;
                            continue;
                        }
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                            string.Format("结果：请求Ai合成第{0}次请求完成", attempt + 1));
                        break;
                    }
                    catch (System.AggregateException ae)
                    {
                        errmsg = ae.Message;
                        // Only the first inner exception is inspected to decide whether the
                        // failure counts as a network error.
                        Exception actualEx = ae.InnerException ?? ae;
                        bool isNetworkError = actualEx is HttpRequestException || actualEx is WebException;

                        Loger.error(string.Format("请求Ai合成第{0}次请求异常({1})：",
                            attempt + 1,
                            isNetworkError ? "网络异常" : "其他异常") + ae);
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                            string.Format("请求Ai合成第{0}次请求异常({1})：",
                            attempt + 1,
                            isNetworkError ? "网络异常" : "其他异常") + ae);

                        // A network error does not return; control falls through to the increment
                        // after the catch blocks and the loop tries again.
                        if (isNetworkError)
                        {
                            networkFailed = true;
                        }
                        else
                        {
                            // Any other AggregateException is reported and ends the method at
                            // once, with no further attempts.
                            errorDiag.ErrorType = ApiErrorType.UnknownError;
                            errorDiag.ErrorMessage = "请求AI合成异常: " + ae.Message;
                            errorDiag.Severity = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(errorDiag.ErrorType);
                            errorDiag.ExceptionType = ae.GetType().Name;
                            errorDiag.ExceptionMessage = ae.Message;
                            errorDiag.StackTrace = ae.StackTrace;
                            if (ae.InnerException != null)
                            {
                                errorDiag.InnerExceptionMessage = ae.InnerException.Message;
                            }
                            Step_Watch.Report_Error_InGroup(groupno, errorDiag);
                            return ApiResult<bool>.CreateFailure(errorDiag);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any non-aggregate exception from an attempt also ends the method
                        // immediately, without another attempt.
                        errmsg = ex.Message;
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, ex);

                        errorDiag.ErrorType = ApiErrorType.UnknownError;
                        errorDiag.ErrorMessage = "请求AI合成异常: " + ex.Message;
                        errorDiag.Severity = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(errorDiag.ErrorType);
                        errorDiag.ExceptionType = ex.GetType().Name;
                        errorDiag.ExceptionMessage = ex.Message;
                        errorDiag.StackTrace = ex.StackTrace;
                        Step_Watch.Report_Error_InGroup(groupno, errorDiag);
                        return ApiResult<bool>.CreateFailure(errorDiag);
                    }

                    attempt++;
                }
                dynamic resp = null;
                // After the loop ends by break or after three failed attempts, rspJson is
                // validated here; when the check reports an error the method returns failure with
                // errorDiag as the check left it.
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(rspJson, url_gc_task, errorDiag, out resp))
                {
                    return ApiResult<bool>.CreateFailure(errorDiag);
                }
                // The msg field is read as a whole number of seconds for the AI composition time.
                int AICreateTimeSec = StaticTool.ValInt((string)resp["msg"]);
                // A msg that ValInt turns into 0 falls back to 30 seconds and also triggers a copy
                // of the group's initial image.
                if (AICreateTimeSec == 0)
                {
                    AICreateTimeSec = 30;

                    //a把“-1”改成“-NoAI”复制一份到httplocal下面

                    try
                    {
                        var initPath = FileNameHelper.absolutePath(@"{cache-dir-name}\init\" + groupno + FileNameHelper.GetFmtName("-1.jpg"));
                        if (File.Exists(initPath))
                        {
                            // Replace works on the whole path string, so the "init" folder becomes
                            // "httplocal" and "-1" becomes "-NoAI", e.g. ...\init\G7-1.jpg becomes
                            // ...\httplocal\G7-NoAI.jpg.
                            var noAiPath = initPath.Replace("init", "httplocal").Replace("-1", "-NoAI");
                            FileNameHelper.CheckDir(noAiPath);
                            File.Copy(initPath, noAiPath, true);
                        }

                    }
                    catch (Exception ex) { }
                }
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "平台返回合成用时：" + resp["msg"] + "秒，因此使用：" + AICreateTimeSec);
                // The global time is set before the success checks, so it is updated even when the
                // method goes on to report a failure.
                GlobalInfo.AIGCUseSec = AICreateTimeSec;//不管是多少，都要设置。

                // A missing success field counts as failure.
                var isSuccess = resp["success"] != null && (bool)resp["success"];

                // 检查合成是否成功
                if (!isSuccess)
                {
                    errorDiag.ErrorType = ApiErrorType.BusinessLogicError;
                    // The error message joins the msg texts found in the raw response, leaving out
                    // empty ones.
                    errorDiag.ErrorMessage = "请求AI合成任务失败: " + ExtractAllMsgJoinedFilterEmpty(rspJson);
                    errorDiag.Severity = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(errorDiag.ErrorType);
                    Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "style task error - business logic: " + errorDiag.ErrorMessage);
                    Step_Watch.Report_Error_InGroup(groupno, errorDiag);
                    return ApiResult<bool>.CreateFailure(errorDiag);
                }

                // A reply that is successful but has no data object is reported as a data
                // validation error rather than a business error.
                if (resp["data"] == null)
                {
                    errorDiag.ErrorType = ApiErrorType.DataValidationError;
                    errorDiag.ErrorMessage = "服务器返回数据为空（data字段缺失）";
                    errorDiag.Severity = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(errorDiag.ErrorType);
                    Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "style task error - data field missing");
                    Step_Watch.Report_Error_InGroup(groupno, errorDiag);
                    return ApiResult<bool>.CreateFailure(errorDiag);
                }
                var data = resp.data;
                // The value returned is the nested data.success, separate from the top-level flag,
                // so a success result can still carry false.
                bool success = (bool)data.success;

                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                    $"成功提交AI合成任务，耗时: {errorDiag.ResponseTimeMs}ms, 结果: {success}");

                return ApiResult<bool>.CreateSuccess(success);
            }
            catch (Exception ex)
            {
                errorDiag.ErrorType = ApiErrorType.UnknownError;
                errorDiag.ErrorMessage = "提交AI合成任务异常: " + ex.Message;
                errorDiag.Severity = PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(errorDiag.ErrorType);
                errorDiag.ExceptionType = ex.GetType().Name;
                errorDiag.ExceptionMessage = ex.Message;
                errorDiag.StackTrace = ex.StackTrace;
                if (ex.InnerException != null)
                {
                    errorDiag.InnerExceptionMessage = ex.InnerException.Message;
                }
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, string.Format("向平台请求AI合成发生了异常：{0}", ex));
                Step_Watch.Report_Error_InGroup(groupno, errorDiag);
                return ApiResult<bool>.CreateFailure(errorDiag);
            }
        }

    }
}
