using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// The dialog Page_MenuCamera opens to set the remote camera device's address and port: OK gives
    /// DialogResult true with the entered RemoteIp and RemotePort, Cancel false.
    /// </summary>
    public class WinRemoteDeviceSetting : Window
    {
        public string RemoteIp { get; private set; }
        public int RemotePort { get; private set; }

        readonly TextBox tb_ip = new TextBox { Width = 200, Margin = new Thickness(5) };
        readonly TextBox tb_port = new TextBox { Width = 200, Margin = new Thickness(5) };

        public WinRemoteDeviceSetting(string ip, int port)
        {
            Title = PepeLang.trans("远程设备设置");
            SizeToContent = SizeToContent.WidthAndHeight;
            ResizeMode = ResizeMode.NoResize;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            tb_ip.Text = ip;
            tb_port.Text = port.ToString();

            var grid = new Grid { Margin = new Thickness(10) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            for (int i = 0; i < 3; i++) grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            AddAt(grid, new TextBlock { Text = PepeLang.trans("地址："), VerticalAlignment = System.Windows.VerticalAlignment.Center }, 0, 0);
            AddAt(grid, tb_ip, 0, 1);
            AddAt(grid, new TextBlock { Text = PepeLang.trans("端口："), VerticalAlignment = System.Windows.VerticalAlignment.Center }, 1, 0);
            AddAt(grid, tb_port, 1, 1);

            var btn_ok = new Button { Content = PepeLang.trans("确定"), Width = 80, Margin = new Thickness(5), IsDefault = true };
            var btn_cancel = new Button { Content = PepeLang.trans("取消"), Width = 80, Margin = new Thickness(5), IsCancel = true };
            btn_ok.Click += (s, e) =>
            {
                RemoteIp = tb_ip.Text.Trim();
                RemotePort = StaticTool.ValInt(tb_port.Text.Trim());
                DialogResult = true;
            };
            var sp = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
            sp.Children.Add(btn_ok);
            sp.Children.Add(btn_cancel);
            AddAt(grid, sp, 2, 1);
            Content = grid;
        }

        static void AddAt(Grid grid, UIElement el, int row, int col)
        {
            Grid.SetRow(el, row);
            Grid.SetColumn(el, col);
            grid.Children.Add(el);
        }
    }
}
