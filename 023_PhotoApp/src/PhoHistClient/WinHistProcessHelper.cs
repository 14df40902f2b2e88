using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

namespace PhotoApp
{
    /// <summary>
    /// Shows the history album, which runs as its own process photo.hist (022): a borderless
    /// container window of PhotoApp takes in photo.hist's window once that process has written its
    /// window handle and process id to cache\hst.p. While the album is in use, a protect timer
    /// starts photo.hist again when it has ended.
    /// </summary>
    internal static class WinHistProcessHelper
    {
        [DllImport("user32.dll")] static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll")] static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);
        [DllImport("user32.dll")] static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
        const int SW_HIDE = 0, SW_SHOW = 5;

        const string pname_photohist = "photo.hist";
        static string file_hist_handle => AppDomain.CurrentDomain.BaseDirectory + "cache\\hst.p";

        /// <summary>The container window the album is shown in, null when none is made.</summary>
        internal static Window win_hist_container;
        static IntPtr hist_window = IntPtr.Zero;
        static Timer protect_timer;

        /// <summary>
        /// Makes the container and waits (in the background) for photo.hist's window to take it
        /// in; restart ends a running photo.hist first, so it comes up with the new settings.
        /// </summary>
        internal static void Ready_To_Show_HistUI(bool restart)
        {
            if (restart) kill_hist();
            StaticTool.Try_Delete(file_hist_handle);
            Application.Current.Dispatcher.Invoke(() =>
            {
                win_hist_container = new Window
                {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    WindowState = WindowState.Maximized,
                    Title = "hist",
                };
                win_hist_container.Show();
            });
            var container = win_hist_container;
            Task.Run(() => embed_when_ready(container));
            protect_timer?.Dispose();
            protect_timer = new Timer(_ => protect(), null, 10000, 10000);
        }

        static void embed_when_ready(Window container)
        {
            var until = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < until && container == win_hist_container)
            {
                try
                {
                    if (File.Exists(file_hist_handle))
                    {
                        var lines = File.ReadAllLines(file_hist_handle);
                        if (lines.Length > 0 && long.TryParse(lines[0], out long h) && h != 0)
                        {
                            hist_window = new IntPtr(h);
                            container.Dispatcher.Invoke(() =>
                            {
                                var host = new WindowInteropHelper(container).Handle;
                                SetParent(hist_window, host);
                                MoveWindow(hist_window, 0, 0, (int)container.ActualWidth, (int)container.ActualHeight, true);
                                ShowWindow(hist_window, SW_SHOW);
                            });
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
                Thread.Sleep(300);
            }
            Loger.error("历史相册窗口未就绪：" + file_hist_handle);
        }

        /// <summary>Shows the container again.</summary>
        internal static void SowExistsHistUI()
        {
            win_hist_container?.Dispatcher.Invoke(() =>
            {
                win_hist_container.Show();
                win_hist_container.Activate();
                if (hist_window != IntPtr.Zero) ShowWindow(hist_window, SW_SHOW);
            });
        }

        /// <summary>Hides the container; photo.hist keeps running.</summary>
        internal static void HideExistsHistUI()
        {
            win_hist_container?.Dispatcher.Invoke(() => win_hist_container.Hide());
        }

        /// <summary>Closes the container and ends photo.hist.</summary>
        internal static void DisposeExistsHistUI()
        {
            var container = win_hist_container;
            win_hist_container = null;
            hist_window = IntPtr.Zero;
            container?.Dispatcher.Invoke(() => container.Close());
            kill_hist();
        }

        /// <summary>Stops restarting photo.hist when it ends.</summary>
        internal static void CloseProcessProtect()
        {
            protect_timer?.Dispose();
            protect_timer = null;
        }

        static void protect()
        {
            if (win_hist_container == null || Process.GetProcessesByName(pname_photohist).Any()) return;
            Loger.info("历史相册进程已退出，重新启动");
            GlobalInfo.ShareMemHelperPhoHist_Server = null;
            StaticTool.Try_Delete(file_hist_handle);
            PhoHistClient.Hist_Msg_Server.Start(false);
            var container = win_hist_container;
            Task.Run(() => embed_when_ready(container));
        }

        static void kill_hist()
        {
            foreach (var p in Process.GetProcessesByName(pname_photohist))
            {
                try { p.Kill(); p.WaitForExit(3000); }
                catch (Exception ex) { Loger.error(ex); }
            }
        }
    }
}
