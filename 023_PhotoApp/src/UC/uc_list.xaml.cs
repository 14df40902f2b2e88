/*
 * Lays out child images as a column-packed list and creates the images lazily while scrolling. The
 * constructor reads each child file's pixel size and works out a shared column width. It then
 * places every image into the column whose bottom is currently highest on the canvas, and sets the
 * canvas height to the tallest column. Each scroll change, after a 50 ms delay, creates an Image
 * for every placed rectangle in the visible band that has not been loaded yet. Clicking an image
 * runs its item's after-click events.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Stretch = System.Windows.Media.Stretch;

namespace PhotoApp.UC
{
    /// <summary>
    ///图片列表
    /// </summary>
    public partial class UC_List : UserControl, IUIList
    {
        /// <summary>
        /// Maps a column index to the y coordinate where that column's next image would start.
        /// </summary>
        Dictionary<int, double> dict_col_bottom = new Dictionary<int, double>();
        /// <summary>
        /// Holds each child's pixel size; unreadable or missing files count as 1 by 1, so they
        /// become squares.
        /// </summary>
        Dictionary<uiitem_base, System.Drawing.Size> dict_img_size = new Dictionary<uiitem_base, System.Drawing.Size>();
        Dictionary<uiitem_base, Rect> dict_img_rect = new Dictionary<uiitem_base, Rect>();
        Dictionary<uiitem_base, bool> dict_img_loaded = new Dictionary<uiitem_base, bool>();

        uiitem_base curr_uiitem = null;
        public UC_List(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            try
            {
                //生成图片小块的坐标
                var col_count = uiitem.col_count;
                var img_margin = uiitem.img_margin;

                // Example: a width of 500, 3 columns and a margin of 10 give (500 - 40) / 3 =
                // 153.33, rounded to 153. With col_count 0 no columns are added; the later Max
                // call on the empty dictionary throws, and the catch leaves the list empty with no
                // scroll handler.
                var item_w = Math.Round((uiitem.width - (col_count + 1) * img_margin) / col_count);

                for (int i = 0; i < col_count; i++)
                    dict_col_bottom.Add(i, 0);

                //生成图片块
                var childs = uiitem.ele_childs;

                if (childs != null)
                {
                    foreach (var u in childs)
                    {
                        System.Drawing.Size sz;
                        // file_path is taken relative to the application base directory.
                        try { sz = get_img_size(AppDomain.CurrentDomain.BaseDirectory + u.file_path); }
                        catch (Exception) { sz = new System.Drawing.Size(1, 1); }
                        // Add throws if the same child object appears twice, and the outer catch
                        // then abandons the whole layout.
                        dict_img_size.Add(u, sz);
                    }
                }

                //逐一安排图片位置
                foreach (var k in dict_img_size.Keys)
                {
                    var min_bottom = 0d;
                    int col_index = 0;
                    if (dict_col_bottom.Any())
                    {
                        min_bottom = dict_col_bottom.Min(a => a.Value);
                        // Ties between equally low columns go to the first column found.
                        col_index = dict_col_bottom.First(a => a.Value == min_bottom).Key;
                    }

                    // An 800 by 600 image gives scl 0.75, so with an item width of 153 its height
                    // is 114.75, rounded to 115.
                    var scl = ((double)dict_img_size[k].Height) / ((double)dict_img_size[k].Width);
                    var h = (scl * item_w);

                    // A positive fixed item height replaces the aspect-derived height, so images
                    // are fitted by Uniform stretch inside it.
                    if (curr_uiitem.fix_itemheight > 0)
                    {
                        h = curr_uiitem.fix_itemheight;
                    }

                    // x is (col + 1) * margin + col * item_w, so column 1 with a margin of 10
                    // starts at 20 + 153 = 173; y leaves one margin below the column's previous
                    // bottom.
                    dict_img_rect[k] = new Rect(Math.Round((col_index + 1) * img_margin + col_index * item_w), min_bottom + img_margin, item_w, Math.Round(h));

                    dict_col_bottom[col_index] = dict_img_rect[k].Bottom;
                }

                var maxbottom = dict_col_bottom.Max(a => a.Value);
                // The canvas height sets the scroll extent; no margin is added below the tallest
                // column.
                cv.Height = maxbottom;

                // ScrollChanged also fires when the extent or viewport changes, which triggers the
                // first load once the list is laid out.
                sv.ScrollChanged += Sv_ScrollChanged;

            }
            catch (Exception)
            {
                //ignore
            }
        }

        bool img_load_going = false;
        void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                //配合延迟50毫秒，稍后执行以减少卡顿
                img_load_going = true;
                try
                {
                    //得到容器范围
                    var container_y_from = sv.VerticalOffset;
                    //找到符合范围的图片，加载
                    var imgs_show = dict_img_rect.Where(a => a.Value.IntersectsWith(new Rect(0, container_y_from, sv.ActualWidth, sv.ActualHeight))).Select(a => a).ToList();

                    if (imgs_show.Any())
                    {
                        foreach (var t in imgs_show)
                        {
                            // Once created, an image stays on the canvas, so each child gets
                            // exactly one Image however often it scrolls into view.
                            if (dict_img_loaded.ContainsKey(t.Key) && dict_img_loaded[t.Key]) continue;
                            dict_img_loaded[t.Key] = true;

                            var rc = dict_img_rect[t.Key];

                            Image bd = new Image();
                            bd.DataContext = t.Key;
                            bd.Width = rc.Width;
                            bd.Height = rc.Height;
                            bd.Stretch = Stretch.Uniform;
                            // The decode width scales with the displayed width by img_decode_scl.
                            bd.Source = UI_INST.ToBitmapImg(t.Key, rc.Width * GlobalInfo.img_decode_scl);
                            bd.Tag = t;
                            bd.MouseLeftButtonDown += Bd_MouseLeftButtonDown;

                            Canvas.SetLeft(bd, rc.Left);
                            Canvas.SetTop(bd, rc.Top);

                            cv.Children.Add(bd);
                        }
                    }

                }
                finally
                {
                    img_load_going = false;
                }

            }, 50);
        }



        /// <summary>
        /// 获得图片大小
        /// </summary>
        /// <param name="imagePath"></param>
        /// <returns></returns>
        System.Drawing.Size get_img_size(string imagePath)
        {
            // A blank or missing path yields 1 by 1, the same square fallback the constructor uses
            // on errors.
            if (string.IsNullOrWhiteSpace(imagePath) || !System.IO.File.Exists(imagePath)) return new System.Drawing.Size(1, 1);

            using (System.IO.FileStream stream = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream, false, false))
            {
                return new System.Drawing.Size(image.Width, image.Height);
            }
        }

        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DataContext was set to the child item when the image was created, so the click runs
            // that item's events.
            var ui = (sender as Image).DataContext as uiitem_base;
            UI_INST.do_events(ui.events_after_click);
        }

        public void SelectNone()
        {
            //基类占位
        }
    }
}
