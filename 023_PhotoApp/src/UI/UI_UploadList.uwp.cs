/*
 * Builds a control that wraps each child item in a framed tile and later arranges up to four of
 * those tiles in fixed grid layouts. The constructor turns each child description into a view and
 * layers it over three collapsed background images inside an inner Grid. It wraps that Grid in a
 * Viewbox, adds the Viewbox as a direct child of this control, and records the parts in a
 * dictionary keyed by the Viewbox. LoadItems must run afterwards: it shows the first requested
 * tiles and collapses the rest, then rebuilds this control's rows and columns from the
 * screen-orientation flag and the template's aspect. It then gives each visible tile a cell,
 * alignment and margins, sizes every part to the template, and reveals the one background that
 * matches the template's shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UI
{
    /// <summary>
    /// Acts as a grid, since its own RowDefinitions, ColumnDefinitions and Children are used below,
    /// whose children are the tile Viewboxes in the order of the processed item's ele_childs.
    /// </summary>
    public class UC_UploadList : PhotoApp.Interface.BaseEle
    {
        /// <summary>
        /// The base constructor receives the item as passed, while everything below uses the
        /// version returned by the extension call on the first line of the try block.
        /// </summary>
        public UC_UploadList(uiitem_base uitem) : base(uitem)
        {
            try
            {
                // Reassigning the parameter means the width, height and child list read below come
                // from the returned item, not from the one handed to the base constructor.
                uitem = uitem.Ext_Before_EleCreate_UC_StyleList_Uwp();
                Width = uitem.width;
                Height = uitem.height;

                // A null child list leaves the control with no tiles, so a later LoadItems call
                // collapses nothing and places nothing.
                if (uitem.ele_childs != null)
                {
                    foreach (var cc in uitem.ele_childs)
                    {
                        // The "as" cast yields null when the view is not a FrameworkElement; any
                        // exception raised while building a tile is caught and logged below, and
                        // tiles finished before it stay in place.
                        FrameworkElement gg = UI_INST_Uwp.Get_View(cc) as FrameworkElement;

                        // Starts 20 units larger than the child in each dimension, for example a
                        // 200x100 child gives a 220x120 grid; LoadItems later overwrites both
                        // sizes with the template size.
                        Grid grid1 = new Grid();
                        grid1.Width = (cc.width) + 20;
                        grid1.Height = cc.height + 20;

                        // The three backgrounds are for wide, tall and square templates, all
                        // collapsed until LoadItems makes exactly one visible; they are added
                        // before the view so they render beneath it.
                        Image img_bg_h = new Image
                        {
                            Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp(@"solu_assets\common\bg-h.png"),
                            Stretch = Stretch.Fill,
                            Visibility = Visibility.Collapsed
                        };
                        grid1.Children.Add(img_bg_h);

                        // Background used when the template is taller than it is wide.
                        Image img_bg_v = new Image
                        {
                            Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp(@"solu_assets\common\bg-v.png"),
                            Stretch = Stretch.Fill,
                            Visibility = Visibility.Collapsed
                        };
                        grid1.Children.Add(img_bg_v);

                        // Background used when the template's width equals its height.
                        Image img_bg_hv = new Image
                        {
                            Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp(@"solu_assets\common\bg-hv.png"),
                            Stretch = Stretch.Fill,
                            Visibility = Visibility.Collapsed
                        };
                        grid1.Children.Add(img_bg_hv);

                        // Added last, so the view draws on top of all three backgrounds in the
                        // same grid cell.
                        grid1.Children.Add(gg);

                        // The Viewbox scales the fixed-size inner grid to whatever space its cell
                        // gives it, so the tile can shrink or grow without changing the grid's own
                        // width and height.
                        Viewbox vb = new Viewbox();
                        vb.Child = grid1;
                        // Keeps creation order; LoadItems takes visible tiles from the front of
                        // this list, so the first children are the ones shown.
                        img_fe_lst.Add(vb);
                        // The Viewbox, not the inner grid, becomes this control's child, so the
                        // Grid.SetRow/SetColumn calls in LoadItems are applied to it.
                        this.Children.Add(vb);

                        // Registers the tile's parts under its new Viewbox; LoadItems looks them
                        // up with that same Viewbox to resize them.
                        vb_bginfo[vb] = new FeBgInfo()
                        {
                            fe = gg,
                            bg_h = img_bg_h,
                            bg_v = img_bg_v,
                            bg_hv = img_bg_hv,
                            grid = grid1
                        };
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so construction still completes with
                // whatever tiles were built before the error.
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Maps each tile's outer Viewbox to its inner grid, view and backgrounds, letting
        /// LoadItems reach those parts directly instead of walking the visual tree.
        /// </summary>
        Dictionary<Viewbox, FeBgInfo> vb_bginfo = new Dictionary<Viewbox, FeBgInfo>();

        /// <summary>
        /// Tiles in child order; typed as FrameworkElement, but every entry added is a Viewbox,
        /// which LoadItems relies on when it casts back for the dictionary lookup.
        /// </summary>
        List<FrameworkElement> img_fe_lst = new List<FrameworkElement>();


        /// <summary>
        /// Shows at most four tiles sized to template_wd x template_ht. Layout depends on
        /// showCount, the platform orientation flag and whether the template is wide or square
        /// (is_Row). It can be called repeatedly because it clears the row and column definitions
        /// and resets each visible tile's cell, alignment and margin.
        /// </summary>
        public void LoadItems(int showCount, int template_wd, int template_ht)
        {
            // Caps the request at four, e.g. 7 becomes 4; zero or a negative count leaves the
            // taken list empty, so every tile is collapsed and the placement loop does not run.
            showCount = Math.Min(4, showCount);
            // If fewer tiles exist than requested, the list is shorter: the layout is still chosen
            // by showCount, while the loop and the alignment cases use the real count. For
            // example, showCount 4 with three tiles in portrait fills cells (0,0), (1,0) and (0,1)
            // of a 2x2 grid and aligns them as a three-tile layout.
            List<FrameworkElement> show_ele_lst = img_fe_lst.Take(showCount).ToList();

            {

                // Visibility is reset on every call, so tiles hidden by an earlier smaller count
                // reappear.
                foreach (var v in show_ele_lst)
                {
                    v.Visibility = Visibility.Visible;
                }

                // Tiles beyond the count are collapsed; they keep their old cell settings but take
                // no space.
                foreach (var v in img_fe_lst.Except(show_ele_lst))
                {
                    v.Visibility = Visibility.Collapsed;
                }

                // Clearing both collections lets a new call switch layouts; branches that add no
                // definitions, such as a single tile, leave the grid with its one implicit cell
                // spanning the whole control.
                this.ColumnDefinitions.Clear();
                this.RowDefinitions.Clear();


                // True for wide or square templates, e.g. 300x200 or 200x200, and false for tall
                // ones such as 200x300; square templates therefore follow the wide layouts even
                // though they get their own background later.
                bool is_Row = template_wd >= template_ht;
                // One slot per tile, consumed in tile order by index in the loop below; for counts
                // one to four every branch adds exactly showCount entries.
                List<ColRowShowInfo> col_row_show_lst = new List<ColRowShowInfo>();
                // A false flag selects the portrait layouts, as the Chinese comment marks; the
                // else branch holds the landscape ones.
                if (!GlobalInfo.plat_is_screen_hor) //竖版
                {
                    #region 竖版

                    // A single tile occupies the implicit single cell and stretches over the whole
                    // control.
                    if (showCount == 1)
                    {
                        col_row_show_lst.Add(new ColRowShowInfo()
                        {
                            col = 0,
                            row = 0,
                            colSpan = 1,
                            rowSpan = 1
                        });
                    }
                    else if (showCount == 2)
                    {
                        // Wide or square templates are stacked in two equal star rows; tall ones
                        // go side by side in two equal columns in the else branch.
                        if (is_Row)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        }
                        else
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        }
                    }
                    else if (showCount == 3 || showCount == 4)
                    {
                        // Three and four tiles share the same 2x2 equal grid whatever the
                        // template's shape; only the slot list differs.
                        this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                        this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });

                        this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        if (showCount == 3)
                        {
                            // With three tiles, the first spans both columns of the top row and
                            // the other two split the bottom row; this is the only slot in the
                            // file with a span above one.
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 2,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                        else if (showCount == 4)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                    }
                    #endregion
                }
                else//横版
                {
                    // In landscape, tall templates are laid in a single row of equal columns, one
                    // column per tile up to four.
                    if (!is_Row)
                    {
                        if (showCount == 1)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                        else if (showCount == 2)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        }
                        else if (showCount == 3)
                        {
                            // Three equal columns, one tile in each.
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 2,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                        else if (showCount == 4)
                        {
                            // Four equal columns in one row, filled left to right in tile order.
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });

                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 2,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });

                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 3,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                    }
                    else
                    {
                        // Wide or square templates in landscape use the same single row for up to
                        // three tiles but switch to a 2x2 grid for four.
                        if (showCount == 1)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                        else if (showCount == 2)
                        {
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                        }
                        else if (showCount == 3)
                        {
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 2,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                        else if (showCount == 4)
                        {
                            // Two equal rows and two equal columns, filled row by row: tiles 0 and
                            // 1 on top, 2 and 3 below.
                            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            this.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            this.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });
                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 0,
                                colSpan = 1,
                                rowSpan = 1
                            });

                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 0,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });

                            col_row_show_lst.Add(new ColRowShowInfo()
                            {
                                col = 1,
                                row = 1,
                                colSpan = 1,
                                rowSpan = 1
                            });
                        }
                    }
                }

                // Second pass over the visible tiles: apply the slot, then alignment and margins,
                // then sizes and background.
                for (int k = 0; k < show_ele_lst.Count; k++)
                {
                    // The index is safe because the slot list has at least as many entries as
                    // there are visible tiles.
                    ColRowShowInfo colRow = col_row_show_lst[k];
                    var ele = show_ele_lst[k];
                    ele.Margin = new Thickness(10);

                    Grid.SetColumn(ele, colRow.col);
                    Grid.SetColumnSpan(ele, colRow.colSpan);
                    Grid.SetRow(ele, colRow.row);
                    Grid.SetRowSpan(ele, colRow.rowSpan);
                    // Defaults are stretch in both directions with no margin; the cases below
                    // override them only for two to four tiles, so a single tile keeps filling its
                    // cell.
                    ele.VerticalAlignment = VerticalAlignment.Stretch;
                    ele.HorizontalAlignment = HorizontalAlignment.Stretch;
                    ele.Margin = new Thickness(0, 0, 0, 0);

                    // The per-case alignments push tiles toward the shared inner edges of their
                    // cells, so they meet around the centre with a fixed gap instead of sitting in
                    // the middle of each cell.
                    if (!GlobalInfo.plat_is_screen_hor) //竖版
                    {
                        if (!is_Row)
                        {
                            // Portrait, tall template, two side-by-side tiles: the left one hugs
                            // its right edge with a 20 margin and the right one hugs its left edge
                            // with 20, leaving a 40-unit gap at the column boundary.
                            if (show_ele_lst.Count == 2)
                            {
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 20, 0);
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(20, 0, 0, 0);
                                }
                            }
                            else if (show_ele_lst.Count == 3)
                            {
                                // Tile 0 spans the top row and keeps horizontal stretch; tiles 1
                                // and 2 lean toward the middle with 40 each, giving an 80-unit
                                // horizontal gap.
                                if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 40, 0);
                                }
                                else if (k == 2)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(40, 0, 0, 0);
                                }

                                // Thickness is a struct, so the copy is edited and assigned back;
                                // a direct ele.Margin.Bottom assignment would not compile. This
                                // step adds the vertical gap, so tile 1 ends at (0,20,40,0) and
                                // tile 0 at (0,0,0,20).
                                var mg = ele.Margin;
                                if (k == 0) mg.Bottom = 20;
                                else if (k == 1 || k == 2) mg.Top = 20;
                                ele.Margin = mg;
                            }
                            else if (show_ele_lst.Count == 4)
                            {
                                // Four tiles in 2x2: the left column (0 and 2) hugs the right edge
                                // and the right column (1 and 3) hugs the left, each with 40, for
                                // an 80-unit horizontal gap.
                                if (k == 0 || k == 2)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 40, 0);
                                }
                                else if (k == 1 || k == 3)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(40, 0, 0, 0);
                                }

                                // The top row gets a 20 bottom margin and the bottom row a 20 top
                                // margin, e.g. tile 3 ends at (40,20,0,0), giving a 40-unit
                                // vertical gap.
                                var mg = ele.Margin;
                                if (k == 0 || k == 1) mg.Bottom = 20;
                                else if (k == 2 || k == 3) mg.Top = 20;
                                ele.Margin = mg;
                            }
                        }
                        else
                        {
                            // Portrait with a wide or square template: the two stacked tiles align
                            // to the row boundary, bottom and top, with 20 each, for a 40-unit
                            // vertical gap.
                            if (show_ele_lst.Count == 2)
                            {
                                if (k == 0)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                                    ele.Margin = new Thickness(0, 0, 0, 20);
                                }
                                else if (k == 1)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    ele.Margin = new Thickness(0, 20, 0, 0);
                                }
                            }
                            else if (show_ele_lst.Count == 3)
                            {
                                // The spanning top tile sits on the row boundary; the two bottom
                                // tiles sit under it with a 20 top margin and 20 toward the column
                                // boundary, keeping horizontal stretch.
                                if (k == 0)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom; 
                                    ele.Margin = new Thickness(0, 0, 0, 20);
                                }
                                else if (k == 1 || k == 2)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    if (k == 1) ele.Margin = new Thickness(0, 20, 20, 0);
                                    else ele.Margin = new Thickness(20, 20, 0, 0);
                                }
                            }
                            else if (show_ele_lst.Count == 4)
                            {
                                // Each tile is pushed into the corner nearest the grid centre with
                                // 20 on both inner sides, so the four meet around the centre with
                                // 40-unit gaps both ways.
                                if (k == 0)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 20, 20);
                                }
                                else if (k == 1)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(20, 0, 0, 20);
                                }
                                else if (k == 2)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 20, 20, 0);
                                }
                                else if (k == 3)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(20, 20, 0, 0);
                                }
                            }
                        }
                    }
                    else //横版
                    {
                        // Landscape with a tall template: the tiles share one row, so only
                        // horizontal alignment and margins change.
                        if (!is_Row)
                        {
                            // Same arrangement as the portrait two-column case: 20 on each inner
                            // side, 40 in total between the tiles.
                            if (show_ele_lst.Count == 2)
                            {
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 20, 0);
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(20, 0, 0, 0);
                                }
                            }
                            else if (show_ele_lst.Count == 3)
                            {
                                // In three columns the outer tiles lean toward the middle column
                                // and the middle one is centred; all three get 40 on both sides.
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Center;
                                }
                                else if (k == 2)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                }

                                ele.Margin = new Thickness(40, 0, 40, 0);
                            }
                            else if (show_ele_lst.Count == 4)
                            {
                                // In four columns the first two tiles are right-aligned and the
                                // last two left-aligned, each with 40 on both sides.
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                }
                                else if (k == 2)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                }
                                else if (k == 3)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                }

                                ele.Margin = new Thickness(40, 0, 40, 0);
                            }
                        }
                        else
                        {
                            // Landscape with a wide or square template: two tiles in two columns
                            // hug the column boundary with 40 each, for an 80-unit gap.
                            if (show_ele_lst.Count == 2)
                            {
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 40, 0);
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(40, 0, 0, 0);
                                }
                            }
                            else if (show_ele_lst.Count == 3)
                            {
                                // Three tiles in three columns use the same right/centre/left
                                // pattern as the tall case, but with 20 rather than 40 on each
                                // side.
                                if (k == 0)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                }
                                else if (k == 1)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Center;
                                }
                                else if (k == 2)
                                {
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                }

                                ele.Margin = new Thickness(20, 0, 20, 0);
                            }
                            else if (show_ele_lst.Count == 4)
                            {
                                // Four tiles in 2x2 are pushed into the centre corners with 40
                                // horizontally and 20 vertically, giving 80-unit horizontal and
                                // 40-unit vertical gaps.
                                if (k == 0)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 0, 40, 20);
                                }
                                else if (k == 1)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Bottom;
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(40, 0, 0, 20);
                                }
                                else if (k == 2)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    ele.HorizontalAlignment = HorizontalAlignment.Right;
                                    ele.Margin = new Thickness(0, 20, 40, 0);
                                }
                                else if (k == 3)
                                {
                                    ele.VerticalAlignment = VerticalAlignment.Top;
                                    ele.HorizontalAlignment = HorizontalAlignment.Left;
                                    ele.Margin = new Thickness(40, 20, 0, 0);
                                }
                            }
                        }
                    }

                    // The constructor keys each Viewbox in the dictionary right after adding it to
                    // img_fe_lst, so the lookup finds the tile's parts.
                    FeBgInfo fe_bg_info = vb_bginfo[ele as Viewbox];
                    // Example: a 300x200 template makes the inner grid and all three backgrounds
                    // 300x200 and the view 240x160 (80 percent); the Viewbox then scales that
                    // 300x200 grid into the space its cell allows.
                    fe_bg_info.grid.Width = template_wd;
                    // The view is kept at 80 percent of the template in each dimension, so the
                    // background stays visible around it.
                    fe_bg_info.fe.Width = template_wd * 0.8;
                    fe_bg_info.bg_h.Width = template_wd;
                    fe_bg_info.bg_v.Width = template_wd;
                    fe_bg_info.bg_hv.Width = template_wd;

                    fe_bg_info.grid.Height = template_ht;
                    fe_bg_info.fe.Height = template_ht * 0.8;
                    fe_bg_info.bg_h.Height = template_ht;
                    fe_bg_info.bg_v.Height = template_ht;
                    fe_bg_info.bg_hv.Height = template_ht;

                    // The background is chosen by exact shape, and exactly one of the three is
                    // made visible: wider uses bg_h, equal (e.g. 200x200) uses bg_hv, and taller
                    // uses bg_v.
                    if (template_wd > template_ht)
                    {
                        fe_bg_info.bg_h.Visibility = Visibility.Visible;
                        fe_bg_info.bg_v.Visibility = Visibility.Collapsed;
                        fe_bg_info.bg_hv.Visibility = Visibility.Collapsed;
                    }
                    else if (template_wd == template_ht)
                    {
                        // A square template shows only the square background, although is_Row
                        // treated it as wide when picking the layout.
                        fe_bg_info.bg_h.Visibility = Visibility.Collapsed;
                        fe_bg_info.bg_v.Visibility = Visibility.Collapsed;
                        fe_bg_info.bg_hv.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Taller than wide, e.g. 200x300: only the tall background is shown.
                        fe_bg_info.bg_h.Visibility = Visibility.Collapsed;
                        fe_bg_info.bg_v.Visibility = Visibility.Visible;
                        fe_bg_info.bg_hv.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the parts of one tile, filled by the constructor's object initializer and read by
    /// LoadItems to set sizes and background visibility; grid is the inner container, fe the child
    /// view, and the three images the backgrounds for wide, tall and square templates.
    /// </summary>
    internal class FeBgInfo
    {
        //网格
        public Grid grid;

        //元素
        public FrameworkElement fe;

        //背景
        public Image bg_h;
        /// <summary>
        /// Shown by LoadItems only when template_ht exceeds template_wd.
        /// </summary>
        public Image bg_v;
        /// <summary>
        /// Shown by LoadItems only when template_wd equals template_ht.
        /// </summary>
        public Image bg_hv;
    }


    /// <summary>
    /// One slot in a layout: zero-based column and row plus spans, applied to a tile through
    /// Grid.SetColumn, SetColumnSpan, SetRow and SetRowSpan.
    /// </summary>
    class ColRowShowInfo
{
        /// <summary>
        /// Column and row indices must fall within the definitions LoadItems added for the same
        /// case, e.g. 0 to 3 for the four-column landscape row.
        /// </summary>
        public int col;
        public int row;

        /// <summary>
        /// Spans are 1 everywhere except the first tile of the three-tile portrait layout, which
        /// spans both columns.
        /// </summary>
        public int colSpan;
        public int rowSpan;
    }
}
