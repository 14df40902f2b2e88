/*
 * Shows a tree of UI items in a window and, for the selected item, a second tree of its
 * condition/event lists. load_data fills treeViewControls by recursing through ele_childs and
 * records every created node in treeViewItems, which the search box and the expand/collapse
 * buttons then walk. Selecting a node runs change_left_item, which rebuilds tv_ev_load from that
 * item's event lists through the recursive get_cond_ev_lst_ui. While building, it tests conditions
 * and events against the sub, hide, addpage and json search boxes, marks hits and collects them in
 * match_ok_tvi_lst, whose count is shown in tb_matchcount.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace PhotoApp.Pages
{
    public partial class WinUwpDataTree : Window
    {
        private object _currentTargetControl;
        private UwpControlInspector _inspector;
        /// <summary>
        /// Flat list of every node created by get_treeitems, in depth-first pre-order. The text
        /// search and the collapse/expand-all buttons iterate it, so it must be cleared whenever
        /// the tree is rebuilt.
        /// </summary>
        private List<TreeViewItem> treeViewItems = new List<TreeViewItem>();
        /// <summary>
        /// Condition and event nodes that matched the search boxes during the latest
        /// change_left_item run, including ones nested under events_after_done. Only its Count is
        /// read, for tb_matchcount.
        /// </summary>
        private List<TreeViewItem> match_ok_tvi_lst = new List<TreeViewItem>();
        public WinUwpDataTree()
        {
            this.InitializeComponent();
            this.Loaded += WinUwpDevTree_Loaded;
            
        }
        
        private void WinUwpDevTree_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// This "uicode,uiname" string is both the plain header of a node and the text the search
        /// box is matched against, so changing its format changes what the search finds.
        /// </summary>
        string get_header_str(uiitem_base s)
        {
            return $"{s.uicode},{s.uiname}";
        }
        /// <summary>
        /// With no argument the tree comes from Branch.VideoIdx().get_page_ver(). Only the root's
        /// descendants become nodes, so the root item itself never appears.
        /// </summary>
        public void load_data(uiitem_base soluitem=null)
        {
            if (soluitem == null) soluitem = new Branch.VideoIdx().get_page_ver();

            // Both the visible items and the flat list are cleared before rebuilding; otherwise
            // the search would still recolor and select nodes that are no longer shown.
            treeViewControls.Items.Clear();
            treeViewItems.Clear();
            var item=get_treeitems(soluitem);
            foreach(var it in item)
            {
                treeViewControls.Items.Add(it);
            }

        }

        private void BtnClear_Click(object sender, RoutedEventArgs e)
        {
           
        }
        
        private void BtnRefresh_Click2(object sender, RoutedEventArgs e)
        {
           
           
        }

       
        
        

        /// <summary>
        /// Hands the filter to MsgManager.DelayToDoUtilQuite with a 1000 value and the fixed key
        /// "datatree-search", and runs it inside StaticTool.do_ui. The box text is read inside the
        /// callback, not when the event fires.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            MsgManager.DelayToDoUtilQuite(1000, "datatree-search", () =>
            {
                StaticTool.do_ui(this, () =>
                {
                    var txt = (sender as TextBox).Text;
                    bool isfirst = false;
                    // The test is string.Contains, which is ordinal and so case-sensitive, while
                    // get_color_text highlights case-insensitively. Every node is visited, so
                    // non-matches from an earlier search are reset to black, unselected and plain
                    // text.
                    foreach (var item in this.treeViewItems)
                    {
                        var s = item.DataContext as uiitem_base;
                        string str_item = get_header_str(s);
                        if (!string.IsNullOrWhiteSpace(txt) && str_item.Contains(txt))
                        {
                            item.Foreground = Brushes.Red;
                            // Only the first match in pre-order is selected. Selecting it raises
                            // SelectedItemChanged, which rebuilds the event panel for that item.
                            if (!isfirst)
                            {
                                isfirst = true;
                                item.IsSelected = true;
                            }
                            var text = get_color_text(str_item, txt);
                            // The header is swapped for a TextBlock holding colored runs. The else
                            // branch restores the plain string, so clearing the box returns every
                            // header to text.
                            item.Header = text;


                        }
                        else
                        {
                            item.Foreground = Brushes.Black;
                            item.IsSelected = false;
                            item.Header = str_item;
                        }
                    }
                }, 0);

            });
        }

        /// <summary>
        /// Depth-first recursion. Each child becomes a node whose sub-nodes come from the child's
        /// own ele_childs, and each node is appended to treeViewItems before its descendants. A
        /// null or empty ele_childs ends the branch with an empty list.
        /// </summary>
        List<TreeViewItem> get_treeitems(uiitem_base ui)
        {
            if (ui.ele_childs == null || ui.ele_childs.Count == 0) return new List<TreeViewItem>();
            List<TreeViewItem> ret_lst = new List<TreeViewItem>();

            foreach (var child in ui.ele_childs)
            {
                {
                    TreeViewItem cur_tvi = new TreeViewItem()
                    {
                        Header = get_header_str(child),
                        DataContext = child
                    };
                    treeViewItems.Add(cur_tvi);

                    ret_lst.Add(cur_tvi);

                    var temp_lst = get_treeitems(child);
                    foreach (var item in temp_lst)
                        cur_tvi.Items.Add(item);
                }

            }
            return ret_lst;
        }



        /// <summary>
        /// Splits str_item into black runs and highlighted red runs wherever str occurs, ignoring
        /// case. Matching is done on lowercased copies, but the run text is cut from the original,
        /// so the displayed casing is kept. Example: str_item "A1,Button" with str "b" finds index
        /// 3 and gives the runs "A1," in black, "B" highlighted, and "utton" in black.
        /// </summary>
        TextBlock get_color_text(string str_item,string str)
        {
            var tb = new TextBlock();
            // A null or empty search or source yields a single black text with no runs.
            if (string.IsNullOrEmpty(str_item)|| string.IsNullOrEmpty(str))
            {
                tb.Text = str_item;
                tb.Foreground = Brushes.Black;
                return tb;
            }
            var str2 = str.ToLower();
            var src=str_item;
            var str_item2 = str_item.ToLower();
            var startIndex = 0;
            int index;
            while ((index = str_item2.IndexOf(str2,startIndex)) != -1)
            {
                if (index > startIndex)
                {
                   var run_txt= src.Substring(startIndex, index - startIndex);
                    tb.Inlines.Add(new Run(run_txt)
                    {
                        Foreground = Brushes.Black,
                    });
                }
                var selectText = src.Substring(index, str.Length);
                tb.Inlines.Add(new Run(selectText)
                {
                    Foreground = Brushes.Red,
                    Background = StaticTool.ToBrush("255,241,129")
                }) ;

                // The scan resumes just past the previous hit, so hits never overlap. For "aaa"
                // searched with "aa" only the first two characters are highlighted.
                startIndex = index + str.Length;
            }
            // Adds the tail after the last hit. When nothing matched, startIndex is still 0 and
            // the whole string becomes one black run.
            if (startIndex < src.Length)
            {
                var run_txt = src.Substring(startIndex);
                tb.Inlines.Add(new Run(run_txt)
                {
                    Foreground = Brushes.Black,
                });
            }
            return tb;
        }
       

        /// <summary>
        /// Clearing the search text raises TextChanged, which resets all highlights through the
        /// normal search path.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            tbsearch.Text = string.Empty;
        }

        private void treeViewControls_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
           

            change_left_item();
        }

       /// <summary>
       /// Rebuilds the right-hand tree for the selected item. The match list is cleared first, but
       /// tv_ev_load is cleared only after the selection checks pass. With no selection or no
       /// uiitem_base, the previous panel stays and tb_matchcount is not updated.
       /// </summary>
       void  change_left_item()
        {
            
            match_ok_tvi_lst.Clear();
            var curtvi = this.treeViewControls.SelectedItem as TreeViewItem;
            if (curtvi == null)
                return;
            var uiitem = curtvi.DataContext as uiitem_base;
            if (uiitem == null)
                return;
            tv_ev_load.Items.Clear();
            // Name/list pairs, one per event list of the item. The order here is the order in
            // which the groups appear in tv_ev_load.
            var objs = new object[][]
{
         new object[]
                                 {
             nameof(uiitem.events_after_loaded),
             uiitem.events_after_loaded,
             
                                 },
               new object[]
                                 {
             nameof(uiitem.events_after_subscribe),
             uiitem.events_after_subscribe,
             
                                 },
                  new object[]
                                 {
             nameof(uiitem.events_after_click),
             uiitem.events_after_click,
             
                                 },
                  new object[]
                                 {
             nameof(uiitem.do_events_init),
             uiitem.do_events_init,
             
                                 },
                  new object[]
                                 {
             nameof(uiitem.do_events_1),
             uiitem.do_events_1,
             
                                 },
                  new object[]
                                 {
             nameof(uiitem.do_events_2),
             uiitem.do_events_2,
             
                                 },
                  new object[]
                                 {
             nameof(uiitem.do_events_3),
             uiitem.do_events_3,
             
                                 },
                   new object[]
                                 {
             nameof(uiitem.events_after_pagetimeout),
             uiitem.events_after_pagetimeout,
             
                                 },
                    new object[]
                                 {
             nameof(uiitem.events_after_sltone),
             uiitem.events_after_sltone,
             
                                 },
                    new object[]
                                 {
             nameof(uiitem.events_after_penup),
             uiitem.events_after_penup,
             
                                 },
                      new object[]
                                 {
             nameof(uiitem.events_after_removed),
             uiitem.events_after_removed,
             
                                 },
};
            for (int i = 0; i < objs.Length; i++)
            {
                // Lists that are null, empty, or not a List<condition_event_info> are skipped, so
                // an item without events gets an empty panel and a count of zero.
                var condv_lst = objs[i][1] as List<condition_event_info>;
                if (condv_lst == null)
                    continue;
                if (condv_lst.Count == 0)
                    continue;

                var str_name = StaticTool.ValStr(objs[i][0]);
                var itemsui= get_cond_ev_lst_ui(str_name, objs[i][1] as List<condition_event_info>);
                var sp = new StackPanel() { Orientation = Orientation.Horizontal };
                sp.Children.Add(new TextBlock() { Text = str_name });
                var btnexpand = new Button() { Content = PepeLang.trans("展开") };
                sp.Children.Add(btnexpand);
                var btnhide = new Button() { Content = PepeLang.trans("关闭") };
                sp.Children.Add(btnhide);
                // Group header made of the list name and two buttons. The group node starts
                // expanded and holds one node per condition_event_info.
                var tvi1 = new TreeViewItem() {IsExpanded=true,  Header = sp };
                foreach (var ttvi in itemsui)
                    tvi1.Items.Add(ttvi);
                tv_ev_load.Items.Add(tvi1);
                // The expand and close buttons only toggle the top-level condition_event_info
                // nodes of this group. Their nested condition and event nodes keep their own
                // IsExpanded state.
                btnexpand.Click += (a, b) =>
                {
                    foreach (var ui in itemsui)
                    {
                        ui.IsExpanded = true;
                    }
                };
                btnhide.Click += (a, b) =>
                {
                    foreach (var ui in itemsui)
                    {
                        ui.IsExpanded = false;
                    }
                };
            }

            // Runs after every group has been built, because get_cond_ev_lst_ui adds the matches
            // to match_ok_tvi_lst as it goes. Any match gives the count a colored background, and
            // zero gives a different one.
            tb_matchcount.Text =PepeLang.trans( "匹配：") + this.match_ok_tvi_lst.Count.ToString();
            if (this.match_ok_tvi_lst.Count > 0)
                tb_matchcount.Background = StaticTool.ToBrush("0,255,0");
            else
                tb_matchcount.Background = StaticTool.ToBrush("255,255,255");
        }

        /// <summary>
        /// Builds one expanded node per condition_event_info with header "name,id". The node holds
        /// a translated conditions branch, added only when conditions has items, and a translated
        /// events branch, which is always added even if events is null. It calls itself for each
        /// event's events_after_done, so nested matches land in the same match list.
        /// </summary>
        private List<TreeViewItem> get_cond_ev_lst_ui(string name, List<condition_event_info> cond_ev_lst)
        {
            List<TreeViewItem> ret_lst = new List<TreeViewItem>();
            if (cond_ev_lst == null || cond_ev_lst.Count == 0) return ret_lst;

            foreach (var condev in cond_ev_lst)
            { 
                var treevi1 = new TreeViewItem()
                {
                     IsExpanded=true,
                    Header = condev.name+","+condev.id
                };
                if (condev.conditions!=null &&condev.conditions.Any()==true)
                {
                    var tvi2 = new TreeViewItem()
                    {
                        IsExpanded = true
                    };
                    tvi2.Header =PepeLang.trans("条件");
                    treevi1.Items.Add(tvi2);
                    if (condev.conditions != null)
                    {
                        foreach (var ev in condev.conditions)
                        {
                            var treevi3 = new TreeViewItem()
                            {
                                IsExpanded = true
                            };
                            var tb3 = new TextBlock() { Text =ev.des_sum };
                            tb3.Width = 300;
                            tb3.Padding = new Thickness(2);
                            tb3.Background = StaticTool.ToBrush("30,0,0,0");
                            bool match = false;
                            // The subscriber search is only applied when its box is not empty. It
                            // needs a Subscriber target and an exact, case-sensitive equality
                            // between the ValStr of subscriber_type and the box text.
                            if (!string.IsNullOrEmpty(this.tb_search_sub_val.Text))
                            {
                                match = ev.target_cat ==condition_target_cat.Subscriber
                                    && StaticTool.ValStr(ev.subscriber_type) == StaticTool.ValStr(this.tb_search_sub_val.Text);

                            }
                            if (match)
                            {
                                tb3.Background = StaticTool.ToBrush("255,255,0,0");

                                // The ancestor walk below climbs through Parent for as long as it
                                // finds a TreeViewItem, expanding each one so that the hit stays
                                // visible.
                                match_ok_tvi_lst.Add(treevi3);
                            }
                            tb3.Margin = new Thickness(1, 1, 1, 1);
                            treevi3.Header = tb3;
                            tvi2.Items.Add(treevi3);
                            var ctxmenu = new ContextMenu();
                            var btncopyid = new MenuItem() { Header = PepeLang.trans("复制id") };
                            btncopyid.Click += (a, b) =>
                            {
                                // Each closure captures its own loop variable ev, so the menu
                                // copies the id of the condition it is attached to.
                                Clipboard.SetText(ev.id);
                            };
                            ctxmenu.Items.Add(btncopyid);
                            treevi3.ContextMenu = ctxmenu;
                            if (match)
                            {
                                TreeViewItem tvi = treevi3;
                                do
                                {
                                    tvi.IsExpanded = true;
                                    tvi = tvi.Parent as TreeViewItem;
                                } while (tvi != null);
                            }
                        }
                    }
                    
                }
                var tvi_events = new TreeViewItem()
                {
                    IsExpanded = true
                };

                tvi_events.Header = PepeLang.trans("事件");
                treevi1.Items.Add(tvi_events);
                if (condev.events != null)
                {
                    foreach (var ev in condev.events)
                    {
                        var treevi2 = new TreeViewItem()
                        {
                            IsExpanded = true
                        };
                        // Each present parameter adds a " ,label:value" part. Example: a hide
                        // event with key "k" and target_uicode "btn1" shows "hide, ,key:k
                        // ,target_uicode:btn1". The animation type is appended only for
                        // do_animation, and only when do_event_param is not null.
                        string content_str = "";
                        if (ev.do_event == eventtype.event_ext)
                            content_str += " ," + ev.event_ext_name;
                        if (ev.do_event_param != null)
                        {
                            if (!string.IsNullOrWhiteSpace(ev.do_event_param.key))
                                content_str += " ,key:" + ev.do_event_param.key;
                            if (!string.IsNullOrWhiteSpace(ev.do_event_param.val))
                                content_str += " ,val:" + ev.do_event_param.val;
                            if (!string.IsNullOrWhiteSpace(ev.do_event_param.target_uicode))
                                content_str += " ,target_uicode:" + ev.do_event_param.target_uicode;
                            if (!string.IsNullOrWhiteSpace(ev.do_event_param.ref_event_name))
                                content_str += " ,ref_event_name:" + ev.do_event_param.ref_event_name;
                            if (ev.do_event == eventtype.do_animation)
                                content_str += " ," + ev.do_event_param.animation_type.ToString();
                        }
                        var tb2 = new TextBlock() { Text = ev.do_event.ToString() + "," + content_str  };
                        var ctxmenu = new ContextMenu();
                        var btncopyid = new MenuItem() { Header =PepeLang.trans("复制id") };
                        btncopyid.Click += (a, b) =>
                        {
                            Clipboard.SetText(ev.id);
                        };
                        ctxmenu.Items.Add(btncopyid);
                        btncopyid = new MenuItem() { Header = PepeLang.trans("复制json") };
                        btncopyid.Click += (a, b) =>
                        {
                            Clipboard.SetText(Newtonsoft.Json.JsonConvert.SerializeObject(ev,Newtonsoft.Json.Formatting.Indented));
                        };
                        ctxmenu.Items.Add(btncopyid);
                        tb2.ContextMenu = ctxmenu;
                        tb2.MinWidth = 300;
                        tb2.Padding = new Thickness(2);
                        // The left margin indents the text by one pixel per 10 of do_event_delay,
                        // using integer division: 250 gives 25, and 5 gives 0. Synchronous and
                        // asynchronous events get different backgrounds.
                        int offset = ev.do_event_delay / 10;
                        if (!ev.is_asyn)
                            tb2.Background = StaticTool.ToBrush("30,0,0,255");
                        else
                            tb2.Background = StaticTool.ToBrush("30,0,255,0");
                        
                        tb2.Margin = new Thickness(offset, 1, 1, 1);
                        treevi2.Header = tb2;
                        tvi_events.Items.Add(treevi2);

                        // Each filled search box adds one test, and the event counts as a match
                        // only if at least one box is filled and every added test is true.
                        // Example: with hide "btn" and json "x" filled, the event must be a hide
                        // whose target_uicode contains "btn" (ignoring case) and whose JSON
                        // contains "x".
                        List<bool> match_lst_oplogic_and = new List<bool>();
                        if (!string.IsNullOrEmpty(tb_search_hide_val.Text))
                        {
                            match_lst_oplogic_and.Add(ev.do_event == eventtype.hide
                                && ev.do_event_param != null
                                && StaticTool.ValStr(ev.do_event_param.target_uicode).ToLower().Contains(StaticTool.ValStr(tb_search_hide_val.Text).ToLower()));
                        }
                        if (!string.IsNullOrEmpty(tb_search_addpage_val.Text))
                        {
                            match_lst_oplogic_and.Add(
                                     ev.do_event == eventtype.add_page
                                     && ev.do_event_param != null
                                     && StaticTool.ValStr(ev.do_event_param.target_uicode).ToLower().Contains(StaticTool.ValStr(tb_search_addpage_val.Text).ToLower()));
                        }
                        if (!string.IsNullOrEmpty(tb_search_jsoncontains_val.Text))
                        {
                            // The JSON test runs on a deep copy with events_after_done removed.
                            // Text in nested follow-up events therefore does not make the parent
                            // match, and the real event keeps its children.
                            var cpevinfo = StaticTool.DeepCopy(ev);
                            cpevinfo.events_after_done = null;

                            var strjson = cpevinfo.ToJsonStr(Newtonsoft.Json.Formatting.None, 3);
                            match_lst_oplogic_and.Add(
                                strjson.ToLower().Contains(StaticTool.ValStr(tb_search_jsoncontains_val.Text).ToLower()));
                        }
                        if (match_lst_oplogic_and.Any() && match_lst_oplogic_and.All((a) => a == true))
                        {
                            tb2.Background = StaticTool.ToBrush("255,255,0,0");

                            match_ok_tvi_lst.Add(treevi2);
                            TreeViewItem tvi = treevi2;
                            do
                            {
                                tvi.IsExpanded = true;
                                tvi = tvi.Parent as TreeViewItem;
                            } while (tvi != null);
                        }


                        // Follow-up events are nested under a "完成后" node that is left collapsed.
                        // Their own matches still expand it through the parent walk.
                        if (ev.events_after_done != null
                              && ev.events_after_done.Any())
                        {
                            var tviAfterDone = new TreeViewItem()
                            {
                                Header =PepeLang.trans("完成后")
                            };
                            var aaa = get_cond_ev_lst_ui(nameof(ev.events_after_done), ev.events_after_done);
                            foreach (var item in aaa)
                            {
                                tviAfterDone.Items.Add(item);

                            }
                            treevi2.Items.Add(tviAfterDone);



                        }
                    }
                }
                
                    ret_lst.Add(treevi1);
                
            }
            return ret_lst;
        }
      

        /// <summary>
        /// Collapses only the nodes in the left data tree. The event panel is untouched.
        /// </summary>
        private void BtnRefresh_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.treeViewItems)
            {
                item.IsExpanded = false;
            }
        }

        /// <summary>
        /// Expands every node of the left data tree.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.treeViewItems)
            {
                item.IsExpanded = true;
            }
        }

        /// <summary>
        /// Re-runs the event panel build for the current selection. This reapplies the sub, hide,
        /// addpage and json search boxes after their text has changed.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            change_left_item();
        }
    }
}
