/*
 * Requests an electronic-album QR code from the platform for one upload group and turns the reply
 * into an ApiResult<EPhotoQrResult>. The method builds a JSON body, posts it through
 * PostCommonWithRetry, then checks the reply in a fixed order: empty or malformed, "Not Found",
 * the top-level success flag, the data object, and data.success. Each failure fills one
 * ApiErrorDiagnostics record, reports it through Step_Watch and returns CreateFailure. When isLast
 * is set, the user also sees a success or failure message.
 */
using System;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        #region ePhoto_qr 生成电子相册二维码 v2 新增任务样式参数

        /// <summary>
        /// 获取电子相册二维码 v2 - 支持新增的任务专属样式参数
        /// </summary>
        /// <param name="groupno"></param>
        /// <param name="curr_group_uid_upload"></param>
        /// <param name="isScreenHor"></param>
        /// <param name="imgUrl"></param>
        /// <param name="inphotoNumb"></param>
        /// <param name="title"></param>
        /// <param name="taskUid">任务UID</param>
        /// <param name="aiStyle">AI风格</param>
        /// <param name="sltEffectIdx">选中效果索引</param>
        /// <param name="isLast"></param>
        /// <param name="url_signimg"></param>
        /// <param name="rstJson"></param>
        /// <param name="inJson"></param>
        /// <returns></returns>
        internal static ApiResult<EPhotoQrResult> GetEPhotoQr_V2(string groupno, string curr_group_uid_upload,
            bool isScreenHor, string imgUrl, string inphotoNumb,
            string title, string taskUid, string aiStyle, int sltEffectIdx,
            bool isLast, string url_signimg, out string rstJson, out string inJson)
        {
            // Both out values start empty so the caller gets strings even when an exception comes
            // before serialization or the post.
            inJson = string.Empty;
            rstJson = string.Empty;

            // One diagnostics object gathers the URL, timing, request, response and error fields,
            // and every failure path returns it.
            var diagnosticInfo = new ApiErrorDiagnostics
            {
                ApiUrl = url_ephoto_qr,
                ApiMethod = "POST",
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable()
            };

            // The response time covers serialization, logging and every retry inside
            // PostCommonWithRetry, not just one network round trip.
            var startTime = DateTime.Now;
            var res = "";
            // The shared static request counter is bumped once per call, whether or not the
            // request succeeds.
            requestNO++;

            // The group info only fills the {mergename} placeholder in user messages and error
            // reports.
            var gInfo = GlobalInfo.GetGlobalInfoByMergeName(groupno);

            try
            {
                // merge_name carries taskUid, not groupno. isHorizontal is 2 for a horizontal
                // screen and 1 otherwise, and isLast is sent as 1 or 0.
                inJson = JsonConvert.SerializeObject(new
                {
                    type = 5,
                    merge_name = taskUid,
                    title = StaticTool.ValStr(title),
                    SN = StaticTool.ValStr(inphotoNumb),
                    ai_style = aiStyle,                // 新增：AI风格
                    select_effect_index = sltEffectIdx, // 新增：选中效果索引
                    isHorizontal = isScreenHor ? 2 : 1,
                    isLast = isLast ? 1 : 0,
                    api = new { machine = "", order = "", filename = "1.jpg", uploadtooss = StaticTool.ValStr(imgUrl), sign_img = url_signimg }
                });

                diagnosticInfo.RequestBody = inJson;

                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                    $"发送：准备向平台发送（获取电子相册二维码）{(isLast ? "-Last" : "")}：{inJson}");

                // The raw reply text comes back through res and is used below as both the logged
                // body and rstJson.
                PostCommonWithRetry(url_ephoto_qr, inJson, curr_group_uid_upload, out res, "EPhotoV2",
                    groupno, true, ptryTime: -1);

                diagnosticInfo.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
                diagnosticInfo.ResponseBody = res;
                rstJson = res;

                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                    $"接收：准备向平台发送（获取电子相册二维码）{(isLast ? "-Last" : "")}：{res}");

                // 检查空响应或格式错误
                dynamic resa = null;
                // On an empty or unparsable reply, the helper fills the diagnostics and returns
                // the parsed object in resa. This path returns without a user message or
                // Step_Watch report.
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(res, url_ephoto_qr, diagnosticInfo, out resa))
                {
                    return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
                }

                // Casting a JSON boolean false to string gives "False", and ToLower makes it
                // "false", so the flag is true for both a boolean and a text false.
                bool isSuccessFalse = StaticTool.ValStr((string)resa["success"]).ToLower() == "false";

                // 检查资源未找到
                if (resa["title"] != null && (string)resa["title"] == "Not Found")
                {
                    // A reply whose title is exactly "Not Found" counts as a missing resource
                    // before the success flag is read.
                    diagnosticInfo.ErrorType = ApiErrorType.ResourceNotFound;
                    diagnosticInfo.ErrorMessage = "资源未找到(404 Not Found)";
                    diagnosticInfo.Severity = diagnosticInfo.ErrorType.GetSeverity();

                    Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                        $"get ephoto qr error - not found: {res}");
                    if (isLast) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error,
                        PepeLang.trans("提交电子相册失败：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));

                    // This report is keyed by groupno, while the later reports use the formatted
                    // merge name.
                    Step_Watch.Report_Error_InGroup(groupno, diagnosticInfo);

                    return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
                }

                // 检查平台返回的业务错误
                if (!((bool)resa["success"] | isSuccessFalse))
                {
                    // The business-error branch is entered only when success is not true and its
                    // text is not "false". Every msg value in the reply is joined into one error
                    // text.
                    var errorMsg = ExtractAllMsgJoinedFilterEmpty(res);
                    diagnosticInfo.ErrorType = ApiErrorType.BusinessLogicError;
                    diagnosticInfo.ErrorMessage = $"获取电子相册二维码失败: {errorMsg}";
                    diagnosticInfo.Severity = diagnosticInfo.ErrorType.GetSeverity();

                    Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                        $"get ephoto qr error - business logic: {errorMsg}");
                    if (isLast) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error,
                        PepeLang.trans("提交电子相册失败：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));

                    Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", gInfo), diagnosticInfo);

                    return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
                }

                // A success of false returns a success result with an empty EPhotoQrResult, and
                // the last upload is shown as submitted. Callers must not assume QrCode or
                // PhotoNumb is set.
                if (isSuccessFalse)
                {
                    if (isLast) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK,
                        PepeLang.trans("提交电子相册成功：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));

                    return ApiResult<EPhotoQrResult>.CreateSuccess(new EPhotoQrResult());
                }

                // 检查data字段是否存在
                if (resa["data"] == null)
                {
                    // At this point success is true, so a missing data object is a validation
                    // error rather than a business error.
                    diagnosticInfo.ErrorType = ApiErrorType.DataValidationError;
                    diagnosticInfo.ErrorMessage = "服务器返回数据为空（data字段缺失）";
                    diagnosticInfo.Severity = diagnosticInfo.ErrorType.GetSeverity();

                    Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload, "get ephoto qr error - data field missing");
                    if (isLast) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error,
                        PepeLang.trans("提交电子相册失败：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));

                    Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", gInfo), diagnosticInfo);

                    return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
                }

                // 提取数据
                var qrCode = (string)resa.data.qrCode;
                // photoNumb is read from the top level of the reply, while qrCode and success come
                // from data. A missing data.success makes the bool cast throw, which lands in the
                // catch block.
                var photoNumb = (string)resa.photoNumb;
                bool submitSuccess = (bool)resa.data.success;

                // 提示提交结果
                if (isLast)
                {
                    // The user sees only the last submission's result, whether data.success is
                    // true or false.
                    if (submitSuccess)
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK,
                            PepeLang.trans("提交电子相册成功：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));
                    }
                    else
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error,
                            PepeLang.trans("提交电子相册失败：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));
                    }
                }

                // A false data.success still fails the call after the UI message, so for the last
                // item the user sees the error and the caller gets a failure.
                if (!submitSuccess)
                {
                    diagnosticInfo.ErrorType = ApiErrorType.BusinessLogicError;
                    diagnosticInfo.ErrorMessage = "电子相册提交失败（data.success为false）";
                    diagnosticInfo.Severity = diagnosticInfo.ErrorType.GetSeverity();

                    Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", gInfo), diagnosticInfo);

                    return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
                }

                // Only this path returns a result carrying the QR code and photo number.
                var qrResult = new EPhotoQrResult
                {
                    QrCode = qrCode,
                    PhotoNumb = photoNumb
                };

                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                    $"成功获取电子相册二维码，耗时: {diagnosticInfo.ResponseTimeMs}ms");

                return ApiResult<EPhotoQrResult>.CreateSuccess(qrResult);
            }
            catch (Exception ex)
            {
                // Any exception, including failed casts on missing reply fields, is recorded as
                // UnknownError with its type, message, stack trace and inner message.
                diagnosticInfo.ErrorType = ApiErrorType.UnknownError;
                diagnosticInfo.ErrorMessage = $"获取电子相册二维码异常: {ex.Message}";
                diagnosticInfo.Severity = diagnosticInfo.ErrorType.GetSeverity();
                diagnosticInfo.ExceptionType = ex.GetType().Name;
                diagnosticInfo.ExceptionMessage = ex.Message;
                diagnosticInfo.StackTrace = ex.StackTrace;
                if (ex.InnerException != null)
                {
                    diagnosticInfo.InnerExceptionMessage = ex.InnerException.Message;
                }

                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid_upload,
                    $"向平台请求电子相册二维码发生了异常：{ex}");

                // Unlike the other failure paths, this message is published whether or not isLast
                // is set.
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error,
                    PepeLang.trans("提交电子相册失败：") + FileNameHelper.GetFmtName("{mergename}", "", gInfo));

                // The exception is reported under the formatted merge name, and the method returns
                // a failure instead of rethrowing.
                Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", gInfo), diagnosticInfo);

                return ApiResult<EPhotoQrResult>.CreateFailure(diagnosticInfo);
            }
        }
        #endregion
    }
}
