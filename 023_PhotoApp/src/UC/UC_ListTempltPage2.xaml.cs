/*
 * Pages through history entries, showing col_count cards at a time in one row. Each merge image
 * found on disk is paired with the QR image at the same index, and the pair fills a copy of
 * item_template_histpage. refresh rebuilds that list, counts the pages and queues the first page.
 * goto_page swaps the row's cards and clears the selection, page_upper and page_lower step within
 * range, and clicks switch the selected card.
 */
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.StaticTool;

namespace PhotoApp.UC
{
    public  partial class UC_ListTempltPage2 : UserControl, IListPage, IUIList
    {

        private uiitem_base curr_uiitem = null;

        private uiitem_base item_template_histpage = new uiitem_base()
        {
            layer_type = layertype.BG_Container,
            width = 425,
            height = 690,
            file_path = "@1",
            ele_childs = new List<uiitem_base>() {

                new uiitem_base(){
                    id="id-@0",
                    uicode="hst-item-bg@0",
                    layer_type=layertype.PureColor,
                    bg_color="60,255,255,255",
                    corner=20,
                    left=0,
                    top=15,
                        width =425,
                        height = 520,
                        visible=false,
                },
                new uiitem_base(){
                    id="id-@0",
                    layer_type=layertype.Img,
                    file_path="@1",
                    corner = 15,
                    left=50,
                    top=50,
                        width =325,
                        height = 450,
                        stretch =  Stretch.UniformToFill,
                        enable_thumb = true
                },
                 new uiitem_base(){
                     id="id-@0",

                    layer_type=layertype.Img,
                    file_path="@2",
                    corner = 15,
                    left=155,
                    top=542,
                        width=100,
                        height =100,
                        stretch = Stretch.UniformToFill,
                        enable_thumb = true
                }
             },

            events_after_click = new List<condition_event_info> {
                new condition_event_info(){
                    // On click: dlt_selected is played on the card's background, then
                    // select_lst_item is sent carrying the merge image path.
                    events=new List<do_event_info>(){
                        new do_event_info(){
                            id="eid-@0",
                            do_event_delay = 0,
                            do_event = eventtype.do_animation,
                            do_event_param =new param_info(){
                                target_uicode="hst-item-bg@0",
                            animation_type=ShaderEffectType.dlt_selected,
                            }
                        },

                        //通知父级选中本图
                        new do_event_info(){
                            id="eid-@0",
                            do_event = eventtype.select_lst_item,
                            do_event_param =new param_info(){
                               val_img_path="@1"
                            }
}
                    }
                },

            },
            //点击取消事件
            events_after_click_cancel = new List<condition_event_info> {
                new condition_event_info(){
                    // On cancel: dlt_selected_off is played on that background, with
                    // visible_after_event false.
                    events=new List<do_event_info>(){
                        new do_event_info(){
                            id="eid-@0",
                            do_event = eventtype.do_animation,
                            do_event_param =new param_info(){
                                target_uicode="hst-item-bg@0",
                            animation_type=ShaderEffectType.dlt_selected_off,
                            visible_after_event=false
                            }
                        },

                    }
                },

            }
        };


        /// <summary>
        /// Number of pages, rounded up from items / col_count; 0 for an empty history.
        /// </summary>
        private int page_count_all = 0;
        private int page_idx = 0;
        private bool img_load_going = false;


        /// <summary>
        /// Selected card; its cancel events run before another card is selected or when SelectNone
        /// is called.
        /// </summary>
        private uiitem_base lst_click = null;

        public UC_ListTempltPage2(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width;
            Height = uiitem.height;

            refresh();

        }

        private List<uiitem_base> get_page_hst_items()
        {
            //历史记录

            //最新的导出图片
            var fmt_path_merge = GlobalInfo.pho_group_set_filename.file_fullname_merge_fmt;
            // Both lists come from the same helper using the format names in GlobalInfo, and are
            // matched by position.
            var ls_hist_merges = FileNameHelper.GetAllFmtHistFiles(fmt_path_merge);

            var fmt_path_qrs = GlobalInfo.pho_group_set_filename.file_fullname_qr_fmt;
            var ls_hist_qrs = FileNameHelper.GetAllFmtHistFiles(fmt_path_qrs);


            var li_childs = new List<uiitem_base>();

            for (int i = 0; i < ls_hist_merges.Count; i++)
            {

                var curr_merge = ls_hist_merges[i];
                // A merge path that no longer exists drops the whole entry, including the QR at
                // that index; a missing QR only leaves @2 empty.
                if (!System.IO.File.Exists(curr_merge))
                    continue;

                var item = StaticTool.Replace(item_template_histpage, "@0", Guid.NewGuid().ToString(), "@1", i > ls_hist_merges.Count - 1 ? String.Empty : ls_hist_merges[i], "@2", i > ls_hist_qrs.Count - 1 ? String.Empty : ls_hist_qrs[i]);

                li_childs.Add(item);
            }

            // The cards are placed in a throwaway container so Replace_all_ui_id can run over all
            // of them, then taken back out.
            var temp = new uiitem_base();
            temp.ele_childs = li_childs;
            temp = StaticTool.Replace_all_ui_id(temp);
            li_childs = temp.ele_childs;

            return li_childs;

        }

