/*
 * Renders one placeholder cover image per label: a fixed comma-separated list is split, and each
 * entry is drawn as black centered text on a light blue 555×555 bitmap, then saved as a .jpg named
 * after that label. Every iteration creates its own bitmap and graphics context, so nothing is
 * shared between labels.
 */
using System;

namespace PhotoApp.Tool
{
    class ImgCreator
    {
        internal static void test()
        {
            string[] gifs = "普通-客户端视频,普通-ai视频,普通-客户端视频-相框,普通-ai视频-相框,普通-客户端视频-相框-音乐,普通-ai视频-相框-音乐,片头片尾-客户端视频,片头片尾-客户端视频-相框,片头片尾-客户端视频-相框-音频,Gif,背景图+Gif,背景视频+Gif,背景视频+Gif+相框图,背景视频+Gif+Gif".Split(',');
            foreach (var gif in gifs)
            {
                // 创建并设置位图画布
                var bitmap = new System.Drawing.Bitmap(555, 555);
                var graphics = System.Drawing.Graphics.FromImage(bitmap);
                graphics.Clear(System.Drawing.Color.LightBlue);//填充背景

                // 加载字体并设置文字格式
                using (var font = new System.Drawing.Font("微软雅黑", 40))
                {
                    var format = new System.Drawing.StringFormat()
                    {
                        Alignment = System.Drawing.StringAlignment.Center,
                        LineAlignment = System.Drawing.StringAlignment.Center,
                        Trimming = System.Drawing.StringTrimming.Word
                    };

                    // 定义文字区域（边距40px）
                    var margin = 40;
                    // With a 40px margin the text box is 475×475 at (40,40), and word trimming
                    // cuts off long labels at a word boundary instead of letting them run outside
                    // the box.
                    var textRect = new System.Drawing.RectangleF(margin, margin, bitmap.Width - 2 * margin, bitmap.Height - 2 * margin);

                    // 绘制居中文本
                    graphics.DrawString(gif, font, System.Drawing.Brushes.Black, textRect, format);
                }

                // 释放资源并保存
                graphics.Dispose();
                bitmap.Save(@"C:\Users\weldavel\Pictures\封面1\"+gif+".jpg");
            }
        }
    }
}
