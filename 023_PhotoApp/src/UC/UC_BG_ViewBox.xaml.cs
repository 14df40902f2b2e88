/*
 * Hosts a container item's child elements on an inner canvas inside a Viewbox, and takes its size
 * and position from a uiitem_base. The constructor stores the item, applies clipping, then calls
 * UpdateToItemVal before LoadItems, so sizes and canvas position are set before the children are
 * rebuilt. UpdateToItemVal can be called again with a new item, or with null to re-apply the
 * stored one. When re_sum_size is set, it also resizes the inner canvas from the fixed
 * background-container children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    public partial class UC_BG_ViewBox: Viewbox, IReset, ILoadItems
    {
        /// <summary>
        /// Item currently shown. UpdateToItemVal replaces it whenever it receives a uiitem_base,
        /// and LoadItems reads its children.
        /// </summary>
        private uiitem_base curr_uiitem = null;
        public UC_BG_ViewBox(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            this.InitializeComponent();
            cv.ClipToBounds = uiitem.clip_to_bounds;
            UpdateToItemVal(curr_uiitem);
            LoadItems();
        }

        private void UC_BG_ViewBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
            {
                uiitem = curr_uiitem;
            }
            else {
                curr_uiitem = uiitem;
            }
            // The outer Viewbox takes the scaled size while the inner canvas keeps the unscaled
            // size, so the Viewbox stretches the canvas content; e.g. width 200 with scale_x 1.5
            // gives an outer width of 300 around a 200-wide canvas.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height* curr_uiitem.scale_x;

            cv.Width = curr_uiitem.width;
            cv.Height = curr_uiitem.height;
            // These attached positions take effect only while this Viewbox is a child of a Canvas.
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            if (curr_uiitem.ele_childs!=null&& curr_uiitem.ele_childs.Any()&& curr_uiitem.re_sum_size) {
                try
                {
                    // Only children that can neither move, rotate nor scale are considered, and of
                    // those only BG_Container layers drive the canvas size.
                    var chand = curr_uiitem.ele_childs.Where(a => (!a.can_move && !a.can_rotate && !a.can_scale)).ToList();
                    if (chand.Any())
                    {
                        var chandbg = chand.Where(a => a.layer_type == layertype.BG_Container).ToList();
                        if (chandbg.Any())
                        {
                            // The extents come from the smallest left and top and the largest
                            // right and bottom edge, with each child's size taken from
                            // UI_INST.GetResumSize.
                            var fleft = chandbg.Min(a => a.left);
                            var fright = chandbg.Max(a =>a.left+UI_INST.GetResumSize(a).Width);
                            fright += fleft;
                            var ftop = chandbg.Min(a => a.top);
                            var fbottom = chandbg.Max(a => a.top + UI_INST.GetResumSize(a).Height);
                            fbottom += ftop;
                            cv.Width = fright;
                            cv.Height = fbottom ;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If the size calculation fails, the error is logged and the canvas keeps the
                    // plain item width and height set above.
                    Loger.error(ex);
                }
            }
        }

        public void LoadItems()
        {
            // A null child list is replaced with an empty list on the item itself, so later
            // readers of ele_childs can rely on it being set.
            if (curr_uiitem.ele_childs==null)
                curr_uiitem.ele_childs = new List<uiitem_base>();
            var eles = curr_uiitem.ele_childs;
            //创建容器元素
            if (eles == null || eles.Count == 0)
            {
                cv.Children.Clear();
            }
            else
            {
                cv.Children.Clear();
                foreach (var item in eles)
                {
                    // Refresh_View_Wpf may return null for a child, and such children are skipped.
                    UIElement newele = UI_INST.Refresh_View_Wpf(item);
                    if (newele == null) continue;
                    // A WPF element can have only one logical parent, so a view still attached to
                    // another panel is removed from it first; otherwise adding it here would
                    // throw.
                    Panel pane = (newele as FrameworkElement).Parent as Panel;
                    if (pane != null)
                        pane.Children.Remove(newele);
                    cv.Children.Add(newele);
                }
            }
        }
    }
}
