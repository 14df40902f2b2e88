/*
 * Shows print template previews in a scrollable column layout where each preview goes into the
 * currently shortest column. The constructor picks the templates for the item's space, keeping
 * only those matching the current photo count when that count is positive. It reads each preview
 * file's pixel size and computes a rectangle that keeps the image's aspect ratio at column width.
 * It then sets the canvas height to the tallest column. On scroll, Image elements are created only
 * for previews whose rectangles intersect the visible area, each at most once. Clicking a preview
 * sets the global current template, publishes SltPrintTmpltChanged and runs the item's
 * after-select events.
 */
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Stretch = System.Windows.Media.Stretch;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_SltPhoPrintTemplate.xaml 的互動邏輯
    /// </summary>
    public partial class UC_SltPhoPrintTemplate : UserControl
    {
        /// <summary>
        /// Maps a column index to the y coordinate where that column's last placed image ends,
        /// starting at 0.
        /// </summary>
        private Dictionary<int, double> dict_col_bottom = new Dictionary<int, double>();
        /// <summary>
        /// Keyed by preview file path, so two templates sharing one preview path make Add throw.
        /// </summary>
        private Dictionary<string, System.Drawing.Size> dict_img_size = new Dictionary<string, System.Drawing.Size>();
        /// <summary>
        /// Layout rectangle of each preview in canvas coordinates, also used for the visibility
        /// test on scroll.
        /// </summary>
        private Dictionary<string, Rect> dict_img_rect = new Dictionary<string, Rect>();
        private Dictionary<string, bool> dict_img_loaded = new Dictionary<string, bool>();

        private System.uiitem_base curr_uiitem = null;
        public UC_SltPhoPrintTemplate(System.uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            var cols = uiitem.col_count;
            var img_margin = uiitem.img_margin;
            // The width is split into cols equal columns with a margin before, between and after
            // them; for example width 800, 3 columns, margin 10 gives (800 - 40) / 3 = 253.33,
            // rounded to 253.
            var wd_per_col = Math.Round((uiitem.width - (cols + 1) * img_margin) / cols);
            for (int i = 0; i < cols; i++)
                dict_col_bottom.Add(i, 0);

            var lst_tmplt = System.GlobalInfo.curr_print_tmplt_lst[uiitem.space_name.ValStr()];
            if (System.GlobalInfo.curr_phocount > 0)
            {
                lst_tmplt = lst_tmplt.Where(a => a.pho_count == System.GlobalInfo.curr_phocount)
                .ToList();
            }
            foreach (System.uiitem_base tmplt in lst_tmplt)
            {
                dict_img_size.Add(tmplt.preview_effect_file, get_img_size(System.FileNameHelper.absolutePath(tmplt.preview_effect_file)));
            }

            foreach (var key in dict_img_size.Keys)
            {
                double min_bottom = 0;
                int idx = 0;
                if (dict_col_bottom.Any())
                {
                    min_bottom = dict_col_bottom.Min(a => a.Value);
                    // When columns tie, First returns the first matching entry, so the initial
                    // all-zero bottoms fill columns left to right.
                    idx = dict_col_bottom.First(a => a.Value == min_bottom).Key;
                }
                // The x position is (idx + 1) * margin + idx * column width, so column 1 with
                // margin 10 and width 253 starts at 273. The height scales by height/width, so a
                // 600x900 image becomes 253 * 1.5 = 379.5, which Math.Round takes to 380.
                dict_img_rect[key] = new Rect(Math.Round((double)(idx + 1) * img_margin + (double)idx * wd_per_col),
                    min_bottom + img_margin,
                    wd_per_col,
                    Math.Round((double)dict_img_size[key].Height / (double)dict_img_size[key].Width * wd_per_col));

                // Rect.Bottom is top plus height, so the next image in this column starts one
                // margin below this one.
                dict_col_bottom[idx] = dict_img_rect[key].Bottom;
            }
            var max_bottom = dict_col_bottom.Max(a => a.Value);
            // The canvas height becomes the tallest column's bottom, which sets how far the
            // ScrollViewer can scroll; no trailing margin is added.
            this.cv.Height = max_bottom;
            sv.ScrollChanged += Sv_ScrollChanged;
        }
        private bool img_load_going = false;
        private void Sv_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            this.begin_do_ui(() =>
            {
                img_load_going = true;
                try
                {
                    // The visible region in canvas coordinates runs from the vertical offset down
                    // by the viewport height, across the full viewport width.
                    var container_y_from = sv.VerticalOffset;
                    var lst_canloaded = dict_img_rect.Where(a =>
                       a.Value.IntersectsWith(new Rect(0, container_y_from, sv.ActualWidth, sv.ActualHeight))
                       ).Select(a => a.Key).ToList();
                    if (lst_canloaded.Any())
                    {
                        foreach (var key in lst_canloaded)
                        {
                            // dict_img_loaded prevents adding a second Image for a preview that
                            // earlier scrolling already created.
                            if (dict_img_loaded.ContainsKey(key) && dict_img_loaded[key])
                                continue;
                            var rect = dict_img_rect[key];
                            Image bd = new Image();
                            bd.Width = rect.Width;
                            bd.Height = rect.Height;
                            bd.Stretch = Stretch.Fill;
                            // The bitmap is decoded at the rectangle width times img_decode_scl,
                            // rather than at the file's full size.
                            bd.Source = System.UI_INST.ToBitmapImg_Static(System.FileNameHelper.absolutePath( key), rect.Width * System.GlobalInfo.img_decode_scl, false);
                            // The path in Tag is the link back to the template when the image is
                            // clicked.
                            bd.Tag = key;
                            bd.MouseLeftButtonDown += Bd_MouseLeftButtonDown;
                            Canvas.SetLeft(bd, rect.Left);
                            Canvas.SetTop(bd, rect.Top);
                            cv.Children.Add(bd);
                            dict_img_loaded[key] = true;
                        }
                    }
                }
                finally
                {
                    img_load_going = false;
                }
            }, 50);
        }
        private System.Drawing.Size get_img_size(string imagePath)
        {
            // Image.FromStream with validation turned off reads the dimensions while the stream is
            // still open, and both objects are disposed before returning.
            using (FileStream stream = new FileStream(imagePath, FileMode.Open, FileAccess.Read))
            {
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream, false, false))
                {
                    int width = image.Width;
                    int height = image.Height;
                    return new System.Drawing.Size(image.Width, image.Height);
                }
            }
        }
        private void Bd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img_file = (sender as Image).Tag.ToString();
            // FirstOrDefault gives null when no template in this space has that preview path, and
            // that null then becomes the current template and is published.
            var ctmplt = System.GlobalInfo.curr_print_tmplt_lst[curr_uiitem.space_name.ValStr()].FirstOrDefault(a => a.preview_effect_file == img_file);
            System.GlobalInfo.curr_print_tmplt = ctmplt;
            MsgManager.PublishMsgAsyn(PubMsgType.SltPrintTmpltChanged, System.GlobalInfo.curr_print_tmplt);

            // The configured follow-up events run only after the selection has been stored
            // globally and published.
            System.UI_INST.do_events(curr_uiitem.events_after_sltone);
        }
    }
}
