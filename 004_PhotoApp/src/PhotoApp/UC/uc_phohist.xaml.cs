/*
 * Lays out each readable image file in GlobalInfo.dir_phohist as a fixed-width multi-column
 * masonry wall, adding image controls only as they come into view. The constructor reads each
 * file's pixel size, then places the images in turn into the column whose bottom is currently
 * lowest. It stores each image's rectangle and sizes the canvas to the tallest column.
 * Sv_ScrollChanged creates an Image control for each stored rectangle that meets the visible area
 * and marks it loaded so it is added once. Clicking an image records its path in GlobalInfo and
 * runs the item's selection events.
 */
using Lib.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PhoHist.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PhoHist : UserControl
    {
        uiitem_base curr_uiitem;

        /// <summary>
        /// Maps a column index to the y of the bottom of its lowest placed image.
        /// </summary>
        Dictionary<int, double> dict_col_bottom = new Dictionary<int, double>();

        Dictionary<string, System.Drawing.Size> dict_img_size = new Dictionary<string, System.Drawing.Size>();

        /// <summary>
        /// Canvas rectangle for each image path, computed once in the constructor.
        /// </summary>
        Dictionary<string, Rect> dict_img_rect = new Dictionary<string, Rect>();

        Dictionary<string, bool> dict_img_loaded = new Dictionary<string, bool>();

        public UC_PhoHist(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            int col_count = uiitem.col_count;
            int img_margin = uiitem.img_margin;
            double wd_all = uiitem.width;
            double wd_all_no_margin = wd_all - (col_count + 1) * img_margin;
            // Example: width 1000, 3 columns and margin 10 give (1000 - 40) / 3 = 320 px per
            // column.
            double one_item_width = Math.Round(wd_all_no_margin / col_count);

            for (int i = 0; i < col_count; i++)
            {
                dict_col_bottom.Add(i, 0);
            }

            // Every file in the folder is read as an image for its size. A file that cannot be
            // read as an image is skipped.
            string[] imgs = Directory.GetFiles(GlobalInfo.dir_phohist);
            foreach (string img in imgs)
            {
                try
                {
                    dict_img_size.Add(img, get_img_size(img));
                }
                catch (Exception)
                {
                }
            }


            foreach (string imgKey in dict_img_size.Keys)
            {
                double min_bottom = 0;
                int k = 0;
                if (dict_col_bottom.Any())
                {
                    // Each image goes to the shortest column; on a tie, the first column found
                    // with that bottom is used.
                    min_bottom = dict_col_bottom.Min(a => a.Value);
                    k = dict_col_bottom.First(a => a.Value == min_bottom).Key;
                }

                // Left adds margins and earlier column widths, top sits one margin below the
                // column's bottom, and height keeps the aspect ratio. With the 320 width above,
                // column 1 starts at round(2*10 + 320) = 340, and an 800x600 image is 600/800*320
                // = 240 tall.
                Rect rc = new Rect(Math.Round((k + 1) * img_margin + k * one_item_width), min_bottom + img_margin, one_item_width, Math.Round(dict_img_size[imgKey].Height * 1.0 / (dict_img_size[imgKey].Width) * one_item_width));
                dict_img_rect[imgKey] = rc;
                dict_col_bottom[k] = rc.Bottom;
            }

            // The canvas needs an explicit height so the ScrollViewer has an extent to scroll
            // over.
            double all_height = dict_col_bottom.Max(a => a.Value);
            cv.Height = all_height;

            sv.ScrollChanged += Sv_ScrollChanged;
        }

        bool img_load_going = false;
        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                img_load_going = true;
                try
                {
                    double container_y_from = sv.VerticalOffset;
                    // The visible area is the viewport's width and height starting at the current
                    // vertical offset, in canvas coordinates.
                    var arr = dict_img_rect.Where(a => a.Value.IntersectsWith(new Rect(0, container_y_from, sv.ActualWidth, sv.ActualHeight))).Select(a => a.Key).ToList();
                    if (arr.Any())
                    {
                        foreach (var ele in arr)
                        {
                            // Skipping loaded images keeps repeated scroll events from stacking
                            // duplicates on the canvas.
                            if (dict_img_loaded.ContainsKey(ele) && dict_img_loaded[ele])
                            {
                                continue;
                            }

                            var r = dict_img_rect[ele];

                            System.Windows.Controls.Image cimg = new System.Windows.Controls.Image();
                            cimg.Width = r.Width;
                            cimg.Height = r.Height;
                            cimg.Stretch = Stretch.Fill;
                            cimg.Source = UI_INST.ToBitmapImg_Static(FileNameHelper.absolutePath(ele), r.Width * GlobalInfo.img_decode_scl, false);
                            // The Tag keeps the file path so the click handler knows which image
                            // was chosen.
                            cimg.Tag = ele;
                            cimg.MouseLeftButtonDown += Bd_MouseLeftButtonDown;

                            Canvas.SetLeft(cimg, r.Left);
                            Canvas.SetTop(cimg, r.Top);
                            cv.Children.Add(cimg);
                            dict_img_loaded[ele] = true;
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
        /// 获取图片尺寸
        /// </summary>
        /// <param name="imagePath">图片文件路径</param>
        /// <returns>图片的宽度和高度</returns>
        private System.Drawing.Size get_img_size(string imagePath)
        {
            using (System.IO.FileStream fs = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            using (System.Drawing.Image img = System.Drawing.Image.FromStream(fs, false, false)) // 不验证位图数据
            {
                int width = img.Width;
                int height = img.Height;

                return new System.Drawing.Size(width, height);
            }
        }

        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The path is stored before the events run, so events that read
            // Curr_ImgPath_PhoHistOne see this image.
            GlobalInfo.Curr_ImgPath_PhoHistOne = (sender as System.Windows.Controls.Image).Tag.ToString();
            UI_INST.do_events(curr_uiitem.events_after_sltone);
        }
    }
}
