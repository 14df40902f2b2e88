/*
 * Holds the record of one failed API call: error category, severity, device, request, response,
 * exception, network and caller details, and report state, all in one mutable object. It also maps
 * each error category to a severity level and a user-facing message. A new instance starts with a
 * fresh GUID, the local time and empty header dictionaries, and the code that saw the failure then
 * fills in the rest. GetUserFriendlyMessage on the instance falls back to the static template
 * method when no explicit message is set, passing the request URL and the technical message as the
 * template inputs. Clone returns a copy whose header dictionaries can change without touching the
 * source.
 */
using System;
using System.Collections.Generic;

namespace PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels {
    /// <summary>
    /// API错误诊断信息 - 包含所有可用于排查问题的详细信息
    /// </summary>
    public class ApiErrorDiagnostics {
        /// <summary>
        /// 错误ID（用于错误追踪和日志关联）
        /// </summary>
        public string ErrorId { get; set; }

        /// <summary>
        /// 错误发生时间
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// 错误类型分类
        /// </summary>
        public ApiErrorType ErrorType { get; set; }

        /// <summary>
        /// 错误级别
        /// </summary>
        public ErrorSeverity Severity { get; set; }

        /// <summary>
        /// 错误消息（给开发者看的技术消息）
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 用户友好消息（可显示给用户看的消息）
        /// </summary>
        public string UserFriendlyMessage { get; set; }

        // ========== 设备信息 ==========
        /// <summary>
        /// 设备码
        /// </summary>
        public string DeviceCode { get; set; }

        /// <summary>
        /// 设备ID
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// 应用程序版本
        /// </summary>
        public string AppVersion { get; set; }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string OsVersion { get; set; }

        // ========== API请求信息 ==========
        /// <summary>
        /// 请求的完整URL
        /// </summary>
        public string ApiUrl { get; set; }

        /// <summary>
        /// HTTP方法（GET/POST）
        /// </summary>
        public string ApiMethod { get; set; }

        /// <summary>
        /// 请求体（JSON字符串）
        /// </summary>
        public string RequestBody { get; set; }

        /// <summary>
        /// 请求头（重要的头信息）
        /// </summary>
        public Dictionary<string, string> RequestHeaders { get; set; }

        // ========== API响应信息 ==========
        /// <summary>
        /// HTTP状态码
        /// </summary>
        public int? HttpStatusCode { get; set; }

        /// <summary>
        /// 响应体（JSON字符串）
        /// </summary>
        public string ResponseBody { get; set; }

        /// <summary>
        /// 响应头
        /// </summary>
        public Dictionary<string, string> ResponseHeaders { get; set; }

        /// <summary>
        /// 响应时间（毫秒）
        /// </summary>
        public long ResponseTimeMs { get; set; }

        // ========== 异常信息 ==========
        /// <summary>
        /// 异常类型
        /// </summary>
        public string ExceptionType { get; set; }

        /// <summary>
        /// 异常详情
        /// </summary>
        public string ExceptionMessage { get; set; }

        /// <summary>
        /// 堆栈跟踪
        /// </summary>
        public string StackTrace { get; set; }

        /// <summary>
        /// 内部异常消息（如果有）
        /// </summary>
        public string InnerExceptionMessage { get; set; }

        // ========== 网络诊断 ==========
        /// <summary>
        /// 网络是否可用
        /// </summary>
        public bool IsNetworkAvailable { get; set; }

        /// <summary>
        /// 本地IP地址
        /// </summary>
        public string LocalIpAddress { get; set; }

        /// <summary>
        /// 错误发生时的调用堆栈（方法名）
        /// </summary>
        public string CallerMethod { get; set; }

        /// <summary>
        /// 调用方文件路径
        /// </summary>
        public string CallerFilePath { get; set; }

        /// <summary>
        /// 调用方行号
        /// </summary>
        public int CallerLineNumber { get; set; }

        // ========== 上报状态 ==========
        /// <summary>
        /// 是否已上报
        /// </summary>
        public int IsReported { get; set; }

        /// <summary>
        /// 上报时间
        /// </summary>
        public DateTime? ReportedAt { get; set; }

        /// <summary>
        /// 七牛云存储URL（上报后返回）
        /// </summary>
        public string QiniuDetailUrl { get; set; }

        /// <summary>
        /// Every new instance gets its own ErrorId. Timestamp comes from DateTime.Now, so it
        /// records local time rather than UTC.
        /// </summary>
        public ApiErrorDiagnostics() {
            ErrorId = Guid.NewGuid().ToString();
            Timestamp = DateTime.Now;
            // Both header dictionaries start empty rather than null, so callers can add entries
            // right after construction without a null check. Clone can still leave them null when
            // it copies an instance whose headers were set to null.
            RequestHeaders = new Dictionary<string, string>();
            ResponseHeaders = new Dictionary<string, string>();
            // IsReported is an int flag, and 0 means not yet reported. ReportedAt stays null until
            // something sets it.
            IsReported = 0;
        }

