/*
 * Lays out a list of images as a masonry grid inside a scrolling canvas, and builds each image's
 * view only when it first scrolls into sight. The constructor reads every child's pixel size, puts
 * each image under whichever column is currently shortest, and makes the canvas as tall as the
 * tallest column. Sv_ScrollChanged then creates views for the stored rectangles that meet the
 * viewport. A click runs the previous selection's cancel events and then the new item's click
 * events; SelectNone undoes the current selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static System.StaticTool;
using Size = System.Drawing.Size;


/*
 * 模板选择列表
 */
namespace PhotoApp.UC
{
    /// <summary>
    /// UC_ListTemplt.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ListTemplt : UserControl, IUIList
    {

        /// <summary>
        /// Running bottom edge of each column, keyed by column index 0..col_count-1; each new image
        /// goes under the lowest one.
        /// </summary>
        private Dictionary<int, double> dict_col_bottom = new Dictionary<int, double>();
        /// <summary>
        /// Pixel size of each child, or 1x1 when it can't be read. It is keyed by the item object,
        /// so an item listed twice gets only one slot.
        /// </summary>
        private Dictionary<uiitem_base, Size> dict_img_size = new Dictionary<uiitem_base, Size>();
        private Dictionary<uiitem_base, Rect> dict_img_rect = new Dictionary<uiitem_base, Rect>();
        /// <summary>
        /// Items whose view is already on the canvas; this keeps later scroll passes from adding a
        /// second view for the same item.
        /// </summary>
        private Dictionary<uiitem_base, bool> dict_img_loaded = new Dictionary<uiitem_base, bool>();

        private uiitem_base curr_uiitem = null;
        private bool img_load_going = false;

        /// <summary>
        /// Item whose click events ran last; its cancel events run before the next selection or on
        /// SelectNone.
        /// </summary>
        private uiitem_base lst_click = null;

        public UC_ListTemplt(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width;
            Height = uiitem.height;

            try
            {

                int col_count = uiitem.col_count;//一行几列
                int img_margin = uiitem.img_margin;//每列间隔
                // Margins sit before, between and after the columns, so col_count + 1 of them are
                // taken off. Example: width 1000, 3 columns and margin 10 give (1000 - 40) / 3 =
                // 320.
                double img_width = Math.Round((uiitem.width - (col_count + 1) * img_margin) / col_count); //每列宽


                //col init
                for (int i = 0; i < col_count; i++)
                    dict_col_bottom.Add(i, 0);

                //preload image thumb resolution
                var imgs = uiitem.ele_childs;
                foreach (var item in imgs)
                {
                    // A path that is blank or not found as given is retried relative to the
                    // application base directory, e.g. "imgs/a.jpg" becomes BaseDirectory +
                    // "imgs/a.jpg".
                    string real = item.file_path;
                    if (string.IsNullOrWhiteSpace(item.file_path) || !File.Exists(item.file_path))
                        real = AppDomain.CurrentDomain.BaseDirectory + item.file_path;
                    Size img_size;
                    try
                    {
                        img_size = get_img_size(real);
                    }
                    catch (Exception)
                    {
                        //unreadable image, use square slot
                        img_size = new Size(1, 1);
                    }
                    dict_img_size[item] = img_size;
                }


                //measure and add to dict_img_rect
                foreach (var item in dict_img_size.Keys)
                {
                    //get lowest col
                    double min_bottom = 0;
                    int min_index = 0;
                    // Min and First throw on an empty sequence, so with no columns the defaults of
                    // bottom 0 and column 0 are used. Ties go to the first matching entry in the
                    // dictionary's enumeration.
                    if (dict_col_bottom.Any())
                    {
                        min_bottom = dict_col_bottom.Min(a => a.Value);
                        min_index = dict_col_bottom.First(a => a.Value == min_bottom).Key;
                    }

                    //get img height
                    double img_height = (double)dict_img_size[item].Height / dict_img_size[item].Width * img_width;
                    // img_height keeps the aspect ratio at column width: a 600x800 image in a 320
                    // wide column gets 800 / 600 * 320 = 426.7, rounded to 427. A positive
                    // fix_itemheight overrides this for every item. The rectangle for column k
                    // starts at x = (k + 1) * margin + k * width (10, 340 and 670 for width 320
                    // and margin 10), one margin below that column's bottom.
                    if (curr_uiitem.fix_itemheight > 0)
                    {
                        //use photo wall fix height
                        img_height = curr_uiitem.fix_itemheight;
                    }

                    //calc img x,y,w,h
                    dict_img_rect[item] = new Rect(Math.Round((min_index + 1) * img_margin + min_index * img_width), min_bottom + img_margin, img_width, Math.Round(img_height));

                    //renew bottom
                    dict_col_bottom[min_index] = dict_img_rect[item].Bottom;
                }

                //ini height 
                var final_height = dict_col_bottom.Max(a => a.Value);
                // Sizing the canvas to the tallest column makes the scroll extent cover every
                // rectangle.
                cv.Height = final_height;

                // The handler is hooked only after layout succeeds. Any exception above is
                // swallowed and leaves it unattached, so no views get loaded.
                sv.ScrollChanged += Sv_ScrollChanged;

            }
            catch (Exception)
            {


            }

        }


        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {

            Action cr_refresh_ix = () =>
            {

                img_load_going = true;
                try
                {

                    //curr view port range in cv
                    var container_y_from = sv.VerticalOffset;

                    // The viewport is a rectangle at the vertical offset with the viewer's visible
                    // size, in the same canvas coordinates as dict_img_rect.
                    var visible_in_scroll = dict_img_rect.Where(a => a.Value.IntersectsWith(new Rect(0, container_y_from, sv.ActualWidth, sv.ActualHeight))).Select(a => a).ToList();
                    if (visible_in_scroll.Any())
                    {
                        foreach (var item in visible_in_scroll)
                        {
                            //check if loaded
                            if (dict_img_loaded.ContainsKey(item.Key) && dict_img_loaded[item.Key])
                                continue;

                            // The flag is set here, and views are never removed, so each item's
                            // view is built at most once however often the user scrolls.
                            dict_img_loaded[item.Key] = true;
                            var rt = dict_img_rect[item.Key];

                            // Each item is wrapped in a container sized to its rectangle, with the
                            // item as its only child, and UI_INST.Get_View turns it into an
                            // element.
                            var pp = new uiitem_base
                            {
                                layer_type = layertype.BG_Container,
                                //measure width and height

                                width = rt.Width,
                                height = rt.Height,

                                stretch = Stretch.UniformToFill,

                                re_sum_size = true,
                                ele_childs = new List<uiitem_base>() { item.Key }
                            };
                            var view = UI_INST.Get_View(pp) as FrameworkElement;
                            view.DataContext = item.Key;
                            view.Tag = item;
                            view.PreviewMouseLeftButtonDown += Bd_MouseLeftButtonDown;


                            //add to cv
                            Canvas.SetLeft(view, rt.Left);
                            Canvas.SetTop(view, rt.Top);
                            cv.Children.Add(view);


                        }

                    }
                }
                finally
                {
                    img_load_going = false;
                }
            };


            StaticTool.begin_do_ui(this, cr_refresh_ix, 50);

        }


        /// <summary>
        /// A blank or missing path returns 1x1, which makes the slot square. Image.FromStream runs
        /// with data validation off, and the stream and image are disposed once the size is read.
        /// </summary>
        private Size get_img_size(string imagePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
                return new Size(1, 1);

            // 不加载图片像素数据，仅读取头信息
            using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            using (var image = System.Drawing.Image.FromStream(stream, false, false))
            {
                return new Size(image.Width, image.Height);
            }
        }

        /// <summary>
        /// Takes the item from the view's DataContext and queues the switch: the last selection's
        /// cancel events run first, then the new item's click events, and the new item becomes
        /// lst_click. Clicking the selected item again runs its cancel events and then its click
        /// events.
        /// </summary>
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            uiitem_base item = (sender as FrameworkElement).DataContext as uiitem_base;

            StaticTool.begin_do_ui(this, () =>
            {

                //消除上一个
                if (lst_click != null)
                {
                    UI_INST.do_events(lst_click.events_after_click_cancel);
                }

                //选中新的
                UI_INST.do_events(item.events_after_click);
                lst_click = item;

            }, 20);
        }

        /// <summary>
        /// Does nothing when nothing is selected.
        /// </summary>
        public void SelectNone()
        {
            if (lst_click != null)
            {
                //消除上一个
                UI_INST.do_events(lst_click.events_after_click_cancel);
                lst_click = null;
            }
        }
    }
}
