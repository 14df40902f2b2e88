using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace RecChip
{
    /// <summary>
    /// Image loading and the pixel-region helpers the hole finding and edge marking use.
    /// </summary>
    internal static class ImgHelperExtUv
    {
        /// <summary>
        /// Loads the image into a 32bpp ARGB bitmap that holds no lock on the file.
        /// </summary>
        public static Image ToImgFromFile(string file)
        {
            using (var ms = new MemoryStream(File.ReadAllBytes(file)))
            using (var img = Image.FromStream(ms))
            {
                return new Bitmap(img);
            }
        }

        /// <summary>
        /// Loads the file into a frozen BitmapImage that holds no lock on the file.
        /// </summary>
        public static BitmapImage BytesToBitmapImage(string file)
        {
            var bi = new BitmapImage();
            using (var ms = new MemoryStream(File.ReadAllBytes(file)))
            {
                bi.BeginInit();
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.StreamSource = ms;
                bi.EndInit();
            }
            bi.Freeze();
            return bi;
        }

        /// <summary>
        /// The integer points inside (or on) the ellipse inscribed in rt.
        /// </summary>
        public static List<Point> GetPsInEllipse(Rectangle rt)
        {
            var ret = new List<Point>();
            double rx = rt.Width / 2.0, ry = rt.Height / 2.0;
            double cx = rt.X + rx, cy = rt.Y + ry;
            for (int y = rt.Top; y <= rt.Bottom; y++)
            {
                for (int x = rt.Left; x <= rt.Right; x++)
                {
                    double dx = rx == 0 ? (x == cx ? 0 : 2) : (x - cx) / rx;
                    double dy = ry == 0 ? (y == cy ? 0 : 2) : (y - cy) / ry;
                    if (dx * dx + dy * dy <= 1) ret.Add(new Point(x, y));
                }
            }
            return ret;
        }

        /// <summary>
        /// The 4-connected blocks of true cells of flags[x, y], each as its list of points.
        /// </summary>
        public static List<List<Point>> ColorBlockLock2_4_2DArray(bool[,] flags)
        {
            int w = flags.GetLength(0), h = flags.GetLength(1);
            var seen = new bool[w, h];
            var blocks = new List<List<Point>>();
            var stack = new Stack<Point>();
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (!flags[x, y] || seen[x, y]) continue;
                    var block = new List<Point>();
                    seen[x, y] = true;
                    stack.Push(new Point(x, y));
                    while (stack.Count > 0)
                    {
                        var p = stack.Pop();
                        block.Add(p);
                        foreach (var n in new[] { new Point(p.X + 1, p.Y), new Point(p.X - 1, p.Y), new Point(p.X, p.Y + 1), new Point(p.X, p.Y - 1) })
                        {
                            if (n.X < 0 || n.Y < 0 || n.X >= w || n.Y >= h || !flags[n.X, n.Y] || seen[n.X, n.Y]) continue;
                            seen[n.X, n.Y] = true;
                            stack.Push(n);
                        }
                    }
                    blocks.Add(block);
                }
            }
            return blocks;
        }

        /// <summary>
        /// The bounding rectangle of the points (a single pixel is 1 x 1).
        /// </summary>
        public static Rectangle psToRect(List<Point> ps)
        {
            int minx = int.MaxValue, miny = int.MaxValue, maxx = int.MinValue, maxy = int.MinValue;
            foreach (var p in ps)
            {
                minx = Math.Min(minx, p.X); miny = Math.Min(miny, p.Y);
                maxx = Math.Max(maxx, p.X); maxy = Math.Max(maxy, p.Y);
            }
            return new Rectangle(minx, miny, maxx - minx + 1, maxy - miny + 1);
        }

        public static Rectangle InflateExt(Rectangle rt, int x, int y)
        {
            return Rectangle.Inflate(rt, x, y);
        }
    }
}
