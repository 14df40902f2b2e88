// Stand-in for OpenCvSharp4.Extensions (not served): BitmapConverter between System.Drawing.Bitmap and
// OpenCvSharp.Mat (the served OpenCvSharp4), copying the pixel rows (8-bit grey, BGR, BGRA). Built for
// vmerge (net48) and PhotoApp (net8.0-windows).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        public static Mat ToMat(this Bitmap src)
        {
            Bitmap bmp = src;
            bool own = false;
            MatType type;
            switch (src.PixelFormat)
            {
                case PixelFormat.Format8bppIndexed: type = MatType.CV_8UC1; break;
                case PixelFormat.Format24bppRgb: type = MatType.CV_8UC3; break;
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                case PixelFormat.Format32bppRgb: type = MatType.CV_8UC4; break;
                default:
                    bmp = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
                    using (Graphics g = Graphics.FromImage(bmp)) g.DrawImage(src, 0, 0, src.Width, src.Height);
                    own = true;
                    type = MatType.CV_8UC4;
                    break;
            }
            var dst = new Mat(bmp.Height, bmp.Width, type);
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.ReadOnly, bmp.PixelFormat);
            try
            {
                int rowBytes = bmp.Width * dst.ElemSize();
                var row = new byte[rowBytes];
                for (int y = 0; y < bmp.Height; y++)
                {
                    Marshal.Copy(bd.Scan0 + y * bd.Stride, row, 0, rowBytes);
                    Marshal.Copy(row, 0, dst.Ptr(y), rowBytes);
                }
            }
            finally
            {
                bmp.UnlockBits(bd);
                if (own) bmp.Dispose();
            }
            return dst;
        }

        public static Bitmap ToBitmap(this Mat src)
        {
            PixelFormat pf;
            switch (src.Channels())
            {
                case 1: pf = PixelFormat.Format8bppIndexed; break;
                case 3: pf = PixelFormat.Format24bppRgb; break;
                case 4: pf = PixelFormat.Format32bppArgb; break;
                default: throw new ArgumentException("Number of channels must be 1, 3 or 4.", nameof(src));
            }
            if (src.Depth() != MatType.CV_8U) throw new ArgumentException("Depth of the image must be CV_8U.", nameof(src));
            var bmp = new Bitmap(src.Width, src.Height, pf);
            if (pf == PixelFormat.Format8bppIndexed)
            {
                ColorPalette pal = bmp.Palette;
                for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(i, i, i);
                bmp.Palette = pal;
            }
            BitmapData bd = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), ImageLockMode.WriteOnly, pf);
            try
            {
                int rowBytes = src.Width * src.ElemSize();
                var row = new byte[rowBytes];
                int height = src.Height;
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(src.Ptr(y), row, 0, rowBytes);
                    Marshal.Copy(row, 0, bd.Scan0 + y * bd.Stride, rowBytes);
                }
            }
            finally
            {
                bmp.UnlockBits(bd);
            }
            return bmp;
        }
    }
}
