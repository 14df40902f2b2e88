/*
 * Moves pixels between System.Drawing bitmaps and WinRT XAML images. It creates transparent
 * premultiplied buffers, clones and converts bitmaps to premultiplied ARGB, and exports PNG bytes
 * for a BitmapImage or a cache file. It also copies premultiplied rows directly into a
 * WriteableBitmap's pixel buffer. A typical path draws into a premultiplied buffer, then either
 * blits that buffer to a WriteableBitmap sized by CreateOrResizeWriteableBitmap or exports it as
 * PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Media.Imaging;
using Color = System.Drawing.Color;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>System.Drawing 相关辅助（CloneBitmap / CreateClearBuffer 等）。</summary>
internal static class GdiBitmapHelper
{
    /// <summary>
    /// Returns a new premultiplied 32-bit bitmap cleared to transparent. The caller owns it.
    /// </summary>
    public static Bitmap CreateClearBuffer(int width, int height)
    {
        var bitmap = new Bitmap(width, height, PixelFormat.Format32bppPArgb);
        using var g = Graphics.FromImage(bitmap);
        g.Clear(Color.Transparent);
        return bitmap;
    }

    public static Bitmap CloneBitmap(Bitmap src)
    {
        // Returns null for a null source, despite the non-nullable return type.
        return src is null ? null! : new Bitmap(src);
    }

    /// <summary>将任意位图转换为 Premultiplied BGRA（PBGRA32），与 WriteableBitmap 一致。</summary>
    public static Bitmap ConvertToPArgb(Bitmap src)
    {
        // Takes ownership of src and disposes it, so callers must use only the returned bitmap.
        var dst = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppPArgb);
        using (var g = Graphics.FromImage(dst))
        {
            g.DrawImageUnscaled(src, 0, 0);
        }

        src.Dispose();
        return dst;
    }

    public static byte[]? ExportPngBytes(Bitmap bitmap)
    {
        // A null bitmap yields null.
        if (bitmap is null)
        {
            return null;
        }

        // Redraws into straight-alpha ARGB before saving, so a premultiplied source is converted
        // to the non-premultiplied alpha that PNG stores.
        using var rgba = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb);
        using (var g = Graphics.FromImage(rgba))
        {
            g.Clear(Color.Transparent);
            g.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
        }

        using var ms = new MemoryStream();
        rgba.Save(ms, ImageFormat.Png);
        return ms.ToArray();
    }

    public static BitmapImage? ToBitmapImage(Bitmap bitmap)
    {
        var pngBytes = ExportPngBytes(bitmap);
        // Returns null for a null bitmap or empty PNG data.
        if (pngBytes is null || pngBytes.Length == 0)
        {
            return null;
        }

        return ImageLoadHelper.GetImageFrame(pngBytes, -1);
    }

    public static WriteableBitmap? CreateOrResizeWriteableBitmap(
        WriteableBitmap? current, int width, int height)
    {
        // A non-positive size gives null, so for example 0 by 100 returns null.
        if (width <= 0 || height <= 0)
        {
            return null;
        }

        // A same-sized current bitmap is reused, and any other size gets a fresh one.
        if (current is not null
            && current.PixelWidth == width
            && current.PixelHeight == height)
        {
            return current;
        }

        return new WriteableBitmap(width, height);
    }

    /// <summary>将任意位图清空后绘制到 PBGRA 缓冲。</summary>
    public static void CopyBitmapToPArgbBuffer(Bitmap? target, Bitmap? source)
    {
        if (target is null || source is null)
        {
            return;
        }

        // Clears the target to transparent, then draws the source at the origin at its own size.
        // Target areas beyond the source stay transparent, and a larger source is cropped.
        using var g = Graphics.FromImage(target);
        g.CompositingMode = CompositingMode.SourceCopy;
        g.Clear(Color.Transparent);
        g.CompositingMode = CompositingMode.SourceOver;
        g.CompositingQuality = CompositingQuality.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        g.DrawImage(source, 0, 0, source.Width, source.Height);
    }

    public static void BlitPArgbToWriteableBitmap(WriteableBitmap? target, Bitmap? source)
    {
        // Passes no scratch buffer, so the copy allocates its own.
        BlitPArgbToWriteableBitmap(target, source, null);
    }

    public static void BlitPArgbToWriteableBitmap(
        WriteableBitmap? target,
        Bitmap? source,
        byte[]? scratchBuffer)
    {
        // Null arguments or mismatched sizes return without copying or invalidating.
        if (target is null || source is null)
        {
            return;
        }

        var width = source.Width;
        var height = source.Height;
        if (target.PixelWidth != width || target.PixelHeight != height)
        {
            return;
        }

        var rect = new Rectangle(0, 0, width, height);
        // Premultiplied 32-bit GDI+ pixels lie in memory as B, G, R, A bytes, which matches the
        // WriteableBitmap buffer, so bytes copy without conversion.
        var data = source.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppPArgb);
        try
        {
            var targetStream = target.PixelBuffer.AsStream();
            targetStream.Position = 0;

            var rowBytes = width * 4;
            var stride = data.Stride;
            // Rows without padding are copied in one block. A 100 by 50 image gives 400-byte rows
            // and 20000 bytes in total.
            if (stride == rowBytes)
            {
                var totalBytes = rowBytes * height;
                if (scratchBuffer is null || scratchBuffer.Length < totalBytes)
                {
                    // A replacement buffer stays local, so a caller's undersized buffer is not
                    // grown for later calls.
                    scratchBuffer = new byte[totalBytes];
                }

                System.Runtime.InteropServices.Marshal.Copy(data.Scan0, scratchBuffer, 0, totalBytes);
                targetStream.Write(scratchBuffer, 0, totalBytes);
            }
            else
            {
                // Padded rows are copied one at a time, and only the first width × 4 bytes of each
                // row are written.
                var rowBuffer = scratchBuffer is not null && scratchBuffer.Length >= rowBytes
                    ? scratchBuffer
                    : new byte[rowBytes];
                for (var y = 0; y < height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy(
                        data.Scan0 + y * stride,
                        rowBuffer,
                        0,
                        rowBytes);
                    targetStream.Write(rowBuffer, 0, rowBytes);
                }
            }
        }
        finally
        {
            // Unlocking happens in finally, so the bitmap is released even if a copy throws.
            source.UnlockBits(data);
        }

        // Tells the WriteableBitmap that its pixels changed.
        target.Invalidate();
    }

    public static string SaveToTempPng(Bitmap bitmap)
    {
        var tempDir = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "cache", "cloth-draw-layers");
        if (!Directory.Exists(tempDir))
        {
            Directory.CreateDirectory(tempDir);
        }

        // Gives each file a unique GUID name under cache/cloth-draw-layers. The path is returned
        // even when a null bitmap meant nothing was written.
        var path = Path.Combine(tempDir, $"{Guid.NewGuid():N}.png");
        var pngBytes = ExportPngBytes(bitmap);
        if (pngBytes is not null)
        {
            File.WriteAllBytes(path, pngBytes);
        }

        return path;
    }

    public static BitmapImage? LoadImageFromPath(string path)
    {
        return ImageLoadHelper.LoadBitmapFromFile(path);
    }
}
