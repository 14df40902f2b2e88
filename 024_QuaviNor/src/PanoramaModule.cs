using System.Drawing;
using System.Drawing.Imaging;
using Microsoft.VisualBasic.CompilerServices;

namespace PanoramaPrintSample
{
	/// <summary>
	/// The sample's panorama module: calls the PanoramaProc(64).dll entry points of PanoEnv
	/// (ClassPanoramaModule_x86 or _x64, by process bitness) on the raw pixels of the bitmaps.
	/// </summary>
	[StandardModule]
	public sealed class PanoramaModule
	{
		public static object PanoEnv;

		private static bool IsX86
		{
			get { return PanoEnv is ClassPanoramaModule_x86; }
		}

		// num bitmaps of the paper size, in the 32bpp layout the DLL works on.
		public static void Pano_AllocBitmap(ref Bitmap[] bmpTbl, int width, int height, int num)
		{
			bmpTbl = new Bitmap[num];
			for (int i = 0; i < num; i++)
			{
				bmpTbl[i] = new Bitmap(width, height, PixelFormat.Format32bppRgb);
			}
		}

		public static int Pano_DivImage(ref Bitmap[] bmpDst, ref Bitmap bmpSrc, ref ClassPanoramaCommon.StructDivideParam param)
		{
			// The DLL reads 4 bytes a pixel; a 24-bit source (Mono's Clone keeps 24 bits) is drawn onto a 32bpp copy.
			Bitmap src32 = bmpSrc;
			if (Image.GetPixelFormatSize(bmpSrc.PixelFormat) != 32)
			{
				src32 = new Bitmap(bmpSrc.Width, bmpSrc.Height, PixelFormat.Format32bppRgb);
				using (Graphics g = Graphics.FromImage(src32)) g.DrawImage(bmpSrc, 0, 0, bmpSrc.Width, bmpSrc.Height);
			}
			BitmapAccess srcAccess = new BitmapAccess();
			byte[] src = srcAccess.LoadRawData(ref src32, ImageLockMode.ReadOnly);
			BitmapAccess[] dstAccess = new BitmapAccess[3];
			byte[][] dst = new byte[3][];
			for (int i = 0; i < bmpDst.Length && i < 3; i++)
			{
				dstAccess[i] = new BitmapAccess();
				dst[i] = dstAccess[i].LoadRawData(ref bmpDst[i]);
			}
			int res = IsX86
				? ClassPanoramaModule_x86.PP_Divide(dst[0], dst[1], dst[2], src, ref param)
				: ClassPanoramaModule_x64.PP_Divide(dst[0], dst[1], dst[2], src, ref param);
			for (int i = 0; i < bmpDst.Length && i < 3; i++)
			{
				dstAccess[i].StoreRawData(ref bmpDst[i]);
			}
			srcAccess.StoreRawData(ref src32);
			if (src32 != bmpSrc) src32.Dispose();
			return res;
		}

		public static int Pano_SetCorrectionParam(double temp, double humid, string corrFilename)
		{
			return IsX86
				? ClassPanoramaModule_x86.PP_SetCorrectionParam(temp, humid, corrFilename)
				: ClassPanoramaModule_x64.PP_SetCorrectionParam(temp, humid, corrFilename);
		}

		// First panel processed (the last index): it overlaps its neighbour on the left.
		public static int Pano_ProcImage1st(ref Bitmap bmp, ref ClassPanoramaCommon.StructPanoramaImageParam param, ref string iccTblFilename, ref string lutFilename)
		{
			return ProcImage(0, ref bmp, ref param, iccTblFilename, lutFilename);
		}

		// Middle panel: overlaps on both sides.
		public static int Pano_ProcImageMid(ref Bitmap bmp, ref ClassPanoramaCommon.StructPanoramaImageParam param, ref string iccTblFilename, ref string lutFilename)
		{
			return ProcImage(2, ref bmp, ref param, iccTblFilename, lutFilename);
		}

		// Last panel processed (index 0): overlaps its neighbour on the right.
		public static int Pano_ProcImageLast(ref Bitmap bmp, ref ClassPanoramaCommon.StructPanoramaImageParam param, ref string iccTblFilename, ref string lutFilename)
		{
			return ProcImage(1, ref bmp, ref param, iccTblFilename, lutFilename);
		}

		// side 0: Lhs, 1: Rhs, 2: Both.
		private static int ProcImage(int side, ref Bitmap bmp, ref ClassPanoramaCommon.StructPanoramaImageParam param, string icc, string lut)
		{
			BitmapAccess access = new BitmapAccess();
			byte[] data = access.LoadRawData(ref bmp);
			int res;
			if (IsX86)
			{
				res = side == 0 ? ClassPanoramaModule_x86.PP_ProcessLhs(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight)
					: side == 1 ? ClassPanoramaModule_x86.PP_ProcessRhs(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight)
					: ClassPanoramaModule_x86.PP_ProcessBoth(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight);
			}
			else
			{
				res = side == 0 ? ClassPanoramaModule_x64.PP_ProcessLhs(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight)
					: side == 1 ? ClassPanoramaModule_x64.PP_ProcessRhs(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight)
					: ClassPanoramaModule_x64.PP_ProcessBoth(data, icc, lut, param.overlapWidth, param.srcWidth, param.srcHeight);
			}
			access.StoreRawData(ref bmp);
			return res;
		}
	}
}
