// Stand-in for the DNP sample's Cx2APIWrapper module (the maker's printer API entry points). PrgEnv
// holds the ClassForDS620/DS820 object the callers pick; the printer state is DnpPrinterStandIn's.
using System.Threading;

namespace PanoramaPrintSample
{
    public static class Cx2APIWrapper
    {
        public static object PrgEnv;

        public static bool PRINTER_INFO_PanoramaPrint(ref string errorStr)
        {
            return PrgEnv is DnpPrinterStandIn && DnpPrinterStandIn.PortNo >= 0 && !DnpPrinterStandIn.Printing && DnpPrinterStandIn.MediaRemain > 0;
        }

        public static int PRINTER_INFO_MediaRemainCount()
        {
            DnpPrinterStandIn.Update();
            return PrgEnv is DnpPrinterStandIn && DnpPrinterStandIn.PortNo >= 0 ? DnpPrinterStandIn.MediaRemain : 0;
        }

        public static string PRINTER_INFO_FirmwareVersion()
        {
            return PrgEnv is DnpPrinterStandIn ? "stand-in" : "";
        }

        public static bool PRINTER_CTRL_ContPanorama(int type, int overlap)
        {
            return PrgEnv is DnpPrinterStandIn && DnpPrinterStandIn.ContPanorama(type, overlap);
        }

        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
