/*
 * Holds printer status codes, command values, printer and media names, and two helpers that turn
 * values read from the printer into text. A status value is a group bit, from 0x10000 to 0x100000,
 * ORed with a detail bit in the low 16 bits. GetStateStr and GetMediaClassStr both call methods on
 * Cx2APIWrapper.PrgEnv by name through Visual Basic late binding, so those members are found only
 * at run time. The CVG_ and CVS_ constants repeat the GROUP_ and STATUS_ values one for one.
 */
namespace PanoramaPrintSample
{
	//
	//===========================================================================
	// モジュール共通
	//===========================================================================
	//
	internal sealed class CommonDef
	{

		//共通--------------------------------------------
		public const int GROUP_USUALLY = 0x10000;    // 通常
		/// <summary>
		/// Each group is a separate single bit above the low 16, so a status such as
		/// STATUS_SETTING_PAPER_JAM is 0x20000 | 0x0002 = 0x20002.
		/// </summary>
		public const int GROUP_SETTING = 0x20000;    // セッティングエラー
		public const int GROUP_HARDWARE = 0x40000;    // ハードウェアエラー
		public const int GROUP_SYSTEM = 0x80000;    // システムエラー
		public const int GROUP_FLSHPROG = 0x100000; // フラッシュROM書き込みモード

		/// <summary>
		/// Only the sign bit is set, so the value is negative as an int and has no group bit;
		/// GetStateStr maps it to "ERROR".
		/// </summary>
		public const int STATUS_ERROR = unchecked((int)0x80000000);//DPのSDKと同じ

		public const int STATUS_USUALLY_IDLE = (GROUP_USUALLY | 0x0001);   // アイドル状態
		public const int STATUS_USUALLY_PRINTING = (GROUP_USUALLY | 0x0002);   // プリント中
		public const int STATUS_USUALLY_STANDSTILL = (GROUP_USUALLY | 0x0004);   // プリント途中停止中
		public const int STATUS_USUALLY_PAPER_END = (GROUP_USUALLY | 0x0008);   // 用紙終了中
		public const int STATUS_USUALLY_RIBBON_END = (GROUP_USUALLY | 0x0010);   // リボン終了中
		public const int STATUS_USUALLY_COOLING = (GROUP_USUALLY | 0x0020);   // 冷却準備動作中 
		public const int STATUS_USUALLY_MOTCOOLING = (GROUP_USUALLY | 0x0040);   // プリンタ側モータ冷却動作中 
		/// <summary>
		/// 0x8000 still lies within the low 16 bits, so the standby status stays in the usual
		/// group.
		/// </summary>
		public const int STATUS_USUALLY_STANDBY_MODE = (GROUP_USUALLY | 0x8000);   // スタンバイモード中

		/// <summary>
		/// Setting statuses; GetStateStr checks them only when the usual-group bit is clear.
		/// </summary>
		public const int STATUS_SETTING_COVER_OPEN = (GROUP_SETTING | 0x0001);   // カバー開放中
		public const int STATUS_SETTING_PAPER_JAM = (GROUP_SETTING | 0x0002);   // プリンタ内部で用紙が詰まっている
		public const int STATUS_SETTING_RIBBON_ERR = (GROUP_SETTING | 0x0004);   // リボン1回終了後、もう1回終了はOpen開始してくれない時のエラー
		public const int STATUS_SETTING_PAPER_ERR = (GROUP_SETTING | 0x0008);   // 用紙とパラメータが違う
		public const int STATUS_SETTING_DATA_ERR = (GROUP_SETTING | 0x0010);   // プリントデータエラー
		public const int STATUS_SETTING_SCRAPBOX_ERR = (GROUP_SETTING | 0x0020);   // スクラップボックス満杯
		/// <summary>
		/// Static fields rather than constants, holding printer model names.
		/// </summary>
		public static string PRNTER_NAME_DS621 = "DS-621";
		public static string PRNTER_NAME_DS620 = "DP-DS620";
		public static string PRNTER_NAME_DS820 = "DP-DS820";

		/// <summary>
		/// GetMediaClassStr returns these names for media codes "0001", "0002" and "0003".
		/// </summary>
		public static string MEDIA_CLASS_NAME_RX = "Digital";
		public static string MEDIA_CLASS_NAME_HQL = "Premium";
		public static string MEDIA_CLASS_NAME_HDM = "Pure Premium";


