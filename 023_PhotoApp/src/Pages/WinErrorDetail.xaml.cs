/*
 * Shows one ApiErrorDiagnostics record in a window and lets the user copy it as plain text. The
 * constructor stores the record and then calls LoadErrorDetail, which fills the text fields once.
 * GetSeverityText and FormatJson only shape values for that display. The copy button rebuilds a
 * report from the stored record rather than from the displayed text, so the clipboard gets the raw
 * request and response bodies and the plain severity name. Failures while filling or copying are
 * logged, and a copy failure also shows an error box.
 */
using Newtonsoft.Json;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 错误详情窗口
    /// </summary>
    public partial class WinErrorDetail : Window
    {
        /// <summary>
        /// Set once in the constructor and read by both the loader and the copy handler; may be
        /// null.
        /// </summary>
        private ApiErrorDiagnostics errorData;

        public WinErrorDetail(ApiErrorDiagnostics error)
        {
            this.InitializeComponent();
            this.gridroot.trans();
            this.spcontent.trans();
            this.Title = PepeLang.trans(this.Title.ValStr());
            // Must be assigned before LoadErrorDetail runs, because the loader returns early when
            // the record is null.
            this.errorData = error;
            this.LoadErrorDetail();
        }

        /// <summary>
        /// 加载错误详情
        /// </summary>
        private void LoadErrorDetail()
        {
            // A null record leaves every field at its XAML default.
            if (this.errorData == null) return;

            // An exception here stops the remaining assignments, so later fields keep their
            // defaults.
            try
            {
                // 基本信息
                this.txt_error_id.Text = PepeLang.trans_fmt("错误ID: {0}",this.errorData.ErrorId);
                // Uses a fixed 24-hour format with milliseconds, e.g. a time of 14:05:07 plus 42
                // ms ends in 14:05:07.042.
                this.txt_timestamp.Text = this.errorData.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff");
                this.txt_severity.Text = this.GetSeverityText(this.errorData.Severity);
                // Shows the enum name followed by its integer value, e.g. a member with value 3
                // appears as Name (3).
                this.txt_error_type.Text = $"{this.errorData.ErrorType} ({(int)this.errorData.ErrorType})";
                this.txt_device_code.Text = this.errorData.DeviceCode ?? PepeLang.trans("未知");
                this.txt_app_version.Text = this.errorData.AppVersion ?? PepeLang.trans("未知");
                this.txt_response_time.Text = $"{this.errorData.ResponseTimeMs} ms";

                // 错误消息
                this.txt_error_message.Text = this.errorData.UserFriendlyMessage ?? this.errorData.ErrorMessage ?? PepeLang.trans("无");

                // 接口信息
                this.txt_api_url.Text = this.errorData.ApiUrl ?? PepeLang.trans("未知");
                // Bodies are pretty-printed only for display; the copy handler uses them
                // unchanged.
                this.txt_request_body.Text = FormatJson(this.errorData.RequestBody);
                this.txt_response_body.Text = FormatJson(this.errorData.ResponseBody);

                // 异常信息
                if (!string.IsNullOrWhiteSpace(this.errorData.ExceptionType) || !string.IsNullOrWhiteSpace(this.errorData.StackTrace))
                {
                    // The exception panel is shown only when a type or a stack trace is present;
                    // otherwise it keeps its XAML visibility.
                    this.border_exception.Visibility = Visibility.Visible;
                    this.txt_exception_type.Text = this.errorData.ExceptionType ?? PepeLang.trans("未知");
                    this.txt_stack_trace.Text = this.errorData.StackTrace ?? PepeLang.trans("无");
                }

                // 网络诊断
                this.border_network_diag.Visibility = Visibility.Visible;
                // The network panel is made visible for every record, unlike the exception panel.
                this.txt_network_available.Text = this.errorData.IsNetworkAvailable ? "✅ "+ PepeLang.trans("可用") : "❌ " + PepeLang.trans("不可用");
                this.txt_local_ip.Text = this.errorData.LocalIpAddress ?? PepeLang.trans("未知");
            }
            catch (Exception ex)
            {
                // The exception is logged twice, once inside a message string and once as the
                // object itself.
                Loger.error($"加载错误详情失败: {ex}");
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 获取严重级别文本
        /// </summary>
        private string GetSeverityText(ErrorSeverity severity)
        {
            switch (severity)
            {
                case ErrorSeverity.Critical: return "🔥 "+ PepeLang.trans("严重");
                case ErrorSeverity.Error: return "❌ " + PepeLang.trans("错误");
                case ErrorSeverity.Warning: return "⚠\uFE0F " + PepeLang.trans("预警");
                case ErrorSeverity.Info: return "ℹ\uFE0F " + PepeLang.trans("信息");
                // Any other value, such as an undefined cast integer, falls back to the enum's own
                // ToString.
                default: return severity.ToString();
            }
        }

        /// <summary>
        /// 格式化JSON
        /// </summary>
        private string FormatJson(string json)
        {
            // Null, empty or whitespace-only input returns a translated placeholder without trying
            // to parse.
            if (string.IsNullOrWhiteSpace(json)) return PepeLang.trans("(空)");
            try
            {
                // Parsing into an untyped object and serializing it with Indented reflows the
                // JSON, e.g. {"a":1} becomes three lines with "a": 1 indented.
                var jsonObj = JsonConvert.DeserializeObject(json);
                return JsonConvert.SerializeObject(jsonObj, Newtonsoft.Json.Formatting.Indented);
            }
            catch
            {
                // Text that is not valid JSON is shown exactly as received.
                return json;
            }
        }

        private void BtnCopyDetail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The report is built in a fixed order: summary, message, API details, bodies,
                // optional exception, network, and caller.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(PepeLang.trans("========== 错误详情 =========="));
                sb.AppendLine(PepeLang.trans_fmt("错误ID: {0}", this.errorData.ErrorId));
                sb.AppendLine(PepeLang.trans_fmt("发生时间: {0}", this.errorData.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                // Severity is written as the raw enum value, without the icon used on screen.
                sb.AppendLine(PepeLang.trans_fmt("严重级别: {0}", this.errorData.Severity));
                sb.AppendLine(PepeLang.trans_fmt("错误类型: {0} ({1})", this.errorData.ErrorType, (int)this.errorData.ErrorType));
                sb.AppendLine(PepeLang.trans_fmt("设备编号: {0}", this.errorData.DeviceCode));
                sb.AppendLine(PepeLang.trans_fmt("应用版本: {0}", this.errorData.AppVersion));
                sb.AppendLine();

                sb.AppendLine(PepeLang.trans("========== 错误消息 =========="));
                // Uses the same preference as the display: the friendly message first, then the
                // raw message. ApiMethod, ExceptionMessage and CallerMethod appear here but are
                // not filled by LoadErrorDetail.
                sb.AppendLine(this.errorData.UserFriendlyMessage ?? this.errorData.ErrorMessage);
                sb.AppendLine();

                sb.AppendLine(PepeLang.trans("========== 接口信息 =========="));
                sb.AppendLine(PepeLang.trans_fmt("API地址: {0}", this.errorData.ApiUrl));
                sb.AppendLine(PepeLang.trans_fmt("请求方法: {0}", this.errorData.ApiMethod));
                sb.AppendLine(PepeLang.trans_fmt("响应耗时: {0} ms", this.errorData.ResponseTimeMs));
                sb.AppendLine();
                
                sb.AppendLine(PepeLang.trans("请求数据:"));
                sb.AppendLine(this.errorData.RequestBody ?? PepeLang.trans("(空)"));
                sb.AppendLine();

                sb.AppendLine(PepeLang.trans("响应数据:"));
                sb.AppendLine(this.errorData.ResponseBody ?? PepeLang.trans("(空)"));
                sb.AppendLine();

                // Unlike the display, this section depends only on ExceptionType, so a stack trace
                // without a type is left out.
                if (!string.IsNullOrWhiteSpace(this.errorData.ExceptionType))
                {
                    sb.AppendLine(PepeLang.trans("========== 异常信息 =========="));
                    sb.AppendLine(PepeLang.trans_fmt("异常类型: {0}", this.errorData.ExceptionType));
                    sb.AppendLine(PepeLang.trans_fmt("异常消息: {0}", this.errorData.ExceptionMessage));
                    sb.AppendLine();
                    sb.AppendLine(PepeLang.trans("堆栈跟踪:"));
                    sb.AppendLine(this.errorData.StackTrace ?? PepeLang.trans("(无)"));
                    sb.AppendLine();
                }

                sb.AppendLine(PepeLang.trans("========== 网络诊断 =========="));
                sb.AppendLine(PepeLang.trans_fmt("本地网络: {0}", this.errorData.IsNetworkAvailable ? PepeLang.trans("可用") : PepeLang.trans("不可用")));
                sb.AppendLine(PepeLang.trans_fmt("本地IP: {0}", this.errorData.LocalIpAddress));
                sb.AppendLine();
                sb.AppendLine(PepeLang.trans_fmt("调用方法: {0}", this.errorData.CallerMethod));

                // A clipboard failure lands in the catch, which logs it and shows an error box
                // instead of the success box.
                Clipboard.SetText(sb.ToString());
                MessageBoxExt.Show(PepeLang.trans("错误详情已复制到剪贴板！"), PepeLang.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                Loger.error($"复制详情失败: {ex}");
                MessageBoxExt.Show(PepeLang.trans("复制失败！"), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