        public void refresh()
        {
            try
            {
                //history qrcode merge
                curr_uiitem.ele_childs = get_page_hst_items();

                //page param
                var all_subs = curr_uiitem.ele_childs;
                // Rounds up: 10 items with col_count 4 give 2 + 1 = 3 pages. A col_count of 0
                // raises DivideByZeroException, which the catch swallows, and goto_page is never
                // queued.
                page_count_all = all_subs.Count / curr_uiitem.col_count + ((all_subs.Count % curr_uiitem.col_count) > 0 ? 1 : 0);
                // The first goto_page shows the first page.
                page_idx = 0;


                StaticTool.begin_do_ui(this, () =>
                {
                    goto_page();
                }, 0);

            }
            catch (Exception)
            {


            }
        }


        //下一页
        public void page_upper()
        {
            // page_idx never goes below 0, so with 0 pages the limit -1 blocks every step forward.
            if (page_idx + 1 > page_count_all - 1)
                return;

            page_idx++;
            goto_page();
        }

        //上一页
        public void page_lower()
        {
            if (page_idx - 1 < 0)
                return;

            page_idx--;
            // isright true selects other_left as the entry animation.
            goto_page(true);
        }


        private void goto_page(bool isright = false)
        {
            var other_right = ShaderEffectType.right_next_swipe_repeat_up;
            var other_left = ShaderEffectType.right_next_swipe_repeat_up;

            int col_count = curr_uiitem.col_count;//一行几列
            int img_margin = curr_uiitem.img_margin;//每列间隔
            // Only the gaps between cards use margins: width 1000, 2 columns and margin 20 give
            // (1000 - 20) / 2 = 490.
            var wd = Math.Round((curr_uiitem.width - (col_count - 1) * img_margin) / col_count);

            List<FrameworkElement> eles = new List<FrameworkElement>();


            // The old cards are captured now, before new ones are added, because their removal is
            // queued and runs later.
            foreach (FrameworkElement item in gridroot.Children)
                eles.Add(item);

            StaticTool.begin_do_ui(this, () =>
            {
                foreach (var fn in eles)
                {
                    gridroot.Children.Remove(fn);
                }
            });



            img_load_going = true;

            try
            {
                // Page k shows items from k * col_count, at most col_count of them.
                var items = curr_uiitem.ele_childs.Skip(page_idx * curr_uiitem.col_count).Take(curr_uiitem.col_count).ToList();

                if (items.Any())
                {

                    for (int i = 0; i < items.Count; i++)
                    {
                        var inner_item = items[i];
                        // The wrapper is wd wide and takes the card's own height, with the card as
                        // its only child.
                        var pp = new uiitem_base
                        {
                            layer_type = layertype.BG_Container,
                            width = wd,
                            height = inner_item.height,
                            stretch = Stretch.UniformToFill,
                            ele_childs = new List<uiitem_base>() { inner_item }

                        };
                        var view = UI_INST.Get_View(pp) as FrameworkElement;
                        view.DataContext = inner_item;
                        view.Tag = inner_item;
                        view.PreviewMouseLeftButtonDown += Bd_MouseLeftButtonDown;

                        //左移动
                        Canvas.SetLeft(view, i * wd + Math.Max(0, i) * curr_uiitem.img_margin);
                        // Cards start at x = i * (wd + margin), e.g. 0 and 510 for wd 490 and
                        // margin 20, all at the top.
                        Canvas.SetTop(view, 0);
                        // Added collapsed and given an 800 animation_dur_millsec entry animation
                        // by AnimationHelper.
                        view.Visibility = Visibility.Collapsed;

                        gridroot.Children.Add(view);

                        AnimationHelper.apply_animation_for_ui(new param_info { animation_type = isright ? other_left : other_right, animation_dur_millsec = 800 }, view);
                    }

                }

            }
            finally
            {
                img_load_going = false;
            }


            // After each page change, a select_lst_item event with no image path is published, and
            // SelectNone then runs the previous card's cancel events.
            MsgManager.PublishMsg(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.select_lst_item, do_event_param=new param_info { } });

            SelectNone();

        }

        /// <summary>
        /// Reads the card from DataContext, then through StaticTool.do_ui runs the previous card's
        /// cancel events, this card's click events, and records it as lst_click.
        /// </summary>
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            uiitem_base item = (sender as FrameworkElement).DataContext as uiitem_base;

            StaticTool.do_ui(this, () =>
            {
                //消除上一个
                if (lst_click != null)
                {
                    UI_INST.do_events(lst_click.events_after_click_cancel);
                }

                //选中新的
                UI_INST.do_events(item.events_after_click);
                lst_click = item;

            }, 20);
        }
        /// <summary>
        /// Leaves everything as it is when nothing is selected.
        /// </summary>
        public void SelectNone()
        {
            if (lst_click != null)
            {
                //消除上一个
                UI_INST.do_events(lst_click.events_after_click_cancel);
                lst_click = null;
            }

        }
    }
}
