/*
 * Declares the P/Invoke entry points of PanoramaProc.dll, which a 32-bit process loads; the
 * signatures are identical to ClassPanoramaModule_x64, and only the DLL name differs. Every
 * function is static, and inheriting ClassPanoramaCommon gives the struct types passed by ref and
 * the result codes the int returns are checked against. Byte arrays are In/Out, so native writes
 * reach the managed buffer. Strings are sent as UTF-16 because MarshalAs LPWStr overrides
 * CharSet.Ansi. SetLastError keeps the native error available through Marshal.GetLastWin32Error.
 */
namespace PanoramaPrintSample
{

	//
	//===========================================================================
	// パノラマプリント 補正ユーティリティ
	//===========================================================================
	//

	using System;
	using System.Runtime.InteropServices;

	//
	//===========================================================================
	// モジュール関数クラス（x86版）
	//===========================================================================
	//
	public class ClassPanoramaModule_x86 : ClassPanoramaCommon, IDisposable
	{

		//
		//===========================================================================
		// DLLインポート宣言
		//===========================================================================
		//

		[DllImport("PanoramaProc.dll", EntryPoint = "PP_Reset", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_Reset();

		/// <summary>
		/// Only pointers to the arrays cross into native code, so each destination array must be
		/// sized for the dimensions in param before the call.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_Divide", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_Divide([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst0, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst1, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst2, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgSrc, ref StructDivideParam param);

		/// <summary>
		/// Works on imgData in place with the ICC table and LUT file paths; the image size is known
		/// to native code only through the uint arguments.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_ProcessLhs", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessLhs([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Identical parameter list to PP_ProcessLhs, bound to a different entry point.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_ProcessRhs", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessRhs([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Also identical in shape; it binds to the PP_ProcessBoth export.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_ProcessBoth", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessBoth([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Sends the temperature and humidity values together with a LUT file path.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_SetCorrectionParam", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_SetCorrectionParam(double temp, double humid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename);

		/// <summary>
		/// No return value, so nothing here reports whether setup succeeded.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_Initialize", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern void PP_Initialize();

		/// <summary>
		/// Paired with PP_Initialize; this class's empty Dispose does not invoke it.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_Finalize", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern void PP_Finalize();

		/// <summary>
		/// Modifies imgData in place, reading settings from the struct passed by ref.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_DutyYMC", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_DutyYMC([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, ref StructDutyImageParam param);

		/// <summary>
		/// The by-ref struct lets the native side return results through its fields.
		/// </summary>
		[DllImport("PanoramaProc.dll", EntryPoint = "PP_GetDutyFromLUT", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_GetDutyFromLUT(ref StructDutyOfLUTFile param, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename);

		//
		//===========================================================================
		// コンストラクタ
		//===========================================================================
		//
		public ClassPanoramaModule_x86()
		{
		}

		/// <summary>
		/// Nothing to release: the instance holds no fields, and native state is managed only
		/// through the static calls.
		/// </summary>
		public void Dispose()
		{
		}

	}
}
