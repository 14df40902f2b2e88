/*
 * Shows a numeric page countdown. A background thread counts down whole seconds, pushes two-digit
 * text into tbnum through the Dispatcher, and then runs the item's events_after_pagetimeout.
 * Count_Start aborts any running countdown thread before starting a new one. Count_Stop aborts the
 * thread, so the timeout events are skipped.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PageCountDownNum.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PageCountDownNum : Grid, ICountDown
    {

        uiitem_base curr_uiitem;

        public UC_PageCountDownNum(uiitem_base uiitem)
        {

            curr_uiitem = uiitem;

            InitializeComponent();


            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width;
            Height = uiitem.height;
            

        }


        System.Threading.Thread th;
        public void Count_Start()
        {

            Count_Stop();
            th = new System.Threading.Thread(() => 
            {
                // Integer division drops partial seconds: 15500 shows 15 down to 01, with events
                // after about 15 seconds, and anything under 1000 skips the loop and fires the
                // events at once.
                int sec = curr_uiitem.count_down_during_millsec / 1000;

                for (int j=0;j< sec; j++)
                {
                    // PadLeft gives "05" for 5, and values of three or more digits keep their last
                    // three, e.g. 1200 shows "200".
                    string sx = (sec - j).ToString().PadLeft(2, '0') +"" ;
                    Dispatcher.Invoke(new Action(() => 
                    {
                        try
                        {
                            if (sx.Length <= 2)
                            {
                                tbnum.Text = sx;
                            }
                            else
                            {
                                tbnum.Text = sx.Substring(sx.Length-3);
                            }
                        }
                        catch (Exception ex)
                        { 
                            Loger.error(ex);
                        }
                    }));
                    System.Threading.Thread.Sleep(1000);
                }


                // These events run on the countdown thread, not through the Dispatcher.
                if (curr_uiitem.events_after_pagetimeout != null)
                {
                    UI_INST.do_events(curr_uiitem.events_after_pagetimeout);
                }

            });

            th.Start();

        }

        public void Count_Stop()
        {
            if (th != null)
            {
                try
                {
                    // Any exception from Abort is ignored.
                    th.Abort();
                    th = null;
                }
                catch (Exception)
                {
                    
                }

            }
        }
    }
}
