/*
 * Routes in-process messages through static registries, with no locking except in the debounce
 * helper. Typed PubMsgType messages go to handlers added by SubscribeAdd in one of three ways:
 * inline (PublishMsg), one pool task per handler (PublishMsgAsyn), or after a delay
 * (PublishMsgDelay). String-keyed subscriber messages go to matching condition-event lists on
 * solution items, to actions from AddActionToSubscriber, and to the customer hook, either waiting
 * for them or not. DelayToDoUtilQuite debounces an action per key. stop_to_check_common asks the
 * checker registered by SetActionToStopChecker and stores each verdict in DataCache.EventResult.
 */
using System.Collections.Generic;
using System.Linq;
using PhotoApp.Enums;

namespace System
{
    public class MsgManager
    {
        /// <summary>
        /// Handler lists per typed message. A list is created on the first SubscribeAdd and never
        /// deleted, so a type whose handlers were all removed keeps an empty list, which every
        /// publish method treats as having no subscribers.
        /// </summary>
        public static Dictionary<PubMsgType, List<Action<object[]>>> SubscribeMsgActions = new Dictionary<PubMsgType, List<Action<object[]>>>();
        /// <summary>
        /// Checker delegates keyed by the text that stop_to_check_common reads from an event's
        /// parameter.
        /// </summary>
        private static Dictionary<string, Func<do_event_info, GlobalInfoInst, bool>> key_delegate_dict = new Dictionary<string, Func<do_event_info, GlobalInfoInst, bool>>();
        /// <summary>
        /// Argument-less actions per subscriber message key; the publish methods run them before
        /// the actions of actionsP_subscriber_dict.
        /// </summary>
        public static Dictionary<string, List<Action>> actions_subscriber_dict = new Dictionary<string, List<Action>>();
        /// <summary>
        /// Actions per subscriber message key that receive the published arguments, each as its own
        /// array copy.
        /// </summary>
        public static Dictionary<string, List<Action<object[]>>> actionsP_subscriber_dict = new Dictionary<string, List<Action<object[]>>>();
        /// <summary>
        /// Due time per debounce key; every DelayToDoUtilQuite call for the key moves it forward.
        /// </summary>
        private static Dictionary<string, DateTime> plan_to_pub_camera_list_change_time = new Dictionary<string, DateTime>();
        /// <summary>
        /// True while a worker for the key is waiting; a call that finds it true only updates the
        /// due time.
        /// </summary>
        private static Dictionary<string, bool> plan_to_pub_camera_list_change_time_taskgoing = new Dictionary<string, bool>();
        /// <summary>
        /// Guards both debounce dictionaries for calls, hand-over and cancel.
        /// </summary>
        private static object DelayToPubCameraListChanged_locker = new object();

        public static void SubscribeAdd(PubMsgType msgtype, Action<object[]> act)
        {
            // Duplicates are allowed: the same delegate added twice runs twice per publish, and
            // SubscribeRemove takes out one occurrence per call.
            if (!SubscribeMsgActions.ContainsKey(msgtype)) SubscribeMsgActions.Add(msgtype, new List<Action<object[]>>());
            SubscribeMsgActions[msgtype].Add(act);
        }

        public static void SubscribeRemove(PubMsgType msgtype, Action<object[]> act)
        {
            if (!SubscribeMsgActions.ContainsKey(msgtype)) return;
            SubscribeMsgActions[msgtype].Remove(act);
        }

        public static void PublishMsgDelay(int delay_millsec, PubMsgType checkOK, params object[] plist)
        {
            // The delay is handled by StaticTool.do_thread_action; plist is captured as given and
            // read only when the delayed publish fires.
            StaticTool.do_thread_action(new Action(() =>
            {
                PublishMsgAsyn(checkOK, plist);
            }), delay_millsec);
        }

        public static void PublishMsgAsyn(PubMsgType checkOK, params object[] plist)
        {
            if (!SubscribeMsgActions.ContainsKey(checkOK) || SubscribeMsgActions[checkOK] == null || SubscribeMsgActions[checkOK].Count == 0) return;
            // The list is snapshotted so handlers that subscribe or unsubscribe while running do
            // not disturb this loop. Each handler gets its own pool job, so they finish in no
            // fixed order, the caller does not wait, and all of them share one plist array.
            var acts = SubscribeMsgActions[checkOK].ToList();
            foreach (var act in acts)
            {
                StaticTool.do_thread_from_pool(new Action(() =>
                {
                    act.Invoke(plist);
                }), 0);
            }
        }