		/// <summary>
		/// Ten hardware statuses with detail bits 0x0001 to 0x0200; GetStateStr names each one.
		/// </summary>
		public const int STATUS_HARDWARE_ERR01 = (GROUP_HARDWARE | 0x0001);   // ヘッド電圧エラー
		public const int STATUS_HARDWARE_ERR02 = (GROUP_HARDWARE | 0x0002);   // ヘッド位置エラー
		public const int STATUS_HARDWARE_ERR03 = (GROUP_HARDWARE | 0x0004);   // ファンストップエラー
		public const int STATUS_HARDWARE_ERR04 = (GROUP_HARDWARE | 0x0008);   // カッターエラー
		public const int STATUS_HARDWARE_ERR05 = (GROUP_HARDWARE | 0x0010);   // プリンタ側搬送系エラー（ピンチローラ起動失敗）
		public const int STATUS_HARDWARE_ERR06 = (GROUP_HARDWARE | 0x0020);   // ヘッド温度センサエラー
		public const int STATUS_HARDWARE_ERR07 = (GROUP_HARDWARE | 0x0040);   // 用紙温度センサエラー（用紙を右から入れた瞬間、Open高温印刷に進めない)
		public const int STATUS_HARDWARE_ERR08 = (GROUP_HARDWARE | 0x0080);   // リボン張力センサエラー
		public const int STATUS_HARDWARE_ERR09 = (GROUP_HARDWARE | 0x0100);   // RFIDセンサエラー
		public const int STATUS_HARDWARE_ERR10 = (GROUP_HARDWARE | 0x0200);   // モータ温度センサエラー

		/// <summary>
		/// GetStateStr reports any value carrying the system bit as "SYSTEM ERROR" without looking
		/// at the detail bits.
		/// </summary>
		public const int STATUS_SYSTEM_ERR01 = (GROUP_SYSTEM | 0x0001); // システムエラー

		//フラッシュプログラム
		public const int STATUS_FLSHPROG_IDLE = (GROUP_FLSHPROG | 0x0001);
		/// <summary>
		/// Every flash-programming status is reported as "FLSHPROG MODE", whatever its detail bit.
		/// </summary>
		public const int STATUS_FLSHPROG_WRITING = (GROUP_FLSHPROG | 0x0002);
		public const int STATUS_FLSHPROG_FINISHED = (GROUP_FLSHPROG | 0x0004);
		public const int STATUS_FLSHPROG_DATA_ERR1 = (GROUP_FLSHPROG | 0x0008);
		public const int STATUS_FLSHPROG_DEVICE_ERR1 = (GROUP_FLSHPROG | 0x0010);
		public const int STATUS_FLSHPROG_OTHERS_ERR1 = (GROUP_FLSHPROG | 0x0020);

		//コマンド--------------------------------------------
		public const short CUTTER_MODE_STANDARD = 0;    // ストレートカット
		/// <summary>
		/// Cutter modes as short values; the panorama mode is 1000.
		/// </summary>
		public const short CUTTER_MODE_NONSCRAP = 1;    // OPPカット
		public const short CUTTER_MODE_2INCHCUT = 120;  // 2inch
		public const short CUTTER_MODE_PANORAMA = 1000; // PanoramaPrint

		/// <summary>
		/// Retention mode is off or on, as a short.
		/// </summary>
		public const short RETENTION_MODE_OFF = 0;      // オフ
		public const short RETENTION_MODE_ON = 1;       // オン

		/// <summary>
		/// STATUS_OTHER_STATE equals GROUP_USUALLY numerically, so these values are not compared
		/// against the grouped status codes.
		/// </summary>
		public const int STATUS_PRINTABLE = 0;   // プリント可能
		public const int STATUS_HIGHTEMP_HEAD = 1;   // 図２のオレンジのライン
		public const int STATUS_HIGHTEMP_BOTH = 17;  // 図２の赤ライン。用紙温度が低い。
		public const int STATUS_OTHER_STATE = 0x10000;// 上記以外
		public const int STATUS_COMM_ERROR = -1;  // 通信エラー

