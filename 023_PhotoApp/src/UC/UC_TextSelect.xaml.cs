/*
 * Offers a drop-down of choices for an item and keeps every element sharing its uicode on the same
 * choice. UpdateToItemVal rebuilds the list with the item's text first, followed by the
 * whitespace-separated words in file_path, then selects the item's text. A selection change is
 * copied to sibling elements the same way the text input control copies edits. UpdateText selects
 * a value from outside. For card-text-move-location items, padding is applied to the content
 * presenter when it loads, from the "TextSelect:" line of the cache-cfg file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PhotoApp.UI;
using PhotoApp.Tool;
using System.Text.RegularExpressions;
using System.IO;
using HorizontalAlignment = System.Windows.HorizontalAlignment;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_TextSelect.xaml 的交互逻辑
    /// </summary>
    public partial class UC_TextSelect : Grid, IMsgManager, IReset, IText
    {
        /// <summary>
        /// Shared by all instances: maps a file_path to the first non-blank default text seen for
        /// it. Later items with the same path never overwrite that entry.
        /// </summary>
        public static Dictionary<string, string> default_text_dict = new Dictionary<string, string>();
        uiitem_base curr_uiitem = null;
        public UC_TextSelect(uiitem_base uiitem)
        {
            this.curr_uiitem = uiitem;
            InitializeComponent();
            tb.SelectionChanged += Tb_SelectionChanged;
            UpdateToItemVal(curr_uiitem);
        }
        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base _uiitem = p_uiitem as uiitem_base;
            if (_uiitem == null)
            {
                _uiitem = curr_uiitem;
            }
            else
            {
                curr_uiitem = _uiitem;
            }
            Canvas.SetLeft(this, _uiitem.left);
            Canvas.SetTop(this, _uiitem.top);
            tb.Width = _uiitem.width;
            tb.Height = _uiitem.height;
            // The font is sized to 0.8 of the height, so a box 30 high gets 24.
            tb.FontSize = (_uiitem.height * 0.8).RoundInt() ;
            if (_uiitem.text_is_ver)
            {
                tb.Width = tb.FontSize;
            }
            if ((HorizontalAlignment)_uiitem.horizontalAlignment == HorizontalAlignment.Left) tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left;
            else if ((HorizontalAlignment)_uiitem.horizontalAlignment == HorizontalAlignment.Right) tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Right;
            else tb.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center;
            tb.Foreground = Brushes.Black;
            if (!string.IsNullOrWhiteSpace(_uiitem.text_font)) tb.FontFamily = new FontFamily(_uiitem.text_font);
            var path = _uiitem.file_path;
            // The list is rebuilt on every call, so repeated calls don't pile up copies of earlier
            // entries.
            tb.Items.Clear();
            var def = _uiitem.text.ValStr();
            // A blank text adds no leading entry and records no default for the path.
            if (!string.IsNullOrWhiteSpace(def))
            {
                tb.Items.Add(def);
                if (path != null && !default_text_dict.ContainsKey(path))
                {
                    default_text_dict[path] = def;
                }
            }
            // file_path is split on runs of whitespace and blank pieces are dropped, so "Red
            // Green Blue" adds three entries.
            foreach (var item in Regex.Split(_uiitem.file_path.ValStr(), @"[\s]+").Where(a=>!string.IsNullOrWhiteSpace(a)))
            {
                tb.Items.Add(item);
            }
            tb.SelectedItem = _uiitem.text;
            tb.FontWeight = FontWeights.Bold;
        }

        /// <summary>
        /// Copies the chosen value to all items with the same uicode and refreshes the other
        /// controls. change_go is cleared during each refresh, so a sibling's own SelectionChanged
        /// returns without copying back. The finally restores the flag, including on this item,
        /// which only has its text stored.
        /// </summary>
        private void Tb_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!curr_uiitem.change_go) return;
            this.begin_do_ui(() =>
            {
                var val = (sender as ComboBox).Text;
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
        /// Selects the formatted value on the UI thread and logs any error.
        /// </summary>
        public async void UpdateText(string text)
        {
            await tb.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    tb.SelectedItem = (FileNameHelper.GetFmtName(text.ValStr()));
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }));
        }

        /// <summary>
        /// Handles a content presenter's Loaded event. Unlike the other text controls, the padding
        /// goes on the presenter's Margin: "TextSelect: 10,0,0,0" shifts the content 10 to the
        /// right. Any other item gets a zero margin.
        /// </summary>
        private void contentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (curr_uiitem.api_lst_str == "card-text-move-location")
                {
                    var margin = new Thickness();
                    var fp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\card.text.move";
                    if (System.IO.File.Exists(fp))
                    {
                        var lines = System.IO.File.ReadAllLines(fp);
                        var pre = "TextSelect:";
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
                    (sender as ContentPresenter).Margin = margin;
                }
                else (sender as ContentPresenter).Margin = new Thickness();
            }catch(Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
