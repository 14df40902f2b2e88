/*
 * Copies the pixels of a whole bitmap into a managed byte array and writes them back. LoadRawData
 * locks the image in its own pixel format and keeps both the lock and the array in fields.
 * StoreRawData copies that array back and releases the lock, so each LoadRawData must be followed
 * by StoreRawData on the same bitmap before the next load.
 */
namespace PanoramaPrintSample
{
	//
	//===========================================================================
	// ビットマップ処理ユーティリティ
	//===========================================================================
	//

	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Runtime.InteropServices;

	//
	//===========================================================================
	// ビットマップ 画像データアクセスクラス
	//===========================================================================
	//
	public class BitmapAccess
	{

		/// <summary>
		/// Lock taken by the last LoadRawData; StoreRawData writes through its Scan0 and then
		/// unlocks it, so it must be set first.
		/// </summary>
		private BitmapData m_bitmapData;
		private byte[] m_rawData;

		public BitmapAccess()
		{
		}

		//
		//===========================================================================
		// ビットマップデータをカラー配列で読み込み
		//
		// (入力) 読み込むビットマップへの参照
		// （出力）画像データのバイト配列
		//=========================================================================== 
		//
		public byte[] LoadRawData(ref Bitmap bmpTarget, ImageLockMode mode = ImageLockMode.ReadWrite)
		{
			Rectangle rect = new Rectangle();
			rect.X = 0;
			rect.Y = 0;
			rect.Width = bmpTarget.Width;
			rect.Height = bmpTarget.Height;

			m_bitmapData = bmpTarget.LockBits(rect, mode, bmpTarget.PixelFormat);

			// Stride * Height bytes, since the -1 and +1 cancel; for example, a stride of 3000 and
			// a height of 500 gives 1,500,000 bytes. Stride counts each row's padding, and checked
			// throws OverflowException rather than wrapping.
			this.m_rawData = new byte[checked(m_bitmapData.Stride * m_bitmapData.Height - 1) + 1];

			// The returned array is the same object kept in m_rawData, so edits the caller makes
			// to it are what StoreRawData writes back.
			Marshal.Copy(m_bitmapData.Scan0, m_rawData, 0, m_rawData.Length);

			return m_rawData;
		}

		//
		//===========================================================================
		// ビットマップデータをカラー配列で書き込み
		//
		// 入力：書き込むビットマップへの参照
		//===========================================================================
		//
		public void StoreRawData(ref Bitmap bmpTarget)
		{
			// Pushes the whole array, edited or not, into the locked memory before unlocking;
			// calling this without a prior LoadRawData leaves m_bitmapData unset.
			Marshal.Copy(m_rawData, 0, m_bitmapData.Scan0, m_rawData.Length);
			bmpTarget.UnlockBits(m_bitmapData);
		}
	}
}
