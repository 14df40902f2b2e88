/*
 * Builds a scrollable grid of child views from one layout item. The constructor wraps a Grid in a
 * ScrollViewer, sizes and places itself from the item, then calls load_view_dynamic. That method
 * reads ';'-separated settings and flags from ext_2, works out margins, columns, rows and item
 * height, and puts each child's view in a grid cell. The same pass records each child's row and
 * the grid's column and row counts, which ScrollToItem later turns into a target offset. Scrolling
 * animates the content's composition Translation.Y, not the ScrollViewer offset, and
 * targetOffsetOld carries each item scroll's end point into the next.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment;
using UIElement = Windows.UI.Xaml.UIElement;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// A Grid whose only child is the ScrollViewer sv; all item views live in panel_content inside
    /// it, so layout code sizes panel_content and scrolling code moves it.
    /// </summary>
    class UC_BG_List_Uwp : Windows.UI.Xaml.Controls.Grid
    {
        /// <summary>
        /// Layout item being shown; replaced when load_view_dynamic receives a non-null item, and
        /// read for ext_2 flags, size and children on every reload.
        /// </summary>
        private uiitem_base curr_uiitem = null;
        private ScrollViewer sv = null;
        private Windows.UI.Xaml.Controls.Grid panel_content = null;
        private bool loadFirst = true;
        /// <summary>
        /// Column and row counts last given to set_col_row; the placement loop uses curr_count_col
        /// and do_ScrollToItem divides content height by curr_count_row, so both must match
        /// panel_content's definitions.
        /// </summary>
        int curr_count_col = 1;
        int curr_count_row = 1;
        /// <summary>
        /// Maps each child's uicode to its 1-based grid row; entries are overwritten per code on
        /// each reload and never removed, so a code from an earlier child list stays until reused,
        /// and duplicate codes keep the last child's row.
        /// </summary>
        Dictionary<string, int> uicde_rowno_dict = new Dictionary<string, int>();

        public UC_BG_List_Uwp(uiitem_base item)
        {
            try
            {

                // The extension hook may return a different item, so the returned one is what gets
                // stored and used below.
                item = ItemExtHelper.Ext_Before_EleCreate_UC_BG_List_Uwp(item);
                curr_uiitem = item;

                // Horizontal scrolling is off; vertical scrolling is on with a hidden bar, until
                // the ext_2 flags below change the bar visibility.
                sv = new ScrollViewer()
                {
                    Width = item.width,
                    Height = item.height,
                    Tag = item,
                    VerticalScrollMode = Windows.UI.Xaml.Controls.ScrollMode.Enabled,
                    VerticalScrollBarVisibility = Windows.UI.Xaml.Controls.ScrollBarVisibility.Hidden,
                    HorizontalScrollMode = Windows.UI.Xaml.Controls.ScrollMode.Disabled,
                };

                this.Children.Add(sv);
                panel_content = new Windows.UI.Xaml.Controls.Grid()
                {
                    Width = item.width,
                    Height = item.height,
                    Tag = item,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                };



                ///按比例伸展开来
                {
                    sv.Content = panel_content;
                    uiitem_base item_1 = item;
                    // Both dimensions are multiplied by scale_x; the inner ScrollViewer keeps the
                    // unscaled width and height set above.
                    this.Width = curr_uiitem.width * curr_uiitem.scale_x;
                    this.Height = curr_uiitem.height * curr_uiitem.scale_x;
                    // Canvas.SetLeft and SetTop only take effect when this control is placed in a
                    // Canvas.
                    Canvas.SetLeft(this, curr_uiitem.left);
                    Canvas.SetTop(this, curr_uiitem.top);

                    // Layout runs after sv.Content and this.Width/Height are set, because
                    // load_view_dynamic reads this.Width and this.Height to size panel_content.
                    load_view_dynamic();

                    // ext_2 is matched by substring and the checks run in sequence, so later ones
                    // win: "disable-scroll" disables both bars, then "scroll-v", "scroll-h" or
                    // "scroll-hidden" set bars back to Hidden; "scroll-hidden" also contains
                    // "scroll-h", so it sets the horizontal bar twice.
                    if (!StaticTool.ValStr(item_1.ext_2).Contains("disable-scroll"))
                    {

                    }
                    else
                    {
                        ///禁用掉滚动
                        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                        sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
                    }

                    if (StaticTool.ValStr(item_1.ext_2).Contains("scroll-v"))
                    {
                        sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }
                    if (StaticTool.ValStr(item_1.ext_2).Contains("scroll-h"))
                    {
                        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }

                    if (StaticTool.ValStr(item_1.ext_2).Contains("scroll-hidden"))
                    {
                        sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                        sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
                    }

                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Parses a margin token "key:v" from the ext_2 tokens: one value sets all four sides, two
        /// set left/right then top/bottom, four set left, top, right, bottom; a missing key or
        /// three values leave every side at valDefault. E.g. "item-margin:10,5" gives
        /// Thickness(10,5,10,5). Any exception yields a zero Thickness rather than the default.
        /// </summary>
        private Thickness get_thickness(string[] vallst, string key, double valDefault = 0)
        {
            try
            {
                double left = valDefault;
                double right = valDefault;
                double top = valDefault;
                double bottom = valDefault;


                // The first token starting with the key wins; because the key includes its colon,
                // "item-margin:" does not match the "item-margin-add-col-0:" tokens.
                var find = vallst.FirstOrDefault(a => a.StartsWith(key));
                if (!string.IsNullOrWhiteSpace(find))
                {
                    //设置格式 12 12,10 10,10,10
                    var vals = find.Replace(key, "");
                    var vallst_1 = vals.Split(',');
                    if (vallst_1.Length <= 2)
                    {
                        left = StaticTool.ValInt(vallst_1[0]);
                        right = StaticTool.ValInt(vallst_1[0]);
                        top = StaticTool.ValInt(vallst_1[0]);
                        bottom = StaticTool.ValInt(vallst_1[0]);

                        if (vallst_1.Length > 1)
                        {
                            top = StaticTool.ValInt(vallst_1[1]);
                            bottom = StaticTool.ValInt(vallst_1[1]);
                        }
                    }
                    else if (vallst_1.Length == 4)
                    {
                        left = StaticTool.ValInt(vallst_1[0]);
                        top = StaticTool.ValInt(vallst_1[1]);
                        right = StaticTool.ValInt(vallst_1[2]);
                        bottom = StaticTool.ValInt(vallst_1[3]);
                    }
                }

                Thickness tn = new Thickness(left, top, right, bottom);
                return tn;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return new Thickness();
            }
        }

        /// <summary>
        /// Rebuilds panel_content from curr_uiitem.ele_childs: it derives sizes from ext_2 settings
        /// and the first child, redefines the grid, then creates and places each child view and
        /// records its row. Any exception is logged and leaves whatever was already placed.
        /// </summary>
        internal void load_view_dynamic(uiitem_base uitem = null)
        {
            try
            {
                if (uitem != null) curr_uiitem = uitem;

                // A null child list is replaced with an empty one on the item itself, so the
                // branch below clears the panel and stops before any sizing.
                if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();

                var items = curr_uiitem.ele_childs;
                if (items == null || items.Count == 0)
                {
                    panel_content.Children.Clear();
                    return;
                }



                // ext_2 holds ';'-separated tokens; keyed settings are "name:value", while flags
                // such as "disable-scroll" are matched as substrings of the whole string.
                var vallst = StaticTool.ValStr(curr_uiitem.ext_2);
                var valtogs = vallst.Split(';');


                ///每个元素的外补白
                var item_margin = get_thickness(valtogs, "item-margin:", 20);
                var item_margin_add_col_0 = get_thickness(valtogs, "item-margin-add-col-0:", 0);
                var item_margin_add_col_1 = get_thickness(valtogs, "item-margin-add-col-1:", 0);
                var item_margin_add_col_2 = get_thickness(valtogs, "item-margin-add-col-2:", 0);
                var item_margin_add_col_3 = get_thickness(valtogs, "item-margin-add-col-3:", 0);

                double inner = get_set_val(valtogs, "item-content-inner:");
                // Items per row defaults to 3 and drives column width, row count and the column
                // flags; content-margin-bottom defaults to 100.
                double count_per_row = get_set_val(valtogs, "item-count-per-row:", 3);
                //外边距
                double content_margin_left = get_set_val(valtogs, "content-margin-left:");
                double content_margin_top = get_set_val(valtogs, "content-margin-top:");
                double content_margin_right = get_set_val(valtogs, "content-margin-right:");
                double content_margin_bottom = get_set_val(valtogs, "content-margin-bottom:", 100);


                ///最大宽度
                double col_width_max = (curr_uiitem.width - content_margin_right - content_margin_left)
                    / count_per_row - item_margin.Left - item_margin.Right - 2;
                //高度比例
                double height_pct = 0.6;

                double content_height = get_set_val(valtogs, "viewbox-height:");

                double single_row_offset_v = get_set_val(valtogs, "single-row-offset-v:");//单行时的垂直偏移量

                double row_height_pct = get_set_val(valtogs, "row-height-pct:");

                // Ceiling division: 7 items at 3 per row gives 7/3 = 2, plus 1 for the remainder,
                // so 3 rows.
                int rows = items.Count() / (int)count_per_row + (items.Count % count_per_row > 0 ? 1 : 0);
                // Height-to-width ratio, first taken from the first child's declared size (1 when
                // either side is 0), then possibly replaced by the real image size and finally by
                // item-size.
                double wh_pct = (items[0].width != 0 && items[0].height != 0)
                    ? items[0].height / (double)items[0].width : 1;

                uiitem_base item = null;
                // When the first child has children of its own, its first inner child supplies the
                // file whose image size is measured.
                if (items[0].ele_childs != null && items[0].ele_childs.Any())
                    item = items[0].ele_childs[0];
                else
                    item = items[0];

                if (item != null)
                {
                    var pathName = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(item.file_path));

                    ///自动计算比例参数。

                    if (File.Exists(pathName) && !StaticTool.ValStr(pathName).ToLower().EndsWith(".mp4"))
                    {
                        var img1 = global::System.Drawing.Image.FromFile(pathName);
                        var size = img1.Size;
                        img1.Dispose();

                        wh_pct = size.Height / (double)size.Width;
                    }
                }




                Size size_item_sp = new Size();
                // "item-size:w,h" overrides the ratio and is also written into every child's width
                // and height below; with other than two values it is ignored.
                if (valtogs.Any(a => a.StartsWith("item-size:")))
                {
                    var size_str = valtogs.First(a => a.StartsWith("item-size:"))
                        .Replace("item-size:", string.Empty)
                        .Split(',')
                        ;
                    if (size_str.Length == 2)
                    {
                        size_item_sp = new Size(StaticTool.ValInt(size_str[0]),
                            StaticTool.ValInt(size_str[1]));
                        wh_pct = size_item_sp.Height / (double)size_item_sp.Width;
                    }
                }

                // With the 318 width and 0.75 ratio, each row is 238.5 high unless viewbox-height
                // sets a fixed height.
                var item_height = col_width_max * wh_pct;

                if (content_height > 0) item_height = content_height;

                // Total height: 3 rows of 238.5 plus 2 gaps of top+bottom margin 40 gives 795.5,
                // then 50 more unless "disable-mask" is present.
                double count_rows_height = (rows * item_height) + ((rows - 1) * (item_margin.Top + item_margin.Bottom));

                if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
                    count_rows_height += 50;//这下面要预留位置给到底部菜单显示

                // With scrolling, panel_content is as tall as all rows so the ScrollViewer has
                // something to scroll; with "disable-scroll" the height is reset just below to
                // this control's height minus the top and bottom content margins.
                if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
                    panel_content.Height = count_rows_height;
                else
                    panel_content.Height = curr_uiitem.height;

                panel_content.Width = this.Width - content_margin_left - content_margin_right;

                if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
                    panel_content.Height = this.Height - content_margin_top - content_margin_bottom;

                panel_content.Margin = new Thickness(content_margin_left, content_margin_top, content_margin_right,
                    content_margin_bottom);

                // ver-align defaults to Stretch when the token is absent or unrecognised.
                panel_content.VerticalAlignment = get_v_align(valtogs, "ver-align:");
                panel_content.HorizontalAlignment = HorizontalAlignment.Center;

                var item_ver_alig = get_v_align(valtogs, "item-ver-align:");


                // With height_pct 0.6, rows*0.6 is at most 1 only for 0 or 1 row, so
                // single-row-offset-v is added to the top margin only when everything fits in one
                // row.
                double count_item_pge = rows * height_pct;
                if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
                {
                    ///显示行数
                    if (count_item_pge <= 1 || rows == 1)
                    {
                        var margin = panel_content.Margin;
                        margin.Top += single_row_offset_v;
                        panel_content.Margin = margin;
                    }
                }

                // Old children are cleared before the grid is redefined, so the Children.Count
                // arithmetic in the loop starts from zero.
                panel_content.Children.Clear();

                set_col_row(
                    StaticTool.ValInt(count_per_row),
                    StaticTool.ValInt(rows));


                ///这只能是图加载一个的时候有效
                if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("single-one-center"))
                {
                    if (items.Count == 1)
                    {
                        set_col_row(
                            StaticTool.ValInt(1),
                            StaticTool.ValInt(1));
                    }
                    else if (items.Count == 2)
                    {
                        rows = 2;
                        set_col_row(
                            StaticTool.ValInt(1),
                            StaticTool.ValInt(rows));

                        count_rows_height = (rows * item_height) + ((rows - 1) * (item_margin.Top + item_margin.Bottom)) + 50;
                        panel_content.Height = count_rows_height;
                    }
                }

                // 1-based item counter used to pick which per-column margin extra applies.
                int co = 0;

                foreach (var it in items)
                {
                    co++;
                    bool is_col = false;
                    bool is_col_1 = false;
                    bool is_col_2 = false;
                    bool is_col_3 = false;

                    // Column flags use co modulo count_per_row: with 3 per row, items 1, 4, 7 are
                    // column 0, items 2 and 5 column 1, items 3 and 6 column 2. Above 4 per row no
                    // flag is set and only the base margin applies.
                    if (count_per_row == 1)
                    {
                        is_col = true;
                    }
                    else if (count_per_row == 2)
                    {
                        is_col = (co) % count_per_row == 1;
                        is_col_1 = (co) % count_per_row == 0;
                    }
                    else if (count_per_row == 3)
                    {
                        is_col = (co) % count_per_row == 1;
                        is_col_1 = (co) % count_per_row == 2;
                        is_col_2 = (co) % count_per_row == 0;
                    }
                    else if (count_per_row == 4)
                    {
                        is_col = (co) % count_per_row == 1;
                        is_col_1 = (co) % count_per_row == 2;
                        is_col_2 = (co) % count_per_row == 3;
                        is_col_3 = (co) % count_per_row == 0;
                    }


                    if (size_item_sp.Width > 0)
                    {
                        it.width = size_item_sp.Width;
                        it.width_init = size_item_sp.Width;
                    }
                    if (size_item_sp.Height > 0)
                    {
                        it.height = size_item_sp.Height;
                        it.height_init = size_item_sp.Height;
                    }

                    // Views that are not FrameworkElements are skipped; co has still advanced, but
                    // grid placement uses Children.Count, so the next view takes the free cell.
                    var uic = UI_INST_Uwp.Get_View(it);

                    var uif = uic as Windows.UI.Xaml.FrameworkElement;
                    if (uif == null)
                    {
                        continue;
                    }

                    uif.VerticalAlignment = item_ver_alig;


                    var item_margin_self = new Thickness(item_margin.Left, item_margin.Top, item_margin.Right,
                        item_margin.Bottom);



                    if (is_col)
                    {
                        item_margin_self.Left += item_margin_add_col_0.Left;
                        item_margin_self.Top += item_margin_add_col_0.Top;
                        item_margin_self.Right += item_margin_add_col_0.Right;
                        item_margin_self.Bottom += item_margin_add_col_0.Bottom;
                    }

                    if (is_col_1)
                    {
                        item_margin_self.Left += item_margin_add_col_1.Left;
                        item_margin_self.Top += item_margin_add_col_1.Top;
                        item_margin_self.Right += item_margin_add_col_1.Right;
                        item_margin_self.Bottom += item_margin_add_col_1.Bottom;
                    }
                    if (is_col_2)
                    {
                        item_margin_self.Left += item_margin_add_col_2.Left;
                        item_margin_self.Top += item_margin_add_col_2.Top;
                        item_margin_self.Right += item_margin_add_col_2.Right;
                        item_margin_self.Bottom += item_margin_add_col_2.Bottom;
                    }
                    if (is_col_3)
                    {
                        item_margin_self.Left += item_margin_add_col_3.Left;
                        item_margin_self.Top += item_margin_add_col_3.Top;
                        item_margin_self.Right += item_margin_add_col_3.Right;
                        item_margin_self.Bottom += item_margin_add_col_3.Bottom;
                    }



                    uif.Margin = item_margin_self;

                    // A view already hosted in another Panel is removed from it first, because a
                    // XAML element can have only one parent.
                    var fe_parent = uif.Parent as Windows.UI.Xaml.Controls.Panel;
                    if (fe_parent != null)
                        fe_parent.Children.Remove(uif);

                    Windows.UI.Xaml.FrameworkElement placed = uif;
                    // With "use-viewbox" each view is wrapped in a Viewbox of viewbox-height, and
                    // the Viewbox is the element given a grid cell.
                    if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("use-viewbox"))
                    {
                        var vb = new Viewbox()
                        {
                            Height = content_height,
                        };
                        var vb_1 = vb;
                        vb_1.Child = uif;
                        panel_content.Children.Add(vb_1);
                        placed = vb_1;
                    }
                    else
                    {
                        panel_content.Children.Add(uif);
                    }

                    // Row and column come from how many children the panel now holds: the 5th
                    // child with 3 columns gets row_no 5/3 + 1 = 2, column (5-1)%3 = 1 and grid
                    // row 1.
                    var row_no = panel_content.Children.Count / curr_count_col +
                        (panel_content.Children.Count % curr_count_col > 0 ? 1 : 0);

                    // Row numbers are stored 1-based for do_ScrollToItem_col1 and col2, which
                    // treat row 1 as the top.
                    uicde_rowno_dict[it.uicode] = row_no;

                    Grid.SetColumn(placed, (panel_content.Children.Count - 1) % curr_count_col);
                    Grid.SetRow(placed, row_no - 1);

                }


            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        /// <summary>
        /// Replaces all column and row definitions with equal star-sized ones, so every cell gets
        /// the same share of panel_content, and stores the counts used for placement and scrolling.
        /// </summary>
        private void set_col_row(int Columns, int Rows)
        {
            try
            {
                curr_count_col = Columns;
                curr_count_row = Rows;

                this.panel_content.ColumnDefinitions.Clear();
                this.panel_content.RowDefinitions.Clear();
                for (int i = 0; i < Columns; i++)
                {
                    this.panel_content.ColumnDefinitions.Add(new ColumnDefinition()
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    });
                }

                for (int i = 0; i < Rows; i++)
                {
                    this.panel_content.RowDefinitions.Add(new RowDefinition()
                    {
                        Height = new GridLength(1, GridUnitType.Star)
                    });
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Case-insensitive match of the text after keyStart against top, bottom, center or
        /// stretch; anything else, or a missing token, gives Stretch.
        /// </summary>
        private VerticalAlignment get_v_align(string[] vallst, string keyStart)
        {
            var find = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            var align = VerticalAlignment.Stretch;

            if (!string.IsNullOrWhiteSpace(find))
            {
                var pos = find.Replace(keyStart, "").ToLower();
                if (pos.ToLower() == "top")
                    align = VerticalAlignment.Top;
                else if (pos.ToLower() == "bottom")
                    align = VerticalAlignment.Bottom;
                else if (pos.ToLower() == "center")
                    align = VerticalAlignment.Center;
                else if (pos.ToLower() == "stretch")
                    align = VerticalAlignment.Stretch;
            }
            return align;
        }

        /// <summary>
        /// Returns the text after keyStart parsed by StaticTool.ValDb, or valDefault widened to
        /// double when no token starts with keyStart.
        /// </summary>
        private double get_set_val(string[] vallst, string keyStart, int valDefault = 0)
        {
            var ret = valDefault;
            var find = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            if (!string.IsNullOrWhiteSpace(find))
            {
                return StaticTool.ValDb(find.Replace(keyStart, ""));
            }
            return ret;
        }

        /// <summary>
        /// Animates the content translation from 0 to 0 rather than from targetOffsetOld, which
        /// leaves targetOffsetOld at 0 for the next item scroll. It then re-enables vertical
        /// scrolling that ScrollToPosition turned off and asks StaticTool.do_ui to set the
        /// ScrollViewer offset to 0.
        /// </summary>
        internal void ScrollToTop()
        {
            //滚动到顶部 

            this.ScrollToPosition(0, 0);


            this.sv.VerticalScrollMode = ScrollMode.Enabled;
            this.sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

            StaticTool.do_ui(this, () =>
            {
                sv.ScrollToVerticalOffset(0);   
            }, 200, 20, 2000);
        }

        /// <summary>
        /// Chooses by curr_count_col; both branches compute the target the same way from the row
        /// map.
        /// </summary>
        internal void ScrollToItem(string item_code)
        {
            if (curr_count_col == 1)
                do_ScrollToItem_col1(item_code);
            else
                do_ScrollToItem_col2(item_code);
        }


        /// <summary>
        /// Ignores blank or unknown codes; the position is computed inside StaticTool.begin_do_ui,
        /// where it reads the ScrollViewer's current sizes.
        /// </summary>
        internal void do_ScrollToItem_col1(string item_code)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(item_code)) return;
                if (!uicde_rowno_dict.ContainsKey(item_code)) return;


                var rowno = uicde_rowno_dict[item_code];


                StaticTool.begin_do_ui(sv, () =>
                {
                    // Nothing is scrolled when the content fits the viewport.
                    if (sv.ScrollableHeight == 0) return;

                    double pos = 0;
                    if (rowno != 1)
                    {
                        // Total content height divided by curr_count_row gives one row's height,
                        // and the target puts that row's bottom at the viewport bottom. E.g.
                        // ScrollableHeight 1400, ActualHeight 600, 4 rows: offset 500, row 3 gives
                        // 1500 - 600 = 900; row 1 or any negative result gives 0.
                        var scrollheight = (sv.ScrollableHeight + sv.ActualHeight);

                        double offset = scrollheight / curr_count_row;
                        pos = Math.Max(0, (rowno * offset) - sv.ActualHeight);
                    }


                    // The animation starts at targetOffsetOld, the translation the previous call
                    // ended on.
                    this.ScrollToPosition(targetOffsetOld, pos);
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same steps as do_ScrollToItem_col1, used when the grid has more than one column; only
        /// the row, not the column, decides the offset.
        /// </summary>
        internal void do_ScrollToItem_col2(string item_code)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(item_code)) return;
                if (!uicde_rowno_dict.ContainsKey(item_code)) return;
                var rowno = uicde_rowno_dict[item_code];

                StaticTool.begin_do_ui(sv, () =>
                {
                    if (sv.ScrollableHeight == 0) return;

                    double pos = 0;
                    if (rowno != 1)
                    {
                        var scrollheight = (sv.ScrollableHeight + sv.ActualHeight);
                        double offset = scrollheight / curr_count_row;

                        pos = Math.Max(0, (rowno * offset) - sv.ActualHeight);
                    }


                    this.ScrollToPosition(targetOffsetOld, pos);
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }



        /// <summary>
        /// Translation.Y the last scroll animation ended on (negative when scrolled down), used as
        /// the start of the next item scroll.
        /// </summary>
        float targetOffsetOld = 0;
        /// <summary>
        /// Moves the content by animating the composition Translation.Y of sv.Content from
        /// targetFrom to -targetOffset over 0.5 s with an ease-out curve; the ScrollViewer's
        /// VerticalOffset itself is not changed.
        /// </summary>
        private void ScrollToPosition(double targetFrom, double targetOffset)
        {
            try
            {
                var sv_pos = this.sv.VerticalOffset;

                // Get the UIElement representing the scrollable content
                var scrollableContent = this.sv.Content as UIElement;
                if (scrollableContent == null) return;

                // Translation must be enabled on the element before the "Translation.Y" property
                // can be animated on its visual.
                ElementCompositionPreview.SetIsTranslationEnabled(scrollableContent, true);

                var scrollableVisual = ElementCompositionPreview.GetElementVisual(scrollableContent);
                var compositor = scrollableVisual.Compositor;

                // Vertical scroll mode is turned off so user scrolling does not mix with the
                // translation; ScrollToTop turns it back on.
                sv.VerticalScrollMode = ScrollMode.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;

                // Animate the composition visual vertically across the desired distance
                var scrollanimation = compositor.CreateScalarKeyFrameAnimation();
                scrollanimation.Duration = TimeSpan.FromSeconds(0.5);

                // Create an easing function using normalized time to create 'ease-out'.
                var easingFunc = compositor.CreateCubicBezierEasingFunction(
                                    new System.Numerics.Vector2(0.22F, 0.61F),
                                    new System.Numerics.Vector2(0.36F, 1.0F));

                scrollanimation.InsertKeyFrame(0, (float)targetFrom);
                scrollanimation.InsertKeyFrame(1, (float)(-targetOffset), easingFunc);

                // Stored before the animation starts, so a following call begins from this target
                // even while this one is still running.
                targetOffsetOld = (float)(-targetOffset);
                // Start the animation
                scrollableVisual.StartAnimation("Translation.Y", scrollanimation);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        ScalarKeyFrameAnimation animation = null;

    }
}
