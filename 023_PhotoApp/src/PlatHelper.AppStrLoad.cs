/*
 * Reports locally finished AR, ARNot and GIF compositions to the platform, and applies the
 * platform's language setting. Each of the three _V2 methods serializes a request body and posts
 * it through PostCommonWithRetry. It then rejects an empty or malformed reply and decides business
 * success, filling one ApiErrorDiagnostics object along the way. On a business failure or an
 * exception it hands that object to Step_Watch.Report_Error_InGroup. The obsolete wrappers call
 * their _V2 counterpart and flatten the ApiResult into a bool plus error text. CheckServerLan maps
 * a short language tag to a culture name, stores it in GlobalInfo.server_setting_all, and persists
 * and applies it only when it changes.
 */
using System;
using System.IO;
using System.Linq;
using PhotoApp.ModelsServer;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        #region 上报：ar资源文件本地合成完成


        /// <summary>
        /// 【改进版】上报ar本地合成结果 - 所有ar视频传平台均以此方法
        /// </summary>
        /// <returns>ApiResult - 调用方可以检查Success字段判断是否成功</returns>
        internal static V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool> ReportAfterArVideoLocalFinish_V2(string groupno, string taskUid, string p_curr_group_uid, ReportArInfo reportArInfo)
        {
            // 初始化API错误诊断信息
            var diagnostics = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
            {
                ApiUrl = url_ar_submit,
                ApiMethod = "POST",
                LocalIpAddress = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.IsNetworkAvailable()
            };

            // The start time is taken before serialization, so ResponseTimeMs later covers
            // serialization plus the whole PostCommonWithRetry call, not just one network round
            // trip.
            var RequestSendTime = DateTime.Now;
            // Starts empty rather than null, so the response can be logged and checked even when
            // the post sets nothing meaningful.
            string resByteUtf8a = "";
            
            try
            {
                // The AR payload pairs the task uid with image, video and sign-image fields; null
                // strings become "" and a null width or height becomes "0". The leading 7 is the
                // same in all three report methods.
                var pdataa = new PlatMsgBody<int, string, ArResultData<string, string, string, string, double, string, string, string>>(7, StaticTool.ValStr(taskUid), new ArResultData<string, string, string, string, double, string, string, string>(p_curr_group_uid, reportArInfo.imgUrl ?? "", reportArInfo.imgWidth ?? "0", reportArInfo.imgHeight ?? "0", reportArInfo.videoSize, reportArInfo.videoUrl ?? "", reportArInfo.videoImgUrl ?? "",reportArInfo.url_signimg??""));
                var dataa = Newtonsoft.Json.JsonConvert.SerializeObject(pdataa);
                
                // The request body is stored before posting, so the diagnostics still carry it if
                // the post throws.
                diagnostics.RequestBody = dataa;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "发送：准备向平台发送（上报ar本地合成结果）：" + dataa);
                // Blocks until the post finishes and hands the raw reply text back through
                // resByteUtf8a; "ARSubmit" and groupno are passed along with the URL.
                PostCommonWithRetry(url_ar_submit, dataa, p_curr_group_uid, out resByteUtf8a, "ARSubmit", groupno);
                
                diagnostics.ResponseTimeMs = (long)(DateTime.Now - RequestSendTime).TotalMilliseconds;
                // The response body is recorded before validation, so every failure path below
                // reports what the server actually returned.
                diagnostics.ResponseBody = resByteUtf8a;Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "接收：准备向平台发送（上报ar本地合成结果）：" + resByteUtf8a);


                //检查服务器响应是否完全没内容返回 或者 检查是否 Json 格式不正确
                

                dynamic retjsona;
                // Returns true for an empty reply or text that is not valid JSON. That failure is
                // returned straight away without a Report_Error_InGroup call here; any further
                // diagnostics come from CheckIsError_Json_EmptyOrFmtErr itself.
                if (V3_X64_Uwp.ModelsServer.Services.ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(resByteUtf8a, url_ar_submit, diagnostics, out retjsona))
                {
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }

                // 使用 VideoFinalizationGate 读取 V2 状态码结构
                bool isSuccess = PhotoApp.ModelsServer.VideoFinalizationGate.ReadArResult(resByteUtf8a, out string results);
                // Unlike the ARNot and GIF variants, AR success is decided by
                // VideoFinalizationGate.ReadArResult on the raw text, not by a "success" field,
                // and its message comes back through results.
                if (!isSuccess)
                {
                    diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.BusinessLogicError;
                    diagnostics.ErrorMessage = "上报ar本地合成结果失败: " + results;
                    // Only this AR business-failure path sets UserFriendlyMessage; the other
                    // failure paths in this file leave it as the object initializer set it.
                    diagnostics.UserFriendlyMessage = "AR 视频提交失败：" + results;
                    // Severity is derived from the error type, so it must be set after ErrorType.
                    diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                    
                    Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"上报ar本地合成结果 error - business logic: {results}");
                    Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"成功上报ar本地合成结果，耗时: {diagnostics.ResponseTimeMs}ms");
                // This is the only path that yields Data == true, which the obsolete wrapper
                // relies on.
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateSuccess(true);
            }
            catch (Exception ex)
            {
                // Any exception in the try block lands here, including ones from serialization,
                // posting or reading the reply, and is classed as UnknownError.
                diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError;
                diagnostics.ErrorMessage = "上报ar本地合成结果异常: " + ex.Message;
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                diagnostics.ExceptionType = ex.GetType().Name;
                diagnostics.ExceptionMessage = ex.Message;
                diagnostics.StackTrace = ex.StackTrace;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"向平台上报ar本地合成结果发生了异常：{ex}");
                // The exception is logged in full and reported to the group, then turned into a
                // failure result instead of being rethrown.
                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
            }
        }

        
        /// <summary>
        /// 【兼容方法】上报ar本地合成结果 - 保留原有返回值以保持向后兼容
        /// </summary>
        /// <returns>true-上报成功, false-上报失败</returns>
        [Obsolete("请使用 ReportAfterArVideoLocalFinish_V2() 方法，该方法将在未来版本中移除")]
        internal static bool ReportAfterArVideoLocalFinish(string groupno, string taskUid, string p_curr_group_uid, ReportArInfo reportArInfo, out string errorMsg)
        {
            // Delegates all work to the _V2 method; this wrapper only changes the shape of the
            // result.
            var result = ReportAfterArVideoLocalFinish_V2(groupno, taskUid, p_curr_group_uid, reportArInfo);
            // A null ErrorMessage, as on success, becomes "" so callers never get a null errorMsg.
            errorMsg = result.ErrorMessage ?? "";
            // Success && Data is true only on the CreateSuccess(true) path of the _V2 method.
            return result.Success && result.Data;
        }


         
        //【ARNot 视频上报】ReportAfterArVideoLocalFinish_ARNot改进版
        internal static V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool> ReportAfterArVideoLocalFinish_ARNot_V2(string groupno, string taskUid, string p_curr_group_uid,ReportArInfo reportArInfo, out string inJson, out string outJson)
        {
            // The out parameters are assigned first because every return path, including the
            // catch, must leave them set; they stay empty if serialization throws.
            inJson = string.Empty;
            outJson = string.Empty;
            
            var diagnostics = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
            {
                ApiUrl = url_arnot_submit,
                ApiMethod = "POST",
                LocalIpAddress = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.IsNetworkAvailable()
            };

            // Timing starts before serialization, matching the AR method.
            var RequestSendTime = DateTime.Now;
            string resByteUtf8a = "";

            try
            {
                // Unlike the AR payload, no null defaults are applied here, so videoUrl and
                // videoImgUrl go into the body as given.
                var pdataa = new PlatMsgBody<int, string, VideoResultData<string, double, string, string>>(7, StaticTool.ValStr(taskUid), new VideoResultData<string, double, string, string>(p_curr_group_uid, reportArInfo.videoSize, reportArInfo.videoUrl, reportArInfo.videoImgUrl));
                var dataa = Newtonsoft.Json.JsonConvert.SerializeObject(pdataa);
                
                diagnostics.RequestBody = dataa;
                // inJson receives the exact request text, so the caller can see it even when the
                // post or parsing fails later.
                inJson = dataa;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "发送：准备向平台发送（上报ar本地合成结果ARNot）：" + dataa);
                // Posts to url_arnot_submit under the "VideoSubmit" tag; the reply comes back
                // through resByteUtf8a.
                PostCommonWithRetry(url_arnot_submit, dataa, p_curr_group_uid, out resByteUtf8a, "VideoSubmit", groupno);
                
                // outJson is set only after the post returns; if the post throws, it stays empty.
                outJson = resByteUtf8a;
                diagnostics.ResponseTimeMs = (long)(DateTime.Now - RequestSendTime).TotalMilliseconds;
                diagnostics.ResponseBody = resByteUtf8a;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "接收：准备向平台发送（上报ar本地合成结果ARNot）：" + resByteUtf8a);

                dynamic retjsona;
                // An empty or malformed reply is returned as a failure here, before retjsona is
                // read.
                if (V3_X64_Uwp.ModelsServer.Services.ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(resByteUtf8a, url_arnot_submit, diagnostics, out retjsona))
                {
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }

                // Reads the "success" field from the parsed reply; any exception while reading or
                // casting it goes to the catch block as UnknownError.
                bool isSuccess = (bool)retjsona["success"];
                if (!isSuccess)
                {
                    // Collects the reply's messages through ExtractAllMsgJoinedFilterEmpty and
                    // falls back to a fixed text when that yields null.
                    string errorMsg = ExtractAllMsgJoinedFilterEmpty(resByteUtf8a) ?? "未知错误";
                    
                    diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.BusinessLogicError;
                    diagnostics.ErrorMessage = "上报ar本地合成结果失败(ARNot): " + errorMsg;
                    diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                    
                    Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"上报ar本地合成结果 error ARNot - business logic: {errorMsg}");
                    Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                    
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"成功上报ar本地合成结果ARNot，耗时: {diagnostics.ResponseTimeMs}ms");
                // Success is reported only when the reply parsed and its success flag was true.
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateSuccess(true);
            }
            catch (Exception ex)
            {
                // Diagnostics keep the exception type, message and stack trace for the group
                // report.
                diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError;
                diagnostics.ErrorMessage = "上报ar本地合成结果异常(ARNot): " + ex.Message;
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                diagnostics.ExceptionType = ex.GetType().Name;
                diagnostics.ExceptionMessage = ex.Message;
                diagnostics.StackTrace = ex.StackTrace;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"向平台上报ar本地合成结果发生了异常 ARNot：{ex}");
                // The failure is reported to the group as well as returned, so callers need not
                // report it again.
                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
            }
        }
        
        /// <summary>
        /// 【兼容方法】上报ar本地合成结果ARNot - 保留原有返回值以保持向后兼容
        /// </summary>
        [Obsolete("请使用 ReportAfterArVideoLocalFinish_ARNot_V2() 方法，该方法将在未来版本中移除")]
        internal static bool ReportAfterArVideoLocalFinish_ARNot(string groupno, string taskUid, string p_curr_group_uid, ReportArInfo reportArInfo, out string errorMsg, out string inJson, out string outJson)
        {
            // The out JSON values pass straight through from the _V2 call, so they are set on
            // every return.
            var result = ReportAfterArVideoLocalFinish_ARNot_V2(groupno, taskUid, p_curr_group_uid, reportArInfo, out inJson, out outJson);
            errorMsg = result.ErrorMessage ?? "";
            // Same reduction as the AR wrapper: true only when the _V2 call returned
            // CreateSuccess(true).
            return result.Success && result.Data;
        }


        //【GIF 通用】ReportAfterArVideoLocalFinish_GifCommon改进版
        internal static V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool> ReportAfterArVideoLocalFinish_GifCommon_V2(string groupno, string taskUid, string p_curr_group_uid,ReportArInfo reportArInfo, out string inJson, out string outJson)
        {
            // Both out values are set empty up front for the same reason as in the ARNot method.
            inJson = string.Empty;
            outJson = string.Empty;
            
            var diagnostics = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
            {
                ApiUrl = url_gif_submit,
                ApiMethod = "POST",
                LocalIpAddress = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = V3_X64_Uwp.ModelsServer.Services.NetworkHelper.IsNetworkAvailable()
            };

            var RequestSendTime = DateTime.Now;
            string resByteUtf8a = "";

            try
            {
                // Builds the same VideoResultData payload as the ARNot method; only the URL and
                // the log tag differ.
                var pdataa = new PlatMsgBody<int, string, VideoResultData<string, double, string, string>>(7, StaticTool.ValStr(taskUid), new VideoResultData<string, double, string, string>(p_curr_group_uid, reportArInfo.videoSize, reportArInfo.videoUrl, reportArInfo.videoImgUrl));
                var dataa = Newtonsoft.Json.JsonConvert.SerializeObject(pdataa);
                
                diagnostics.RequestBody = dataa;
                inJson = dataa;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "发送：准备向平台发送（上报ar本地合成结果GIF）：" + dataa);
                // Posts to url_gif_submit under the "GifSubmit" tag.
                PostCommonWithRetry(url_gif_submit, dataa, p_curr_group_uid, out resByteUtf8a, "GifSubmit", groupno);
                
                outJson = resByteUtf8a;
                diagnostics.ResponseTimeMs = (long)(DateTime.Now - RequestSendTime).TotalMilliseconds;
                diagnostics.ResponseBody = resByteUtf8a;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", "接收：准备向平台发送（上报ar本地合成结果GIF）：" + resByteUtf8a);


                dynamic retjsona;
                // Same empty or bad-JSON gate as the other two reports.
                if (V3_X64_Uwp.ModelsServer.Services.ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(resByteUtf8a, url_gif_submit, diagnostics, out retjsona))
                {
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }

                // As in ARNot, success comes from the parsed "success" field, and a read or cast
                // failure falls into the catch.
                bool isSuccess = (bool)retjsona["success"];
                if (!isSuccess)
                {
                    // Falls back to a fixed text when no message can be extracted.
                    string errorMsg = ExtractAllMsgJoinedFilterEmpty(resByteUtf8a) ?? "未知错误";
                    
                    diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.BusinessLogicError;
                    diagnostics.ErrorMessage = "上报GIF本地合成结果失败: " + errorMsg;
                    diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                    
                    Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"上报ar本地合成结果 error GIF - business logic: {errorMsg}");
                    Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                    
                    return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
                }
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"成功上报GIF本地合成结果，耗时: {diagnostics.ResponseTimeMs}ms");
                // Success needs both a well-formed reply and a true success flag.
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateSuccess(true);
            }
            catch (Exception ex)
            {
                // Every exception becomes UnknownError with full exception details.
                diagnostics.ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError;
                diagnostics.ErrorMessage = "上报GIF本地合成结果异常: " + ex.Message;
                diagnostics.Severity = diagnostics.ErrorType.GetSeverity();
                diagnostics.ExceptionType = ex.GetType().Name;
                diagnostics.ExceptionMessage = ex.Message;
                diagnostics.StackTrace = ex.StackTrace;
                
                Loger.info_detail_group_api($"API-{groupno}-{p_curr_group_uid}", $"向平台上报GIF本地合成结果发生了异常：{ex}");
                Step_Watch.Report_Error_InGroup(groupno, diagnostics);
                
                return V3_X64_Uwp.ModelsServer.ApiModels.ApiResult<bool>.CreateFailure(diagnostics);
            }
        }
        
        /// <summary>
        /// 【兼容方法】上报ar本地合成结果GifCommon - 保留原有返回值以保持向后兼容
        /// </summary>
        [Obsolete("请使用 ReportAfterArVideoLocalFinish_GifCommon_V2() 方法，该方法将在未来版本中移除")]
        internal static bool ReportAfterArVideoLocalFinish_GifCommon(string groupno, string taskUid, string p_curr_group_uid, ReportArInfo reportArInfo, out string errorMsg, out string inJson, out string outJson)
        {
            // Thin wrapper; inJson and outJson come straight from the _V2 call.
            var result = ReportAfterArVideoLocalFinish_GifCommon_V2(groupno, taskUid, p_curr_group_uid, reportArInfo, out inJson, out outJson);
            errorMsg = result.ErrorMessage ?? "";
            // False covers every failure kind; the kind itself is lost, leaving only the text in
            // errorMsg.
            return result.Success && result.Data;
        }

        #endregion



        /// <summary>
        /// 检查语言数据是否有效并更正它
        /// </summary>
        /// <param name="lan">传入的语言</param>
        static void CheckServerLan(string lan)
        {
            // The two arrays are parallel: a tag's index in arr_lan_tag picks its culture in
            // arr_lan_culture, so they must stay the same length and order.
            string[] arr_lan_tag = new string[] { "zh", "en", "ar", "ko", "ja","zh-tw","th" };
            string[] arr_lan_culture = new string[] { "zh-CN", "en-US", "ar-SA", "ko-KR", "ja-JP", "zh-HT", "th-TH" };
            var _lan_list = arr_lan_tag.ToList();
            // IndexOf uses exact, case-sensitive string equality, so "EN" or " en" do not match,
            // and a null lan also yields -1.
            var _lan_index = _lan_list.IndexOf(lan);
            if (_lan_index < 0)
            {
                // For an unknown tag such as "fr", the stored lang is cleared, which makes the
                // file step below do nothing.
                Loger.error("平台设置的语言" + lan + "不在有效语言范围内(zh,en,ar,ko,ja,zh-tw,th)，因此不更新默认语言。");
                GlobalInfo.server_setting_all["lang"] = string.Empty;
            }
            else
            {
                // Example: "ko" is at index 3, so lan becomes "ko-KR", which is stored under
                // "lang".
                lan = arr_lan_culture[_lan_index];
                GlobalInfo.server_setting_all["lang"] = lan;
            }

            // Reads back what was just stored, so an unknown tag (stored as empty) skips the
            // persistence step.
            var lanDefault = GlobalInfo.server_setting_all["lang"];
            if (!string.IsNullOrEmpty(lanDefault))
            {
                // The cached language lives in cache-cfg/lan.default under the application base
                // directory; WriteAllText below does not create the cache-cfg folder, so it must
                // already exist.
                string fp_lan = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory , "cache-cfg", "lan.default");
                // With no cache file, the current language is assumed to be "zh-CN", so a server
                // tag of "zh" then changes nothing and writes no file.
                string lan_old = "zh-CN";
                if (System.IO.File.Exists(fp_lan))
                    lan_old = File.ReadAllText(fp_lan);
                // The comparison is exact, so any extra characters in the file, such as a trailing
                // newline, cause a rewrite and a language change.
                if (lan_old != lanDefault)
                {
                    // The file is written before ChangeLanguage, so the new value is persisted
                    // even if applying it fails.
                    File.WriteAllText(fp_lan, lanDefault);
                    PepeLang.ChangeLanguage(lanDefault);
                }
            }
        }
    }
}
