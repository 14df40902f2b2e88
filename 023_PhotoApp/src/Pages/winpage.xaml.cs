/*
 * A hidden host window for one page category. When it loads, it starts PhotoApp.Page.exe with the
 * category name as its argument and waits for that process's main window. It records the handle in
 * UI_INST.pagecat_process and itself in UI_INST_Uwp.pagecat_window. It then reparents the child
 * window into itself with the Win32 SetParent call. Commands for the page are forwarded through
 * MainWindow.send_msg_to_child_win.
 */
using PhotoApp.Models;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace PhotoApp.Pages
{
    /// <summary>
    /// winpage.xaml 的交互逻辑
    /// </summary>
    public partial class WinPage : Window
    {
        [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "SetParent")]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        private string page_cat_name = "";
        private System.IntPtr parent_hwnd = System.IntPtr.Zero;
        public WinPage(string pcat,IntPtr parentp)
        {
            page_cat_name = pcat;
            parent_hwnd = parentp;
            InitializeComponent();

            Hide();


            this.ShowInTaskbar = false;

            this.Loaded += WinPage_Loaded;
           
        }

        private void WinPage_Loaded(object sender, RoutedEventArgs e)
        {
           
             
            // The handle exists by the time Loaded fires, and it is the new parent for the child
            // window.
            IntPtr hstArg = new WindowInteropHelper(this).Handle;

            var pro=System.Diagnostics.Process.Start( AppDomain.CurrentDomain.BaseDirectory + "PhotoApp.Page.exe", page_cat_name);
           
            // MainWindowHandle is polled until the child has created its window, so SetParent
            // has a window to reparent.
            while (pro.MainWindowHandle == IntPtr.Zero && !pro.HasExited)
            {
                // This polling runs on the UI thread inside the Loaded handler, so this window
                // handles no messages until the child shows a window or exits.
                System.Threading.Thread.Sleep(1);
                pro.Refresh();
            }
            // If the child process exited before it created a window, IntPtr.Zero is stored and
            // passed to SetParent.
            var pro_mainhandle = pro.HasExited ? IntPtr.Zero : pro.MainWindowHandle;

            UI_INST.pagecat_process[page_cat_name] = pro_mainhandle;
            UI_INST_Uwp.pagecat_window[page_cat_name] = this;
            SetParent(pro_mainhandle, hstArg);

        }

        internal void add_page(CmdInfo info)
        {
            MainWindow.send_msg_to_child_win(info);
        }
    }
}
