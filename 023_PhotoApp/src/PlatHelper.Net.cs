/*
 * Part of the static PlatHelper class that handles calls to the platform server. Base addresses
 * are read lazily from app settings and kept in static fields. PostCommonWithRetry and
 * GetCommonWithRetry wrap SecHelper's single requests in a retry loop that rejects empty bodies,
 * HTML error pages and non-JSON bodies. TryGetWxNfcScheme uses the GET wrapper to fetch a WeChat
 * openlink for an NFC card. The authorization helpers read the encrypted file cache-cfg\au and
 * check its limits of 7 days, 20 uses and 40 hours. Get_QiniuToken_V2 fetches a Qiniu upload token
 * and keeps it in the static qiniu_token and qiniu_token_time fields for 30 minutes.
 */
using CameraControl.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Windows;
using System.Windows.Media;
using System.Xml.XPath;
using Color = System.Windows.Media.Color;
using FontStyle = System.Windows.FontStyle;
using Image = System.Windows.Controls.Image;
using Matrix = System.Windows.Media.Matrix;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using storyboardAni = System.Windows.Media.Animation.Storyboard;

namespace PhotoApp
{
    /// <summary>
    /// 协同工作 - 网络id接口
    /// </summary>
    public static partial class PlatHelper
    {
        #region 基础配置

