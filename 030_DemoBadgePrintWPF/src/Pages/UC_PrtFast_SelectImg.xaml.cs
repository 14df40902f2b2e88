/*
 * Lets the user pick a photo, composes it into a print sheet from the saved slot settings and
 * sends that sheet to the printer. Button_Click_7 writes the sheet to a new cache file and records
 * its path in img_fastslt_imgrst.Tag, and Button_Click_8 reads that path to upload and print.
 * Sending runs off the UI thread; a status event from PrinterClientManager with the same order id
 * closes the waiting mask. A prt-holeset-changed message only raises a flag, and the sheet is
 * recomposed from the last chosen photo the next time the control loads, if the user agrees.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// 发送可打印的图片
    /// </summary>
    public partial class UC_PrtFast_SelectImg : Grid
    {
        /// <summary>
        /// Static, so every instance of this control shares the last chosen photo and keeps it when
        /// the control is recreated; check_change_prtsetting recomposes from it.
        /// </summary>
        static string curr_slt_userfile = "";
        public UC_PrtFast_SelectImg()
        {
            InitializeComponent();
            // The handler only sets PrtSettingChanged; recomposition waits for
            // check_change_prtsetting on the next Loaded.
            MsgManagerUv.AddActionToSubscriber("prt-holeset-changed", OnPrtHoleSetChanged);

            // The notification strip starts collapsed to zero height, and the busy mask stays
            // hidden except while a print waits for feedback.
            this.borderSaveNotification.Height = 0;
            bdmask_prtfast_slt.Visibility = Visibility.Collapsed;
            Loaded += UC_PrtFast_SelectImg_Loaded;
        }

        private void UC_PrtFast_SelectImg_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire each time the control enters the visual tree, so the check repeats
            // on every showing; it runs on a pool thread after a 500 ms pause, which is why
            // check_change_prtsetting goes through the Dispatcher for UI work.
            System.Threading.Tasks.Task.Run(new Action(() => {
                Thread.Sleep(500);
                check_change_prtsetting();
            }));
        }

        internal bool PrtSettingChanged = false;
        private void OnPrtHoleSetChanged(object[] ps)
        {
            PrtSettingChanged = true;
        }
        /// <summary>
        /// 选择人物图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            try
            {
                var imgfile = SltFile();
                if (string.IsNullOrEmpty(imgfile)) return;
                img_fastslt_imginit.Source = (new BitmapImage(new Uri(imgfile)));

                string imgfilerst = AppDomain.CurrentDomain.BaseDirectory +"cache";
                if (!Directory.Exists(imgfilerst)) Directory.CreateDirectory(imgfilerst);
                // Each composition writes a new merge file named with a fresh GUID under the cache
                // folder, so a sheet already shown or being printed is not overwritten.
                imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache\\merge-"+ Guid.NewGuid().ToString() +".png";

                string msg = "";
                // The photo is recorded before composing, so even a failed composition leaves it
                // as the source for a later settings refresh.
                curr_slt_userfile = imgfile;
                var rst = Prt_Common.MakePrintFile_FromSavedConfig(imgfile, imgfilerst, out msg);
                if (!rst)
                {
                    if (string.IsNullOrEmpty(msg)) msg = "合成失败";
                    MessageBox.Show(msg);
                    return;
                }
                // The result is sized to its pixel dimensions, and its path goes into Tag;
                // Button_Click_8 prints whatever path Tag holds.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BitmapImage bitmap = new BitmapImage(new Uri(imgfilerst));
                    img_fastslt_imgrst.Source = bitmap;
                    img_fastslt_imgrst.Width = bitmap.PixelWidth;
                    img_fastslt_imgrst.Height = bitmap.PixelHeight;
                    img_fastslt_imgrst.Tag = imgfilerst;
                }));
             
            }
            catch (Exception ex) { LogerUv.error(ex); }
        }

        PrintInfo prtInfo_fast_slt = null;
        /// <summary>
        /// 快捷工具-打印
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Click_8(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty Tag means no sheet has been composed yet.
                var imgfile = img_fastslt_imgrst.Tag == null ? string.Empty : img_fastslt_imgrst.Tag.ToString();
                if (string.IsNullOrWhiteSpace(imgfile))
                {
                    MessageBox.Show("请先选择需要打印的人物图像！");
                    return;
                }
                if (!File.Exists(imgfile))
                {
                    MessageBox.Show("已选择的人物图像不存在：" + imgfile);
                    return;
                }
                var button = sender as Button;
                if (button != null) button.IsEnabled = false;
                // UI线程执行
                tb_log_prtfast_slt.Text = string.Empty;
                bdmask_prtfast_slt.Visibility = Visibility.Visible;
                // Removing the handler before adding it keeps exactly one subscription on the
                // singleton, however often the button is pressed.
                PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
                PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;
                // The send runs on a pool thread; its callback lines go through LogToUI, which
                // marshals them to the UI thread.
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {

                    var prtInfo = await Prt_Common.SendPrintFileToDeviceAsync(imgfile, (msg) =>
                    {
                        LogToUI(tb_log_prtfast_slt, msg);
                    });
                    // On a failed send the mask is hidden here; after a successful send it stays
                    // up until the matching status event arrives.
                    if (prtInfo == null || !prtInfo.SendCommandOk)
                    {
                        MessageBox.Show("发送到设备失败!");
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            bdmask_prtfast_slt.Visibility = Visibility.Collapsed;
                        }));
                        return;
                    }
                    LogToUI(tb_log_prtfast_slt, "发送命令成功！正在等待打印机反馈..");
                    // Instance_OnTaskStatusChanged matches incoming events against the OrderId
                    // stored here.
                    prtInfo_fast_slt = prtInfo;
                }));

            }
            catch (Exception ex)
            {
                LogToUI(tb_log_prtfast_slt, $"\r\n=== 按钮点击异常: {ex.Message} ===\r\n");
            }
            finally
            {
                var button = sender as Button;
                if (button != null) button.IsEnabled = true;
            }
        }

        /// <summary>
        /// Can be called from pool threads because the append is marshalled through
        /// Dispatcher.Invoke. Each line gets its own HH:mm:ss.fff stamp, so lines that come from
        /// print carry two timestamps, and any error while appending is ignored.
        /// </summary>
        private void LogToUI(TextBox tb, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    tb.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg + "\r\n");
                    tb.ScrollToEnd();
                }
                catch (Exception) { }
            }));
        }


        private void Instance_OnTaskStatusChanged(object sender, PrintTaskStatusCallback e)
        {
            // Only event 01 is handled, and only when its order_id equals the OrderId of this
            // control's last successful send; events for other jobs are ignored.
            var mustHandle = e.@event == "01";//打印任务创建成功
            if (mustHandle)
            {
                var mustHandle2 = prtInfo_fast_slt != null && e != null && !string.IsNullOrWhiteSpace(e.order_id) && prtInfo_fast_slt.OrderId == e.order_id;
                if (mustHandle2)
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var logmsg = "收到了打印机的反馈：打印任务已创建成功！\r\n任务编号：" + e.task_id + "\r\n订单编号：" + prtInfo_fast_slt.OrderId;
                        LogToUI(tb_log_prtfast_slt, logmsg);
                        // The success box appears after a one-second pause taken off the UI
                        // thread, and the mask is hidden only once the box is dismissed.
                        System.Threading.Tasks.Task.Run(new Action(() =>
                        {
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBox.Show(logmsg, "操作成功", MessageBoxButton.OK, MessageBoxImage.Information);
                                bdmask_prtfast_slt.Visibility = Visibility.Collapsed;
                            }));//还原层级
                        }));
                    }));
                  
                }
            }//01-任务已创建开始打印
        }

        /// <summary>
        /// 选择人物图
        /// </summary>
        internal string SltFile()
        {
            // Returns the chosen path, or an empty string if the dialog is cancelled; no file
            // filter is set, so any file can be picked.
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
                return openFileDialog.FileName;
            else return string.Empty;
        }

        /// <summary>
        /// 如果打印设置发生了变化，则进行合图操作
        /// </summary>
        internal void check_change_prtsetting()
        {
            try
            {
                // The flag is cleared before any work, so one settings change gives at most one
                // prompt even if recomposition then fails.
                if (!PrtSettingChanged) return;
                PrtSettingChanged = false;
                var imgfile = curr_slt_userfile;
                // If no valid photo has been chosen yet, the change is dropped without a prompt.
                ImgErrorType rst1 = ImgHelperB.IsFileValidImg(imgfile);
                if (rst1 != ImgErrorType.Valid) { 
                    return;
                }

                bool confirm_update = false;
                // Dispatcher.Invoke waits for the dialog to close, so confirm_update is already
                // set when it is tested next.
                this.Dispatcher.Invoke(new Action(() => {
                    if (MessageBox.Show("检测到打印设置发生了变更，是否刷新页面？", "提醒", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
                    confirm_update = true;
                }));
                if (!confirm_update) return;
                //用户的图片
   
                string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(imgfilerst)) Directory.CreateDirectory(imgfilerst);
                imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache\\merge-" + Guid.NewGuid().ToString() + ".png";

                string msg = "";
                curr_slt_userfile = imgfile;
                var rst = Prt_Common.MakePrintFile_FromSavedConfig(imgfile, imgfilerst, out msg);
                // Unlike the button path, a failed recomposition here is dropped silently without
                // a message box.
                if (!rst)
                {
                    return;
                }
                // Shows the new sheet and points Tag at it, so the next print uses the refreshed
                // layout.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    BitmapImage bitmap = new BitmapImage(new Uri(imgfilerst));
                    img_fastslt_imgrst.Source = bitmap;
                    img_fastslt_imgrst.Width = bitmap.PixelWidth;
                    img_fastslt_imgrst.Height = bitmap.PixelHeight;
                    img_fastslt_imgrst.Tag = imgfilerst;
                    MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "当前的打印图已更新！");
                  }));

            }
            catch (Exception ex) { LogerUv.error(ex); }
        }
    }
}
