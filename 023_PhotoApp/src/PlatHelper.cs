/*
 * Requests a WebSocket token from the platform with an HTTP GET and turns the outcome into an
 * ApiResult that holds either the token or an ApiErrorDiagnostics record. Get_SocketToken_V2 fills
 * one diagnostics object in stages: request context first, then timing and raw body, then error
 * type, message and severity at whichever check fails. Failures fall into four kinds: empty or
 * malformed body, success flag not true, blank token, and exception. The last three are also
 * reported through Step_Watch. Get_SocketToken wraps V2 for callers that use out parameters.
 */
using System;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp
{
    /// <summary>
    /// 与工作人员操作系统进行数据交互的帮助类
    /// </summary>
    public static partial class PlatHelper
    {

        #region V2版本 - 带详细错误信息

        /// <summary>
        /// 获取socket 连接token（V2改进版 - 返回详细错误信息）
        /// </summary>
        /// <returns>API结果，包含token或详细错误信息</returns>
        internal static ApiResult<string> Get_SocketToken_V2()
        {
            // Network state is captured before the request, so the diagnostics show conditions at
            // call time even if the request throws.
            var errorDiag = new ApiErrorDiagnostics
            {
                ApiUrl = url_getsockettoken,
                ApiMethod = "GET",
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable()
            };

            var startTime = DateTime.Now;

            try
            {
                // 发送HTTP请求
                bool httpSuccess = SecHelper.GetCommon(url_getsockettoken, "", out string respstr);

                // Only the HTTP call is timed; a response arriving 350 ms after startTime records
                // 350.
                errorDiag.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
                errorDiag.ResponseBody = respstr;

                dynamic respObj;
                // When this check flags the body as empty or malformed, errorDiag is returned as
                // the check left it, with no extra report made here.
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(respstr, url_getsockettoken, errorDiag, out respObj))
                {
                    return ApiResult<string>.CreateFailure(errorDiag);
                }

                // 检查业务逻辑结果
                if (!(respObj["success"] != null && (bool)respObj["success"]))
                {
                    // A missing success key fails the same way as false; the messages found in the
                    // raw body are joined into the error text.
                    string errArr = ExtractAllMsgJoinedFilterEmpty(respstr);
                    
                    errorDiag.ErrorType = ApiErrorType.BusinessLogicError;
                    errorDiag.ErrorMessage = $"获取WebSocket Token失败: {errArr}" ;
                    // Severity is derived from ErrorType, so it must be assigned after the type.
                    errorDiag.Severity = errorDiag.ErrorType.GetSeverity();

                    Step_Watch.Report_Error_InGroup("",errorDiag);

                    return ApiResult<string>.CreateFailure(errorDiag);
                }

                // 提取token
                string rstToken = (string)respObj["token"];
                // A whitespace-only token counts as missing and is classed as a data error, not a
                // business error.
                if (string.IsNullOrWhiteSpace(rstToken))
                {
                    errorDiag.ErrorType = ApiErrorType.DataValidationError;
                    errorDiag.ErrorMessage = "服务器返回的WebSocket Token为空";
                    errorDiag.Severity = errorDiag.ErrorType.GetSeverity();
                    Step_Watch.Report_Error_InGroup("",errorDiag);
                    return ApiResult<string>.CreateFailure(errorDiag);
                }

                Loger.info($"成功获取WebSocket Token，耗时: {errorDiag.ResponseTimeMs}ms");
                return ApiResult<string>.CreateSuccess(rstToken);
            }
            catch (Exception ex)
            {
                // Any exception in the try, including failed casts of respObj fields, ends up
                // here; ResponseTimeMs and ResponseBody stay unset if the request itself threw.
                errorDiag.ErrorType = ApiErrorType.UnknownError;
                errorDiag.ErrorMessage = $"获取WebSocket Token异常: {ex.Message}";
                errorDiag.Severity = errorDiag.ErrorType.GetSeverity();
                errorDiag.ExceptionType = ex.GetType().Name;
                errorDiag.ExceptionMessage = ex.Message;
                errorDiag.StackTrace = ex.StackTrace;

                // Only the first inner exception's message is kept.
                if (ex.InnerException != null)
                {
                    errorDiag.InnerExceptionMessage = ex.InnerException.Message;
                }

                Loger.error($"向平台请求WebSocket Token发生了异常：{ex}");
                Step_Watch.Report_Error_InGroup("",errorDiag);

                return ApiResult<string>.CreateFailure(errorDiag);
            }
        }

        #endregion



        #region V1版本 - 兼容原有调用（已标记为废弃）

        /// <summary>
        /// 获取socket 连接token（V1版本 - 兼容原有调用方式）
        /// </summary>
        /// <param name="rstToken">返回的token，失败时为空字符串</param>
        /// <param name="errorMsg">错误信息，成功时为空字符串</param>
        /// <returns>成功返回true，失败返回false</returns>
        [Obsolete("请使用 Get_SocketToken_V2() 方法，该方法将在未来版本中移除")]
        internal static bool Get_SocketToken(out string rstToken, out string errorMsg)
        {
            var result = Get_SocketToken_V2();
            // Null Data or ErrorMessage become empty strings, so callers never receive null out
            // values.
            rstToken = result.Data ?? "";
            errorMsg = result.ErrorMessage ?? "";
            return result.Success;
        }

        #endregion

    }
}