        /// <summary>
        /// 获取用户友好的错误消息
        /// 优先使用已设置的消息，否则自动生成
        /// </summary>
        public string GetUserFriendlyMessage() {
            // 如果已经设置了用户友好消息，直接返回
            if (!string.IsNullOrEmpty(UserFriendlyMessage)) {
                // Any non-empty text the caller set wins, and an empty string counts as unset.
                // Otherwise the template is built from ErrorType, with ApiUrl in the server slot
                // and ErrorMessage in the details slot. For example, BusinessLogicError with
                // ErrorMessage "stock empty" yields the "operation failed" prefix followed by
                // "stock empty".
                return UserFriendlyMessage;
            }

            // 否则自动生成
            return ApiErrorTypeExtensions.GetUserFriendlyMessage(ErrorType, ApiUrl, ErrorMessage);
        }

        /// <summary>
        /// 创建诊断对象的深拷贝
        /// </summary>
        public ApiErrorDiagnostics Clone() {
            // The object initializer runs after the constructor, so the source's ErrorId and
            // Timestamp replace the GUID and time the constructor just made, and the copy keeps
            // the same identity for log matching. Header dictionaries are rebuilt with the same
            // entries, so adding or removing headers on one object does not affect the other, and
            // a null source dictionary stays null. String fields are shared, which is harmless
            // because strings are immutable.
            return new ApiErrorDiagnostics {
                ErrorId = this.ErrorId,
                Timestamp = this.Timestamp,
                ErrorType = this.ErrorType,
                Severity = this.Severity,
                ErrorMessage = this.ErrorMessage,
                UserFriendlyMessage = this.UserFriendlyMessage,
                DeviceCode = this.DeviceCode,
                DeviceId = this.DeviceId,
                AppVersion = this.AppVersion,
                OsVersion = this.OsVersion,
                ApiUrl = this.ApiUrl,
                ApiMethod = this.ApiMethod,
                RequestBody = this.RequestBody,
                RequestHeaders = this.RequestHeaders != null ? new Dictionary<string, string>(this.RequestHeaders) : null,
                HttpStatusCode = this.HttpStatusCode,
                ResponseBody = this.ResponseBody,
                ResponseHeaders = this.ResponseHeaders != null ? new Dictionary<string, string>(this.ResponseHeaders) : null,
                ResponseTimeMs = this.ResponseTimeMs,
                ExceptionType = this.ExceptionType,
                ExceptionMessage = this.ExceptionMessage,
                StackTrace = this.StackTrace,
                InnerExceptionMessage = this.InnerExceptionMessage,
                IsNetworkAvailable = this.IsNetworkAvailable,
                LocalIpAddress = this.LocalIpAddress,
                CallerMethod = this.CallerMethod,
                CallerFilePath = this.CallerFilePath,
                CallerLineNumber = this.CallerLineNumber,
                IsReported = this.IsReported,
                ReportedAt = this.ReportedAt,
                QiniuDetailUrl = this.QiniuDetailUrl
            };
        }
    }