        public static void PublishMsg(PubMsgType checkOK, params object[] plist)
        {
            // A Message is forwarded only when its first argument is a UI_ LogMessageType. For
            // example (UI_OK, "done") passes, while a first argument that is another
            // LogMessageType or a plain string returns here. A null or empty plist skips this
            // filter.
            if (checkOK == PubMsgType.Message && plist != null && plist.Length != 0)
            {
                //只转发界面类的提示信息
                bool is_ui_msg = plist[0] is LogMessageType ltype
                    && (ltype == LogMessageType.UI_Warning || ltype == LogMessageType.UI_OK || ltype == LogMessageType.UI_Error);
                if (!is_ui_msg) return;
            }
            if (!SubscribeMsgActions.ContainsKey(checkOK) || SubscribeMsgActions[checkOK] == null || SubscribeMsgActions[checkOK].Count == 0) return;
            var acts = SubscribeMsgActions[checkOK].ToList();
            // Handlers run in turn on the caller's thread; an exception from one propagates to the
            // caller and the rest do not run.
            foreach (var act in acts) act.Invoke(plist);
        }

        public static void PublishMsgToSubscriber_Wait(string msgtype, params object[] args)
        {
            // An entry matches when its first condition targets Subscriber and msgtype equals one
            // item of the comma list exactly. The items are not trimmed, so "A,B" matches "B", but
            // "A, B" yields " B", which does not.
            var items = PhotoApp.MainWindow.solu_id_item_dict.Values.ToList();
            foreach (var item in items.Where(a => a.events_after_subscribe != null))
            {
                foreach (var cdev in item.events_after_subscribe)
                {
                    if (cdev.conditions == null) continue;
                    if (cdev.conditions.Count == 0) continue;
                    if (cdev.conditions[0].target_cat != condition_target_cat.Subscriber) continue;
                    string[] types = StaticTool.ValStr(cdev.conditions[0].subscriber_type).Split(new char[] { ',' });
                    if (!types.Contains(msgtype)) continue;
                    if (cdev.events == null || cdev.events.Count == 0) continue;
                    // Each publish runs its own copy of the events carrying its arguments, so a
                    // later publish cannot overwrite what handlers of this one still read.
                    var cdev_run = new condition_event_info { conditions = cdev.conditions, events = StaticTool.DeepCopy(cdev.events) };
                    cdev_run.events.ForEach(a => a.subscriber_data = args);
                    // Matched lists run one at a time and all before any registered action below
                    // is invoked.
                    UI_INST.do_events(new List<condition_event_info>() { cdev_run }, false);
                }
            }
            // Keys are unique, so the filter yields at most one list. Each action is wrapped so
            // that one that throws is logged and the rest still run.
            var acts = actions_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in acts)
            {
                try
                {
                    act.Invoke();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            var actsP = actionsP_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in actsP)
            {
                try
                {
                    // ToArray gives each handler a separate array, so one handler replacing
                    // elements does not change what the next one sees; a null args stays null.
                    act.Invoke(args == null ? null : args.ToArray());
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            // The customer hook runs last and only when customer_info is set.
            if (PhotoApp.ResourceGetter.customer_info != null)
            {
                PhotoApp.ResourceGetter.customer_info.do_subscriber(msgtype);
            }
        }

        public static void PublishMsgToSubscriber_NoWait(string msgtype, params object[] args)
        {
            // Same matching as PublishMsgToSubscriber_Wait, but every matched list, action and the
            // customer hook is queued, so this returns at once and their relative order is not
            // fixed.
            var items = PhotoApp.MainWindow.solu_id_item_dict.Values.ToList();
            foreach (var item in items)
            {
                if (item.events_after_subscribe == null) continue;
                foreach (var cdev in item.events_after_subscribe)
                {
                    if (cdev.conditions == null) continue;
                    if (cdev.conditions.Count == 0) continue;
                    if (cdev.conditions[0].target_cat != condition_target_cat.Subscriber) continue;
                    string[] types = StaticTool.ValStr(cdev.conditions[0].subscriber_type).Split(new char[] { ',' });
                    if (!types.Contains(msgtype)) continue;
                    if (cdev.events == null || cdev.events.Count == 0) continue;
                    var cdev_run = new condition_event_info { conditions = cdev.conditions, events = StaticTool.DeepCopy(cdev.events) };
                    cdev_run.events.ForEach(a => a.subscriber_data = args);
                    // cdev_run is built per match before queuing, so each queued job holds its own
                    // event copy with these args.
                    StaticTool.do_thread_from_pool(new Action(() =>
                    {
                        UI_INST.do_events(new List<condition_event_info>() { cdev_run }, true);
                    }), 0);
                }
            }
            var acts = actions_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in acts)
            {
                try
                {
                    // Runs on the thread pool. Exceptions inside the
                    // handler are not caught here; the catch only covers failure to start it.
                    Task.Run(act);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            var actsP = actionsP_subscriber_dict.Where(a => a.Key == msgtype).SelectMany(a => a.Value).ToList();
            foreach (var act in actsP)
            {
                try
                {
                    // As with the actions above, an exception inside the handler happens on the
                    // pool thread and is not logged here.
                    Task.Run(new Action(() =>
                    {
                        act.Invoke(args == null ? null : args.ToArray());
                    }));
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            if (PhotoApp.ResourceGetter.customer_info != null)
            {
                Task.Run(new Action(() =>
                {
                    PhotoApp.ResourceGetter.customer_info.do_subscriber(msgtype);
                }));
            }
        }

        public static void SetActionToStopChecker(string key, Func<do_event_info, GlobalInfoInst, bool> act)
        {
            // A later registration under the same key replaces the earlier checker.
            key_delegate_dict[key] = act;
        }

        public static void AddActionToSubscriber(string key, Action act)
        {
            // Actions only accumulate; nothing in this class removes them.
            if (!actions_subscriber_dict.ContainsKey(key)) actions_subscriber_dict[key] = new List<Action>();
            actions_subscriber_dict[key].Add(act);
        }

        public static void AddActionToSubscriber(string key, Action<object[]> act)
        {
            if (!actionsP_subscriber_dict.ContainsKey(key)) actionsP_subscriber_dict[key] = new List<Action<object[]>>();
            actionsP_subscriber_dict[key].Add(act);
        }

        /// <summary>
        /// 延时执行，期间再次调用会顺延执行时间
        /// </summary>
        internal static void DelayToDoUtilQuite(int delayMillSec, string key, Action action)
        {
            // Example: calls at 0 ms and 300 ms with a 500 ms delay set the due time to 800 ms,
            // and the 200 ms polling runs the action once, between 800 and about 1000 ms.
            lock (DelayToPubCameraListChanged_locker)
            {
                try
                {
                    // Each call pushes the due time forward. If a worker for the key is already
                    // waiting, it picks up the new time and no second worker starts. A worker
                    // clears its flag once past its due time, so a call then starts a new one.
                    plan_to_pub_camera_list_change_time[key] = DateTime.Now.AddMilliseconds(delayMillSec);
                    if (plan_to_pub_camera_list_change_time_taskgoing.ContainsKey(key) && plan_to_pub_camera_list_change_time_taskgoing[key]) return;
                    Task.Run(new Action(() =>
                    {
                        bool handed_over = false;
                        try
                        {
                            plan_to_pub_camera_list_change_time_taskgoing[key] = true;
                            while (true)
                            {
                                // DelayToDoUtilQuite_Cancel removes both entries, so the worker
                                // leaves at its next check without running the action.
                                if (!plan_to_pub_camera_list_change_time.ContainsKey(key)) break;
                                if (!plan_to_pub_camera_list_change_time_taskgoing.ContainsKey(key)) break;
                                if (DateTime.Now < plan_to_pub_camera_list_change_time[key])
                                {
                                    System.Threading.Thread.Sleep(200);
                                }
                                else
                                {
                                    // Checked again under the lock: a call since then moved the
                                    // due time, so keep waiting. Otherwise this worker takes no
                                    // more calls, and a call from here on starts a new worker.
                                    lock (DelayToPubCameraListChanged_locker)
                                    {
                                        if (DateTime.Now < plan_to_pub_camera_list_change_time[key]) continue;
                                        plan_to_pub_camera_list_change_time_taskgoing[key] = false;
                                        handed_over = true;
                                    }
                                    try
                                    {
                                        // Runs outside the lock on the worker thread; exceptions
                                        // are swallowed, so a failing action gives no sign to the
                                        // caller.
                                        action?.Invoke();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                    break;
                                }
                            }
                        }
                        finally
                        {
                            // Also reached after a cancel or an exception, leaving the key's flag
                            // false so the next call starts a new worker.
                            if (!handed_over) plan_to_pub_camera_list_change_time_taskgoing[key] = false;
                        }
                    }));
                }
                catch (Exception)
                {
                }
            }
        }

        internal static void DelayToDoUtilQuite_Cancel(string key)
        {
            // Cancelling a key that was never scheduled changes nothing.
            lock (DelayToPubCameraListChanged_locker)
            {
                try
                {
                    plan_to_pub_camera_list_change_time_taskgoing.Remove(key);
                    plan_to_pub_camera_list_change_time.Remove(key);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns false only when a checker is registered for the key and it returns false. An
        /// unknown key, a checker returning true, or any exception gives true. A null parameter
        /// makes the key null, ContainsKey throws, and the catch records true. The verdict is
        /// stored under "event-excute-result-" plus the event id.
        /// </summary>
        internal static bool stop_to_check_common(do_event_info ev_info, GlobalInfoInst glbinfo)
        {
            param_info param = ev_info.do_event_param;
            string key = param == null ? null : StaticTool.ValStr(param.val_text);
            string result_key = string.Concat("event-excute-result-", ev_info?.id);
            try
            {
                if (!key_delegate_dict.ContainsKey(key))
                {
                    DataCache.EventResult[result_key] = true;
                    return true;
                }
                var checker = key_delegate_dict[key];
                bool ok = checker.Invoke(ev_info, glbinfo);
                if (!ok)
                {
                    DataCache.EventResult[result_key] = false;
                    return false;
                }
                DataCache.EventResult[result_key] = true;
                return true;
            }
            catch (Exception ex)
            {
                DataCache.EventResult[result_key] = true;
                Loger.error(ex);
                return true;
            }
        }
    }
}
