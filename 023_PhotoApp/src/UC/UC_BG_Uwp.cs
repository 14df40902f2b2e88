/*
 * Builds a plain canvas that shows an item's child elements at their own positions, with an
 * optional background brush and clip. The constructor runs the item through an extension hook and
 * styles the canvas. It then applies the item's size, position and visibility through
 * UpdateToItemVal and adds the children through LoadItems. Only after that does it run the item's
 * after-load events, so those events find the children already in place. UpdateToItemVal and
 * LoadItems can be called again later to refresh from the same or a new item, and exceptions are
 * logged and swallowed.
 */
using System;
using PhotoApp;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using Windows.UI.ViewManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;using xui = Windows.UI.Xaml;using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using static System.StaticTool;
using static System.FileNameHelper;
using Windows.Storage.Streams;
using Windows.Graphics.Imaging;
using Windows.ApplicationModel.Core;
using System.Net.Http;
using Windows.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Documents;

namespace PhotoApp.UC
{
    internal class UC_BG_Uwp : Canvas, IReset, ILoadItems
    {
        private uiitem_base curr_uiitem = null;
        internal Canvas cv = null;
        public UC_BG_Uwp(uiitem_base uiitem)
        {
            try
            {
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_BG_Uwp(uiitem);
                curr_uiitem = uiitem;
                cv = this;
                // A blank or whitespace colour leaves the default background untouched.
                if (!string.IsNullOrWhiteSpace(uiitem.bg_color))
                {
                    Background = StaticToolUwp.ToBrush_Uwp(uiitem.bg_color);
                }
                if (uiitem.clip_to_bounds)
                {
                    // The clip rectangle uses the item's unscaled width and height and is set only
                    // here, so later calls to UpdateToItemVal do not resize it.
                    var g = new Windows.UI.Xaml.Media.RectangleGeometry();
                    g.Rect = new Windows.Foundation.Rect(0, 0, uiitem.width, uiitem.height);
                    this.Clip = g;
                }

                UpdateToItemVal(curr_uiitem);
                LoadItems();

                // Page items are skipped here: goto_page_uwp and EVENT_visible_uwp run their
                // after-load events when the page is shown. An empty list runs nothing.
                if (curr_uiitem.events_after_loaded != null && curr_uiitem.events_after_loaded.Any()
                    && !curr_uiitem.is_page
                    )
                {
                    var a_uicode = curr_uiitem.uicode;
                    UI_INST.do_events(curr_uiitem.events_after_loaded);
                }

            }
            catch (Exception e) { Loger.error(e); }
        }

        /// <summary>
        /// A null or non-item argument reuses the stored item. Visibility follows the item's
        /// visible flag only when is_need_UC_Viewbox_Corner_Visual_Uwp returns false; otherwise it
        /// is not touched here.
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

                if (!UI_INST_Uwp.is_need_UC_Viewbox_Corner_Visual_Uwp(curr_uiitem))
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
                // Creating the list keeps the item's child list non-null for later calls, and an
                // empty list just clears the canvas.
                if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();

                List<uiitem_base> coll = curr_uiitem.ele_childs;
                if (coll == null || coll.Count == 0)
                {
                    cv.Children.Clear();
                    return;
                }

                cv.Children.Clear();

                foreach (uiitem_base child1 in coll)
                {

                    //相关元素优先重用。
                    var c1 = UI_INST_Uwp.Refresh_View(child1);
                    if (c1 == null) continue;

                    // XAML allows one parent per element, so an element still held by another
                    // panel is removed there before it is added to this canvas. A null result from
                    // Refresh_View skips that child.
                    Panel pnl = (c1 as FrameworkElement).Parent as Panel;
                    if (pnl != null)
                    {
                        pnl.Children.Remove(c1);
                    }
                    cv.Children.Add(c1);
                }

            }
            catch (Exception e) { Loger.error(e); }
        }

    }
}
