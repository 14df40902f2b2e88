using System;
using System.Windows;
using System.Windows.Controls;
using PhotoApp.ModelsServer;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 任务监控窗口：列出任务库（Step_Watch_DataHelper）中的全部任务及其当前处理信息，可刷新。
    /// </summary>
    public class Win_TaskWatch : Window
    {
        private readonly DataGrid grid = new DataGrid() { IsReadOnly = true, AutoGenerateColumns = true };
        private readonly TextBlock tb_msg = new TextBlock() { Margin = new Thickness(4) };

        public Win_TaskWatch()
        {
            Title = "任务监控".trans();
            Width = 1200;
            Height = 700;
            var btn_refresh = new Button() { Content = "刷新".trans(), Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2) };
            btn_refresh.Click += (s, e) => load();
            var bar = new DockPanel();
            DockPanel.SetDock(btn_refresh, Dock.Left);
            bar.Children.Add(btn_refresh);
            bar.Children.Add(tb_msg);
            var root = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            root.Children.Add(bar);
            root.Children.Add(grid);
            Content = root;
            Loaded += (s, e) => load();
        }

        private void load()
        {
            var tasks = Step_Watch_DataHelper.LoadAllTasks(out string msg);
            grid.ItemsSource = tasks;
            tb_msg.Text = string.IsNullOrWhiteSpace(msg) ? ("任务数：".trans() + tasks.Count) : msg;
        }
    }
}
