/*
 * Declares the P/Invoke entry points of PanoramaProc64.dll, which only a 64-bit process can load;
 * ClassPanoramaModule_x86 mirrors it for the 32-bit DLL. The functions are static, so they are
 * called without an instance; inheriting ClassPanoramaCommon supplies the struct types and the
 * error codes that the int results are compared against. Image buffers are byte arrays marked
 * In/Out, so the native side reads them and its writes come back. String arguments use MarshalAs
 * LPWStr, which overrides CharSet.Ansi and passes them as UTF-16. SetLastError lets
 * Marshal.GetLastWin32Error read the native error code after a call.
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
	// モジュール関数クラス（x64版）
	//===========================================================================
	//
	public class ClassPanoramaModule_x64 : ClassPanoramaCommon, IDisposable
	{

		//
		//===========================================================================
		// DLLインポート宣言
		//===========================================================================
		//

		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_Reset", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_Reset();

		/// <summary>
		/// The native side receives only pointers to the four arrays; their sizes come from the
		/// dimensions in param, so the arrays the caller allocates must be at least that large.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_Divide", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_Divide([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst0, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst1, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgDst2, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgSrc, ref StructDivideParam param);

		/// <summary>
		/// Processes imgData in place using the named ICC table and LUT files; the native side gets
		/// the overlap width and the image size only through these arguments, not from the array
		/// length.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_ProcessLhs", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessLhs([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Same signature as PP_ProcessLhs; only the native entry point differs.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_ProcessRhs", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessRhs([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Same signature as the left and right variants; it is bound to the PP_ProcessBoth entry.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_ProcessBoth", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_ProcessBoth([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string iccTblFilename, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename, uint overlapWidth, uint srcWidth, uint srcHeight);

		/// <summary>
		/// Takes temperature and humidity as doubles with a LUT file name and returns a result
		/// code.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_SetCorrectionParam", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_SetCorrectionParam(double temp, double humid, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename);

		/// <summary>
		/// Returns nothing, so a failure here cannot be detected from a result code.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_Initialize", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern void PP_Initialize();

		/// <summary>
		/// Like PP_Initialize, returns no code; the Dispose method of this class does not call it.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_Finalize", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern void PP_Finalize();

		/// <summary>
		/// Adjusts imgData in place; param is passed by ref, so its fields are read at their struct
		/// offsets.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_DutyYMC", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_DutyYMC([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Out()] byte[] imgData, ref StructDutyImageParam param);

		/// <summary>
		/// Because param is passed by ref, values the native side writes into its fields are
		/// visible to the caller after the call.
		/// </summary>
		[DllImport("PanoramaProc64.dll", EntryPoint = "PP_GetDutyFromLUT", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi, SetLastError = true)]
		public static extern int PP_GetDutyFromLUT(ref StructDutyOfLUTFile param, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string lutFilename);

		//
		//===========================================================================
		// コンストラクタ
		//===========================================================================
		//
		public ClassPanoramaModule_x64()
		{
		}

		/// <summary>
		/// Empty: the instance holds no state of its own, and native setup and teardown go only
		/// through PP_Initialize and PP_Finalize.
		/// </summary>
		public void Dispose()
		{
		}

	}
}
