using System;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// One record in the local task file. TaskId is the key for update and delete. Lookup by
    /// OrderId returns the first match, which is the most recently updated one because saving sorts
    /// newest first.
    /// </summary>
    public class PrintTaskDbModel
    {
        /// <summary>
        /// 任务ID（主键）
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string OrderId { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string TaskName { get; set; }

        /// <summary>
        /// 任务状态
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// 状态文本
        /// </summary>
        public string StatusText { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        public DateTime UpdateTime { get; set; }

        /// <summary>
        /// 格式化的更新时间
        /// </summary>
        public string UpdateTimeText { get; set; }

        /// <summary>
        /// 是否可以取消
        /// </summary>
        public bool CanCancel { get; set; }
    }
}
