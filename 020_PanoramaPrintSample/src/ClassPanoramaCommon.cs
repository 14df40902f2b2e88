/*
 * Holds the result codes and the interop structs shared by the x64 and x86 module classes, which
 * inherit from this class. Zero means success and every failure is negative, grouped by range:
 * general errors from -1 to -10, ICC table file in the -100s, ICC profile in the -200s, LUT file
 * in the -300s, and the overlap correction definition file in the -400s. The structs use
 * sequential layout with 4-byte packing and are passed by ref to the native functions, so their
 * field order and types must match the native side.
 */
namespace PanoramaPrintSample
{
	//
	//===========================================================================
	// パノラマプリント 補正ユーティリティ（共通）
	//===========================================================================
	//

	using System.Runtime.InteropServices;

	//
	//===========================================================================
	// モジュール共通クラス
	//===========================================================================
	//
	public class ClassPanoramaCommon
	{

		//
		//===========================================================================
		// エラーコード
		//===========================================================================
		//

		// 正常
		public const int NORMAL = 0;

		// ファイルIOエラー
		public const int ERR_FILE_OPEN = -1;

		// メモリ確保エラー
		public const int ERR_NO_MEMORY = -2;

		// 不正なパラメータ
		public const int ERR_PARAM = -3;

		// 不正なオブジェクト
		public const int ERR_OBJ = -4;

		// データなし
		public const int ERR_NO_DATA = -5;

		// 内部エラー（パラメータ)
		public const int ERR_INTERNAL_PARAM = -6;

		// 内部エラー（処理)
		public const int ERR_INTERNAL_PROC = -7;

		// サポートされていない機能
		public const int ERR_NO_SUPPORT = -8;

		// 内部エラー（担当外なのに請け負ってる)
		public const int ERR_INTERNAL_NO_DUTY = -9;

		// 不正な環境
		public const int ERR_INVALID_ENVIRONMENT = -10;


		// ICCプロファイルファイルオープンエラー
		public const int ERR_ICCTBLFILE_OPEN = -101;

		// ICCプロファイルデータなし
		public const int ERR_ICCTBLFILE_NODATA = -105;

		// ICCプロファイルデータフォーマット不正
		public const int ERR_ICCTBLFILE_FORMAT = -110;


		// ICCプロファイルオブジェクト取得失敗
		public const int ERR_ICCPROFILE_OPEN = -201;

		// ICCプロファイル初期処理に失敗
		public const int ERR_ICCPROFILE_INIT = -206;

		// ICCプロファイル処理中にエラー
		public const int ERR_ICCPROFILE_PROC = -207;


		// LUTファイルオープンエラー
		public const int ERR_LUTFILE_OPEN = -300;

		// LUTファイルデータなし
		public const int ERR_LUTFILE_NODATA = -305;

		// LUTファイルデータフォーマット不正
		public const int ERR_LUTFILE_FORMAT = -310;

		// LUTファイルデータ要素数不足
		public const int ERR_LUTFILE_ELM_TOOSMALL = -311;


		// 重なり補正　補正比例式定義ファイルオープンエラー
		public const int ERR_CORRFILE_OPEN = -400;

		// 重なり補正　補正比例式定義ファイルにデータが無い
		public const int ERR_CORRFILE_NODATA = -405;

		// 重なり補正　補正比例式定義ファイルにデータフォーマット不正
		public const int ERR_CORRFILE_FORMAT = -410;

		// 重なり補正　補正比例式定義ファイルにデータ重複
		public const int ERR_CORRFILE_DUPLICATE = -411;

		//
		//===========================================================================
		// 構造体
		//===========================================================================
		//

		// 
		// 画像分割用パラメータ
		[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
		public struct StructDivideParam
		{
			/// <summary>
			/// Passed by ref to PP_Divide together with the source buffer and three destination
			/// buffers; each uint is a 32-bit unsigned value on both x86 and x64.
			/// </summary>
			public uint numOfDiv;
			public uint overlapWidth;
			public uint srcWidth;
			public uint srcHeight;
			public uint dstWidth;
			public uint dstHeight;
		}

		// 
		// 濃度補正用パラメータ
		[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
		public struct StructDutyImageParam
		{
			/// <summary>
			/// Passed by ref to PP_DutyYMC along with the image buffer; the two uints fill 8 bytes,
			/// so the three doubles start at offset 8, giving 32 bytes in all.
			/// </summary>
			public uint srcWidth;
			public uint srcHeight;
			public double dutyY;
			public double dutyM;
			public double dutyC;
		}

		// 
		// LUT読込用パラメータ
		[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
		public struct StructDutyOfLUTFile
		{
			/// <summary>
			/// Passed by ref to PP_GetDutyFromLUT along with a LUT file name, so the native side
			/// can write its fields; the layout is 8 bytes of uints followed by six doubles, 56
			/// bytes in all.
			/// </summary>
			public uint pos;                //補正位置(0:左側 or 1:右側)
			public uint scale;              //8bitスケール(0:フルスケール or 1:クローズスケール)
			public double resRhsDutyY;
			public double resRhsDutyM;
			public double resRhsDutyC;
			public double resLhsDutyY;
			public double resLhsDutyM;
			public double resLhsDutyC;
		}

		/// <summary>
		/// Its three fields match the trailing overlapWidth, srcWidth and srcHeight arguments of
		/// PP_ProcessLhs, PP_ProcessRhs and PP_ProcessBoth, which take them as separate values.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Ansi)]
		public struct StructPanoramaImageParam
		{
			public uint overlapWidth;
			public uint srcWidth;
			public uint srcHeight;
		}

	}
}
