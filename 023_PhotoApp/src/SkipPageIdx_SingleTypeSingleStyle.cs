/*
 * Rewrites a loaded UI item tree so the app skips its default start page and opens straight onto
 * the main photo page. It runs only when the common setting "skip-page-default" is "1". The items
 * and the event objects found inside them are changed in place: start-page elements are shrunk and
 * parked off-screen, and page add, remove and hide targets are rewritten. Demo visibility events
 * are disabled, and two fast keys and the back button are switched off. A start-draw click is
 * injected on load and on the "home" action, and the settings menu is moved into the tab holding
 * the main page's first button.
 */
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows;

namespace PhotoApp
{
    class SkipPageIdx_SingleTypeSingleStyle
    {
        /// <summary>
        /// uicode of the main photo page that most steps below search for in element codes and
        /// event targets.
        /// </summary>
        static string target_page_uicode = "page-pho-main";



        public static List<uiitem_base> CheckSkipPageDefault(List<uiitem_base> items)
        {
            // Only the exact string "1" enables the rewrite; any other value, including the empty
            // default, returns the list untouched and subscribes nothing.
            var enable = CfgHelper.GetCommonSetVal("skip-page-default", "") == "1";

            if (!enable)
                return items;

            // The "home" action is subscribed before the rewrite, so going home replays the same
            // start-draw click chain that the cold-start step below injects into page-default.
            MsgManager.AddActionToSubscriber("home", OnActionHome);
            items = SkipPageDefault(items);
            return items;
        }

        static void OnActionHome()
        {
            // Fires the events_after_click chain of "img-start-draw" as if that image had been
            // clicked.
            UI_INST.do_events(new do_event_info
            {
                do_event = eventtype.do_event_ref,
                do_event_param = new param_info
                {
                    target_uicode = "img-start-draw",
                    ref_event_name = "events_after_click"
                }
            });
        }
        /// <summary>
        /// Mutates the given items and the event objects nested in them, then returns the same
        /// list; the blocks run in order, and later ones look up elements again by uicode.
        /// </summary>
        static List<uiitem_base> SkipPageDefault(List<uiitem_base> items)
        {


            // Events are collected once, up front, so the rewrites below edit these shared
            // objects; events inserted later in this method are not in this list.
            var new_do_event_list = items.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a)).ToList();



            {
                var first_reg_eles = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                if (first_reg_eles != null)
                    first_reg_eles.visible = true;
            }

            {
                // The start and back elements are not removed; each is shrunk to 1x1 and moved to
                // left 100000, far off-screen, and both current and initial values are set.
                string[] all_pho_or_back_must_set_invisible_code = "pho-close,code-back-pho,page-default".Split(',');
                for (int i = 0; i < all_pho_or_back_must_set_invisible_code.Length; i++)
                {
                    string code = all_pho_or_back_must_set_invisible_code[i];
                    if (string.IsNullOrWhiteSpace(code))
                        continue;
                    var burn_target = items.FirstOrDefault(a => a.uicode == code);
                    if (burn_target == null)
                        continue;
                    burn_target.width = burn_target.height = burn_target.width_init = burn_target.height_init = 1;
                    burn_target.left = burn_target.left_init = 100000;
                }
            }

            {

                // The main page code is cut out of the target list, e.g. "page-x,page-pho-main"
                // becomes "page-x,", so opening or closing other pages no longer adds or removes
                // the main page.
                var back_home_do_event = new_do_event_list.Where(a => a.do_event == eventtype.add_page && a.do_event_param != null &&
                            StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var del in back_home_do_event)
                    del.do_event_param.target_uicode = del.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            }

            {

                var back_home_do_event = new_do_event_list.Where(a => a.do_event == eventtype.remove_page && a.do_event_param != null &&
                            StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var del in back_home_do_event)
                    del.do_event_param.target_uicode = del.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            }

