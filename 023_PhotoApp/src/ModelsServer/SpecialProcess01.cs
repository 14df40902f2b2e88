/*
 * Waits one second on a background task after the main photo page is added, then dispatches one
 * condition event through UI_INST.do_events with two steps: a counter increment keyed "cardnumber"
 * and a card text update. Any other event type, a null parameter or another target UI code does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace PhotoApp.ModelsServer
{
    internal static class SpecialProcess01
    {
        /// <summary>
        /// All three checks must pass; the null test on do_event_param comes before target_uicode
        /// is read, so an add_page event without parameters returns without throwing.
        /// </summary>
        internal static void do_1(do_event_info ev_info)
        {
            // 主页面显示后，卡片计数累加并更新卡片文本
            if (ev_info.do_event == eventtype.add_page && ev_info.do_event_param != null && ev_info.do_event_param.target_uicode == "page-pho-main")
            {
                // The action is queued with Task.Run so that the one-second wait and the event
                // dispatch run off the caller's thread. Exceptions raised inside it are never
                // observed.
                Task.Run(new Action(() =>
                {
                    // The delay is purely time-based; nothing here checks whether the page has
                    // finished loading before the steps are sent.
                    Thread.Sleep(1000);
                    UI_INST.do_events(new List<condition_event_info>()
                    {
                        new condition_event_info()
                        {
                            // The increment is listed ahead of the text update, both with is_asyn
                            // false, so the list order puts the counter change before the text
                            // refresh.
                            events = new List<do_event_info>()
                            {
                                new do_event_info()
                                {
                                    // Both ids are fixed literals, so every dispatch from this
                                    // method carries the same two step ids.
                                    id = "0bf6001b-8e54-4b05-a2a7-450f521abd35",
                                    do_event = eventtype.counter_add,
                                    is_asyn = false,
                                    do_event_param = new param_info() { val_text = "from-file", key = "cardnumber" },
                                    event_name = "卡片自动计数累加，不需要的方案不影响"
                                },
                                new do_event_info()
                                {
                                    id = "eaec3342-6912-4ba4-a793-8d184de0a095",
                                    do_event = eventtype.text_update,
                                    is_asyn = false,
                                    do_event_param = new param_info(),
                                    event_name = "卡片文本更新"
                                }
                            }
                        }
                    });
                }));
            }
        }
    }
}