		//ファインマット対応
		//通常仕上げ
		public const int OVERCOAT_FINISH_GLOSSY = 0;   //グロッシー
		/// <summary>
		/// Matte finishes 1 to 3 sit beside glossy 0; fine matte and luster start at 21, and the
		/// panorama mattes at 101.
		/// </summary>
		public const int OVERCOAT_FINISH_MATTE1 = 1;   //マット
		public const int OVERCOAT_FINISH_MATTE2 = 2;   //マット
		public const int OVERCOAT_FINISH_MATTE3 = 3;   //マット
		//ファインマット
		public const int OVERCOAT_FINISH_FINEMATTE = 21;   //ファインマット
		public const int OVERCOAT_FINISH_LUSTER = 22;   //ルスター
		//PPPPM
		public const int OVERCOAT_FINISH_PMATTE11 = 101;   //パノラママット
		public const int OVERCOAT_FINISH_PMATTE12 = 121;   //パノラママット
		public const int OVERCOAT_FINISH_PMATTE13 = 122;   //パノラママット

		/// <summary>
		/// 1, 2 and 3 appear both as resolution codes and as media codes (CWD_600DPI and CWD_RX1
		/// are both 1), so a value means one or the other only by the setting it is used for.
		/// </summary>
		public const uint CWD_300DPI = 0;
		public const uint CWD_600DPI = 1;
		public const uint CWD_610DPI = 2;
		public const uint CWD_620DPI = 3;
		public const uint CWD_RX1 = 1U;
		public const uint CWD_HQL = 2U;
		public const uint CWD_HDM = 3U;

		//通常系
		public const int CVG_USUALLY = 0x10000;  // 通常
		/// <summary>
		/// Same bit values as the GROUP_ constants, so a CVS_ code compares equal to the matching
		/// STATUS_ code.
		/// </summary>
		public const int CVG_SETTING = 0x20000;  // セッティングエラー
		public const int CVG_HARDWARE = 0x40000;  // ハードウェアエラー
		public const int CVG_SYSTEM = 0x80000;  // システムエラー
		public const int CVG_FLSHPROG = 0x100000; // フラッシュROM書き込みモード
		public const int CVSTATUS_ERROR = unchecked((int)0x80000000);

		public const int CVS_USUALLY_IDLE = (CVG_USUALLY | 0x0001);   // アイドル状態
		public const int CVS_USUALLY_PRINTING = (CVG_USUALLY | 0x0002);   // プリント中
		public const int CVS_USUALLY_STANDSTILL = (CVG_USUALLY | 0x0004);   // プリント途中停止中
		public const int CVS_USUALLY_PAPER_END = (CVG_USUALLY | 0x0008);   // 用紙終了中
		public const int CVS_USUALLY_RIBBON_END = (CVG_USUALLY | 0x0010);   // リボン終了中
		public const int CVS_USUALLY_COOLING = (CVG_USUALLY | 0x0020);   // 冷却準備動作中 
		public const int CVS_USUALLY_MOTCOOLING = (CVG_USUALLY | 0x0040);   // プリンタ側モータ冷却動作中 
		public const int CVS_USUALLY_STANDBY_MODE = (CVG_USUALLY | 0x8000);   // スタンバイモード中

		/// <summary>
		/// Mirrors the STATUS_SETTING_ codes; CVS_SETTING_SCRAP_ERR equals
		/// STATUS_SETTING_SCRAPBOX_ERR, 0x20020.
		/// </summary>
		public const int CVS_SETTING_COVER_OPEN = (CVG_SETTING | 0x0001);   // カバー開放中
		public const int CVS_SETTING_PAPER_JAM = (CVG_SETTING | 0x0002);   // プリンタ内部で用紙が詰まっている
		public const int CVS_SETTING_RIBBON_ERR = (CVG_SETTING | 0x0004);   // リボン終了後、もう1回終了はOpen開始してくれない時のエラー
		public const int CVS_SETTING_PAPER_ERR = (CVG_SETTING | 0x0008);   // 用紙とパラメータが違う
		public const int CVS_SETTING_DATA_ERR = (CVG_SETTING | 0x0010);   // プリントデータエラー
		public const int CVS_SETTING_SCRAP_ERR = (CVG_SETTING | 0x0020);   // スクラップボックス満杯

