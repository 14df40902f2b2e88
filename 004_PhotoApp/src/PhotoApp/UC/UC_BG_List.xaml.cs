/*
 * Lays out the children of a uiitem_base as a grid of item views inside the ScrollViewer sv. Its
 * options come from ext_2, a semicolon-separated list of key:value entries and flags that set
 * columns, margins, alignment, item size, masks and scroll mode. The constructor sizes and places
 * the control on a Canvas, then calls load_view_dynamic to build the children, and only after that
 * applies scroll settings and optional mouse dragging. While building, load_view_dynamic records
 * each child's row in uicde_rowno_dict. ScrollToItem later reads that row and animates sv through
 * the ScrollViewerAnimator attached property, and sv_ScrollChanged moves the upper mask stop as
 * the content scrolls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace PhotoApp.UC
{
    public partial class UC_BG_List : Grid
    {
        /// <summary>
        /// Source item for size, position, ext_2 options and ele_childs; load_view_dynamic replaces
        /// it when given a new item.
        /// </summary>
        uiitem_base curr_uiitem = null;
        /// <summary>
        /// Created on the first ScrollToPosition call and reused by every later call, together with
        /// storyboard.
        /// </summary>
        private DoubleAnimation animation;
        private Storyboard storyboard;
        bool loadFirst = true;
        /// <summary>
        /// Maps a child's uicode to its 1-based row in panel_content; load_view_dynamic fills it
        /// and ScrollToItem reads it. A repeated uicode keeps the row of its later occurrence.
        /// </summary>
        private Dictionary<string, int> uicde_rowno_dict = new Dictionary<string, int>();
        public UC_BG_List(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            this.ClipToBounds = uiitem.clip_to_bounds;
            // Width and height are both multiplied by scale_x; the Canvas attached left/top place
            // the control on its parent canvas.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            // Children are built before the scroll settings below, and load_view_dynamic parses
            // ext_2 on its own.
            load_view_dynamic();

            // Flags are matched with Contains, so they are found anywhere in ext_2. Drag handlers
            // are attached only when scrolling is not disabled and GlobalInfo.MouseSimulateTouch
            // is set.
            if (!StaticTool.ValStr(uiitem.ext_2).Contains("disable-scroll"))
            {
                if(GlobalInfo.MouseSimulateTouch)
                {
                    start_mouse_drag();
                }
            }
            else
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            //vertical auto show
           if( StaticTool.ValStr(uiitem.ext_2).Contains("scroll-v"))
            {
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            if (StaticTool.ValStr(uiitem.ext_2).Contains("scroll-h"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            }
            // Checked last, so scroll-hidden overrides scroll-v, scroll-h and the Disabled
            // visibility set by disable-scroll.
            if (StaticTool.ValStr(uiitem.ext_2).Contains("scroll-hidden"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            }

        }

        #region ### Thick: get_thickness = item-margin:
        /// <summary>
        /// Takes the first entry starting with key, removes the key and splits the rest on commas.
        /// One value sets all four sides. Two values set left/right from the first and top/bottom
        /// from the second. Four values are read as left, top, right, bottom. Three values, more
        /// than four, or a missing key leave every side at valDefault. For example,
        /// "item-margin:10,5" gives Thickness(10,5,10,5).
        /// </summary>
        private Thickness get_thickness(string[] vallst, string key, double valDefault = 0)
        {
            var left = valDefault;
            var right = valDefault;
            var top = valDefault;
            var bottom = valDefault;
            string val = vallst.FirstOrDefault(a => a.StartsWith(key));
            if (!string.IsNullOrWhiteSpace(val))
            {
                var vv = val.Replace(key, "").Split(',');
                if (vv.Length <= 2)
                {
                    left = StaticTool.ValInt(vv[0]);
                    right = StaticTool.ValInt(vv[0]);
                    top = StaticTool.ValInt(vv[0]);
                    bottom = StaticTool.ValInt(vv[0]);
                    if (vv.Length > 1)
                    {
                        top = StaticTool.ValInt(vv[1]);
                        bottom = StaticTool.ValInt(vv[1]);
                    }
                }
                else if (vv.Length == 4)
                {
                    left = StaticTool.ValInt(vv[0]);
                    top = StaticTool.ValInt(vv[1]);
                    right = StaticTool.ValInt(vv[2]);
                    bottom = StaticTool.ValInt(vv[3]);
                }
            }
            return new Thickness(left, top, right, bottom);
        }
        #endregion

        /// <summary>
        /// Rebuilds panel_content from curr_uiitem.ele_childs, deriving cell size, panel size, mask
        /// stops and per-item margins from ext_2.
        /// </summary>
        internal void load_view_dynamic(uiitem_base uitem = null)
        {
            if (uitem != null) {
                curr_uiitem = uitem; //与list绑定
            }
            if (curr_uiitem.ele_childs == null) {
                curr_uiitem.ele_childs = new List<uiitem_base>();
            }

            var list = curr_uiitem.ele_childs;
            // An empty list only clears the children and returns, so the panel keeps its previous
            // size and row count.
            if (list == null || list.Count == 0)
            {
                panel_content.Children.Clear();
                return;
            }

            //vm2->左右间距：item-margin=20,20
            //ext_2:item-count-per-row:3;content-margin-left:0;content-margin-top:0;content-margin-right:0;content-margin-bottom:0;

            string[] sub_str = StaticTool.ValStr(curr_uiitem.ext_2).Split(';');

            //1 item-margin=20,20
            var margin = get_thickness(sub_str, "item-margin:", 20);
            // Extra margins for columns 0 to 3 default to 0 and are added on top of the base
            // item-margin for items in that column. The base item-margin defaults to 20 on every
            // side.
            var item_margin_c0 = get_thickness(sub_str, "item-margin-add-col-0:", 0);
            var item_margin_c1 = get_thickness(sub_str, "item-margin-add-col-1:", 0);
            var item_margin_c2 = get_thickness(sub_str, "item-margin-add-col-2:", 0);
            var item_margin_c3 = get_thickness(sub_str, "item-margin-add-col-3:", 0);

            var item_content_inner = get_set_val(sub_str, "item-content-inner:");//循环顺序变更
            // Defaults to 3 columns. The value is a double, so width1 divides by it directly,
            // while RowCount casts it to int.
            var Columns = get_set_val(sub_str, "item-count-per-row:", 3);
            var content_margin_left = get_set_val(sub_str, "content-margin-left:");
            var content_margin_top = get_set_val(sub_str, "content-margin-top:");
            var content_margin_right = get_set_val(sub_str, "content-margin-right:");
            // Bottom content margin defaults to 100; the other content margins default to 0.
            var content_margin_bottom = get_set_val(sub_str, "content-margin-bottom:", 100);

            //2. 控件宽度
            var width1 = (curr_uiitem.width - content_margin_right - content_margin_left) / Columns - margin.Left - margin.Right - 2;
            // Used only in the single-row test below. RowCount times 0.6 is at most 1 only when
            // RowCount is 1 (for example, 2 rows give 1.2). Cell width example: control width 900,
            // no content margins, 3 columns and the default item margin give 300 - 20 - 20 - 2 =
            // 258.
            var height_pct_1 = 0.6;
            var content_veiwbox_height = get_set_val(sub_str, "viewbox-height:");
            var single_row_offset_v = get_set_val(sub_str, "single-row-offset-v:");
            var h21 = get_set_val(sub_str, "row-height-pct:");

            // Ceiling division: 7 items in 3 columns gives 2 + 1 = 3 rows.
            var RowCount = list.Count / (int)Columns + (list.Count % Columns > 0 ? 1 : 0);//缺省行数
            // Height-to-width ratio taken from the first child's design size, or 1 when either
            // dimension is 0.
            var item_ih_ih = list[0].width == 0 || list[0].height == 0 ? 1 : list[0].height / (double)list[0].width;

            // The sample for the ratio is the first child's first grandchild when it has one,
            // otherwise the first child itself.
            uiitem_base ini_inner = null;
            if (list[0].ele_childs != null && list[0].ele_childs.Any())
            {
                ini_inner = list[0].ele_childs[0];
            }
            else
            {
                ini_inner = list[0];
            }

            //2 控件高度
            if (ini_inner != null)
            {
                // If the sample's image file exists, its pixel size replaces the ratio. The image
                // is disposed right after its size is read, so the file is not held open.
                var fn_org = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(ini_inner.file_path));
                if (System.IO.File.Exists(fn_org))
                {
                    var org = System.Drawing.Image.FromFile(fn_org);
                    var size = org.Size;
                    org.Dispose();
                    item_ih_ih = size.Height / (double)size.Width;
                }
            }

            System.Drawing.Size item_size = new System.Drawing.Size();
            // item-size:w,h takes precedence over both earlier ratios, and it is also written into
            // every child below. Anything other than exactly two values is ignored.
            if (sub_str.Any(a => a.StartsWith("item-size:")))
            {
                var vv = sub_str.First(a => a.StartsWith("item-size:")).Replace("item-size:", string.Empty).Split(',');
                if (vv.Length == 2)
                {
                    item_size = new System.Drawing.Size(StaticTool.ValInt(vv[0]), StaticTool.ValInt(vv[1]));
                    item_ih_ih = item_size.Height / (double)item_size.Width;
                }
            }
            // Cell height is the cell width times the ratio; for example, 258 × 1.5 = 387. A
            // positive viewbox-height replaces it outright.
            var width2 = width1 * item_ih_ih;
            if (content_veiwbox_height > 0)
            {
                width2 = content_veiwbox_height;
            }

            //3. 主体宽度，高度
            var height1 = RowCount * width2 + (RowCount - 1) * (margin.Top + margin.Bottom);
            // Content height is rows × cell height plus the gaps between rows; 3 rows of 387 with
            // 20/20 margins gives 1161 + 80 = 1241. Another 50 is added unless disable-mask is
            // set.
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
            {
                height1 += 50;
            }
            // Under disable-scroll, the height set here is replaced further down by the control
            // height minus the top and bottom content margins.
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
            {
                panel_content.Height = height1;
            }
            else
            {
                panel_content.Height = curr_uiitem.height;//填充
            }
            panel_content.Width = (this.Width - content_margin_left - content_margin_right);
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
            {
                panel_content.Height = this.Height - content_margin_top - content_margin_bottom;
            }
            panel_content.Margin = new Thickness(content_margin_left, content_margin_top, content_margin_right, content_margin_bottom);
            // ver-align places the panel vertically; a missing or unknown value gives Stretch.
            panel_content.VerticalAlignment = get_v_align(sub_str, "ver-align:");
            panel_content.HorizontalAlignment = HorizontalAlignment.Center;

            //4. 子元素高度对齐
            var align_child = get_v_align(sub_str, "item-ver-align:");

            //5. content 高度
            var height_ww_22 = RowCount * height_pct_1;
            // With scrolling on and more than one row, the lower mask stop sits at 0.8. With a
            // single row, it sits at 1 and single-row-offset-v pushes the content down. Thickness
            // is a struct, so the margin is copied, changed and assigned back.
            if (!StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-scroll"))
            {
                if (height_ww_22 <= 1 || RowCount == 1)
                {
                    this.mask_stop_pct_dn.Offset = 1;
                    var m = panel_content.Margin;
                    m.Top += single_row_offset_v;
                    panel_content.Margin = m;
                }
                else
                {
                    this.mask_stop_pct_dn.Offset = 0.8;
                }
            }
            else
            {
                this.mask_stop_pct_dn.Offset = 1;
            }
            // disable-mask forces the lower stop to 1 in every case.
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
            {
                this.mask_stop_pct_dn.Offset = 1;
            }
            //--------子控件开始处理
            panel_content.Children.Clear();
            panel_content.Columns = StaticTool.ValInt(Columns);
            panel_content.Rows = StaticTool.ValInt(RowCount);
            //5.1 单独居中
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("single-one-center"))
            {
                // single-one-center: one item gets a 1×1 grid. Two items are stacked in one column
                // of two rows, and the height is recalculated, always including the extra 50.
                if (list.Count == 1)
                {
                    panel_content.Columns = 1;
                    panel_content.Rows = 1;
                }
                else if (list.Count == 2)
                {
                    RowCount = 2;
                    panel_content.Columns = 1;
                    panel_content.Rows = RowCount;
                    height1 = RowCount * width2 + (RowCount - 1) * (margin.Top + margin.Bottom) + 50;
                    panel_content.Height = height1;
                }
            }
            // 1-based list position used for the column flags. It advances even for items whose
            // view is null, so the flags follow list order rather than panel order.
            int ii = 0;
            foreach (var item in list)
            {
                ii++;
                bool c0 = false;
                bool c1 = false;
                bool c2 = false;
                bool c3 = false;
                // ii % Columns maps the position to a column, with remainder 0 meaning the last
                // column. With 3 columns, items 1, 4 and 7 get c0, and items 3 and 6 get c2. More
                // than 4 columns set no flag, so no per-column margin is added.
                if (Columns == 1) { c0 = true; }
                else if (Columns == 2) { c0 = ii % Columns == 1; c1 = ii % Columns == 0; }
                else if (Columns == 3) { c0 = ii % Columns == 1; c1 = ii % Columns == 2; c2 = ii % Columns == 0; }
                else if (Columns == 4) { c0 = ii % Columns == 1; c1 = ii % Columns == 2; c2 = ii % Columns == 3; c3 = ii % Columns == 0; }
                // item-size is written into each child model before its view is built, so Get_View
                // sees the forced size.
                if (item_size.Width > 0)
                {
                    item.width = item_size.Width;
                    item.width_init = item_size.Width;
                }
                if (item_size.Height > 0)
                {
                    item.height = item_size.Height;
                    item.height_init = item_size.Height;
                }
                // Children whose view is null or not a FrameworkElement are skipped and get no row
                // entry.
                var vv = UI_INST.Get_View(item) as FrameworkElement;
                if (vv != null)
                {
                    vv.VerticalAlignment = align_child;

                    // Copies the base margin so the per-column additions do not change the shared
                    // value.
                    var margin_tmp = new Thickness(margin.Left, margin.Top, margin.Right, margin.Bottom);

                    if (c0)
                    {
                        margin_tmp.Left += item_margin_c0.Left;
                        margin_tmp.Top += item_margin_c0.Top;
                        margin_tmp.Right += item_margin_c0.Right;
                        margin_tmp.Bottom += item_margin_c0.Bottom;
                    }
                    if (c1)
                    {
                        margin_tmp.Left += item_margin_c1.Left;
                        margin_tmp.Top += item_margin_c1.Top;
                        margin_tmp.Right += item_margin_c1.Right;
                        margin_tmp.Bottom += item_margin_c1.Bottom;
                    }
                    if (c2)
                    {
                        margin_tmp.Left += item_margin_c2.Left;
                        margin_tmp.Top += item_margin_c2.Top;
                        margin_tmp.Right += item_margin_c2.Right;
                        margin_tmp.Bottom += item_margin_c2.Bottom;
                    }
                    if (c3)
                    {
                        margin_tmp.Left += item_margin_c3.Left;
                        margin_tmp.Top += item_margin_c3.Top;
                        margin_tmp.Right += item_margin_c3.Right;
                        margin_tmp.Bottom += item_margin_c3.Bottom;
                    }
                    vv.Margin = margin_tmp;
                    // An element can have only one parent, so a view still attached elsewhere is
                    // detached before it is added here.
                    var p = vv.Parent as Panel;
                    if (p != null)
                    {
                        p.Children.Remove(vv);
                    }
                    // use-viewbox wraps each view in a Viewbox whose height is viewbox-height.
                    if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("use-viewbox"))
                    {
                        Viewbox vp_d = new Viewbox() { Height = content_veiwbox_height };
                        vp_d.Child = vv;
                        panel_content.Children.Add(vp_d);
                    }
                    else
                    {
                        panel_content.Children.Add(vv);
                    }
                    // The row of the element just added is the ceiling of the child count over the
                    // columns. The 5th child with 3 columns gives 1 + 1 = 2.
                    var n_list = panel_content.Children.Count;
                    var n_rows = n_list / panel_content.Columns + (n_list % panel_content.Columns > 0 ? 1 : 0);
                    uicde_rowno_dict[item.uicode] = n_rows;
                }
            }
        }

        /// <summary>
        /// Takes the first entry starting with keyStart and compares its value case-insensitively
        /// with top, bottom, center and stretch. A missing entry or any other value gives Stretch.
        /// </summary>
        private VerticalAlignment get_v_align(string[] vallst, string keyStart)
        {
            string val = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            var v = VerticalAlignment.Stretch;
            if (!string.IsNullOrWhiteSpace(val))
            {
                string hh = val.Replace(keyStart, "").ToLower();
                if (hh.ToLower() == "top")
                {
                    v = VerticalAlignment.Top;
                }
                else if (hh.ToLower() == "bottom")
                {
                    v = VerticalAlignment.Bottom;
                }
                else if (hh.ToLower() == "center")
                {
                    v = VerticalAlignment.Center;
                }
                else if (hh.ToLower() == "stretch")
                {
                    v = VerticalAlignment.Stretch;
                }
            }
            return v;
        }
        /// <summary>
        /// Returns the first entry starting with keyStart, with the key removed and the rest parsed
        /// by StaticTool.ValDb. A missing or blank entry returns valDefault as a double.
        /// </summary>
        private double get_set_val(string[] vallst, string keyStart, int valDefault = 0)
        {
            int val = valDefault;
            string val_s = vallst.FirstOrDefault(a => a.StartsWith(keyStart));
            if (!string.IsNullOrWhiteSpace(val_s))
            {
                return StaticTool.ValDb(val_s.Replace(keyStart, ""));
            }
            return val;
        }
        /// <summary>
        /// Jumps immediately, without the animation used by ScrollToItem.
        /// </summary>
        internal void ScrollToTop()
        {
            sv.ScrollToTop();
        }
        /// <summary>
        /// Unknown or blank codes do nothing. The scroll runs through StaticTool.begin_do_ui and
        /// stops when nothing is scrollable. Row 1 scrolls to 0. Any other row scrolls to (row − 1)
        /// × row height, where row height is (ScrollableHeight + ActualHeight) / Rows. With 1500 +
        /// 600 over 3 rows, each row is 700, so row 3 scrolls to 1400.
        /// </summary>
        internal void ScrollToItem(string item_code)
        {
            if (string.IsNullOrWhiteSpace(item_code))
            {
                return;
            }
            if (!uicde_rowno_dict.ContainsKey(item_code))
            {
                return;
            }
            var rowno = uicde_rowno_dict[item_code];
            StaticTool.begin_do_ui(sv, () =>
            {
                if (sv.ScrollableHeight == 0) {
                    return;
                }
                double off = 0;
                if (--rowno != 0)
                {
                    double item_h = (sv.ScrollableHeight + sv.ActualHeight) / panel_content.Rows;
                    off = rowno * item_h;
                }
                ScrollToPosition(off);
            });
        }
        /// <summary>
        /// Animates from the current offset to targetOffset over 0.5 s with a quintic ease-out, and
        /// returns early when already there. Stopping first lets a new call restart from wherever a
        /// running animation left off.
        /// </summary>
        private void ScrollToPosition(double targetOffset)
        {
            var si = sv.VerticalOffset;
            if (si == targetOffset)
            {
                return;
            }
            if (animation == null)
            {
                animation = new DoubleAnimation
                {
                    Duration = TimeSpan.FromSeconds(0.5), // 动画时长
                    EasingFunction = new QuinticEase { EasingMode = EasingMode.EaseOut }
                };
                storyboard = new Storyboard();
                storyboard.Children.Add(animation);
                // ScrollViewer.VerticalOffset is read-only, so the storyboard animates the
                // attached ScrollViewerAnimator.VerticalOffset instead. Its change callback
                // forwards each value to ScrollToVerticalOffset.
                Storyboard.SetTarget(animation, sv);
                Storyboard.SetTargetProperty(animation, new PropertyPath(ScrollViewerAnimator.VerticalOffsetProperty));
            }
            storyboard.Stop();
            animation.From = si; // 动画起始位置
            animation.To = targetOffset; // 动画结束位置
            storyboard.Begin();
        }
        /// <summary>
        /// Marking the event handled stops the window from showing boundary feedback when a touch
        /// pan goes past the end of the content.
        /// </summary>
        private void SCManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private bool isDragging;
        private Point lastPoint;
        /// <summary>
        /// Uses preview events for down and up so they reach sv before child elements handle them.
        /// </summary>
        private void start_mouse_drag()
        {
            sv.PreviewMouseDown += Panel_content_MouseDown;
            sv.MouseMove += Panel_content_MouseMove;
            sv.PreviewMouseUp += Panel_content_MouseUp;
        }
        bool CaptureMouse_Going = false;// 标记是否正在拖动

        private Point pt_dn;
        private DateTime dt_down = DateTime.MinValue;
        /// <summary>
        /// Ends the drag and releases capture. A release within 500 ms and under 10 px of the press
        /// on both axes counts as a quick click and is hit-tested at the release point.
        /// </summary>
        private void Panel_content_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                var pt_up = e.GetPosition(this.sv);
                isDragging = false;
                this.sv.ReleaseMouseCapture();

                double spn_xy = (DateTime.Now - dt_down).TotalMilliseconds;                           //快速点击

                if (spn_xy < 500 && Math.Abs(pt_up.X - pt_dn.X) < 10 && Math.Abs(pt_up.Y - pt_dn.Y) < 10)
                {
                    HitTestResult ret = System.Windows.Media.VisualTreeHelper.HitTest(this.sv, pt_up);
                    if (ret != null)
                    {
                        object OCE_str = ret.VisualHit;
                    }
                }
            }
        }
        /// <summary>
        /// Scrolls vertically only, moving the content with the pointer. A 30 px move downward
        /// lowers the offset by 30.
        /// </summary>
        private void Panel_content_MouseMove(object sender, MouseEventArgs e)
        {
            var pt_up = e.GetPosition(this.sv);
            if (isDragging)
            {
                // 计算移动距离并更新ScrollViewer的滚动位置
                Vector delta = pt_up - lastPoint;
                sv.ScrollToVerticalOffset(sv.VerticalOffset - delta.Y);
                lastPoint = pt_up;

            }
        }
        /// <summary>
        /// Records the press time and point for the quick-click test and captures the mouse, so
        /// moves outside sv still reach the drag handler.
        /// </summary>
        private void Panel_content_MouseDown(object sender, MouseButtonEventArgs e)
        {

            dt_down = DateTime.Now;
            isDragging = true;
            lastPoint = e.GetPosition(this.sv);
            pt_dn = lastPoint;
            sv.CaptureMouse();

        }

        /// <summary>
        /// The upper mask stop is 0.1 whenever the content is scrolled away from the top, and 0 at
        /// the top or under disable-mask. The inequality checks avoid needless reassignment.
        /// </summary>
        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            
            if (StaticTool.ValStr(curr_uiitem.ext_2).Contains("disable-mask"))
            {
                this.mask_stop_pct_up.Offset = 0;
            }
            else {
                if (sv.VerticalOffset > 0)
                {
                    if (this.mask_stop_pct_up.Offset != 0.1)
                    {
                        this.mask_stop_pct_up.Offset = 0.1;
                    }
                }
                else
                {
                    if (this.mask_stop_pct_up.Offset != 0)
                    {
                        this.mask_stop_pct_up.Offset = 0;
                    }
                }
            
            }
            
        }

        private void sv_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {

        }
    }
    /// <summary>
    /// Attached double property (default 0) that forwards every new value to
    /// ScrollViewer.ScrollToVerticalOffset, which lets a storyboard drive scrolling. Objects that
    /// are not a ScrollViewer are ignored. Because the callback runs only when the value changes,
    /// setting the same value again does not scroll.
    /// </summary>
    public static class ScrollViewerAnimator
    {
        // 定义附加属性
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(ScrollViewerAnimator),
                new PropertyMetadata(0.0, OnVerticalOffsetChanged));

        // 设置附加属性
        public static void SetVerticalOffset(DependencyObject element, double value)
        {
            element.SetValue(VerticalOffsetProperty, value);
        }

        // 获取附加属性
        public static double GetVerticalOffset(DependencyObject element)
        {
            return (double)element.GetValue(VerticalOffsetProperty);
        }

        // 附加属性值变更事件处理
        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollViewer scrollViewer = d as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }
    }
}
