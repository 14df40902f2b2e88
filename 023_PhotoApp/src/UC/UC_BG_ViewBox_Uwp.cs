/*
 * Builds a scaled container that draws an item's child elements onto a fixed-size canvas, which a
 * Viewbox then stretches to the container's size. The constructor wraps the Viewbox and canvas,
 * then calls UpdateToItemVal and LoadItems in that order, and those two methods share curr_uiitem
 * and the canvas cv. UpdateToItemVal sets the outer size and canvas position, and can grow the
 * canvas to fit fixed image children. LoadItems rebuilds the canvas contents from ele_childs,
 * moving each child view into the canvas.
 */
using global::Windows.UI.Xaml;
using global::Windows.UI.Xaml.Controls;
using global::Windows.UI.Xaml.Media;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Reflection;

namespace PhotoApp.UC
{
    /// <summary>
    /// Grid whose only direct child is the Viewbox, which in turn holds the canvas cv, so whatever
    /// lands on cv is scaled to the Grid's size.
    /// </summary>
    internal class UC_BG_ViewBox_Uwp : Grid, IReset, ILoadItems
    {
        uiitem_base curr_uiitem = null;
        Viewbox wb = null;
        internal Windows.UI.Xaml.Controls.Canvas cv = null;
        public UC_BG_ViewBox_Uwp(uiitem_base uiitem)
        {
            try
            {
                // The item returned by the pre-create hook replaces the argument and becomes
                // curr_uiitem, so later reads use the hooked item.
                uiitem = uiitem.Ext_Before_EleCreate_UC_BG_ViewBox_Uwp();
                this.curr_uiitem = uiitem;

                // For AI template previews the Viewbox uses Fill and layout rounding, so the
                // canvas may be stretched unevenly to fill the Grid; otherwise Uniform keeps the
                // aspect ratio.
                var is_ai_preview = IsAiTemplatePreview(curr_uiitem);

                base.Children.Add(wb = new Viewbox()
                {
                    HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Stretch,
                    VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment.Stretch,
                    RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5),
                    Stretch = is_ai_preview ? global::Windows.UI.Xaml.Media.Stretch.Fill : global::Windows.UI.Xaml.Media.Stretch.Uniform,
                    UseLayoutRounding = is_ai_preview,
                });

                cv = new Windows.UI.Xaml.Controls.Canvas() { UseLayoutRounding = is_ai_preview };
                this.wb.Child = cv;

                base.UseLayoutRounding = is_ai_preview;
                if (!string.IsNullOrWhiteSpace(uiitem.bg_color))
                {
                    base.Background = uiitem.bg_color.ToBrush_Uwp();
                }
                // cv must exist before this call, because UpdateToItemVal writes cv.Width and
                // cv.Height; sizing runs before the children are loaded.
                this.UpdateToItemVal(this.curr_uiitem);
                this.LoadItems();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        /// <summary>
        /// A null item gives an empty code and false; a code containing the "content-" form of the
        /// marker is excluded even though it also contains the shorter marker.
        /// </summary>
        static bool IsAiTemplatePreview(uiitem_base uiitem)
        {
            var uicode = uiitem == null ? string.Empty : uiitem.uicode.ValStr();
            return uicode.Contains("tmplt-32-ai-1-") && !uicode.Contains("content-tmplt-32-ai-1-");
        }

        private void UC_BG_ViewBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }


        /// <summary>
        /// A non-uiitem_base argument, null included, keeps the current item; a uiitem_base
        /// argument replaces curr_uiitem before any size is read.
        /// </summary>
        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                if (p_uiitem is not uiitem_base uiitem2)
                {
                    uiitem2 = this.curr_uiitem;
                }
                else
                    this.curr_uiitem = uiitem2;

                // The outer size is the design size times scale_x on both axes, while the canvas
                // keeps the unscaled design size so the Viewbox does the scaling.
                this.Width = this.curr_uiitem.width * (this.curr_uiitem.scale_x);
                this.Height = this.curr_uiitem.height * (this.curr_uiitem.scale_x);

                this.cv.Width = this.curr_uiitem.width;
                this.cv.Height = this.curr_uiitem.height;

                Canvas.SetLeft(this, this.curr_uiitem.left);
                Canvas.SetTop(this, this.curr_uiitem.top);

                // Only when re_sum_size is set and there are children is the canvas resized to the
                // bounds of children that can't move, rotate or scale and are image layers.
                if (this.curr_uiitem.ele_childs != null && this.curr_uiitem.ele_childs.Any() && this.curr_uiitem.re_sum_size)
                {
                    try
                    {

                        List<uiitem_base> items2 = this.curr_uiitem.ele_childs.Where(a => a.can_move == false && a.can_rotate == false && a.can_scale == false).ToList();
                        if (items2.Any())
                        {
                            List<uiitem_base> items = items2.Where(a => a.layer_type == layertype.Img).ToList();
                            if (items.Any())
                            {
                                // Width is the farthest right edge plus the smallest left, so the
                                // left margin repeats on the right: lefts 10 and 20 with sizes 100
                                // and 200 give right 220, width 230.
                                var it_left = items.Min(a => a.left);
                                var it_right = items.Max(a => a.left + UI_INST.GetResumSize(a).Width);
                                var it_width = (it_right);
                                it_width += it_left;

                                var it_top = items.Min(a => a.top);
                                var it_bottom = items.Max(a => a.top + UI_INST.GetResumSize(a).Height);
                                var it_height = (it_bottom);
                                it_height += it_top;

                                this.cv.Width = it_width;
                                this.cv.Height = it_height;
                            }
                        }
                    }
                    catch (Exception ex9)
                    {
                        Loger.error(ex9);
                    }




                }

            }
            catch (Exception ex0)
            {
                Loger.error(ex0);
            }
        }
        /// <summary>
        /// Clears the canvas and re-adds one view per child; an empty or missing child list just
        /// leaves the canvas empty.
        /// </summary>
        public void LoadItems()
        {
            try
            {
                // A missing child list is replaced with an empty list on the item itself, so later
                // readers see a non-null list.
                if (this.curr_uiitem.ele_childs == null) this.curr_uiitem.ele_childs = new List<uiitem_base>();
                var items = curr_uiitem.ele_childs;
                if (items == null || items.Count == 0)
                {
                    this.cv.Children.Clear();
                    return;
                }


                this.cv.Children.Clear();
                foreach (var item in items)
                {

                    UIElement icv = UI_INST_Uwp.Refresh_View(item);
                    if (icv == null) continue;


                    // A XAML element can have only one parent, so a view still held by another
                    // Panel is detached before it is added here.
                    Panel p = (icv as FrameworkElement).Parent as Panel;
                    if (p != null) p.Children.Remove(icv);
                    this.cv.Children.Add(icv);
                }



            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