		/// <summary>
		/// Mirrors the ten hardware codes bit for bit.
		/// </summary>
		public const int CVS_HARDWARE_ERR01 = (CVG_HARDWARE | 0x0001);   // ヘッド電圧エラー
		public const int CVS_HARDWARE_ERR02 = (CVG_HARDWARE | 0x0002);   // ヘッド位置エラー
		public const int CVS_HARDWARE_ERR03 = (CVG_HARDWARE | 0x0004);   // ファンストップエラー
		public const int CVS_HARDWARE_ERR04 = (CVG_HARDWARE | 0x0008);   // カッターエラー
		public const int CVS_HARDWARE_ERR05 = (CVG_HARDWARE | 0x0010);   // プリンタ側搬送系エラー（ピンチローラ起動失敗）
		public const int CVS_HARDWARE_ERR06 = (CVG_HARDWARE | 0x0020);   // ヘッド温度センサエラー
		public const int CVS_HARDWARE_ERR07 = (CVG_HARDWARE | 0x0040);   // 用紙温度センサエラー（用紙を右から入れた瞬間、Open高温印刷に進めない)
		public const int CVS_HARDWARE_ERR08 = (CVG_HARDWARE | 0x0080);   // リボン張力センサエラー
		public const int CVS_HARDWARE_ERR09 = (CVG_HARDWARE | 0x0100);   // RFIDセンサエラー
		public const int CVS_HARDWARE_ERR10 = (CVG_HARDWARE | 0x0200);   // モータ温度センサエラー

		public const int CVS_SYSTEM_ERR01 = (CVG_SYSTEM | 0x0001);   // システムエラー

		//フラッシュプログラム
		public const int CVS_FLSHPROG_IDLE = (CVG_FLSHPROG | 0x0001);
		/// <summary>
		/// Mirrors the flash-programming codes.
		/// </summary>
		public const int CVS_FLSHPROG_WRITING = (CVG_FLSHPROG | 0x0002);
		public const int CVS_FLSHPROG_FINISHED = (CVG_FLSHPROG | 0x0004);
		public const int CVS_FLSHPROG_DATA_ERR1 = (CVG_FLSHPROG | 0x0008);
		public const int CVS_FLSHPROG_DEVICE_ERR1 = (CVG_FLSHPROG | 0x0010);
		public const int CVS_FLSHPROG_OTHERS_ERR1 = (CVG_FLSHPROG | 0x0020);


		//プリンタから取得したステータス値を文字列に変換するための関数
		public static string GetStateStr(int UsbPort)
		{
			// Returned unchanged when no case matches; for example, 0x10003 has the usual-group
			// bit but matches no case, so the result is "".
			string strStatState = "";

			// The copy-back flag asks LateGet to report whether argsInput[0] was passed by
			// reference; if it was, the callee's value is read back below.
			bool[] argsOption = new bool[] { true };
			object[] argsInput = new object[] { UsbPort };
			// Calls GetStatus on PrgEnv, resolved by name at run time; if the member is not found,
			// the call throws instead of returning.
			object returns = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", argsInput, null, null, argsOption);
			if (argsOption[0])
			{
				UsbPort = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(argsInput[0]));
			}

			// The late-bound result is an object, and it must convert to an int here or the
			// conversion throws.
			int StatusValue = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(returns);

