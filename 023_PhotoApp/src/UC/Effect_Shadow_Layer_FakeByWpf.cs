/*
 * Produces shadow bitmaps for UWP by drawing them with WPF: GetBlurEffectBorder builds a coloured,
 * inset panel with a WPF drop shadow, VisualToMap renders it offscreen to a System.Drawing image,
 * ConvertDrawingImageToBitmapImageUwp_Bs turns that into PNG bytes, and UI_INST_Uwp.GetImageFrame
 * yields a UWP BitmapImage. Get runs that chain once per size, margin and corner, keeps the result
 * in a static dictionary guarded by a lock, and wraps it in an Image scaled so the bitmap's panel
 * area covers the target less a 1-pixel border. Get2 applies the same scaling to a bitmap the
 * caller supplies.
 */
using Lib.Trans;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;
using Drawing = System.Drawing;
using Ui = Windows.UI;
using BitmapImage = Windows.UI.Xaml.Media.Imaging.BitmapImage;

namespace PhotoApp.UC
{
    public class Effect_Shadow_Layer_FakeByWpf
    {
        /// <summary>
        /// Cache of decoded shadow bitmaps keyed by "width,height,margin,corner"; this class only
        /// adds entries, so each key stays for the life of the process.
        /// </summary>
        private static Dictionary<string, BitmapImage> key_blurmapimg_dict = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Serialises Get so the lookup, the render and the insert happen as one step and two
        /// callers asking for the same key do not both render it.
        /// </summary>
        private static object get_locker = new object();

