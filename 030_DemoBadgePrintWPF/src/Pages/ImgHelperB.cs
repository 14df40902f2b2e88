using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// Image checks and sizing used by the merge code.
    /// </summary>
    internal static class ImgHelperB
    {
        /// <summary>
        /// Valid when the path is set, the file exists and loads as an image.
        /// </summary>
        public static ImgErrorType IsFileValidImg(string file)
        {
            if (string.IsNullOrWhiteSpace(file)) return ImgErrorType.EmptyPath;
            if (!File.Exists(file)) return ImgErrorType.FileExistsNot;
            try
            {
                using (var fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var img = Image.FromStream(fs, false, false))
                {
                    return img.Width > 0 && img.Height > 0 ? ImgErrorType.Valid : ImgErrorType.FaildedToLoad;
                }
            }
            catch (Exception)
            {
                return ImgErrorType.FaildedToLoad;
            }
        }

        /// <summary>
        /// Scales the image to the given width, keeping its aspect ratio (height rounded down).
        /// </summary>
        public static Bitmap ResizeImg(Bitmap img, int width, InterpolationMode mode = InterpolationMode.Default)
        {
            int height = (int)Math.Max(1, (long)img.Height * width / img.Width);
            return ResizeImg(img, width, height, mode);
        }

        public static Bitmap ResizeImg(Bitmap img, int width, int height, InterpolationMode mode = InterpolationMode.Default)
        {
            var ret = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var g = Graphics.FromImage(ret))
            {
                g.Clear(Color.Transparent);
                g.InterpolationMode = mode;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.DrawImage(img, new Rectangle(0, 0, width, height), new Rectangle(0, 0, img.Width, img.Height), GraphicsUnit.Pixel);
            }
            return ret;
        }

        /// <summary>
        /// The largest rectangle with the aspect ratio of shape that fits in bounds, centred in it
        /// (so a crop of bounds by it fills that shape).
        /// </summary>
        public static Rectangle GetScaledRectangle(Rectangle bounds, Rectangle shape)
        {
            long w = bounds.Width, h = (long)bounds.Width * shape.Height / shape.Width;
            if (h > bounds.Height)
            {
                h = bounds.Height;
                w = (long)bounds.Height * shape.Width / shape.Height;
            }
            w = Math.Max(1, w);
            h = Math.Max(1, h);
            return new Rectangle(bounds.X + (int)((bounds.Width - w) / 2), bounds.Y + (int)((bounds.Height - h) / 2), (int)w, (int)h);
        }
    }
}
