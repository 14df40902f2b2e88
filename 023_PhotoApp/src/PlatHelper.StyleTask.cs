using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Collections.Generic;

namespace PhotoApp
{
    /// <summary>
    /// 平台系统环境相关静态类
    /// </summary>
    public static partial class PlatHelper
    {
        /// <summary>
        /// 执行对应的订单生成图片
        /// </summary>
        /// <param name="groupno">组号</param>
        /// <param name="curr_group_uid">组UID</param>
        /// <param name="payTicketCode">支付码</param>
        /// <param name="taskUid">任务UID</param>
        /// <param name="tasks">子任务列表</param>
        /// <param name="errorMsg">错误消息(输出)</param>
        /// <param name="inJson">输入的JSON</param>
        /// <param name="outJson">输出的JSON</param>
        /// <returns>是否成功</returns>
        [Obsolete("请使用 StyleTask_V2() 方法，该方法将在未来版本中移除")]
        internal static bool StyleTask(string groupno, string curr_group_uid, string payTicketCode, string taskUid, List<GcTask> tasks, out string errorMsg, out string inJson, out string outJson)
        {
            // Forwards every argument unchanged, so this overload behaves exactly as StyleTask_V2
            // does; the request and response JSON come straight from that call.
            var result = StyleTask_V2(groupno, curr_group_uid, payTicketCode, taskUid, tasks, out inJson, out outJson);
            // A null error message becomes an empty string, so callers never receive null.
            errorMsg = result.ErrorMessage ?? "";
            // Success needs both the call to succeed and its Data flag to be true, so a completed
            // call with false Data still returns false.
            return result.Success && result.Data;
        }
    }
}