        public static Ui.Xaml.Controls.Image Get(System.uiitem_base uitem, double margin)
        {
            lock (get_locker)
            {
                try
                {
                    var targetWidth = uitem.width;
                    var targetHeight = uitem.height;
                    // Corner is truncated to an int, so corners of 8 and 8.7 share one cache entry
                    // and one rendered radius.
                    var corner = (int)uitem.corner;

                    // Example key for a 200×100 item with margin 20 and corner 8: "200,100,20,8".
                    var mapPhotoKey = string.Join(",", uitem.width, uitem.height, margin, corner);

                    BitmapImage bdimg = null;

                    if (key_blurmapimg_dict.ContainsKey(mapPhotoKey) == false)
                    {
                        // The bitmap is rendered at the item's size cast to whole pixels, with the
                        // shadow panel inset by margin inside it.
                        var draw_img = VisualToMap(GetBlurEffectBorder(margin, targetWidth, targetHeight, corner), (int)targetWidth, (int)targetHeight);
                        byte[] bytes = ConvertDrawingImageToBitmapImageUwp_Bs(draw_img);
                        // Decoded synchronously, because an await cannot sit inside a lock.
                        key_blurmapimg_dict[mapPhotoKey] = UI_INST_Uwp.GetImageFrame(bytes);
                    }

                    bdimg = key_blurmapimg_dict[mapPhotoKey];

                    double border_real = 1;
                    // scaleX is the total scale that fits the bitmap's inner panel, PixelWidth
                    // less the margin on both sides, into the target width less a 1-pixel border
                    // on each side; for a 200-wide target, margin 20 and a 200-pixel bitmap it is
                    // (200 − 2) / (200 − 40) = 198 / 160 = 1.2375.
                    var scaleX = (targetWidth - border_real * 2 ) / (bdimg.PixelWidth - margin * 2);
                    var scaleY = (targetHeight - border_real * 2 ) / (bdimg.PixelHeight - margin * 2);

                    // widthScale is the stretch that Stretch.Fill already applies when the bitmap
                    // fills Width; dividing by it leaves only the extra factor for the
                    // RenderTransform, so in the example 1.2375 / (200 / 200) stays 1.2375.
                    var widthScale = targetWidth / bdimg.PixelWidth;
                    var heightScale = targetHeight / bdimg.PixelHeight;

                    var scaleX_s = scaleX / widthScale;
                    var scaleY_s = scaleY / heightScale;

                    // The scale is centred, so the enlarged bitmap grows evenly on all sides: its
                    // shadow margin spills past the Image's bounds while the panel lines up with
                    // the target.
                    var img = new Ui.Xaml.Controls.Image
                    {
                        Width = targetWidth,
                        Height = targetHeight,
                        HorizontalAlignment = Ui.Xaml.HorizontalAlignment.Center,
                        VerticalAlignment = Ui.Xaml.VerticalAlignment.Center,
                        Source = bdimg,

                        Stretch = Ui.Xaml.Media.Stretch.Fill,
                        RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
                        RenderTransform = new Ui.Xaml.Media.ScaleTransform()
                        {
                            ScaleX = scaleX_s,
                            ScaleY = scaleY_s
                        }
                    };

                    return img;
                }
                catch (Exception ex)
                {
                    // Any failure is logged and null is returned, so callers must handle a null
                    // Image.
                    System.Loger.error(ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// Same sizing as Get for a bitmap the caller already holds; it neither reads nor fills the
        /// cache and takes no lock.
        /// </summary>
        public static Ui.Xaml.Controls.Image Get2(BitmapImage image, System.uiitem_base uitem, double margin)
        {
            try
            {
                var targetWidth = uitem.width;
                var targetHeight = uitem.height;
                var corner = (int)uitem.corner;

                var mapPhotoKey = string.Join(",", uitem.width, uitem.height, margin, corner);

                double border_real = 1;
                var scaleX = (targetWidth - border_real * 2) / (image.PixelWidth - margin * 2);
                var scaleY = (targetHeight - border_real * 2) / (image.PixelHeight - margin * 2);

                var widthScale = targetWidth / image.PixelWidth;
                var heightScale = targetHeight / image.PixelHeight;

                var scaleX_s = scaleX / widthScale;
                var scaleY_s = scaleY / heightScale;

                var img = new Ui.Xaml.Controls.Image
                {
                    Width = targetWidth,
                    Height = targetHeight,
                    HorizontalAlignment = Ui.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = Ui.Xaml.VerticalAlignment.Center,
                    Source = image,

                    Stretch = Ui.Xaml.Media.Stretch.Fill,
                    RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
                    RenderTransform = new Ui.Xaml.Media.ScaleTransform()
                    {
                        ScaleX = scaleX_s,
                        ScaleY = scaleY_s
                    }
                };

                return img;
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                return null;
            }
        }
        /// <summary>
        /// Saves the image as PNG, writes the bytes into a WinRT in-memory stream, and rewinds it
        /// to 0 so SetSource reads from the first byte; it returns null on failure.
        /// </summary>
        public static async Task< BitmapImage > ConvertDrawingImageToBitmapImageUwp(System.Drawing.Image drawingImage)
        {
            try
            {
                using ( InMemoryRandomAccessStream ms = new InMemoryRandomAccessStream() )
                {
                    using ( MemoryStream ms2 = new MemoryStream() )
                    {
                        // Drawing.Image转换成Stream
                        drawingImage.Save(ms2, ImageFormat.Png);
                        var bytes = ms2.ToArray();
                        InMemoryRandomAccessStream ms3 = new InMemoryRandomAccessStream();
                        await ms3.WriteAsync(bytes.AsBuffer());
                        ms3.Seek(0);

                        BitmapImage bitmapImage = new BitmapImage();
                        bitmapImage.SetSource(ms3);

                        return bitmapImage;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Synchronous path used by Get: returns the image encoded as PNG bytes, or null if saving
        /// fails.
        /// </summary>
        public static byte[] ConvertDrawingImageToBitmapImageUwp_Bs(System.Drawing.Image drawingImage)
        {
            try
            {
                using ( InMemoryRandomAccessStream ms = new InMemoryRandomAccessStream() )
                {
                    using ( MemoryStream ms2 = new MemoryStream() )
                    {
                        // Drawing.Image转换成Stream
                        drawingImage.Save(ms2, ImageFormat.Png);
                        var bytes = ms2.ToArray();
                        return bytes;
                    }
                }
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Builds the WPF element that gets rendered into the shadow bitmap: an outer Border of the
        /// full target size holding an inner Border inset by margin on every side. The inset leaves
        /// room inside the render area for the shadow, whose blur radius equals margin.
        /// </summary>
        public static Border GetBlurEffectBorder(double margin, double targetWidth, double targetHeight, int corner = 0)
        {
            System.Windows.Media.Color color = System.Windows.Media.Colors.White;

            try
            {
                var enableColor = "255,255,255,255";
                // The panel colour comes from the "bg-mask-color" setting when it is non-empty,
                // else from "255,255,255,255", and is parsed by StaticTool.ToColor.
                var api_set_color = CfgHelper.GetCommonSetVal("bg-mask-color", "");
                if (string.IsNullOrEmpty(api_set_color) == false)
                {
                    enableColor = api_set_color;
                }

                color = StaticTool.ToColor(enableColor);

                // In WPF a Direction of 315 with ShadowDepth 8 offsets the shadow 8 units toward
                // the lower right; RenderingBias.Quality favours quality over speed.
                var bd = new Border()
                {
                    Width = targetWidth,
                    Height = targetHeight,

                    Child = new Border()
                    {
                        CornerRadius = new CornerRadius(corner),
                        Background = new SolidColorBrush(color),
                        Margin = new Thickness(margin),
                        Effect = new System.Windows.Media.Effects.DropShadowEffect()
                        {
                            Color = System.Windows.Media.Colors.Black,
                            Direction = 315,
                            BlurRadius = margin,
                            ShadowDepth = 8,
                            Opacity = 0.80,
                            RenderingBias = RenderingBias.Quality
                        }
                    }
                };

                return bd;
            }
            catch (Exception ex)
            {
                // On failure null is returned, and in Get that null goes straight to VisualToMap.
                System.Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Renders a WPF element offscreen: it is measured and arranged at the requested pixel
        /// size, drawn into a premultiplied BGRA RenderTargetBitmap at the given DPI, encoded as
        /// PNG and loaded back as a System.Drawing image. At the default 96 DPI one layout unit
        /// equals one pixel.
        /// </summary>
        public static Drawing.Image VisualToMap(UIElement uie, int save_width_pix, int save_height_pix, float dpiX = 96, float dpiY = 96)
        {
            Drawing.Image imgdraw = null;

            try
            {
                RenderOptions.SetBitmapScalingMode(uie, BitmapScalingMode.HighQuality);
                RenderTargetBitmap bmp = new RenderTargetBitmap(save_width_pix, save_height_pix, dpiX, dpiY, PixelFormats.Pbgra32);
                // Measure and Arrange must run before Render, since the element sits in no window
                // and would otherwise have no layout size.
                uie.Measure(new Size(save_width_pix, save_height_pix));
                uie.Arrange(new Rect(0, 0, save_width_pix, save_height_pix));
                uie.UpdateLayout();
                bmp.Render(uie);

                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bmp));
                var output = new MemoryStream();
                encoder.Save(output);

                imgdraw = Drawing.Image.FromStream(output);
                return imgdraw;
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                // On failure a 1×1 bitmap is returned instead of null, so a caller that encodes
                // the result still gets an image.
                return new Drawing.Bitmap(1, 1);
            }
        }
    }
}
