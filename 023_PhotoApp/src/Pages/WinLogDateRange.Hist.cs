using System;
using System.IO;
using System.Windows.Input;

namespace PhotoApp.Pages
{
    public partial class WinLogDateRange
    {
        /// <summary>
        /// Shows the last log upload (Page_About.do_upload_log writes its time, range and link to
        /// file_logupload_time); without one the QR link is hidden.
        /// </summary>
        private void load_hist()
        {
            try
            {
                var lines = File.Exists(file_logupload_time) ? File.ReadAllLines(file_logupload_time) : new string[0];
                if (lines.Length == 0)
                {
                    tbqrlink.Visibility = System.Windows.Visibility.Collapsed;
                    return;
                }
                tb_lasttime.Text = PepeLang.trans("上次上传：") + lines[0];
                if (lines.Length < 3 || string.IsNullOrWhiteSpace(lines[2])) tbqrlink.Visibility = System.Windows.Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 查看二维码：上次上传的日志链接的二维码。
        /// </summary>
        private void Run_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var lines = File.ReadAllLines(file_logupload_time);
                string logimg_tmp = AppDomain.CurrentDomain.BaseDirectory + "cache\\log.rpt.png";
                FileNameHelper.CheckDir(logimg_tmp);
                if (!QR.ToQrImg(lines[2], logimg_tmp, 540, 20, "255,255,255,255", "255,0,0,0")) return;
                new WinLogReportQr(StaticTool.ValInt(lines[1]), lines[0], logimg_tmp, lines[2]).ShowDialog();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
