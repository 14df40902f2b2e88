/*
 * Turns one printer task-status reply into updates on the matching import tasks, changing the
 * tasks in place and returning only those that actually changed. A reply is used only for events
 * "01", "02" and "03" with a non-blank code. It must also carry an order id or a task id, or be
 * the all-zero "03" reply, which updates every task still waiting at 0.6.
 */
using System;
using System.Collections.Generic;

namespace Demo.BadgePrint.WPF.Tool
{
    internal static class UvTaskStatusReducer
    {
        /// <summary>
        /// Blank and "0" both count as no id.
        /// </summary>
        private static bool HasId(string value)
        {
            return !string.IsNullOrWhiteSpace(value) && value != "0";
        }

        internal static List<ImportPrtTaskInfo> Apply(IEnumerable<ImportPrtTaskInfo> tasks, PrintTaskStatusCallback reply)
        {
            var list = new List<ImportPrtTaskInfo>();
            if (reply == null || (reply.@event != "01" && reply.@event != "02" && reply.@event != "03")) return list;
            if (string.IsNullOrWhiteSpace(reply.code)) return list;

            bool drainAll = reply.@event == "03" && reply.code == "0" && reply.status == "3" && reply.order_id == "0" && reply.task_id == "0";
            bool hasOrderId = HasId(reply.order_id);
            bool hasTaskId = HasId(reply.task_id);

            if (!drainAll && !hasOrderId && !hasTaskId) return list;

            bool cancelFailed = reply.@event == "02" && reply.code != "0";
            float newStatus;
            // Event "01" maps to 0.6 when code is "0" and to 4 otherwise. A failed "02" only
            // writes a remark. Any other reply uses the reported status, but only if it parses to
            // 1 through 8, 11 or 12, and an "02" reply must report 3.
            if (reply.@event == "01")
            {
                newStatus = reply.code == "0" ? 0.6f : 4f;
            }
            else if (cancelFailed)
            {
                newStatus = -1f;
            }
            else
            {
                if (reply.code != "0") return list;
                if (!int.TryParse(reply.status, out var parsed)) return list;
                if (reply.@event == "02" && parsed != 3) return list;
                if ((parsed < 1 || parsed > 8) && parsed != 11 && parsed != 12) return list;
                newStatus = parsed;
            }

            foreach (var task in tasks)
            {
                // Tasks at status 2 or above are never changed by any reply.
                if (task.status >= 2f) continue;

                if (drainAll)
                {
                    if (task.status != 0.6f) continue;
                }
                else
                {
                    if (hasOrderId)
                    {
                        if (task.device_order_id != reply.order_id) continue;
                        // A task that has no task id of its own still matches on order id alone.
                        if (hasTaskId && HasId(task.device_task_id) && task.device_task_id != reply.task_id) continue;
                    }
                    else
                    {
                        if (!HasId(task.device_order_id) || task.device_task_id != reply.task_id) continue;
                    }

                    // A creation reply never moves a task that is already at 0.6 or beyond.
                    if (reply.@event == "01" && task.status >= 0.6f) continue;
                }

                if (cancelFailed)
                {
                    var remark = "取消失败：" + reply.msg;
                    if (task.remark == remark) continue;
                    task.remark = remark;
                }
                else
                {
                    // A reply that repeats the task's current status and device status changes
                    // nothing, and that task is not returned.
                    if (task.status == newStatus && task.device_status == reply.status) continue;
                    if (hasTaskId) task.device_task_id = reply.task_id;
                    task.device_status = reply.status;
                    task.remark = reply.@event == "01" && reply.code == "0" ? "订单已创建" : reply.msg;
                    task.status_update_time = DateTime.Now;
                    task.status = newStatus;
                }
                list.Add(task);
            }
            return list;
        }
    }
}
