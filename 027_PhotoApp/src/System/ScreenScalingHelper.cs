/*
 * Returns the display scale factor, where 1.0 means 96 DPI, for a screen chosen by index, by
 * device name, by the cursor, by a point or by a WPF window. Each overload picks a point and asks
 * Win32 for the nearest monitor to it. It then reads that monitor's effective horizontal DPI and
 * rounds the result to two decimals. For example, 144 DPI gives 144 × 100 / 96 = 150, which
 * becomes 1.5, and 120 DPI gives 1.25.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace System
{

    public class ScreenScalingHelper
    {
        /// <summary>
        /// System.Drawing.Point holds two ints, which matches the layout of the Win32 POINT passed
        /// here by value.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "MonitorFromPoint")]
        public static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);

        /// <summary>
        /// The HRESULT that this returns is ignored by every caller here.
        /// </summary>
        [DllImport("shcore.dll", EntryPoint = "GetDpiForMonitor")]
        public static extern int GetDpiForMonitor([In] IntPtr hmonitor, [In] int dpiType, out uint dpiX, out uint dpiY);

        // 常量
        const int MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// 0 selects the effective DPI, which includes the user's scaling setting.
        /// MONITOR_DEFAULTTONEAREST, above, falls back to the closest monitor when the point lies
        /// on none.
        /// </summary>
        const int MDT_EFFECTIVE_DPI = 0;

        /// <summary>
        /// The index follows the order of Screen.AllScreens. An index that is out of range, or
        /// negative, returns 1.
        /// </summary>
        public static double GetMonitorScaling(int screenIdx)
        {
            int curr_idx = -1;
            foreach (var it in Screen.AllScreens)
            {
                curr_idx++;
                if (curr_idx == screenIdx)
                {
                    uint dpiX;
                    uint dpiY;
                    GetDpiForMonitor(MonitorFromPoint(new System.Drawing.Point(it.Bounds.Left + it.Bounds.Width / 2, it.Bounds.Top + it.Bounds.Height / 2), MONITOR_DEFAULTTONEAREST), MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
                    return Math.Round(dpiX * 100d / 96d) / 100d;
                }
            }
            return 1;
        }
        /// <summary>
        /// The name must equal DeviceName exactly. If no screen matches, the result is 1.
        /// </summary>
        public static double GetMonitorScaling(string screenName)
        {

            foreach (var it in Screen.AllScreens)
            {
                if(it.DeviceName != screenName)
                    continue;
                
                uint dpiX;
                uint dpiY;
                GetDpiForMonitor(MonitorFromPoint(new System.Drawing.Point(it.Bounds.Left + it.Bounds.Width / 2, it.Bounds.Top + it.Bounds.Height / 2), MONITOR_DEFAULTTONEAREST), MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
                return Math.Round(dpiX * 100d / 96d) / 100d;
            }
            return 1;
        }
        public static double GetMonitorScaling_Cursor()
        {
            uint dpiX;
            uint dpiY;
            // MousePosition is in screen pixels, as MonitorFromPoint expects.
            GetDpiForMonitor(MonitorFromPoint(System.Windows.Forms.Control.MousePosition, MONITOR_DEFAULTTONEAREST), MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
            return Math.Round(dpiX * 100d / 96d) / 100d;
        }
        public static double GetMonitorScaling(System.Drawing.Point keyPoint)
        {
            uint dpiX;
            uint dpiY;
            GetDpiForMonitor(MonitorFromPoint(keyPoint, MONITOR_DEFAULTTONEAREST), MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
            return Math.Round(dpiX * 100d / 96d) / 100d;
        }
        public static double GetMonitorScaling(Window win)
        {
            uint dpiX;
            uint dpiY;
            // The centre of the screen that holds the window's handle picks the monitor.
            var bounds = Screen.FromHandle(new WindowInteropHelper(win).Handle).Bounds;
            GetDpiForMonitor(MonitorFromPoint(new System.Drawing.Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2), MONITOR_DEFAULTTONEAREST), MDT_EFFECTIVE_DPI, out dpiX, out dpiY);
            // Only dpiX is used, and dpiY is ignored.
            return Math.Round(dpiX * 100d / 96d) / 100d;
        }
    }
}