			// エラーがあるか？
			if ((StatusValue & GROUP_USUALLY) != 0)
			{
				// Groups are tested in a fixed order (usual, setting, hardware, system, flash,
				// then sign), and inside a group the full value must match exactly; for example,
				// 0x10008 gives "Paper End".
				switch (StatusValue)
				{
					case STATUS_USUALLY_IDLE:
					strStatState = "Idle";
					break;
					case STATUS_USUALLY_PRINTING:
					strStatState = "Printing";
					break;
					case STATUS_USUALLY_STANDSTILL:
					strStatState = "STANDSTILL";
					break;
					case STATUS_USUALLY_PAPER_END:
					strStatState = "Paper End";
					break;
					case STATUS_USUALLY_RIBBON_END:
					strStatState = "Ribbon End";
					break;
					case STATUS_USUALLY_COOLING:
					strStatState = "Head Cooling Down";
					break;
					case STATUS_USUALLY_MOTCOOLING:
					strStatState = "Motor Cooling Down";
					break;
					case STATUS_USUALLY_STANDBY_MODE:
					strStatState = "Standby Mode";
					break;
				}
			}
			else if ((StatusValue & GROUP_SETTING) != 0)
			{
				// Reached only when the usual-group bit is clear, so a value carrying both the
				// usual and setting bits is never named here.
				switch (StatusValue)
				{
					case STATUS_SETTING_COVER_OPEN:
					strStatState = "Cover Open";
					break;
					case STATUS_SETTING_PAPER_JAM:
					strStatState = "Paper Jam";
					break;
					case STATUS_SETTING_RIBBON_ERR:
					strStatState = "Ribbon Error";
					break;
					case STATUS_SETTING_PAPER_ERR:
					strStatState = "Paper definition Error";
					break;
					case STATUS_SETTING_DATA_ERR:
					strStatState = "Data Error";
					break;
					case STATUS_SETTING_SCRAPBOX_ERR:
					strStatState = "Scrap Box Error";
					break;
				}
			}
			else if ((StatusValue & GROUP_HARDWARE) != 0)
			{
				// Hardware values are checked only after the usual and setting bits were both
				// found clear.
				switch (StatusValue)
				{
					case STATUS_HARDWARE_ERR01:
					strStatState = "Head Voltage Error";
					break;
					case STATUS_HARDWARE_ERR02:
					strStatState = "Head Position Error";
					break;
					case STATUS_HARDWARE_ERR03:
					strStatState = "Fan Stop Error";
					break;
					case STATUS_HARDWARE_ERR04:
					strStatState = "Cutter Error";
					break;
					case STATUS_HARDWARE_ERR05:
					strStatState = "Pinch Roller Error";
					break;
					case STATUS_HARDWARE_ERR06:
					strStatState = "Illegal Head Temperature";
					break;
					case STATUS_HARDWARE_ERR07:
					strStatState = "Illegal Media Temperature";
					break;
					case STATUS_HARDWARE_ERR08:
					strStatState = "Ribbon Tension Error";
					break;
					case STATUS_HARDWARE_ERR09:
					strStatState = "RFID Module Error";
					break;
					case STATUS_HARDWARE_ERR10:
					strStatState = "Illegal Motor Temperature";
					break;
				}
			}
			else if ((StatusValue & GROUP_SYSTEM) != 0)
			{
				// Any detail bits under the system group give the same text.
				strStatState = "SYSTEM ERROR";
			}
			else if ((StatusValue & GROUP_FLSHPROG) != 0)
			{
				strStatState = "FLSHPROG MODE";
			}
			else if (StatusValue < 0)
			{
				// Only negative values with none of the five group bits get here; -1 has every bit
				// set, so it takes the usual-group branch, matches no case and returns "".
				strStatState = "ERROR";
			}

			return strStatState;
		}

		/// <summary>
		/// Reads the media class code from the printer by late binding and maps it to a media name,
		/// or to "Unknown".
		/// </summary>
		public static string GetMediaClassStr(int UsbPort)
		{
			string strMedia = "";
			// A 255-character buffer for the callee to fill with the media class text.
			string strWork0 = new string('\0', 255);


			// Both arguments are flagged for copy-back, so the port and the filled buffer can be
			// read back after the call.
			bool[] argsOption = new bool[] { true, true };
			object[] argsInput = new object[] { UsbPort, strWork0 };
			object returns = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetRfidMediaClass", argsInput, null, null, argsOption);
			if (argsOption[0])
			{
				UsbPort = Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(argsInput[0]));
			}
			if (argsOption[1])
			{
				// Replaces the local buffer with the string the callee returned by reference.
				strWork0 = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(System.Runtime.CompilerServices.RuntimeHelpers.GetObjectValue(argsInput[1]), typeof(string));
			}

			// A positive return counts as success; zero or a negative value gives "Unknown"
			// without reading the buffer.
			if (Microsoft.VisualBasic.CompilerServices.Conversions.ToInteger(returns) > 0)
			{
				// Keeps the first four characters, counting from 1 as Mid does; for example,
				// "0002" followed by other text becomes "0002" and maps to "Premium".
				strWork0 = Microsoft.VisualBasic.Strings.Mid(strWork0, 1, 4);
				switch (strWork0)
				{
					case "0001":
					strMedia = MEDIA_CLASS_NAME_RX;
					break;
					case "0002":
					strMedia = MEDIA_CLASS_NAME_HQL;
					break;
					case "0003":
					strMedia = MEDIA_CLASS_NAME_HDM;
					break;
					// Any other four-character code, including a buffer still full of nulls,
					// becomes "Unknown".
					default:
					strMedia = "Unknown";
					break;
				}
			}
			else
			{
				strMedia = "Unknown";
			}

			return strMedia;

		}

	}
}
