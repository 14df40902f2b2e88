/*
 * Displays an item's text in a text box whose font size follows the item height, after passing the
 * text through PepeLang.trans. The text is centered with side margins that scale with the item's
 * render scale. The constructor applies the item through UpdateToItemVal, which can later reapply
 * it or take a replacement. UpdateText swaps only the text and can be called from any thread.
 */
using Lib.Model;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// uc_transtextbox.xaml 的交互逻辑
    /// </summary>
    public partial class UC_TransTextBox : Grid, System.IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem;

        public UC_TransTextBox(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            InitializeComponent();

            UpdateToItemVal(curr_uiitem);
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            // A null or non-item argument reapplies the stored item; a real item replaces it.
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

            // Font size is 70% of the item height and is recomputed on each update: a height of 50
            // gives 35.
            tb.FontSize = StaticTool.RoundInt(uiitem.height * 0.7);
            tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : StaticTool.ToBrush(uiitem.text_color);

            if (!string.IsNullOrWhiteSpace(uiitem.text_font))
            {
                string font = uiitem.text_font.Trim().ToLower();
                // A .ttf or .ttc value loads the family named in that file through the
                // "file#family" form, using the lowercased path. Other values name an installed
                // family.
                if (font.EndsWith(".ttf") || font.EndsWith(".ttc"))
                {
                    string name = PhotoApp.Tool.FontHelper.GetFontNameFromTTF(font);
                    tb.FontFamily = new FontFamily(font + "#" + name);
                }
                else
                {
                    tb.FontFamily = new FontFamily(uiitem.text_font);
                }
            }

            tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt));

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

            // Padding and margin are cleared so the viewbox margin below alone sets the side gaps.
            tb.Padding = new Thickness(0, 0, 0, 0);
            tb.Margin = new Thickness(0, 0, 0, 0);
            // Side margins scale with render_scale_x: 11 px at scale 1 and 16.5 px at 1.5.
            vb.Margin = new Thickness(uiitem.render_scale_x * 11, 0, uiitem.render_scale_x * 11, 0);

            tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            tb.VerticalContentAlignment = System.Windows.VerticalAlignment.Center;

            // Disabled clicking makes the box read-only with an invisible selection.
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
            // Marshals to tb's dispatcher, formats without a format string, and logs any error
            // instead of throwing.
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(text, ""));
                }
                catch (Exception exp)
                {
                    Loger.error(exp);
                }
            }));
        }
    }
}
