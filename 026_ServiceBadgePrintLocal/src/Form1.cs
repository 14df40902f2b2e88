using System;
using System.Windows.Forms;

namespace Service.BadgePrint.Local
{
    /// <summary>
    /// 管理窗口 (admin 模式)：启动 HttpApiServer，显示打印记录与统计，可刷新、清空
    /// 端口：命令行 --port N，否则 18080
    /// </summary>
    public class Form1 : Form
    {
        private readonly HttpApiServer _server = new HttpApiServer();
        private readonly DataGridView _grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false };
        private readonly Label _lblStats = new Label { AutoSize = true, Margin = new Padding(8, 8, 8, 0) };
        private readonly TextBox _txtLog = new TextBox { Dock = DockStyle.Bottom, Height = 120, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public Form1()
        {
            Text = "打印记录管理";
            Width = 1000;
            Height = 600;

            var btnRefresh = new Button { Text = "刷新", AutoSize = true };
            var btnClear = new Button { Text = "清空", AutoSize = true };
            btnRefresh.Click += (s, e) => RefreshRecords();
            btnClear.Click += (s, e) =>
            {
                if (!PrintRecordDatabase.ClearAll(out string err)) MessageBox.Show("清空失败: " + err);
                RefreshRecords();
            };
            var bar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            bar.Controls.AddRange(new Control[] { btnRefresh, btnClear, _lblStats });
            Controls.Add(_grid);
            Controls.Add(_txtLog);
            Controls.Add(bar);

            // The server raises its events on its own threads; they reach the window while it is open.
            _server.OnLog += msg => OnUi(() => _txtLog.AppendText(msg + Environment.NewLine));
            _server.OnRecordReceived += r => OnUi(RefreshRecords);
            Load += Form1_Load;
            FormClosing += (s, e) => _server.Stop();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                PrintRecordDatabase.CheckDatabase();
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据库初始化失败: " + ex.Message);
            }

            int port = 18080;
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i].Equals("--port", StringComparison.OrdinalIgnoreCase) &&
                    int.TryParse(args[i + 1], out int p) && p >= 1000 && p <= 65535)
                {
                    port = p;
                    break;
                }
            }
            if (_server.Start(port))
                Text = $"打印记录管理 - 端口 {port}";

            RefreshRecords();
        }

        private void OnUi(Action action)
        {
            if (IsHandleCreated && !IsDisposed) BeginInvoke(action);
        }

        private void RefreshRecords()
        {
            _grid.DataSource = PrintRecordDatabase.LoadAll();
            var stats = PrintRecordDatabase.GetStatistics();
            _lblStats.Text = $"总数: {stats.Total}    打印中: {stats.Printing}    完成打印: {stats.Completed}";
        }
    }
}
