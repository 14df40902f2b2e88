/*
 * Draws text with an orange drop shadow and fills areas of bitmaps through GDI+. Both DrawString
 * overloads draw the string twice in 28-point Arial: first in orange, offset 2 pixels right and
 * down, then in dim gray at the given point, so the gray text sits on the shadow. One overload
 * makes its own Graphics from a bitmap, and the other draws on a Graphics the caller supplies.
 * Each FillBitmap overload paints white first and then the given colour.
 */
namespace PanoramaPrintSample
{
	//
	//===========================================================================
	// ビットマップ文字列描画ユーティリティ
	//===========================================================================
	//

	using System.Drawing;

	//
	//===========================================================================
	// ビットマップ文字列描画に関する関数群
	//===========================================================================
	//
	internal sealed class BmpDrawUtil
	{

		//
		//===========================================================================
		// ビットマップに文字列を描く
		//
		// 入力　描画先のビットマップへの参照
		// 　 　描画文字列のX, Y位置
		//   　描画文字列
		//===========================================================================
		//
		public static void DrawString(ref Bitmap bmp, int x, int y, ref string str)
		{
			// A new Graphics is made for this one call; the shared Brushes need no disposal, but
			// the Font made below does.
			Graphics gc = Graphics.FromImage(bmp);

			Font fnt = new System.Drawing.Font("Arial", 28);
			Brush brsFore = Brushes.DimGray;
			Brush brsBack = Brushes.Orange;

			// The shadow must be drawn before the gray text so that the gray lands on top; with
			// the order swapped, orange would cover the text.
			gc.DrawString(str, fnt, brsBack, checked(x + 2), checked(y + 2));
			gc.DrawString(str, fnt, brsFore, x, y);

			fnt.Dispose();
		}

		//
		//===========================================================================
		// グラフィックオブジェクトに文字列を描く
		//
		// 入力　描画先のグラフィックオブジェクトへの参照
		// 　 　描画文字列のX, Y位置
		//   　描画文字列
		//===========================================================================
		//
		public static void DrawString(ref Graphics gc, int x, int y, ref string str)
		{
			// Same drawing as the bitmap overload, but on the caller's Graphics, whose transforms
			// and clipping therefore apply.
			Font fnt = new System.Drawing.Font("Arial", 28);
			Brush brsFore = Brushes.DimGray;
			Brush brsBack = Brushes.Orange;

			gc.DrawString(str, fnt, brsBack, checked(x + 2), checked(y + 2));
			gc.DrawString(str, fnt, brsFore, x, y);

			fnt.Dispose();
		}

		//
		//===========================================================================
		// ビットマップ全面を塗りつぶす
		//
		// 入力　描画先のビットマップデータへの参照
		// 　 　塗り色
		//===========================================================================
		//
		public static void FillBitmap(ref Bitmap bmp, Color clr)
		{
			// Paints the whole bitmap white and then fills from y = 100 to the bottom with clr; on
			// a 400-pixel-high bitmap, rows 0 to 99 stay white and rows 100 to 399 take the
			// colour.
			Graphics gc = Graphics.FromImage(bmp);
			Brush brs = new SolidBrush(clr);

			//上部白地
			gc.FillRectangle(Brushes.White, 0, 0, bmp.Width, bmp.Height);

			//クリア部
			gc.FillRectangle(brs, 0, 100, bmp.Width, checked(bmp.Height - 100));

			gc.Dispose();
		}

		//
		//===========================================================================
		// ビットマップの指定範囲を塗りつぶす
		//
		// 入力　描画先のビットマップデータへの参照
		// 　 　塗り色
		// 　 　塗りつぶす範囲
		//===========================================================================
		//
		public static void FillBitmap(ref Bitmap bmp, Color clr, ref Rectangle rect)
		{
			// Both fills cover the same rect, so an opaque clr hides the white entirely, while a
			// translucent clr is blended over white rather than over the old pixels.
			Graphics gc = Graphics.FromImage(bmp);
			Brush brs = new SolidBrush(clr);

			//白地
			gc.FillRectangle(Brushes.White, rect);

			//クリア部
			gc.FillRectangle(brs, rect);

			gc.Dispose();
		}

	}
}
