// Stand-in for PrintCut.DS_620Control (PrintCut.dll), the DNP DS620 SDK wrapper, which can't be
// had. The printer is the CUPS queue of the name given to InitSDK (see CupsQueue.cs); only the
// members JL_StickerPrint calls are here. Results follow the SDK: 1 = done.
namespace PrintCut
{
    public class DS_620Control
    {
        string printer;
        int cutterMode;
        int overcoatFinish;

        /// <summary>1 when the printer is there, -2 (no port) otherwise.</summary>
        public int InitSDK(string PrinterName)
        {
            if (!CupsQueue.Exists(PrinterName)) return -2;
            printer = PrinterName;
            return 1;
        }

        public string GetPrintStatus() => CupsQueue.StatusText(printer);

        /// <summary>The queue's device URI stands for the printer's serial number.</summary>
        public string GetSerialNmuber() => CupsQueue.Attribute(printer, "device-uri");

        public int GetPICNmuber() => CupsQueue.MediaLeft(printer);

        public string GetMediaStr() => CupsQueue.LoadedMedia;

        public int GetMediaCounterH_C() => CupsQueue.MediaLeft(printer);

        /// <summary>Sets the cutter mode for the next prints (0, 0x78, 0x3E8 as JL_StickerPrint sends).</summary>
        public int SetCut2ND(int d)
        {
            cutterMode = d;
            return 1;
        }

        /// <summary>Sets the overcoat finish for the next print.</summary>
        public int SetOvercoatFinish_C(int d)
        {
            overcoatFinish = d;
            return 1;
        }
    }
}
