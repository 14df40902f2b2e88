/*
 * Requests a payment ticket and QR code for a list of AI styles from the platform, and wraps the
 * result as a PayInfo in ApiResult. The request is serialized, posted through PostCommonWithRetry,
 * and the reply is checked in stages: format, success flag, presence of data, then the ticket
 * code. Each failing stage fills one ApiErrorDiagnostics record with error type, message and
 * severity, then returns a failure. The success-flag, data and ticket-code stages also send that
 * record to Step_Watch. The raw request and response text go back to the caller through the out
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Lib.Model;
using Newtonsoft.Json;
using PhotoApp.Module;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;
using System.Diagnostics;

namespace PhotoApp;

public static partial class PlatHelper
{
    internal static ApiResult<PayInfo> GetPay_Style_V2(string groupno, string curr_group_uid
                                             , string taskUid
                                             , string takeName, List<string> aistyles
                                             , bool createTicket, bool isPrint, int phoType
                                             , out string inJson, out string outJson)
    {
        // The out parameters are set before anything can fail, so every return path leaves them
        // defined. A caller that gets a failure before the post still reads empty strings.
        inJson = string.Empty;
        outJson = string.Empty;
        
        // 添加API调用埋点
        TaskRetryHelper.AddApiCall("GetPay_Style_V2", groupno, curr_group_uid, taskUid, takeName, aistyles.ToJsonStr(), createTicket.ValStr(), isPrint.ValStr(), phoType.ValStr());

        // 初始化API诊断信息
        var diagnostics = new ApiErrorDiagnostics
        {
            ApiUrl = url_pay_style,
            ApiMethod = "POST",
            LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
            IsNetworkAvailable = NetworkHelper.IsNetworkAvailable()
        };
        // Timing starts before the body is built, so ResponseTimeMs also includes serialization
        // and everything done inside PostCommonWithRetry.
        var startTime = DateTime.Now;

        var post_data = "";
        try
        {
            // The payload has one data entry per style, and every entry carries the same isPrint
            // and phoType. An empty aistyles list sends an empty data array. group_uid comes from
            // taskUid, not curr_group_uid.
            var group_data = new { flagv2 = 2, group_uid = taskUid.ValStr(), tasksn = takeName.ValStr(), param = new { createTicket, data = aistyles.Select(a => new { a = a.ValStr(), printFlag = isPrint, printType = phoType }) } };
            var str = JsonConvert.SerializeObject(group_data);
            inJson = str;
            diagnostics.RequestBody = str;
            
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "发送:向平台发送（申请付款码）：" + str);
            PostCommonWithRetry(url_pay_style, str, curr_group_uid, out post_data, "PayStyle", groupno, true, -1);
            outJson = post_data;
            
            diagnostics.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
            diagnostics.ResponseBody = post_data;
            
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "接收：向平台发送（申请付款码）：" + post_data);
            // 使用统一的错误检查服务
            dynamic post_json = null;
            // When this returns true, the reply is empty or malformed and post_json is not used.
            // Otherwise post_json holds the parsed reply for the checks below.
            if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(post_data, url_pay_style, diagnostics, out post_json))
            {
                return ApiResult<PayInfo>.CreateFailure(diagnostics);
            }
            // A missing success field counts as failure. A success value that can't be cast to
            // bool throws and lands in the catch block.
            if (!(post_json["success"] != null && (bool)post_json["success"]))
            {
                // The messages collected from the raw reply are joined into the error text, so the
                // diagnostics show why the platform refused.
                var msg = ExtractAllMsgJoinedFilterEmpty(post_data);
                diagnostics.ErrorType = ApiErrorType.BusinessLogicError;
                diagnostics.ErrorMessage = $"获取支付套餐样式失败: {msg}";
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "get pay style error - business logic: " + msg);
                
                // 上报获取支付套餐样式失败错误到统计服务器
                PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup("", diagnostics);
                
                return ApiResult<PayInfo>.CreateFailure(diagnostics);
            }
            if (post_json["data"] == null)
            {
                diagnostics.ErrorType = ApiErrorType.DataValidationError;
                diagnostics.ErrorMessage = "服务器返回数据为空（data字段缺失）";
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "get pay style error - data field missing");
                
                // 上报支付套餐样式数据验证错误到统计服务器
                PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup("", diagnostics);
                
                return ApiResult<PayInfo>.CreateFailure(diagnostics);
            }

            // Only payTicketCode is validated below. payQrCode and sumPrice pass through as
            // returned, even when empty.
            string code = (string)post_json["data"]["payTicketCode"];
            string src = (string)post_json["data"]["payQrCode"];
            string pay = (string)post_json["data"]["sumPrice"];
            
            // 验证必填字段
            if (string.IsNullOrWhiteSpace(code))
            {
                diagnostics.ErrorType = ApiErrorType.DataValidationError;
                diagnostics.ErrorMessage = "服务器返回的payTicketCode为空";
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, $"get pay style error - payTicketCode is empty");
                
                // 上报支付套餐样式数据验证错误到统计服务器
                ModelsServer.Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                
                return ApiResult<PayInfo>.CreateFailure(diagnostics);
            }
            
            // sumPrice arrives as an integer in hundredths. For example, "1999" becomes 1999 *
            // 0.01f, which is 19.99.
            var resp = new PayInfo() { payTicketCode = code, payQrCode = src, sumPrice = pay.ValInt() * 0.01f };
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, $"成功获取支付套餐样式，耗时: {diagnostics.ResponseTimeMs}ms");
            return ApiResult<PayInfo>.CreateSuccess(resp);
        }
        catch (Exception ex)
        {
            // Any exception from building, posting, parsing or casting ends here and is recorded
            // as UnknownError. inJson and outJson keep whatever was assigned before the throw.
            diagnostics.ErrorType = ApiErrorType.UnknownError;
            diagnostics.ErrorMessage = $"获取支付套餐样式异常: {ex.Message}";
            diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
            diagnostics.ExceptionType = ex.GetType().Name;
            diagnostics.ExceptionMessage = ex.Message;
            diagnostics.StackTrace = ex.StackTrace;
            // The inner exception message is copied only when one exists. The diagnostics field
            // stays unset otherwise.
            if (ex.InnerException != null)
            {
                diagnostics.InnerExceptionMessage = ex.InnerException.Message;
            }
            
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, $"向平台请求支付套餐样式发生了异常：{ex}");
            
            // 上报获取支付套餐样式异常错误到统计服务器
            PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup(groupno, diagnostics);
            
            return ApiResult<PayInfo>.CreateFailure(diagnostics);
        }
    }
}
