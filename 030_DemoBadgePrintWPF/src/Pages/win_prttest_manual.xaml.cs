/*
 * Runs one print job for a chosen image file once the window loads, and shows its progress in a
 * log text box. Do_Print checks the file, subscribes to the printer client's task-status event,
 * then sends the file on a worker thread and stores the returned print info.
 * Instance_OnTaskStatusChanged matches an incoming success status to that stored order id, sets
 * printSuccess and closes the window after a one-second delay. A separate five-second check warns
 * and closes if printSuccess is still false, and OnClosing removes the handler.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using static System.UiTransExt;
using Demo.BadgePrint.WPF.Tool;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// win_prttest_manual.xaml 的交互逻辑
    /// </summary>
    public partial class Win_PrtTest_Manual : Window
    {
        /// <summary>
        /// Path of the image to print, set once by the constructor and read by Do_Print.
        /// </summary>
        string img_fastslt_imgrst = "";
        /// <summary>
        /// Stays null until a send succeeds, so status events that arrive earlier never match.
        /// </summary>
        PrintInfo prtInfo_fast_slt = null;

        /// <summary>
        /// 打印是否完成
        /// </summary>
        bool printSuccess = false;

        public Win_PrtTest_Manual(string p_img_fastslt_imgrst)
        {
            this.img_fastslt_imgrst = p_img_fastslt_imgrst;

            InitializeComponent();
            trans(this);

            // Printing waits for Loaded because Do_Print writes into the log text box.
            this.Loaded += UC_PrtTest_Loaded;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Removing the handler stops a closed window from receiving later events from the
            // shared manager instance.
            PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
            base.OnClosing(e);
        }

        private void UC_PrtTest_Loaded(object sender, RoutedEventArgs e)
        {
            Do_Print();
        }

        /// <summary>
        /// 开始打印
        /// </summary>
        void Do_Print()
        {
            try
            {
                var imgfile = img_fastslt_imgrst;
                if (string.IsNullOrWhiteSpace(imgfile))
                {
                    MessageBoxTrans.Show(trans("请先选择需要打印的人物图像！"));
                    return;
                }
                if (!File.Exists(imgfile))
                {
                    MessageBoxTrans.Show(trans_fmt("已选择的人物图像不存在：{0}", imgfile));
                    return;
                }
                tb_log_prtfast_slt.Text = string.Empty;
                //订阅打印任务状态反馈
                PrinterClientManager.Instance.OnTaskStatusChanged -= Instance_OnTaskStatusChanged;
                // Removing the handler first keeps a single subscription if Do_Print runs again.
                PrinterClientManager.Instance.OnTaskStatusChanged += Instance_OnTaskStatusChanged;
                // The catch below covers only the checks and the subscription; the work in this
                // task runs after Do_Print has returned.
                System.Threading.Tasks.Task.Run(new Action(async () =>
               {
                   var prtInfo = await Prt_Common_Manual.SendPrintFileToDeviceAsync(imgfile, (msg) =>
                   {
                       LogToUI(tb_log_prtfast_slt, msg);
                   });
                   // A null result and one with SendCommandOk false both count as a failed send,
                   // and no timeout check is started.
                   if (prtInfo == null || !prtInfo.SendCommandOk)
                   {
                       MessageBoxTrans.Show(trans("发送到设备失败!"));
                       return;
                   }
                   LogToUI(tb_log_prtfast_slt, trans("发送命令成功！正在等待打印机反馈.."));
                   // Stored before the timer starts so that a status arriving during the wait can
                   // be matched by order id.
                   prtInfo_fast_slt = prtInfo;
                   //5秒后判断是否完成打印任务
                   System.Threading.Tasks.Task.Run(new Action(() =>
                   {
                       // After 5000 ms without a matching success status, the window shows a
                       // warning and closes.
                       Thread.Sleep(5000);
                       if (!printSuccess)
                       {
                           this.Dispatcher.Invoke(new Action(() =>
                           {
                               MessageBoxTrans.Show(trans("未收到打印机反馈，打印任务可能创建失败！"));
                               this.Close();
                           }));
                       }

                   }));
               }));
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                LogToUI(tb_log_prtfast_slt, $"\r\n{trans_fmt("=== 按钮点击异常: {0} ===", ex.Message)}\r\n");
            }
        }

        /// <summary>
        /// 输出可视化界面日志
        /// </summary>
        private void LogToUI(TextBox tb, string msg)
        {
            // Invoke runs on the UI thread, so worker threads can log here; each line gets a time
            // prefix such as 14:03:07.215.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    var trmsg = trans(msg ?? string.Empty);
                    tb.AppendText($"{DateTime.Now:HH:mm:ss.fff} {trmsg}\r\n");
                    tb.ScrollToEnd();
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                }
            });
        }

        /// <summary>
        /// 当收到打印机客户端程序反馈的任务状态时
        /// </summary>
        private void Instance_OnTaskStatusChanged(object sender, PrintTaskStatusCallback e)
        {
            // Only event code "01" is treated as success, and any other event is ignored.
            bool isPrintOk = (e.@event == "01");
            if (isPrintOk)
            {
                // A match needs stored print info, a non-blank order id, and equal order ids.
                bool bfit = prtInfo_fast_slt != null && e != null
                       && (!string.IsNullOrWhiteSpace(e.order_id)) && (prtInfo_fast_slt.OrderId == e.order_id);
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    // With a debugger attached, every "01" status is accepted whatever its order
                    // id.
                    bfit = true;
                }
                if (bfit)
                {
                    printSuccess = true;
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        var msg = trans_fmt("收到了打印机的反馈：打印任务已创建成功！\r\n任务编号：{0}\r\n订单编号：{1}", e.task_id, prtInfo_fast_slt?.OrderId);
                        LogToUI(tb_log_prtfast_slt, msg);
                        //延迟1秒关闭窗口
                        System.Threading.Tasks.Task.Run(new Action(() =>
                        {
                            // The one-second pause leaves the success line visible in the log
                            // before the message box appears and the window closes.
                            Thread.Sleep(1000);
                            this.Dispatcher.Invoke(new Action(() =>
                            {
                                MessageBoxTrans.Show(msg, trans("操作成功"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                                this.Close();
                            }));
                        }));

                    }));
                }
            }
        }
    }
}
