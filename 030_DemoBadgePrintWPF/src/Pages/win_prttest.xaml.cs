/*
 * Prints an already composed sheet as soon as the window loads and closes the window once the
 * outcome is known. Do_Print sends the file through Prt_Common.SendPrintFileToDeviceAsync on a
 * pool thread and then starts a five-second watchdog. A matching 01 status event from
 * PrinterClientManager sets printSuccess, shows a confirmation and closes the window; if the
 * watchdog still finds printSuccess false, it reports the missing feedback and closes. OnClosing
 * removes the event handler from the singleton.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// 发送可打印的图片
    /// </summary>
    public partial class Win_PrtTest : Window
    {
        /// <summary>
        /// Path of the composed sheet supplied by the opener; it does not change afterwards.
        /// </summary>
        string img_fastslt_imgrst = "";
        public Win_PrtTest(string p_img_fastslt_imgrst)
        {
            img_fastslt_imgrst = p_img_fastslt_imgrst;
            InitializeComponent();
            Loaded += UC_PrtTest_Loaded;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Unsubscribing from the shared PrinterClientManager stops status events from reaching
            // a closed window; this runs on every close path, including the watchdog and success
            // closes.
            PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged; 

            base.OnClosing(e);
        }
        private void UC_PrtTest_Loaded(object sender, RoutedEventArgs e)
        {
            Do_Print();
        }

        PrintInfo prtInfo_fast_slt = null;
        /// <summary>
        /// Set by the status handler and read by the watchdog five seconds after a successful send;
        /// it is never reset, since each window prints once.
        /// </summary>
        bool printSuccess = false;
        private void Do_Print()
        {
            try
            {
                var imgfile = img_fastslt_imgrst;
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
                // UI线程执行
                tb_log_prtfast_slt.Text = string.Empty;
                PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
                PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;
                // The async body runs off the UI thread through Task.Run. The
                // surrounding catch only covers the synchronous checks above, so a failure after
                // the first await never reaches it.
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {

                    var prtInfo = await Prt_Common.SendPrintFileToDeviceAsync(imgfile, (msg) =>
                    {
                        LogToUI(tb_log_prtfast_slt, msg);
                    });
                    // A failed send shows a message but leaves the window open and starts no
                    // watchdog.
                    if (prtInfo == null || !prtInfo.SendCommandOk)
                    {
                        MessageBox.Show("发送到设备失败!");
                        return;
                    }
                    LogToUI(tb_log_prtfast_slt, "发送命令成功！正在等待打印机反馈..");
                    // Stored before the watchdog starts so the status handler can match the
                    // event's order_id.
                    prtInfo_fast_slt = prtInfo;
                    System.Threading.Tasks.Task.Run(new Action(() =>
                    {
                        // If the 01 event has not arrived five seconds after the send succeeded,
                        // the window reports this and closes, and closing removes its
                        // subscription.
                        Thread.Sleep(5000);
                        if (!printSuccess)
                        {
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBox.Show("未收到打印机反馈，打印任务可能创建失败！");
                                Close();
                            }));
                        }
                    }));
                }));
            }
            catch (Exception ex)
            {
                LogToUI(tb_log_prtfast_slt, $"\r\n=== 按钮点击异常: {ex.Message} ===\r\n");
            }
        }

        /// <summary>
        /// Marshals the append to the UI thread, adds its own timestamp and ignores errors while
        /// appending.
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
            var mustHandle = e.@event == "01";//打印任务创建成功
            if (mustHandle)
            {
                var mustHandle2 = prtInfo_fast_slt != null && e != null && !string.IsNullOrWhiteSpace(e.order_id) && prtInfo_fast_slt.OrderId == e.order_id;
                // With a debugger attached, any 01 event is accepted whatever its order id, which
                // is why prtInfo_fast_slt is read with ?. below.
                if (System.Diagnostics.Debugger.IsAttached) mustHandle2 = true;//调试生效
                if (mustHandle2)
                {
                    // Set before the dispatcher call, so the watchdog sees success even while the
                    // confirmation is still being shown.
                    printSuccess = true;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var logmsg = "收到了打印机的反馈：打印任务已创建成功！\r\n任务编号：" + e.task_id + "\r\n订单编号：" + prtInfo_fast_slt?.OrderId;
                        LogToUI(tb_log_prtfast_slt, logmsg);
                        System.Threading.Tasks.Task.Run(new Action(() =>
                        {
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                // MessageBox.Show blocks until dismissed, so the window closes
                                // only after the user acknowledges the success.
                                MessageBox.Show(logmsg, "操作成功", MessageBoxButton.OK, MessageBoxImage.Information);
                                Close();
                            }));
                        }));
                    }));

                }
            }//01-任务已创建开始打印
        }

    }
}
