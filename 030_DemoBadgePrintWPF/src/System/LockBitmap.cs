using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace System
{
    /// <summary>
    /// Fast pixel access to a Bitmap: LockBits copies the pixels into Pixels, GetPixel/SetPixel work
    /// on that copy, UnlockBits writes it back. 8 (grey), 24 and 32 bits per pixel.
    /// </summary>
    internal class LockBitmap
    {
        readonly Bitmap source;
        BitmapData bitmapData;

        public byte[] Pixels { get; set; }
        public int Depth { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        int stride;

        public LockBitmap(Bitmap source)
        {
            this.source = source;
        }

        public void LockBits(ImageLockMode mode = ImageLockMode.ReadWrite)
        {
            Width = source.Width;
            Height = source.Height;
            Depth = Image.GetPixelFormatSize(source.PixelFormat);
            if (Depth != 8 && Depth != 24 && Depth != 32)
                throw new ArgumentException("Only 8, 24 and 32 bpp images are supported.");
            bitmapData = source.LockBits(new Rectangle(0, 0, Width, Height), mode, source.PixelFormat);
            stride = bitmapData.Stride;
            Pixels = new byte[stride * Height];
            Marshal.Copy(bitmapData.Scan0, Pixels, 0, Pixels.Length);
        }

        public void UnlockBits()
        {
            if (bitmapData == null) return;
            Marshal.Copy(Pixels, 0, bitmapData.Scan0, Pixels.Length);
            source.UnlockBits(bitmapData);
            bitmapData = null;
        }

        public Color GetPixel(int x, int y)
        {
            int i = y * stride + x * (Depth / 8);
            if (Depth == 32) return Color.FromArgb(Pixels[i + 3], Pixels[i + 2], Pixels[i + 1], Pixels[i]);
            if (Depth == 24) return Color.FromArgb(Pixels[i + 2], Pixels[i + 1], Pixels[i]);
            return Color.FromArgb(Pixels[i], Pixels[i], Pixels[i]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = y * stride + x * (Depth / 8);
            if (Depth == 8) { Pixels[i] = color.B; return; }
            Pixels[i] = color.B;
            Pixels[i + 1] = color.G;
            Pixels[i + 2] = color.R;
            if (Depth == 32) Pixels[i + 3] = color.A;
        }
    }
}
