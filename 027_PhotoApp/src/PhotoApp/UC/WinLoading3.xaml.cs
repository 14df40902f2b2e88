/*
 * Shows a draggable, topmost progress window centred on the monitor that contains a given point
 * and scaled for that monitor. It animates toward percentages received over the pipe
 * "pipe-pepe-tip-loading" and also shows text, error or download-status messages. On load it reads
 * the bar width, then starts the pipe listener and a 30 ms worker loop that eases pct_done_all
 * toward the reported pct_done_task and publishes width and percent text through PropertyChanged.
 * Pipe messages prefixed "msgdetail:" or "changelan:" carry JSON TipMsgDetail values that switch
 * the detail panel or the language, and other messages are read as the reported fraction. Reaching
 * 100% plays the sb_close storyboard and ends the process two seconds after it completes, and a
 * heartbeat task also ends it once no PhotoApp process has been seen for over three seconds.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using msg.tool;

namespace PhotoApp.UC
{
    /// <summary>
    /// WinLoading3.xaml 的交互逻辑
    /// </summary>
    public partial class WinLoading3 : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Latest fraction reported through the pipe; the animation loop only reads it.
        /// </summary>
        private double pct_done_task;

        /// <summary>
        /// Used to open the text of a clicked TextBlock with the shell's default handler.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern bool ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Per-tick creep once the bar has caught up, small enough that the bar in effect waits for
        /// the next report.
        /// </summary>
        private double speed_slow = 0.00000001;

        private double speed_going = 0.0001;

        /// <summary>
        /// Smallest drawn bar width, so the bar stays visible at 0%.
        /// </summary>
        private int valid_wd_min = 10;

        private int valid_wd_max = 719;

        private msg.tool.PipeMessageService _messageService;

        private double pct_done_all;

        /// <summary>
        /// Full bar width read from bd_pro_bg after layout; it stays zero until WinLoading_Loaded
        /// sets it.
        /// </summary>
        private int valid_wd_all;

        /// <summary>
        /// Language applied at the last translation pass; because it starts empty, the first
        /// set_msg_detail call re-translates unless LoadDefaultLan also returns an empty string.
        /// </summary>
        private string lanLast = "";

        public WinLoading3(System.Drawing.Point pointLoc)
        {
            InitializeComponent();

            //手动刷新文字翻译
            System.DalmeroLang.trans(bdroot);
            System.DalmeroLang.trans(tb_nice);

            //隐藏错误消息
            cvmsgdetail.Visibility = Visibility.Hidden;

            // The four detail panels are shown one at a time by set_msg_detail.
            tb_msg_detail1.Visibility = Visibility.Hidden;
            tb_msg_detail2.Visibility = Visibility.Hidden;
            tb_msg_detail3.Visibility = Visibility.Hidden;
            tb_msg_detail4.Visibility = Visibility.Hidden;

            this.DataContext = this;
            ShowInTaskbar = false;
            Topmost = true;

            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;

            this.Loaded += WinLoading_Loaded;

            var screen = Screen.FromPoint(pointLoc);

            // Screen bounds are in device pixels, while Top and Left are in 96-DPI units. At 144
            // DPI, dpi_scale = 0.667 and a 1920-wide screen becomes 1280.
            var rect = CvtByDpi(screen.Bounds);
            Top = rect.Y + rect.Height / 2 - this.Height / 2d;
            Left = rect.X + rect.Width / 2 - this.Width / 2d;

            // Inverse of the monitor's scaling value, so a value of 1.5 gives 0.667, applied to
            // the stf transform on both axes.
            var layout_scale = 1d / ScreenScalingHelper.GetMonitorScaling(screen.DeviceName);
            stf.ScaleX = layout_scale;
            stf.ScaleY = layout_scale;

            Task.Run(new Action(check_heatbeat));

            // The detail canvas was hidden above, so this toggle makes it visible before the first
            // message is set.
            TextBlock_MouseLeftButtonDown(null, null);
            set_msg_detail(new TipMsgDetail() { Msg = "正在处理中.." });
        }

        private void check_heatbeat()
        {
            try
            {
                var dtlast = DateTime.Now;
                // Each poll that finds a PhotoApp process resets the clock, so with 1.1 s sleeps,
                // three misses in a row end the loop and the process.
                while ((DateTime.Now - dtlast).TotalMilliseconds <= 3000)
                {
                    System.Threading.Thread.Sleep(1100);
                    var photoapp_procs = System.Diagnostics.Process.GetProcessesByName("PhotoApp");
                    if (photoapp_procs.Length > 0)
                    {
                        dtlast = DateTime.Now;
                    }
                }

                Environment.Exit(0);
            }
            catch (Exception)
            {
            }
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            Hide();
            base.OnClosing(e);
            // Closing ends the whole process, which Sb_Completed relies on after the close
            // animation.
            Environment.Exit(0);
        }

        private void WinLoading_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Task.Run(new Action(
                    () =>
                    {
                        // The 200 ms wait gives layout time to run so ActualWidth is no longer
                        // zero, and ActualWidth has to be read on the UI thread.
                        System.Threading.Thread.Sleep(200);

                        this.Dispatcher.Invoke(new Action(
                            () =>
                            {
                                valid_wd_all = (int)(bd_pro_bg.ActualWidth);
                            }));

                        // The listener starts only after the width is known, and the animation
                        // loop starts after the listener, so the first width computed already uses
                        // the real bar width.
                        _messageService = new msg.tool.PipeMessageService("pipe-pepe-tip-loading");
                        _messageService.MessageReceived += OnMessageReceived;
                        _messageService.StartListening();

                        Task.Run(new Action(start_video_timer));
                    }
                    ));
            }
            catch (Exception)
            {
            }
        }

        private void OnMessageReceived(string message)
        {
            // Empty messages are ignored before any work is queued on the UI thread.
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            this.Dispatcher.Invoke(new Action(
                () =>
                {
                    try
                    {
                        // The prefix is stripped and the rest is deserialized as JSON; any parse
                        // or handler failure is swallowed by the catch below.
                        if (message.StartsWith("msgdetail:"))
                        {
                            var d = JsonConvert.DeserializeObject<TipMsgDetail>(message.Replace("msgdetail:", string.Empty));
                            set_msg_detail(d);
                        }

                        if (message.StartsWith("changelan:"))
                        {
                            var d = JsonConvert.DeserializeObject<TipMsgDetail>(message.Replace("changelan:", string.Empty));
                            change_lan(d);
                        }
                        else
                        {
                            // Plain messages are read as the reported fraction, parsed with the
                            // current culture's number format.
                            this.OnPctChange(double.Parse(message));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }));
        }

        private void OnPctChange(double pct)
        {
            pct_done_task = pct;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void cc(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private double _done_wd_curr;

        public double done_wd_curr
        {
            get { return _done_wd_curr; }
            set { _done_wd_curr = value; cc("done_wd_curr"); }
        }

        private string _done_wd_curr_text;

        public string done_wd_curr_text
        {
            get { return _done_wd_curr_text; }
            set { _done_wd_curr_text = value; cc("done_wd_curr_text"); }
        }

        private void start_video_timer()
        {
            int intervalms = 30;
            // Number of 30 ms ticks in half a second (about 16.7); dividing the gap by it closes
            // about 6% of the remaining distance per tick.
            var vccount = 500 * 1.0 / intervalms;

            while (true)
            {
                // When caught up, the bar creeps by speed_slow; once a final value is reported,
                // each tick halves the gap; otherwise it eases in, so shown 0.2 and reported 0.5
                // give a step of 0.3 / 16.7 = 0.018.
                if (pct_done_all >= pct_done_task)
                {
                    speed_going = speed_slow;
                }
                else if (pct_done_task >= 1)//有最后结果了，快快跑
                {
                    speed_going = (pct_done_task - pct_done_all) / 2;
                }
                else
                {
                    speed_going = (pct_done_task - pct_done_all) / vccount;
                }

                // Clamping to 1 lets the exit check below fire even when the reported value
                // exceeds 1.
                pct_done_all = Math.Min(1, pct_done_all + speed_going);

                // Max keeps the width at least 10: with a 700-wide bar, 1% gives 7 and is drawn as
                // 10, while 50% gives 350.
                done_wd_curr = Math.Max(valid_wd_min, valid_wd_all * pct_done_all);
                done_wd_curr_text = Math.Round(pct_done_all * 100, 2).ToString("0.00") + " %";

                // The storyboard is started through the dispatcher because this loop runs on a
                // worker thread, and the loop then ends.
                if (pct_done_all >= 1)
                {
                    Task.Run(new Action(
                        () =>
                        {
                            this.Dispatcher.Invoke(new Action(
                                () =>
                                {
                                    Storyboard sb = this.FindResource("sb_close") as Storyboard;
                                    // Completed is attached before Begin so the handler is in
                                    // place when the animation ends.
                                    sb.Completed += Sb_Completed;
                                    sb.Begin();
                                }));
                        }
                        ));
                    break;
                }
                System.Threading.Thread.Sleep(intervalms);
            }
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            Task.Run(new Action(
                () =>
                {
                    // Holds the finished window for two seconds, then closes it on the UI thread;
                    // Close runs OnClosing, which hides the window and ends the process.
                    System.Threading.Thread.Sleep(2000);

                    this.Dispatcher.Invoke(new Action(
                   () =>
                   {
                       this.Close();
                   }));

                    Environment.Exit(0);
                }
                ));
        }

        private static Bitmap mapDpi;

        public static Rectangle CvtByDpi(Rectangle rect)
        {
            // The 1x1 bitmap is created once and kept, and its resolution gives the system DPI.
            if (mapDpi == null)
            {
                mapDpi = new Bitmap(1, 1);
            }

            var dpiX = mapDpi.HorizontalResolution;

            // Only the horizontal DPI is used, for both axes, and each edge is rounded to whole
            // units.
            var dpi_scale = 96.0f / dpiX;
            return new Rectangle((int)Math.Round(rect.X * dpi_scale), (int)Math.Round(rect.Y * dpi_scale), (int)Math.Round(rect.Width * dpi_scale), (int)Math.Round(rect.Height * dpi_scale));
        }

        private void bdroot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by pressing on bdroot; DragMove must be called while
            // the left mouse button is down.
            this.DragMove();
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Toggles the detail canvas; it is also called from the constructor with null
            // arguments, which neither branch reads.
            if (cvmsgdetail.Visibility == Visibility.Visible)
            {
                cvmsgdetail.Visibility = Visibility.Hidden;
            }
            else
            {
                cvmsgdetail.Visibility = Visibility.Visible;
            }
            return;
        }

        /// <summary>
        /// 接受多语言设置消息
        /// </summary>
        /// <param name="d"></param>
        private void change_lan(TipMsgDetail d)
        {
            try
            {
                //直接通知
                var lan = d.Msg;

                // The language name travels in Msg, and any failure to switch is swallowed.
                System.DalmeroLang.ChangeLanguage(lan);
            }
            catch (Exception)
            {
            }
        }

        private void set_msg_detail(TipMsgDetail d)
        {
            //多语言刷新时要检测
            var curr_lan = System.DalmeroLang.LoadDefaultLan();
            // Re-translation runs only when the language read differs from the one last applied,
            // so repeated messages do not translate the tree again.
            if (lanLast != curr_lan)
            {
                lanLast = curr_lan;
                //多语言刷新
                System.DalmeroLang.reset_lan();
                System.DalmeroLang.trans(bdroot);
                System.DalmeroLang.trans(tb_nice);
            }

            //0-文本 1-下载
            if (d.MsgType == 0)
            {
                if (d.MsgResultType != 2)
                {
                    this.tb_msg_detail1.Visibility = Visibility.Hidden;
                    this.tb_msg_detail2.Visibility = Visibility.Hidden;
                    this.tb_msg_detail4.Visibility = Visibility.Hidden;
                    this.tb_msg_detail3.Visibility = Visibility.Visible;
                    msg_common_ok.Text = d.Msg;
                }
                else
                {
                    this.tb_msg_detail1.Visibility = Visibility.Hidden;
                    this.tb_msg_detail2.Visibility = Visibility.Hidden;
                    this.tb_msg_detail3.Visibility = Visibility.Hidden;
                    this.tb_msg_detail4.Visibility = Visibility.Visible;
                    msg_common_error.Text = d.Msg;
                }

                return;
            }

            //下载类消息
            if (d.MsgType == 1)
            {
                // Total seconds turned into readable text, so 125 becomes "2 分钟 5 秒" with the unit
                // words translated.
                var downloadAllUseTime = get_sec_use_des(d.DownloadSecAll);
                if (d.DownloadAllErrorCount > 0)
                {
                    this.tb_msg_detail1.Visibility = Visibility.Hidden;
                    this.tb_msg_detail4.Visibility = Visibility.Hidden;
                    this.tb_msg_detail3.Visibility = Visibility.Hidden;
                    this.tb_msg_detail2.Visibility = Visibility.Visible;
                    tb_down_url_2.Text = d.DownloadUrl;
                    tb_down_count_2.Text = System.DalmeroLang.trans_fmt("下载文件数 {0} / {1}", d.DownloadCountDone, d.DownloadCountAll);

                    if (!string.IsNullOrWhiteSpace(downloadAllUseTime))
                    {
                        tb_down_usetime_2.Text = System.DalmeroLang.trans_fmt("已用时 {0}", downloadAllUseTime) + " ";
                    }
                    else
                    {
                        tb_down_usetime_2.Text = "";
                    }

                    tb_down_error_2.Text = System.DalmeroLang.trans_fmt("下载失败 {0} 个文件，网络较差或文件错误", d.DownloadAllErrorCount);
                }
                else
                {
                    this.tb_msg_detail2.Visibility = Visibility.Hidden;
                    this.tb_msg_detail4.Visibility = Visibility.Hidden;
                    this.tb_msg_detail3.Visibility = Visibility.Hidden;
                    this.tb_msg_detail1.Visibility = Visibility.Visible;
                    tb_down_url_1.Text = d.DownloadUrl;
                    tb_down_count_1.Text = System.DalmeroLang.trans_fmt("下载文件数 {0} / {1}", d.DownloadCountDone, d.DownloadCountAll);

                    if (!string.IsNullOrWhiteSpace(downloadAllUseTime))
                    {
                        tb_down_usetime_1.Text = System.DalmeroLang.trans_fmt("已用时 {0}", downloadAllUseTime) + " ";
                    }
                    else
                    {
                        tb_down_usetime_1.Text = "";
                    }
                }
            }
        }

        private string get_sec_use_des(int downloadSecAll)
        {
            // Values under 60, including negative ones, are given in seconds only, and whole
            // minutes drop the seconds: 120 gives 2 minutes, and 125 gives 2 minutes 5 seconds.
            if (downloadSecAll < 60)
            {
                return downloadSecAll + " " + System.DalmeroLang.trans("秒");
            }

            var min = downloadSecAll / 60;
            var sec = downloadSecAll % 60;

            if (sec == 0)
            {
                return min + " " + System.DalmeroLang.trans("分钟");
            }

            return min + " " + System.DalmeroLang.trans("分钟") + " " + sec + " " + System.DalmeroLang.trans("秒");
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // The clicked TextBlock's own text is the target, so this handler suits blocks whose
            // text is a link or path.
            var url = (sender as System.Windows.Controls.TextBlock).Text;
            if (!string.IsNullOrEmpty(url))
            {
                try
                {
                    Task.Run(new Action(
                    () =>
                    {
                        // Runs on a worker so the UI thread does not wait for the shell, and show
                        // command 1 opens the target's window normally.
                        ShellExecute(IntPtr.Zero, "open", url, null, null, 1);
                    }
                    ));
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
