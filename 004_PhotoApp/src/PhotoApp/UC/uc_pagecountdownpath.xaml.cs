/*
 * Shows a seconds countdown drawn as vector paths and runs the item's timeout events when it
 * reaches zero. The constructor parses the item's text into a map from a character to path markup.
 * Count_Start resets the counters and starts a one-second DispatcherTimer. Each Timer_Tick redraws
 * the remaining time in sp_number, taking glyph boxes from a reuse pool that get_path_by_char
 * drains and the tick refills. Count_Stop only pauses the timer, so a later Count_Start begins
 * again from the full duration.
 */
using Lib.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PhotoApp.UC
{
    public partial class UC_PageCountDownPath : Grid, ICountDown
    {
        uiitem_base curr_uiitem;

        /// <summary>
        /// Read from ext_2 as the integer value of the WPF enum (0 Top, 1 Center, 2 Bottom, 3
        /// Stretch) and applied to each glyph path.
        /// </summary>
        VerticalAlignment verAlign = VerticalAlignment.Center;
        Dictionary<string, string> char_dict = new Dictionary<string, string>();
        /// <summary>
        /// Minimum width of each glyph box, from ext_1, so narrow and wide glyphs take steady
        /// slots.
        /// </summary>
        int item_wd_min = 0;
        /// <summary>
        /// Pool of glyph boxes taken off the display on the previous tick, reused by matching text.
        /// </summary>
        List<CharPathInfo> char_path_lst = new List<CharPathInfo>();

        System.Windows.Media.Brush fill;

        System.Threading.Thread th;

        System.Windows.Threading.DispatcherTimer th2;

        public UC_PageCountDownPath(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            sp_number.Height = uiitem.height;

            wb.Height = uiitem.height;
            wb.Width = StaticTool.ValInt(uiitem.ext_3);

            fill = StaticTool.ToBrush(curr_uiitem.text_color);
            item_wd_min = StaticTool.ValInt(uiitem.ext_1);
            verAlign = (VerticalAlignment)StaticTool.ValInt(uiitem.ext_2);

            if (!string.IsNullOrWhiteSpace(uiitem.text))
            {
                // Text has the form key:value;key:value. Each entry splits at its first colon, so
                // "a:M0,0 L1,1" maps "a" to "M0,0 L1,1". Entries without a colon are skipped, and
                // a repeated key keeps its last value.
                string[] vs = uiitem.text.Split(';');
                foreach (string vi in vs)
                {
                    int i_pi = vi.IndexOf(":");
                    if (i_pi != -1)
                    {
                        string p1 = vi.Substring(0, i_pi);
                        string p2 = vi.Substring(i_pi + 1);
                        char_dict[p1] = p2;
                    }
                }
            }
        }

        int secAll = 0;
        int secDone = 0;
        public void Count_Start()
        {
            Count_Stop();
            if (th2 == null)
            {
                th2 = new System.Windows.Threading.DispatcherTimer();
                th2.Interval = TimeSpan.FromSeconds(1);
                th2.Tick += Timer_Tick;
            }
            Loger.info($"将启动倒计时长：{secAll.ToString()}秒");
            // Starting at -1 lets the first tick raise it to 0 and display the full duration.
            secDone = -1;
            // Integer division truncates: 2500 ms gives 2 seconds, and under 1000 ms gives 0, so
            // the first tick already fires the timeout.
            secAll = this.curr_uiitem.count_down_during_millsec / 1000;
            // When Loger.lns_all contains "counter-sec-6000", the duration is fixed at 6000
            // seconds whatever the item sets.
            if (Loger.lns_all.Contains("counter-sec-6000"))
            {
                secAll = 6000;
            }
            th2.Start();
        }

        void Timer_Tick(object sender, EventArgs e)
        {
            secDone++;
            // Example with secAll 3: the ticks show 03s, 02s and 01s, then the fourth tick stops
            // the timer and runs the events.
            if (secDone >= secAll)
            {
                try
                {
                    th2.Stop();
                    if (curr_uiitem.events_after_pagetimeout != null)
                    {
                        UI_INST.do_events(curr_uiitem.events_after_pagetimeout);
                    }
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    // Remaining seconds padded to at least two digits plus an "s": 7 gives "07s",
                    // 120 gives "120s".
                    string str = (secAll - secDone).ToString().PadLeft(2, '0') + "s";

                    // The current glyph boxes go back to the pool before the panel is cleared. A
                    // WPF element can have only one parent, and a pooled box is re-added only
                    // after the Clear has detached it.
                    foreach (FrameworkElement ele in sp_number.Children)
                    {
                        char_path_lst.Add(ele.Tag as CharPathInfo);
                    }
                    sp_number.Children.Clear();

                    foreach (char c in str)
                    {
                        // Characters with no entry in char_dict return null and are left out, so
                        // the "s" is drawn only if the text defines it.
                        CharPathInfo cpi = get_path_by_char(c.ToString());
                        if (cpi != null)
                        {
                            sp_number.Children.Add(cpi.pathbox);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        CharPathInfo get_path_by_char(string c)
        {
            // A pooled box is removed when taken, so "00s" gets two distinct boxes for its zeros.
            // The second is built new if the pool has no other "0".
            CharPathInfo find_item = char_path_lst.FirstOrDefault(a => a.text == c);
            if (find_item != null)
            {
                char_path_lst.Remove(find_item);
                return find_item;
            }

            if (!char_dict.ContainsKey(c))
            {
                return null;
            }

            string val = char_dict[c];

            Border bd = new Border();
            bd.MinWidth = item_wd_min;
            Path pathx = new Path();
            pathx.Fill = fill;
            // Geometry.Parse reads WPF path markup. Malformed markup throws here, and Timer_Tick's
            // catch swallows it.
            pathx.Data = Geometry.Parse(val);
            pathx.VerticalAlignment = verAlign;
            pathx.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            bd.Child = pathx;

            CharPathInfo cpi_new = new CharPathInfo();
            cpi_new.text = c;
            cpi_new.pathbox = bd;

            // The Tag links the box back to its CharPathInfo so Timer_Tick can return it to the
            // pool.
            bd.Tag = cpi_new;

            return cpi_new;
        }

        public void Count_Stop2()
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
                }
            }
        }
        public void Count_Stop()
        {
            if (th2 != null)
            {
                try
                {
                    // Stopping leaves the timer and its handler in place for Count_Start to reuse.
                    th2.Stop();
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// Pairs a character with the box that draws it; pool lookups match on text.
    /// </summary>
    public class CharPathInfo
    {
        public string text { get; set; }
        public FrameworkElement pathbox { get; set; }
    }
}
