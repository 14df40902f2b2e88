// Stand-in for PrintCut_DSRX.DS_RX1Control (PrintCut_DSRX.dll), the DNP DS-RX1 SDK wrapper, which
// can't be had. Same as the DS620 stand-in (the CUPS queue is the printer), without the overcoat
// call; only the members JL_StickerPrint calls are here.
using PrintCut;

namespace PrintCut_DSRX
{
    public class DS_RX1Control
    {
        string printer;
        int cutterMode;

        public int InitSDK(string PrinterName)
        {
            if (!CupsQueue.Exists(PrinterName)) return -2;
            printer = PrinterName;
            return 1;
        }

        public string GetPrintStatus() => CupsQueue.StatusText(printer);

        public string GetSerialNmuber() => CupsQueue.Attribute(printer, "device-uri");

        public int GetPICNmuber() => CupsQueue.MediaLeft(printer);

        public string GetMediaStr() => CupsQueue.LoadedMedia;

        public int GetMediaCounterH_C() => CupsQueue.MediaLeft(printer);

        public int SetCut2ND(int d)
        {
            cutterMode = d;
            return 1;
        }
    }
}
