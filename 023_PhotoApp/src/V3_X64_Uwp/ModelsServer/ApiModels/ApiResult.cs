/*
 * Wraps the outcome of an API call. A success carries typed Data; a failure carries an
 * ApiErrorType, a technical message and optionally the full ApiErrorDiagnostics. Factory methods
 * set these fields consistently, and the non-generic ApiResult subclass serves calls that return
 * no data.
 */
namespace PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels {
    /// <summary>
    /// API调用结果封装类
    /// </summary>
    /// <typeparam name="T">返回数据的类型</typeparam>
    public class ApiResult<T> {
        /// <summary>
        /// 是否成功
        /// </summary>
        public bool Success { get; set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public ApiErrorType ErrorType { get; set; }

        /// <summary>
        /// 错误消息（技术详情，给开发者看的）
        /// </summary>
        public string ErrorMessage { get; set; }

        /// <summary>
        /// 返回数据
        /// </summary>
        public T Data { get; set; }

        /// <summary>
        /// 详细诊断信息
        /// </summary>
        public ApiErrorDiagnostics Diagnostics { get; set; }

        /// <summary>
        /// 获取用户友好的错误消息
        /// </summary>
        public string GetUserFriendlyMessage() {
            // Success short-circuits everything, so a success result never consults Diagnostics or
            // ErrorMessage.
            if (Success) {
                return "操作成功";
            }

            // 如果有诊断信息，优先使用诊断的用户友好消息
            if (Diagnostics != null) {
                // Diagnostics takes priority, and its own message falls back to a template built
                // from its ErrorType. Without Diagnostics, ErrorMessage is returned, and only a
                // null message becomes the generic "operation failed" text; an empty string comes
                // back empty.
                return Diagnostics.GetUserFriendlyMessage();
            }

            // 否则使用错误消息
            return ErrorMessage ?? "操作失败";
        }

        /// <summary>
        /// 创建成功结果
        /// </summary>
        public static ApiResult<T> CreateSuccess(T data) {
            return new ApiResult<T> {
                Success = true,
                ErrorType = ApiErrorType.Success,
                Data = data,
                ErrorMessage = string.Empty
            };
        }

        /// <summary>
        /// 创建失败结果
        /// </summary>
        public static ApiResult<T> CreateFailure(ApiErrorType errorType, string errorMessage) {
            return new ApiResult<T> {
                Success = false,
                ErrorType = errorType,
                ErrorMessage = errorMessage,
                Data = default(T)
            };
        }

        /// <summary>
        /// 根据诊断信息创建失败结果
        /// </summary>
        public static ApiResult<T> CreateFailure(ApiErrorDiagnostics diagnostics) {
            // diagnostics must not be null, since its fields are read directly. The same instance
            // is stored, not a Clone, so later edits to it show through this result.
            return new ApiResult<T> {
                Success = false,
                ErrorType = diagnostics.ErrorType,
                ErrorMessage = diagnostics.ErrorMessage,
                Data = default(T),
                Diagnostics = diagnostics
            };
        }

        /// <summary>
        /// 判断结果是否为关键错误
        /// </summary>
        public bool IsCriticalError() {
            // Success results are never critical. For failures, the category's severity from
            // GetSeverity is compared with Warning in the enum's declared order, so Warning and
            // every level ordered after it count as critical.
            if (Success) {
                return false;
            }

            var severity = ErrorType.GetSeverity();
            return severity >= ErrorSeverity.Warning;
        }
    }

    /// <summary>
    /// API调用结果封装类 - 无返回数据
    /// </summary>
    public class ApiResult : ApiResult<object> {
        /// <summary>
        /// 创建成功结果
        /// </summary>
        public static ApiResult CreateSuccess() {
            // These factories hide the generic ones with new, so calling them on ApiResult returns
            // the non-generic type. Data is left at its default of null.
            return new ApiResult {
                Success = true,
                ErrorType = ApiErrorType.Success,
                ErrorMessage = string.Empty
            };
        }

        /// <summary>
        /// 创建失败结果
        /// </summary>
        public static new ApiResult CreateFailure(ApiErrorType errorType, string errorMessage) {
            return new ApiResult {
                Success = false,
                ErrorType = errorType,
                ErrorMessage = errorMessage
            };
        }

        /// <summary>
        /// 根据诊断信息创建失败结果
        /// </summary>
        public static new ApiResult CreateFailure(ApiErrorDiagnostics diagnostics) {
            return new ApiResult {
                Success = false,
                ErrorType = diagnostics.ErrorType,
                ErrorMessage = diagnostics.ErrorMessage,
                Diagnostics = diagnostics
            };
        }
    }
}
