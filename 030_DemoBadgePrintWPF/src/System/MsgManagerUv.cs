/*
 * Static in-process publish/subscribe and debounce helpers. Handlers live in two separate
 * dictionaries: one keyed by PubMsgTypeUv, filled by SubscribeAdd and SubscribeRemove, and one
 * keyed by string, filled by AddActionToSubscriber. The two publish methods read only the
 * string-keyed one. One runs each handler on the caller's thread and logs its errors; the other
 * starts each handler on its own pool task. DelayToDoUtilQuite runs an action once a key has gone
 * a set time with no new calls, using one polling worker per key and a shared lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System
{
    /// <summary>
    /// 前端消息管理对象
    /// </summary>
    public class MsgManagerUv
    {
        //发布订阅事件响应时间登记
        public static Dictionary<PubMsgTypeUv, List<Action<object[]>>> SubscribeMsgActions = new Dictionary<PubMsgTypeUv, List<Action<object[]>>>();

        private static int testcount = 0;
        /// <summary>
        /// 注册订阅消息处理函数
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough]
        public static void SubscribeAdd(PubMsgTypeUv msgtype, Action<object[]> act)
        {
            // The first subscription for a type creates its list. The same delegate added twice is
            // stored twice.
            if (!SubscribeMsgActions.ContainsKey(msgtype)) SubscribeMsgActions.Add(msgtype, new List<Action<object[]>>());
            SubscribeMsgActions[msgtype].Add(act);
        }
        /// <summary>
        /// 移除订阅消息处理函数
        /// </summary>
        public static void SubscribeRemove(PubMsgTypeUv msgtype, Action<object[]> act)
        {
            if (!SubscribeMsgActions.ContainsKey(msgtype)) return;
            // List.Remove drops only the first equal delegate, so one call undoes one add. An
            // unknown type or an absent handler changes nothing.
            SubscribeMsgActions[msgtype].Remove(act);
        }

        /// <summary>
        /// 向订阅者发布消息
        /// </summary>
        public static void PublishMsgToSubscriber_Wait(string msgtype, params object[] args)
        {
            // Dictionary keys are unique, so Where matches at most one entry. ToList copies its
            // handlers, so the loop runs over a snapshot. An unknown key yields an empty list and
            // nothing runs.
            var actions_current = actions_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in actions_current)
            {
                try
                {
                    // Handlers run in registration order on the calling thread. An exception from
                    // one is logged and the rest still run.
                    act.Invoke(args);
                }
                catch (Exception e)
                {
                    LogerUv.error(e);
                }
            }
        }
        /// <summary>
        /// 向订阅者发布消息
        /// </summary>
        public static void PublishMsgToSubscriber_NoWait(string msgtype, params object[] args)
        {
            var actions_current = actions_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in actions_current)
            {
                try
                {
                    // Each handler is queued on its own pool task, so the method returns at once.
                    // Handlers may then run concurrently and in any order, all sharing the same
                    // args array.
                    System.Threading.Tasks.Task.Run(new Action(() =>
                    {
                        act.Invoke(args);
                    }));
                }
                catch (Exception e)
                {
                    LogerUv.error(e);
                }
            }
        }

        /// <summary>
        /// 增加处理响应
        /// </summary>
        public static void AddActionToSubscriber(string key, Action<object[]> act)
        {
            if (!actions_subscriber_dict.ContainsKey(key))
                actions_subscriber_dict[key] = new List<Action<object[]>>();
            actions_subscriber_dict[key].Add(act);
        }
        /// <summary>
        /// String-keyed handler registry, read by both publish methods.
        /// </summary>
        public static Dictionary<string, List<Action<object[]>>> actions_subscriber_dict = new Dictionary<string, List<Action<object[]>>>();


        #region 延迟通知类消息
        //要发布的消息=》时间
        private static Dictionary<string, DateTime> plan_to_pub_camera_list_change_time = new Dictionary<string, DateTime>();
        /// <summary>
        /// True while a worker for the key is waiting, so later calls only move the deadline.
        /// </summary>
        private static Dictionary<string, bool> plan_to_pub_camera_list_change_time_taskgoing = new Dictionary<string, bool>();
        /// <summary>
        /// Guards both dictionaries when a call sets a deadline and when a worker decides to fire.
        /// </summary>
        private static object DelayToPubCameraListChanged_locker = new object();
        /// <summary>
        /// 延迟到 不再有短时间内重复发生的变化后，执行一个操作
        /// </summary>
        internal static void DelayToDoUtilQuite(int delayMillSec, string key, Action action)
        {
            lock (DelayToPubCameraListChanged_locker)
            {
                // Example: with delay 500, calls at t=0 and t=300 set the deadline to 800. The
                // worker started at t=0 checks every 200 ms and fires at its first check at or
                // after 800.
                plan_to_pub_camera_list_change_time[key] = DateTime.Now.AddMilliseconds(delayMillSec);
                // Only one waiting worker per key; later calls just move its deadline and return.
                // A worker clears its flag once past its deadline, so a call then starts a new one.
                if (plan_to_pub_camera_list_change_time_taskgoing.ContainsKey(key) && plan_to_pub_camera_list_change_time_taskgoing[key]) return;
                plan_to_pub_camera_list_change_time_taskgoing[key] = true;
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    // Records that the flag was already cleared under the lock, so the finally
                    // block does not reset a flag that a newer worker may have set.
                    bool handed_over = false;
                    try
                    {
                        while (true)
                        {
                            if (DateTime.Now < plan_to_pub_camera_list_change_time[key])
                            {
                                // Because of this polling step, the action runs up to about 200 ms
                                // after the deadline.
                                System.Threading.Thread.Sleep(200);
                            }
                            else //到了执行时间，延迟时间到了之前这段时间里没有再次请求public
                            {
                                // Checked again under the lock: a call since then moved the
                                // deadline, so keep waiting. Otherwise this worker takes no more
                                // calls, and a call from here on starts a new worker.
                                lock (DelayToPubCameraListChanged_locker)
                                {
                                    if (DateTime.Now < plan_to_pub_camera_list_change_time[key]) continue;
                                    plan_to_pub_camera_list_change_time_taskgoing[key] = false;
                                    handed_over = true;
                                }
                                try
                                {
                                    // The action runs outside the lock, so a slow action does not
                                    // block new calls. Its exceptions are ignored.
                                    action?.Invoke();
                                }
                                catch (Exception)
                                {

                                }
                                break;
                            }
                        }
                    }
                    finally { if (!handed_over) plan_to_pub_camera_list_change_time_taskgoing[key] = false; }
                }));
            }

        }
        #endregion
    }
}
