/*
 * Once loaded, this window sends a selected portrait image and its badge location info to a
 * printer device, then waits for the printer's status callback to confirm that a print task was
 * created. Do_Print checks the file, subscribes to the shared PrinterClientManager task-status
 * event and sends the job on a background task. The returned OrderId is stored so the event
 * handler can match callbacks to this job. A five-second watchdog closes the window with a warning
 * unless the handler has set printSuccess first. Background threads reach the UI only through the
 * Dispatcher.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Demo.BadgePrint.WPF.Tool;
using static System.UiTransExt;

namespace Demo.BadgePrint.WPF.Pages
{
    public partial class Win_PrtTest_Auto : Window
    {
        // 打印端传过来的人像路径
        private string img_fastslt_imgrst = "";
        /// <summary>
        /// Badge layout data passed through unchanged to the device send call.
        /// </summary>
        private Print_BadgeLocInfo img_fastslt_imgrst_locinfo = null;
        /// <summary>
        /// Set only after a successful send; the status handler compares its OrderId with each
        /// callback's order_id.
        /// </summary>
        private PrintInfo prtInfo_fast_slt = null;
        /// <summary>
        /// Written by the status handler and read by the five-second watchdog to decide whether to
        /// report a missing printer response.
        /// </summary>
        private bool printSuccess = false;

        public Win_PrtTest_Auto(string p_img_fastslt_imgrst, Print_BadgeLocInfo locinfo)
        {
            this.img_fastslt_imgrst_locinfo = locinfo;
            this.img_fastslt_imgrst = p_img_fastslt_imgrst;
            InitializeComponent();
            trans(this);
            // Printing starts on Loaded, so the log text box exists before any messages are
            // appended to it.
            this.Loaded += UC_PrtTest_Loaded;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The manager is a shared instance, so without this detach a closed window would go on
            // receiving callbacks.
            PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
            base.OnClosing(e);
        }

        private void UC_PrtTest_Loaded(object sender, RoutedEventArgs e)
        {
            Do_Print();
        }
        void Do_Print()
        {
            try
            {
                string imgfile = img_fastslt_imgrst;
                if (string.IsNullOrWhiteSpace(imgfile))
                {
                    MessageBoxTrans.Show(trans("请先选择需要打印的人物图像！"));
                    return;
                }

                if (!System.IO.File.Exists(imgfile))
                {
                    MessageBoxTrans.Show(trans_fmt("已选择的人物图像不存在：{0}", imgfile));
                    return;
                }
                tb_log_prtfast_slt.Text = string.Empty;

                // Removing before adding keeps a repeated Do_Print from registering the handler
                // twice.
                PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
                PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;

                // The async lambda wrapped in Action runs as async void, so Task.Run does not
                // await the send. Faults after the first await never reach the outer catch, which
                // is why the send has its own try/catch.
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {
                    PrintInfo prtInfo;
                    try
                    {
                        prtInfo = await Prt_Common_Auto.SendPrintFileToDeviceAsync(imgfile, this.img_fastslt_imgrst_locinfo,
                            msg => { LogToUI(tb_log_prtfast_slt, msg); });
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                        prtInfo = null;
                    }

                    // A null prtInfo also covers the exception path above.
                    if (prtInfo == null || prtInfo.SendCommandOk == false)
                    {
                        LogToUI(tb_log_prtfast_slt, trans("发送到设备失败！"));
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            MessageBoxTrans.Show(trans("发送到设备失败！"));
                            Close();
                        }));
                        return;
                    }
                    LogToUI(tb_log_prtfast_slt, trans("发送命令成功！正在等待打印机反馈.."));

                    prtInfo_fast_slt = prtInfo;
                    // Watchdog example: if an "01" callback for this order arrives within 5
                    // seconds, printSuccess is true and this does nothing. Otherwise it logs a
                    // warning, shows it and closes the window.
                    System.Threading.Tasks.Task.Run(new Action(() =>
                    {
                        Thread.Sleep(5 * 1000);
                        if (printSuccess == false)
                        {
                            LogToUI(tb_log_prtfast_slt, trans("未收到打印机反馈，打印任务可能创建失败！"));
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBoxTrans.Show(trans("未收到打印机反馈，打印任务可能创建失败！"));
                                Close();
                            }));
                        }
                    }));

                }));
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                // Only failures in the synchronous checks and setup reach this catch.
                LogToUI(tb_log_prtfast_slt, "\r\n" + trans_fmt("=== 按钮点击异常: {0} ===", ex.Message) + "\r\n");
            }
        }

        private void LogToUI(TextBox tb, string msg)
        {
            // Invoke blocks until the append finishes, so log lines keep the order of the calls,
            // for example "14:03:07.250 message".
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    string sText = trans(msg ?? string.Empty);
                    tb.AppendText(DateTime.Now.ToString("HH:mm:ss.fff") + " " + sText + "\r\n");
                    tb.ScrollToEnd();
                }
                catch (Exception ex) { LogerUv.error(ex); }
            });
        }

        private void Instance_OnTaskStatusChanged(object sender, PrintTaskStatusCallback e)
        {
            // Only event code "01" counts as success; all other codes are ignored.
            bool isPrintOk = e.@event == "01";
            if (isPrintOk)
            {
                bool isMyTask = prtInfo_fast_slt != null && e != null
                    && !string.IsNullOrWhiteSpace(e.order_id)
                    && prtInfo_fast_slt.OrderId == e.order_id;

                if (System.Diagnostics.Debugger.IsAttached)
                {// 调试时，特殊处理
                    // Under a debugger, any "01" callback is accepted as this job's, whatever its
                    // order_id.
                    isMyTask = true;
                }

                if (isMyTask)
                {
                    printSuccess = true;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        string smsg = trans_fmt("收到了打印机的反馈：打印任务已创建成功！\r\n任务编号：{0}\r\n订单编号：{1}",
                            e.task_id, prtInfo_fast_slt?.OrderId);
                        LogToUI(tb_log_prtfast_slt, smsg);

                        // The log line is appended first; about one second later a modal success
                        // box appears, and the window closes after it is dismissed.
                        System.Threading.Tasks.Task.Run(new Action(() =>
                        {
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBoxTrans.Show(smsg, trans("操作成功"), MessageBoxButton.OK, MessageBoxImage.Information);
                                this.Close();
                            }));
                        }));
                    }));
                }
            }
        }
    }
}