    /// <summary>
    /// API错误类型扩展方法
    /// </summary>
    public static class ApiErrorTypeExtensions {
        /// <summary>
        /// 获取错误类型对应的严重级别
        /// </summary>
        public static ErrorSeverity GetSeverity(this ApiErrorType errorType) {
            // Maps each error category to a severity, and categories grouped under one return
            // share a level. Any value not listed here falls to the default and is treated as
            // Error.
            switch (errorType) {
                case ApiErrorType.Success:
                    return ErrorSeverity.Info;

                // Loss of local connectivity and DNS failure are Error. The two timeout cases just
                // below rank lower, at Warning.
                case ApiErrorType.NetworkDisconnected:
                case ApiErrorType.DnsResolutionFailed:
                case ApiErrorType.NetworkBad:
                    return ErrorSeverity.Error;

                case ApiErrorType.ConnectionTimeout:
                case ApiErrorType.RequestTimeout:
                    return ErrorSeverity.Warning;

                // Certificate failures rank Critical, as do a server that gives no response and a
                // server internal error. Authentication and device-state failures further down
                // share this level.
                case ApiErrorType.SslCertificateError:
                    return ErrorSeverity.Critical;

                case ApiErrorType.ServerNoResponse:
                case ApiErrorType.ServerInternalError:
                    return ErrorSeverity.Critical;

                // Maintenance is only Warning, unlike the other server-side cases around it.
                case ApiErrorType.ServerMaintenance:
                    return ErrorSeverity.Warning;

                case ApiErrorType.RequestRejected:
                case ApiErrorType.ResourceNotFound:
                    return ErrorSeverity.Error;

                // Problems with the response content itself (empty, unparsable or failing
                // validation) are Error. A business-rule rejection from the server is only
                // Warning.
                case ApiErrorType.EmptyResponse:
                case ApiErrorType.InvalidResponseFormat:
                case ApiErrorType.DataValidationError:
                    return ErrorSeverity.Error;

                case ApiErrorType.BusinessLogicError:
                    return ErrorSeverity.Warning;

                // Token, registration and device-disabled failures are Critical. IsCriticalError
                // in ApiResult treats Warning and above as critical, so these pass that test.
                case ApiErrorType.TokenInvalidOrExpired:
                case ApiErrorType.DeviceNotRegistered:
                case ApiErrorType.DeviceDisabled:
                    return ErrorSeverity.Critical;

                case ApiErrorType.InsufficientPermission:
                    return ErrorSeverity.Error;

                case ApiErrorType.LocalDataProcessingError:
                    return ErrorSeverity.Error;

                case ApiErrorType.InvalidParameters:
                    return ErrorSeverity.Warning;

                // Unknown and configuration errors are Critical, while an unavailable dependency
                // is only Warning.
                case ApiErrorType.UnknownError:
                    return ErrorSeverity.Critical;

                case ApiErrorType.ConfigurationError:
                    return ErrorSeverity.Critical;

                case ApiErrorType.DependencyUnavailable:
                    return ErrorSeverity.Warning;

                // The local image, upload, AI-task and generic request failures all share the
                // Error level.
                case ApiErrorType.AiStyleNotFound:
                case ApiErrorType.QiniuUploadFailed:
                case ApiErrorType.ImageCountMismatch:
                case ApiErrorType.AiTaskSubmitFailed:
                case ApiErrorType.ImageFileReadFailed:
                case ApiErrorType.ImageFileNotFound:
                case ApiErrorType.LocalStorageFailed:
                case ApiErrorType.ImageMergeFailed:
                case ApiErrorType.AiProcessFailed:
                case ApiErrorType.ApiRequestFailed:
                    return ErrorSeverity.Error;

                // A missing print record is Warning, but a missing printer is Error.
                case ApiErrorType.PrintDataNotFound:
                    return ErrorSeverity.Warning;

                case ApiErrorType.PrinterNotFound:
                    return ErrorSeverity.Error;

                default:
                    return ErrorSeverity.Error;
            }
        }

