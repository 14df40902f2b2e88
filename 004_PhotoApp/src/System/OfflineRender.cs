/*
 * Renders a WPF element off-screen at a given pixel size and DPI, encodes the result as PNG in
 * memory and loads it as a System.Drawing.Image; any failure yields a 1×1 bitmap instead.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System
{
    public class OfflineRender
    {
        public static System.Drawing.Image VisualToMap(UIElement uie, int save_width_pix, int save_height_pix, float dpiX = 96f, float dpiY = 96f)
        {
            try
            {
                RenderOptions.SetBitmapScalingMode(uie, BitmapScalingMode.HighQuality);
                RenderTargetBitmap bmp = new RenderTargetBitmap(save_width_pix, save_height_pix, dpiX, dpiY, PixelFormats.Pbgra32);
                // Measure and Arrange lay the element out at the target size, so one not shown in
                // any window still has a size before Render.
                uie.Measure(new System.Windows.Size(save_width_pix, save_height_pix));
                uie.Arrange(new System.Windows.Rect(0, 0, save_width_pix, save_height_pix));
                uie.UpdateLayout();
                bmp.Render(uie);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                // The stream is left open because Image.FromStream needs it for the image's
                // lifetime.
                MemoryStream ms = new MemoryStream();
                encoder.Save(ms);
                return System.Drawing.Image.FromStream(ms);
            }
            catch (Exception)
            {
                // Callers get a blank 1×1 image rather than an exception.
                return new System.Drawing.Bitmap(1, 1);
            }
        }
    }
}
