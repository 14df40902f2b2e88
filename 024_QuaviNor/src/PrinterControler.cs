/*
 * Sends queued bitmaps to a printer through a single reused PrintDocument, using late-bound calls
 * on Cx2APIWrapper.PrgEnv to watch the device. OpenPort has to succeed first: it initializes the
 * port, stores the port number in PrinterGlobal, loads paper data and applies default settings.
 * The Set* methods change the sPrnSet struct, which SetPrintConfig copies into the document at the
 * start of each DoPrint. PrintImage calls Print whenever the device reports free buffer, and each
 * PrintPage event draws and removes the oldest queued image. In blocking mode it then waits until
 * the device's life counter has advanced by the number of images queued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using PanoramaPrintSample;

namespace QuaviNor
{
    public class PrinterControler
    {
        private const int BUFF_SIZE = 256;

        /// <summary>
        /// One document is reused for every job, and its event handlers are attached once in the
        /// constructor.
        /// </summary>
        private PrintDocument sPrintDoc;

        private System.Threading.Timer sTimer;

        /// <summary>
        /// Holds the result of the last OpenPort call; the status and media-class getters return
        /// "N/A" while it is false.
        /// </summary>
        private bool sbConnect;

        /// <summary>
        /// A FIFO queue of bitmap clones: pd_PrintPage always takes index 0, so the order of
        /// AddPrintImage calls is the print order.
        /// </summary>
        private ArrayList sPrintImageArray;

        /// <summary>
        /// Both are GetCounterL readings used by blocking prints, e.g. a start value of 1000 with 3
        /// queued images gives a finish value of 1003.
        /// </summary>
        private int sLifeCountAtStart;

        private int sLifeCountAtFin;

        private const int NUM_OF_IMAGES = 3;

        /// <summary>
        /// Pages left in the current Print call, taken from the paper's MultiCut value and
        /// decremented per page, e.g. MultiCut 2 gives page one (1 left, more pages) and then page
        /// two (0 left, stop).
        /// </summary>
        public int sHasMorePage;

        /// <summary>
        /// Only incremented in this class, so it counts pages across all jobs.
        /// </summary>
        public int sPrintCount;

        /// <summary>
        /// Changes here take effect only when SetPrintConfig copies the struct into sPrintDoc at
        /// the next DoPrint.
        /// </summary>
        public Devmode1.StructPrintSetting sPrnSet;

        private int sPaperSize;

        /// <summary>
        /// Cleared at the start of PrintImage and set there when the status check fails while
        /// waiting for the counter.
        /// </summary>
        private bool sbAbort;

        private int sCfgResolution;

        private bool sCfgIsMatte;

        /// <summary>
        /// Creating the object does not contact the printer; OpenPort has to run before printing.
        /// </summary>
        public PrinterControler()
        {
            sbConnect = false;
            sbAbort = false;
            sPrintDoc = new PrintDocument();
            sPrintImageArray = new ArrayList();
            sPrintDoc.PrintPage += pd_PrintPage;
            sPrintDoc.QueryPageSettings += pd_QueryPageSettings;
        }

        public void SetPprSize(int size)
        {
            // size is an index into Paper.PaperSize, as in setDefaultSetting; -1 marks a size the
            // printer lacks, and the current paper stays.
            if (size == -1)
            {
                return;
            }
            sPaperSize = size;
            // The checked cast throws OverflowException if the paper number does not fit in a
            // short.
            checked
            {
                sPrnSet.PaperSize = (short)Paper.PaperSize[sPaperSize].Number;
            }
        }

        /// <summary>
        /// Values other than 300 or 600 are ignored, and the vertical resolution is copied from
        /// PrintQuality so both axes match.
        /// </summary>
        public void SetResolution(int reso)
        {
            if (reso != 300 && reso != 600)
            {
                return;
            }
            unchecked
            {
                sPrnSet.PrintQuality = (short)reso;
            }
            sPrnSet.YResolution = sPrnSet.PrintQuality;
        }

        /// <summary>
        /// Only 0 and 1 are accepted; any other value leaves the setting unchanged.
        /// </summary>
        public void SetHighDensityMode(int mode)
        {
            if (mode != 0 && mode != 1)
            {
                return;
            }
            sPrnSet.HighDensityMode = mode;
        }

        /// <summary>
        /// No range check is made; the value is stored as given.
        /// </summary>
        public void SetOvercoat(int overcoat)
        {
            sPrnSet.OvercoatFinish = overcoat;
        }

        public bool SetPanoramaSetting(bool bLast, float overlapInch)
        {
            // Type is 1 for every strip except the last and 0 for the last one.
            int type = ((!bLast) ? 1 : 0);
            // The overlap is sent in hundredths of an inch, e.g. 0.25 becomes 25; Math.Round
            // rounds halves to even, so 0.125 becomes 12.
            return Cx2APIWrapper.PRINTER_CTRL_ContPanorama(type, checked((int)Math.Round(overlapInch * 100.0)));
        }

        /// <summary>
        /// A clone is queued, so the caller may dispose its own bitmap; the return value is the new
        /// queue length.
        /// </summary>
        public int AddPrintImage(ref System.Drawing.Bitmap bmpImage)
        {
            sPrintImageArray.Add(bmpImage.Clone());
            return sPrintImageArray.Count;
        }

        public bool IsConnected()
        {
            return sbConnect;
        }

        public string GetFirmwareVer()
        {
            return Cx2APIWrapper.PRINTER_INFO_FirmwareVersion();
        }

        public int GetImageCount()
        {
            return sPrintImageArray.Count;
        }

        public bool CheckEnablePanorama()
        {
            // It is passed by reference, but its value after the call is not used; only the
            // boolean result comes back.
            string overlap_min = "";
            return Cx2APIWrapper.PRINTER_INFO_PanoramaPrint(ref overlap_min);
        }

        public int GetMediaRemainCount()
        {
            return Cx2APIWrapper.PRINTER_INFO_MediaRemainCount();
        }

        public int GetImageCountInTable()
        {
            return sPrintImageArray.Count;
        }

        public string GetStatusString()
        {
            if (!sbConnect)
            {
                return "N/A";
            }
            return CommonDef.GetStateStr(PrinterGlobal.sPortNo);
        }

        public string GetMediaClassString()
        {
            if (!sbConnect)
            {
                return "N/A";
            }
            return CommonDef.GetMediaClassStr(PrinterGlobal.sPortNo);
        }

        public int GetSensorValue(ref float mediaTemp, ref float humid)
        {
            // Only the media temperature and humidity reach the caller; the roller and ambient
            // readings are discarded.
            float roolTemp = default(float);
            float ambientTemp = default(float);
            return Cx2Sensor.CX2_GetTempSensorInfo(ref roolTemp, ref mediaTemp, ref ambientTemp, ref humid) ? -1 : 0;
        }

        public int CheckFreeBuffer()
        {
            return Conversions.ToInteger(LateGetByPort("GetFreeBuffer"));
        }

        /// <summary>
        /// Calls the named member on PrgEnv with the port number as its only argument; the
        /// copy-back flag lets a by-ref change to that argument update PrinterGlobal.sPortNo.
        /// </summary>
        private static object LateGetByPort(string methodName)
        {
            object[] args = new object[1] { PrinterGlobal.sPortNo };
            bool[] copyBack = new bool[1] { true };
            object result = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, methodName, args, null, null, copyBack);
            if (copyBack[0])
            {
                PrinterGlobal.sPortNo = (int)Conversions.ChangeType(args[0], typeof(int));
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public bool DoPrint(ref System.Drawing.Bitmap bmpImage, bool bBlockingCall = false)
        {
            if (bmpImage != null)
            {
                AddPrintImage(ref bmpImage);
            }
            bool process = false;
            if (sPrintImageArray.Count > 0)
            {
                SetPrintConfig();
                int GETSTATUS = Conversions.ToInteger(LateGetByPort("GetStatus"));
                if (GETSTATUS == 65537 || GETSTATUS == 65568 || GETSTATUS == 65600 || GETSTATUS == 98304 || GETSTATUS == 65538)
                {
                    // Lets pending UI messages run before the long polling loop starts.
                    Application.DoEvents();
                    process = PrintImage(bBlockingCall);
                }
                // FileClose with no arguments closes every file opened through the Visual Basic
                // FileSystem functions.
                FileSystem.FileClose();
                return process;
            }
            return false;
        }

        private void SetPrintConfig()
        {
            sPrintDoc.PrinterSettings.PrinterName = PrinterGlobal.sPrinterName;
            Devmode1.PrintSetting(ref sPrnSet, ref sPrintDoc);
            sHasMorePage = Paper.PaperSize[sPaperSize].MultiCut;
            // StandardPrintController prints without the progress dialog that WinForms shows by
            // default.
            sPrintDoc.PrintController = new StandardPrintController();
        }

        /// <summary>
        /// Later checks override earlier ones, so the preference order is A5, then 8x10, then 8x12,
        /// then A4. If none is available (-1), sPaperSize keeps its previous value.
        /// </summary>
        private void setDefaultSetting()
        {
            if (Paper.PAPER_A4 != -1)
            {
                sPaperSize = Paper.PAPER_A4;
            }
            if (Paper.PAPER_8x12 != -1)
            {
                sPaperSize = Paper.PAPER_8x12;
            }
            if (Paper.PAPER_8x10 != -1)
            {
                sPaperSize = Paper.PAPER_8x10;
            }
            if (Paper.PAPER_A5 != -1)
            {
                sPaperSize = Paper.PAPER_A5;
            }
            checked
            {
                sPrnSet.PaperSize = (short)Paper.PaperSize[sPaperSize].Number;
            }
            sPrnSet.Orientation = 2;
            sPrnSet.PrintQuality = 300;
            sPrnSet.YResolution = 300;
            sPrnSet.HighDensityMode = 0;
            sPrnSet.Border = 0;
            sPrnSet.Sharpness = 2;
            sPrnSet.ICMMethod = 1;
            sPrnSet.ColorAdjustment = 0;
            sPrnSet.AdjGammaR = 0;
            sPrnSet.AdjGammaG = 0;
            sPrnSet.AdjGammaG = 0;
            sPrnSet.AdjBrightnessR = 0;
            sPrnSet.AdjBrightnessG = 0;
            sPrnSet.AdjBrightnessB = 0;
            sPrnSet.AdjContrastR = 0;
            sPrnSet.AdjContrastG = 0;
            sPrnSet.AdjContrastB = 0;
            sPrnSet.AdjChromaR = 0;
            sPrnSet.AdjChromaG = 0;
            sPrnSet.AdjChromaB = 0;
            sPrnSet.OvercoatFinish = 0;
            sPrnSet.PrintRetry = 0;
            sPrnSet.Cut2inch = 0;
        }

        /// <summary>
        /// The printer name "None" skips port setup and still reports connected. Otherwise
        /// CvInitialize must return a port number of 0 or more, and RegisterPrinterName must return
        /// a value above 0. Only then are paper data, device mode and defaults loaded. Exceptions
        /// are shown in a message box and give false.
        /// </summary>
        public bool OpenPort(ref string printerName, ref string portName)
        {
            PrinterGlobal.sPrinterName = printerName;
            PrinterGlobal.sPortName = portName;
            bool connected = true;
            if (Operators.CompareString(PrinterGlobal.sPrinterName, "None", TextCompare: false) != 0)
            {
                connected = false;
                try
                {
                    object[] initArgs = new object[1] { PrinterGlobal.sPortName };
                    bool[] initCopyBack = new bool[1] { true };
                    object initResult = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "CvInitialize", initArgs, null, null, initCopyBack);
                    if (initCopyBack[0])
                    {
                        PrinterGlobal.sPortName = (string)Conversions.ChangeType(initArgs[0], typeof(string));
                    }
                    PrinterGlobal.sPortNo = Conversions.ToInteger(initResult);
                    if (PrinterGlobal.sPortNo >= 0)
                    {
                        object[] registerArgs = new object[2] { PrinterGlobal.sPortNo, PrinterGlobal.sPrinterName };
                        bool[] registerCopyBack = new bool[2] { true, true };
                        object tempPrinterPort = NewLateBinding.LateGet(Cx2APIWrapper.PrgEnv, null, "RegisterPrinterName", registerArgs, null, null, registerCopyBack);
                        if (registerCopyBack[0])
                        {
                            PrinterGlobal.sPortNo = (int)Conversions.ChangeType(registerArgs[0], typeof(int));
                        }
                        if (registerCopyBack[1])
                        {
                            PrinterGlobal.sPrinterName = (string)Conversions.ChangeType(registerArgs[1], typeof(string));
                        }
                        // A RegisterPrinterName result of 0 or less leaves connected false.
                        if (!Operators.ConditionalCompareObjectLessEqual(tempPrinterPort, 0, TextCompare: false))
                        {
                            Devmode1.sDevPrinterName = PrinterGlobal.sPrinterName;
                            Paper.GetPaperSizeInfo();
                            Devmode1.ExDevModeTopSearch();
                            setDefaultSetting();
                            connected = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    Interaction.MsgBox(ex.ToString());
                    ProjectData.ClearProjectError();
                    connected = false;
                }
            }
            sbConnect = connected;
            return connected;
        }

        /// <summary>
        /// The first loop sends pages until the queue is empty, and each Print call consumes as
        /// many images as sHasMorePage allows. A non-blocking call returns at that point; a
        /// blocking call goes on to poll the life counter.
        /// </summary>
        private bool PrintImage(bool bBlockingCall = false)
        {
            bool ret = true;
            sbAbort = false;
            if (sPrintImageArray.Count == 0)
            {
                return false;
            }
            if (bBlockingCall)
            {
                sLifeCountAtStart = Conversions.ToInteger(LateGetByPort("GetCounterL"));
                sLifeCountAtFin = checked(sLifeCountAtStart + sPrintImageArray.Count);
            }
            while (true)
            {
                if (sbAbort)
                {
                    return ret;
                }
                // Print is attempted only while the device reports free buffer above zero;
                // otherwise the loop waits one second and asks again.
                if (Operators.ConditionalCompareObjectGreater(LateGetByPort("GetFreeBuffer"), 0, TextCompare: false))
                {
                    sPrintDoc.Print();
                    if (sPrintImageArray.Count == 0)
                    {
                        break;
                    }
                }
                Application.DoEvents();
                Cx2APIWrapper.Sleep(1000);
            }
            if (!bBlockingCall)
            {
                return !sbAbort;
            }
            // Stops when the counter reaches sLifeCountAtFin, or when the status leaves the
            // accepted set, which shows a message and sets sbAbort.
            while (true)
            {
                if (sbAbort)
                {
                    break;
                }
                Application.DoEvents();
                if (Operators.ConditionalCompareObjectGreaterEqual(LateGetByPort("GetCounterL"), sLifeCountAtFin, TextCompare: false))
                {
                    break;
                }
                int GETSTATUS = Conversions.ToInteger(LateGetByPort("GetStatus"));
                if (GETSTATUS != 65537 && GETSTATUS != 65568 && GETSTATUS != 65600 && GETSTATUS != 98304 && GETSTATUS != 65538)
                {
                    Interaction.MsgBox("Printing error. Abort printing.", MsgBoxStyle.SystemModal);
                    sbAbort = true;
                    break;
                }
                Cx2APIWrapper.Sleep(1000);
            }
            return ret;
        }

        /// <summary>
        /// Draws the oldest queued image stretched to the full page bounds and then removes it from
        /// the queue.
        /// </summary>
        private void pd_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (sPrintImageArray.Count > 0)
            {
                e.Graphics.DrawImage((Image)sPrintImageArray[0], 0, 0, e.PageBounds.Width, e.PageBounds.Height);
            }
            if (sPrintImageArray.Count > 0)
            {
                sPrintImageArray.Remove(sPrintImageArray[0]);
            }
            sHasMorePage = checked(sHasMorePage - 1);
            sPrintCount = checked(sPrintCount + 1);
            if (sHasMorePage > 0)
            {
                e.HasMorePages = true;
            }
            else
            {
                e.HasMorePages = false;
            }
        }

        /// <summary>
        /// Only pumps UI messages between pages; the page settings are left unchanged.
        /// </summary>
        protected void pd_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            Application.DoEvents();
        }
    }
}
