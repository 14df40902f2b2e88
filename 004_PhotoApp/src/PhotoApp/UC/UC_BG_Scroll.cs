/*
 * Builds a scrollable panel from a uiitem_base description. It sizes and places itself on a parent
 * Canvas, then fills the inner canvas cv_content with one WPF element per child item. The
 * constructor stores the item, applies clipping, runs UpdateToItemVal and then LoadItems.
 * UpdateToItemVal can be called again with a new item to replace the current one. Passing null or
 * a non-uiitem_base object re-applies the stored item. A scroll handler moves a gradient stop so a
 * fade shows at the top once the content is scrolled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_BG_Scroll.xaml 的交互逻辑
    /// </summary>
    public partial class UC_BG_Scroll : Canvas, IReset, ILoadItems
    {

        uiitem_base curr_uiitem;

        public UC_BG_Scroll(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();

            cv.ClipToBounds = uiitem.clip_to_bounds;

            UpdateToItemVal(curr_uiitem);

            LoadItems();
        }


        public void UpdateToItemVal(object p_uiitem)
        {

            uiitem_base s = p_uiitem as uiitem_base;

            if (s == null)
            {
                s = curr_uiitem;
            }
            else
            {
                curr_uiitem = s;
            }


            // Both outer dimensions are multiplied by scale_x, while cv keeps the unscaled size;
            // e.g. width 400, height 300, scale_x 0.5 gives a 200x150 control holding a 400x300
            // cv.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;


            cv.Width = curr_uiitem.width;
            cv.Height = curr_uiitem.height;



            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this,  curr_uiitem.top);

            // When enable_viewbox_corner is set, Visibility is left as it is.
            if (curr_uiitem.enable_viewbox_corner)
            {

            }
            else
            {


                if (s.visible)
                {
                    Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    Visibility = System.Windows.Visibility.Collapsed;
                }
            }

        }

        public void LoadItems()
        {
            // An empty list is stored back on the item, so the check below only ever sees the
            // empty case.
            if (curr_uiitem.ele_childs == null)
            {
                curr_uiitem.ele_childs = new List<uiitem_base>();
            }

            List<uiitem_base> items = curr_uiitem.ele_childs;

            if (items == null || items.Count == 0)
            {
                cv_content.Children.Clear();
                return;
            }




            cv_content.Children.Clear();
            foreach (uiitem_base s in items)
            {
                UIElement uie = UI_INST.Refresh_View_Wpf(s);
                if (uie != null)
                {

                    // An element can have only one logical parent, so one already placed elsewhere
                    // is detached first; otherwise Children.Add would throw.
                    if ((uie as FrameworkElement).Parent is Panel parent_panel)
                    {
                        parent_panel.Children.Remove(uie);
                    }


                    cv_content.Children.Add(uie);

                }

            }



            if (items.Any())
            {
                // The content height is the lowest child bottom plus 30, e.g. bottoms 500 and 820
                // give 850; the width is not set here.
                cv_content.Height = items.Max(a => a.top + a.height);


                cv_content.Height += 30; //底部预留空白
            }

        }

        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // The top fade stop is 0.1 while scrolled down and 0 at the top; comparing first skips
            // redundant property sets on every scroll event.
            if (sv.VerticalOffset > 0)
            {
                if (mask_stop_pct_up.Offset != .1)
                {
                    mask_stop_pct_up.Offset = .1;
                }
            }
            else
            {
                if (mask_stop_pct_up.Offset != 0)
                {
                    mask_stop_pct_up.Offset = 0;
                }
            }
        }

        private void sv_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {

        }

        private void SCManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {

        }
    }

}
