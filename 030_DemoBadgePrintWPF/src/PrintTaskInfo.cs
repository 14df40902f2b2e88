/*
 * Holds one print task's identity, numeric status and timestamps for WPF data binding; it is built
 * from a PrintTaskStatusCallback and later refreshed from further callbacks. StatusText,
 * UpdateTimeText and CanCancel are not stored but computed on each read from Status and
 * UpdateTime. UpdateStatus is the only place that raises PropertyChanged, so assigning Status or
 * UpdateTime directly leaves bound views stale.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// 打印任务信息
    /// </summary>
    public class PrintTaskInfo : INotifyPropertyChanged
    {
        public string TaskId { get; set; }
        public string OrderId { get; set; }
        public string TaskName { get; set; }
        public int Status { get; set; }
        public DateTime UpdateTime { get; set; }
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 状态文本
        /// </summary>
        public string StatusText
        {
            get
            {
                // Codes 0 to 8, 11 and 12 each have a label passed through trans; 9, 10 and any
                // other value fall to the unknown-status label.
                switch (this.Status)
                {
                    case 0: return "等待打印".trans();
                    case 1: return "正在打印".trans();
                    case 2: return "完成打印".trans();
                    case 3: return "取消打印".trans();
                    case 4: return "打印故障".trans();
                    case 5: return "进料失败".trans();
                    case 6: return "出货失败".trans();
                    case 7: return "归位失败".trans();
                    case 8: return "打印机未复位".trans();
                    case 11: return "库存不足".trans();
                    case 12: return "库存预警".trans();
                    default: return "未知状态".trans();
                }
            }
        }

        /// <summary>
        /// 更新时间文本
        /// </summary>
        public string UpdateTimeText
        {
            get
            {
                // The clock is read each time the property is read, so the relative text changes
                // only when a binding re-reads it. Each unit is truncated: 90 minutes gives
                // TotalHours 1.5, shown as 1 hour.
                var elapsed = DateTime.Now - this.UpdateTime;
                string elapsedText;
                if (elapsed.TotalMinutes < 1)
                    elapsedText = "刚刚".trans();
                else if (elapsed.TotalMinutes < 60)
                    elapsedText = "{0}分钟前".trans_fmt((int)elapsed.TotalMinutes);
                else if (elapsed.TotalHours < 24)
                    elapsedText = "{0}小时前".trans_fmt((int)elapsed.TotalHours);
                else
                    elapsedText = "{0}天前".trans_fmt((int)elapsed.TotalDays);
                
                return string.Format("{0} ({1})",
                    this.UpdateTime.ToString("MM-dd HH:mm:ss"),
                    elapsedText);
            }
        }

        /// <summary>
        /// 是否可取消
        /// </summary>
        public bool CanCancel => this.Status == 0;

        public PrintTaskInfo()
        {
            // Every task gets a timestamp at creation; the callback constructor chains here, so
            // its tasks also start at the current time.
            this.UpdateTime = DateTime.Now;
        }

        /// <summary>
        /// 从回调创建任务信息
        /// </summary>
        public PrintTaskInfo(PrintTaskStatusCallback callback) : this()
        {
            this.TaskId = callback.task_id;
            this.OrderId = callback.order_id;
            this.TaskName = string.Format("任务_{0}", callback.task_id);
            // A missing or non-numeric status becomes 0, which makes the new task cancellable.
            this.Status = int.TryParse(callback.status, out int status) ? status : 0;
        }

        /// <summary>
        /// 更新状态
        /// </summary>
        public void UpdateStatus(PrintTaskStatusCallback callback)
        {
            // An unparseable status is ignored entirely, leaving Status and UpdateTime unchanged
            // and raising no notifications.
            if (int.TryParse(callback.status, out int status))
            {
                this.Status = status;
                this.UpdateTime = DateTime.Now;
                // The computed properties are announced by name because they have no setters to
                // raise their own change events.
                OnPropertyChanged(nameof(StatusText));
                OnPropertyChanged(nameof(UpdateTimeText));
                OnPropertyChanged(nameof(CanCancel));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
