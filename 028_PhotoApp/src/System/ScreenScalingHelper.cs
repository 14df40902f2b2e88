/*
 * Finds a monitor's display scaling, chosen by screen index, device name, cursor position, a point
 * or a WPF window. Every overload first reduces its input to a point in screen coordinates. It
 * then asks user32 for the monitor nearest that point and shcore for that monitor's effective DPI.
 * Finally it turns the horizontal DPI into a factor against 96, rounded to two decimals. The index
 * and name overloads return 1.0 when no screen matches.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;

namespace System
{
    public class ScreenScalingHelper
    {
        /// <summary>
        /// Makes MonitorFromPoint return the nearest monitor even for a point outside every
        /// monitor.
        /// </summary>
        private const int MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// Effective DPI, which includes the user's scaling setting.
        /// </summary>
        private const int MDT_EFFECTIVE_DPI = 0;

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint([In] System.Drawing.Point pt, [In] uint dwFlags);
        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);
   
        /// <summary>
        /// 根据屏幕序号【获取】对应屏幕缩放比
        /// </summary>
        /// <param name="screenIdx"></param>
        /// <returns></returns>
        public static double GetMonitorScaling(int screenIdx)
        {
            // Starts at -1 so the first increment gives 0, making indexes follow the order of
            // Screen.AllScreens.
            var idx = -1;
            foreach (var screen in Screen.AllScreens)
            {
                idx++;
                if (idx != screenIdx)
                {
                    continue;
                }

                // The centre of the screen's bounds lies inside it, so the nearest monitor is this
                // screen.
                var focusPoint = new System.Drawing.Point(screen.Bounds.Left + screen.Bounds.Width / 2, screen.Bounds.Top + screen.Bounds.Height / 2);
                var hmonitor = MonitorFromPoint(focusPoint, MONITOR_DEFAULTTONEAREST);
                GetDpiForMonitor(hmonitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
                // Rounding to whole percent before dividing keeps two decimals: 144 dpi gives 150,
                // so 1.5, and 120 dpi gives 125, so 1.25.
                var scaling = Math.Round(dpiX * 100.0 / 96.0) / 100;

                return scaling;
            }
            // Reached for a negative or too-large index, and also when there are no screens.
            return 1.0;
        }
        /// <summary>
        /// 根据屏幕设备名【获取】对应屏幕缩放比
        /// </summary>
        /// <param name="screenName"></param>
        /// <returns></returns>
        public static double GetMonitorScaling(string screenName)
        {
            foreach (var screen in Screen.AllScreens)
            {          
                // Exact, case-sensitive comparison with the device name.
                if (screen.DeviceName != screenName)
                {
                    continue;
                }

                var focusPoint = new System.Drawing.Point(screen.Bounds.Left + screen.Bounds.Width / 2, screen.Bounds.Top + screen.Bounds.Height / 2);
                var hmonitor = MonitorFromPoint(focusPoint, MONITOR_DEFAULTTONEAREST);
                GetDpiForMonitor(hmonitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
                var scaling = Math.Round(dpiX * 100.0 / 96.0) / 100;

                return scaling;
            }
            return 1.0;
        }
        /// <summary>
        /// 【获取】鼠标所在屏幕的缩放比
        /// </summary>
        /// <returns></returns>
        public static double GetMonitorScaling_Cursor()
        {
            // The cursor position is already in screen coordinates.
            var focusPoint = Control.MousePosition;
            var hmonitor = MonitorFromPoint(focusPoint, MONITOR_DEFAULTTONEAREST);
            GetDpiForMonitor(hmonitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
            var scaling = Math.Round(dpiX * 100.0 / 96.0) / 100;

            return scaling;
        }

        /// <summary>
        /// Takes a point in screen pixels, as MainWindow does with the toast's centre.
        /// </summary>
        public static double GetMonitorScaling(System.Drawing.Point keyPoint)
        {
            var focusPoint = keyPoint;
            var hmonitor = MonitorFromPoint(focusPoint, MONITOR_DEFAULTTONEAREST);
            GetDpiForMonitor(hmonitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
            var scaling = Math.Round(dpiX * 100.0 / 96.0) / 100;

            return scaling;
        }
        /// <summary>
        /// 根据窗口当前位置【获取】对应的屏幕缩放比
        /// </summary>
        /// <param name="win"></param>
        /// <returns></returns>
        public static double GetMonitorScaling(Window win)
        {
            // The centre of the screen that holds the window's handle picks the monitor.
            var bounds = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(win).Handle).Bounds;
            var focusPoint = new System.Drawing.Point(bounds.Left + bounds.Width / 2, bounds.Top + bounds.Height / 2);
            var hmonitor = MonitorFromPoint(focusPoint, MONITOR_DEFAULTTONEAREST);
            GetDpiForMonitor(hmonitor, MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
            var scaling = Math.Round(dpiX * 100.0 / 96.0) / 100;

            return scaling;
        }
    }
}