        /// <summary>
        /// API接口基础地址
        /// </summary>
        private static string _url_base;
        internal static string url_base
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_url_base))
                {
                    _url_base = StaticTool.ValStr(ConfigurationManager.AppSettings["plat-url"]);
                    _url_base = _url_base.Trim().TrimEnd('/');
                }
                return _url_base;
            }
        }

        /// <summary>
        /// 域名地址
        /// </summary>
        private static string _url_base2;
        internal static string url_base2
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_url_base2))
                {
                    _url_base2 = "https://" + StaticTool.ValStr(ConfigurationManager.AppSettings["plat-domain"]).Trim().TrimEnd('/');
                }
                return _url_base2;
            }
        }

        #endregion

        #region 论证认证
        /// <summary>
        /// 获取微信NFC卡Scheme
        /// </summary>
        /// <param name="sn">NFC卡SN</param>
        /// <param name="albumUrl">相册URL</param>
        /// <param name="openLink">返回的微信openlink</param>
        /// <param name="errorMsg">错误信息</param>
        /// <returns>是否成功</returns>
        internal static bool TryGetWxNfcScheme(string sn, string albumUrl, string groupUid, out string openLink, out string errorMsg)
        {
            // Both outputs are reset first, so every false return leaves openLink empty and
            // errorMsg set.
            openLink = string.Empty;
            errorMsg = string.Empty;

            // Only sn is required here. groupUid may be empty; it is passed on to the request and
            // only changes the wording of the log line.
            if (string.IsNullOrWhiteSpace(sn))
            {
                errorMsg = "NFC卡SN和group-uid均为空";
                return false;
            }

            if (string.IsNullOrWhiteSpace(albumUrl))
            {
                errorMsg = "相册地址为空";
                return false;
            }

            // Both values are percent-escaped, so characters such as "&" or "?" inside the album
            // URL stay inside the url parameter and do not split the query string.
            string url = url_wx_nfc_scheme + "?sn=" + Uri.EscapeDataString(sn) + "&url=" + Uri.EscapeDataString(albumUrl);

            try
            {
                Loger.info("print", $"准备获取微信NFC Scheme：endpoint={url_wx_nfc_scheme}，sn来源={(string.IsNullOrWhiteSpace(groupUid) ? "任务标识" : "group-uid")}，sn={sn}，albumUrl={albumUrl}");
                // Sends a GET with JSON checking and an explicit try count of 2, which overrides
                // ApiRetryCount. Because groupno is empty, "WxNfcScheme" becomes the log key.
                if (!GetCommonWithRetry(url, groupUid, out string result, "WxNfcScheme", "", true, 2))
                {
                    errorMsg = "请求微信NFC Scheme接口失败";
                    return false;
                }

                var rst = JObject.Parse(result);
                // A missing or null "success" field is treated as failure.
                bool success = rst.Value<bool?>("success") ?? false;
                if (!success)
                {
                    // The message is taken from "errmsg", then "msg", then a fixed text.
                    errorMsg = rst.Value<string>("errmsg") ?? rst.Value<string>("msg") ?? "接口返回success=false";
                    return false;
                }

                // The openlink may sit at the top level or under "data". A non-blank top-level
                // value wins.
                openLink = rst.Value<string>("openlink");
                if (string.IsNullOrWhiteSpace(openLink))
                {
                    JObject data = rst["data"] as JObject;
                    openLink = data?.Value<string>("openlink");
                }

                if (string.IsNullOrWhiteSpace(openLink) || !openLink.StartsWith("weixin://", StringComparison.OrdinalIgnoreCase))
                {
                    errorMsg = "接口未返回有效的微信openlink";
                    openLink = string.Empty;
                    return false;
                }

                Loger.info("print", $"微信NFC Scheme获取成功：{openLink}");
                return true;
            }
            catch (Exception ex)
            {
                // The retry wrapper accepts a JSON array, but JObject.Parse throws on one. That
                // case, and any other parse or cast error, ends here as a false return with the
                // exception message.
                errorMsg = "解析微信NFC Scheme响应失败：" + ex.Message;
                Loger.error("获取微信NFC Scheme异常：" + ex);
                return false;
            }
        }
        #endregion

        #region 公共方法

        #region 重试机制
        /// <summary>
        /// Posts jsonBody through SecHelper.PostCommon up to currentTryTime times. When ptryTime is
        /// 0 or more it replaces ApiRetryCount; a value of 0 means the loop never runs, and the
        /// call returns false with result still null. On failure, result holds the raw body of the
        /// last attempt.
        /// </summary>
        internal static bool PostCommonWithRetry(string url, string jsonBody, string groupUid, out string result, string apiName = "API请求", string groupno="", bool checkResponseJson = true, int ptryTime = -1)
        {
            var currentTryTime = ApiRetryCount; //当前重试次数。并发时无影响
            if (ptryTime > -1)
            {
                (currentTryTime) = (ptryTime);
            }

            result = null;

            // With an empty groupno, logs are filed under apiName. Otherwise the key is
            // "API-{groupno}-{groupUid}"; for example, groupno "12" and groupUid "abc" give
            // "API-12-abc".
            var debugKey = string.IsNullOrEmpty(groupno) ? apiName : "API-" + groupno + "-" + groupUid;
            for (int attempt = 1; attempt <= currentTryTime; attempt++)
            {
                try
                {
                    // The delay comes before attempts 2 and later. Three failed tries out of three
                    // therefore block the calling thread for two ApiRetryDelayMs waits plus the
                    // request times.
                    if(attempt > 1)
                    {
                        System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次重试将在 {ApiRetryDelayMs}ms 后开始...");
                        Thread.Sleep(ApiRetryDelayMs);
                    }

                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求开始（共{currentTryTime}次）");
                    bool requestSuccess = PhotoApp.Tool.SecHelper.PostCommon(url, jsonBody, groupUid, out string responseResult);
                    // result is set before the checks, so a caller that gets false can still read
                    // the last body.
                    result = responseResult;

                    // Each failure branch retries only while attempts remain. A failure on the
                    // final attempt returns false at once.
                    if (!requestSuccess)
                    {
                        System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：网络层返回失败");
                        if (attempt < currentTryTime)
                        {
                            continue;
                        }
                        return false;
                    }

                    // When checkResponseJson is false, any network-level success is accepted, even
                    // an empty or HTML body.
                    if (checkResponseJson)
                    {
                        if (string.IsNullOrWhiteSpace(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：响应内容为空");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }

                        // HTML gateway pages are checked before the JSON parse, so they get their
                        // own log reason.
                        if (IsHtmlErrorResponse(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：收到HTML错误页面（可能是502/503/504）");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }

                        if (!IsValidJson(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：响应不是有效的JSON格式");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }
                    }

                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求成功，收到有效JSON响应");
                    return true;
                }
                catch (Exception ex)
                {
                    // Exceptions are logged to both the error log and the group detail log. They
                    // count as a failed attempt and are not rethrown.
                    System.Loger.error($"{apiName} 第{attempt}次请求异常：{ex}");
                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求异常：{ex.Message}, StackTrace: {ex.StackTrace}");
                    if (attempt < currentTryTime)
                    {
                        continue;
                    }
                    return false;
                }
            }

            // Reached only when the try count is zero or negative, so the loop body never ran.
            return false;
        }

        /// <summary>
        /// Follows PostCommonWithRetry step for step, with the same override, log key, delay and
        /// validation rules. The only difference is that it calls SecHelper.GetCommon, which sends
        /// no body.
        /// </summary>
        internal static bool GetCommonWithRetry(string url, string groupUid, out string result, string apiName = "API请求", string groupno = "", bool checkResponseJson = true,int ptryTime=-1)
        {
            var currentTryTime = ApiRetryCount; //当前重试次数。并发时无影响
            if (ptryTime > -1)
            {
                (currentTryTime) = (ptryTime);
            }

            result = null;

            var debugKey = string.IsNullOrEmpty(groupno) ? apiName : "API-" + groupno + "-" + groupUid;
            for (int attempt = 1; attempt <= currentTryTime; attempt++)
            {
                try
                {
                    if(attempt > 1)
                    {
                        System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次重试将在 {ApiRetryDelayMs}ms 后开始...");
                        Thread.Sleep(ApiRetryDelayMs);
                    }

                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求开始（共{currentTryTime}次）");
                    bool requestSuccess = PhotoApp.Tool.SecHelper.GetCommon(url, groupUid, out string responseResult);
                    result = responseResult;

                    if (!requestSuccess)
                    {
                        System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：网络层返回失败");
                        if (attempt < currentTryTime)
                        {
                            continue;
                        }
                        return false;
                    }

                    if (checkResponseJson)
                    {
                        if (string.IsNullOrWhiteSpace(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：响应内容为空");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }

                        if (IsHtmlErrorResponse(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：收到HTML错误页面（可能是502/503/504）");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }

                        if (!IsValidJson(responseResult))
                        {
                            System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求失败：响应不是有效的JSON格式");
                            if (attempt < currentTryTime)
                            {
                                continue;
                            }
                            return false;
                        }
                    }

                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求成功，收到有效JSON响应");
                    return true;
                }
                catch (Exception ex)
                {
                    System.Loger.error($"{apiName} 第{attempt}次请求异常：{ex}");
                    System.Loger.info_detail_group_api(debugKey, $"{apiName} 第{attempt}次请求异常：{ex.Message}, StackTrace: {ex.StackTrace}");
                    if (attempt < currentTryTime)
                    {
                        continue;
                    }
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Only bodies whose first non-whitespace character is "&lt;" are considered. The whole
        /// lowercased text is then searched for common 5xx phrases, or for "&lt;html" together with
        /// "error". For example, "&lt;html&gt;&lt;title&gt;502 Bad Gateway&lt;/title&gt;" gives
        /// true, while "{\"error\":1}" gives false because it starts with "{".
        /// </summary>
        private static bool IsHtmlErrorResponse(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
                return false;

            string trimmed = response.TrimStart();
            if (!trimmed.StartsWith("<", StringComparison.OrdinalIgnoreCase))
                return false;

            string lower = response.ToLower();
            return lower.Contains("502 bad gateway") ||
                   lower.Contains("503 service unavailable") ||
                   lower.Contains("504 gateway timeout") ||
                   lower.Contains("500 internal server error") ||
                   (lower.Contains("<html") && lower.Contains("error"));
        }

        /// <summary>
        /// The trimmed text must start with "{" or "[". Bare JSON scalars such as "true" are
        /// rejected even though they would parse. A full JToken.Parse then confirms the rest of the
        /// text.
        /// </summary>
        private static bool IsValidJson(string response)
        {
            if (string.IsNullOrWhiteSpace(response))
                return false;

            string trimmed = response.Trim();
            if (!trimmed.StartsWith("{") && !trimmed.StartsWith("["))
                return false;

            try
            {
                Newtonsoft.Json.Linq.JToken.Parse(trimmed);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// 获取编辑器授权信息
        /// </summary>
        /// <returns></returns>
        private static bool? get_au_info()
        {
            // Returns true only when every check below passes, and null otherwise; it never
            // returns false. Errors while reading or decoding the file, or a first line that
            // ValDate cannot turn into a date (so .Value throws), are not caught here.
            var aupath = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\au";
            if (!File.Exists(aupath))
            {
                Loger.error("--检测到非法登录，未检测到授权信息！");
                return null;
            }

            // Each line goes through SecHelper.Dec_C7. The result must be exactly four non-blank
            // lines: a date, a use count, used seconds and a device code.
            var strs = File.ReadAllLines(aupath);
            strs = strs.Select(a => SecHelper.Dec_C7(a)).ToArray();

            if (strs.Length != 4 || strs.Any(a => string.IsNullOrWhiteSpace(a)))
            {
                Loger.error("--检测到非法登录，未检测到授权信息！！");
                return null;
            }

            // The fourth line must match GlobalInfo.DeviceCode, which ties the file to this
            // machine.
            var isDevice = GlobalInfo.DeviceCode == strs[3];
            if (!isDevice)
            {
                Loger.error("--检测到非法登录，非当前设备的授权信息！！！");
                return null;
            }

            // More than 7 days since the stored date is rejected. For example, 8 days gives 691200
            // s, which is more than 604800 s, so the result is null.
            var adate = StaticTool.ValDate(strs[0]).Value;
            if ((DateTime.Now - adate).TotalSeconds > TimeSpan.FromDays(7d).TotalSeconds)
            {
                Loger.error("--检测到非法登录，授权超期7天！！！");
                return null;
            }

            // A use count of 20 still passes; 21 or more is rejected.
            var atime = StaticTool.ValInt(strs[1]);
            if (atime > 20)
            {
                Loger.error("--检测到非法登录，总次数超过20次！！！");
                return null;
            }

            // Used time above 40 hours (144000 s) is rejected.
            var adur = TimeSpan.FromSeconds(StaticTool.ValInt(strs[2]));
            if (adur > TimeSpan.FromHours(40))
            {
                Loger.error("--检测到非法登录，授权总时长超过40小时！！！");
                return null;
            }

            return true;
        }
        /// <summary>
        /// 获取编辑器授权明细  days：剩余天数,count：剩余次数,durSec：剩余时长-秒
        /// </summary>
        /// <param name="days"></param>
        /// <param name="count"></param>
        /// <param name="durSec"></param>
        internal static void get_au_info_detail(out int days, out int count, out int durSec)
        {
            // All outputs default to 0 and stay 0 if anything throws. That includes a missing
            // file, fewer than four lines, or an unparsable date, because the catch below handles
            // them all.
            days = 0;
            count = 0;
            durSec = 0;

            try
            {
                var aupath = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\au";
                var strs = File.ReadAllLines(aupath);
                strs = strs.Select(a => SecHelper.Dec_C7(a)).ToArray();

                var backCode = strs[3];
                // On a device mismatch, all three outputs stay 0.
                if (backCode != GlobalInfo.DeviceCode)
                {
                    Loger.error("设备号不符合，无法获取认证信息");
                    return;
                }

                var aDaysA = StaticTool.ValDate(strs[0]).Value;
                // days is 7 minus the whole days elapsed; a date 2 days and 5 hours ago gives 5. A
                // future date gives more than 7 and is set to 0. Once more than 7 days have passed
                // the value goes negative.
                days = 7 - (DateTime.Now - aDaysA).Days;
                if (days > 7) days = 0;
                // count is 20 minus the used count; 3 used gives 17. A negative stored count gives
                // more than 20 and is set to 0.
                count = 20 - StaticTool.ValInt(strs[1]);
                if (count > 20) count = 0;
                // durSec is 144000 minus the used seconds, rounded by StaticTool.RoundInt; 36000
                // used gives 108000.
                durSec = StaticTool.RoundInt((TimeSpan.FromHours(40) - TimeSpan.FromSeconds(StaticTool.ValInt(strs[2]))).TotalSeconds);
            }
            catch (Exception ex)
            {
                Loger.error("获取认证信息时异常：" + ex);
            }
        }
        #endregion

        #region 七牛token
        /// <summary>
        /// 获取七牛云token - V2
        /// </summary>
        /// <returns>七牛Token结果</returns>
        internal static ApiResult<string> Get_QiniuToken_V2()
        {
            // apiError is filled with the URL, method, local IP and network state before the
            // request. Every failure path returns this same object.
            var apiError = new ApiErrorDiagnostics
            {
                ApiUrl = url_qiniu_token,
                ApiMethod = "GET",
                LocalIpAddress = NetworkHelper.GetLocalIpAddress(),
                IsNetworkAvailable = NetworkHelper.IsNetworkAvailable()
            };

            var startTime = DateTime.Now;
            string responseRst = "";

            try
            {
                // 1. 先判断在不在 30 分钟内，在的话直接返回 qiniu_token
                if ((DateTime.Now - qiniu_token_time).TotalMinutes < 30 && !string.IsNullOrEmpty(qiniu_token))
                {
                    // A cache hit returns without setting timing on apiError and without reporting
                    // anything.
                    Loger.info("使用缓存的七牛云Token");
                    return ApiResult<string>.CreateSuccess(qiniu_token);
                }

                // 2. 调用 API
                bool requestSuccess = SecHelper.GetCommon(url_qiniu_token, "", out responseRst);
                // There is only a single GetCommon attempt here, with no retry wrapper. Success is
                // judged from the body alone by the checks that follow.
                apiError.ResponseTimeMs = (long)(DateTime.Now - startTime).TotalMilliseconds;
                apiError.ResponseBody = responseRst;

                // 3. 校验响应
                if (ErrorRecordService.CheckIsError_Json_EmptyOrFmtErr(responseRst,url_qiniu_token,apiError, out dynamic responseRstOj))
                {
                    // Empty or malformed bodies return apiError as ErrorRecordService filled it.
                    // This path does not call Step_Watch.Report_Error_InGroup itself.
                    return ApiResult<string>.CreateFailure( apiError);
                   
                }

                // The "success" field must exist and cast to true. Otherwise all messages in the
                // body are joined by ExtractAllMsgJoinedFilterEmpty into a BusinessLogicError,
                // which is reported with an empty group key.
                if (!(responseRstOj["success"] != null && (bool)responseRstOj["success"]))
                {
                    var msgs2 = ExtractAllMsgJoinedFilterEmpty(responseRst);
                    apiError.ErrorType = ApiErrorType.BusinessLogicError;
                    apiError.ErrorMessage = $"获取七牛云Token失败: {msgs2}";
                    apiError.Severity = apiError.ErrorType.GetSeverity();
                    PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup("", apiError);
                    return ApiResult<string>.CreateFailure(apiError);
                }

                // 4. 提取 token
                string token2 = (string)responseRstOj["token"];
                // A success response whose "token" is blank is treated as a DataValidationError,
                // not as a success.
                if (string.IsNullOrWhiteSpace(token2))
                {
                    apiError.ErrorType = ApiErrorType.DataValidationError;
                    apiError.ErrorMessage = "服务器返回的Token为空";
                    apiError.Severity = apiError.ErrorType.GetSeverity();
                    PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup("", apiError);
                    return ApiResult<string>.CreateFailure(apiError);
                }

                // 5. 更新缓存
                qiniu_token = token2;
                // The timestamp is taken when the fetch succeeds, so a token fetched at minute 0
                // is reused by later calls until minute 30.
                qiniu_token_time = DateTime.Now;

                Loger.info($"成功获取七牛云Token，耗时: {apiError.ResponseTimeMs}ms");
                return ApiResult<string>.CreateSuccess(token2);
            }
            catch (Exception ex)
            {
                // Exceptions, for example from dynamic member access or casts, become
                // UnknownError. The exception type, message and stack are copied, plus the inner
                // message when present, and reported the same way as the other failures.
                apiError.ErrorType = ApiErrorType.UnknownError;
                apiError.ErrorMessage = $"获取七牛云Token异常: {ex.Message}";
                apiError.Severity = apiError.ErrorType.GetSeverity();
                apiError.ExceptionType = ex.GetType().Name;
                apiError.ExceptionMessage = ex.Message;
                apiError.StackTrace = ex.StackTrace;

                if (ex.InnerException != null)
                {
                    apiError.InnerExceptionMessage = ex.InnerException.Message;
                }

                Loger.error($"向平台请求七牛云Token发生了异常：{ex}");
                PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup("", apiError);
                return ApiResult<string>.CreateFailure(apiError);
            }
        }

        /// <summary>
        /// 获取七牛云token（保留旧版本，调用新版本）
        /// </summary>
        /// <param name="rstToken"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        [Obsolete("请使用 Get_QiniuToken_V2() 方法，该方法将在未来版本中移除")]
        internal static bool Get_QiniuToken(out string rstToken, out string errorMsg)
        {
            // Maps ApiResult to the out parameters and turns null Data or ErrorMessage into empty
            // strings. It shares the same 30-minute token cache.
            var result = Get_QiniuToken_V2();
            rstToken = result.Data ?? "";
            errorMsg = result.ErrorMessage ?? "";
            return result.Success;
        }

        #endregion
    }
}
