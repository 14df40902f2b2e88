using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Design tool: picks one of the text items of a design element (DesignHelper). Lists each item's
    /// text and uicode; OK (or a double click) closes with DialogResult true and the item in SltItem.
    /// </summary>
    public class WinSltTextItem : Window
    {
        public uiitem_base SltItem { get; private set; }

        private readonly ListBox lst = new ListBox { Margin = new Thickness(10) };

        public WinSltTextItem(List<uiitem_base> items)
        {
            Title = PepeLang.trans("选择文字");
            Width = 480;
            Height = 520;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;
            foreach (var item in items)
                lst.Items.Add(new ListBoxItem { Content = item.text + "  (" + item.uicode + ")", Tag = item });
            lst.MouseDoubleClick += (s, e) => Pick();

            var btn_ok = new Button { Content = PepeLang.trans("确定"), Width = 100, Margin = new Thickness(10) };
            btn_ok.Click += (s, e) => Pick();
            var btn_cancel = new Button { Content = PepeLang.trans("取消"), Width = 100, Margin = new Thickness(10) };
            btn_cancel.Click += (s, e) => DialogResult = false;

            var sp_btn = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            sp_btn.Children.Add(btn_ok);
            sp_btn.Children.Add(btn_cancel);
            var dock = new DockPanel();
            DockPanel.SetDock(sp_btn, Dock.Bottom);
            dock.Children.Add(sp_btn);
            dock.Children.Add(lst);
            Content = dock;
        }

        private void Pick()
        {
            if (!(lst.SelectedItem is ListBoxItem li)) return;
            SltItem = (uiitem_base)li.Tag;
            DialogResult = true;
        }
    }
}
