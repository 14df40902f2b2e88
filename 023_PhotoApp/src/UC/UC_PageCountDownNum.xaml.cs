/*
 * Shows a whole-second countdown as two-digit text on a background thread, then runs the
 * page-timeout events. The constructor places the grid on its canvas using the item's position and
 * size. Count_Start first stops any earlier thread, then starts one that sends each remaining
 * value to the UI thread and sleeps one second between values. Count_Stop aborts that thread.
 */
using NAudio.Wave.SampleProviders;
using PhotoApp;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using uiitem_base = System.uiitem_base;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PageCountDownNum.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PageCountDownNum : Grid, ICountDown
    {
        private uiitem_base curr_uiitem = null;

        private Thread th = null;

        public UC_PageCountDownNum(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
        }


        public void Count_Start()
        {
            // Any thread from an earlier start is aborted first, so two countdowns of this control
            // do not write to tbnum together.
            Count_Stop();

            th = new Thread(() =>
            {
                //只取秒为单位时间
                int sec = curr_uiitem.count_down_during_millsec / 1000;
                // With 5500 ms, sec is 5, so the text shows 05, 04, 03, 02 and 01, each for about
                // a second; under 1000 ms there are no iterations and the events run at once.
                for (int i = 0; i < sec; i++)
                {
                    #region ======数字自动-1=========
                    int tmp = sec - i;
                    string txt_tmp = tmp.ToString().PadLeft(2, '0');
                    // The update is sent to the UI thread, and Wait blocks this thread until it
                    // has run, so the one-second sleep starts after the number is shown.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (txt_tmp.Length <= 2) tbnum.Text = txt_tmp;
                            else tbnum.Text = txt_tmp.Substring(txt_tmp.Length - 3);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    })).Wait();
                    #endregion
                    Thread.Sleep(1000);
                }

                // These events run on the countdown thread, not the UI thread.
                if (curr_uiitem.events_after_pagetimeout != null)
                    UI_INST.do_events(this.curr_uiitem.events_after_pagetimeout);
            });

            th.Start();
        }



        public void Count_Stop()
        {
            if (th != null)
            {
                try
                {
                    th.Abort();
                    th = null;
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }

    }
}
