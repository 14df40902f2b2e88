using System.Windows;

namespace PhotoApp
{
    /// <summary>
    /// Window placement on a given monitor.
    /// </summary>
    internal static class WinSizeHelper
    {
        /// <summary>
        /// Makes the window cover the whole monitor screen_idx (an index into Screen.AllScreens),
        /// in WPF units (the monitor's pixels over the window's DPI scale). An index outside the
        /// connected screens throws, as the callers expect.
        /// </summary>
        internal static void FullScreenOnMonitor(Window win, int screen_idx)
        {
            var bounds = System.Windows.Forms.Screen.AllScreens[screen_idx].Bounds;
            var dpi = System.Windows.Media.VisualTreeHelper.GetDpi(win);
            win.WindowState = WindowState.Normal;
            win.Left = bounds.Left / dpi.DpiScaleX;
            win.Top = bounds.Top / dpi.DpiScaleY;
            win.Width = bounds.Width / dpi.DpiScaleX;
            win.Height = bounds.Height / dpi.DpiScaleY;
        }
    }
}
