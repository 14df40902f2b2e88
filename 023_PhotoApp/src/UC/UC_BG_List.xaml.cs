/*
 * Lays out a grid of child views described by a uiitem_base inside the scroll viewer sv, and
 * scrolls that grid. The constructor sizes the control and places it on its Canvas, calls
 * load_view_dynamic, and then sets scrollbar visibility from flags in ext_2. load_view_dynamic
 * reads ';'-separated 'key:value' settings through get_thickness, get_set_val and get_v_align. It
 * then sizes panel_content, sets the mask stop offsets, builds each child through UI_INST.Get_View
 * and records the row each child landed in. ScrollToItem uses those rows to animate sv, and the
 * optional mouse handlers turn press-drag-release on sv into scrolling, passing short clicks on as
 * taps.
 */
using Lib.Trans;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Grid = System.Windows.Controls.Grid;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using Point = System.Windows.Point;

namespace PhotoApp.UC
{
    public partial class UC_BG_List : Grid
    {
        /// <summary>
        /// The item whose size, position, ext_2 settings and ele_childs drive the whole control;
        /// load_view_dynamic can replace it.
        /// </summary>
        private uiitem_base curr_uiitem = null;
        private bool loadFirst = true;

        /// <summary>
        /// Maps each child's uicode to its 1-based row in panel_content; it is filled in
        /// load_view_dynamic and read by ScrollToItem. Entries are only added or overwritten, never
        /// cleared, and a later child with the same uicode replaces the earlier row.
        /// </summary>
        private Dictionary<string, int> uicde_rowno_dict = new Dictionary<string, int>();
        public UC_BG_List(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();
            ClipToBounds = uiitem.clip_to_bounds;
            // Width and Height are set before load_view_dynamic, which derives panel_content's
            // width, and with disable-scroll its height, from them.
            Width = curr_uiitem.width * curr_uiitem.scale_x;
            Height = curr_uiitem.height * curr_uiitem.scale_x;
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            load_view_dynamic();

            // Flags are matched as substrings of ext_2. Without disable-scroll, drag-to-scroll is
            // wired only when GlobalInfo.MouseSimulateTouch is set; with it, both scrollbars start
            // disabled.
            if (!StaticTool.ValStr(uiitem.ext_2).Contains("disable-scroll"))
            {
                if (GlobalInfo.MouseSimulateTouch) start_mouse_drag();
            }
            else
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            // The scroll-v and scroll-h checks run after the disable-scroll branch, so either one
            // turns its bar back to Auto even when disable-scroll is present; scroll-hidden runs
            // last and wins over all of them.
            if (StaticTool.ValStr(uiitem.ext_2).Contains("scroll-v"))
            {
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            if (StaticTool.ValStr(uiitem.ext_2).Contains("scroll-h"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            if (StaticTool.ValStr(uiitem.ext_2).Contains("scroll-hidden"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }
        }
        /// <summary>
        /// Reads the first entry that starts with key and turns its comma-separated numbers into a
        /// Thickness; with no entry, all four sides are valDefault. One value sets every side. Two
        /// values 'a,b' give Left and Right a and Top and Bottom b, because l, r, t, b are passed
        /// to the Thickness(left, top, right, bottom) constructor in that order. Four values land
        /// in order as Left, Top, Right, Bottom, and three or more than four leave the defaults.
        /// Example: 'item-margin:10,20' yields Thickness(10,20,10,20).
        /// </summary>
        private Thickness get_thickness(string[] vallst, string key, double valDefault = 0)
        {
            double l = valDefault;
            double t = valDefault;
            double r = valDefault;
            double b = valDefault;
            string? nfind = vallst.FirstOrDefault(a => a.StartsWith(key));
            if (!string.IsNullOrWhiteSpace(nfind))
            {
                string no_head = nfind.Replace(key, "");
                string[] ns = no_head.Split(',');
                if (ns.Length <= 2)
                {
                    l = StaticTool.ValInt(ns[0]);
                    t = StaticTool.ValInt(ns[0]);
                    r = StaticTool.ValInt(ns[0]);
                    b = StaticTool.ValInt(ns[0]);
                    if (ns.Length >= 2)
                    {
                        r = StaticTool.ValInt(ns[1]);
                        b = StaticTool.ValInt(ns[1]);
                    }
                }
                else if (ns.Length == 4)
                {
                    l = StaticTool.ValInt(ns[0]);
                    r = StaticTool.ValInt(ns[1]);
                    t = StaticTool.ValInt(ns[2]);
                    b = StaticTool.ValInt(ns[3]);
                }
            }
            return new Thickness(l, r, t, b);
        }

        /// <summary>
        /// Rebuilds panel_content from curr_uiitem.ele_childs, optionally switching to a new uitem
        /// first. With no children the panel is just emptied, and none of the sizing or mask
        /// settings are touched.
        /// </summary>
        internal void load_view_dynamic(uiitem_base? uitem = null)
        {
            if (uitem != null) curr_uiitem = uitem;
            if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();
            var eles = curr_uiitem.ele_childs;
            if (eles == null || eles.Count == 0) { panel_content.Children.Clear(); return; }

            // ext_2 holds ';'-separated 'key:value' settings read by prefix, plus bare flags such
            // as disable-scroll that are tested with Contains on the whole string.
            string src1 = StaticTool.ValStr(curr_uiitem.ext_2);
            string[] src = src1.Split(';');
            // Base margin around every item, default 20 on each side; the col-0 to col-3 values
            // are added on top of it for items in that column.
            Thickness th_item_margin = get_thickness(src, "item-margin:", 20);

            Thickness th_item_margin_add_0 = get_thickness(src, "item-margin-add-col-0:", 0);
            Thickness th_item_margin_add_1 = get_thickness(src, "item-margin-add-col-1:", 0);
            Thickness th_item_margin_add_2 = get_thickness(src, "item-margin-add-col-2:", 0);
            Thickness th_item_margin_add_3 = get_thickness(src, "item-margin-add-col-3:", 0);

            double item_heightMinus = get_set_val(src, "item-content-inner:", 0);
            // Items per row, default 3; it drives the column count, the item width and the row
            // count below.
            double item_countPerRow = get_set_val(src, "item-count-per-row:", 3);
            double margin_l = get_set_val(src, "content-margin-left:", 0);
            double margin_t = get_set_val(src, "content-margin-top:", 0);
            double margin_r = get_set_val(src, "content-margin-right:", 0);
            double margin_b = get_set_val(src, "content-margin-bottom:", 100);

            // Width available to one item after the content side margins, its own left and right
            // margin and 2 more units. Example: width 1000, no content margins, 3 per row and
            // item-margin 20 give 1000/3 - 40 - 2 ≈ 291.3.
            double item_w = (curr_uiitem.width - margin_r - margin_l) / item_countPerRow - th_item_margin.Left - th_item_margin.Right - 2;
            double vert_factor = 0.6;

            double viewHeight = get_set_val(src, "viewbox-height:", 0);
            double rowOffsetV = get_set_val(src, "single-row-offset-v:", 0);
            double ratio_row_height = get_set_val(src, "row-height-pct:", 0);//行高比

            // Ceiling division of the child count by items per row: 7 children at 3 per row give 2
            // full rows plus 1 partial, so 3 rows.
            int totalrows = eles.Count / (int)item_countPerRow + (eles.Count % item_countPerRow > 0 ? 1 : 0);

            // The aspect ratio (height/width) is decided in rising priority. It starts at 1, then
            // takes the first child's own size, then the pixel size of the image file of its first
            // sub-child (or of itself), then an explicit item-size setting.
            double aspect_ratio = 1;
            if (eles[0].width != 0 && eles[0].height != 0) aspect_ratio = eles[0].height / eles[0].width;
            uiitem_base? child1 = null;
            if (eles[0].ele_childs != null && eles[0].ele_childs.Any()) child1 = eles[0].ele_childs[0];
            else child1 = eles[0];

            if (child1 != null)
            {
                string filep = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(child1.file_path));
                if (File.Exists(filep))
                {
                    // The Image is disposed right after its size is read, so the file is not held
                    // open.
                    using (Image image = Image.FromFile(filep))
                    {
                        var size_1 = image.Size;
                        aspect_ratio = (double)size_1.Height / size_1.Width;
                    }
                }
            }
            Size item_size_define = new Size();
            // item-size:w,h must have exactly two parts. It sets the ratio here and later
            // overwrites every child's width, height and their _init values.
            if (src.Any(a => a.StartsWith("item-size:")))
            {
                var no_pre = src.First(a => a.StartsWith("item-size:")).Replace("item-size:", string.Empty);
                string[] nss = no_pre.Split(',');
                if (nss.Length == 2)
                {
                    item_size_define = new Size(StaticTool.ValInt(nss[0]), StaticTool.ValInt(nss[1]));
                    aspect_ratio = (double)item_size_define.Height / item_size_define.Width;
                }
            }

            // A positive viewbox-height replaces the computed item height. total_height stacks the
            // rows plus the vertical margins between them: 3 rows of 200 with item-margin 20 give
            // 600 + 2*40 = 680.
            double item_h = item_w * aspect_ratio;
            if (viewHeight > 0) item_h = viewHeight;
            double total_height = totalrows * item_h + (totalrows - 1) * (th_item_margin.Top + th_item_margin.Bottom);

            // Unless disable-mask is set, 50 extra units are added to the stacked height.
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask")) total_height += 50;

            // A scrolling list takes the full stacked height so sv can scroll it. With
            // disable-scroll the height follows the control instead, and is overwritten just below
            // by the control height minus the top and bottom content margins.
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
                panel_content.Height = total_height;
            else
                panel_content.Height = curr_uiitem.height;

            panel_content.Width = this.Width - margin_l - margin_r;
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll")) panel_content.Height = this.Height - margin_t - margin_b;

            panel_content.Margin = new Thickness(margin_l, margin_t, margin_r, margin_b);
            panel_content.VerticalAlignment = get_v_align(src, "ver-align:");
            panel_content.HorizontalAlignment = HorizontalAlignment.Center;

            VerticalAlignment item_ver_align = get_v_align(src, "item-ver-align:");

            // hMask is at most 1 only for zero or one row, since two rows give 1.2. So a scrolling
            // list with a single row gets the lower mask stop at 1 and is moved down by
            // single-row-offset-v, while longer lists get 0.8.
            double hMask = totalrows * vert_factor;
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
            {
                if (hMask <= 1 || totalrows == 1)
                {
                    mask_stop_pct_dn.Offset = 1;
                    var m = panel_content.Margin;
                    m.Top += rowOffsetV;
                    panel_content.Margin = m;
                }
                else { mask_stop_pct_dn.Offset = 0.8; }
            }
            else { mask_stop_pct_dn.Offset = 1; }
            // disable-mask forces the lower stop to 1 after the branches above have run.
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
            {
                mask_stop_pct_dn.Offset = 1;//底部蒙板
            }

            panel_content.Children.Clear();
            // Columns and Rows are recomputed on each load; the single-one-center flag below can
            // override them for one or two children.
            panel_content.Columns = StaticTool.ValInt(item_countPerRow);
            panel_content.Rows = StaticTool.ValInt(totalrows);

            //某些特别情况下 强制宽度撑满
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("single-one-center"))
            {
                // One child gets a 1x1 grid. Two children are stacked in a single column, and the
                // height is recomputed for two rows with the 50 extra units added regardless of
                // disable-mask.
                if (eles.Count == 1)
                {
                    panel_content.Columns = 1;
                    panel_content.Rows = 1;
                }
                else if (eles.Count == 2)
                {
                    totalrows = 2;
                    panel_content.Columns = 1;
                    panel_content.Rows = totalrows;
                    total_height = totalrows * item_h + (totalrows - 1) * (th_item_margin.Top + th_item_margin.Bottom) + 50;
                    panel_content.Height = total_height;
                }
            }

            // i counts children from 1, so i % item_countPerRow is 1 for the first column and 0
            // for the last. With 3 per row, children 1, 2, 3 map to columns 0, 1, 2 and child 4
            // goes back to column 0. Per-row counts other than 1 to 4 set no column flag, so no
            // per-column margin is added.
            int i = 0;
            foreach (var it in eles)
            {
                
                i++;
                bool isCol0 = false;
                bool isCol1 = false;
                bool isCol2 = false;
                bool isCol3 = false;
                if (item_countPerRow == 1) { isCol0 = true; }
                else if (item_countPerRow == 2)
                {
                    isCol0 = i % item_countPerRow == 1;
                    isCol1 = i % item_countPerRow == 0;
                }
                else if (item_countPerRow == 3)
                {
                    isCol0 = i % item_countPerRow == 1;
                    isCol1 = i % item_countPerRow == 2;
                    isCol2 = i % item_countPerRow == 0;
                }
                else if (item_countPerRow == 4)
                {
                    isCol0 = i % item_countPerRow == 1;
                    isCol1 = i % item_countPerRow == 2;
                    isCol2 = i % item_countPerRow == 3;
                    isCol3 = i % item_countPerRow == 0;
                }
                // A defined item-size overwrites the child's size before its view is built by
                // Get_View.
                if (item_size_define.Width > 0)
                {
                    it.width = item_size_define.Width;
                    it.width_init = item_size_define.Width;
                }
                if (item_size_define.Height > 0)
                {
                    it.height = item_size_define.Height;
                    it.height_init = item_size_define.Height;
                }
                 
                var elep = UI_INST.Get_View(it) as FrameworkElement;
                // Children whose view is not a FrameworkElement are skipped: they add nothing to
                // the panel and get no entry in the row dictionary.
                if (elep == null) { continue; }
                elep.VerticalAlignment = item_ver_align;
                // Starts from the base margin, then adds the extra margin of the child's column.
                Thickness th = new Thickness(th_item_margin.Left, th_item_margin.Top, th_item_margin.Right, th_item_margin.Bottom);

                if (isCol0)//左
                {
                    th.Left += th_item_margin_add_0.Left;
                    th.Top += th_item_margin_add_0.Top;
                    th.Right += th_item_margin_add_0.Right;
                    th.Bottom += th_item_margin_add_0.Bottom;
                }
                if (isCol1)
                {
                    th.Left += th_item_margin_add_1.Left;
                    th.Top += th_item_margin_add_1.Top;
                    th.Right += th_item_margin_add_1.Right;
                    th.Bottom += th_item_margin_add_1.Bottom;
                }
                if (isCol2)
                {
                    th.Left += th_item_margin_add_2.Left;
                    th.Top += th_item_margin_add_2.Top;
                    th.Right += th_item_margin_add_2.Right;
                    th.Bottom += th_item_margin_add_2.Bottom;
                }
                if (isCol3)//右
                {
                    th.Left += th_item_margin_add_3.Left;
                    th.Top += th_item_margin_add_3.Top;
                    th.Right += th_item_margin_add_3.Right;
                    th.Bottom += th_item_margin_add_3.Bottom;
                }
                elep.Margin = th;

                // A WPF element can have only one parent panel, so a view already in a Panel is
                // removed from it before being added here.
                var par = elep.Parent as Panel;
                if (par != null) par.Children.Remove(elep);

                // use-viewbox wraps each view in a Viewbox whose height is viewbox-height, so the
                // view is scaled to that height.
                if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("use-viewbox"))
                {
                    Viewbox vbox = new Viewbox()
                    {
                        Height = viewHeight
                    };
                    vbox.Child = elep;
                    panel_content.Children.Add(vbox);
                }
                else
                {
                    panel_content.Children.Add(elep);
                }
     
                // 1-based row of the child just added, as the ceiling of the children count over
                // the columns: the 4th child with 3 columns gives 1 + 1 = 2.
                int rowno = panel_content.Children.Count / panel_content.Columns + (panel_content.Children.Count % panel_content.Columns > 0 ? 1 : 0);
                uicde_rowno_dict[it.uicode] = rowno;
            }
        }
        /// <summary>
        /// Reads the first entry starting with keyStart and maps top, bottom, center or stretch, in
        /// any letter case, to a VerticalAlignment; a missing entry or any other word gives
        /// Stretch.
        /// </summary>
        private VerticalAlignment get_v_align(string[] vallst,string keyStart)
        {
            string? align = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            VerticalAlignment ver_align = VerticalAlignment.Stretch;
            if (!string.IsNullOrWhiteSpace(align))
            {
                string align_val = align.Replace(keyStart, "").ToLower();
                if (align_val.ToLower() == "top") ver_align = VerticalAlignment.Top;
                else if (align_val.ToLower() == "bottom") ver_align = VerticalAlignment.Bottom;
                else if (align_val.ToLower() == "center") ver_align = VerticalAlignment.Center;
                else if (align_val.ToLower() == "stretch") ver_align = VerticalAlignment.Stretch;
            }
            return ver_align;
        }

        /// <summary>
        /// Returns the number after keyStart in the first matching entry, parsed by
        /// StaticTool.ValDb, or valDefault when there is no such entry.
        /// </summary>
        private double get_set_val(string[] vallst, string keyStart, int valDefault = 0)
        {
            int val = valDefault;
            string? setting = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            if (!string.IsNullOrWhiteSpace(setting))
            {
                return StaticTool.ValDb(setting.Replace(keyStart, ""));
            }
            return val;
        }

        internal void ScrollToTop()
        {
            sv.ScrollToTop();//回顶部
        }

        /// <summary>
        /// Scrolls to the row recorded for item_code; blank or unknown codes do nothing. The row is
        /// looked up now, but the scroll itself runs inside StaticTool.begin_do_ui.
        /// </summary>
        internal void ScrollToItem(string item_code)
        {
            if (string.IsNullOrWhiteSpace(item_code)) return;
            if(!uicde_rowno_dict.ContainsKey(item_code)) return ;
            int rowno = uicde_rowno_dict[item_code];
            StaticTool.begin_do_ui(sv, () =>
            {
                // There is nothing to scroll when the content fits. The 1-based row is made
                // 0-based, so the first row scrolls to offset 0.
                if (sv.ScrollableHeight == 0) return;
                rowno -= 1;
                double targetOffset = 0;
                if (rowno != 0)
                {
                    // Content height is taken as ScrollableHeight plus ActualHeight and split
                    // evenly over panel_content.Rows. Example: 1200 scrollable, 600 visible and 6
                    // rows give 300 per row, so an item in the third row targets 2*300 = 600.
                    double totalHeight = sv.ScrollableHeight + sv.ActualHeight;
                    double singleRowHeight = totalHeight / panel_content.Rows;
                    targetOffset = rowno * singleRowHeight;
                }
                ScrollToPosition(targetOffset);
            });

        }
        /// <summary>
        /// Created once on the first scroll and reused afterwards; ScrollToPosition only changes
        /// From and To.
        /// </summary>
        private DoubleAnimation animation = null;
        private Storyboard storyboard = null;

        /// <summary>
        /// Animates sv's vertical offset from its current value to targetOffset over 0.5 s with a
        /// quintic ease-out, and returns at once if it is already there.
        /// </summary>
        private void ScrollToPosition(double targetOffset)
        {
            double originalOffset = sv.VerticalOffset;

            if (originalOffset == targetOffset) return;

            if (animation == null)
            {
                animation = new DoubleAnimation
                {
                    Duration = TimeSpan.FromSeconds(0.5),
                    EasingFunction = new QuinticEase { EasingMode = EasingMode.EaseOut }
                };
                storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                Storyboard.SetTarget(animation, sv);
                // ScrollViewer.VerticalOffset is read-only, so the animation targets the
                // ScrollViewerAnimator.VerticalOffsetProperty attached property on sv instead.
                Storyboard.SetTargetProperty(animation, new PropertyPath(ScrollViewerAnimator.VerticalOffsetProperty));
            }

            // Stopping first lets a new call interrupt a running scroll. From was read before the
            // stop, so the new run starts at the current position.
            storyboard.Stop();
            animation.From = originalOffset;
            animation.To = targetOffset;
            storyboard.Begin();
        }

        #region 拖动

        /// <summary>
        /// Marks boundary feedback as handled, so reaching the end of a touch scroll is not passed
        /// on; in WPF that feedback would otherwise shift the window.
        /// </summary>
        private void SCManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Uses Preview events for press and release, so sv sees them before the child views do.
        /// </summary>
        private void start_mouse_drag()
        {
            sv.PreviewMouseDown += Panel_content_MouseDown;
            sv.MouseMove += Panel_content_MouseMove;
            sv.PreviewMouseUp += Panel_content_MouseUp;
        }
        bool isDragging = false;
        Point lastPoint;
        DateTime dt_down = DateTime.MinValue;
        bool CaptureMouse_Going = false;
        Point pt_dn = new Point();
        /// <summary>
        /// Ends a drag and releases the capture. A release within 500 ms and less than 10 units
        /// from the press on both axes counts as a tap. The element under the release point is then
        /// hit-tested and passed to UI_INST.Uc_MouseLeftButtonDown; el is null when the hit visual
        /// is not a FrameworkElement.
        /// </summary>
        private void Panel_content_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging == true)
            {
                Point pt_up = e.GetPosition(sv);
                isDragging = false;
                sv.ReleaseMouseCapture();

                double totalMilliseconds = (DateTime.Now - dt_down).TotalMilliseconds;
                if (totalMilliseconds < 500 && Math.Abs(pt_up.X - pt_dn.X) < 10 && Math.Abs(pt_up.Y - pt_dn.Y) < 10)
                {
                    HitTestResult result = VisualTreeHelper.HitTest(sv, pt_up);

                    if (result != null)
                    {
                        FrameworkElement el = result.VisualHit as FrameworkElement;
                        UI_INST.Uc_MouseLeftButtonDown(el, e);
                    }
                }
            }
        }

