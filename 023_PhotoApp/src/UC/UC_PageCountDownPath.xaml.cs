/*
 * Shows the remaining seconds as a row of vector glyphs, one Path per character, and runs the
 * page-timeout events when time runs out. The constructor reads layout from the item: ext_3 is the
 * width of wb, ext_1 the minimum glyph width, ext_2 the vertical alignment, text_color the fill,
 * and text the character-to-path-data pairs. Count_Start resets the counters and starts a
 * one-second DispatcherTimer. Each Timer_Tick runs on the UI thread and redraws sp_number, reusing
 * glyph elements from the previous tick through char_path_lst. Count_Stop stops the timer.
 */
using Lib.Model;
using Lib.Trans;
using PhotoApp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using uiitem_base = System.uiitem_base;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PageCountDownNum2.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PageCountDownPath : Grid, ICountDown
    {
        private uiitem_base curr_uiitem = null;

        private int item_wd_min = 0;

        private Brush fill = null;

        private VerticalAlignment verAlign = VerticalAlignment.Center;

        /// <summary>
        /// Filled from uiitem.text; lookups in get_path_by_char always use one character, so only
        /// one-character keys are matched.
        /// </summary>
        private Dictionary<string, string> char_dict = new Dictionary<string, string>();

        private Thread th = null;

        private DispatcherTimer th2 = null;

        private int secAll = 0;
        private int secDone = 0;

        /// <summary>
        /// Holds glyph elements taken off sp_number on the previous tick, so a repeated character
        /// reuses its element and its geometry is not parsed again.
        /// </summary>
        private List<CharPathInfo> char_path_lst = new List<CharPathInfo>();

        public UC_PageCountDownPath(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;

            //实际数字背景区域
            sp_number.Height = uiitem.height;

            wb.Height = uiitem.height;
            wb.Width = StaticTool.ValInt(uiitem.ext_3);

            //实际数字宽度最小值
            item_wd_min = StaticTool.ValInt(uiitem.ext_1);

            fill = StaticTool.ToBrush(curr_uiitem.text_color);

            // ext_2 is cast straight to the enum: 0 is Top, 1 Center, 2 Bottom, 3 Stretch.
            verAlign = (VerticalAlignment)StaticTool.ValInt(uiitem.ext_2);

            if (!string.IsNullOrWhiteSpace(uiitem.text))
            {
                // For text "1:M0,0 L1,1;s:M0,0 L2,2" each entry is split at its first ':'; an
                // entry without ':' is skipped, and a repeated key keeps its last value.
                var arr = uiitem.text.Split(';');
                foreach (var p in arr)
                {
                    var p_idx = p.IndexOf(":");
                    if (p_idx == -1) continue;
                    var p_char = p.Substring(0, p_idx);
                    var d_val = p.Substring(p_idx + 1);
                    char_dict[p_char] = d_val;
                }
            }
        }


        #region ===页面倒计时===
        public void Count_Start()
        {
            Count_Stop();

            #region ===以页面停留时间触发====
            // The timer is created once and reused on every restart, so Timer_Tick is attached
            // only once.
            if (th2 == null)
            {
                th2 = new DispatcherTimer();
                th2.Interval = TimeSpan.FromSeconds(1);
                th2.Tick += Timer_Tick;
            }

            Loger.info($"将启动倒计时长：{secAll.ToString()}秒");

            //--------------------------
            secDone = -1;
            //只取秒为单位时间
            secAll = curr_uiitem.count_down_during_millsec / 1000;

            // A matching entry in Loger.lns_all replaces the configured duration with 6000
            // seconds.
            if (Loger.lns_all.Contains("counter-sec-6000")) secAll = 6000;

            th2.Start();
            #endregion
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // secDone starts at -1, so the first tick shows the full value. With secAll 3 the
            // ticks show 03s, 02s and 01s, and the fourth tick ends the countdown. The first tick
            // comes one interval after Start.
            secDone++;
            if (secDone >= secAll)
            {
                #region ===倒计时结束
                try
                {
                    th2.Stop();

                    if (curr_uiitem.events_after_pagetimeout != null)
                        UI_INST.do_events(curr_uiitem.events_after_pagetimeout);
                }
                catch (Exception)
                {
                    // do nothing
                }
                #endregion
            }
            else
            {
                #region ===倒计时累积===
                try
                {
                    string txt_tmp = (secAll - secDone).ToString().PadLeft(2, '0') + "s";

                    //清空容器
                    foreach (FrameworkElement v in this.sp_number.Children)
                    {
                        // Current elements go back into the pool before the panel is cleared, so
                        // get_path_by_char can hand the same element out again for the same
                        // character.
                        char_path_lst.Add(v.Tag as CharPathInfo);
                    }
                    this.sp_number.Children.Clear();

                    // A character with no entry in char_dict gets no glyph and is left out of the
                    // row.
                    foreach (var c in txt_tmp)
                    {
                        CharPathInfo pa = get_path_by_char(c.ToString());
                        if (pa != null)
                        {
                            this.sp_number.Children.Add(pa.pathbox);
                        }
                    }

                }
                catch (Exception)
                {
                    // do nothing
                }
                #endregion
            }
        }
        #endregion
        #region ===页面倒计时===
        private CharPathInfo get_path_by_char(string c)
        {
            // A pooled element is removed from the pool when it is returned, so no element is
            // handed out twice in one tick.
            CharPathInfo fe1 = char_path_lst.FirstOrDefault(a => a.text == c);
            if (fe1 != null)
            {
                char_path_lst.Remove(fe1);
                return fe1;
            }

            if (!char_dict.ContainsKey(c)) return null;

            var d_val = char_dict[c];

            // MinWidth from ext_1 gives every glyph at least that width in sp_number.
            Border brd = new Border { MinWidth = item_wd_min };

            //取得路径数据，生成Icon
            Path path = new Path
            {
                Fill = fill,
                Data = Geometry.Parse(d_val),
                VerticalAlignment = verAlign,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            brd.Child = path;

            var cp = new CharPathInfo { text = c, pathbox = brd };
            // The Tag links the element back to its CharPathInfo, which Timer_Tick uses to return
            // it to the pool.
            brd.Tag = cp;

            return cp;
        }
        #endregion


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
                    // do nothing
                }
            }
        }

        /// <summary>
        /// Only stops the timer; secDone and secAll are set again by the next Count_Start.
        /// </summary>
        public void Count_Stop()
        {
            if (th2 != null)
            {
                try
                {
                    th2.Stop();
                }
                catch (Exception)
                {
                    // do nothing
                }
            }
        }

    }

    /// <summary>
    /// Pairs a character with the element that draws it; it serves as the pool entry and as that
    /// element's Tag.
    /// </summary>
    public class CharPathInfo
    {
        public string text { get; set; }
        public FrameworkElement pathbox { get; set; }
    }
}
