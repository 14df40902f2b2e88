/*
 * Shows API error records for a chosen time window. The counters come from
 * ErrorRecordService.GetStatistics and depend only on the time range. The list is built by
 * querying each checked severity separately and merging the results. Loaded records are kept in
 * currentErrors so the detail button can find the full record by ID. Each record is flattened into
 * an ErrorListItemModel that carries preformatted text, brushes and link visibility for the list's
 * bindings. Time-range changes and refresh reload both parts, while severity checkbox changes
 * reload only the list.
 */
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using PhotoApp.V3_X64_Uwp.ModelsServer.Services;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 错误统计页面
    /// </summary>
    public partial class Page_Set_ErrorStats : UserControl
    {
        /// <summary>
        /// Holds the raw records behind the current list, newest first. BtnViewDetail_Click
        /// searches it, so it must be replaced whenever the list is rebuilt.
        /// </summary>
        private List<ApiErrorDiagnostics> currentErrors = new List<ApiErrorDiagnostics>();

        public Page_Set_ErrorStats()
        {
            InitializeComponent();
            gridroot.trans();
            cmb_time_range.trans();
            tb_lv_0.trans();
            tb_lv_1.trans();
            tb_lv_2.trans();
            // The first load happens on Loaded; the selection and checkbox handlers skip their
            // work until IsLoaded is true, so nothing is queried while the page is still being
            // built.
            this.Loaded += Page_Set_ErrorStats_Loaded;
        }

        #region 加载数据

        private void Page_Set_ErrorStats_Loaded(object sender, RoutedEventArgs e)
        {
            LoadStatistics();
            LoadErrorList();
        }

        /// <summary>
        /// 仅加载统计数字
        /// </summary>
        private void LoadStatistics()
        {
            try
            {
                var timeRange = GetSelectedTimeRange();
                // A null range, from the all option or from no selection, is passed straight
                // through; the severity checkboxes play no part in these counts.
                var stats = ErrorRecordService.GetStatistics(timeRange);

                txt_total_count.Text = stats.TotalCount.ToString();
                txt_critical_count.Text = stats.CriticalCount.ToString();
                txt_error_count.Text = stats.ErrorCount.ToString();
                txt_warning_count.Text = stats.WarningCount.ToString();
            }
            catch (Exception ex)
            {
                // On failure the counters keep their previous text and the exception is only
                // logged.
                Loger.error($"加载错误统计失败: {ex}");
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 仅加载错误列表
        /// </summary>
        private void LoadErrorList()
        {
            try
            {
                var timeRange = GetSelectedTimeRange();
                var selectedSeverities = GetSelectedSeverities();

                // With no severity checked no query runs; the list and currentErrors are emptied
                // and the empty-state panel is shown.
                if (selectedSeverities.Count == 0)
                {
                    currentErrors = new List<ApiErrorDiagnostics>();
                    lst_errors.ItemsSource = null;
                    border_no_data.Visibility = Visibility.Visible;
                    return;
                }

                currentErrors = new List<ApiErrorDiagnostics>();
                foreach (var severity in selectedSeverities)
                {
                    // Each severity is queried on its own with a cap of 100, so with all three
                    // checked the merged list holds at most 300 records. The upper bound of the
                    // window is always the current time.
                    var errs = ErrorRecordService.QueryErrors(
                        timeRange,
                        DateTime.Now,
                        severity,
                        limit: 100
                    );
                    currentErrors.AddRange(errs);
                }
                // The batches arrive one severity after another, so the merge is re-sorted by
                // Timestamp, newest first, to interleave them.
                currentErrors = currentErrors.OrderByDescending(e => e.Timestamp).ToList();

                // 转换为列表项ViewModel
                var listItems = currentErrors.Select(e => new ErrorListItemModel
                {
                    ErrorId = e.ErrorId,
                    TimeText = e.Timestamp.ToString("MM-dd HH:mm:ss"),
                    RelativeTimeText = GetRelativeTimeText(e.Timestamp),
                    SeverityText = GetSeverityIcon(e.Severity),
                    ErrorTypeText = GetErrorTypeDisplayName(e.ErrorType),
                    ErrorMessageText = e.UserFriendlyMessage ?? e.ErrorMessage,
                    BackgroundBrush = GetSeverityBackgroundBrush(e.Severity),
                    ReportStatusText = GetReportStatusText(e.IsReported),
                    ReportStatusBrush = GetReportStatusBrush(e.IsReported),
                    QiniuDetailUrl = e.QiniuDetailUrl,
                    QiniuLinkText = string.IsNullOrWhiteSpace(e.QiniuDetailUrl) ? "" : ("查看日志".trans()),
                    QiniuLinkVisibility = string.IsNullOrWhiteSpace(e.QiniuDetailUrl) ? Visibility.Collapsed : Visibility.Visible
                }).ToList();

                // Each item falls back to ErrorMessage only when UserFriendlyMessage is null, not
                // when it is empty. A blank detail URL gives empty link text and a collapsed link.
                lst_errors.ItemsSource = listItems;

                // 显示或隐藏空状态
                if (listItems.Count == 0)
                {
                    border_no_data.Visibility = Visibility.Visible;
                }
                else
                {
                    border_no_data.Visibility = Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                // If anything fails, the list, currentErrors and the empty-state panel stay as
                // they were and the error is only logged.
                Loger.error($"加载错误列表失败: {ex}");
                Loger.error(ex);
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 获取选中的时间范围
        /// </summary>
        private DateTime? GetSelectedTimeRange()
        {
            // The selected item's Tag holds a day count as text. -1 means no lower bound (null), 0
            // means midnight today, and N means exactly N days before now, so 7 starts 168 hours
            // ago rather than at a midnight. A non-numeric Tag makes int.Parse throw, which the
            // loading methods catch and log.
            if (cmb_time_range.SelectedItem is not ComboBoxItem item)
                return null;

            int days = int.Parse(item.Tag.ToString());

            if (days == -1) // 全部
                return null;

            return days == 0
                ? DateTime.Now.Date // 今天
                : DateTime.Now.AddDays(-days);
        }

        /// <summary>
        /// 获取选中的错误级别列表
        /// </summary>
        private List<ErrorSeverity> GetSelectedSeverities()
        {
            // The order of these checks only sets the query order; the merged list is re-sorted
            // afterwards.
            var severities = new List<ErrorSeverity>();

            if (chk_critical.IsChecked == true)
                severities.Add(ErrorSeverity.Critical);
            if (chk_error.IsChecked == true)
                severities.Add(ErrorSeverity.Error);
            if (chk_warning.IsChecked == true)
                severities.Add(ErrorSeverity.Warning);

            return severities;
        }

        /// <summary>
        /// 获取相对时间文本
        /// </summary>
        private string GetRelativeTimeText(DateTime timestamp)
        {
            // Thresholds run from smallest to largest and each count is truncated. For example, 90
            // minutes gives 1 hour, 10 days gives 1 week, 45 days gives 1 month and 400 days gives
            // 1 year. A future timestamp gives a negative difference and lands in the first
            // branch.
            var diff = DateTime.Now - timestamp;

            if (diff.TotalSeconds < 60)
                return "刚刚".trans();
            if (diff.TotalMinutes < 60)
                return "{0}分钟前".trans_fmt((int)diff.TotalMinutes);
            if (diff.TotalHours < 24)
                return "{0}小时前".trans_fmt((int)diff.TotalHours);
            if (diff.TotalDays < 7)
                return "{0}天前".trans_fmt((int)diff.TotalDays);
            if (diff.TotalDays < 30)
                return "{0}周前".trans_fmt((int)(diff.TotalDays / 7));
            if (diff.TotalDays < 365)
                return "{0}个月前".trans_fmt((int)(diff.TotalDays / 30));
            return "{0}年前".trans_fmt((int)(diff.TotalDays / 365));
        }

        /// <summary>
        /// 获取级别图标
        /// </summary>
        private string GetSeverityIcon(ErrorSeverity severity)
        {
            // Info and any unlisted value share the same icon.
            return severity switch
            {
                ErrorSeverity.Critical => "🔥",
                ErrorSeverity.Error => "❌",
                ErrorSeverity.Warning => "⚠️",
                ErrorSeverity.Info => "ℹ️",
                _ => "ℹ️"
            };
        }

        /// <summary>
        /// 获取错误类型显示名称
        /// </summary>
        private string GetErrorTypeDisplayName(ApiErrorType errorType)
        {
            // Types without a case fall back to the enum member name, so new ApiErrorType values
            // still display something.
            return errorType switch
            {
                ApiErrorType.NetworkDisconnected => "网络断开".trans(),
                ApiErrorType.NetworkBad => "网络异常".trans(),
                ApiErrorType.ServerNoResponse => "服务器无响应".trans(),
                ApiErrorType.ServerMaintenance => "服务器维护".trans(),
                ApiErrorType.EmptyResponse => "空响应".trans(),
                ApiErrorType.BusinessLogicError => "业务错误".trans(),
                ApiErrorType.InvalidResponseFormat => "响应格式错误".trans(),
                _ => errorType.ToString()
            };
        }

        /// <summary>
        /// 获取级别背景色
        /// </summary>
        private Brush GetSeverityBackgroundBrush(ErrorSeverity severity)
        {
            
            // Only alpha and colour vary. Critical is fully opaque, Error uses alpha 153 of 255
            // (about 60%) and Warning uses alpha 50 (about 20%), so lower severities fade toward
            // the background. A new brush is created per item, while Info and unknown values share
            // Brushes.White.
            switch (severity)
            {
                case ErrorSeverity.Critical: // 255, 255, 80, 80
                    return new SolidColorBrush(Color.FromArgb(255, 255, 80, 80));
                case ErrorSeverity.Error: // 153, 255, 160, 160
                    return new SolidColorBrush(Color.FromArgb(153, 255, 160, 160));
                case ErrorSeverity.Warning: // 50, 255, 160, 160
                    return new SolidColorBrush(Color.FromArgb(50, 255, 160, 160));
                case ErrorSeverity.Info:
                default:
                    return Brushes.White;
            }
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// 时间范围改变
        /// </summary>
        private void CmbTimeRange_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!IsLoaded) return;
            // A time-range change affects both the counters and the list, so both are reloaded.
            LoadStatistics();
            LoadErrorList();
        }

        /// <summary>
        /// 级别筛选改变
        /// </summary>
        private void ChkSeverity_Changed(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            // Severity filters affect only the list, so the counters are not reloaded here.
            LoadErrorList();
        }

        /// <summary>
        /// 刷新按钮点击
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            LoadStatistics();
            LoadErrorList();
            // The confirmation appears after both loads even if one failed, because each load
            // catches and logs its own exceptions.
            MessageBoxExt.ShowAutoClose("刷新成功！".trans(), 300, false, "");
        }

        /// <summary>
        /// 查看详情按钮点击
        /// </summary>
        private void BtnViewDetail_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not Button btn) return;

            // The Tag text is matched against ErrorId among the records from the last load. If
            // that record is no longer among them, nothing opens.
            string errorId = btn.Tag.ToString();
            var error = currentErrors.FirstOrDefault(e2 => e2.ErrorId == errorId);

            if (error == null) return;

            var detailWindow = new WinErrorDetail(error);
            // ShowDialog blocks this handler until the detail window closes.
            detailWindow.ShowDialog();
        }

        /// <summary>
        /// 打开七牛云详情链接
        /// </summary>
        private void QiniuLink_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender is not TextBlock textBlock)
                    return;

                // 获取列表项的数据上下文
                var modelItem = textBlock.DataContext as ErrorListItemModel;
                // The URL is read from the row's data context rather than from the control. The
                // link is collapsed for blank URLs, so this branch mainly covers a row without an
                // ErrorListItemModel context.
                if (modelItem == null || string.IsNullOrWhiteSpace(modelItem.QiniuDetailUrl))
                {
                    MessageBox.Show("未找到详情链接地址".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // Any exception from Process.Start is logged and shown in a message box by the
                // catch below.
                Process.Start(modelItem.QiniuDetailUrl);
                Loger.info($"打开七牛云详情链接: {modelItem.QiniuDetailUrl}");
            }
            catch (Exception ex)
            {
                Loger.error($"打开七牛云链接失败: {ex}");
                MessageBox.Show("打开链接失败: {0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 获取七牛云上报状态文本
        /// </summary>
        private string GetReportStatusText(int isReported)
        {
            // Status codes are 0 not reported, 1 reported and 2 failed; any other value shows an
            // unknown status. GetReportStatusBrush uses the same codes.
            return isReported switch
            {
                0 => "未上报".trans(),
                1 => "✅ " + "已上报".trans(),
                2 => "❌ " + "上报失败".trans(),
                _ => "未知".trans()
            };
        }

        /// <summary>
        /// 获取七牛云上报状态颜色
        /// </summary>
        private Brush GetReportStatusBrush(int isReported)
        {
            // Keep these cases aligned with GetReportStatusText so each status text gets its
            // matching colour.
            return isReported switch
            {
                0 => new SolidColorBrush(Color.FromRgb(255, 165, 0)),       // 橙色 - 未上报
                1 => new SolidColorBrush(Color.FromRgb(34, 139, 34)),       // 绿色 - 已上报
                2 => new SolidColorBrush(Color.FromRgb(220, 20, 60)),        // 红色 - 上报失败
                _ => Brushes.Gray
            };
        }
        #endregion

        /// <summary>
        /// This runs per element at its Loaded event rather than once in the constructor, so
        /// elements created after construction are covered too.
        /// </summary>
        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as System.Windows.FrameworkElement)?.trans();
        }
    }

    /// <summary>
    /// A flat, display-ready row for the list, with every value computed once in LoadErrorList. It
    /// has no change notification, so a row only changes when the whole ItemsSource is replaced.
    /// ErrorId links the row back to currentErrors.
    /// </summary>
    public class ErrorListItemModel
    {
        public string ErrorId { get; set; }
        public string TimeText { get; set; }
        public string RelativeTimeText { get; set; }
        public string SeverityText { get; set; }
        public string ErrorTypeText { get; set; }
        public string ErrorMessageText { get; set; }
        public Brush BackgroundBrush { get; set; }
        public string ReportStatusText { get; set; }
        public Brush ReportStatusBrush { get; set; }
        public string QiniuDetailUrl { get; set; }
        public string QiniuLinkText { get; set; }
        public Visibility QiniuLinkVisibility { get; set; }
    }
}
