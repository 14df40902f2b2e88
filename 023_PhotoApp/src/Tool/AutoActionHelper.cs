/*
 * Records UI actions while recording mode is on and replays them in a repeating loop that keeps
 * their relative timing. StartCorrect clears any earlier recording and turns capture on. AddAction
 * and AddAction_Click append timestamped entries and report the new count through the callback.
 * StopCorrect ends capture. StartAutoAction turns the timestamps into delays from the first entry
 * and starts a background loop that sends every entry to UI_INST.do_events on each pass, until
 * StopAutoAction is called or a newer StartAutoAction begins.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp.Tool
{
    class AutoActionHelper
    {
        /// <summary>
        /// While this is false, both AddAction methods ignore what they receive.
        /// </summary>
        private static bool ActionCorrectMode = false;

        internal static List<OneActionInfo> lst_action = null;

        private static Action<int> actionWhenActionNew = null;

        private static bool AutoGoing = false;

        /// <summary>
        /// Each StartAutoAction increments this; a running loop exits once the value differs from
        /// the one it captured, so only the latest replay keeps going.
        /// </summary>
        private static int AutoGeneration = 0;

        public static void StartCorrect(Action<int> p_actionWhenActionNew = null)
        {
            ActionCorrectMode = true;
            actionWhenActionNew = p_actionWhenActionNew;
            // The existing list is cleared in place, not replaced with a new one.
            if (lst_action != null) lst_action.Clear();
        }

        public static void StopCorrect()
        {
            ActionCorrectMode = false;
        }

        public static void AddAction(OneActionInfo act)
        {
            if (!ActionCorrectMode) return;
            if (lst_action == null) lst_action = new List<OneActionInfo>();
            lst_action.Add(act);
            actionWhenActionNew?.Invoke(lst_action.Count);
        }

        public static void AddAction_Click(uiitem_base item)
        {
            if (!ActionCorrectMode) return;

            if (lst_action == null) lst_action = new List<OneActionInfo>();
            lst_action.Add(new OneActionInfo()
            {
                uicode = item.uicode,
                event_name = "events_after_click",
                excute_time = DateTime.Now,
            });
            actionWhenActionNew?.Invoke(lst_action.Count);
        }

        public static void StopAutoAction()
        {
            AutoGoing = false;
        }

        public static void StartAutoAction()
        {
            if (lst_action == null || lst_action.Count == 0) return;

            DateTime start = lst_action.First().excute_time;
            DateTime end = lst_action.Last().excute_time;
            // Example: entries recorded 0, 500 and 2000 ms after the first get sleep_millsec 0,
            // 500 and 2000, and dt_use is 2000, so a new pass starts about every 4000 ms.
            int dt_use = (int)(end - start).TotalMilliseconds;

            for (int i = 0; i < lst_action.Count; i++)
            {
                lst_action[i].sleep_millsec = (int)(lst_action[i].excute_time - start).TotalMilliseconds;
            }

            AutoGoing = true;
            int gen = System.Threading.Interlocked.Increment(ref AutoGeneration);
            Action act_loop = () =>
            {
                // Both conditions are checked only here, so after StopAutoAction the current sleep
                // still runs out before the loop ends.
                while(AutoGoing && gen == System.Threading.Thread.VolatileRead(ref AutoGeneration))
                {
                    foreach (OneActionInfo act in lst_action)
                    {
                        Action act_i = () =>
                        {
                            UI_INST.do_events(new do_event_info()
                            {
                                do_event = eventtype.do_event_ref,
                                do_event_delay = act.sleep_millsec,
                                do_event_param = new param_info()
                                {
                                    target_uicode = act.uicode,
                                    ref_event_name = act.event_name
                                }
                            });
                        };
                        // Each entry is handed off without waiting, and do_events applies its
                        // offset through do_event_delay.
                        Task.Run(act_i);
                    }
                    // The pass sleeps through the whole recorded span plus 2 seconds, so the next
                    // pass starts after the last entry of this pass was due.
                    System.Threading.Thread.Sleep(dt_use + 2000);
                }
            };
            Task.Run(act_loop);
        }
    }

    /// <summary>
    /// One recorded step, holding the target UI code, the event to fire, the capture time, and the
    /// offset from the first step that StartAutoAction sets.
    /// </summary>
    public class OneActionInfo
    {
        public string uicode { get; set; }

        public string event_name { get; set; }

        public DateTime excute_time { get; set; }

        public int sleep_millsec { get; set; }
    }
}
