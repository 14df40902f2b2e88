using System;
using System.Windows;

namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// MessageBox.Show with the text and caption passed through the program's translation.
    /// </summary>
    internal static class MessageBoxTrans
    {
        public static MessageBoxResult Show(string text, string caption = "", MessageBoxButton button = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            return MessageBox.Show(text.trans(), caption.trans(), button, icon);
        }
    }
}