            {
                // Setting visible_after_event to null, instead of false, stops these events from
                // hiding the main page afterwards.
                var back_home_do_event = new_do_event_list.Where(a => a.do_event_param != null && a.do_event_param.visible_after_event == false &&
                            StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var del in back_home_do_event)
                    del.do_event_param.visible_after_event = null;
            }
            //清除首页轮播事件
            {
                var del1 = items.FirstOrDefault(a => a.uicode == "page-default");
                // Nothing is disabled if "page-default" or its events_after_subscribe is missing.
                var del2 = del1 == null || del1.events_after_subscribe == null ? new List<do_event_info>() : del1.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.visible &&
                    a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains("img-demo-1-1-")).ToList();
                // The matching demo visibility events on page-default stay in place but are turned
                // off through enable = false.
                foreach(var a in del2)
                {
                    a.enable = false;
                }
            }
            {
                var del1 = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var del2 = del1.events_after_loaded.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                    .Where(a => a.do_event == eventtype.event_ext && a.event_ext_name == "animation_local" && 
                        a.do_event_param != null && StaticTool.ValStr(a.do_event_param.target_uicode).Contains(target_page_uicode)).ToList();
                foreach (var a in del2)
                {
                    a.do_event = eventtype.event_ext;
                    // The main page's own local animations are cut to 10 ms; the event type is
                    // reassigned to the value it already had.
                    a.do_event_param.animation_dur_millsec = 10;
                }
            }

            {
                // Hide events whose target mentions page-default have the main page code stripped
                // from their target list, as in the add and remove steps.
                var first_reg_eles = new_do_event_list.Where(a => a.do_event == eventtype.hide && a.do_event_param != null &&
                            StaticTool.ValStr(a.do_event_param.target_uicode).Contains("page-default")).ToList();
                foreach (var del in first_reg_eles)
                    del.do_event_param.target_uicode = del.do_event_param.target_uicode.Replace(target_page_uicode, string.Empty);
            }

            //（冷启动）直接打开首页
            {
                var first_reg_eles = items.FirstOrDefault(a => a.uicode == "page-default");
                // Runs only when page-default has at least one events_after_loaded group; the
                // start-draw reference goes in at index 0 of the first group, so it runs before
                // that group's other events.
                if (first_reg_eles != null && first_reg_eles.events_after_loaded != null && first_reg_eles.events_after_loaded.Count > 0)
                {
                    var evx = first_reg_eles.events_after_loaded[0];
                    var aa = evx.events;
                    if (aa == null)
                        aa = new List<do_event_info>();
                    aa.Insert(0, new do_event_info
                    {
                        do_event = eventtype.do_event_ref,
                        do_event_param = new param_info
                        {
                            target_uicode = "img-start-draw",
                            ref_event_name = "events_after_click"
                        }
                    });
                    evx.events = aa;
                }
            }

            {
                var target = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                // Appending "-disabled" turns "fastkey:page_pho_home" into
                // "fastkey:page_pho_home-disabled", so these home and page-up shortcut conditions
                // stop matching their subscribers.
                var aboutkeys = target.events_after_subscribe.SelectMany(a => StaticTool.SearchObjectsWithAttribute<do_event_conditon>(a))
                            .Where(a => a.target_cat == condition_target_cat.Subscriber
                             && (a.subscriber_type == "fastkey:page_pho_home" || a.subscriber_type == "fastkey:page_pho_pageup"))
                            .ToList();
                foreach (var a in aboutkeys)
                {
                    a.subscriber_type += "-disabled";
                }
            }


            {
                var target = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var target_all_con = StaticTool.SearchObjectsWithAttribute<uiitem_base>(target);
                // The first BUTTON found in the main page is moved off-screen and loses its
                // page-timeout events.
                var back_action_button = target_all_con.FirstOrDefault(a => a.layer_type == layertype.BUTTON);
                if(back_action_button!=null)
                {
                    back_action_button.left = 100000;
                    back_action_button.events_after_pagetimeout = null;
                }
                
            }

            //菜单项需要加到标签容器里面
            {
                //1.获取设置入口元素
                var target = items.FirstOrDefault(a => a.uicode == target_page_uicode);
                var target_all_con = StaticTool.SearchObjectsWithAttribute<uiitem_base>(target);
                // This is the same first button hidden in the previous block; the tab is the
                // element whose children include an element with that button's uicode.
                var first_layerbtn = target_all_con.FirstOrDefault(a => a.layer_type == layertype.BUTTON);

                // Finds no tab when the main page has no button.
                var target_tabbtn = target_all_con.FirstOrDefault(a => first_layerbtn != null && a.ele_childs!=null && a.ele_childs.Any(b=>b.uicode == first_layerbtn.uicode));
                //2.获取菜单元素
                var menuuicode = "container_set_items";
                var menu = items.FirstOrDefault(a => a.uicode == menuuicode);
                var target_container = items.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.uicode == menuuicode));
                // The menu moves only when all three lookups succeed; otherwise the tree is left
                // as it is.
                if (menu!=null && target_tabbtn!=null && target_container != null)
                {
                    //3.菜单拿出来
                    target_container.ele_childs.Remove(menu);
                    //4.菜单放进tabbtn中
                    if (target_tabbtn.ele_childs == null)
                        target_tabbtn.ele_childs = new List<uiitem_base>();
                    target_tabbtn.ele_childs.Add(menu);
                }
            }
            return items;
        }

    }


}
