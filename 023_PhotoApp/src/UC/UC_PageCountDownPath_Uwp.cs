/*
 * Shows a seconds countdown drawn from vector glyphs instead of font text, then fires the
 * page-timeout events when it reaches zero. The constructor reads sizing and a
 * character-to-geometry table from the item. Count_Start arms a one-second DispatcherTimer, and
 * each Timer_Tick rebuilds the row of glyph elements for the remaining seconds. Glyph elements are
 * recycled: before each redraw the shown ones go back into char_path_lst, and get_path_by_char
 * takes from that pool before building a new one. Count_Stop halts ticking but keeps the timer for
 * the next Count_Start.
 */
#pragma warning disable
namespace PhotoApp.UC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Xaml.Shapes;

    using Windows.UI.Xaml;
    using System.Runtime.InteropServices.WindowsRuntime;

    class UC_PageCountDownPath_Uwp : Grid, ICountDown
    {
        /// <summary>
        /// Source item for position, size, color, glyph table, duration and timeout events.
        /// </summary>
        uiitem_base curr_uiitem = null;

        Windows.UI.Xaml.Controls.Viewbox wb = null;
        Windows.UI.Xaml.Controls.StackPanel sp_number = null;
        int item_wd_min = 0;
        Brush fill = null;
        Windows.UI.Xaml.VerticalAlignment verAlign = Windows.UI.Xaml.VerticalAlignment.Center;
        /// <summary>
        /// Maps a single displayed character, such as "5" or "s", to its geometry markup; it is
        /// filled from the item text.
        /// </summary>
        Dictionary<string, string> char_dict = new Dictionary<string, string>();
        System.Threading.Thread th = null;
        Windows.UI.Xaml.DispatcherTimer th2 = null;
        /// <summary>
        /// secAll is the countdown length in whole seconds. secDone counts ticks since the start
        /// and begins at -1.
        /// </summary>
        int secAll = 0;
        int secDone = 0;
        /// <summary>
        /// Pool of glyph elements taken off the panel on the last tick, waiting to be reused by
        /// get_path_by_char.
        /// </summary>
        List<CharPathInfo_Uwp> char_path_lst = new List<CharPathInfo_Uwp>();
        public UC_PageCountDownPath_Uwp(uiitem_base uiitem)
        {
            try
            {

                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_PageCountDownPath_Uwp(uiitem);

                this.curr_uiitem = uiitem;
                wb = new Windows.UI.Xaml.Controls.Viewbox();
                this.Children.Add(wb);
                wb.Width = 1000;
                wb.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                sp_number = new StackPanel();
                sp_number.Orientation = Orientation.Horizontal;
                sp_number.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                sp_number.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                wb.Child = sp_number;

                Canvas.SetLeft(this, uiitem.left);
                Canvas.SetTop(this, uiitem.top);
                this.Width = uiitem.width;
                this.Height = uiitem.height;
                sp_number.Height = uiitem.height;
                wb.Height = uiitem.height;
                // The Viewbox width comes from ext_3 and replaces the 1000 set above; the Viewbox
                // scales the glyph row to this width and the item height.
                wb.Width = StaticTool.ValInt(uiitem.ext_3);

                fill = curr_uiitem.text_color.ToBrush_Uwp();
                // ext_1 is the minimum width of each glyph cell, and ext_2 is cast straight to the
                // VerticalAlignment enum for the glyphs.
                item_wd_min = StaticTool.ValInt(uiitem.ext_1);
                verAlign = (Windows.UI.Xaml.VerticalAlignment)StaticTool.ValInt(uiitem.ext_2);



                //进行字符->Geometry映射
                if (string.IsNullOrWhiteSpace(uiitem.text) == false)
                {
                    // Entries are separated by ';' and split at the first ':' only, so the
                    // geometry text may itself contain colons. Entries with no ':' are skipped,
                    // and a repeated key keeps its last value. Example: "1:M0,0 L2,4;x" gives key
                    // "1" with value "M0,0 L2,4" and drops "x".
                    foreach (var char_str in uiitem.text.Split(new char[] { ';' }))
                    {
                        var dot_idx = char_str.IndexOf(":");
                        if (dot_idx == -1)
                        {
                            continue;
                        }
                        var k1 = char_str.Substring(0, dot_idx);
                        var v1 = char_str.Substring(dot_idx + 1);

                        char_dict[k1] = v1;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void Count_Start()
        {
            try
            {
                // Restarting stops any running timer first, so repeated calls never leave two
                // ticks per second.
                Count_Stop();

                if (th2 == null)
                {
                    th2 = new DispatcherTimer();
                    th2.Interval = TimeSpan.FromSeconds(1);
                    th2.Tick += Timer_Tick;
                }
                Loger.info("将启动倒计时长：" + secAll + "秒");

                // Starting at -1 makes the first tick show the full length: with secAll 30, the
                // first tick sets secDone to 0 and shows "30s".
                secDone = -1;
                // Integer division drops partial seconds, so 30500 ms gives 30.
                secAll = curr_uiitem.count_down_during_millsec / 1000;
                // Either setting overrides the item duration; the simulate key wins because it is
                // checked last.
                if (Loger.lns_all.Contains("counter-sec-6000"))
                    secAll =6000;
                if(GlobalInfo.key_val_dict.ContainsKey("page-timeout-simulate"))
                {
                    secAll = StaticTool.ValInt( GlobalInfo.key_val_dict["page-timeout-simulate-value"]);
                }
                th2.Start();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void Timer_Tick(object sender, object e)
        {
            secDone++;
            // With secAll 30, the last drawn value is "01s" at secDone 29; the tick at secDone 30
            // stops the timer and runs the timeout events. A zero length fires the events on the
            // first tick without drawing anything. Failures in this branch are swallowed.
            if (secDone >= secAll)
            {
                try
                {
                    th2.Stop();
                    if (curr_uiitem.events_after_pagetimeout != null) UI_INST.do_events(curr_uiitem.events_after_pagetimeout);
                }
                catch (Exception)
                {
                }

                return;
            }
            try
            {
                // PadLeft keeps at least two digits, so 5 remaining seconds is drawn as "05s" and
                // 120 as "120s".
                var char_str = (secAll - secDone).ToString().PadLeft(2, '0') + "s";

                // Each child's Tag holds its CharPathInfo_Uwp, so the elements go back to the pool
                // before the panel is cleared.
                foreach (FrameworkElement pathItem in sp_number.Children)
                {
                    char_path_lst.Add(pathItem.Tag as CharPathInfo_Uwp);
                }

                sp_number.Children.Clear();
                foreach (var char1 in char_str)
                {

                    // Characters with no entry in char_dict come back null and are left out of the
                    // row.
                    var w1 = get_path_by_char(char1 + "");


                    if (w1 != null)
                    {
                        sp_number.Children.Add(w1.pathbox);

                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }



        //按文件要求设置素材大小
        private CharPathInfo_Uwp get_path_by_char(string c)
        {
            try
            {
                // A pooled element is removed when it is reused, so the same element is never
                // added to the panel twice in one redraw.
                var wo1 = char_path_lst.FirstOrDefault(a => a.text == c);
                if (wo1 != null)
                {
                    char_path_lst.Remove(wo1);
                    return wo1;
                }

                if (char_dict.ContainsKey(c) == false) return null;
                var v1 = char_dict[c];

                var border1 = new Border() {
                MinWidth= item_wd_min };

                var path2 = new Path();
                path2.Fill = fill;
                // The stored markup is wrapped in a Geometry element in the XAML presentation
                // namespace and parsed; a parse failure is logged and gives null.
                var xo1 = Windows.UI.Xaml.Markup.XamlReader.Load(@"<Geometry xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" + v1 + "</Geometry>");

                path2.Data = xo1 as Geometry;

                path2.VerticalAlignment = this.verAlign;
                path2.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                border1.Child = path2;
                var bpi = new CharPathInfo_Uwp() { text = c, pathbox = border1 };
                // This Tag back-reference is what lets Timer_Tick return the element to the pool.
                border1.Tag = bpi;


                return bpi;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }

        }


        public void Count_Stop2()
        {
            if (th != null)
            {
                try
                {
                    // Aborts and clears the thread field if one is set; any failure is ignored.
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

                    // Only stops the timer; secDone and secAll are reset by the next Count_Start.
                    th2.Stop();

                }
                catch (Exception)
                {
                }
            }
        }
    }


    /// <summary>
    /// 倒计时的点阵设计，字符path信息存储
    /// </summary>
    public class CharPathInfo_Uwp
    {
        /// <summary>
        /// The character this element draws, matched exactly when a pooled element is reused.
        /// </summary>
        public string text { get; set; }
        /// <summary>
        /// Border wrapping the filled Path; its Tag points back to this object.
        /// </summary>
        public FrameworkElement pathbox { get; set; }
    }
}
