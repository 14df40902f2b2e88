/*
 * Applies the same skip of page-default as the photo-type variant, but lands on the comic style
 * page "ai1-page_slt_comic_style" and hides "code-gohome-sltstyle". CheckSkipPageDefault reads the
 * "skip-page-default" setting, subscribes OnActionHome to "home" and passes the list to
 * SkipPageDefault. SkipPageDefault edits the item tree in place. It pushes page-default
 * off-screen, strips the style page code from switch and countdown events, and speeds up the
 * page's entry animation. It then routes page-default's load to the img-start-draw click events,
 * disables two fast keys, and re-parents the settings menu beside the counter element.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp
{
    class SkipPageIdx_SingleTypeMulStyle
    {
        static string target_page_uicode = "ai1-page_slt_comic_style";
        public static List<uiitem_base> CheckSkipPageDefault(List<uiitem_base> items)
        {
            // Any value other than exactly "1", including the "" default for a missing key,
            // returns the items unchanged and registers nothing.
            var jump = PhotoApp.Tool.CfgHelper.GetCommonSetVal("skip-page-default", "") == "1";
            if(!jump) return items;
            MsgManager.AddActionToSubscriber("home",OnActionHome);
            return SkipPageDefault(items);
        }
        private static void OnActionHome()
        {
            // Fires img-start-draw's events_after_click through a do_event_ref, matching the event
            // inserted into page-default's load list.
            UI_INST.do_events(new do_event_info { do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "img-start-draw", ref_event_name = "events_after_click" } });
        }
        private static List<uiitem_base> SkipPageDefault(List<uiitem_base> items)
        {
            // The style page is forced visible if present; a missing page is skipped here, but
            // later blocks read it without a null check.
            var target_page = items.FirstOrDefault(a => a.uicode == target_page_uicode);
            if(target_page != null)
                target_page.visible = true;

            string[] codes = "code-gohome-sltstyle,page-default".Split(',');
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

                // Shrinking to 1x1 and setting left to 100000 keeps the element in the tree but
                // out of view, for both current and _init geometry.
                pageother.width = 1;
                pageother.height = 1;
                pageother.width_init = 1;
                pageother.height_init = 1;
                pageother.left = 100000;
                pageother.left_init = 100000;
            }

            // Collected once; the filters below work on this snapshot and see each target_uicode
            // as earlier loops left it.
            var all_events = items.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a)).ToList();
            var coudo_page_swtichs_events = all_events.Where(a => a.do_event == eventtype.add_page && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_page_swtichs_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            var coudo_timer_switchs_events = all_events.Where(a => a.do_event == eventtype.pagecountdown_start && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_timer_switchs_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);

            // Because the replacements already ran, this matches only event types other than
            // add_page and pagecountdown_start that still name the style page, and clears their
            // false visibility to null.
            coudo_page_swtichs_events = all_events.Where(a => a.do_event_param != null && a.do_event_param.visible_after_event == false && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode))).ToList();
            foreach (var ip in coudo_page_swtichs_events)
                ip.do_event_param.visible_after_event = null;

            #region
            {
                // A layout without page-default or its events_after_subscribe leaves nothing to
                // disable here.
                var cc = items.FirstOrDefault(a=>a.uicode=="page-default");
                var eva = cc == null || cc.events_after_subscribe == null ? new List<do_event_info>() : cc.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.media_play && a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains("img-demo-1-1-")).ToList();
                foreach (var ev in eva)
                {
                    // Disables the demo media_play events on page-default whose target contains
                    // "img-demo-1-1-".
                    ev.enable = false;
                }
                var target_page_item = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var eva2 = target_page_item.events_after_loaded.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.event_ext && a.event_ext_name=="animation_local" && a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var ev in eva2)
                {
                    // The local scale animation shortened to 10 ms makes the page entry
                    // effectively instant.
                    ev.do_event_param.animation_dur_millsec = 10;
                }
            }
            #endregion

            #region 播放timer
            // Picks countdown starts naming page-default, then strips the style page code, not
            // "page-default", from their target.
            var coudo_timer_events = all_events.Where(a => a.do_event == eventtype.pagecountdown_start && a.do_event_param != null && (StaticTool.ValStr(a.do_event_param.target_uicode).Contains("page-default"))).ToList();
            foreach (var ip in coudo_timer_events)
                ip.do_event_param.target_uicode = ip.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            {// targetepage events ...
                var cc = items.FirstOrDefault(a => a.uicode == "page-default");
                // Extends only the first events_after_loaded entry of page-default.
                var aftercc = cc == null || cc.events_after_loaded == null ? null : cc.events_after_loaded.FirstOrDefault();
                if (aftercc != null)
                {
                    var events = aftercc.events;
                    // A null events list is replaced by a new list so the insert below has
                    // somewhere to go, and the list is assigned back.
                    if (events == null) events = new List<do_event_info>();

                    // Placed at index 0 so the img-start-draw click chain runs ahead of the page's
                    // other load events.
                    events.Insert(0, new do_event_info { do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "img-start-draw", ref_event_name = "events_after_click" } });
                    aftercc.events = events;
                }
                var target_page_item = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var subses = target_page_item.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_conditon>(a))
                    .Where(a => a.target_cat== condition_target_cat.Subscriber && ( a.subscriber_type == "fastkey:page_styleslt_home" || a.subscriber_type == "fastkey:page_styleslt_pageup")).ToList();
                foreach (var ev in subses)
                {
                    // The "-disabled" suffix makes the subscriber name stop matching, which leaves
                    // the condition in place but inert.
                    ev.subscriber_type += "-disabled";
                }
            }
            #endregion

            #region
            {
                var cc = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                // Takes the first counter_download_release element found under the style page.
                var cc_release = StaticTool.SearchObjectsWithAttribute<uiitem_base>(cc)
                    .FirstOrDefault(a => a.layer_type == layertype.counter_download_release);
                if (cc_release != null)
                {
                    cc_release.left = 100000;
                    // Clearing events_after_pagetimeout means that counter no longer acts when the
                    // page times out.
                    cc_release.events_after_pagetimeout = null;
                }
                
            }
            #endregion

            #region create new the parents
            {
                var cc = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var cc_undertarg = StaticTool.SearchObjectsWithAttribute<uiitem_base>(cc);

                var coutnerinnew = cc_undertarg.FirstOrDefault(a => a.layer_type == layertype.counter_download_release);
                // If the target page has no counter_download_release element, no parent is
                // found and the menu stays where it is.
                var targparent = cc_undertarg.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => coutnerinnew != null && b.uicode == coutnerinnew.uicode));
                var menuuicode = "container_set_items";
                var menu = items.FirstOrDefault(a => a.uicode == menuuicode);
                // The menu's parent is looked up only among top-level items.
                var menuparent = items.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.uicode == menuuicode));
                // All three must be found, otherwise the menu stays where it is.
                if (menu != null && targparent != null && menuparent!=null)
                {
                    menuparent.ele_childs.Remove(menu);

                    if (targparent.ele_childs == null) targparent.ele_childs = new List<uiitem_base>();
                    // A missing child list is created before the menu is added under the counter's
                    // parent.
                    targparent.ele_childs.Add(menu);
                }
            }
            #endregion

            // Returns the input list, now changed in place.
            return items;
        }
    }
}
