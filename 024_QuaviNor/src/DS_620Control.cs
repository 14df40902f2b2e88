/*
 * Drives a photo printer through an SDK object called by late binding, and splits one image into
 * strips that are printed as a panorama. InitSDK must run first: it picks the x86 or x64 SDK and
 * panorama classes from process bitness, opens the port and stores the handle DS620 that the
 * status and counter calls pass back in. SetPrint loads the file into sBmpSrc, cuts it into the
 * sBmpPanoramaTbl strips and prints them one by one. The wait loops poll xPrint_Cancel once a
 * second and call Application.DoEvents, so window messages are processed while they block.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using PanoramaPrintSample;

namespace QuaviNor
{
	public class DS_620Control
	{
		/// <summary>
		/// Handle returned by PortInitialize; each SDK call passes it in and takes back whatever
		/// value the call writes into it.
		/// </summary>
		private int DS620;

		private string PortName;

		private string PrinterName_U;

		public int OS_Version;

		public const int OSV_NotCompatible = 0;

		private bool xPrint_Cancel;

		private PrinterControler sPrintCtrl;

		private Bitmap sBmpSrc;

		private Bitmap[] sBmpPanoramaTbl;

		/// <summary>
		/// Default page size in pixels, 2436 by 1844, copied into PAPER_SIZE_WIDTH and
		/// PAPER_SIZE_HEIGHT by the constructor and by SetPaperSizeInformation.
		/// </summary>
		private const int PAPER_SIZE_WIDTH_6x8 = 2436;

		private const int PAPER_SIZE_HEIGHT_6x8 = 1844;

		private int PAPER_SIZE_WIDTH;

		private int PAPER_SIZE_HEIGHT;

		/// <summary>
		/// Strip overlap; multiplied by 300, the same value PrintSetting passes to SetResolution,
		/// it becomes a pixel count, so 2 gives 600.
		/// </summary>
		private float Numeric_OverlapWidth;

		public DS_620Control()
		{
			xPrint_Cancel = false;
			this.sBmpSrc = null;
			this.sBmpPanoramaTbl = null;
			this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_6x8;
			this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_6x8;
			this.Numeric_OverlapWidth = 2f;
		}

		public int InitSDK(string PrinterName)
		{
			PrinterName_U = PrinterName;
			PortName = GetPrinterPort.GetPortName(ref PrinterName);
			int result;
			// A printer with no port returns -2 before any SDK object is created.
			if (string.IsNullOrEmpty(PortName))
			{
				result = -2;
			}
			else
			{
				int bitness = this.CheckEnvironment();
				// An SDK object left from an earlier InitSDK is disposed before it is replaced.
				if (Cx2APIWrapper.PrgEnv != null)
				{
					NewLateBinding.LateCall(Cx2APIWrapper.PrgEnv, null, "Dispose", new object[0], null, null, null, true);
				}
				if (bitness == 32)
				{
					PanoramaModule.PanoEnv = new ClassPanoramaModule_x86();
					Cx2APIWrapper.PrgEnv = new ClassForDS620_x86();
				}
				else
				{
					PanoramaModule.PanoEnv = new ClassPanoramaModule_x64();
					Cx2APIWrapper.PrgEnv = new ClassForDS620_x64();
				}
				this.sPrintCtrl = new PrinterControler();
				this.sPrintCtrl.OpenPort(ref PrinterName, ref PortName);
				object[] lateArgs = new object[]
				{
					PortName
				};
				bool[] copyBack = new bool[1];
				copyBack[0] = true;
				// LateGet with copyBack set writes the callee's by-reference argument back into
				// lateArgs, so the port name may change here.
				object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "PortInitialize", lateArgs, null, null, copyBack);
				if (copyBack[0])
				{
					PortName = (string)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(string));
				}
				// The PortInitialize result becomes the handle used by later calls and is also
				// this method's return value.
				this.DS620 = Conversions.ToInteger(obj);
				result = this.DS620;
			}
			return result;
		}

		public int CheckEnvironment()
		{
			// OS_Version keeps the major Windows NT version, or OSV_NotCompatible on other
			// platforms; the return value is process bitness from pointer size, 4 bytes giving 32
			// and anything else 64.
			OperatingSystem oSVersion = Environment.OSVersion;
			if (oSVersion.Platform == PlatformID.Win32NT)
			{
				this.OS_Version = oSVersion.Version.Major;
			}
			else
			{
				this.OS_Version = OSV_NotCompatible;
			}
			int result;
			if (IntPtr.Size == 4)
			{
				result = 32;
			}
			else
			{
				result = 64;
			}
			return result;
		}

		public int SetCut2ND(int d)
		{
			object[] lateArgs = new object[]
			{
				this.DS620,
				d
			};
			bool[] copyBack = new bool[]
			{
				true,
				true
			};
			// Each SDK wrapper here follows one pattern: pass DS620 by reference, copy back
			// whatever the call wrote into it, and convert the returned object to int.
			object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "SetCutterMode", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				this.DS620 = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			if (copyBack[1])
			{
				d = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[1]), typeof(int));
			}
			return Conversions.ToInteger(obj);
		}

		public int GetPICNmuber()
		{
			object[] lateArgs = new object[]
			{
				this.DS620
			};
			bool[] copyBack = new bool[1];
			copyBack[0] = true;
			object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetMediaCounter", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				this.DS620 = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			return Conversions.ToInteger(obj);
		}

		public int GetMediaCounterH_C()
		{
			object[] lateArgs = new object[]
			{
				this.DS620
			};
			bool[] copyBack = new bool[1];
			copyBack[0] = true;
			object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetMediaCounterH", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				this.DS620 = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			return Conversions.ToInteger(obj);
		}

		public string GetPrintStatus()
		{
			string text = null;
			object[] lateArgs = new object[]
			{
				this.DS620
			};
			bool[] copyBack = new bool[1];
			copyBack[0] = true;
			object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				this.DS620 = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			int statusCode = Conversions.ToInteger(obj);
			// int.MinValue marks a failed query. Otherwise the groups are tested in order and the
			// first whose bit is set decides; a code in that group with no matching case, or a
			// code in no group, returns null.
			if (statusCode == int.MinValue)
			{
				text = "ERROR!";
			}
			else if ((statusCode & CommonDef.GROUP_USUALLY) != 0)
			{
				switch (statusCode)
				{
				case CommonDef.STATUS_USUALLY_IDLE:
					text = "空闲";
					break;
				case CommonDef.STATUS_USUALLY_PRINTING:
					text = "打印中";
					break;
				case CommonDef.STATUS_USUALLY_STANDSTILL:
					text = "暂停";
					break;
				case CommonDef.STATUS_USUALLY_PAPER_END:
					text = "纸张结束";
					break;
				case CommonDef.STATUS_USUALLY_RIBBON_END:
					text = "色彩结束";
					break;
				case CommonDef.STATUS_USUALLY_COOLING:
					text = "头部冷却";
					break;
				case CommonDef.STATUS_USUALLY_MOTCOOLING:
					text = "电机冷却";
					break;
				case CommonDef.STATUS_USUALLY_STANDBY_MODE:
					text = "待机模式";
					break;
				}
			}
			else if ((statusCode & CommonDef.GROUP_SETTING) != 0)
			{
				switch (statusCode)
				{
				case CommonDef.STATUS_SETTING_COVER_OPEN:
					text = "盖子打开";
					break;
				case CommonDef.STATUS_SETTING_PAPER_JAM:
					text = "卡纸";
					break;
				case CommonDef.STATUS_SETTING_RIBBON_ERR:
					text = "功能区错误";
					break;
				case CommonDef.STATUS_SETTING_PAPER_ERR:
					text = "纸张定义错误";
					break;
				case CommonDef.STATUS_SETTING_DATA_ERR:
					text = "数据错误";
					break;
				case CommonDef.STATUS_SETTING_SCRAPBOX_ERR:
					text = "废料箱错误";
					break;
				}
			}
			else if ((statusCode & CommonDef.GROUP_HARDWARE) != 0)
			{
				switch (statusCode)
				{
				case CommonDef.STATUS_HARDWARE_ERR01:
					text = "磁头电压错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR02:
					text = "头部位置错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR03:
					text = "风扇停止错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR04:
					text = "刀具错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR05:
					text = "夹辊错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR06:
					text = "头部温度异常";
					break;
				case CommonDef.STATUS_HARDWARE_ERR07:
					text = "介质温度异常";
					break;
				case CommonDef.STATUS_HARDWARE_ERR08:
					text = "色带张力错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR09:
					text = "RFID模块错误";
					break;
				case CommonDef.STATUS_HARDWARE_ERR10:
					text = "电机温度异常";
					break;
				}
			}
			else if ((statusCode & CommonDef.GROUP_SYSTEM) != 0)
			{
				text = "系统错误";
			}
			else if ((statusCode & CommonDef.GROUP_FLSHPROG) != 0)
			{
				text = "FLSH编程模式";
			}
			return text;
		}

		public int SetPrint(int PrintType, string ImgPath, string iccTblFilename, string LUTFilename, string CorrFilename)
		{

			// PrintType 0, 1 and 2 print 1, 2 and 3 strips; any other value only loads the file.
			// The return value is zero whatever happens.
			this.LoadSourceFile(ImgPath);

			if (PrintType == 0)
			{
				this.DevidePanoramaImage(1);
				this.MakePanoramaImage(iccTblFilename, 1, LUTFilename, CorrFilename);
			}
			
			if (PrintType == 1)
			{
				this.DevidePanoramaImage(2);
				this.MakePanoramaImage(iccTblFilename, 2, LUTFilename, CorrFilename);
			}
			
			if (PrintType == 2)
			{
				this.DevidePanoramaImage(3);
				this.MakePanoramaImage(iccTblFilename, 3, LUTFilename, CorrFilename);
			}

			int result = new int();
			return result;
		}

		/// <summary>
		/// Works in three phases on PrinterGlobal.sPortNo: wait until the status becomes printing,
		/// wait until it leaves printing, then read it once more and report true only for idle,
		/// head cooling or motor cooling. Cancelling during either wait returns false.
		/// </summary>
		private bool WaitingStatusTransition()
		{
			object[] lateArgs = new object[]
			{
				PrinterGlobal.sPortNo
			};
			bool[] copyBack = new bool[]
			{
				true
			};
			object obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			while (Operators.ConditionalCompareObjectNotEqual(obj, CommonDef.STATUS_USUALLY_PRINTING, false))
			{
				if (this.xPrint_Cancel)
				{
					return false;
				}
				Thread.Sleep(1000);
				Application.DoEvents();
				lateArgs = new object[]
				{
					PrinterGlobal.sPortNo
				};
				copyBack = new bool[]
				{
					true
				};
				obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
				if (copyBack[0])
				{
					PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
				}
			}
			lateArgs = new object[]
			{
				PrinterGlobal.sPortNo
			};
			copyBack = new bool[]
			{
				true
			};
			obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			// Second phase: the loop runs while the status is still printing, one second between
			// reads.
			while (Operators.ConditionalCompareObjectEqual(obj, CommonDef.STATUS_USUALLY_PRINTING, false))
			{
				if (this.xPrint_Cancel)
				{
					return false;
				}
				Thread.Sleep(1000);
				Application.DoEvents();
				lateArgs = new object[]
				{
					PrinterGlobal.sPortNo
				};
				copyBack = new bool[]
				{
					true
				};
				obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
				if (copyBack[0])
				{
					PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
				}
			}
			lateArgs = new object[]
			{
				PrinterGlobal.sPortNo
			};
			copyBack = new bool[]
			{
				true
			};
			obj = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "GetStatus", lateArgs, null, null, copyBack);
			if (copyBack[0])
			{
				PrinterGlobal.sPortNo = (int)Conversions.ChangeType(RuntimeHelpers.GetObjectValue(lateArgs[0]), typeof(int));
			}
			int finalStatus = Conversions.ToInteger(obj);
			return finalStatus == CommonDef.STATUS_USUALLY_IDLE || finalStatus == CommonDef.STATUS_USUALLY_COOLING || finalStatus == CommonDef.STATUS_USUALLY_MOTCOOLING;
		}

		/// <summary>
		/// Fewer than two remaining prints returns false at once. With wait set, the panorama check
		/// is retried every second until it passes or printing is cancelled; without it, one failed
		/// check returns false. Results are boxed bools.
		/// </summary>
		private object CheckPanoramaEnable(bool wait)
		{
			int remainCount = this.sPrintCtrl.GetMediaRemainCount();
			string errorStr = null;
			if (remainCount < 2)
			{
				return false;
			}
			if (wait)
			{
				while (!Cx2APIWrapper.PRINTER_INFO_PanoramaPrint(ref errorStr))
				{
					if (this.xPrint_Cancel)
					{
						return false;
					}
					Thread.Sleep(1000);
					Application.DoEvents();
				}
			}
			else if (!Cx2APIWrapper.PRINTER_INFO_PanoramaPrint(ref errorStr))
			{
				return false;
			}
			return true;
		}

		public void LoadSourceFile(string PrintType)
		{
			Bitmap bitmap = null;
			try
			{
				if (this.sBmpSrc != null)
				{
					this.sBmpSrc.Dispose();
					this.sBmpSrc = null;
				}
				// PrintType is opened as an image file path.
				bitmap = (Bitmap)Image.FromFile(PrintType);
				Rectangle rect = new Rectangle();
				rect.X = 0;
				rect.Y = 0;
				checked
				{
					// Width is trimmed to a multiple of 4 pixels, so 1203 becomes 1200, and the
					// clone is converted to 32bpp RGB.
					rect.Width = bitmap.Width - bitmap.Width % 4;
					rect.Height = bitmap.Height;
					this.sBmpSrc = bitmap.Clone(rect, PixelFormat.Format32bppRgb);
					// Portrait images are turned 270 degrees so that the width becomes the longer
					// side.
					if (bitmap.Width < bitmap.Height)
					{
						this.sBmpSrc.RotateFlip(RotateFlipType.Rotate270FlipNone);
					}
					bitmap.Dispose();
				}
			}
			catch (Exception ex)
			{
				// Any load failure is swallowed and leaves sBmpSrc null.
				ProjectData.SetProjectError(ex);
				if (this.sBmpSrc != null)
				{
					this.sBmpSrc.Dispose();
					this.sBmpSrc = null;
				}
				ProjectData.ClearProjectError();
			}
		}

		private bool SetPaperSizeInformation()
		{
			bool result = true;
			// A new controller replaces sPrintCtrl before the page size is set on it.
			this.sPrintCtrl = new PrinterControler();

			this.PAPER_SIZE_WIDTH = PAPER_SIZE_WIDTH_6x8;
			this.PAPER_SIZE_HEIGHT = PAPER_SIZE_HEIGHT_6x8;
			this.sPrintCtrl.SetPprSize(Paper.PAPER_A5);

			return result;
		}
		private bool MakePanoramaImage(string iccTblFilename, int NumofDiv, string LUTFilename, string CorrFilename)
		{
			bool result = false;
			int resultCode = Conversions.ToInteger(NewLateBinding.LateGet(PanoramaModule.PanoEnv, null, "PP_Reset", new object[0], null, null, null));
			// The PP_Reset result is overwritten; the method's return value comes from
			// SetEnvironmentCorrection.
			resultCode = this.SetEnvironmentCorrection(CorrFilename);
			checked
			{
				if (resultCode >= 0)
				{
					ClassPanoramaCommon.StructPanoramaImageParam structPanoramaImageParam;
					structPanoramaImageParam.overlapWidth = (uint)((int)Math.Round(unchecked(this.Numeric_OverlapWidth * 300.0)));
					structPanoramaImageParam.srcWidth = (uint)this.PAPER_SIZE_WIDTH;
					structPanoramaImageParam.srcHeight = (uint)this.PAPER_SIZE_HEIGHT;
					this.PrintSetting();
					// Strips print from the last index down to 0, and result turns true only at
					// index 0, so SetPanoramaSetting receives true just for the final strip; with
					// NumofDiv 3 it sees false, false, true.
					for (int i = NumofDiv - 1; i >= 0; i--)
					{
						if (i == 0)
						{
							result = true;
						}
						// Cancellation, or a failed panorama setting, stops the loop and leaves
						// the remaining strips unprinted.
						if (!this.WaitingForReceiveBuffer())
						{
							break;
						}
						if (this.sPrintCtrl.SetPanoramaSetting(result, this.Numeric_OverlapWidth))
						{
							this.sPrintCtrl.DoPrint(ref this.sBmpPanoramaTbl[i], false);
							// A 5-second pause follows each strip before the next buffer check.
							Thread.Sleep(5000);
						}
						else
						{
							break;
						}
					}
				}
				return resultCode >= 0;
			}
		}

		private bool WaitingForReceiveBuffer()
		{
			while (true)
			{
				if (this.xPrint_Cancel)
				{
					return false;
				}
				// Polls once a second until the controller reports free buffer space greater than
				// zero.
				if (this.sPrintCtrl.CheckFreeBuffer() > 0)
				{
					break;
				}
				Application.DoEvents();
				Thread.Sleep(1000);
			}
			return true;
		}

		private void PrintSetting()
		{
			this.sPrintCtrl.SetResolution(300);
			this.sPrintCtrl.SetHighDensityMode(0);
			this.sPrintCtrl.SetOvercoat(CommonDef.OVERCOAT_FINISH_GLOSSY);
		}

		private int SetEnvironmentCorrection(string CorrFilename)
		{
			int result = new int();

			int correctionResult = 0;
		
			// The port is reopened with the names saved by InitSDK before the sensors are read.
			this.sPrintCtrl.OpenPort(ref this.PrinterName_U, ref this.PortName);

			double temp = 0.0;
			double hmdty = 0.0;

			// When not connected, temperature and humidity stay 0.0 and are still passed to the
			// correction call.
			if (this.sPrintCtrl.IsConnected())
			{
				PrinterControler printCtrl = this.sPrintCtrl;
				float sensorTemp = (float)temp;
				float sensorHumidity = (float)hmdty;
				printCtrl.GetSensorValue(ref sensorTemp, ref sensorHumidity);
				hmdty = sensorHumidity;
				temp = sensorTemp;
			}
			correctionResult = PanoramaModule.Pano_SetCorrectionParam(temp, hmdty, CorrFilename);
			return result;
		}

		private int DevidePanoramaImage(int d)
		{
			// Earlier strips are disposed before Pano_AllocBitmap fills the table with d
			// page-sized bitmaps.
			this.ClearPanoramaImage(false);
			PanoramaModule.Pano_AllocBitmap(ref this.sBmpPanoramaTbl, this.PAPER_SIZE_WIDTH, this.PAPER_SIZE_HEIGHT, d);
			
			checked
			{
				int result;
				ClassPanoramaCommon.StructDivideParam structDivideParam;
				structDivideParam.numOfDiv = (uint)d;
				structDivideParam.overlapWidth = (uint)((int)Math.Round(unchecked(this.Numeric_OverlapWidth * 300.0)));
				// Source dimensions come from sBmpSrc, so LoadSourceFile must have succeeded
				// first; the overlap is the same 600-pixel value that MakePanoramaImage computes.
				structDivideParam.srcWidth = (uint)this.sBmpSrc.Width;
				structDivideParam.srcHeight = (uint)this.sBmpSrc.Height;
				structDivideParam.dstWidth = (uint)this.PAPER_SIZE_WIDTH;
				structDivideParam.dstHeight = (uint)this.PAPER_SIZE_HEIGHT;
				result = PanoramaModule.Pano_DivImage(ref this.sBmpPanoramaTbl, ref this.sBmpSrc, ref structDivideParam);
				return result;
			}
		}

		private void ClearPanoramaImage(bool bUpdateButton = true)
		{
			if (this.sBmpPanoramaTbl != null)
			{
				int lastIndex = this.sBmpPanoramaTbl.Length - 1;
				checked
				{
					// Each non-null strip is disposed and the table is reset to null, so the next
					// divide starts empty.
					for (int i = 0; i <= lastIndex; i++)
					{
						if (this.sBmpPanoramaTbl[i] != null)
						{
							this.sBmpPanoramaTbl[i].Dispose();
						}
					}
					this.sBmpPanoramaTbl = null;
				}
			}
		}
	}
}
