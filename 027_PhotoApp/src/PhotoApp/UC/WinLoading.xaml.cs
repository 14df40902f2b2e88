/*
 * Shows a topmost loading window centred on the screen that contains a given point, and animates a
 * progress bar toward percentages received over the named pipe "pipe-pepe-tip-loading". Once the
 * window is loaded, it starts the pipe listener, whose handler stores each parsed value in
 * pct_done_task. It also starts a worker loop that every 30 ms moves pct_done_all toward that
 * value and publishes the bar width and percent text through PropertyChanged. A separate heartbeat
 * task ends the process when no process named PhotoApp has been seen for over three seconds, and
 * closing the window also ends the process.
 */
using System;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

namespace PhotoApp.UC
{
    /// <summary>
    /// WinLoading.xaml 的交互逻辑
    /// </summary>
    public partial class WinLoading : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Per-tick increment used once the displayed progress has caught up with the reported one;
        /// speed_going holds the increment chosen on the latest tick.
        /// </summary>
        double speed_slow = 0.0001;
        double speed_going = 0.0001;

        int valid_wd_min = 15;
        int valid_wd_max = 452;

        /// <summary>
        /// Latest fraction reported through the pipe; a value of 1 or more makes the bar run to the
        /// end.
        /// </summary>
        private double pct_done_task;
        msg.tool.PipeMessageService _messageService;
        private double pct_done_all;
        private int valid_wd_all;

        public WinLoading(System.Drawing.Point pointLoc)
        {
            InitializeComponent();

            this.DataContext = this;
            ShowInTaskbar = false;
            Topmost = true;

            WindowStartupLocation = System.Windows.WindowStartupLocation.Manual;
            this.Loaded += WinLoading_Loaded;

            var screen = Screen.FromPoint(pointLoc);
            Top = screen.Bounds.Y + screen.Bounds.Height / 2 - this.Height / 2d - 80;
            Left = screen.Bounds.X + screen.Bounds.Width / 2 - this.Width / 2d;


            var bmp_tmp = new System.Drawing.Bitmap(1, 1);
            // The bitmap's resolution gives the system DPI, and dividing by DPI/96 turns the
            // device-pixel position into WPF units; at 144 DPI, Left is divided by 1.5.
            Left /= (bmp_tmp.HorizontalResolution / 96.0);
            Top /= (bmp_tmp.VerticalResolution / 96.0);
            bmp_tmp.Dispose();

            Task.Run(new Action(check_heatbeat));
        }

        private void check_heatbeat()
        {
            try
            {
                var dtlast = DateTime.Now;
                // Each poll that finds a PhotoApp process resets the clock, so with 1.1 s sleeps,
                // three misses in a row (3.3 s) end the loop and the process.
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
            this.Hide();
            base.OnClosing(e);
            // Exit ends the whole process, so closing this window ends the application.
            Environment.Exit(0);
        }

        private void WinLoading_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //初始化进度条
                valid_wd_all = 438;

                _messageService = new msg.tool.PipeMessageService("pipe-pepe-tip-loading");
                _messageService.MessageReceived += OnMessageReceived;
                _messageService.StartListening();

                //进度条加载控制
                Task.Run(new Action(start_video_timer));
            }
            catch (Exception)
            {
            }
        }

        private void OnMessageReceived(string message)
        {
            this.Dispatcher.Invoke(new Action(
                () =>
                {
                    try
                    {
                        // Parsed with the current culture's number format; text that is not a
                        // number is dropped by the empty catch.
                        this.OnPctChange(double.Parse(message));
                    }
                    catch (Exception)
                    {
                    }
                }));
        }

        private void OnPctChange(double pct)
        {
            this.pct_done_task = pct;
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
            get { return this._done_wd_curr; }
            set { this._done_wd_curr = value; this.cc("done_wd_curr"); }
        }

        private string _done_wd_curr_text;

        public string done_wd_curr_text
        {
            get { return this._done_wd_curr_text; }
            set { this._done_wd_curr_text = value; this.cc("done_wd_curr_text"); }
        }

        private void start_video_timer()
        {
            int intervalms = 30;
            // Number of 30 ms ticks in half a second (about 16.7); dividing the gap by it closes
            // about 6% of the remaining distance per tick.
            var vccount = 500 * 1.0 / intervalms;

            while (this.pct_done_all < 1)
            {
                // When caught up, the bar creeps by speed_slow; once a final value is reported,
                // each tick halves the gap; otherwise it eases in, so shown 0.2 and reported 0.5
                // give a step of 0.3 / 16.7 = 0.018.
                if (this.pct_done_all >= this.pct_done_task)
                {
                    this.speed_going = this.speed_slow;
                }
                else if (this.pct_done_task >= 1)//有最后结果了，快快跑
                {
                    this.speed_going = (this.pct_done_task - this.pct_done_all) / 2;
                }
                else
                {
                    this.speed_going = (this.pct_done_task - this.pct_done_all) / vccount;
                }

                // Clamping to 1 lets the loop end even when the reported value exceeds 1.
                this.pct_done_all = Math.Min(1, this.pct_done_all + this.speed_going);

                // At 50% the width is 15 + 438 * 0.5 = 234, and the text reads "50.00 %".
                this.done_wd_curr = this.valid_wd_min + this.valid_wd_all * this.pct_done_all;
                this.done_wd_curr_text = Math.Round(this.pct_done_all * 100, 2).ToString("0.00") + " %";

                System.Threading.Thread.Sleep(intervalms);
            }
        }
    }
}
