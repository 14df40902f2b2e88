namespace PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

/// <summary>
/// Codes group by hundreds: 1xx network, 2xx server, 3xx response content, 4xx device and token,
/// 5xx local, 6xx setup, 7xx AI workflow, 8xx printing. Keep new codes in their block.
/// </summary>
public enum ApiErrorType
{
    /// <summary>
    /// 请求成功
    /// </summary>
    Success = 0,
    NetworkDisconnected = 101,    // 网络断开
    DnsResolutionFailed = 102,     // DNS解析失败
    ConnectionTimeout = 103,       // TCP连接超时
    RequestTimeout = 104,          // 请求读取超时
    SslCertificateError = 105,     // SSL证书错误
    NetworkBad = 106,//网络不佳
    ServerNoResponse = 201,        // 服务器无响应
    ServerMaintenance = 202,       // 服务器维护中
    ServerInternalError = 203,     // 服务器内部错误(接口未修复/未调试)
    RequestRejected = 204,         // 请求被拒绝(触发风控)
    ResourceNotFound = 205,        // 请求的资源不存在

    EmptyResponse = 301,           // 响应数据为空
    InvalidResponseFormat = 302,   // 响应数据格式无效
    BusinessLogicError = 303,      // 业务逻辑错误
    DataValidationError = 304,     // 返回数据校验失败

    TokenInvalidOrExpired = 401,   // Token无效或已过期
    DeviceNotRegistered = 402,     // 设备未在后台开通
    DeviceDisabled = 403,          // 设备已被禁用
    InsufficientPermission = 404,  // 接口权限不足

    LocalDataProcessingError = 501,// 本地参数处理错误
    InvalidParameters = 502,       // 请求参数无效
    /// <summary>
    /// 599 ends the 5xx block as the catch-all.
    /// </summary>
    UnknownError = 599,            // 未知错误

    ConfigurationError = 601,      // 配置文件错误
    DependencyUnavailable = 602,   // 依赖服务不可用

    // AI工作流相关错误码
    AiStyleNotFound = 701,         // AI风格不存在
    QiniuUploadFailed = 702,       // 七牛云上传失败
    ImageCountMismatch = 703,      // 图片数量不匹配
    AiTaskSubmitFailed = 704,      // AI任务提交失败
    ImageFileReadFailed = 705,     // 图片文件读取失败
    ImageFileNotFound = 706,       // 图片文件不存在
    LocalStorageFailed = 707,      // 本地存储失败
    ImageMergeFailed = 708,        // 图片合并失败
    AiProcessFailed = 709,         // AI处理失败
    ApiRequestFailed = 710,        // API请求失败

    // 打印相关错误码
    PrintDataNotFound = 801,       // 打印数据不存在
    PrinterNotFound = 802          // 无可用打印机
}

/// <summary>
/// Ordered from least to most severe, so comparisons like &gt;= Error depend on this order.
/// </summary>
public enum ErrorSeverity
{
    Info,
    Warning,
    Error,
    Critical
}
