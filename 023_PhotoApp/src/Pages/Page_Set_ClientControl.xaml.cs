/*
 * Manages the PicControl server in the app's PicCotorlServer folder. On load it shows the server's
 * QR code image and builds a URL from this machine's IPv4 address and the port in
 * appsettings.json. Until that succeeds, the error text is shown in place of the URL. Other
 * buttons restart the server process and rewrite the port in the config file, and clicking the URL
 * opens it.
 */
using System;
using System.Text.Json;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Net;
using System.Linq;
using Path = System.IO.Path;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_ClientControl.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_ClientControl : UserControl
    {
        public Page_Set_ClientControl()
        {
            InitializeComponent();
            PepeLang.trans(gridroot);
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {

            do_restart();
        }
        void do_restart()
        {
            try
            {
                // 获取所有名为 PicControl 的进程  
                Process[] processes = Process.GetProcessesByName("PicControl");

                // 结束每个匹配的进程  
                foreach (var each in processes)
                {
                    // Every running process named PicControl is killed before a new one is
                    // started, so only the one started here remains.
                    each.Kill();
                }
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PicCotorlServer/PicControl.exe"),
                    WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PicCotorlServer"),
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                Process process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                Loger.error(ex); 
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The error text is shown first and is swapped for the URL only once loading finishes.
            // If loading throws, the exception is logged and the error text stays.
            tb_url_desc.Visibility = Visibility.Hidden;
            tb_url_desc_error.Visibility = Visibility.Visible;
            // File and network work runs on the thread pool, and UI updates go back through
            // StaticTool.begin_do_ui.
            Task.Run(do_load_cfg);
        }
        private async void do_load_cfg()
        {
            try
            {
                string img_path = AppDomain.CurrentDomain.BaseDirectory + @"PicCotorlServer/qrcode.png";
                var imgsource = UI_INST.ToBitmapImg_Static(img_path, -1, true);
                await StaticTool.begin_do_ui(imgqr, () =>
                {
                    imgqr.Source = imgsource;
                }, 0);

                string configPath = AppDomain.CurrentDomain.BaseDirectory + @"PicCotorlServer/appsettings.json";
                string jsonString = File.ReadAllText(configPath);
                string str_port = "";
                using (JsonDocument document = JsonDocument.Parse(jsonString))
                {
                    JsonElement root = document.RootElement;
                    if (root.TryGetProperty("ServerConfig", out JsonElement serverConfig))
                    {
                        if (serverConfig.TryGetProperty("Port", out JsonElement portElement))
                        {
                            // The port must be a JSON number, because GetInt32 throws on other
                            // kinds. If ServerConfig or Port is missing, the port text stays
                            // empty.
                            str_port =  portElement.GetInt32().ToString();
                        }
                    }
                }
                // Takes the first IPv4 non-loopback unicast address of any interface that is up,
                // or null if there is none.
                string str_ip = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork
                                  && !IPAddress.IsLoopback(a.Address))?.Address.ToString();

                await StaticTool.begin_do_ui(this, () =>
                {
                    IP.Text = str_ip;
                    porttb.Text = str_port;
                    if (!string.IsNullOrEmpty(configPath))
                    {
                        tb_url_desc.Text = "http://" + IP.Text + ":" + porttb.Text;
                        tb_url_desc.Visibility = Visibility.Visible;
                        tb_url_desc_error.Visibility = Visibility.Hidden;
                    }

                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            int port;
            // Text that is empty or not a number is rejected. For example, "80" fails the range
            // check, while "8080" passes.
            if (!int.TryParse(porttb.Text, out port))
            {
                System.Windows.Forms.MessageBox.Show(PepeLang.trans("端口号不能为空"));
                return;
            }
            else if (port < 1024 || port > 65535)
            {
                System.Windows.Forms.MessageBox.Show(PepeLang.trans("端口号必须在1024-65535之间！"));
                return;
            }
            //更新端口号配置
            if (port > 0)
            {
                try
                {
                    //更新端口号配置
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"PicCotorlServer/" + @"appsettings.json";
                    string jsonString = File.ReadAllText(path);
                    // 解析JSON字符串
                    using var jsonDocument = JsonDocument.Parse(jsonString);
                    var root = jsonDocument.RootElement;
                    // The file is rebuilt with only Logging, AllowedHosts and ServerConfig.Port,
                    // so any other top-level keys or ServerConfig fields are dropped. If Logging
                    // or AllowedHosts is missing, GetProperty throws, and the catch shows the
                    // error message.
                    var new_conf = new
                    {
                        Logging = root.GetProperty("Logging").Clone(), // 保留原值的引用
                        AllowedHosts = root.GetProperty("AllowedHosts").GetString(),
                        ServerConfig = new { Port = port }
                    };
                    var options = new JsonSerializerOptions { WriteIndented = true };
                    string newJson = JsonSerializer.Serialize(new_conf, options);
                    File.WriteAllText(path, newJson);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(PepeLang.trans_fmt("更新端口失败: {0}", ex.Message));
                }

            }
        }

        private void tb_url_desc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var urlstr = tb_url_desc.Text;
                // Blank text is ignored. Otherwise the URL goes to Process.Start, and any error is
                // logged.
                if (string.IsNullOrWhiteSpace(urlstr))
                    return;
                Process.Start(new ProcessStartInfo(urlstr));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
