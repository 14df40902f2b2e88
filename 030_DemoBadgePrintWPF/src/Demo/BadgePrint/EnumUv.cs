using Newtonsoft.Json;

namespace Demo.BadgePrint
{
    /// <summary>
    /// 打印机状态
    /// </summary>
    public enum PrinterStatus
    {
        /// <summary>
        /// 离线状态
        /// </summary>
        离线 = 0,

        /// <summary>
        /// 正常/空闲状态，可以接收打印任务
        /// </summary>
        正常 = 1,

        /// <summary>
        /// 正在打印中
        /// </summary>
        打印中 = 2,

        /// <summary>
        /// 发生错误
        /// </summary>
        故障 = 3,

        /// <summary>
        /// 正在维护
        /// </summary>
        维护 = 4,

        /// <summary>
        /// 警告提示
        /// </summary>
        警告提示 = 5,

    }

    /// <summary>
    /// 打印任务状态枚举
    /// </summary>
    public enum PrintTaskStatus
    {
        ///<task_status value = "待打印"></task.status>
        等待打印 = 0,
        ///<task_status value = "正在打印"></task.status>
        正在打印 = 1,
        ///<task_status value = "打印成功"></task.status>
        完成打印 = 2,
        ///<task_status value = "取消打印"></task.status>
        取消打印 = 3,
        ///<task_status value = "无效任务"></task.status>
        打印故障 = 4,
        ///<task_status value = "进料失败"></task.status>
        进料失败 = 5,
        ///<task_status value = "出货失败"></task.status>
        出货失败 = 6,
        ///<task_status value = "归位失败"></task.status>
        归位失败 = 7,
        ///<task_status value = "打印机未复位"></task.status>
        打印机未复位 = 8,
        ///<task_status value = "库存不足"></task.status>
        库存不足 = 11,
        ///<task_status value = "库存预警"></task.status>
        库存预警 = 12,

    }
}
