/*
 * Border loading indicator that shows simulated progress by fading in ten images, img_10 first and
 * img_1 last, using the same background counter scheme as UC_Loading3. StartCounter clears the
 * images and any running fade. The loop then updates the images and optional percentage text
 * through the dispatcher about every 100 ms, crawls near the end until FinishCounter, and plays
 * "sb_dispear" at 100%. StartAni and ResumeAni only set AnimationGo, while stop and pause stop the
 * fade and clear the flags.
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
    /// UC_Loading4.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Loading4 : Border,PhotoApp.ILoading
    {
        public UC_Loading4()
        {
            InitializeComponent();
        }
        
        public bool AnimationGo { get; set; }
        Storyboard sb_dispear ;
        bool is_pause = false;
        #region 计时器相关
        private int _millsec_all = 0;
        private double _millsec_done = 0;
        private bool _is_end = false;
        private bool _is_slow_mode = false;
        LoadingPInfo curr_loadingInfo;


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


        bool _CounterGo = false;
        int sleep_step = 100;
        double _sleep_scale = 1;

        public bool CounterGo { get => _CounterGo; set => _CounterGo = value; }
        #endregion
        /// <summary>
        /// 提前结束
        /// </summary>
        public void FinishCounter()
        {
            _is_end = true;
            // Rescales ticks so the remainder takes about sec_to_end: 5 ticks of about 100 ms, so
            // with 8000 ms total and 7900 done, _sleep_scale becomes 0.2 and each tick adds about
            // 20 ms.
            double sleep_count = (sec_to_end * 1000) / sleep_step;
            var leftTime = (_millsec_all - _millsec_done) / sleep_count;
            _sleep_scale = leftTime / sleep_step;

        }
        public void StartCounter(Object pinfo_p)
        {
            LoadingPInfo pinfo = pinfo_p as LoadingPInfo;
            _is_end = false;
            curr_loadingInfo = pinfo ;
            // 80% of LoadSec, truncated to whole seconds: LoadSec 10 gives 8000 ms, and LoadSec 1
            // gives 0, which completes on the first pass.
            var loadsec = (int)(pinfo.LoadSec*0.8);
            Dispatcher.Invoke(() =>
            {
                if (!curr_loadingInfo.UseNumberProgress)
                {
                    tb_text.Text = curr_loadingInfo.TextMsg;

                }
                
                if (sb_dispear == null)
                {
                    sb_dispear = FindResource("sb_dispear") as Storyboard;

                }
                sb_dispear.Stop();
                // Every image starts fully transparent, so each run begins with an empty bar.
                FrameworkElement[] all_item = new FrameworkElement[]{ img_10, img_9, img_8, img_7, img_6, img_5, img_4, img_3, img_2, img_1 };
                foreach (FrameworkElement i in all_item)
                { i.Opacity = 0; }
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
                        double pctcurr = _millsec_all <= 0 ? 1 : Math.Min(1, (_millsec_done / _millsec_all));
                        // Each image covers 10%: at 0.37 three images are fully shown and the
                        // fourth is at opacity about 0.7; at 1.0 itemcount is 10 and the bounds
                        // check skips the partial image.
                        int itemcount = (int)(pctcurr / 0.1);
                        double pct_item = (pctcurr % 0.1) / 0.1d;
                        tb_text.Dispatcher.Invoke(() =>
                        {
                            FrameworkElement[] all_item = new FrameworkElement[] { img_10, img_9, img_8, img_7, img_6, img_5, img_4, img_3, img_2, img_1 };
                            for (int i = 0; i < itemcount; i++)
                            { all_item[i].Opacity = 1; }
                            if (itemcount < all_item.Length)
                            {
                                all_item[itemcount].Opacity = pct_item;
                            }
                        });
                        if (curr_loadingInfo.UseNumberProgress)
                        {
                            tb_text.Dispatcher.Invoke(() =>
                             {
                                 tb_text.Text = pctcurr.ToString(slow_times_text_fmt);
                             });
                        }
                        if (pctcurr >= 1)
                        {
                            await Task.Run(async () =>
                            {
                                // At 100% the fade storyboard is stopped and replayed from its
                                // start.
                                this.Dispatcher.Invoke(() =>
                                {
                                    is_pause = true;
                                    sb_dispear.Stop();
                                    sb_dispear.Begin();

                                });

                            });
                            
                            break;
                        }
                        // Each tick sleeps 100 to 119 ms, because Random.Next excludes its upper
                        // bound.
                        var rantime = new Random(DateTime.Now.Millisecond).Next(sleep_step, sleep_step + 20);
                        double currSleepTime =( rantime * _sleep_scale);
                        // Unless FinishCounter has been called, a tick that would leave 2% or less
                        // of the total switches to slow mode.
                        var lastWait = (!_is_end) &&
                                        (((_millsec_all - _millsec_done - currSleepTime) / _millsec_all) <= tail_pct_for_wait);
                        // Reachable only after FinishCounter; progress is clamped to the total so
                        // the next pass shows 100%.
                        if (((currSleepTime) + _millsec_done) > _millsec_all && !lastWait)
                        {
                            currSleepTime = _millsec_all - _millsec_done;
                            System.Threading.Thread.Sleep(rantime);
                            _millsec_done += currSleepTime;
                            continue;
                        }
                        else if (lastWait)
                        {
                            // Slow mode adds 0.01% of the total per second and holds below 100%
                            // until FinishCounter.
                            double increment = _millsec_done + (_millsec_all* slow_times);
                            if (!((increment) >= _millsec_all && !_is_end))
                            {
                                _millsec_done = increment;
                                System.Threading.Thread.Sleep(1000);
                                continue;
                            }
                        }
                        else
                        {
                            // Normal tick: progress grows by the sleep time scaled by
                            // _sleep_scale.
                            System.Threading.Thread.Sleep(rantime);
                            _millsec_done += (rantime * _sleep_scale);
                            continue;
                        }


                    }
                    CounterGo = false;
                });
            


        }

        public void StopAni()
        {
            if (sb_dispear != null)
            {
                sb_dispear.Stop();
            }
            CounterGo = false;
            AnimationGo = false;
        }
        public void PauseAni()
        {
            if (sb_dispear != null)
            {
                sb_dispear.Stop();
            }
            is_pause = true;
            CounterGo = false;
            AnimationGo = false;
        }

        /// <summary>
        /// Click handler that ends the counter early through FinishCounter.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            FinishCounter();
        }

        /// <summary>
        /// Click handler that starts a demo run: LoadSec 10 gives an 8000 ms counter with the
        /// percentage shown.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            StartCounter(new LoadingPInfo()
            { LoadSec = 10,TextMsg="处理中",UseNumberProgress = true });
        }

        public void StartAni()
        {
            // There is no storyboard to start, so only the flag is set.
            AnimationGo = true;
        }

        public void ResumeAni()
        {
            AnimationGo = true;

        }
    }
}
