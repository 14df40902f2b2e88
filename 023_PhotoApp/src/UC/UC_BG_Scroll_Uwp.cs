/*
 * Shows an item's child elements inside a vertically scrollable area with hidden scroll bars. The
 * constructor nests a ScrollViewer, sized to the item's width and height, inside this canvas and
 * gives it an inner canvas as content. It then applies the item's values and builds the children.
 * LoadItems fills the inner canvas and sets its height from the children's extent, because a
 * Canvas does not grow with its children and the ScrollViewer would otherwise have nothing to
 * scroll. Errors in each method are logged through Loger.error and not rethrown.
 */
using System;
using PhotoApp;
using System.Collections.Generic;
using System.Linq;
using static System.StaticToolUwp;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;using xui = Windows.UI.Xaml;using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using static System.StaticTool;
using static System.FileNameHelper;

namespace PhotoApp.UC
{
    public class UC_BG_Scroll_Uwp : Canvas, IReset, ILoadItems
    {
        private uiitem_base curr_uiitem = null;
        private Canvas cv = null;
        private ScrollViewer sv = null;
        private Canvas cv_content = null;
        public UC_BG_Scroll_Uwp(uiitem_base uiitem)
        {
            try
            {
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_BG_Scroll_Uwp(uiitem);

                curr_uiitem = uiitem;
                cv = this;

                sv = new ScrollViewer();
                cv.Children.Add(sv);
                sv.Width = uiitem.width;
                sv.Height = uiitem.height;

                sv.VerticalScrollBarVisibility = Windows.UI.Xaml.Controls.ScrollBarVisibility.Hidden;
                sv.HorizontalScrollBarVisibility = Windows.UI.Xaml.Controls.ScrollBarVisibility.Hidden;

                cv_content = new Canvas() { HorizontalAlignment= Windows.UI.Xaml.HorizontalAlignment.Left };
                sv.Content= cv_content;

                UpdateToItemVal(curr_uiitem);
                LoadItems();

            }
            catch (Exception e) { Loger.error(e); }
        }

        /// <summary>
        /// Passing null or a non-item reapplies the stored item, and any other item replaces it
        /// first. Visibility is only written when enable_viewbox_corner is off; otherwise it is
        /// left as it was.
        /// </summary>
        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                uiitem_base a = p_uiitem as uiitem_base;
                if (a == null)
                {
                    a = curr_uiitem;
                }
                else
                {
                    curr_uiitem = a;//记录当前对象
                }
                Width = curr_uiitem.width * curr_uiitem.scale_x;
                Height = curr_uiitem.height * curr_uiitem.scale_x;
                cv.Width = curr_uiitem.width;
                cv.Height = curr_uiitem.height;

                SetLeft(this, curr_uiitem.left);
                SetTop(this, curr_uiitem.top);

                if (!curr_uiitem.enable_viewbox_corner)
                {

                    if (a.visible)
                        Visibility = Visibility.Visible;
                    else
                        Visibility = Visibility.Collapsed;
                }

            }
            catch (Exception e) { Loger.error(e); }
        }

        public void LoadItems()
        {
            try
            {
                // The list is created when missing, so the null test below never succeeds, and an
                // empty list just clears the inner canvas and returns.
                if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();

                List<uiitem_base> coll = curr_uiitem.ele_childs;
                if (coll == null || coll.Count == 0)
                {
                    cv_content.Children.Clear();
                    return;
                }

                cv_content.Children.Clear();

                foreach (uiitem_base child1 in coll)
                {

                    //相关元素优先重用。
                    var c1 = UI_INST_Uwp.Refresh_View_Uwp(child1);
                    if (c1 == null) continue;

                    // A XAML element can have only one parent, so an element that still sits in
                    // another panel is detached before it is added here.
                    Panel pnl = (c1 as FrameworkElement).Parent as Panel;
                    if (pnl != null)
                    {
                        pnl.Children.Remove(c1);
                    }
                    cv_content.Children.Add(c1);
                }

                if (coll.Any())
                    cv_content.Height = coll.Max(a => a.top + a.height)+30;

                // Each reload starts scrolled back to the top.
                sv.ScrollToVerticalOffset(0);

            }
            catch (Exception e) { Loger.error(e); }
        }

    }
}