        /// <summary>
        /// While dragging, moves the offset opposite to the pointer: dragging down by 30 units
        /// lowers VerticalOffset by 30, which reveals content above.
        /// </summary>
        private void Panel_content_MouseMove(object sender, MouseEventArgs e)
        {
            Point currentPoint = e.GetPosition(sv);
            if (isDragging == true)
            {
                Vector delta = currentPoint - lastPoint;
                sv.ScrollToVerticalOffset(sv.VerticalOffset - delta.Y);
                lastPoint = currentPoint;
            }
        }

        /// <summary>
        /// Starts a drag on any button press and remembers the time and point for the tap test. It
        /// captures the mouse, so move and release events still reach sv when the pointer leaves
        /// it.
        /// </summary>
        private void Panel_content_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dt_down = DateTime.Now;
            isDragging = true;
            lastPoint = e.GetPosition(sv);
            pt_dn = lastPoint;
            sv.CaptureMouse();
        }

        #endregion 拖动



        /// <summary>
        /// Sets the upper mask stop to 0 at the top or with disable-mask, and to 0.1 once scrolled
        /// down; the checks avoid rewriting an unchanged value.
        /// </summary>
        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
            {
                mask_stop_pct_up.Offset = 0;
            }
            else if (sv.VerticalOffset > 0)
            {
                if (mask_stop_pct_up.Offset != 0.1) mask_stop_pct_up.Offset = 0.1;
            }
            else
            {
                if (mask_stop_pct_up.Offset != 0) mask_stop_pct_up.Offset = 0;
            }
        }

        private void sv_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {

        }
    }
}
