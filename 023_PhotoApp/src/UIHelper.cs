using System;
using System.Linq;
using System.Threading.Tasks;

namespace PhotoApp
{
    /// <summary>
    /// Drives the screen engine from code, the way a touch would: open or close a page by its
    /// uicode, or run an element's click events (events_after_click), optionally after a delay in ms.
    /// </summary>
    internal static class UIHelper
    {
        internal static void GoToPage(string uicode, int delay = 0)
        {
            later(delay, () => UI_INST.do_events(new do_event_info
            {
                do_event = eventtype.add_page,
                do_event_param = new param_info { target_uicode = uicode }
            }));
        }

        internal static void ClosePage(string uicode, int delay = 0)
        {
            later(delay, () => UI_INST.do_events(new do_event_info
            {
                do_event = eventtype.remove_page,
                do_event_param = new param_info { target_uicode = uicode }
            }));
        }

        /// <summary>Runs the click events of the element shown under uicode (none when it is not on screen).</summary>
        internal static void RefClick(string uicode, int delay = 0)
        {
            later(delay, () =>
            {
                if (string.IsNullOrWhiteSpace(uicode)
                    || !UI_INST_Uwp.uielement_uiitem_uicode_item.TryGetValue(uicode, out var items))
                {
                    Loger.info("RefClick：未找到元素：" + uicode);
                    return;
                }
                var item = items.FirstOrDefault(a => a?.events_after_click != null);
                if (item != null) UI_INST.do_events(item.events_after_click);
            });
        }

        static void later(int delay, Action action)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (delay > 0) await Task.Delay(delay);
                    action();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }
    }
}
