// Stand-in for the DNP printer maker's API classes ClassForDS620_x86/x64 and ClassForDS820_x86/x64
// (wrappers of the maker's native printer DLL, called late-bound by QuaviNor and the sample) and
// for the DNP printer itself. There is one device per process: the ports are opened by name, the
// printer counts its media and life counters down and up, and after the last strip of a panorama
// (PRINTER_CTRL_ContPanorama type 0) it is "Printing" for 2 s per strip, then idle again, so the
// callers' waits end. The pages themselves go to the CUPS queue through PrintDocument.
using System;
using System.Threading;

namespace PanoramaPrintSample
{
    public abstract class DnpPrinterStandIn : IDisposable
    {
        internal const int STATUS_ERROR = int.MinValue, IDLE = 0x10001, PRINTING = 0x10002, PAPER_END = 0x10008;

        internal static readonly object Lock = new object();
        internal static int PortNo = -1;
        internal static string PortName, PrinterName, MediaClass = "0002";
        internal static int MediaRemain = 400, LifeCounter, CutterMode, StripsSent;
        static int printingStrips;
        static DateTime printingUntil;

        // Called whenever the printer is asked something: a finished panorama leaves the printer.
        internal static void Update()
        {
            lock (Lock)
            {
                if (printingStrips > 0 && DateTime.Now >= printingUntil)
                {
                    MediaRemain -= printingStrips;
                    LifeCounter += printingStrips;
                    printingStrips = 0;
                }
            }
        }

        internal static bool Printing { get { Update(); return printingStrips > 0; } }

        internal static bool ContPanorama(int type, int overlap)
        {
            lock (Lock)
            {
                if (PortNo < 0 || Printing || MediaRemain <= StripsSent) return false;
                StripsSent++;
                if (type == 0)
                {
                    printingStrips = StripsSent;
                    printingUntil = DateTime.Now.AddSeconds(2 * StripsSent);
                    StripsSent = 0;
                }
                return true;
            }
        }

        public int CvInitialize(ref string portName)
        {
            lock (Lock)
            {
                PortName = portName;
                PortNo = string.IsNullOrEmpty(portName) ? -1 : 0;
                return PortNo;
            }
        }

        public int PortInitialize(ref string portName) => CvInitialize(ref portName);

        public int RegisterPrinterName(ref int port, ref string printerName)
        {
            if (port != PortNo || port < 0) return 0;
            PrinterName = printerName;
            return 1;
        }

        public int GetStatus(ref int port)
        {
            if (port != PortNo || port < 0) return STATUS_ERROR;
            if (Printing) return PRINTING;
            return MediaRemain > 0 ? IDLE : PAPER_END;
        }

        public int GetMediaCounter(ref int port) { Update(); return port == PortNo ? MediaRemain : -1; }

        public int GetMediaCounterH(ref int port) => GetMediaCounter(ref port);

        public int GetCounterL(ref int port) { Update(); return port == PortNo ? LifeCounter : -1; }

        public int GetFreeBuffer(ref int port) => port == PortNo ? 1 : 0;

        public int GetRfidMediaClass(ref int port, ref string mediaClass)
        {
            if (port != PortNo) return 0;
            mediaClass = MediaClass;
            return 1;
        }

        public int SetCutterMode(ref int port, ref int mode)
        {
            if (port != PortNo) return 0;
            CutterMode = mode;
            return 1;
        }

        public void Dispose() { }
    }

    public class ClassForDS620_x86 : DnpPrinterStandIn { }
    public class ClassForDS620_x64 : DnpPrinterStandIn { }
    public class ClassForDS820_x86 : DnpPrinterStandIn { }
    public class ClassForDS820_x64 : DnpPrinterStandIn { }
}
