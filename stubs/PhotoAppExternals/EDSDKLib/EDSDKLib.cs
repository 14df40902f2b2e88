// Stand-in for EDSDKLib (Canon's sample C# declarations for EDSDK.dll): only the device-info record
// PhotoApp's native-Canon callbacks receive.
using System.Runtime.InteropServices;

namespace EDSDKLib
{
    public static class EDSDK
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct EdsDeviceInfo_Native
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szPortName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
            public string szDeviceDescription;
            public uint DeviceSubType;
            public uint reserved;
            public override string ToString() { return szDeviceDescription; }
        }
    }
}
