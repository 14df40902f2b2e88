using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PhotoApp.Enums;

namespace PhotoApp.UC
{
    /// <summary>
    /// The kiosk's own message box (MessageBoxExt): a topmost borderless window with the text, the
    /// buttons the caller asks for, an optional "don't show again" box, closed by a button, by
    /// CloseMsg with its msgid, by DismissCurrentIfShowing, or (auto-close) after a few seconds.
    /// showInHistScreen puts it on the second screen, where the history screen runs.
    /// </summary>
    public class MessageWindow : Window
    {
        protected const int AutoCloseMs = 2500;
        private static readonly Dictionary<string, MessageWindow> shown_by_id = new Dictionary<string, MessageWindow>();
        private static MessageWindow current;
        private CustomDialogResult result = CustomDialogResult.None;

        public static CustomDialogResult Show(string msg, string title, CustomMessageBoxButton button, CustomMessageBoxIcon icon, bool autoClose,
            bool show_ignore_opation = false, Action<bool> ignore_opation_callback = null, bool showInHistScreen = false, string msgid = "",
            string btn_yes_text = "", string btn_no_text = "")
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var w = new MessageWindow();
                CheckBox ck_ignore = null;
                var sp = new StackPanel { Margin = new Thickness(40) };
                if (!string.IsNullOrWhiteSpace(title))
                    sp.Children.Add(new TextBlock { Text = title, FontSize = 30, FontWeight = FontWeights.Bold, Foreground = Brushes.White, Margin = new Thickness(0, 0, 0, 20) });
                sp.Children.Add(new TextBlock { Text = msg, FontSize = 26, TextWrapping = System.Windows.TextWrapping.Wrap, Foreground = IconBrush(icon) });
                if (show_ignore_opation)
                {
                    ck_ignore = new CheckBox { Content = PepeLang.trans("不再提示"), Foreground = Brushes.White, Margin = new Thickness(0, 20, 0, 0) };
                    sp.Children.Add(ck_ignore);
                }
                var sp_btn = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 30, 0, 0) };
                if (button == CustomMessageBoxButton.YesNo)
                {
                    sp_btn.Children.Add(w.MakeButton(string.IsNullOrWhiteSpace(btn_yes_text) ? PepeLang.trans("是") : btn_yes_text, CustomDialogResult.Yes));
                    sp_btn.Children.Add(w.MakeButton(string.IsNullOrWhiteSpace(btn_no_text) ? PepeLang.trans("否") : btn_no_text, CustomDialogResult.No));
                }
                else if (button == CustomMessageBoxButton.OKCancel)
                {
                    sp_btn.Children.Add(w.MakeButton(string.IsNullOrWhiteSpace(btn_yes_text) ? PepeLang.trans("确定") : btn_yes_text, CustomDialogResult.OK));
                    sp_btn.Children.Add(w.MakeButton(string.IsNullOrWhiteSpace(btn_no_text) ? PepeLang.trans("取消") : btn_no_text, CustomDialogResult.Cancel));
                }
                else if (!autoClose)
                    sp_btn.Children.Add(w.MakeButton(string.IsNullOrWhiteSpace(btn_yes_text) ? PepeLang.trans("确定") : btn_yes_text, CustomDialogResult.OK));
                sp.Children.Add(sp_btn);
                w.Content = new Border { Background = new SolidColorBrush(Color.FromArgb(230, 30, 30, 30)), CornerRadius = new CornerRadius(16), Child = sp };
                var r = ShowCore(w, shown_by_id, autoClose, showInHistScreen, msgid);
                ignore_opation_callback?.Invoke(ck_ignore?.IsChecked == true);
                return r;
            });
        }

        public static void CloseMsg(string msgid)
        {
            CloseById(shown_by_id, msgid);
        }

        public static void DismissCurrentIfShowing()
        {
            Application.Current?.Dispatcher.Invoke(() => current?.Close());
        }

        protected MessageWindow()
        {
            WindowStyle = WindowStyle.None;
            AllowsTransparency = true;
            Background = Brushes.Transparent;
            Topmost = true;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            MaxWidth = 900;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
        }

        /// <summary>Shows w modally, registered under msgid, and returns the button pressed (None when closed otherwise).</summary>
        protected static CustomDialogResult ShowCore(MessageWindow w, Dictionary<string, MessageWindow> registry, bool autoClose, bool showInHistScreen, string msgid)
        {
            if (showInHistScreen && System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                var area = System.Windows.Forms.Screen.AllScreens.First(a => !a.Primary).WorkingArea;
                w.WindowStartupLocation = WindowStartupLocation.Manual;
                w.Loaded += (s, e) =>
                {
                    w.Left = area.Left + (area.Width - w.ActualWidth) / 2;
                    w.Top = area.Top + (area.Height - w.ActualHeight) / 2;
                };
            }
            if (autoClose)
            {
                var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(AutoCloseMs) };
                timer.Tick += (s, e) => { timer.Stop(); w.Close(); };
                timer.Start();
            }
            if (!string.IsNullOrWhiteSpace(msgid))
                registry[msgid] = w;
            var prev = current;
            current = w;
            MessageBoxExt.MsgShowing = true;
            try
            {
                w.ShowDialog();
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(msgid) && registry.TryGetValue(msgid, out var r) && r == w)
                    registry.Remove(msgid);
                current = prev;
                MessageBoxExt.MsgShowing = current != null;
            }
            return w.result;
        }

        protected static void CloseById(Dictionary<string, MessageWindow> registry, string msgid)
        {
            Application.Current?.Dispatcher.Invoke(() =>
            {
                if (registry.TryGetValue(msgid, out var w))
                    w.Close();
            });
        }

        private Button MakeButton(string text, CustomDialogResult r)
        {
            var btn = new Button { Content = text, FontSize = 24, MinWidth = 140, Margin = new Thickness(10, 0, 0, 0), Padding = new Thickness(10) };
            btn.Click += (s, e) => { result = r; Close(); };
            return btn;
        }

        private static Brush IconBrush(CustomMessageBoxIcon icon)
        {
            switch (icon)
            {
                case CustomMessageBoxIcon.Error: return Brushes.OrangeRed;
                case CustomMessageBoxIcon.Warning: return Brushes.Gold;
                default: return Brushes.White;
            }
        }
    }

    /// <summary>
    /// The empty message window MessageBoxExt.ShowAutoClose_None shows: no text, no buttons, closes itself
    /// (or by CloseMsg / DismissCurrentIfShowing); while it shows, the screen under it takes no input.
    /// </summary>
    public class CustomMessageBoxNone : MessageWindow
    {
        private static readonly Dictionary<string, MessageWindow> shown_by_id = new Dictionary<string, MessageWindow>();
        private static CustomMessageBoxNone current_none;

        public static CustomDialogResult Show(string msg, string title, CustomMessageBoxButton button, CustomMessageBoxIcon icon, bool showInHistScreen = false, string msgid = "")
        {
            return Application.Current.Dispatcher.Invoke(() =>
            {
                var w = new CustomMessageBoxNone();
                w.Content = new Border { Width = 1, Height = 1, Background = Brushes.Transparent };
                current_none = w;
                try
                {
                    return ShowCore(w, shown_by_id, true, showInHistScreen, msgid);
                }
                finally
                {
                    if (current_none == w) current_none = null;
                }
            });
        }

        public static new void CloseMsg(string msgid)
        {
            CloseById(shown_by_id, msgid);
        }

        public static new void DismissCurrentIfShowing()
        {
            Application.Current?.Dispatcher.Invoke(() => current_none?.Close());
        }
    }
}
