using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Lib.MultiInput.ClothChoose.DrawBrushes;

/// <summary>
/// 光栅笔刷基类：一个会话持有与画布同尺寸的 PArgb 绘制表面，子类在其上盖印。
/// 每一笔结束后由调用方提交为图层，再经 PrepareForNextStroke 清空表面开始下一笔。
/// </summary>
internal abstract class ClothRasterBrushBase : IClothRasterBrush
{
    protected ClothRasterBrushContext context;
    protected Bitmap? sessionBitmap;
    protected Graphics? sessionGraphics;
    protected int brushSizePx;
    protected bool isDrawing;

    public abstract int LineType { get; }

    public void BeginSession(ClothRasterBrushContext ctx)
    {
        DisposeSession();
        context = ctx ?? new ClothRasterBrushContext();
        brushSizePx = Math.Max(1, context.BrushSizePx);
        sessionBitmap = GdiBitmapHelper.CreateClearBuffer(Math.Max(1, context.Width), Math.Max(1, context.Height));
        sessionGraphics = Graphics.FromImage(sessionBitmap);
        sessionGraphics.CompositingMode = CompositingMode.SourceOver;
        sessionGraphics.CompositingQuality = CompositingQuality.HighQuality;
        sessionGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
        sessionGraphics.SmoothingMode = SmoothingMode.AntiAlias;
        isDrawing = false;
        OnSessionStarted();
    }

    public void PrepareForNextStroke()
    {
        isDrawing = false;
        if (sessionGraphics is not null)
        {
            // The committed stroke lives on as its own layer, so the surface starts empty again.
            var mode = sessionGraphics.CompositingMode;
            sessionGraphics.CompositingMode = CompositingMode.SourceCopy;
            sessionGraphics.Clear(Color.Transparent);
            sessionGraphics.CompositingMode = mode;
        }
        OnNextStrokePrepared();
    }

    public void OnPointerDown(float x, float y)
    {
        if (sessionGraphics is null) return;
        isDrawing = true;
        OnDrawDown(x, y);
    }

    public void OnPointerMove(float x, float y)
    {
        // Moves before a press belong to no stroke.
        if (!isDrawing || sessionGraphics is null) return;
        OnDrawMove(x, y);
    }

    public virtual Bitmap? OnPointerUp()
    {
        isDrawing = false;
        OnDrawUp();
        return sessionBitmap is not null ? GdiBitmapHelper.CloneBitmap(sessionBitmap) : null;
    }

    /// <summary>Copy of the surface; the caller disposes it.</summary>
    public Bitmap GetLivePreviewBitmap()
    {
        return sessionBitmap is not null ? GdiBitmapHelper.CloneBitmap(sessionBitmap) : null!;
    }

    /// <summary>The live surface itself; the caller must not dispose it.</summary>
    public Bitmap GetLiveSessionSurface()
    {
        return sessionBitmap!;
    }

    public void CopyLivePreviewTo(Bitmap target)
    {
        GdiBitmapHelper.CopyBitmapToPArgbBuffer(target, sessionBitmap);
    }

    public void Dispose()
    {
        OnDispose();
        DisposeSession();
    }

    protected abstract void OnSessionStarted();
    protected abstract void OnNextStrokePrepared();
    protected abstract void OnDrawDown(float x, float y);
    protected abstract void OnDrawMove(float x, float y);
    protected abstract void OnDispose();

    /// <summary>Finishes pending GDI+ work so the returned copy holds the whole stroke.</summary>
    protected virtual void OnDrawUp()
    {
        sessionGraphics?.Flush(FlushIntention.Sync);
    }

    private void DisposeSession()
    {
        sessionGraphics?.Dispose();
        sessionGraphics = null;
        sessionBitmap?.Dispose();
        sessionBitmap = null;
    }

    protected static float Distance(PointF a, PointF b)
    {
        var dx = b.X - a.X;
        var dy = b.Y - a.Y;
        return (float)Math.Sqrt(dx * dx + dy * dy);
    }

    protected static PointF EvaluateCubicBezier(PointF p0, PointF p1, PointF p2, PointF p3, float t)
    {
        var u = 1f - t;
        var a = u * u * u;
        var b = 3f * u * u * t;
        var c = 3f * u * t * t;
        var d = t * t * t;
        return new PointF(
            a * p0.X + b * p1.X + c * p2.X + d * p3.X,
            a * p0.Y + b * p1.Y + c * p2.Y + d * p3.Y);
    }

    /// <summary>Scale that makes the longer side of a stamp image equal to the brush size.</summary>
    protected float ComputeStampScale(int width, int height)
    {
        var longSide = Math.Max(1, Math.Max(width, height));
        return (float)brushSizePx / longSide;
    }

    /// <summary>
    /// Round white stamp whose alpha falls off from the centre; each stamp adds only a little
    /// opacity, so overlapping stamps build up the stroke.
    /// </summary>
    public static Bitmap CreateSoftAccumulativeBrushStamp(int size)
    {
        size = Math.Max(2, size);
        var bmp = new Bitmap(size, size, PixelFormat.Format32bppPArgb);
        var r = size / 2f;
        for (var y = 0; y < size; y++)
        {
            for (var x = 0; x < size; x++)
            {
                var dx = (x + 0.5f - r) / r;
                var dy = (y + 0.5f - r) / r;
                var d = (float)Math.Sqrt(dx * dx + dy * dy);
                if (d >= 1f)
                {
                    bmp.SetPixel(x, y, Color.Transparent);
                    continue;
                }
                var falloff = 1f - d;
                var alpha = (int)Math.Round(64 * falloff * falloff);
                bmp.SetPixel(x, y, Color.FromArgb(alpha, 255, 255, 255));
            }
        }
        return bmp;
    }

    /// <summary>New PArgb copy of the stamp with its longer side at sizePx.</summary>
    public static Bitmap ScaleStampBitmap(Bitmap source, int sizePx)
    {
        sizePx = Math.Max(1, sizePx);
        var longSide = Math.Max(1, Math.Max(source.Width, source.Height));
        var w = Math.Max(1, (int)Math.Round(source.Width * (double)sizePx / longSide));
        var h = Math.Max(1, (int)Math.Round(source.Height * (double)sizePx / longSide));
        var dst = new Bitmap(w, h, PixelFormat.Format32bppPArgb);
        using (var g = Graphics.FromImage(dst))
        {
            g.Clear(Color.Transparent);
            g.CompositingMode = CompositingMode.SourceOver;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.DrawImage(source, 0, 0, w, h);
        }
        return dst;
    }
}
