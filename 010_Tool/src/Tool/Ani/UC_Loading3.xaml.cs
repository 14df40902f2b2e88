/*
 * Border loading indicator that spins the "sb_rotate" storyboard and runs a simulated progress
 * counter on a background task. StartCounter spreads 80% of LoadSec over ticks of about 100 ms and
 * can write the percentage into tb_text through the dispatcher. Near the end the counter slows to
 * a crawl and waits until FinishCounter speeds it to 100%. On reaching 100% the loop pauses the
 * rotation and plays "sb_dispear". FinishCounter and the stop and pause methods change fields that
 * the running loop reads on its next pass, so they take effect without restarting it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
namespace Tool.Ani
{
    /// <summary>
    /// UC_Loading3.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Loading3 : Border,PhotoApp.ILoading
    {
        public UC_Loading3()
        {
            InitializeComponent();
        }
        Storyboard sb_dispear;
        Storyboard sb_main;
        bool is_pause = false;
        public bool AnimationGo { get; set; }

        private int _millsec_all = 0;
        private double _millsec_done = 0;
        private bool _is_end = false;
        private bool _is_slow_mode = false;
        LoadingPInfo curr_loadingInfo;
        bool _CounterGo = false;
        int sleep_step = 100;



        /// <summary>
        /// Roughly how many seconds FinishCounter allows for the remaining progress.
        /// </summary>
        double sec_to_end = 0.5;
        /// <summary>
        /// 结尾保留部分
        /// </summary>
        double tail_pct_for_wait = 0.02f;
        /// <summary>
        /// 结尾等待部分，用0.xxxx%百分比
        /// </summary>
        double slow_times = 0.0001d;
        /// <summary>
        /// 结尾显示百分比格式
        /// </summary>
        string slow_times_text_fmt = "0.00%";
        private double _sleep_scale = 1;

        public bool CounterGo { get => _CounterGo; set => _CounterGo = value; }

        /// <summary>
        /// 提前结束
        /// </summary>
        public void FinishCounter()
        {
            // Setting _is_end also turns off the slow tail zone in the counter loop.
            _is_end = true;            
            // Rescales each tick so the remainder is covered in sec_to_end: 500 ms / 100 ms gives
            // 5 ticks, and with 8000 ms total and 7900 done each tick adds 100/5 = 20 ms, so
            // _sleep_scale becomes 0.2.
            double sleep_count = (sec_to_end * 1000) / sleep_step;
            var leftTime = (_millsec_all - _millsec_done) / sleep_count;
            _sleep_scale = leftTime / sleep_step;

        }
        /// <summary>
        /// 开始计时
        /// </summary>
        /// <param name="pinfo"></param>
        public void StartCounter(LoadingPInfo pinfo)
        {
            _is_end = false;
            curr_loadingInfo = pinfo;
            // Only 80% of LoadSec is simulated, truncated to whole seconds: LoadSec 10 gives 8000
            // ms, and LoadSec 1 gives 0, which the loop treats as already complete.
            var loadsec = (int)(pinfo.LoadSec * 0.8);
            // tb_text belongs to the UI thread, so it is set through the dispatcher; in number
            // mode the loop overwrites it instead.
            Dispatcher.Invoke(() =>
            {
                if (!curr_loadingInfo.UseNumberProgress)
                {
                    tb_text.Text = curr_loadingInfo.TextMsg;

                }
            });
          
                _sleep_scale = 1;
                _millsec_all = loadsec * 1000;
                _millsec_done = 0;
                Task.Run(async () =>
                {
                    DateTime dt_curr = DateTime.Now;
                    CounterGo = true;
                    while (CounterGo)
                    {
                        // This is checked before any division by _millsec_all, so a total of zero
                        // ends the loop at once.
                        double pctcurr = _millsec_all > 0 ? Math.Min(1, (_millsec_done / _millsec_all)) : 1;
                        if (curr_loadingInfo.UseNumberProgress)
                        {
                            tb_text.Dispatcher.Invoke(() =>
                            {
                                // The format multiplies by 100, so 0.98 shows as "98.00%".
                                tb_text.Text = pctcurr.ToString(slow_times_text_fmt);
                            });
                        }
                        if (pctcurr >= 1)
                        {

                            await Task.Run(async () =>
                            {
                                // The rotation is paused rather than stopped and is_pause is set,
                                // so the next StartAni resumes it instead of restarting it.
                                this.Dispatcher.Invoke(() =>
                                {
                                    sb_main.Pause();
                                    is_pause = true;
                                    sb_dispear.Stop();
                                    sb_dispear.Begin();

                                });

                            });
                            break;
                        }
                        // Random.Next excludes its upper bound, so each tick sleeps 100 to 119 ms.
                        var rantime = new Random(DateTime.Now.Millisecond).Next(sleep_step, sleep_step + 20);
                        double currSleepTime = (rantime * _sleep_scale);
                        // Tail zone: unless FinishCounter has been called, once a tick would leave
                        // 2% or less of the total (160 ms of 8000), the loop switches to slow
                        // mode.
                        var lastWait = (!_is_end) &&
                                        (((_millsec_all - _millsec_done - currSleepTime) / _millsec_all) <= tail_pct_for_wait);
                        // Reachable only after FinishCounter, since otherwise an overshooting tick
                        // always falls in the tail zone; progress is clamped to exactly the total
                        // so the next pass reaches 100%.
                        if (((currSleepTime) + _millsec_done) > _millsec_all && !lastWait)
                        {
                            currSleepTime = _millsec_all - _millsec_done;
                            System.Threading.Thread.Sleep(rantime);
                            _millsec_done += currSleepTime;
                            continue;
                        }
                        else if (lastWait)
                        {
                            // Slow mode adds 0.01% of the total per second (0.8 ms of 8000). When
                            // that would reach 100% nothing is added, so progress holds just below
                            // it until FinishCounter.
                            double increment = _millsec_done + (_millsec_all * slow_times);
                            if (!((increment) >= _millsec_all && !_is_end))
                            {
                                _millsec_done = increment;
                                System.Threading.Thread.Sleep(1000);
                                continue;
                            }
                        }
                        else
                        {
                            // Normal tick: progress advances by the sleep time times _sleep_scale,
                            // which stays 1 until FinishCounter changes it.
                            System.Threading.Thread.Sleep(rantime);
                            _millsec_done += (rantime * _sleep_scale);
                            continue;
                        }


                    }
                    CounterGo = false;
                });
            


        }

        //开始动画
        public void StartAni()
        {
            if (sb_main == null)
            {
                sb_main = FindResource("sb_rotate") as Storyboard;
            }
            if (sb_dispear == null)
            {
                sb_dispear = FindResource("sb_dispear") as Storyboard;

            }


            // After a pause, or after the counter finished, the rotation continues from where it
            // stopped; otherwise it restarts. In both cases a running fade is stopped first.
            if (is_pause)
            {
                sb_dispear.Stop();
                sb_main.Resume();
                AnimationGo = true;
            }

            else
            {
                sb_dispear.Stop();
                sb_main.Stop();
                sb_main.Begin();
                AnimationGo = true;
            }
        }
        public void StopAni()
        {
            // Before the rotation storyboard has been looked up, the flags are left unchanged.
            if (sb_main == null)
            {
                return;
            }
            sb_main.Stop();
            if (sb_dispear != null)
            {
                sb_dispear.Stop();
            }
            is_pause = false;
            CounterGo = false;
            AnimationGo = false;
        }
        public void PauseAni()
        {

            if (sb_main == null)
            {
                return;
            }
            sb_main.Pause();
            if (sb_dispear != null)
            {
                sb_dispear.Stop();
            }
            is_pause = true;
            CounterGo = false;
            AnimationGo = false;
        }
        public void ResumeAni()
        {
            if (sb_dispear != null)
            {
                sb_dispear.Stop();
            }
            if (sb_main == null)
            {
                sb_main = FindResource("sb_rotate") as Storyboard;
                sb_main.Begin();
                AnimationGo = true;
            }
            else
            {
                sb_main.Resume();
                AnimationGo = true;
            }
        }

        public void StartCounter(object obj)
        {
            // Interface entry point; the argument is cast with as, so it is expected to be a
            // LoadingPInfo.
            StartCounter(obj as LoadingPInfo);
        }
    }
    /// <summary>
    /// Settings for one counter run: the nominal duration in seconds, whether tb_text shows the
    /// percentage, and the message shown otherwise.
    /// </summary>
    public class LoadingPInfo
    {
        public int LoadSec { get; set; }
        public bool UseNumberProgress { get; set; }
        public string TextMsg { get; set; }
    }
}