        /// <summary>
        /// 获取错误类型对应的友好消息模板
        /// </summary>
        public static string GetUserFriendlyMessage(this ApiErrorType errorType, string serverUrl = "", string details = "") {
            // Builds the text shown to the user. serverUrl and details default to empty strings,
            // and string interpolation renders a null argument as empty text. Some templates use
            // serverUrl, some use details and some use neither, so which argument matters depends
            // on errorType. ApiErrorDiagnostics passes its request URL as serverUrl and its
            // technical message as details.
            switch (errorType) {
                case ApiErrorType.Success:
                    return "操作成功";

                // The connectivity and DNS messages are fixed text and ignore both arguments.
                case ApiErrorType.NetworkDisconnected:
                    return "当前电脑处于断网状态，请检查本机网络连接";

                case ApiErrorType.NetworkBad:
                    return "当前电脑网络异常，请检查本机网络连接";

                case ApiErrorType.DnsResolutionFailed:
                    return "无法解析服务器域名，请检查DNS设置或网络连接";

                // The timeout, certificate and server-state messages embed serverUrl as given.
                // When called from ApiErrorDiagnostics, the full request URL appears in the text.
                case ApiErrorType.ConnectionTimeout:
                    return $"连接服务器 {serverUrl} 超时，请检查网络状态或稍后重试";

                case ApiErrorType.RequestTimeout:
                    return $"请求超时，服务器 {serverUrl} 响应过慢，请稍后重试";

                case ApiErrorType.SslCertificateError:
                    return $"服务器 {serverUrl} 的安全证书无效，请联系管理员";

                case ApiErrorType.ServerNoResponse:
                    return $"无法连接到服务器 {serverUrl}，服务器可能已关闭或被防火墙拦截";

                case ApiErrorType.ServerMaintenance:
                    return $"服务器 {serverUrl} 正在维护中，请稍后重试";

                case ApiErrorType.ServerInternalError:
                    return $"服务器 {serverUrl} 发生内部错误，请联系管理员";

                // These templates insert details unconditionally, so whatever the caller passes is
                // what the user sees after the prefix.
                case ApiErrorType.RequestRejected:
                    return $"请求被服务器拒绝：{details}";

                // ResourceNotFound puts serverUrl in the endpoint-address slot, not details.
                case ApiErrorType.ResourceNotFound:
                    return $"请求的资源不存在，接口地址：{serverUrl}";

                case ApiErrorType.EmptyResponse:
                    return $"服务器 {serverUrl} 返回了空响应";

                case ApiErrorType.InvalidResponseFormat:
                    return $"服务器 {serverUrl} 返回的数据格式错误，无法解析";

                case ApiErrorType.BusinessLogicError:
                    return $"操作失败：{details}";

                case ApiErrorType.DataValidationError:
                    return $"服务器返回数据不完整：{details}";

                // The authentication, device and permission messages are fixed and ignore both
                // arguments.
                case ApiErrorType.TokenInvalidOrExpired:
                    return "登录凭证已失效，请重新登录";

                case ApiErrorType.DeviceNotRegistered:
                    return "设备未注册，请先注册设备";

                case ApiErrorType.DeviceDisabled:
                    return "设备已被禁用，请联系管理员";

                case ApiErrorType.InsufficientPermission:
                    return "当前设备无权执行此操作";

                case ApiErrorType.LocalDataProcessingError:
                    return $"本地数据处理异常：{details}";

                case ApiErrorType.InvalidParameters:
                    return $"请求参数错误：{details}";

                case ApiErrorType.UnknownError:
                    return $"发生未知错误：{details}，请联系技术支持";

                case ApiErrorType.ConfigurationError:
                    return $"系统配置错误：{details}，请检查配置文件";

                // details comes first here, before the "service temporarily unavailable" text, so
                // it should name the service.
                case ApiErrorType.DependencyUnavailable:
                    return $"{details} 服务暂时不可用，请稍后重试";

                // From here on, each template has two forms: a generic sentence when details is
                // null or empty, and a variant that embeds details otherwise. For example,
                // ImageFileNotFound with a file name in details shows that name in the sentence,
                // and with empty details shows only the generic sentence.
                case ApiErrorType.AiStyleNotFound:
                    return string.IsNullOrEmpty(details) ? "未找到选择的AI风格，请重新选择或联系管理员" : $"未找到AI风格：{details}，请重新选择或联系管理员";

                case ApiErrorType.QiniuUploadFailed:
                    return string.IsNullOrEmpty(details) ? "图片上传失败，请检查网络连接后重试" : $"图片上传失败（{details}），请检查网络连接后重试";

                case ApiErrorType.ImageCountMismatch:
                    return string.IsNullOrEmpty(details) ? "上传图片数量不符合要求，请重新拍照" : $"上传图片数量不符合要求（{details}），请重新拍照";

                case ApiErrorType.AiTaskSubmitFailed:
                    return string.IsNullOrEmpty(details) ? "AI合成任务提交失败，服务器可能正在维护，请稍后重试" : $"AI合成任务提交失败：{details}，请稍后重试";

                case ApiErrorType.ImageFileReadFailed:
                    return string.IsNullOrEmpty(details) ? "无法读取图片文件，文件可能已损坏，请重新拍照" : $"无法读取图片文件（{details}），请重新拍照";

                case ApiErrorType.ImageFileNotFound:
                    return string.IsNullOrEmpty(details) ? "图片文件不存在，请重新拍照" : $"图片文件不存在：{details}，请重新拍照";

                case ApiErrorType.LocalStorageFailed:
                    return string.IsNullOrEmpty(details) ? "本地存储失败，请检查磁盘空间或权限" : $"本地存储失败：{details}";

                case ApiErrorType.ImageMergeFailed:
                    return string.IsNullOrEmpty(details) ? "图片合成失败，请检查模板配置或重新拍照" : $"图片合成失败：{details}";

                case ApiErrorType.AiProcessFailed:
                    return string.IsNullOrEmpty(details) ? "AI处理失败，请重试或联系客服" : $"AI处理失败：{details}";

                case ApiErrorType.ApiRequestFailed:
                    return string.IsNullOrEmpty(details) ? "API请求失败，请检查网络或稍后重试" : $"API请求失败：{details}";

                case ApiErrorType.PrintDataNotFound:
                    return string.IsNullOrEmpty(details) ? "打印数据未找到，请重新生成照片" : $"打印数据未找到：{details}";

                case ApiErrorType.PrinterNotFound:
                    return string.IsNullOrEmpty(details) ? "未找到可用的打印机，请在设置中配置打印机" : $"未找到打印机：{details}";

                // Any category not listed produces a generic "an error occurred" prefix followed
                // by details.
                default:
                    return $"发生错误：{details}";
            }
        }
    }
}
