/*
 * Wraps calls to the photo platform so that older callers get a bool plus out strings, while newer
 * ones use ApiResult. GetEPhotoQr fetches a sign value, passes it with its other inputs to
 * GetEPhotoQr_V2, and copies the QR code and photo number out of the result.
 * Get_QiniuUploadInitAndMp4Finish_V2 sends a GET with the numb query to the platform and fills an
 * ApiErrorDiagnostics record as the call goes. It sorts the outcome into an empty or malformed
 * reply, a business failure, an exception, or success. The bool wrapper simply forwards to it.
 */
using System;

namespace PhotoApp;

public static partial class PlatHelper {
    /// <summary>
    /// 获取照片URL的二维码
    /// </summary>
    [Obsolete("请使用 GetEPhotoQr_V2() 方法，该方法将在未来版本中移除")]
    internal static bool GetEPhotoQr(
        string groupno,
        string curr_group_uid_upload,
        bool isScreenHor,
        string imgUrl,
        string inphotoNumb,
        string title,
        string taskUid,
        string aiStyle,
        int sltEffectIdx,
        bool isLast,
        out string outRstQr,
        out string outphotoNumb,
        out string errorMsg,
        out string rstJson,
        out string inJson) {
        // The sign value is fetched first because GetEPhotoQr_V2 takes it as an argument.
        var sign_img = ModelsServer.Step_VideoCommit.upload_sign_img(groupno);
        var result = GetEPhotoQr_V2(groupno, curr_group_uid_upload, isScreenHor, imgUrl, inphotoNumb, title, taskUid, aiStyle, sltEffectIdx, isLast, sign_img, out rstJson, out inJson);

        errorMsg = result.ErrorMessage ?? "";
        // Both outputs need Success and a non-null Data; in every other case they are empty
        // strings, so callers never get a null out value.
        if (result.Success && result.Data != null) {
            outRstQr = result.Data.QrCode ?? "";
            outphotoNumb = result.Data.PhotoNumb ?? "";
        } else {
            outRstQr = "";
            outphotoNumb = "";
        }
        return result.Success;
    }

    /// <summary>
    /// 服务器负责合成视频并产出最终带效果+音频的视频资源。
    /// 废弃。修改为了在客户端本地合成
    /// </summary>
    [Obsolete("已废弃。修改为了在客户端本地合成")]
    internal static V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool> Get_QiniuUploadInitAndMp4Finish_V2(string groupno, string curr_group_uid, string numb) {
        // The URL and network state go into the record before the request, so a failure report
        // still carries them if the call throws.
        var apiError = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics {
            ApiUrl = url_qiniu_upload_finish + "?numb=" + numb,
            ApiMethod = "GET",
            LocalIpAddress = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.GetLocalIpAddress(),
            IsNetworkAvailable = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.IsNetworkAvailable()
        };

        var startTime = DateTime.Now;
        string body = "";

        try {
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "numb:" + numb + "发送：向平台请求ar视频合成");
            Tool.SecHelper.GetCommon(url_qiniu_upload_finish + "?numb=" + numb, "", out body);

            // The start time is taken before the send log, so the measured time includes that
            // logging. If GetCommon throws, this field stays unset.
            apiError.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
            apiError.ResponseBody = body;
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "numb:" + numb + "接收：向平台请求ar视频合成");

            dynamic rstObj;
            // An empty or unparsable body returns failure here without the Report_Error_InGroup
            // call that the other two failure paths make.
            if (V3_X64_Uwp.ModelsServer.Services.ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(body, url_qiniu_upload_finish, apiError, out rstObj)) {
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(apiError);
            }
            // Only an explicit false counts as failure. A reply with no success key, such as
            // {"data":1}, falls through to success.
            if (rstObj["success"] != null && !(bool)rstObj["success"]) {
                string apiMsg = ExtractAllMsgJoinedFilterEmpty(body);
                apiError.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.BusinessLogicError;
                apiError.ErrorMessage = "请求ar视频合成失败: " + apiMsg;
                apiError.Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(apiError.ErrorType);
                Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid, "qiniu upload init and mp4finish error - business logic: " + apiMsg);

                ModelsServer.Step_Watch.Report_Error_InGroup(groupno, apiError);
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(apiError);
            }

            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                $"成功请求ar视频合成，耗时: {apiError.ResponseTimeMs}ms");
            return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateSuccess(true);
        } catch (Exception ex) {
            // This also catches a non-boolean success value whose cast throws, not only network
            // errors.
            apiError.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError;
            apiError.ErrorMessage = "请求ar视频合成异常: " + ex.Message;
            apiError.Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorTypeExtensions.GetSeverity(apiError.ErrorType);
            apiError.ExceptionType = ex.GetType().Name;
            apiError.ExceptionMessage = ex.Message;
            apiError.StackTrace = ex.StackTrace;
            if (ex.InnerException != null) {
                apiError.InnerExceptionMessage = ex.InnerException.Message;
            }
            Loger.info_detail_group_api("API-" + groupno + "-" + curr_group_uid,
                                        $"向平台上报视频合成发生了异常：{ex}");
            ModelsServer.Step_Watch.Report_Error_InGroup(groupno, apiError);
            return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(apiError);
        }
    }

    /// <summary>
    /// 服务器负责合成视频并产出最终带效果+音频的视频资源。
    /// 废弃。修改为了在客户端本地合成
    /// </summary>
    [Obsolete("已废弃。修改为了在客户端本地合成")]
    internal static bool Get_QiniuUploadInitAndMp4Finish(string groupno, string curr_group_uid, string numb, out string errorMsg) {
        var result = Get_QiniuUploadInitAndMp4Finish_V2(groupno, curr_group_uid, numb);
        errorMsg = result.ErrorMessage ?? "";
        // The V2 method only creates success with true, so this equals result.Success. The Data
        // check still matters if V2 ever returns success with false.
        return result.Success && result.Data;
    }
}
