/*
 * A window sized to the current screen's work area that hands its closing to the main window's
 * animation and the main window's Close.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Microsoft.Win32;

namespace PhotoApp
{
    /// <summary>
    /// WinNormal.xaml 
    /// </summary>
    public partial class WinNormal : System.Windows.Window
    {
        public WinNormal()
        {
            InitializeComponent();

            //设置窗口最大大小
            var rect=App.curr_scrren_workarea;
            // The window's size is capped to the work area of the current screen.
            MaxHeight = rect.Height;
            MaxWidth = rect.Width;
        }

        private void WinNormal_PreviewKeyDown_EscapeExit(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape) return;
            // Marking Escape as handled stops other handlers from getting the key.
            e.Handled = true;
            //关闭窗口
            MainWindow.do_animation_beforeclosing();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing is not cancelled; the window hides first and then closes the application's
            // main window.
            Hide();

            Application.Current.MainWindow.Close(); // 关闭主窗口
        }
    }
}
