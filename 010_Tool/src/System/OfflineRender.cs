/*
 * Rasterizes WPF content into System.Drawing images. GetCompassVisualBitmap parses path markup
 * into a Geometry and draws it into a DrawingVisual scaled to a requested pixel height. It then
 * passes the visual through SaveUsingEncoder and GetPixels to get a PixelColor grid, which
 * setColor copies into a GDI+ Bitmap pixel by pixel. VisualToMap instead lays out a UIElement at a
 * fixed size and round-trips it through PNG. GetCompassVisualBitmap returns a 1×1 bitmap when it
 * has no path data, and VisualToMap returns one when rendering throws.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Animation;

namespace System
{
    public class OfflineRender
    {
        public static System.Drawing.Bitmap GetCompassVisualBitmap(System.Windows.Media.Brush bs_back, System.Windows.Media.Brush bs_fore, string pathData, int saveHeight)
        {
            // Null, empty or whitespace-only path data yields a 1×1 placeholder without parsing
            // anything.
            if (string.IsNullOrWhiteSpace(pathData))
            {
                return new System.Drawing.Bitmap(1, 1);
            }
            Geometry g = Geometry.Parse(pathData);           
            Rect b = g.Bounds;
            // Scales so the geometry's bounds fill saveHeight, with the width following the aspect
            // ratio: bounds of 50×100 with saveHeight 200 give zoom 2 and saveWidth 100.
            double zoom = saveHeight / b.Height;
            int saveWidth = (int)Math.Round(b.Width * zoom);
            DrawingVisual dv = new DrawingVisual();
            DrawingContext dc = dv.RenderOpen();
            // Scale first, then shift by the scaled bounds origin, so the bounds' top-left lands
            // at (0,0): with X=10, Y=20 and zoom 2, (10,20) scales to (20,40) and the offset of
            // (-20,-40) moves it to the origin.
            TransformGroup  tg = new TransformGroup();
            tg.Children.Add(new ScaleTransform() { CenterX = 0, CenterY = 0, ScaleX = zoom, ScaleY = zoom });
            tg.Children.Add(
                new MatrixTransform() { Matrix = new Matrix() { OffsetX = -b.X * zoom, OffsetY = -b.Y * zoom } }

                );
            dc.PushTransform(tg);
            // The background is filled before the geometry, so the shape is painted on top of it.
            dc.DrawRectangle(bs_back, new Pen(bs_back,1), new Rect(0, 0, saveWidth, saveHeight));
            dc.DrawGeometry(bs_fore, new Pen(bs_fore, 1), g);
            RenderTargetBitmap bmp = new RenderTargetBitmap(180, 180, 96, 96, PixelFormats.Pbgra32);
            bmp.Render(dv);
            // Closing the context commits the drawing to dv, and SaveUsingEncoder renders dv only
            // after this point.
            dc.Close();
            return setColor(SaveUsingEncoder(dv, new PngBitmapEncoder(),new Size(saveWidth,saveHeight)));
        }
        public static System.Drawing.Image VisualToMap(System.Windows.UIElement uie, int save_width_pix, int save_height_pix, int dpi = 96)
        {
            try
            {
                RenderOptions.SetBitmapScalingMode(
                    uie, BitmapScalingMode.HighQuality);

                RenderTargetBitmap renderTargetBitmap =
                        new RenderTargetBitmap(save_width_pix, save_height_pix,dpi,dpi, PixelFormats.Pbgra32);
                // Measure and Arrange at the target size give the element a layout even when it is
                // not hosted in a window, so Render captures it at exactly save_width_pix ×
                // save_height_pix.
                uie.Measure(new Size(save_width_pix, save_height_pix));
                uie.Arrange(new Rect(0, 0, save_width_pix, save_height_pix));
                uie.UpdateLayout();
                renderTargetBitmap.Render(uie);


                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));
                // The stream is left open because GDI+ reads from the source stream for the
                // lifetime of an Image created by FromStream.
                MemoryStream ms = new MemoryStream();
                encoder.Save(ms);

                return System.Drawing.Image.FromStream(ms);

            }catch(Exception ex)
            {
                // Any failure in layout, rendering or encoding yields a 1×1 empty bitmap instead
                // of an exception.
                return new System.Drawing.Bitmap(1, 1);
            }
        }
        /// <summary>
        /// Copies a [column, row] grid into a new 96-DPI Bitmap of the same size, passing each
        /// stored channel to Color.FromArgb unchanged; the outer loop walks columns and the inner
        /// loop walks rows.
        /// </summary>
        private static System.Drawing.Bitmap setColor(PixelColor[,] pixel)
        {
            int width = pixel.GetLength(0);
            int height = pixel.GetLength(1);
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(width, height);
            bmp.SetResolution(96, 96);
            int i = 0;
            for (int x=0;x< width;x++)
            {
                for(int y=0;y< bmp.Height;y++)
                {
                    bmp.SetPixel(x, y, System.Drawing.Color.FromArgb(pixel[x,y].Alpha, pixel[x, y].Red, pixel[x, y].Green, pixel[x, y].Blue));
                    i++;
                }
               
            }

            return bmp;
        }

        /// <summary>
        /// Renders the visual at 96 DPI into a bitmap of m_PageSize, with fractions truncated by
        /// the int casts. It adds the frame to the given encoder and returns the frame's pixels as
        /// read by GetPixels.
        /// </summary>
        private static PixelColor[,] SaveUsingEncoder(Visual visual, BitmapEncoder encoder,Size m_PageSize)
        {
            RenderOptions.SetBitmapScalingMode(
                   visual, BitmapScalingMode.HighQuality
                   );
            RenderTargetBitmap bitmap = new RenderTargetBitmap(
                (int)m_PageSize.Width, (int)m_PageSize.Height,
                96, 96, PixelFormats.Pbgra32
                );
            bitmap.Render(visual);
            BitmapFrame frame = BitmapFrame.Create(bitmap);
            
            encoder.Frames.Add(frame);

            return GetPixels(frame);
        }

        /// <summary>
        /// Reads a 32-bit-per-pixel source into a grid indexed [column, row]. Rows are tightly
        /// packed at PixelWidth × 4 bytes, and each pixel's bytes are stored blue, green, red,
        /// alpha, as in Pbgra32.
        /// </summary>
        private static PixelColor[,] GetPixels(BitmapSource source)
        {
            PixelColor[,] pixels = new PixelColor[source.PixelWidth, source.PixelHeight];

            int stride = source.PixelWidth * 4;
            byte[] data = new byte[source.PixelHeight * stride];
            source.CopyPixels(data, stride, 0);

            // Here x counts rows and y counts columns; for a width of 3, row 1, column 2 reads
            // from byte 1×12 + 4×2 = 20.
            for (int x = 0; x < source.PixelHeight; x++)
            {
                for (int y = 0; y < source.PixelWidth; y++)
                {
                    int pos = x * stride + 4 * y;
                    pixels[y, x] = new PixelColor()
                    {
                        Alpha = data[pos + 3],
                        Red = data[pos + 2],
                        Green = data[pos + 1],
                        Blue = data[pos + 0]
                    };
                }
            }
            return pixels;
        }


    }
}
