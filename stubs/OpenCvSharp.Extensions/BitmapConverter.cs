// Stand-in for OpenCvSharp.Extensions.BitmapConverter (package OpenCvSharp4.Extensions, not served
// here): only ToBitmap(Mat), the one member vmerge calls. It copies the pixels of an 8-bit Mat
// with 1, 3 or 4 channels (gray, BGR, BGRA) row by row into a new System.Drawing.Bitmap.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(Mat src)
        {
            if (src == null || src.Empty()) throw new ArgumentException("empty Mat", nameof(src));
            if (src.Depth() != MatType.CV_8U) throw new NotSupportedException("Mat depth " + src.Depth());
            int channels = src.Channels();
            PixelFormat format = channels == 1 ? PixelFormat.Format8bppIndexed : channels == 3 ? PixelFormat.Format24bppRgb : channels == 4 ? PixelFormat.Format32bppArgb : throw new NotSupportedException(channels + " channels");
            var bitmap = new Bitmap(src.Cols, src.Rows, format);
            if (channels == 1)
            {
                ColorPalette palette = bitmap.Palette;
                for (int i = 0; i < 256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, src.Cols, src.Rows), ImageLockMode.WriteOnly, format);
            try
            {
                int rowBytes = src.Cols * channels;
                var row = new byte[rowBytes];
                for (int y = 0; y < src.Rows; y++)
                {
                    Marshal.Copy(src.Ptr(y), row, 0, rowBytes);
                    Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, rowBytes);
                }
            }
            finally { bitmap.UnlockBits(data); }
            return bitmap;
        }
    }
}
