/*
 * Lays out the images in GlobalInfo.dir_phohist as columns inside a scroll viewer and creates
 * Image elements only for tiles that scroll into view. The constructor reads each file's pixel
 * size, puts each image into the column with the lowest bottom, scaled to the shared column width,
 * and sets the canvas height to the tallest column. Sv_ScrollChanged finds the layout rectangles
 * that cross the visible area and adds an Image for each one not yet shown. A click stores that
 * image's path in GlobalInfo and runs the item's after-select events.
 */
using Lib.Model;
using PhotoApp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using uiitem_base = System.uiitem_base;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PhoHist.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PhoHist : UserControl
    {
        /// <summary>
        /// Maps a column index to the y of the bottom of the last image placed in it; every column
        /// starts at 0.
        /// </summary>
        private Dictionary<int, double> dict_col_bottom = new Dictionary<int, double>();

        private Dictionary<string, System.Drawing.Size> dict_img_size = new Dictionary<string, System.Drawing.Size>();

        private Dictionary<string, Rect> dict_img_rect = new Dictionary<string, Rect>();

        private Dictionary<string, bool> dict_img_loaded = new Dictionary<string, bool>();

        private uiitem_base curr_uiitem = null;

        public UC_PhoHist(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;


            //根据当前需分列数和宽度计算每个img大小和坐标
            var colcnt = uiitem.col_count;
            var margin_outer = uiitem.img_margin;
            // Column width shared by all tiles: with width 1000, 3 columns and margin 10, it is
            // (1000 - 4*10) / 3 = 320.
            var margin_w = Math.Round((uiitem.width - (colcnt + 1) * margin_outer) / colcnt);
            for (int i = 0; i < colcnt; i++)
                dict_col_bottom.Add(i, 0);

            var dir = GlobalInfo.dir_phohist;
            // Every file in the folder is read as an image for its size; a file that cannot be
            // read as an image is skipped.
            var files = Directory.GetFiles(dir);
            foreach (var f in files)
            {
                try
                {
                    dict_img_size.Add(f, get_img_size(f));
                }
                catch (Exception)
                {
                    continue;
                }
            }

            foreach (var img in dict_img_size.Keys)
            {
                var min_bottom = 0.0;
                var col = 0;//col为从0起始的序列
                if (dict_col_bottom.Any())
                {
                    min_bottom = dict_col_bottom.Min(a => a.Value);
                    // Picks a column with the lowest bottom; on a tie, the first such entry is
                    // used.
                    col = dict_col_bottom.First(a => a.Value == min_bottom).Key;
                }

                // With margin 10 and width 320, column 1 gets x = 2*10 + 1*320 = 340, and a
                // 4000x3000 image gets height round(3000 / 4000 * 320) = 240, placed 10 below that
                // column's bottom.
                dict_img_rect[img] = new Rect(Math.Round((col + 1) * margin_outer + col * margin_w),//横坐标第几侧 * 外边距 + 列数 * img宽度
                    min_bottom + margin_outer,
                    margin_w,
                    Math.Round(dict_img_size[img].Height * 1.0 / dict_img_size[img].Width * margin_w));

                dict_col_bottom[col] = dict_img_rect[img].Bottom;
            }
            //================================

            var maxbottom = dict_col_bottom.Max(a => a.Value);
            // The canvas is as tall as the tallest column, and this height gives the scroll viewer
            // its range.
            this.cv.Height = maxbottom;

            this.sv.ScrollChanged += Sv_ScrollChanged;
        }

        private bool img_load_going = false;
        /// <summary>
        /// 滚动方法
        /// </summary>
        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                this.img_load_going = true;

                try
                {
                    var container_y_from = this.sv.VerticalOffset;
                    //获取与可视区域绘图区交集
                    var cont_img = dict_img_rect.Where(a => a.Value.IntersectsWith(new Rect(0, container_y_from, this.sv.ActualWidth, this.sv.ActualHeight)))
                        .Select(a => a.Key)
                        .ToList();

                    //绘制读取img控件
                    if (cont_img.Any())
                    {
                        foreach (var p in cont_img)
                        {
                            // dict_img_loaded gives each path a single Image, so scrolling back
                            // over shown tiles adds nothing; added images stay on the canvas.
                            if (dict_img_loaded.ContainsKey(p) && dict_img_loaded[p]) continue;

                            var rect = dict_img_rect[p];
                            var img = new Image()
                            {
                                Width = rect.Width,
                                Height = rect.Height,
                                Stretch = System.Windows.Media.Stretch.Fill,
                                Source = UI_INST.ToBitmapImg_Static(p.absolutePath(), rect.Width * GlobalInfo.img_decode_scl),
                                Tag = p
                            };
                            img.MouseLeftButtonDown += Bd_MouseLeftButtonDown;
                            Canvas.SetLeft(img, rect.Left);
                            Canvas.SetTop(img, rect.Top);
                            this.cv.Children.Add(img);

                            dict_img_loaded[p] = true;
                        }
                    }
                }
                finally
                {
                    this.img_load_going = false;
                }

            }, once_time_ms: 50);//50ms执行一次
        }

        private System.Drawing.Size get_img_size(string imagePath)
        {
            // Both flags are false, so embedded colour management and image-data validation are
            // off; a file that is not an image throws, and the constructor skips it.
            using (var stream = new System.IO.FileStream(imagePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                using (var image = System.Drawing.Image.FromStream(stream, false, false))
                {
                    return new System.Drawing.Size(image.Width, image.Height);
                }
            }
        }

        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag set when the Image was created holds the file path.
            var path = (sender as Image).Tag.ToString();
            GlobalInfo.Curr_ImgPath_PhoHistOne = path;
            UI_INST.do_events(curr_uiitem.events_after_sltone);
        }
    }


}
