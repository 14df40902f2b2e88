/*
 * Two loading indicators built from the same layers: a 378-unit square canvas holding a background
 * image, a rotating canvas with a mirrored mask image, all inside a Viewbox sized to the item.
 * Rotation runs through AnimationHelper_Uwp, and the returned Visual is kept so stop and pause can
 * end the "RotationAngleInDegrees" animation. UC_Loading6_Uwp only spins and can be pinned on with
 * ext_1 set to "always-loading"; its counter methods do nothing. UC_Loading5_Uwp adds a text line
 * and a timer-driven counter: StartCounter begins it, FinishCounter marks the end so the timer
 * hurries the count to full, and the finished count stops the rotation.
 */
using global::System;
using global::System.Threading.Tasks;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// Spinner with no progress text; CounterGo is only stored and never drives anything here.
    /// </summary>
    public class UC_Loading6_Uwp : Windows.UI.Xaml.Controls.Grid,ILoading
    {

        Windows.UI.Xaml.Controls.Viewbox vb = null;
        Windows.UI.Xaml.Controls.Canvas cv_sum = null;
        Windows.UI.Xaml.Controls.Canvas cv_rotate = null;
        Windows.UI.Xaml.Controls.Image img_1 = null;
        Windows.UI.Xaml.Controls.TextBlock tb_text = null;
        uiitem_base curr_item = null;

        bool is_pause = false;
        Windows.UI.Composition.Visual sb_main_visual = null;
        Windows.UI.Composition.Visual sb_dispear_visual = null;
        public UC_Loading6_Uwp(uiitem_base uiitem)
        {
            try
            {
                // curr_item keeps the item as passed in, before the pre-create hook, and it is
                // this item's ext_1 that the animation methods check.
                curr_item = uiitem;
                uiitem = uiitem.Ext_Before_EleCreate_UC_Loading6_Uwp();
                this.Children.Add(vb = new Windows.UI.Xaml.Controls.Viewbox()
                {
                    Width = uiitem.width,
                    Height = uiitem.height,
                });

                // Fixed design size of the graphic; the Viewbox scales it to the item's width and
                // height.
                var r_width = 378;
                var r_height = 378;

                vb.Child = (cv_sum = new Windows.UI.Xaml.Controls.Canvas()
                {
                    Width = r_width,
                    Height = r_height,
                    RenderTransform = new global::Windows.UI.Xaml.Media.TransformGroup()
                    {
                        Children =
                        {
                            new global::Windows.UI.Xaml.Media.ScaleTransform(){ ScaleX = 1, ScaleY = 1 },
                        }
                    }
                });

                cv_sum.Children.Add(new Windows.UI.Xaml.Controls.Image()
                {
                    Visibility = global::Windows.UI.Xaml.Visibility.Visible,
                    Stretch = global::Windows.UI.Xaml.Media.Stretch.Fill,
                    Width = r_width,
                    Height = r_height,
                    Source = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Resources\ld.bg3.png")),
                });

                // Separate canvas so only the mask layer turns; its centre origin makes it spin in
                // place over the background.
                cv_rotate = new Windows.UI.Xaml.Controls.Canvas();
                cv_sum.Children.Add(this.cv_rotate);

                this.cv_rotate.Width = r_width;
                this.cv_rotate.Height = r_height;
                this.cv_rotate.RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5);

                this.img_1 = new Windows.UI.Xaml.Controls.Image()
                {
                    Visibility = global::Windows.UI.Xaml.Visibility.Visible,
                    Stretch = global::Windows.UI.Xaml.Media.Stretch.Fill,
                    Width = r_width,
                    Height = r_height,
                    Source = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Resources\ld.mask.png")),
                };
                this.img_1.RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5);
                // ScaleX of -1 mirrors the mask horizontally about its centre.
                this.img_1.RenderTransform = new global::Windows.UI.Xaml.Media.TransformGroup()
                {
                    Children =
                    {
                        new global::Windows.UI.Xaml.Media.ScaleTransform(){ ScaleX = -1, ScaleY = 1, },

                    }
                };
                this.cv_rotate.Children.Add(this.img_1);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }





        public bool AnimationGo { get; set; }


        public bool CounterGo
        {
            get => _CounterGo; set
            {
                _CounterGo = value;
            }
        }
        /// <summary>
        /// The rotation is started through begin_do_ui, while AnimationGo is set straight away,
        /// before that callback may have run.
        /// </summary>
        public void StartAni()
        {
            try
            {
                this.begin_do_ui(() =>
                {
                    this.sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(this.cv_rotate);
                });

                this.AnimationGo = true;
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
                // An item marked "always-loading" ignores stop requests and keeps spinning.
                if (curr_item.ext_1 == "always-loading")
                    return;

                if (this.sb_main_visual != null)
                    this.sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");

                this.CounterGo = false;
                this.AnimationGo = false;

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
                if (curr_item.ext_1 == "always-loading")
                    return;

                if (this.sb_main_visual != null)
                    this.sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");
                is_pause = true;

                this.CounterGo = false;
                this.AnimationGo = false;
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
                // With "always-loading" and a rotation already started, resume does nothing, so a
                // second rotation isn't started on top of the first.
                if (curr_item.ext_1 == "always-loading" && this.sb_main_visual != null)
                    return;


                this.begin_do_ui(() =>
                {
                    this.sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(this.cv_rotate);
                });
                this.AnimationGo = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        bool _CounterGo = false;
        /// <summary>
        /// Counter hooks required by ILoading; this spinner shows no count.
        /// </summary>
        public void StartCounter(object obj)
        {

        }

        public void FinishCounter()
        {

        }
    }
    /// <summary>
    /// Spinner plus a progress text driven by a System.Timers.Timer, either a fixed message or a
    /// percentage.
    /// </summary>
    internal class UC_Loading5_Uwp : Windows.UI.Xaml.Controls.Grid, ILoading
    {
        global::Tool.Ani.LoadingPInfo curr_loadingInfo = null;
        Windows.UI.Xaml.Controls.Viewbox vb = null;
        Windows.UI.Xaml.Controls.Canvas cv_sum = null;
        Windows.UI.Xaml.Controls.Canvas cv_rotate = null;
        Windows.UI.Xaml.Controls.Image img_1 = null;
        Windows.UI.Xaml.Controls.TextBlock tb_text = null;
        Windows.UI.Xaml.Controls.Viewbox vbText = null;
        bool is_pause = false;

        /// <summary>
        /// Millisecond bookkeeping for the counter: _millsec_all is the target, _millsec_done the
        /// simulated progress, _is_end set by FinishCounter.
        /// </summary>
        int sleep_step = 100;
        int _millsec_all = 0;
        double _millsec_done = 0;
        double _sleep_scale = 1;
        bool _is_end = false;
        bool _is_slow_mode = false;
        /// <summary>
        /// Used by FinishCounter to spread the remaining time over sec_to_end seconds in steps of
        /// sleep_step.
        /// </summary>
        double sec_to_end = 0.1f;
        double tail_pct_for_wait = 0.02f;
        double slow_times = 0.0001;
        string slow_times_text_fmt = "0.00%";

        Windows.UI.Composition.Visual sb_main_visual = null;
        Windows.UI.Composition.Visual sb_dispear_visual = null;

        /// <summary>
        /// intProgress switches the text to whole percentages and enlarges the text area.
        /// </summary>
        public UC_Loading5_Uwp(uiitem_base uiitem, bool intProgress = false)
        {
            try
            {
                uiitem = uiitem.Ext_Before_EleCreate_UC_Loading5_Uwp();
                this.Children.Add(vb = new Windows.UI.Xaml.Controls.Viewbox()
                {
                    Width = uiitem.width,
                    Height = uiitem.height,
                });

                var r_width = 378;
                var r_height = 378;

                vb.Child = (cv_sum = new Windows.UI.Xaml.Controls.Canvas()
                {
                    Width = r_width,
                    Height = r_height,
                    RenderTransform = new global::Windows.UI.Xaml.Media.TransformGroup()
                    {
                        Children =
                        {
                            new global::Windows.UI.Xaml.Media.ScaleTransform(){ ScaleX = 1, ScaleY = 1 },
                        }
                    }
                });

                cv_sum.Children.Add(new Windows.UI.Xaml.Controls.Image()
                {
                    Visibility = global::Windows.UI.Xaml.Visibility.Visible,
                    Stretch = global::Windows.UI.Xaml.Media.Stretch.Fill,
                    Width = r_width,
                    Height = r_height,
                    Source = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Resources\ld.bg3.png")),
                });

                cv_rotate = new Windows.UI.Xaml.Controls.Canvas();
                cv_sum.Children.Add(this.cv_rotate);

                this.cv_rotate.Width = r_width;
                this.cv_rotate.Height = r_height;
                this.cv_rotate.RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5);

                this.img_1 = new Windows.UI.Xaml.Controls.Image()
                {
                    Visibility = global::Windows.UI.Xaml.Visibility.Visible,
                    Stretch = global::Windows.UI.Xaml.Media.Stretch.Fill,
                    Width = r_width,
                    Height = r_height,
                    Source = new global::Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(AppDomain.CurrentDomain.BaseDirectory + @"Resources\ld.mask.png")),
                };
                this.img_1.RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5);
                this.img_1.RenderTransform = new global::Windows.UI.Xaml.Media.TransformGroup()
                {
                    Children =
                    {
                        new global::Windows.UI.Xaml.Media.ScaleTransform(){ ScaleX = -1, ScaleY = 1, },
                    }
                };
                this.cv_rotate.Children.Add(this.img_1);

                // Border over the graphic carrying a 378x45 Viewbox, so the centred bold white
                // text scales to that strip whatever its length.
                global::Windows.UI.Xaml.Controls.Border border = new global::Windows.UI.Xaml.Controls.Border();
                cv_sum.Children.Add(border);

                border.Width = r_width;
                border.Height = r_height;
                border.RenderTransformOrigin = new global::Windows.Foundation.Point(0.5, 0.5);

                border.RenderTransform = new global::Windows.UI.Xaml.Media.TransformGroup()
                {
                    Children =
                    {
                        new global::Windows.UI.Xaml.Media.ScaleTransform(){ ScaleX = 1, ScaleY = 1,},
                    }
                };

                border.Child = (vbText = new global::Windows.UI.Xaml.Controls.Viewbox()
                {
                    Width = 378,
                    Height = 45,
                });
                vbText.Child = (tb_text = new Windows.UI.Xaml.Controls.TextBlock()
                {
                    HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Center,
                    VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment.Center,
                    FontWeight = global::Windows.UI.Text.FontWeights.Bold,
                    Foreground = "255,255,255".ToBrush_Uwp(),
                    Opacity = 0.9
                });

                // Whole-percent format makes "100%" appear from 99.5% upward, and the 65 height
                // gives the text more room.
                if (intProgress)
                {
                    this.slow_times_text_fmt = "0%";
                    vbText.Height = 65;
                    this.tail_pct_for_wait = 0.2f;
                    this.slow_times = 0.01;
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public bool AnimationGo { get; set; }
        public bool CounterGo
        {
            get => _CounterGo; set
            {
                _CounterGo = value;
            }
        }


        /// <summary>
        /// Marks the run as ending and derives _sleep_scale from the remaining time: time_rest of
        /// about 100 ms over a 100 ms step is one loop, so 6000 ms left gives a scale of about 60.
        /// </summary>
        public void FinishCounter()
        {
            try
            {

                this._is_end = true;

                var time_rest = this.sec_to_end * 1000;
                var total_loop = time_rest / this.sleep_step;

                var millsec_diff = (this._millsec_all - this._millsec_done);
                var time_avg = (millsec_diff / total_loop);
                this._sleep_scale = (time_avg / this.sleep_step);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        System.Timers.Timer timer_text = null;
        /// <summary>
        /// Starts or restarts the counter from zero for a LoadingPInfo; any earlier timer is torn
        /// down first so only the new one advances the shared fields.
        /// </summary>
        public void StartCounter(object p)
        {
            try
            {
                global::Tool.Ani.LoadingPInfo loadingInfo = p as global::Tool.Ani.LoadingPInfo;
                this._is_end = false;
                this.curr_loadingInfo = loadingInfo;
                // At least 5 seconds, else one second less than LoadSec: LoadSec 12 gives 11000
                // ms, LoadSec 3 gives 5000 ms.
                var sec_all = Math.Max(5, loadingInfo.LoadSec - 1);
                // In message mode the text stays the fixed message; in number mode the timer ticks
                // fill it in.
                this.begin_do_ui(() => { if (!curr_loadingInfo.UseNumberProgress) tb_text.Text = curr_loadingInfo.TextMsg; });

                this._sleep_scale = 1;
                this._millsec_all = sec_all * 1000;
                this._millsec_done = 0;

                // Stop, Close and Dispose end the old timer before its reference is dropped.
                if (timer_text != null)
                {
                    timer_text.Stop();
                    timer_text.Close();
                    timer_text.Dispose();
                    timer_text = null;
                }

                var slp = 30;
                timer_text = new System.Timers.Timer(slp);
                timer_text.AutoReset = true;
                // Per-run speed factor captured by the tick handler: it stays 1 until the end is
                // signalled, then is set once to finish the count quickly.
                var doneScl = 1.0;
                timer_text.Elapsed += (sender, e) =>
                {

                    try
                    {
                        // Clearing CounterGo, as StopAni and PauseAni do, makes the timer dispose
                        // itself on its next tick.
                        if (CounterGo == false)
                        {
                            var t = sender as System.Timers.Timer;
                            t.Stop();
                            t.Close();
                            t.Dispose();
                        }
                        else
                        {
                            // Progress fraction capped at 1, formatted with the current pattern:
                            // 0.4567 shows "45.67%" in the default format and "46%" in
                            // whole-percent mode.
                            var scl = Math.Min(1.0, this._millsec_done / this._millsec_all);
                            var sclStr = scl.ToString(this.slow_times_text_fmt);
                            // Before FinishCounter, a value that would read as 100 is not shown,
                            // so the display holds below 100 while the count keeps running.
                            var txtSclStillInSlowModeOrNotFinish = !this._is_end && sclStr.StartsWith("100");
                            if (!txtSclStillInSlowModeOrNotFinish)
                            {
                                if (this.curr_loadingInfo.UseNumberProgress)
                                {
                                    this.begin_do_ui(() =>
                                    {
                                        this.tb_text.Text = sclStr;
                                    });
                                }
                            }
                            // On the first tick after the end is signalled, doneScl is set so the
                            // rest completes in ten ticks: 6000 ms left gives doneScl 6000/10/30 =
                            // 20, adding 600 ms per tick.
                            if (scl < 1 && this._is_end)
                            {
                                if (doneScl == 1)
                                {
                                    var doneMsec = 300.0;
                                    doneScl = (this._millsec_all - this._millsec_done) / (doneMsec / 30) / slp;
                                }
                            }
                            // When full and ended the text shows the formatted 100, the timer
                            // disposes itself, and 200 ms later the rotation stops and is_pause is
                            // set; when full but not ended the tick just goes on.
                            if (scl >= 1)
                            {
                                if (this._is_end)
                                {
                                    this.begin_do_ui(() =>
                                    {
                                        this.tb_text.Text = (1.0).ToString(this.slow_times_text_fmt);
                                    });
                                    _ = Task.Run(async () =>
                                    {
                                        await Task.Delay(200);
                                        StaticTool.begin_do_ui(() =>
                                        {
                                            if (this.sb_main_visual != null)
                                                this.sb_main_visual.StopAnimation("RotationAngleInDegrees");
                                            is_pause = true;
                                        });
                                    });

                                    {
                                        var t = sender as System.Timers.Timer;
                                        t.Stop();
                                        t.Close();
                                        t.Dispose();
                                        return;
                                    }
                                }
                            }


                            // Each tick sleeps slp ms, then adds slp times doneScl to the
                            // simulated progress.
                            System.Threading.Thread.Sleep(slp);
                            this._millsec_done += slp * doneScl;
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                };
                // CounterGo must be true before Start, or the first tick would dispose the timer
                // at once.
                this.CounterGo = true;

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
                // Rotation starts directly, not through begin_do_ui, so this must be called where
                // touching cv_rotate is allowed.
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");

                this.sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(this.cv_rotate);


                this.AnimationGo = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Ends the rotation and clears CounterGo so the timer stops itself; progress fields are
        /// kept.
        /// </summary>
        public void StopAni()
        {
            try
            {
                if (this.sb_main_visual != null)
                    this.sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");

                this.CounterGo = false;
                this.AnimationGo = false;

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Same as StopAni except it also sets is_pause; ResumeAni can then pick the counter up
        /// again.
        /// </summary>
        public void PauseAni()
        {
            try
            {
                if (this.sb_main_visual != null)
                    this.sb_main_visual.StopAnimation("RotationAngleInDegrees");
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");
                is_pause = true;
                this.CounterGo = false;
                this.AnimationGo = false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Restarts the rotation and, if a counter run was cut short and not yet finished, starts a
        /// fresh timer on the same LoadingPInfo.
        /// </summary>
        public void ResumeAni()
        {
            try
            {
                if (this.sb_dispear_visual != null)
                    this.sb_dispear_visual.StopAnimation("Opacity");

                this.sb_main_visual = AnimationHelper_Uwp.StartDiscreteRotationAnimation_LoadingSplitRotate(this.cv_rotate);

                this.AnimationGo = true;

                // A paused counter run continues from where it stopped.
                if (this.curr_loadingInfo != null && !this.CounterGo && !(this._is_end && this._millsec_done >= this._millsec_all))
                {
                    // StartCounter zeroes progress, the end flag and the scale, so they are saved
                    // first and written back afterwards; doneScl is a new local of 1, so an ending
                    // run works out its speed again on the next tick.
                    double done = this._millsec_done;
                    bool isEnd = this._is_end;
                    double scl = this._sleep_scale;
                    StartCounter(this.curr_loadingInfo);
                    this._millsec_done = done;
                    this._is_end = isEnd;
                    this._sleep_scale = scl;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        bool _CounterGo = false;
    }
}
