using DeviceId;

namespace PhotoApp
{
    public partial class WinActive
    {
        /// <summary>
        /// 设备码：本机（机器名、CPU、主板、系统盘）生成的 6 位码，平台按它激活设备；
        /// 与新版本检查（UpgradeHelper）上报的设备码相同。
        /// </summary>
        internal static string get_device_code()
        {
            return new DeviceIdBuilder()
                .AddMachineName()
                .AddProcessorId()
                .AddMotherboardSerialNumber()
                .AddSystemDriveSerialNumber().ToString().ToFixedLength(6);
        }
    }
}
