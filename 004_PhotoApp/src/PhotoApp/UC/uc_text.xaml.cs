/*
 * Displays a text box whose position, size, visibility, font, color, alignment and editability
 * come from a UI item. The constructor applies the item through UpdateToItemVal and then sets the
 * padding, which only the card-text-move-location item reads from a config file. UpdateToItemVal
 * can later swap in a new item or reapply the current one. UpdateText replaces only the text and
 * can be called from any thread.
 */
using Lib.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    public partial class UC_Text : Grid, System.IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem;
        public UC_Text(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            UpdateToItemVal(curr_uiitem);

            try
            {
                // For this item, padding comes from cache-cfg\card.text.move in the app folder.
                // The first line starting with "Text:" holds left, top, right and bottom, so
                // "Text: 5,10,0,0" gives Thickness(5,10,0,0). A missing file, a missing line or a
                // count other than four leaves zero padding.
                if (uiitem.api_lst_str == "card-text-move-location")
                {
                    Thickness th_padding = new Thickness();
                    string file_txt_pos = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\card.text.move";
                    if (System.IO.File.Exists(file_txt_pos))
                    {
                        string[] vals = System.IO.File.ReadAllLines(file_txt_pos);
                        string pre = "Text:";
                        string find_one = vals.FirstOrDefault(a => a.Trim().StartsWith(pre));
                        if (!string.IsNullOrWhiteSpace(find_one))
                        {
                            string[] vs = find_one.Trim().Replace(pre, string.Empty).Trim().Split(',');
                            if (vs.Length == 4)
                            {
                                th_padding = new Thickness(StaticTool.ValInt(vs[0]), StaticTool.ValInt(vs[1]), StaticTool.ValInt(vs[2]), StaticTool.ValInt(vs[3]));
                            }
                        }
                    }
                    tb.Padding = th_padding;
                }
                else
                {
                    tb.Padding = new Thickness();
                }
            }
            catch (System.Exception exp)
            {
                Loger.error(exp);
            }
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            // A null or non-item argument reapplies the stored item; a real item replaces it for
            // later calls.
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
            if (uiitem.visible)
            {
                this.Visibility = Visibility.Visible;
            }
            else
            {
                this.Visibility = Visibility.Collapsed;
            }

            this.Width = uiitem.width;
            this.Height = uiitem.height;

            // Applies the configured size; an unset size keeps the template default.
            if (uiitem.text_size > 0)
            {
                tb.FontSize = uiitem.text_size;
            }
            if (uiitem.text_is_ver)
            {
                // For vertical text, the box is narrowed to one font size wide.
                tb.Width = tb.FontSize;
            }
            tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : StaticTool.ToBrush(uiitem.text_color);

            if (!string.IsNullOrWhiteSpace(uiitem.text_font))
            {
                string type = uiitem.text_font.Trim().ToLower();
                // A .ttf or .ttc value is a font file. WPF's "file#family" form loads the family
                // named inside it, and FontHelper looks that name up. The path is used lowercased,
                // while other values are taken as an installed family name with their case kept.
                if (type.EndsWith(".ttf") || type.EndsWith(".ttc"))
                {
                    string p_file = type;
                    string name = PhotoApp.Tool.FontHelper.GetFontNameFromTTF(p_file);
                    tb.FontFamily = new FontFamily(type + "#" + name);
                }
                else
                {
                    tb.FontFamily = new FontFamily(uiitem.text_font);
                }
            }

            // The text is formatted with text_fmt and then passed through TranHelper.trans.
            tb.Text = TranHelper.trans(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt));

            // Any alignment other than Left or Right centers the viewbox.
            if (uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
            {
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            }
            else if (uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
            {
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            }
            else
            {
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            }

            // When clicking is disabled, the box is read-only and its selection highlight is
            // transparent, so selecting shows nothing.
            tb.IsReadOnly = !uiitem.enable_click;
            if (tb.IsReadOnly)
            {
                tb.SelectionBrush = Brushes.Transparent;
            }
        }

        public void SubscribeRemove()
        {
        }

        public async void UpdateText(string text)
        {
            // Runs on tb's dispatcher, so callers on other threads can use it, and the text gets
            // no format string. The await finishes once the UI thread has run the update, and
            // errors are logged rather than thrown.
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = TranHelper.trans(FileNameHelper.GetFmtName(text, ""));
                }
                catch (System.Exception exp)
                {
                    Loger.error(exp);
                }
            }));
        }
    }
}
