/*
 * Builds a two-column grid of thumbnail images, one per child of a uiitem_base, inside a
 * ScrollViewer that is sized and placed on a Canvas from that item's fields. The constructor
 * stores the item, sizes and positions the control, then calls load_view_dynamic. That method can
 * be called again with a new item to rebuild the grid. Mouse handlers let a press-and-drag scroll
 * the viewer vertically, and they treat a short, nearly still press as a click passed to
 * UI_INST.Uc_MouseLeftButtonDown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_BG_List_Simple.xaml 的交互逻辑
    /// </summary>
    public partial class UC_BG_List_Simple : Grid
    {
        private uiitem_base curr_uiitem = null;

        private bool loadFirst = true;

        public UC_BG_List_Simple(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;

            InitializeComponent();

            this.ClipToBounds = uiitem.clip_to_bounds;

            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            // Height is scaled by scale_y, so each side takes its own factor.
            this.Height = curr_uiitem.height * curr_uiitem.scale_y;

            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            load_view_dynamic();

            // A "disable-scroll" substring anywhere in ext_2 turns off both scroll bars.
            if (StaticTool.ValStr(uiitem.ext_2).Contains("disable-scroll"))
            {
                sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled;
                sv.VerticalScrollBarVisibility = ScrollBarVisibility.Disabled;
            }

            Loaded += UC_BG_List_Simple_Loaded;
        }

        private void UC_BG_List_Simple_Loaded(object sender, RoutedEventArgs e)
        {
        }

        internal void load_view_dynamic(uiitem_base uitem = null)
        {
            if (uitem != null) curr_uiitem = uitem;

            // Replacing null with an empty list means later readers of ele_childs see a list; an
            // empty list just clears the grid and returns.
            if (curr_uiitem.ele_childs == null)
                curr_uiitem.ele_childs = new List<uiitem_base>();

            var list = curr_uiitem.ele_childs;
            if (list == null || list.Count == 0)
            {
                panel_content.Children.Clear();

                return;
            }
            else
            {
                panel_content.Children.Clear();
            }

            int padding = 20;

            int count_cols = 2;

            panel_content.Columns = count_cols;
            // Each row holds two images. With 5 children this gives 2 + 1 = 3 rows, and the height
            // becomes 3 × 640 = 1920, where 640 is the 600-pixel image plus 20 of margin above and
            // below.
            panel_content.Rows = (list.Count / 2) + 1;
            panel_content.Height = (600 + 40) * panel_content.Rows;

            foreach (var item in list)
            {
                // Takes the last Img-type entry with a non-blank file_path among what StaticTool
                // returns for this child. If there is none, the placeholder under Resources is
                // shown.
                var fit = StaticTool.SearchObjectsWithAttribute<uiitem_base>(item).LastOrDefault
                            (a => a.layer_type == layertype.Img && !string.IsNullOrWhiteSpace(a.file_path));

                string img = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "6038a66f9c12c4a0b0f624fcebdce18a.png");
                if (fit != null)
                    img = fit.file_path;

                // Uniform stretch keeps the picture's aspect ratio inside the 400×600 box.
                Image image = new Image
                {
                    Width = 400,
                    Height = 600,
                    Margin = new Thickness(padding),
                    Source = UI_INST.ToBitmapImg_Static(img),
                 Stretch = System.Windows.Media.Stretch.Uniform
                };
                panel_content.Children.Add(image);
            }
        }

        internal void ScrollToTop()
        {
            sv.ScrollToTop();
        }

        #region 可以不用

        private void SCManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            // Marking the event handled stops the window from bouncing when a touch scroll reaches
            // the end of the content.
            e.Handled = true;
        }

        #endregion 可以不用

        #region 拖动处理

        private void start_mouse_drag()
        {
            // Preview events are used for press and release so the drag starts and ends even when
            // a child element handles the mouse button.
            sv.PreviewMouseDown += Panel_content_MouseDown;

            sv.MouseMove += Panel_content_MouseMove;

            sv.PreviewMouseUp += Panel_content_MouseUp;
        }

        private void Panel_content_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (isDragging)
            {
                var mousePos = e.GetPosition(sv);

                isDragging = false;
                sv.ReleaseMouseCapture();

                double timeUsed = (DateTime.Now - dt_down).TotalMilliseconds;
                // A release counts as a click only within 500 ms and within 10 pixels of the press
                // on both axes. For example, a press at (100,200) released at (105,207) after 300
                // ms is a click, but a release at (100,215) is a drag.
                if (timeUsed < 500 && Math.Abs(mousePos.X - pt_dn.X) < 10 && Math.Abs(mousePos.Y - pt_dn.Y) < 10) //móu tuò  灵敏度设置
                {
                    // 判断点击位置上的元素
                    var hitTestResult = VisualTreeHelper.HitTest(sv, mousePos);
                    if (hitTestResult != null)
                    {
                        var hitElement = hitTestResult.VisualHit as FrameworkElement;
                        // The visual found at the release point is passed on as a
                        // FrameworkElement, or as null if it is not one.
                        UI_INST.Uc_MouseLeftButtonDown(hitElement, e);
                    }
                }
            }
        }

        private void Panel_content_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePos = e.GetPosition(sv);
            if (isDragging)
            {
                var offset = mousePos - lastPoint;
                // Subtracting the move makes the content follow the pointer: dragging down 30
                // pixels lowers the offset by 30.
                sv.ScrollToVerticalOffset(sv.VerticalOffset - offset.Y);
                lastPoint = mousePos;
            }
        }

        private bool isDragging = false;
        private Point lastPoint = new Point();
        private DateTime dt_down = DateTime.MinValue;

        private void Panel_content_MouseDown(object sender, MouseButtonEventArgs e)
        {
            dt_down = DateTime.Now;
            isDragging = true;
            lastPoint = e.GetPosition(sv);
            pt_dn = lastPoint;
            // Capturing the mouse keeps move and release events coming to the viewer even if the
            // pointer leaves it mid-drag.
            sv.CaptureMouse();
        }

        #endregion 拖动处理

        private bool CaptureMouse_Going = false;
        private Point pt_dn = new Point();

        private void sv_ManipulationInertiaStarting(object sender, ManipulationInertiaStartingEventArgs e)
        {
        }

        private void sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
        }
    }
}
