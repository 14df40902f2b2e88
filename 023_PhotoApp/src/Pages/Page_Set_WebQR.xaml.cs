/*
 * Shows the local server address as clickable text and as a QR code image, so that another device
 * can open it. When the page loads, the configured local URL gets its host swapped for the
 * platform's userDomain value, if there is one. The QR code is then written to server.jpg beside
 * the camera settings file and read back into the image control. The close button invokes the
 * action_close callback set by the host.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_WebQR.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_WebQR : UserControl,IClose, IMsgManager
    {
        public Action ActionClose;
        public Page_Set_WebQR()
        {
            InitializeComponent();

            PepeLang.trans(gridroot);

            Loaded += Page_Set_WebQR_Loaded;
        }

        public void SubscribeRemove()
        {
         
        }

        private void Page_Set_WebQR_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }


        /// <summary>
        /// The error text is shown first, so any early return leaves the page showing the error.
        /// The method returns true only when a URL was shown and its QR image built.
        /// </summary>
        private bool load()
        {
            tb_url_desc.Visibility = Visibility.Collapsed;
            tb_url_desc_error.Visibility = Visibility.Visible;


            var url = ServerLocalHelper.server_local_url;
            var lanip = "";
            try
            {
                lanip = StaticTool.ValStr(StaticTool.GetPropertySafe(DataCache.DataPlat, "userDomain").ToString());
                if (!string.IsNullOrWhiteSpace(lanip))
                {
                    var urlparts = url.Split('/');
                    if (urlparts.Length > 2)
                    {
                        urlparts[2] = lanip;
                        url = string.Join("/", urlparts);

                        Loger.info($"使用平台域名{lanip},本地访问地址：{url}");
                    }
                    else
                    {
                        Loger.info($"本地配置文件中的plat-set-url可能配置错误，无法使用平台的域名：{lanip}");
                    }
                }
            }
            catch (Exception ex)
            {
                // If the platform data or its property cannot be read, the error is logged and the
                // unchanged configured URL is used.
                Loger.error(ex);
            }

            if (string.IsNullOrWhiteSpace(url))
            {
                
                tb_url_desc_error.Visibility=Visibility.Visible;
                return false;
            }
            tb_url_desc.Text = url;
            tb_url_desc_error.Visibility = Visibility.Collapsed;
            tb_url_desc.Visibility = Visibility.Visible;


            // The QR file path reuses the lanip variable. The folder of the camera settings file
            // is ensured first, so the image can be written there.
            FileNameHelper.CheckDir(GlobalInfo.file_localsett_cam);
            var dir = new System.IO.FileInfo(GlobalInfo.file_localsett_cam).DirectoryName;
            lanip = System.IO.Path.Combine(dir, "server.jpg");
            QR.ToQrImg(url, lanip, 300, 20, "255,255,255,255", "255,0,0,0");

            // The image is loaded from bytes read back from the file, not from a file path.
            var bp = ImgHelper.BytesToBitmapImage(System.IO.File.ReadAllBytes(lanip),true);
            imgqr.Source = bp;


            return true;
        }

        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();

        }

        private void tb_url_desc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var hl=(Hyperlink)sender;
                // Opens the link's URI with the shell's default handler; any failure is swallowed.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(hl.NavigateUri.ToString()));
            }
            catch (Exception ex)
            {

            }
        }

        private void tb_url_desc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(tb_url_desc.Text))return;
                // Opens the displayed URL text with the shell's default handler when it is not
                // blank.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(tb_url_desc.Text));
            }
            catch (Exception ex)
            {

            }
        }
    }
}
