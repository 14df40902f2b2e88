/*
 * Draws an item's text as a row of one-character text blocks with a fixed left gap before each.
 * When an outline thickness is configured, it hides that row and shows a single outlined text
 * block instead. UpdateToItemVal reads layout, colours and font, the gap from ext_2 and the stroke
 * settings from ext_1. It then clears text_last and calls UpdateText, so the row is rebuilt with
 * the new styling. UpdateText queues the rebuild on the dispatcher and reuses text blocks from
 * cache_tb_lst instead of creating new ones each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Net.Sockets;
using Microsoft.Win32;
using PhotoApp.UI;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_Text_Split.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Text_Split : Grid, IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem = null;
        public UC_Text_Split(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            UpdateToItemVal(curr_uiitem);
        }
        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
            {
                uiitem = curr_uiitem;
            }
            else
            {
                curr_uiitem = uiitem;
            }
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            if (uiitem.visible) Visibility = System.Windows.Visibility.Visible;
            else Visibility = System.Windows.Visibility.Collapsed;
            gridp.HorizontalAlignment = (System.Windows.HorizontalAlignment)uiitem.horizontalAlignment.GetHashCode();
            gridp.VerticalAlignment = (System.Windows.VerticalAlignment)uiitem.verticalAlignment.GetHashCode();
            Width = uiitem.width;
            Height = uiitem.height;
            // Colour and font are kept in fields because UpdateText applies them to each character
            // block.
            text_font_textcolor = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : uiitem.text_color.ToBrush();
            if (!string.IsNullOrWhiteSpace(uiitem.text_font)) text_font_family = new FontFamily(uiitem.text_font);
            // The gap comes from ext_2 with its "text-split:" prefix removed, so "text-split:4"
            // puts 4 units left of every character.
            text_split = StaticTool.ValStr(curr_uiitem.ext_2).Replace("text-split:", "").ValInt();
            var text = FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt);
            text_last = null;
            UpdateText(text);
            if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Left) vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            else if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Right) vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            else vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            Brush strokeColor = Brushes.Transparent;
            int strokeThick = 0;
            // ext_1 holds key:value pairs separated by semicolons, such as
            // "stroke-color:Red;stroke-thick:2". Pieces without a colon are skipped and unknown
            // keys are ignored.
            var arr = StaticTool.ValStr(uiitem.ext_1).Split(';');
            foreach (var arrItem in arr)
            {
                var tmp = arrItem.Split(':');
                if (tmp.Length < 2)
                {
                    continue;
                }
                if (tmp[0] == "stroke-color") strokeColor = tmp[1].ToBrush();
                if (tmp[0] == "stroke-thick") strokeThick = tmp[1].ValInt();
            }
            // A positive thickness hides the per-character row and shows the outlined block in its
            // place.
            if (strokeThick > 0)
            {
                spContainer.Visibility = Visibility.Collapsed;
                // A new outlined block is added only when the grid's last child isn't one already;
                // otherwise the existing tbLine is restyled.
                if (gridp.Children.Count == 0 || !(gridp.Children[gridp.Children.Count - 1] is OutlinedTextBlock))
                {
                    // Sized to 0.75 of the height, so a box 40 high gets 30. It starts with the
                    // untranslated text. The UpdateText queued above runs after this method
                    // returns and, since tbLine is set by then, gives it the translated text.
                    tbLine = new OutlinedTextBlock()
                    {
                        Text = text,
                        Stroke = strokeColor,
                        StrokeThickness = strokeThick,
                        Fill = uiitem.text_color.ToBrush(),
                        FontWeight = FontWeights.ExtraBold,
                        FontSize = (uiitem.height * 0.75).RoundInt(),
                        Width = uiitem.width,
                        Height = uiitem.height,
                    };
                    gridp.Children.Add(tbLine);
                }
                else if (tbLine != null)
                {
                    tbLine.Text = PepeLang.trans(text);
                    tbLine.Stroke = strokeColor;
                    tbLine.StrokeThickness = strokeThick;
                    tbLine.Fill = uiitem.text_color.ToBrush();
                }
            }
            else
            {
                // Without a stroke, the row is shown again and the outlined block is removed, so a
                // later stroke setting creates a fresh one.
                spContainer.Visibility = Visibility.Visible;
                if (tbLine != null)
                {
                    gridp.Children.Remove(tbLine);
                    tbLine = null;
                }
            }
        }


        public void SubscribeRemove()
        {

        }
        FontFamily text_font_family = new FontFamily("微软雅黑");
        Brush text_font_textcolor = Brushes.Black;
        /// <summary>
        /// Left margin, in units, placed before each character block.
        /// </summary>
        int text_split = 0;
        OutlinedTextBlock tbLine = null;
        string text_last = "";
        /// <summary>
        /// Repeat calls with the same formatted text return at once, so the row is rebuilt only
        /// when the text changes or UpdateToItemVal clears text_last to apply new styling.
        /// </summary>
        public async void UpdateText(string text)
        {
            text = FileNameHelper.GetFmtName(text.ValStr());
            if (text == text_last) return;
            text_last = text;
            // The gap is copied now, so the queued rebuild uses the value current at call time.
            var split = text_split;
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Every current block goes back to the pool before the row is cleared, so a
                    // text of the same length reuses all of them.
                    foreach (TextBlock item in spContainer.Children)
                    {
                        cache_tb_lst.Add(item);
                    }
                    spContainer.Children.Clear();
                    if (!string.IsNullOrWhiteSpace(text))
                    {
                        // One block per character: "AB" with a gap of 4 gives two blocks, each
                        // with a left margin of 4.
                        foreach (char item in text)
                        {
                            TextBlock tb = null;
                            if (cache_tb_lst.Any())
                            {
                                tb = cache_tb_lst.First();
                                cache_tb_lst.Remove(tb);
                            }
                            else
                            {
                                tb = new TextBlock();
                            }
                            spContainer.Children.Add(tb);
                            tb.Text = PepeLang.trans(item.ToString());
                            tb.Margin = new Thickness(split, 0, 0, 0);
                            tb.Foreground = text_font_textcolor;
                            tb.FontFamily = text_font_family;
                        }
                    }
                    // Keeps the outlined block in step with the row when stroke mode is on.
                    if (tbLine != null) tbLine.Text = PepeLang.trans(text);

                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }));
        }
        /// <summary>
        /// Pool of detached character blocks, filled from the row at each rebuild and drained as
        /// characters need them.
        /// </summary>
        List<TextBlock> cache_tb_lst = new List<TextBlock>();
    }
}
