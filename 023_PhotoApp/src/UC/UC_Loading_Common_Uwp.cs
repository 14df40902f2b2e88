/*
 * Shows a loading indicator: a static image with a mirrored copy of it spinning on top, and a text
 * strip that shows either a message or a percent climbing over a set time. StartAni and ResumeAni
 * start the rotation. StartCounter starts a 30 ms timer whose handler advances the shared
 * _millsec_done and changes the text only inside begin_do_ui. The shown percent is held below 100
 * until FinishCounter sets _is_end; the handler then speeds up to reach full in about 300 ms,
 * shows it, stops the rotation and disposes itself. StopAni and PauseAni clear CounterGo, and
 * ResumeAni restarts an unfinished run from its saved progress.
 */
using System;
using Windows.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml;
using System.Timers;
using Tool.Ani;
using Windows.UI.Text;
using Windows.UI.Composition;
using Windows.UI.Core;
using System.Threading.Tasks;
using System.Threading;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// Builds its own visual tree in the constructor, so the size comes from the item passed in.
    /// </summary>
    class UC_Loading_Common_Uwp : Grid, ILoading
    {
        /// <summary>
        /// Kept after a run so the timer handler can read UseNumberProgress and ResumeAni can
        /// restart the same run.
        /// </summary>
        LoadingPInfo curr_loadingInfo = null;

        public bool AnimationGo { get; set; }


        /// <summary>
        /// Read by the timer handler on each tick, so clearing it stops a run only at that run's
        /// next tick.
        /// </summary>
        public bool CounterGo
        {
            get { return _CounterGo; }
            set
            {
                _CounterGo = value;
            }
        }

        /// <summary>
        /// Sets _is_end first, which is what makes the running timer switch to its finishing step.
        /// The scale here is the remaining time over sec_to_end split into sleep_step slices.
        /// Example: all 10000 and done 4000 give a tail of about 100 ms and 1 slice, so
        /// _sleep_scale is about 6000 / 100 = 60.
        /// </summary>
        public void FinishCounter()
        {

            try
            {
                _is_end = true;
                double tail_tm = sec_to_end * 1000;
                double tail_check = tail_tm / sleep_step;
                double cha = (_millsec_all - _millsec_done) / tail_check;
                _sleep_scale = cha / sleep_step;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void StartCounter(object p)
        {
            try
            {
                // If p is not a LoadingPInfo, lpi is null. The read of LoadSec then throws after
                // curr_loadingInfo has been set to null, and the catch logs it without starting a
                // timer.
                LoadingPInfo lpi = p as LoadingPInfo;
                _is_end = false;
                curr_loadingInfo = lpi;
                // because for loading pic screen, it is buz for Sum Printing which need more Time, we should minus a second
                int tttm = Math.Max(5, lpi.LoadSec - 1);
                // With number progress the message is not shown, because the ticks overwrite the
                // text with the percent.
                this.begin_do_ui(() => { if (!curr_loadingInfo.UseNumberProgress) tb_text.Text = curr_loadingInfo.TextMsg; });
                _sleep_scale = 1;

                // The run length in ms. LoadSec 10 gives 9 s, so 9000 ms, and any LoadSec of 6 or
                // less is floored to 5 s, so 5000 ms.
                _millsec_all = tttm * 1000;
                _millsec_done = 0;

                // Drops the previous run's timer so two handlers never advance the shared
                // _millsec_done together.
                if (timer_text != null)
                {
                    timer_text.Stop();
                    timer_text.Close();
                    timer_text.Dispose();
                    timer_text = null;
                }


                int slp = 30;

                timer_text = new System.Timers.Timer(slp);

                timer_text.AutoReset = true;

                // Local to this run's handler: 1 while counting normally, then the finishing
                // multiplier once _is_end is seen. A restarted run begins again at 1.
                double doneScl = 1d;

                timer_text.Elapsed += (a, b) =>
                {
                    try
                    {
                        // Stop or pause leaves _millsec_done and _is_end as they are, so ResumeAni
                        // can carry on from them.
                        if (!CounterGo)
                        {
                            var timer = a as System.Timers.Timer;
                            timer.Stop();
                            timer.Close();
                            timer.Dispose();
                        }
                        else
                        {
                            // Capped at 1 because done keeps growing past all while the run waits
                            // for FinishCounter. Example: done 4500 of 9000 gives 0.5, shown as
                            // 50.00%.
                            double pct = Math.Min(1d, _millsec_done / (_millsec_all * 1d));
                            string pct_str = pct.ToString(slow_times_text_fmt);
                            // Rounding can turn a value below 1 into a 100 string. With "0.00%",
                            // 0.99996 gives 100.00%, and with "0%", 0.996 gives 100%. Until the
                            // run is ended such ticks leave the last shown text in place.
                            var holdBelowFull = !_is_end && pct_str.StartsWith("100");
                            if (!holdBelowFull)
                            {
                                if (curr_loadingInfo.UseNumberProgress)
                                {
                                    this.begin_do_ui(() =>
                                    {
                                        tb_text.Text = pct_str;
                                    });
                                }
                            }

                            if (pct < 1 && _is_end)
                            {
                                if (doneScl == 1)
                                {
                                    int finishMs = 300;

                                    // Computed only while doneScl is still 1, so in practice once
                                    // per run. finishMs / slp is integer division: 300 / 30 = 10 ticks.
                                    // Each tick then adds slp * doneScl, so the remaining time is
                                    // covered in about 10 ticks, roughly 300 ms. Example: all =
                                    // 10000 and done = 4000 give (6000 / 10) / 30 = 20, so each
                                    // tick adds 600 ms and 10 ticks add 6000.
                                    doneScl = ((_millsec_all - _millsec_done) / (finishMs / slp)) / slp;
                                }
                            }

                            // Reached only after FinishCounter. It shows the full value in the
                            // same format, then stops the rotation 200 ms later on the UI side and
                            // disposes this timer.
                            if (pct >= 1 && _is_end)
                            {

                                this.begin_do_ui(() => { tb_text.Text = 1.ToString(slow_times_text_fmt); });
                                Task.Run(async () =>
                                {
                                    await Task.Delay(200);
                                    this.begin_do_ui(() =>
                                    {
                                        if (sb_main_visual != null) sb_main_visual.StopAnimation("RotationAngleInDegrees");
                                        is_pause = true;
                                    });
                                });
                                var timer = a as System.Timers.Timer;
                                timer.Stop();
                                timer.Close();
                                timer.Dispose();
                                timer = null;
                                return;
                            }
                            // Each tick advances the count by slp scaled by doneScl, so before the
                            // end 9000 ms of count takes 300 ticks.
                            Thread.Sleep(slp);
                            _millsec_done += (slp * doneScl);
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                };

                CounterGo = true;

                timer_text.Start();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void StartAni()
        {
            try
            {
                if (sb_dispear_visual != null) sb_dispear_visual.StopAnimation("Opacity");

                sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(cv_rotate, null);

                AnimationGo = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void StopAni()
        {

            try
            {
                if (sb_main_visual != null) sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (sb_dispear_visual != null) sb_dispear_visual.StopAnimation("Opacity");

                CounterGo = false;
                AnimationGo = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void PauseAni()
        {
            try
            {
                if (sb_main_visual != null) sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (sb_dispear_visual != null) sb_dispear_visual.StopAnimation("Opacity");

                is_pause = true;
                CounterGo = false;
                AnimationGo = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void ResumeAni()
        {
            try
            {
                if (sb_dispear_visual != null) sb_dispear_visual.StopAnimation("Opacity");

                sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(cv_rotate, null);

                AnimationGo = true;

                // A paused counter run continues from where it stopped.
                if (curr_loadingInfo != null && !CounterGo && !(_is_end && _millsec_done >= _millsec_all))
                {
                    double done = _millsec_done;
                    bool isEnd = _is_end;
                    double scl = _sleep_scale;
                    // StartCounter resets done, _is_end and _sleep_scale, so the saved values are
                    // written back after it.
                    StartCounter(curr_loadingInfo);
                    _millsec_done = done;
                    _is_end = isEnd;
                    _sleep_scale = scl;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        //********************************************************
        #region Init
        Viewbox vb = null;
        Canvas cv_sum = null;
        Canvas cv_rotate = null;

        Image img_1 = null;
        TextBlock tb_text = null;
        Viewbox vbText = null;
        bool is_pause = false;


        /// <summary>
        /// sleep_step and sec_to_end are read only by FinishCounter to size its finishing scale.
        /// </summary>
        int sleep_step = 100;
        double sec_to_end = 0.1F;
        double tail_pct_for_wait = 0.02F;

        public UC_Loading_Common_Uwp(System.uiitem_base uiitem, bool intProgress = false)
        {
            try
            {

                // Every size and the image path below are read from the item that this helper
                // returns, not from the one passed in.
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_Loading5_Uwp(uiitem);

                // The Viewbox scales the fixed 378 by 378 canvas to the item's width and height.
                vb = new Viewbox();
                vb.Width = uiitem.width;
                vb.Height = uiitem.height;
                Children.Add(vb);

                cv_sum = new Canvas();

                cv_sum.Width = 378;
                cv_sum.Height = 378;
                TransformGroup ggg = new TransformGroup();
                var setScl = ggg.Children;
                ScaleTransform sf = new ScaleTransform();
                sf.ScaleX = 1;
                sf.ScaleY = 1;
                setScl.Add(sf);
                cv_sum.RenderTransform = ggg;
                vb.Child = cv_sum;
                // The base image stays still underneath the rotating layer.
                cv_sum.Children.Add(new Image()
                {
                    Visibility = Visibility.Visible,
                    Stretch = Stretch.Uniform,
                    Width = 378,
                    Height = 378,
                    Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp(uiitem.file_path)
                });

                cv_rotate = new Canvas();
                cv_sum.Children.Add(cv_rotate);
                cv_rotate.Width = 378;
                cv_rotate.Height = 378;
                // Centring the transform origin makes the rotation spin about the middle of the
                // 378 square.
                cv_rotate.RenderTransformOrigin = new Point(0.5, 0.5);

                // The same image, flipped left to right by the ScaleX of -1 about its own centre,
                // is what spins over the base image.
                img_1 = new Image()
                {
                    Visibility = Visibility.Visible,
                    Stretch = Stretch.Uniform,
                    Width = 378,
                    Height = 378,
                    Source = UI_INST_Uwp.ToBitmapImg_Static_Path_uwp(uiitem.file_path)
                };
                TransformGroup tgSp = new TransformGroup();
                var setSp = tgSp.Children;
                ScaleTransform sfSp = new ScaleTransform();
                sfSp.ScaleX = -1;
                sfSp.ScaleY = 1;
                setSp.Add(sfSp);
                img_1.RenderTransformOrigin = new Point(0.5, 0.5);
                img_1.RenderTransform = tgSp;

                cv_rotate.Children.Add(img_1);


                // Added after cv_rotate, so the text border is drawn on top of the spinning layer.
                // The 45 high Viewbox sits in the middle of the 378 square border.
                Border border = new Border();
                cv_sum.Children.Add(border);
                border.Width = 378;
                border.Height = 378;
                border.RenderTransformOrigin = new Point(0.5, 0.5);
                TransformGroup tg = new TransformGroup();
                var set = tg.Children;
                ScaleTransform sfDv = new ScaleTransform();
                sfDv.ScaleX = 1;
                sfDv.ScaleY = 1;
                set.Add(sfDv);
                border.RenderTransform = tg;

                vbText = new Viewbox() { Width = 378, Height = 45, };

                border.Child = vbText;


                tb_text = new TextBlock()
                {
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    FontWeight = FontWeights.Bold,
                    Foreground = StaticToolUwp.ToBrush_Uwp("255,255,255"),
                    Opacity = 0.9,
                };

                vbText.Child = tb_text;

                // Whole-number mode shows percents such as 42% and gives the text a taller strip.
                if (intProgress)
                {
                    slow_times_text_fmt = "0%";
                    vbText.Height = 65;
                    tail_pct_for_wait = 0.2F;
                    slow_times = 0.01;
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        #endregion

        #region dynamic anim


        /// <summary>
        /// Returned by the rotation helper and stopped by the RotationAngleInDegrees property name.
        /// A finished run does the same from the UI side.
        /// </summary>
        Visual sb_main_visual = null;
        Visual sb_dispear_visual = null;

        double slow_times = 0.0001;
        string slow_times_text_fmt = "0.00%";


        /// <summary>
        /// Progress state shared between StartCounter, the timer handler, FinishCounter and
        /// ResumeAni. done is a double because the finishing step adds slp times a fractional
        /// scale.
        /// </summary>
        int _millsec_all = 0;
        double _millsec_done = 0;
        double _sleep_scale = 1.0d;
        bool _is_end = false;
        bool _is_slow_mode = false;

        bool _CounterGo = false;

        /// <summary>
        /// At most one live timer is kept here. A timer stopped through CounterGo disposes itself
        /// but stays referenced until the next StartCounter.
        /// </summary>
        System.Timers.Timer timer_text = null;


        #endregion


    }
}
