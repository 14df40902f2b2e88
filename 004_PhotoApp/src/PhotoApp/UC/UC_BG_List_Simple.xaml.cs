/*
 * Shows each child of a uiitem_base as a fixed 400×600 image in a two-column grid inside sv. For
 * each child, load_view_dynamic uses the file of the last image layer found by
 * StaticTool.SearchObjectsWithAttribute, falling back to an image under the application's
 * Resources folder. The constructor sizes and places the control on a Canvas and builds the
 * images. Of the ext_2 options, it reads only disable-scroll.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
namespace PhotoApp.UC
{
    public partial class UC_BG_List_Simple : Grid
    {
        uiitem_base curr_uiitem = null;
        bool loadFirst = true;
        /// <summary>
        /// Unlike UC_BG_List, height here uses scale_y. The Canvas attached left/top place the
        /// control on its parent.
        /// </summary>
        public UC_BG_List_Simple(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            this.ClipToBounds = uiitem.clip_to_bounds;
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_y;
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            load_view_dynamic();
            if (StaticTool.ValStr(uiitem.ext_2).Contains("disable-scroll"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }
            this.Loaded += UC_BG_List_Loaded;
        }

        private void UC_BG_List_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds panel_content from ele_childs; an empty list only clears it.
        /// </summary>
        internal void load_view_dynamic(uiitem_base uitem = null)
        {
            if (uitem != null)
            {
                curr_uiitem = uitem; //与list绑定
            }
            if (curr_uiitem.ele_childs == null)
            {
                curr_uiitem.ele_childs = new System.Collections.Generic.List<uiitem_base>();
            }
            var list = curr_uiitem.ele_childs;
            if (list == null || list.Count == 0)
            {
                panel_content.Children.Clear();
                return;
            }
            panel_content.Children.Clear();
            int margin = 20;
            var Columns = 2;
            panel_content.Columns = Columns;
            // Rows is Count / 2 + 1, so 4 items and 5 items both give 3 rows. Each row is 640
            // high: the 600 image plus a 20 margin above and below.
            panel_content.Rows = list.Count / 2 + 1;
            panel_content.Height = 640 * panel_content.Rows;

            foreach (var item in list)
            {
                // Takes the last matching layer in search order that is an image and has a
                // non-blank file path.
                var last_img = StaticTool.SearchObjectsWithAttribute<uiitem_base>(item).LastOrDefault(a => a.layer_type == layertype.Img && !string.IsNullOrWhiteSpace(a.file_path));
                // Fallback path, relative to the application base directory.
                var use_img = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "6038a66f9c12c4a0b0f624fcebdce18a.png");
                if (last_img != null)
                {
                    use_img = last_img.file_path;
                }
                // Uniform stretch keeps each image's aspect ratio inside the 400×600 box.
                var img = new System.Windows.Controls.Image()
                {
                    Width = 400,
                    Height = 600,
                    Margin  = new Thickness(margin),
                    Source = UI_INST.ToBitmapImg_Static(use_img),
                    Stretch = Stretch.Uniform
                };
                panel_content.Children.Add(img);
            }
        }

        /// <summary>
        /// Jumps to the top immediately, with no animation.
        /// </summary>
        internal void ScrollToTop()
        {
            sv.ScrollToTop();
        }
 
        /// <summary>
        /// Marking the event handled stops window boundary feedback when a touch pan passes the
        /// content's end.
        /// </summary>
        private void SCManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }

        private bool isDragging;
        private Point lastPoint;
        /// <summary>
        /// Preview down and up events reach sv before its children handle them.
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
        /// A release within 500 ms and under 10 px of the press on both axes counts as a quick
        /// click and is hit-tested.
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
        /// Moves the content with the pointer, vertically only.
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
        /// Mouse capture keeps move events coming after the pointer leaves sv.
        /// </summary>
        private void Panel_content_MouseDown(object sender, MouseButtonEventArgs e)
        {

            dt_down = DateTime.Now;
            isDragging = true;
            lastPoint = e.GetPosition(this.sv);
            pt_dn = lastPoint;
            sv.CaptureMouse();

        }

        private void sv_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {

        }

        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

        }
    }
}
