/*
 * Tracks one debug window for a control in a static field, and StartDebug shows it after closing
 * any window already held. IsDebugOpen also checks IsVisible, because a window the user closed
 * still leaves the field set.
 */
using System;
using System.Windows;
using PhotoApp.Pages;

namespace PhotoApp
{
    /// <summary>
    /// UWP调试工具的帮助类，用于在现有窗口中启动调试
    /// </summary>
    public static class UwpDebugHelper
    {
        // 存储当前打开的调试窗口，防止重复打开
        private static WinUwpDevTree _debugWindow;

        /// <summary>
        /// 启动UWP控件的调试窗口
        /// </summary>
        /// <param name="uwpControl">要调试的UWP控件实例</param>
        public static void StartDebug(object uwpControl)
        {
            if (uwpControl == null)
            {
                MessageBox.Show(PepeLang.trans("UWP控件不能为空"), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            try
            {
                // Starting again closes the current window first, so each call replaces it with
                // one aimed at the new control.
                if (_debugWindow != null)
                {
                    _debugWindow.Close();
                }

                // 创建并配置调试窗口
                _debugWindow = new WinUwpDevTree();
                _debugWindow.SetTargetControl(uwpControl);
                _debugWindow.Show();
            }
            catch (Exception ex)
            {
                // Any error while creating or showing the window is shown in a message box and not
                // passed on to the caller.
                MessageBox.Show(PepeLang.trans_fmt("启动调试工具时出错: {0}", ex.Message), PepeLang.trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// 关闭已打开的调试窗口
        /// </summary>
        public static void CloseDebug()
        {
            // Clearing the field after closing makes IsDebugOpen report false and lets the next
            // StartDebug skip the close.
            if (_debugWindow != null)
            {
                _debugWindow.Close();
                _debugWindow = null;
            }
        }

        /// <summary>
        /// 判断调试窗口是否已打开
        /// </summary>
        public static bool IsDebugOpen => _debugWindow != null && _debugWindow.IsVisible;
    }
}
