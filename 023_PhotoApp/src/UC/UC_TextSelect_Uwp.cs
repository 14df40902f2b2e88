/*
 * A drop-down list placed on a Canvas whose options come from the item: its text as the first
 * entry, followed by each whitespace-separated word of file_path. The class is itself the
 * ComboBox, reached through tb, and UpdateToItemVal rebuilds the option list each time it runs.
 * Choosing an entry raises Tb_SelectionChanged, which copies the shown text to every element
 * sharing the item's uicode, using the same change_go guard as the text input. UpdateText selects
 * an entry by its text, and contentPresenter_Loaded applies an optional margin from the config
 * file.
 */
namespace PhotoApp.UC
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices.WindowsRuntime;
    using System.Text.RegularExpressions;
    using Windows.Foundation;
    using Windows.UI;
    using Windows.UI.Core;
    using Windows.UI.Text;
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using Windows.UI.Xaml.Media;

    public class UC_TextSelect_Uwp : ComboBox, IMsgManager, IReset, IText
    {
        /// <summary>
        /// Shared by all instances: maps an item's file_path to the first default text recorded for
        /// it.
        /// </summary>
        public static Dictionary<string, string> default_text_dict = new Dictionary<string, string>();

        public static Dictionary<string, List<string>> lst_text_dict = new Dictionary<string, List<string>>();
        private uiitem_base curr_uiitem = null;

        internal ComboBox tb = null;


        public UC_TextSelect_Uwp(uiitem_base uiitem)
        {
            try
            {
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_TextSelect_Uwp(uiitem);

                this.curr_uiitem = uiitem;
                this.BorderThickness = new Thickness(1);
                // tb points at this control itself, so the tb members used below act on this
                // ComboBox.
                tb = this;
                tb.SelectionChanged += Tb_SelectionChanged;
                this.UpdateToItemVal(this.curr_uiitem);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                if (p_uiitem is uiitem_base == false)
                {
                    p_uiitem = this.curr_uiitem;
                }
                else
                {
                    this.curr_uiitem = p_uiitem as uiitem_base;
                }

                Canvas.SetLeft(this, this.curr_uiitem.left);
                Canvas.SetTop(this, this.curr_uiitem.top);

                tb.Width = this.curr_uiitem.width;
                tb.Height = this.curr_uiitem.height;
                // The font fills 80% of the height, rounded: a height of 30 gives 24.
                tb.FontSize = StaticTool.RoundInt(this.curr_uiitem.height * 0.8);

                if (this.curr_uiitem.text_is_ver)
                {
                    this.tb.Width = this.tb.FontSize;
                }
                if (this.curr_uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Left;
                else if (this.curr_uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Right;
                else
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;

                // The text color is always a fixed color string here; the item's text_color is not
                // used.
                this.tb.Foreground = StaticToolUwp.ToBrush_Uwp("255,0,0,0");
                if (string.IsNullOrWhiteSpace(this.curr_uiitem.text_font) == false) this.tb.FontFamily = new FontFamily(this.curr_uiitem.text_font);


                var dirname1 = this.curr_uiitem.file_path;
                // Clearing first keeps repeated calls from stacking duplicate entries.
                tb.Items.Clear();
                string defaultText = StaticTool.ValStr(this.curr_uiitem.text);
                if (string.IsNullOrWhiteSpace(defaultText) == false)
                {
                    tb.Items.Add(defaultText);
                    // Only the first default text seen for a given file_path is kept; later
                    // instances with the same file_path do not overwrite it.
                    if (dirname1 != null && default_text_dict.ContainsKey(dirname1) == false)
                    {
                        default_text_dict[dirname1] = defaultText;
                    }
                }


                // file_path is split on any run of whitespace, and blank pieces are dropped.
                // Example: text "Any" with file_path "Red Blue\nGreen" gives the entries "Any",
                // "Red", "Blue" and "Green".
                foreach (var line1 in Regex.Split(StaticTool.ValStr(this.curr_uiitem.file_path), "[\\s]+").Where(a => string.IsNullOrWhiteSpace(a) == false))
                {
                    tb.Items.Add(line1);
                }

                // Selects the entry equal to the raw item text, which is the default entry when
                // text is set.
                tb.SelectedItem = this.curr_uiitem.text;
                tb.FontWeight = FontWeights.Bold;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void Tb_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Returns while change_go is false; the loop below sets that flag on each item it
            // updates. Unlike the text input, enable_click is not checked here.
            if (this.curr_uiitem.change_go == false) return;
            this.begin_do_ui(() =>
            {
                try
                {
                    // The ComboBox Text is read when the deferred action runs, 200 after the
                    // change.
                    var str = (sender as ComboBox).Text;
                    foreach (System.Windows.FrameworkElement uie in UI_INST.uielement_uiitem_id_fe.Values)
                    {
                        var item = uie.DataContext as uiitem_base;
                        if (item == null) continue;
                        // Only items sharing this item's uicode are updated.
                        if (item.uicode != this.curr_uiitem.uicode) continue;
                        try
                        {
                            // change_go is restored in finally, including for the own item, which
                            // is skipped after its text is stored.
                            item.change_go = false;
                            item.text = str;
                            if (item == this.curr_uiitem)
                            {
                                continue;
                            }
                            UI_INST.correct_fe_update_to_itemval(item, UI_INST.uielement_uiitem_id_fe[item.id]);
                        }
                        finally
                        {
                            item.change_go = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 200);
        }

        public void SubscribeRemove()
        {
        }


        public void UpdateText(string text)
        {
            this.begin_do_ui(() =>
            {
                try
                {
                    // Selects the entry matching the formatted text; unlike the text input, no
                    // translation is applied.
                    tb.SelectedItem = StaticTool.ValStr(text).GetFmtName("");
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        private void contentPresenter_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the same config file as the text input but uses the "TextSelect:" line. It
                // is applied as the margin of the ContentPresenter that raised the event. Four
                // comma-separated numbers map to left, top, right and bottom; anything else leaves
                // the margin at zero.
                if (this.curr_uiitem.api_lst_str == "card-text-move-location")
                {
                    var margin = new Thickness();
                    var fl = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\card.text.move";
                    if (System.IO.File.Exists(fl))
                    {
                        var lns = System.IO.File.ReadAllLines(fl);
                        var pre = "TextSelect:";
                        var ln1 = lns.FirstOrDefault(a => a.Trim().StartsWith(pre));
                        if (string.IsNullOrWhiteSpace(ln1) == false)
                        {
                            var spl1 = ln1.Trim().Replace(pre, string.Empty).Trim().Split(new char[] { ',' });
                            if (spl1.Length == 4)
                            {
                                margin = new Thickness(StaticTool.ValInt(spl1[0]), StaticTool.ValInt(spl1[1]), StaticTool.ValInt(spl1[2]), StaticTool.ValInt(spl1[3]));
                            }
                        }
                    }
                    (sender as ContentPresenter).Margin = margin;
                }
                else
                    (sender as ContentPresenter).Margin = new Thickness();
            }
            catch (Exception ex)
            {

                Loger.error(ex);
            }
        }
    }

}
