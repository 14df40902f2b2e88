// Stand-in for the DNP sample's Cx2Sensor module (the printer's temperature and humidity sensors):
// a plain room reading.
namespace PanoramaPrintSample
{
    public static class Cx2Sensor
    {
        public static bool CX2_GetTempSensorInfo(ref float rollerTemp, ref float mediaTemp, ref float ambientTemp, ref float humidity)
        {
            if (DnpPrinterStandIn.PortNo < 0) return false;
            rollerTemp = 25f;
            mediaTemp = 25f;
            ambientTemp = 25f;
            humidity = 50f;
            return true;
        }
    }
}
