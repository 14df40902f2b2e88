using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>单色印章调色：找出印章主色调，再把它映射为画笔颜色（保留明暗与透明度）。</summary>
internal static class RasterBrushToneHelper
{
    /// <summary>
    /// Alpha-weighted average colour of the stamp; fully transparent stamps give white.
    /// </summary>
    public static Color DetectDominantTone(Bitmap stamp)
    {
        if (stamp == null) return Color.White;
        double r = 0, g = 0, b = 0, wsum = 0;
        using (var argb = ToArgb(stamp))
        {
            for (var y = 0; y < argb.Height; y++)
            {
                for (var x = 0; x < argb.Width; x++)
                {
                    var c = argb.GetPixel(x, y);
                    if (c.A == 0) continue;
                    double w = c.A / 255.0;
                    r += c.R * w;
                    g += c.G * w;
                    b += c.B * w;
                    wsum += w;
                }
            }
        }
        if (wsum <= 0) return Color.White;
        return Color.FromArgb(255, (int)Math.Round(r / wsum), (int)Math.Round(g / wsum), (int)Math.Round(b / wsum));
    }

    /// <summary>
    /// New PArgb stamp in the target colour. A pixel as bright as the source tone becomes the
    /// target colour; darker pixels go towards black and brighter ones towards white in the same
    /// proportion. Alpha is kept.
    /// </summary>
    public static Bitmap RemapMonochromeStampTone(Bitmap stamp, Color sourceTone, Color target)
    {
        double srcLum = Math.Max(1.0, Luminance(sourceTone));
        using var argb = ToArgb(stamp);
        var result = new Bitmap(argb.Width, argb.Height, PixelFormat.Format32bppArgb);
        for (var y = 0; y < argb.Height; y++)
        {
            for (var x = 0; x < argb.Width; x++)
            {
                var c = argb.GetPixel(x, y);
                if (c.A == 0)
                {
                    result.SetPixel(x, y, Color.Transparent);
                    continue;
                }
                double ratio = Luminance(c) / srcLum;
                Color mapped;
                if (ratio <= 1.0)
                {
                    mapped = Color.FromArgb(c.A, Scale(target.R, ratio), Scale(target.G, ratio), Scale(target.B, ratio));
                }
                else
                {
                    // How far the pixel sits between the source tone and white.
                    double toWhite = srcLum >= 255 ? 1.0 : Math.Min(1.0, (Luminance(c) - srcLum) / (255 - srcLum));
                    mapped = Color.FromArgb(c.A, Lerp(target.R, toWhite), Lerp(target.G, toWhite), Lerp(target.B, toWhite));
                }
                result.SetPixel(x, y, mapped);
            }
        }
        return GdiBitmapHelper.ConvertToPArgb(result);
    }

    private static Bitmap ToArgb(Bitmap src)
    {
        var dst = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(dst))
        {
            g.Clear(Color.Transparent);
            g.DrawImage(src, 0, 0, src.Width, src.Height);
        }
        return dst;
    }

    private static double Luminance(Color c) => 0.299 * c.R + 0.587 * c.G + 0.114 * c.B;

    private static int Scale(byte channel, double ratio) => Math.Max(0, Math.Min(255, (int)Math.Round(channel * ratio)));

    private static int Lerp(byte channel, double toWhite) => Math.Max(0, Math.Min(255, (int)Math.Round(channel + (255 - channel) * toWhite)));
}
