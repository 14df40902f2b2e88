/*
 * Shows a loading indicator made of a rotating storyboard and a text that counts simulated
 * progress up to a percentage. StartCounter starts a 30 ms System.Timers.Timer. Its handler runs
 * off the UI thread, advances _millsec_done and writes the formatted percent through the
 * Dispatcher. FinishCounter sets _is_end, which makes the handler speed up to 100%, then pause the
 * rotation and play the disappear storyboard. CounterGo is the shared stop flag: StopAni and
 * PauseAni clear it and the timer disposes itself on its next tick, so the counter is restarted
 * with StartCounter, never resumed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PhotoApp;

namespace Tool.Ani
{
    /// <summary>
    /// UC_Loading5.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Loading5 : Border, ILoading
    {
        private Storyboard sb_dispear;
        private Storyboard sb_main;
        private bool is_pause;
        private int sleep_step = 100;
        private int _millsec_all;
        private double _millsec_done;
        private bool _is_end;
        private double sec_to_end = 0.1f;
        private double _sleep_scale = 1.0;
        private bool _is_slow_mode;
        private LoadingPInfo curr_loadingInfo = null;
        private double tail_pct_for_wait = 0.02f;
        private double slow_times = 0.0001;
        private string slow_times_text_fmt = "0.00%";
        /// <summary>
        /// With intProgress the percent shows as a whole number ("0%") instead of two decimals, and
        /// the text viewbox is resized.
        /// </summary>
        public UC_Loading5(bool intProgress = false)
        {
            InitializeComponent();
            if (intProgress)
            {
                slow_times_text_fmt = "0%";
                vbText.Height = 65;
                tail_pct_for_wait = 0.2f;
                slow_times = 0.01;
            }
        }

        public bool AnimationGo { get; set; }
        private bool _CounterGo = false;

        public bool CounterGo
        {
            get { return this._CounterGo; }
            set { _CounterGo = value; }
        }

        /// <summary>
        /// 结束计数显示
        /// </summary>
        public void FinishCounter()
        {
            this._is_end = true;
            // The running tick handler watches _is_end. _sleep_scale works out to about the
            // remaining ms divided by 100, so 14000 ms left gives about 140.
            double loop_time = sec_to_end * 1000 / sleep_step;
            double scl = (_millsec_all - _millsec_done) / loop_time;
            _sleep_scale = scl / sleep_step;
        }

        CancellationTokenSource cts;
        CancellationToken token = default;

        System.Timers.Timer timer_text = null;

        /// <summary>
        /// 开始计数显示
        /// </summary>
        /// <param name="p"></param>
        public void StartCounter(object p)
        {
            // p is expected to be a LoadingPInfo; the cast yields null for any other type.
            LoadingPInfo lp = p as LoadingPInfo;
            _is_end = false;
            this.curr_loadingInfo = lp;
            // The duration is LoadSec minus one second, never below five: LoadSec 20 gives 19000
            // ms and LoadSec 3 gives 5000 ms.
            var sec = Math.Max(5, lp.LoadSec - 1);
            this.Dispatcher.Invoke(() =>
            {
                if (!this.curr_loadingInfo.UseNumberProgress)
                {
                    tb_text.Text = this.curr_loadingInfo.TextMsg;
                }
            });

            _sleep_scale = 1.0;
            this._millsec_all = sec * 1000;
            _millsec_done = 0;

            // Any previous timer is torn down so that two handlers never advance the same progress
            // fields.
            if (timer_text != null)
            {
                timer_text.Stop();
                timer_text.Close();
                timer_text.Dispose();
                timer_text = null;
            }

            int tick_ms = 30;
            timer_text = new System.Timers.Timer(tick_ms);
            timer_text.AutoReset = true;
            // doneScl is the per-tick progress multiplier. A value of 1 means normal speed and
            // also marks that the finishing speed-up has not been computed yet.
            double doneScl = 1;
            timer_text.Elapsed += (a, b) =>
            {
                // The handler runs on a thread-pool thread. Once StopAni or PauseAni clears
                // CounterGo, the timer disposes itself here.
                if (!CounterGo)
                {
                    var elapsed_timer = a as System.Timers.Timer;
                    elapsed_timer.Stop();
                    elapsed_timer.Close();
                    elapsed_timer.Dispose();
                    return;
                }

                double pct = Math.Min(1, _millsec_done / _millsec_all);
                var pct_str = pct.ToString(slow_times_text_fmt);
                // Before finishing, a value that rounds to 100 is not written, so the text stays
                // just below it. With "0.00%", 0.99996 formats as "100.00%" and is skipped.
                if (_is_end || !pct_str.StartsWith("100"))
                {
                    if (this.curr_loadingInfo.UseNumberProgress)
                    {
                        tb_text.Dispatcher.Invoke(() => { tb_text.Text = pct_str; });
                    }
                }

                if (pct < 1 && _is_end && doneScl == 1)
                {
                    int ms_end = 300;
                    // Spreads the remaining time over ten ticks (300 / 30 in integer math). With
                    // 19000 ms total and 5000 done, doneScl = 14000 / 10 / 30 ≈ 46.7, so each tick
                    // adds 1400 ms.
                    doneScl = (_millsec_all - this._millsec_done) / (ms_end / tick_ms) / tick_ms;
                }

                if (pct >= 1 && _is_end)
                {
                    tb_text.Dispatcher.Invoke(() => { tb_text.Text = 1.ToString(slow_times_text_fmt); });
                    // After showing 100% for 200 ms, the rotation is paused on the UI thread and
                    // the disappear storyboard plays. Setting is_pause makes a later StartAni
                    // resume the rotation rather than restart it.
                    Task.Run(async () =>
                    {
                        await Task.Delay(200);
                        this.Dispatcher.Invoke(() =>
                        {
                            this.sb_main.Pause();
                            is_pause = true;
                            if (sb_dispear == null)
                            {
                                sb_dispear = this.FindResource("sb_dispear") as Storyboard;
                            }

                            sb_dispear.Stop();
                            sb_dispear.Begin();
                        });
                    });

                    System.Timers.Timer elapsed_timer = a as System.Timers.Timer;
                    elapsed_timer.Stop();
                    elapsed_timer.Close();
                    elapsed_timer.Dispose();
                    return;
                }


                // Each tick adds tick_ms * doneScl ms of simulated progress, which is 30 ms per tick
                // until the finish speed-up is set.
                Thread.Sleep(tick_ms);
                this._millsec_done += tick_ms * doneScl;
            };
            // This must be set before Start, or the first tick would see false and dispose the
            // timer.
            this.CounterGo = true;
            timer_text.Start();
        }

        /// <summary>
        /// 开始动画
        /// </summary>
        public void StartAni()
        {
            if (sb_main == null)
            {
                sb_main = this.FindResource("sb_rotate") as Storyboard;
            }

            if (sb_dispear == null)
            {
                sb_dispear = this.FindResource("sb_dispear") as Storyboard;
            }

            sb_dispear.Stop();
            // After a pause, including the one at the end of the counter, rotation continues from
            // where it stopped.
            if (is_pause)
            {
                sb_main.Resume();
                AnimationGo = true;
                return;
            }

            sb_main.Stop();
            sb_main.Begin();
            AnimationGo = true;
        }

        /// <summary>
        /// 停止动画
        /// </summary>
        public void StopAni()
        {
            // There is nothing to stop if StartAni or ResumeAni never loaded the storyboard.
            if (sb_main == null)
            {
                return;
            }

            sb_main.Stop();
            sb_dispear?.Stop();
            is_pause = false;
            CounterGo = false;
            this.AnimationGo = false;
        }

        /// <summary>
        /// 暂停动画
        /// </summary>
        public void PauseAni()
        {
            if (sb_main == null)
            {
                return;
            }

            sb_main.Pause();
            sb_dispear?.Stop();
            is_pause = true;
            // Clearing CounterGo ends the counter timer, and ResumeAni does not restart it.
            CounterGo = false;
            this.AnimationGo = false;
        }

        /// <summary>
        /// 恢复动画
        /// </summary>
        public void ResumeAni()
        {
            sb_dispear?.Stop();
            if (sb_main == null)
            {
                // On first use the rotation is loaded and begun instead of resumed.
                sb_main = this.FindResource("sb_rotate") as Storyboard;
                sb_main.Begin();
                this.AnimationGo = true;
                return;
            }

            sb_main.Resume();
            this.AnimationGo = true;
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.FinishCounter();
        }

        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            this.StartAni();
            // Starts a 19-second numeric progress run; Button_Click finishes it early.
            this.StartCounter(new LoadingPInfo() { LoadSec = 20, TextMsg = "处理中", UseNumberProgress = true });
        }
    }
}
