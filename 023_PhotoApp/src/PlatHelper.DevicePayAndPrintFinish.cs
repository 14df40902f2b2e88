/*
 * Reports two payment and print events for a photo group to the platform: a device payment push
 * and a print-finished notice. Each V2 method follows the same steps. It builds an anonymous
 * request object, serializes it with Json.NET, posts it through PostCommonWithRetry to
 * url_pay_device or url_print_finish, and checks the reply for emptiness, format and a "success"
 * flag. The outcome is wrapped in an ApiResult backed by an ApiErrorDiagnostics record, and most
 * failure paths also pass that record to Step_Watch.Report_Error_InGroup for the group. The two
 * Obsolete methods call their V2 counterpart and flatten the ApiResult back into a bool and out
 * parameters.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.Module;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// [推荐] 新版设备支付推送V2 - 返回ApiResult统一结果
        /// 特性：
        /// - 网络异常自动识别
        /// - 完善的错误分类和诊断信息
        /// - 性能监控
        /// </summary>
        /// <param name="groupno">组编号（顺序号）</param>
        /// <param name="curr_group_uid">组唯一ID</param>
        /// <param name="type">支付类型</param>
        /// <param name="taskUid">任务ID</param>
        /// <param name="payTicketCode">支付票据编码</param>
        /// <param name="moneyFen">金额（分）</param>
        /// <param name="payRemark">支付备注</param>
        /// <param name="inJson">输出：发送的请求JSON</param>
        /// <param name="outJson">输出：接收的响应JSON</param>
        /// <returns>
        /// ApiResult&lt;PayInfo&gt; - 统一的API结果包装
        /// - Success=true: Data包含PayInfo（支付编码和二维码）
        /// - Success=false: ErrorInfo包含完整诊断信息
        /// </returns>
        internal static ApiResult<PayInfo> DevicePayPush_V2(
            string groupno,
            string curr_group_uid,
            DevicePayType type,
            string taskUid,
            string payTicketCode,
            double moneyFen,
            string payRemark,
            out string inJson,
            out string outJson)
        {
            // C# requires out parameters to be assigned before any return, so both start empty; a
            // caller gets empty strings when no request was built.
            inJson = string.Empty;
            outJson = string.Empty;

            // One stopwatch covers the whole call, including the timeout-wrapped post; every exit
            // path that fills diagnostics stops it and copies ElapsedMilliseconds into
            // ResponseTimeMs.
            var swURL = Stopwatch.StartNew();
            // Records the call name and each argument as a string; the pay type is passed as its
            // hash code, the same number later sent as pay_type.
            TaskRetryHelper.AddApiCall(new string[] { "DevicePayPush_V2", groupno, type.GetHashCode().ValStr(), taskUid, payTicketCode, moneyFen.ValStr(), payRemark });

            // 创建诊断信息收集器
            var diagnostics = new ApiErrorDiagnostics
            {
                OsVersion = Environment.OSVersion.ToString(),
                ApiUrl = url_pay_device,
                ApiMethod = "POST",
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable(),
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                CallerMethod = nameof(DevicePayPush_V2)
            };

            // The diagnostics object and its NetworkHelper calls sit outside this try, so
            // exceptions from them reach the caller; anything after, such as a failed dynamic
            // lookup on the response, lands in the outer catch.
            try
            {
                string json = "";
                bool success = false;

                // 内部请求循环：仅请求1次
                const int MaxAttempts = 1;
                // The loop body runs once, so nn is 0 and the Sleep branch is not taken; nn still
                // feeds the attempt number into the log text.
                for (int nn = 0; nn < MaxAttempts; nn++)
                {
                    try
                    {
                        if (nn == 0)
                            Loger.info(string.Format("DevicePayPush第{0}次请求开始..", nn + 1));
                        else
                        {
                            Loger.info(string.Format("DevicePayPush第{0}次请求将在 500 ms后开始..", nn + 1));
                            Thread.Sleep(500);
                        }

                        // The payload always reports a successful payment: result is true and
                        // failCause is "pay success". date is local time as yyyy-MM-dd HH:mm:ss,
                        // and fee is the fen amount as given, without rounding.
                        var obj = new { code = 23, uid = taskUid.ValStr(), data = new { payTicketCode = payTicketCode.ValStr(), result = true, failCause = "pay success", date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), fee = moneyFen, pay_type = type.GetHashCode(), pay_channel = 2, remark = payRemark.ValStr() } };
                        var sendJson = JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.None);
                        // The request body is stored before posting, so any failure record built
                        // later carries what was sent.
                        diagnostics.RequestBody = sendJson;

                        // inJson is set before the post, so callers receive the request text even
                        // when the post or response handling fails.
                        inJson = sendJson;
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "请求：生成单据，发送JSON：" + sendJson);

                        // 使用PostCommonWithRetry获取响应（传入重试参数始终为-1）
                        bool apiCallSuccess = false;
                        // The timeout is read from the common setting "platapi-timeout-sec" and
                        // falls back to "10" when unset, converted with ValInt.
                        int timeoutSec = CfgHelper.GetCommonSetVal("platapi-timeout-sec", "10").ValInt();
                        // The lambda writes apiCallSuccess and json through captured variables.
                        // The isOk value returned by TimeoutHelper.Excute is not read afterwards,
                        // so only apiCallSuccess decides the branch below.
                        bool isOk = TimeoutHelper.Excute(() =>
                        {
                            // ptryTime -1 keeps the default retry count.
                            apiCallSuccess = PostCommonWithRetry(url_pay_device, sendJson, curr_group_uid, out json, "ClientPay", groupno, ptryTime: -1);
                        }, timeoutSec);

                        // outJson mirrors json whatever the post left in it, including an empty
                        // string.
                        outJson = json;
                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "接收：生成单据，接收JSON：" + json);


                        if (apiCallSuccess == false)
                        {
                            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "结果：生成单据，失败");
                            // With MaxAttempts at 1, this continue ends the loop. The json left by
                            // the post still goes through the empty/format and success checks
                            // after the loop instead of returning here.
                            continue;
                        }

                        Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "结果：生成单据，成功");

                        // 成功退出循环
                        success = true;
                        break;
                    }
                    catch (AggregateException ae)
                    {
                        // 存储原始异常详情
                        diagnostics.ExceptionType = ae.GetType().FullName;
                        diagnostics.ExceptionMessage = ae.Message;
                        diagnostics.StackTrace = ae.StackTrace;
                        // Classification uses the first inner exception when there is one; an
                        // AggregateException wrapping a WebException counts as a network error,
                        // while the outer type, message and stack are kept above.
                        var actualEx = ae.InnerException ?? ae;
                        diagnostics.InnerExceptionMessage = actualEx.Message;

                        // AggregateException may wrap HttpRequestException or WebException
                        bool isAeNetError = actualEx is System.Net.Http.HttpRequestException || actualEx is System.Net.WebException;
                        Loger.error($"DevicePayPush第{nn + 1}次请求异常({(isAeNetError ? "网络异常" : "其他异常")})：" + ae);
                        // A wrapped network error is only logged in this branch. Its continue path
                        // ends the loop, and the checks after it judge whatever json holds.
                        if (isAeNetError)
                        {
                            if (nn == 2)
                            {
                                // 第3次网络异常：记录错误
                                diagnostics.ErrorType = ApiErrorType.NetworkDisconnected;
                                diagnostics.ErrorMessage = "网络连接失败，已重试3次";
                                diagnostics.UserFriendlyMessage = diagnostics.ErrorType.GetUserFriendlyMessage(url_pay_device, "");
                                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                                swURL.Stop();
                                diagnostics.ResponseTimeMs = swURL.ElapsedMilliseconds;
                                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                                return ApiResult<PayInfo>.CreateFailure(diagnostics);
                            }
                            else
                            {
                                // 网络异常：不记录错误
                                continue;
                            }
                        }
                        else
                        {
                            // 其他异常类型，立即报错退出
                            diagnostics.ErrorType = ApiErrorType.LocalDataProcessingError;
                            // Any other wrapped error is classed as LocalDataProcessingError and
                            // returned at once; the inner message serves as both ErrorMessage and
                            // the input to the user-friendly text.
                            diagnostics.ErrorMessage = actualEx.Message;
                            diagnostics.UserFriendlyMessage = diagnostics.ErrorType.GetUserFriendlyMessage(url_pay_device, actualEx.Message);
                            diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                            swURL.Stop();
                            diagnostics.ResponseTimeMs = swURL.ElapsedMilliseconds;
                            Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                            return ApiResult<PayInfo>.CreateFailure(diagnostics);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only exceptions other than AggregateException get here, because the more
                        // specific catch above is tried first. The exception fields are filled
                        // here since nothing set them before.
                        Loger.error(ex);
                        // 非网络异常：记录错误
                        diagnostics.ErrorType = ApiErrorType.UnknownError;
                        diagnostics.ErrorMessage = ex.Message;
                        diagnostics.ExceptionType = ex.GetType().FullName;
                        diagnostics.ExceptionMessage = ex.Message;
                        diagnostics.StackTrace = ex.StackTrace;
                        diagnostics.UserFriendlyMessage = diagnostics.ErrorType.GetUserFriendlyMessage(url_pay_device, ex.Message);
                        diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                        swURL.Stop();
                        diagnostics.ResponseTimeMs = swURL.ElapsedMilliseconds;
                        Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                        return ApiResult<PayInfo>.CreateFailure(diagnostics);
                    }
                }
                // Reached after the loop whether or not the post succeeded; timing and response
                // body are stored first, so the failure records below carry them.
                swURL.Stop();
                diagnostics.ResponseTimeMs = swURL.ElapsedMilliseconds;
                diagnostics.ResponseBody = json;

                object msgObj;
                // 检查JSON是否为空或格式错误
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(json, url_pay_device, diagnostics, out msgObj))
                {
                    // This method makes no Report_Error_InGroup call on this path; the failure
                    // returns with whatever CheckIsError_Json_EmptyOrFmtErr wrote into
                    // diagnostics.
                    return ApiResult<PayInfo>.CreateFailure(diagnostics);
                }

                Loger.info(string.Format("group-uid:{0}从平台接收（上报本地支付）：{1}", curr_group_uid, json));
                // msg is extracted before the success test and may be null, which the ?? fallback
                // below covers for ErrorMessage.
                string msg = ExtractAllMsgJoinedFilterEmpty(json);

                // 检查业务结果是否失败
                if (!(((dynamic)msgObj)["success"] != null && (bool)((dynamic)msgObj)["success"]))
                {
                    // Reached when "success" is missing or false; the null test short-circuits
                    // before the bool cast, so a missing key ends up here instead of throwing into
                    // the outer catch. ResponseTimeMs was already set after the loop.
                    Loger.error("device pay push error:" + json);
                    diagnostics.ErrorType = ApiErrorType.BusinessLogicError;
                    diagnostics.ErrorMessage = msg ?? "服务器返回失败";
                    diagnostics.UserFriendlyMessage = diagnostics.ErrorType.GetUserFriendlyMessage(url_pay_device, msg);
                    diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                    Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                    return ApiResult<PayInfo>.CreateFailure(diagnostics);
                }

                // 成功结果
                var payInfo = new PayInfo()
                {
                    payTicketCode = payTicketCode,
                    payQrCode = "",
                    sumPrice = moneyFen.ValInt() * 0.01f
                };

                // payTicketCode echoes the input, not the response, and payQrCode stays empty.
                // sumPrice scales the integer fen value by 0.01f, so a ValInt result of 1250 gives
                // 12.5.
                return ApiResult<PayInfo>.CreateSuccess(payInfo);
            }
            catch (Exception ex)
            {
                // Only the text after the last '/' of the URL is used as the log label.
                Loger.error(url_pay_device.Split('/').LastOrDefault() + "向平台请求发生了异常：" + ex);
                swURL.Stop();
                diagnostics.ResponseTimeMs = swURL.ElapsedMilliseconds;
                diagnostics.ErrorType = ApiErrorType.UnknownError;
                diagnostics.ErrorMessage = ex.Message;
                diagnostics.ExceptionType = ex.GetType().FullName;
                diagnostics.ExceptionMessage = ex.Message;
                diagnostics.StackTrace = ex.StackTrace;
                diagnostics.UserFriendlyMessage = diagnostics.ErrorType.GetUserFriendlyMessage(url_pay_device, ex.Message);
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                return ApiResult<PayInfo>.CreateFailure(diagnostics);
            }
        }

        /// <summary>
        /// [已废弃] 设备支付推送 - 传统out参数版本
        /// </summary>
        [Obsolete("请使用 DevicePayPush_V2() 替代，该方法将在后续版本中移除", false)]
        internal static bool DevicePayPush(string groupno, string curr_group_uid, DevicePayType type, string taskUid, string payTicketCode, double moneyFen, string payRemark, out string errorMsg, out PayInfo valid_payinfo, out string inJson, out string outJson)
        {
            // The call and both JSON out values pass straight through V2; errorMsg becomes "" when
            // ErrorMessage is null, and the return value mirrors Success.
            var result = DevicePayPush_V2(groupno, curr_group_uid, type, taskUid, payTicketCode, moneyFen, payRemark, out inJson, out outJson);
            errorMsg = result.ErrorMessage ?? "";
            valid_payinfo = result.Data;
            return result.Success;
        }
        /// <summary>
        /// [推荐] 新版上报打印完成V2 - 返回ApiResult统一结果
        /// 特性：
        /// - 完善的错误分类和诊断信息
        /// - 性能监控
        /// - 更清晰的错误反馈
        /// </summary>
        /// <param name="groupno">组编号（顺序号）</param>
        /// <param name="taskUid">任务ID</param>
        /// <param name="payTicketCode">支付票据编码</param>
        /// <param name="p_curr_group_uid">全局唯一组ID</param>
        /// <param name="imgUrl">生成的图片URL</param>
        /// <param name="printCount">打印份数</param>
        /// <returns>
        /// ApiResult&lt;bool&gt; - 统一的API结果包装
        /// - Success=true: Data包含true
        /// - Success=false: ErrorInfo包含完整诊断信息
        /// </returns>
        internal static ApiResult<bool> ReportPrintFinish_V2(string groupno, string taskUid, string payTicketCode, string p_curr_group_uid, string imgUrl, int printCount)
        {
            // Unlike the pay push, OsVersion and CallerMethod are not set, and the object is built
            // outside the try, so NetworkHelper exceptions reach the caller.
            var diagnostics = new ApiErrorDiagnostics
            {
                ApiUrl = url_print_finish,
                ApiMethod = "POST",
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable(),
            };

            // Timing here is a DateTime.Now difference taken around the post, not a Stopwatch.
            var startTime = DateTime.Now;
            string rspJson = "";
            try
            {
                // The image URL travels in the failCause field and the print count in index,
                // inside the same code/uid/data envelope as the pay push.
                var sendJson = JsonConvert.SerializeObject(new { code = 7, uid = taskUid.ValStr(), data = new { payTicketCode = payTicketCode.ValStr(), failCause = imgUrl.ValStr(), index = printCount } });
                diagnostics.RequestBody = sendJson;

                Loger.info_detail_group_api("API-" + groupno + "-" + p_curr_group_uid, "发送：准备向平台发送（上报打印完成）：" + sendJson);

                // 使用PostCommonWithRetry获取响应
                PostCommonWithRetry(url_print_finish, sendJson, p_curr_group_uid, out rspJson, "PrintFinish", groupno);

                // The bool returned by PostCommonWithRetry is not kept, so success is judged only
                // from rspJson; no ptryTime argument is given here.
                diagnostics.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
                diagnostics.ResponseBody = rspJson;

                Loger.info_detail_group_api("API-" + groupno + "-" + p_curr_group_uid, "接收：准备向平台发送（上报打印完成）：" + rspJson);

                // 解析响应
                object msgObj;
                // On empty or malformed JSON the failure returns without a Report_Error_InGroup
                // call in this method.
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(rspJson, url_print_finish, diagnostics, out msgObj))
                {
                    return ApiResult<bool>.CreateFailure(diagnostics);
                }

                // 检查业务结果是否失败
                bool success = (bool)((dynamic)msgObj)["success"];
                // The cast above has no null test. A missing or non-boolean "success" throws, and
                // the catch below records it as UnknownError rather than as a business failure.
                if (!success)
                {
                    // Falls back to "未知错误" when no message text is extracted; no
                    // UserFriendlyMessage is set on this path.
                    string msg = ExtractAllMsgJoinedFilterEmpty(rspJson) ?? "未知错误";
                    diagnostics.ErrorType = ApiErrorType.BusinessLogicError;
                    diagnostics.ErrorMessage = "上报打印完成失败: " + msg;
                    diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                    Loger.info_detail_group_api("API-" + groupno + "-" + p_curr_group_uid, "report print finish error - business logic: " + msg);
                    Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                    return ApiResult<bool>.CreateFailure(diagnostics);
                }

                Loger.info_detail_group_api("API-" + groupno + "-" + p_curr_group_uid, $"成功上报打印完成，耗时: {diagnostics.ResponseTimeMs}ms, 响应: {rspJson}");
                // Data is true on the only success path, so callers can rely on Success alone.
                return ApiResult<bool>.CreateSuccess(true);
            }
            catch (Exception ex)
            {
                // 其他异常（JSON解析等）
                diagnostics.ErrorType = ApiErrorType.UnknownError;
                diagnostics.ErrorMessage = "上报打印完成异常: " + ex.Message;
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                // The short type name is stored here, whereas the pay push stores the full name.
                diagnostics.ExceptionType = ex.GetType().Name;
                diagnostics.ExceptionMessage = ex.Message;
                diagnostics.StackTrace = ex.StackTrace;
                // The inner message is recorded only when an inner exception exists; otherwise the
                // field keeps its prior value.
                if (ex.InnerException != null)
                {
                    diagnostics.InnerExceptionMessage = ex.InnerException.Message;
                }

                Loger.info_detail_group_api("API-" + groupno + "-" + p_curr_group_uid, $"向平台上报打印完成发生了异常：{ex}");
                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                return ApiResult<bool>.CreateFailure(diagnostics);
            }
        }

        /// <summary>
        /// [已废弃] 上报打印完成 - 传统out参数版本
        /// </summary>
        [Obsolete("请使用 ReportPrintFinish_V2() 方法，该方法将在未来版本中移除")]
        internal static bool ReportPrintFinish(string groupno, string taskUid, string payTicketCode, string p_curr_group_uid, string imgUrl, int printCount, out string errorMsg)
        {
            // Delegates to V2. Because Data is true whenever Success is, requiring both gives the
            // same result as Success alone, and errorMsg becomes "" when ErrorMessage is null.
            var result = ReportPrintFinish_V2(groupno, taskUid, payTicketCode, p_curr_group_uid, imgUrl, printCount);
            errorMsg = result.ErrorMessage ?? "";
            return result.Success && result.Data;
        }
    }
}
