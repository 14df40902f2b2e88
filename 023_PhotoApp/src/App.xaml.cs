using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Windows.UI.Xaml.Hosting;

// photo.hist (022) is built from PhotoApp's classes and references this assembly.
[assembly: InternalsVisibleTo("photo.hist")]

namespace PhotoApp
{
    /// <summary>
    /// App.xaml 的交互逻辑：屏幕信息、授权窗口 WinActive，授权通过后打开 MainWindow。
    /// </summary>
    public partial class App : Application
    {
        /// <summary>The screen the app starts on (the one under the cursor), in screen pixels.</summary>
        internal static System.Drawing.Rectangle curr_scrren;
        /// <summary>The same screen without the taskbar.</summary>
        internal static System.Drawing.Rectangle curr_scrren_workarea;

        private static WindowsXamlManager windowsXamlManager = null;

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                Exit += (s, a) => release_all();

                var screen = System.Windows.Forms.Screen.FromPoint(System.Windows.Forms.Cursor.Position);
                curr_scrren = screen.Bounds;
                curr_scrren_workarea = screen.WorkingArea;

                GlobalInfo.deviceVerInfo = typeof(App).Assembly.GetName().Version;
                GlobalInfo.deviceVer = GlobalInfo.deviceVerInfo.ToString();
                // MainWindow shows the new-version animation and then records the version in this file.
                string version_file = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\last.v.cache";
                GlobalInfo.is_startnew_by_upgrade = !File.Exists(version_file) || File.ReadAllText(version_file).Trim() != GlobalInfo.deviceVer;

                // "uidesign <type> <id>" (Tool.Set): design the platform's solution for the user solution <id>.
                if (e.Args.Length >= 3 && e.Args[0] == "uidesign")
                {
                    GlobalInfo.UserDesignSolu = new Lib.Model.USoluInfo()
                    {
                        solu_type = StaticTool.ValInt(e.Args[1]),
                        id = e.Args[2],
                        user_soluname = e.Args[2],
                        modify_lst = new Dictionary<string, DateTime>()
                    };
                }

                // UWP content is hosted in WPF windows (XAML Islands); the manager lives on the UI thread.
                windowsXamlManager = WindowsXamlManager.InitializeForCurrentThread();

                // The licence gate: MainWindow opens only when WinActive reports the device activated.
                var winActive = new WinActive();
                winActive.ShowDialog();
                if (!winActive.login_ok)
                {
                    Environment.Exit(0);
                    return;
                }

                Comm.StartupDebugMonitor.StartStep("MainWindow", "UIInitBackground");
                var winmain = new MainWindow();
                MainWindow = winmain;
                winmain.Show();

                base.OnStartup(e);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Frees what the app holds before the process ends (called by MainWindow.do_animation_beforeclosing).
        /// </summary>
        internal static void release_all()
        {
            try
            {
                windowsXamlManager?.Dispose();
                windowsXamlManager = null;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Loger.error(e.Exception);
            e.SetObserved();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex) Loger.error(ex);
        }

        private static void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Loger.error(e.Exception);
            e.Handled = true;
        }
    }
}
