/*
 * Gives raw byte access to bitmap pixels and draws simple graphics onto bitmaps. BitmapAccess
 * keeps the lock taken in LoadRawData in its fields, so StoreRawData must follow on the same
 * bitmap to copy edits back and unlock it. BmpDrawUtil paints shadowed text and fills areas.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace QuaviNor
{
	public class BitmapAccess
	{
		private BitmapData m_bitmapData;

		private byte[] m_rawData;

		// 构造方法
		public BitmapAccess()
		{
		}

		// 载入像素阵列
		public byte[] LoadRawData(ref Bitmap bmpTarget, ImageLockMode mode = ImageLockMode.ReadWrite)
		{
			Rectangle rect = new Rectangle
			{
				X = 0,
				Y = 0,
				Width = bmpTarget.Width,
				Height = bmpTarget.Height
			};

			m_bitmapData = bmpTarget.LockBits(rect, mode, bmpTarget.PixelFormat);
			checked
			{
				// The buffer holds Stride times Height bytes, row padding included: a 100x50 32bpp
				// image with a 400-byte stride gives 20000 bytes. The caller edits this same
				// array, and StoreRawData copies it back.
				m_rawData = new byte[m_bitmapData.Stride * m_bitmapData.Height - 1 + 1];
				Marshal.Copy(m_bitmapData.Scan0, m_rawData, 0, m_rawData.Length);
				return m_rawData;
			}
		}

		// 储存像素阵列
		public void StoreRawData(ref Bitmap bmpTarget)
		{
			Marshal.Copy(m_rawData, 0, m_bitmapData.Scan0, m_rawData.Length);
			bmpTarget.UnlockBits(m_bitmapData);
		}
	}
}

namespace QuaviNor
{
	internal sealed class BmpDrawUtil
	{
		// 绘制字符串(立体效果)
		public static void DrawString(ref Bitmap bmp, int x, int y, ref string str)
		{
			Graphics graphics = Graphics.FromImage(bmp);
			Font font = new Font("Arial", 28f);
			Brush brush = Brushes.DimGray;
			Brush brush2 = Brushes.Orange;
			checked
			{
				// The orange copy is drawn first, 2 pixels right and down, so the dim gray text
				// drawn on top leaves it showing as an edge.
				graphics.DrawString(str, font, brush2, x + 2, y + 2);
			}
			graphics.DrawString(str, font, brush, x, y);
			font.Dispose();
		}

		// 绘制字符串(立体效果)
		public static void DrawString(ref Graphics gc, int x, int y, ref string str)
		{
			Font font = new Font("Arial", 28f);
			Brush brush = Brushes.DimGray;
			Brush brush2 = Brushes.Orange;
			checked
			{
				gc.DrawString(str, font, brush2, x + 2, y + 2);
			}
			gc.DrawString(str, font, brush, x, y);
			font.Dispose();
		}

		// 内部填充
		public static void FillBitmap(ref Bitmap bmp, Color clr)
		{
			Graphics graphics = Graphics.FromImage(bmp);
			Brush brush = new SolidBrush(clr);
			checked
			{
				graphics.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);
				// The colour fill starts at y 100, leaving a 100-pixel white band across the top.
				graphics.FillRectangle(brush, 0, 100, bmp.Width, bmp.Height - 100);
				graphics.Dispose();
			}
		}

		// 内部填充
		public static void FillBitmap(ref Bitmap bmp, Color clr, ref Rectangle rect)
		{
			Graphics graphics = Graphics.FromImage(bmp);
			Brush brush = new SolidBrush(clr);
			graphics.FillRectangle(Brushes.White, rect);
			graphics.FillRectangle(brush, rect);
			graphics.Dispose();
		}
	}
}
