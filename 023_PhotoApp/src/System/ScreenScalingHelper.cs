/*
 * Turns a monitor's effective DPI into a display scale factor such as 1.25, choosing the monitor
 * by screen index, device name, cursor position, a point or a WPF window. Every overload gets a
 * monitor handle from MonitorFromPoint or MonitorFromWindow, asks GetDpiForMonitor for its
 * effective DPI and maps it through the same formula; only the horizontal DPI is used.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace System {
    public class ScreenScalingHelper {
        // 常量定义
        private const int MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>
        /// Effective DPI already includes the user's scale setting; MONITOR_DEFAULTTONEAREST above
        /// makes a point outside every monitor resolve to the closest one.
        /// </summary>
        private const int MDT_EFFECTIVE_DPI = 0;

        // P/Invoke声明

        [DllImport("user32.dll")]
        public static extern IntPtr MonitorFromPoint(
            [In] System.Drawing.Point pt,
            [In] uint dwFlags);

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

        [DllImport("shcore.dll")]
        public static extern int GetDpiForMonitor(
            IntPtr hmonitor,
            int dpiType,
            out uint dpiX,
            out uint dpiY);

        /// <summary>
        /// 根据屏幕界面获取当前屏幕的缩放
        /// </summary>
        /// <param name="screenIdx"></param>
        /// <returns></returns>
        public static double GetMonitorScaling(int screenIdx) {
            // Indexes count positions in Screen.AllScreens from 0; an index matching no screen,
            // negative ones included, falls through to a scale of 1.
            int idx = -1;

            foreach (Screen screen in Screen.AllScreens) {
                idx++;
                if (idx != screenIdx)
                    continue;

                // The screen centre lies inside that monitor only, unlike an edge point shared
                // with a neighbour.
                Point center = new Point(
                  screen.Bounds.Left + (screen.Bounds.Width / 2),
                  screen.Bounds.Top + (screen.Bounds.Height / 2));

                IntPtr monitor = MonitorFromPoint(center, MONITOR_DEFAULTTONEAREST);

                uint dpiX, dpiY;

                GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI,
                    out dpiX, out dpiY);

                // 96 DPI is 100%: 144 DPI gives 150, rounded to a whole percent, then 1.5; 120 DPI
                // gives 1.25.
                double d1 = ((double)dpiX) * 100 / 96;
                var d2 = Math.Round(d1);
                double scaleFactor = d2 / 100;
            // The first screen at the index returns at once; no later screen is checked.
            return scaleFactor;
            }
            return 1;
        }


        public static double GetMonitorScaling(string screenName) {
             foreach (Screen screen in Screen.AllScreens) {
                // DeviceName must match exactly, case included; no match returns 1.
                if (screen.DeviceName != screenName)
                    continue;

                Point center = new Point(
                  screen.Bounds.Left + (screen.Bounds.Width / 2),
                  screen.Bounds.Top + (screen.Bounds.Height / 2));

                IntPtr monitor = MonitorFromPoint(center, MONITOR_DEFAULTTONEAREST);

                uint dpiX, dpiY;

                GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI,
                    out dpiX, out dpiY);

                double d1 = ((double)dpiX) * 100 / 96;
                var d2 = Math.Round(d1);
                double scaleFactor = d2 / 100;
                return scaleFactor;
            }
            return 1;
        }


        public static double GetMonitorScaling_Cursor() {
            // MousePosition is in screen coordinates, so this is the scale of the monitor under,
            // or nearest to, the cursor.
            var center = Control.MousePosition;

            IntPtr monitor = MonitorFromPoint(center, MONITOR_DEFAULTTONEAREST);

            uint dpiX, dpiY;

            GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI,
                out dpiX, out dpiY);

            double d1 = ((double)dpiX) * 100 / 96;
            var d2 = Math.Round(d1);
            double scaleFactor = d2 / 100;
            return scaleFactor;
        }


        public static double GetMonitorScaling(Point keyPoint) {
            var center = keyPoint;

            IntPtr monitor = MonitorFromPoint(center, MONITOR_DEFAULTTONEAREST);

            uint dpiX, dpiY;

            GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI,
                out dpiX, out dpiY);

            double d1 = ((double)dpiX) * 100 / 96;
            var d2 = Math.Round(d1);
            double scaleFactor = d2 / 100;
            return scaleFactor;
        }




        public static double GetMonitorScaling(System.Windows.Window win) {
            var center = new Point(StaticTool.RoundInt(win.Left + (win.Width / 2)), StaticTool.RoundInt(win.Top + (win.Height / 2)));

            var hwnd = new System.Windows.Interop.WindowInteropHelper(win).Handle;
            // A window with no handle yet falls back to its centre from Left, Top, Width and
            // Height; with a handle, Windows picks the monitor holding most of the window.
            IntPtr monitor = hwnd != IntPtr.Zero
                ? MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST)
                : MonitorFromPoint(center, MONITOR_DEFAULTTONEAREST);

            uint dpiX, dpiY;

            GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI,
                out dpiX, out dpiY);

            double d1 = ((double)dpiX) * 100 / 96;
            var d2 = Math.Round(d1);
            double scaleFactor = d2 / 100;
            return scaleFactor;
        }
    }
}
