/*
 * Edits an item's text in a box laid out from a uiitem_base, and copies each edit to every other
 * element on screen with the same uicode. The constructor hooks the text, focus and mouse events
 * and applies the item through UpdateToItemVal. For card-text-move-location items, it also reads
 * padding from the "TextInput:" line of a cache-cfg file. Clicking a clickable box selects its
 * text, focuses it and asks TouchKeyBoardHelper to show; pressing or focusing it raises
 * UI_INST.Focus_TextBox_Going. UpdateText sets the text from outside, on the UI thread.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using PhotoApp.UI;
using PhotoApp.Tool;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_TextInput.xaml 的交互逻辑
    /// </summary>
    public partial class UC_TextInput : Grid, IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem = null;
        public UC_TextInput(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            tb.TextChanged += Tb_TextChanged;
            tb.GotFocus += Tb_GotFocus;
            tb.PreviewMouseDown += Tb_PreviewMouseDown;
            UpdateToItemVal(curr_uiitem);
            try
            {
                // Uses the same padding format as the plain text control: "TextInput: 0,6,0,0"
                // gives a top padding of 6. Without a four-value line, the padding stays zero.
                if (uiitem.api_lst_str == "card-text-move-location")
                {
                    var margin = new Thickness();
                    var fp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\card.text.move";
                    if (System.IO.File.Exists(fp))
                    {
                        var lines = System.IO.File.ReadAllLines(fp);
                        var pre = "TextInput:";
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

        /// <summary>
        /// Sets the shared flag on press as well as on focus. Non-clickable items leave the flag
        /// untouched.
        /// </summary>
        private void Tb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!curr_uiitem.enable_click) return;
            UI_INST.Focus_TextBox_Going = true;
        }

        private void Tb_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!curr_uiitem.enable_click) return;
            UI_INST.Focus_TextBox_Going = true;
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
            tb.Width = uiitem.width;
            tb.Height = uiitem.height;
            // Font size follows the height: a box 40 high gets (40 * 0.7) rounded, which is 28.
            tb.FontSize = (uiitem.height * 0.7).RoundInt();
            if (uiitem.text_is_ver)
            {
                tb.Width = tb.FontSize;
            }
            if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Left) tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            else if ((HorizontalAlignment)uiitem.horizontalAlignment == HorizontalAlignment.Right) tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            else tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            tb.Foreground = string.IsNullOrEmpty(uiitem.text_color) ? Brushes.Black : uiitem.text_color.ToBrush();
            tb.Background = string.IsNullOrEmpty(uiitem.bg_color) ? Brushes.Transparent : uiitem.bg_color.ToBrush();
            if (!string.IsNullOrWhiteSpace(uiitem.text_font)) tb.FontFamily = new FontFamily(uiitem.text_font);
            tb.Text = PepeLang.trans(uiitem.text);
            tb.CaretBrush = tb.Foreground;
            // Removing the handler before adding it keeps exactly one subscription, however many
            // times UpdateToItemVal runs.
            tb.PreviewMouseLeftButtonUp -= Tb_MouseLeftButtonUp;
            tb.PreviewMouseLeftButtonUp += Tb_MouseLeftButtonUp;
            tb.IsReadOnly = !uiitem.enable_click;
            if (tb.IsReadOnly)
            {
                tb.SelectionBrush = Brushes.Transparent;
            }
        }

        /// <summary>
        /// Does nothing for non-clickable items. Otherwise it schedules select-all plus focus
        /// through begin_do_ui, and showing the touch keyboard through do_thread_action.
        /// </summary>
        private void Tb_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!curr_uiitem.enable_click) return;
            this.begin_do_ui(() =>
            {
                tb.SelectAll();
                tb.Focus();
            }, 200);
            this.do_thread_action(() =>
            {
                TouchKeyBoardHelper.Show();
            },100);
        }

        /// <summary>
        /// Copies the new text to every element whose item shares this uicode. change_go is cleared
        /// on each target while its control refreshes, so the TextChanged that refresh raises in a
        /// sibling returns at once instead of echoing back. The finally restores the flag on every
        /// target, including this item.
        /// </summary>
        private void Tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!curr_uiitem.change_go) return;
            if (!curr_uiitem.enable_click) return;
            this.begin_do_ui(() =>
            {
                var val = (sender as TextBox).Text;
                foreach (var uielement in UI_INST.uielement_uiitem_id_fe.Values)
                {
                    var item = uielement.DataContext as uiitem_base;
                    if (item == null) continue;
                    if (item.uicode == curr_uiitem.uicode)
                    {
                        try
                        {
                            item.change_go = false;
                            item.text = val;
                            // This control already shows the text, so it only gets its text
                            // stored; the continue still runs the finally.
                            if (item == curr_uiitem) continue;
                            UI_INST.correct_fe_update_to_itemval(item, UI_INST.uielement_uiitem_id_fe[item.id]);
                        }
                        finally
                        {
                            item.change_go = true;
                        }
                    }
                }
            }, 200);
        }

        public void SubscribeRemove()
        {

        }
        /// <summary>
        /// Sets the formatted, translated text on the UI thread. A card-text-move-location item
        /// that isn't clickable is then left empty.
        /// </summary>
        public async void UpdateText(string text)
        {
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(text.ValStr()));
                    if (curr_uiitem.api_lst_str == "card-text-move-location" && !curr_uiitem.enable_click)
                    {
                        tb.Text = string.Empty;
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }));
        }
    }
}
