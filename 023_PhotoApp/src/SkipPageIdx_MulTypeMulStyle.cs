/*
 * When the common setting "skip-page-default" is "1", rewrites a loaded UI item tree so the app
 * opens on the photo-type page "ai1-page_slt_pho_type" instead of page-default.
 * CheckSkipPageDefault is the gate: it subscribes OnActionHome to "home" and then hands the list
 * to SkipPageDefault. SkipPageDefault changes the items in place. It hides page-default and a
 * go-home element off-screen, strips the target page code from page-switch and countdown events,
 * and shortens the target page's entry animation. It also makes page-default's load trigger the
 * img-start-draw click events and moves the settings menu next to the target page's counter
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp
{
    class SkipPageIdx_MulTypeMulStyle
    {
        static string target_page_uicode = "ai1-page_slt_pho_type";
        public static List<uiitem_base> CheckSkipPageDefault(List<uiitem_base> items)
        {
            // Only the exact string "1" enables skipping; a missing setting yields "" and the list
            // comes back untouched with no subscription made.
            var jump = PhotoApp.Tool.CfgHelper.GetCommonSetVal("skip-page-default", "") == "1";
            if(!jump) return items;
            MsgManager.AddActionToSubscriber("home",OnActionHome);
            return SkipPageDefault(items);
        }
        private static void OnActionHome()
        {
            // Replays the events_after_click list of img-start-draw, the same reference that
            // SkipPageDefault inserts into page-default's load events.
            UI_INST.do_events(new do_event_info { do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "img-start-draw", ref_event_name = "events_after_click" } });
        }
        private static List<uiitem_base> SkipPageDefault(List<uiitem_base> items)
        {
            var target_page = items.FirstOrDefault(a => a.uicode == target_page_uicode);
            if(target_page != null)
                target_page.visible = true;

            // The fixed list makes the empty-code check below a guard only; both entries are
            // always non-empty.
            string[] codes = "code-gohome-photype,page-default".Split(',');
            for (int i = 0; i < codes.Length; i++)
            {
                var code = codes[i];
                if (string.IsNullOrWhiteSpace(code))
                {
                    continue;
                }

                var pageother = items.FirstOrDefault(a => a.uicode == code);
                if (pageother == null)
                {
                    continue;
                }

                // The element is not removed; it is shrunk to 1x1 and moved to left 100000, and
                // both the live and _init values are set.
                pageother.width = 1;
                pageother.height = 1;
                pageother.width_init = 1;
                pageother.height_init = 1;
                pageother.left = 100000;
                pageother.left_init = 100000;
            }

            // One snapshot of every do_event_info found under each item; all later filters read
            // this list, so the event inserted further down is not in it.
            var all_events = items.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a)).ToList();
            var coudo_page_swtichs_events = all_events.Where(a => a.do_event == eventtype.add_page && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_page_swtichs_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            var coudo_timer_switchs_events = all_events.Where(a => a.do_event == eventtype.pagecountdown_start && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_timer_switchs_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);

            // Runs after the two replacements above, so add_page and pagecountdown_start events no
            // longer contain the code and cannot match; only other event types keep it and get
            // their false visibility cleared to null.
            coudo_page_swtichs_events = all_events.Where(a => a.do_event_param != null && a.do_event_param.visible_after_event == false && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_page_swtichs_events)
                ip.do_event_param.visible_after_event = null;

            #region 
            {
                var cc = items.FirstOrDefault(a=>a.uicode=="page-default");
                // Nothing is disabled if page-default or its events_after_subscribe is missing.
                var eva = cc == null || cc.events_after_subscribe == null ? new List<do_event_info>() : cc.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.media_play && a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains("img-demo-1-1-")).ToList();
                foreach (var ev in eva)
                {
                    // Turns off media_play events on page-default's subscriber events whose target
                    // contains "img-demo-1-1-".
                    ev.enable = false;
                }
                var target_page_item = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                // Assumes the target page exists and has events_after_loaded; only local animation
                // events aimed at the target page itself are picked.
                var eva2 = target_page_item.events_after_loaded.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.event_ext && a.event_ext_name == "animation_local" && a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var ev in eva2)
                {
                    // The scale animation shortened to 10 ms makes the entry effectively instant.
                    ev.do_event_param.animation_dur_millsec = 10;
                }
            }
            #endregion

            #region 播放timer
            // Selects countdown starts aimed at page-default, but removes the target page code
            // from them, not "page-default".
            var coudo_timer_events = all_events.Where(a => a.do_event == eventtype.pagecountdown_start && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains("page-default"))).ToList();
            foreach (var ip in coudo_timer_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            {// targetepage events ...
                var cc = items.FirstOrDefault(a => a.uicode == "page-default");
                // Only the first entry of page-default's events_after_loaded is extended.
                var aftercc = cc == null || cc.events_after_loaded == null ? null : cc.events_after_loaded.FirstOrDefault();
                if (aftercc != null)
                {
                    var events = aftercc.events;
                    if (events == null) events = new List<do_event_info>();

                    // Inserted at index 0 so the img-start-draw click events run before any
                    // existing load event of page-default.
                    events.Insert(0, new do_event_info { do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "img-start-draw", ref_event_name = "events_after_click" } });
                    aftercc.events = events;
                }
                var target_page_item = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                // Appending "-disabled" changes the subscriber name, so the
                // "fastkey:page_photype_home" condition no longer matches that key.
                var subses = target_page_item.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_conditon>(a))
                    .Where(a => a.target_cat== condition_target_cat.Subscriber && a.subscriber_type == "fastkey:page_photype_home").ToList();
                foreach (var ev in subses)
                {
                    ev.subscriber_type += "-disabled";
                }
            }
            #endregion

            #region
            {
                var cc = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                // Only the first counter_download_release element under the target page is
                // handled: it is moved off-screen and its page-timeout events are dropped.
                var cc_release = StaticTool.SearchObjectsWithAttribute<uiitem_base>(cc)
                    .FirstOrDefault(a => a.layer_type == layertype.counter_download_release);
                if (cc_release != null)
                {
                    cc_release.left = 100000;
                    cc_release.events_after_pagetimeout = null;
                }
                
            }
            #endregion

            #region create new the parents
            {
                var cc = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var cc_undertarg = StaticTool.SearchObjectsWithAttribute<uiitem_base>(cc);

                var coutnerinnew = cc_undertarg.FirstOrDefault(a => a.layer_type == layertype.counter_download_release);
                // Finds no parent when the target page contains no counter_download_release element.
                var targparent = cc_undertarg.FirstOrDefault(a => coutnerinnew != null && a.ele_childs != null && a.ele_childs.Any(b => b.uicode == coutnerinnew.uicode));
                var menuuicode = "container_set_items";
                var menu = items.FirstOrDefault(a => a.uicode == menuuicode);
                var menuparent = items.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.uicode == menuuicode));
                if (menu != null && targparent != null && menuparent!=null)
                {
                    // Removed from its old parent before being added, so the menu is never listed
                    // under two parents.
                    menuparent.ele_childs.Remove(menu);

                    if (targparent.ele_childs == null) targparent.ele_childs = new List<uiitem_base>();
                    targparent.ele_childs.Add(menu);
                }
            }
            #endregion

            // The same list instance, with its items changed in place.
            return items;
        }
    }
}
