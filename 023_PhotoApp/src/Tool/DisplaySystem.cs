using System.Runtime.InteropServices;

/// <summary>
/// The monitors of this machine with their scaling: maps a point of the virtual (DPI-scaled) desktop, as the
/// window code sees it, to physical pixels (MainWindow places the UWP window by it).
/// </summary>
public static class DisplaySystem
{
    public class DisplayInfo
    {
        public string DeviceName;
        /// <summary>The monitor as GetMonitorInfo reports it (scaled for a process that is not DPI aware).</summary>
        public System.Drawing.Rectangle VirtualBounds;
        /// <summary>The monitor in real pixels (the current display mode).</summary>
        public System.Drawing.Rectangle PhysicalBounds;
        public double ScaleX => VirtualBounds.Width == 0 ? 1 : (double)PhysicalBounds.Width / VirtualBounds.Width;
        public double ScaleY => VirtualBounds.Height == 0 ? 1 : (double)PhysicalBounds.Height / VirtualBounds.Height;
    }

    public static DisplayInfo[] GetAllDisplays()
    {
        var list = new List<DisplayInfo>();
        EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hdc, ref RECT rc, IntPtr data) =>
        {
            var mi = new MONITORINFOEX { cbSize = Marshal.SizeOf<MONITORINFOEX>() };
            if (GetMonitorInfo(hMonitor, ref mi))
            {
                var virt = System.Drawing.Rectangle.FromLTRB(mi.rcMonitor.left, mi.rcMonitor.top, mi.rcMonitor.right, mi.rcMonitor.bottom);
                var dm = new DEVMODE { dmSize = (short)Marshal.SizeOf<DEVMODE>() };
                var phy = EnumDisplaySettings(mi.szDevice, ENUM_CURRENT_SETTINGS, ref dm)
                    ? new System.Drawing.Rectangle(dm.dmPositionX, dm.dmPositionY, dm.dmPelsWidth, dm.dmPelsHeight)
                    : virt;
                list.Add(new DisplayInfo { DeviceName = mi.szDevice, VirtualBounds = virt, PhysicalBounds = phy });
            }
            return true;
        }, IntPtr.Zero);
        return list.ToArray();
    }

    public class CoordinateTransformer
    {
        private readonly DisplayInfo[] displays;

        public CoordinateTransformer(DisplayInfo[] displays)
        {
            this.displays = displays ?? new DisplayInfo[0];
        }

        /// <summary>The point on the monitor holding it (else the first one), scaled to that monitor's pixels.</summary>
        public System.Drawing.Point VirtualToPhysical(System.Drawing.Point pt)
        {
            var d = displays.FirstOrDefault(a => a.VirtualBounds.Contains(pt)) ?? displays.FirstOrDefault();
            if (d == null) return pt;
            return new System.Drawing.Point(
                d.PhysicalBounds.Left + (int)Math.Round((pt.X - d.VirtualBounds.Left) * d.ScaleX),
                d.PhysicalBounds.Top + (int)Math.Round((pt.Y - d.VirtualBounds.Top) * d.ScaleY));
        }
    }

    private const int ENUM_CURRENT_SETTINGS = -1;

    private delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdc, ref RECT rc, IntPtr data);

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT { public int left, top, right, bottom; }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct MONITORINFOEX
    {
        public int cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public int dwFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string szDevice;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
        public short dmSpecVersion, dmDriverVersion, dmSize, dmDriverExtra;
        public int dmFields;
        public int dmPositionX, dmPositionY;
        public int dmDisplayOrientation, dmDisplayFixedOutput;
        public short dmColor, dmDuplex, dmYResolution, dmTTOption, dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel, dmPelsWidth, dmPelsHeight, dmDisplayFlags, dmDisplayFrequency;
        public int dmICMMethod, dmICMIntent, dmMediaType, dmDitherType, dmReserved1, dmReserved2, dmPanningWidth, dmPanningHeight;
    }

    [DllImport("user32.dll")]
    private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "GetMonitorInfoW")]
    private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFOEX lpmi);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumDisplaySettingsW")]
    private static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
}
