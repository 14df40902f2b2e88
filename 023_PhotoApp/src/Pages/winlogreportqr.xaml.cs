/*
 * Shows a log report's QR image and link together with the device code, a time-range label and the
 * report time. Clicking the link copies a labelled copy of it to the clipboard. The constructor
 * fills every field inside one try block, so a failure is logged and leaves the later fields
 * unset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.Pages
{
    /// <summary>
    /// WinLogReportQr.xaml 的交互逻辑
    /// </summary>
    public partial class WinLogReportQr : Window
    {
        /// <summary>
        /// Indexed by timeType, so valid values are 0 to 3. Any other value throws and is caught
        /// below, leaving the report time, link and image unset.
        /// </summary>
        string[] type_lst = { PepeLang.trans("当天"), PepeLang.trans("一周内"), PepeLang.trans("一个月内"), PepeLang.trans("全部") };
        public WinLogReportQr(int timeType, string reportTime, string reportQrImg, string linkurl)
        {
            InitializeComponent();

            try
            {
                this.Title = PepeLang.trans(this.Title);
                this.gridroot.trans();
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                this.runDeviceCode.Text = GlobalInfo.DeviceCode;
                this.runLogTimeLong.Text = type_lst[timeType];
                this.runReportTime.Text = reportTime; 
                this.tblinkstr.Text = linkurl;
                this.tblinkstr.ToolTip = linkurl;
                this.imgqr.Source = UI_INST.ToBitmapImg_Static_Bytes(reportQrImg);

                // Focus on the confirm button is deferred through begin_do_ui with 500 instead of
                // being set directly.
                this.begin_do_ui(() =>
                {
                    this.btn_confirm.Focus();
                }, 500);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            this.DialogResult = true;
        }


        /// <summary>
        /// 点击链接推送，可以复制链接地址
        /// </summary>
        private void tblinkstr_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string linkurl = this.tblinkstr.Text;//取出链接文本
                if (string.IsNullOrEmpty(linkurl))
                {
                    // An empty link copies nothing and shows no message.
                    return;
                }

                // The copied text puts the device code and time range in brackets before the link,
                // using the values shown in the window.
                Clipboard.SetText($"【{this.runDeviceCode.Text}】【{this.runLogTimeLong.Text}】日志：" + linkurl);
                MessageBoxExt.ShowAutoClose(PepeLang.trans("链接地址已复制到剪切板！"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

    }
}
