using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The Windows touch keyboard for text inputs on the kiosk: Show starts TabTip.exe (which shows the
    /// keyboard), Hide closes its window.
    /// </summary>
    internal static class TouchKeyBoardHelper
    {
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, int Msg, int wParam, int lParam);

        internal static void Show()
        {
            try
            {
                string tabtip = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), @"microsoft shared\ink\TabTip.exe");
                if (File.Exists(tabtip))
                    Process.Start(new ProcessStartInfo(tabtip) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void Hide()
        {
            try
            {
                IntPtr hwnd = FindWindow("IPTip_Main_Window", null);
                if (hwnd != IntPtr.Zero)
                    PostMessage(hwnd, WM_SYSCOMMAND, SC_CLOSE, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
