/*
 * Shows an item's text in a box whose position, size, visibility, colour, font and alignment all
 * come from a uiitem_base. The constructor stores the item and applies it through UpdateToItemVal.
 * For items whose api_lst_str is card-text-move-location, it also reads a padding from the line
 * starting with "Text:" in a cache-cfg file beside the executable. UpdateToItemVal can run again
 * later with a new item, or with null to reapply the stored one. UpdateText replaces only the
 * shown text, on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Net.Sockets;
using System.IO;
using Microsoft.Win32;
using PhotoApp.UI;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_Text.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Text : Grid, IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem = null;
        public UC_Text(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            UpdateToItemVal(curr_uiitem);
            try
            {
                // Padding lines look like "Text: 4,2,0,0": the prefix is removed and the rest is
                // split on commas, giving left 4, top 2, right 0, bottom 0. A missing file, a
                // missing line or a count other than four leaves zero padding.
                if (uiitem.api_lst_str == "card-text-move-location")
                {
                    var margin = new Thickness();
                    var fp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\card.text.move";
                    if (System.IO.File.Exists(fp))
                    {
                        var lines = System.IO.File.ReadAllLines(fp);
                        var pre = "Text:";
                        var line = lines.FirstOrDefault(a => a.Trim().StartsWith(pre));
                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            var arr = line.Trim().Replace(pre, string.Empty).Trim().Split(',');
                            if (arr.Length == 4)
                            {
                                margin = new Thickness(StaticTool.ValInt(arr[0]), StaticTool.ValInt(arr[1]), StaticTool.ValInt(arr[2]), StaticTool.ValInt(arr[3]));
                            }
                        }
                    }
                    tb.Padding = margin;
                }
                else tb.Padding = new Thickness();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base uiitem = p_uiitem as uiitem_base;
            // A null or non-uiitem_base argument reapplies the current item; otherwise the new
            // item replaces it for later calls.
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
            Width = uiitem.width;
            Height = uiitem.height;
            // Applies the configured size; an unset size keeps the template default.
            if (uiitem.text_size > 0) tb.FontSize = uiitem.text_size;
            // Vertical text narrows the box to the font size, so its width holds about one
            // character.
            if (uiitem.text_is_ver)
            {
                tb.Width = tb.FontSize;
            }
            tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : uiitem.text_color.ToBrush();
            if (!string.IsNullOrWhiteSpace(uiitem.text_font)) tb.FontFamily = new FontFamily(uiitem.text_font);
            tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt));
            // Only Left and Right are kept; every other value, Stretch included, centres the text.
            if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Left) vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            else if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Right) vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            else  vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            // Items that don't allow clicking become read-only, and the transparent selection
            // brush hides any highlight a click would still draw.
            tb.IsReadOnly = !uiitem.enable_click;
            if (tb.IsReadOnly) tb.SelectionBrush = Brushes.Transparent;
        }
        public void SubscribeRemove()
        {

        }
        /// <summary>
        /// Queues the change on the box's dispatcher so callers on other threads can use it. Errors
        /// in formatting or translation are logged, not thrown. Unlike UpdateToItemVal, this path
        /// does not pass the item's text_fmt.
        /// </summary>
        public async void UpdateText(string text)
        {
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(text));
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }));
        }
    }
}
