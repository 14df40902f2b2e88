namespace Demo.BadgePrint
{
    /// <summary>
    /// 基础请求类
    /// </summary>
    public class BaseRequest
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        public string @event { get; set; }
    }

    /// <summary>
    /// 基础响应类
    /// </summary>
    public class BaseResponse
    {
        /// <summary>
        /// 事件类型
        /// </summary>
        public string @event { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 响应消息
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 通知时间
        /// </summary>
        public string notice_time { get; set; }
    }

    /// <summary>
    /// 心跳请求
    /// </summary>
    public class HeartbeatRequest : BaseRequest
    {
        /// <summary>
        /// 心跳数据
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// Event "00" is the heartbeat. The client sends "ping" and takes only a "pong" reply as
        /// proof of life.
        /// </summary>
        public HeartbeatRequest()
        {
            @event = "00";
            data = "ping";
        }
    }
    /// <summary>
    /// 心跳响应
    /// </summary>
    public class HeartbeatResponse : BaseResponse
    {
        /// <summary>
        /// 心跳数据
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// 创建打印任务请求
    /// </summary>
    public class CreatePrintTaskRequest : BaseRequest
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string order_id { get; set; }

        /// <summary>
        /// 任务名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 打印文件路径
        /// </summary>
        public string file { get; set; }

        /// <summary>
        /// 打印宽度
        /// </summary>
        public string width { get; set; }

        /// <summary>
        /// 打印高度
        /// </summary>
        public string height { get; set; }

        /// <summary>
        /// 打印起始点X
        /// </summary>
        public string left { get; set; }

        /// <summary>
        /// 打印起始点Y
        /// </summary>
        public string top { get; set; }

        /// <summary>
        /// 是否启用白墨（0-禁用，1-启用）
        /// </summary>
        public string white_ink { get; set; }

        /// <summary>
        /// 通道类型（1-3色，2-6色，3-双面3色，4-双面6色，5-4色，6-双面4色）
        /// </summary>
        public string channel_type { get; set; }

        /// <summary>
        /// 通道号
        /// </summary>
        public string channel { get; set; }

        /// <summary>
        /// Event "01" creates a print task. Its replies come back on "01", along with "02" cancel
        /// replies and "03" status pushes.
        /// </summary>
        public CreatePrintTaskRequest()
        {
            @event = "01";
        }
    }
    /// <summary>
    /// 创建打印任务响应
    /// </summary>
    public class CreatePrintTaskResponse : BaseResponse
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string task_id { get; set; }

        /// <summary>
        /// 订单ID
        /// </summary>
        public string order_id { get; set; }

        /// <summary>
        /// 打印状态
        /// </summary>
        public string status { get; set; }
    }

    /// <summary>
    /// 打印任务取消请求
    /// </summary>
    public class CancelPrintTaskRequest : BaseRequest
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string task_id { get; set; }

        /// <summary>
        /// Event "02" cancels a task by task_id.
        /// </summary>
        public CancelPrintTaskRequest()
        {
            @event = "02";
        }
    }
    /// <summary>
    /// 打印任务取消响应
    /// </summary>
    public class CancelPrintTaskResponse : BaseResponse
    {
        /// <summary>
        /// 任务ID
        /// </summary>
        public string task_id { get; set; }

        /// <summary>
        /// 打印状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 打印消息
        /// </summary>
        public string msg { get; set; }
    }

    /// <summary>
    /// 打印任务状态变更通知
    /// </summary>
    public class PrintTaskStatusCallback : BaseResponse
    {
        /// <summary>
        /// 订单ID
        /// </summary>
        public string order_id { get; set; }

        /// <summary>
        /// 任务ID
        /// </summary>
        public string task_id { get; set; }

        /// <summary>
        /// 打印状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string msg { get; set; }
    }

    /// <summary>
    /// 心跳反馈响应
    /// </summary>
    public class PrintHeartBeatCallback : BaseResponse
    {
        /// <summary>
        /// 数据
        /// </summary>
        public string data { get; set; }
    }

    /// <summary>
    /// 打印机状态变更通知
    /// </summary>
    public class PrinterStatusCallback : BaseResponse
    {
        /// <summary>
        /// 状态码
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// 状态消息
        /// </summary>
        public string msg { get; set; }

        /// <summary>
        /// 设备状态码
        /// </summary>
        public string code { get; set; }
    }

    /// <summary>
    /// 墨水变更通知
    /// </summary>
    public class PrinterInkCallback : BaseResponse
    {
        /// <summary>
        /// 墨水状态
        /// </summary>
        public string data { get; set; }

        /// <summary>
        /// 状态码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 状态消息
        /// </summary>
        public string msg { get; set; }
    }
}
