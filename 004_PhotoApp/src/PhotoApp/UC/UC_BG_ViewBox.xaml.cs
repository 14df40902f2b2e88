/*
 * Lays out an item's children on canvas cv inside a Viewbox, so the unscaled content is scaled
 * into the control's outer size. The constructor stores the item, applies clipping, runs
 * UpdateToItemVal and then LoadItems, as the scroll panel does. Unlike the scroll panel,
 * UpdateToItemVal here never changes Visibility. When re_sum_size is set, it can also resize cv
 * from the bounds of the item's locked Path children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_BG_ViewBox.xaml 的交互逻辑
    /// </summary>
    public partial class UC_BG_ViewBox : Viewbox, IReset, ILoadItems
    {

        public UC_BG_ViewBox(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            cv.ClipToBounds = uiitem.clip_to_bounds;


            UpdateToItemVal(curr_uiitem);


            LoadItems();

        }

        private void UC_BG_ViewBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        uiitem_base curr_uiitem;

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


            // The outer size is scaled by scale_x in both directions, and cv keeps the item's own
            // size for the Viewbox to scale.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;

            cv.Width = curr_uiitem.width;
            cv.Height = curr_uiitem.height;

            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);




            if (curr_uiitem.ele_childs != null && curr_uiitem.ele_childs.Any())
            {
                //re_sum_size
                if (curr_uiitem.re_sum_size)
                {

                    try
                    {
                        // Only children whose can_move, can_rotate and can_scale are all false
                        // count, and of those only layer_type Path.
                        var not_op_items = curr_uiitem.ele_childs.Where(a => a.can_move == false && a.can_rotate == false && a.can_scale == false).ToList();

                        if (not_op_items.Any())
                        {


                            var path_items = not_op_items.Where(a => a.layer_type == layertype.Path).ToList();

                            if (path_items.Any())
                            {

                                // Each extent adds the smallest offset to the largest far edge,
                                // with sizes from UI_INST.GetResumSize. For example, paths at left
                                // 10 width 100 and at left 50 width 200 give right = 250 + 10 =
                                // 260.
                                double left = path_items.Min(a => a.left);
                                double right = path_items.Max(a => a.left + UI_INST.GetResumSize(a).Width);
                                right += left;

                                double top = path_items.Min(a => a.top);
                                double bottom = path_items.Max(a => a.top + UI_INST.GetResumSize(a).Height);
                                bottom += top;

                                this.cv.Width = right;
                                this.cv.Height = bottom;
                            }
                        }


                    }
                    catch (Exception ex)
                    {
                        // On any exception the error is logged, and cv keeps the width and height
                        // set from the item above.
                        Loger.error(ex);
                    }


                }

            }

        }



        public void LoadItems()
        {
            // Every call clears cv and rebuilds it from the current children; unlike the scroll
            // panel, no content height is derived.
            if (curr_uiitem.ele_childs == null)
            {
                curr_uiitem.ele_childs = new List<uiitem_base>();
            }
            List<uiitem_base> items = curr_uiitem.ele_childs;

            if (items == null || items.Count == 0)
            {
                cv.Children.Clear();
                return;
            }



            cv.Children.Clear();
            foreach (uiitem_base s in items)
            {
                UIElement uie = UI_INST.Refresh_View_Wpf(s);
                if (uie != null)
                {
                    // This detaches an element still held by another panel, since Add throws for
                    // an element that already has a parent.
                    if ((uie as FrameworkElement).Parent is Panel pp)
                    {
                        pp.Children.Remove(uie);
                    }


                    cv.Children.Add(uie);

                }
            }

        }
    }

}
