using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using TextBox = Windows.UI.Xaml.Controls.TextBox;

namespace PhotoApp.UC
{
    /// <summary>
    /// UWP form of 004's UC_TransTextBox (Ext item "TransTextBox"): a transparent text box whose
    /// text is the item's (formatted and translated), font size 70% of the item height, editable
    /// only when the item is clickable. UC_Viewbox_Corner_Visual_Uwp focuses it at the pressed
    /// point (FocusByLocX) and leaves it (FocusLeave, which keeps the typed text in the item).
    /// </summary>
    public class UC_TransTextBox_Uwp : Grid
    {
        uiitem_base curr_uiitem;
        TextBox tb;

        public UC_TransTextBox_Uwp(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            var clear = "0,0,0,0".ToBrush_Uwp();
            tb = new TextBox
            {
                Background = clear,
                BorderThickness = new Thickness(0),
                Padding = new Thickness(0),
                AcceptsReturn = false,
                VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
            };
            // Every visual state of the box keeps the transparent background (as UC_Text_Uwp does).
            foreach (var key in new[] { "TextControlBackground", "TextControlBackgroundPointerOver", "TextControlBackgroundFocused", "TextControlBackgroundDisabled",
                "TextControlBorderBrush", "TextControlBorderBrushPointerOver", "TextControlBorderBrushFocused", "TextControlBorderBrushDisabled" })
                tb.Resources[key] = clear;
            Children.Add(tb);
            UpdateToItemVal(uiitem);
        }

        public void UpdateToItemVal(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Visibility = uiitem.visible ? Visibility.Visible : Visibility.Collapsed;
            Width = uiitem.width;
            Height = uiitem.height;
            tb.FontSize = font_size(uiitem);
            var fore = string.IsNullOrEmpty(uiitem.text_color) ? "255,0,0,0".ToBrush_Uwp() : uiitem.text_color.ToBrush_Uwp();
            tb.Foreground = fore;
            tb.Resources["TextControlForeground"] = fore;
            tb.Resources["TextControlForegroundFocused"] = fore;
            if (!string.IsNullOrWhiteSpace(uiitem.text_font)) tb.FontFamily = new FontFamily(uiitem.text_font);
            tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt));
            tb.TextAlignment = uiitem.horizontalAlignment == System.HorizontalAlignment.Left ? TextAlignment.Left
                : uiitem.horizontalAlignment == System.HorizontalAlignment.Right ? TextAlignment.Right : TextAlignment.Center;
            tb.Margin = new Thickness(uiitem.render_scale_x * 11, 0, uiitem.render_scale_x * 11, 0);
            tb.IsReadOnly = !uiitem.enable_click;
        }

        private static double font_size(uiitem_base uiitem)
        {
            return Math.Max(1, StaticTool.RoundInt(uiitem.height * 0.7));
        }

        /// <summary>
        /// The width the item's text takes at its font size, with the side margins: a new
        /// TransTextBox is made as wide as its text.
        /// </summary>
        public static double get_display_height(uiitem_base uiitem)
        {
            var t = new TextBlock
            {
                FontSize = font_size(uiitem),
                Text = PepeLang.trans(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt)),
            };
            if (!string.IsNullOrWhiteSpace(uiitem.text_font)) t.FontFamily = new FontFamily(uiitem.text_font);
            t.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            return t.DesiredSize.Width + uiitem.render_scale_x * 22;
        }

        /// <summary>
        /// Focuses the box with the caret at the character nearest to x (relative to the control).
        /// </summary>
        public void FocusByLocX(int x)
        {
            tb.Focus(FocusState.Programmatic);
            int best = tb.Text.Length;
            double best_d = double.MaxValue;
            double tx = x - tb.Margin.Left;
            for (int i = 0; i <= tb.Text.Length; i++)
            {
                var r = tb.GetRectFromCharacterIndex(Math.Min(i, Math.Max(0, tb.Text.Length - 1)), i == tb.Text.Length);
                double d = Math.Abs(r.X - tx);
                if (d < best_d) { best_d = d; best = i; }
            }
            tb.Select(best, 0);
        }

        /// <summary>
        /// Leaves the box: the typed text becomes the item's text and the box loses the focus.
        /// </summary>
        public void FocusLeave()
        {
            if (!tb.IsReadOnly) curr_uiitem.text = tb.Text;
            tb.Select(0, 0);
            tb.IsEnabled = false;
            tb.IsEnabled = true;
        }
    }
}
