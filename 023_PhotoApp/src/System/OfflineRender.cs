/*
 * Renders a WPF element off screen into a GDI+ image of the requested pixel size.
 */
namespace System
{
    public class OfflineRender
    {
        public static System.Drawing.Image VisualToMap(System.Windows.UIElement uie, int save_width_pix, int save_height_pix, float dpiX = 96f, float dpiY = 96f)
        {
            try
            {
                System.Windows.Media.RenderOptions.SetBitmapScalingMode(uie, System.Windows.Media.BitmapScalingMode.HighQuality);
                var rtb = new System.Windows.Media.Imaging.RenderTargetBitmap(save_width_pix, save_height_pix, dpiX, dpiY, System.Windows.Media.PixelFormats.Pbgra32);
                // Measure, Arrange and UpdateLayout lay the element out at the target size first,
                // so an element not shown in any window still renders at that size.
                uie.Measure(new System.Windows.Size(save_width_pix, save_height_pix));
                uie.Arrange(new System.Windows.Rect(0d, 0d, save_width_pix, save_height_pix));
                uie.UpdateLayout();
                rtb.Render(uie);
                var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
                var ms = new System.IO.MemoryStream();
                encoder.Save(ms);
                // The MemoryStream is left open, which Image.FromStream requires for the image's
                // lifetime.
                return System.Drawing.Image.FromStream(ms);
            }
            catch (Exception)
            {
                // Any failure returns a 1×1 bitmap rather than null.
                return new System.Drawing.Bitmap(1, 1);
            }
        }
    }
}
