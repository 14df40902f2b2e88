using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// A plain label (Text item with ext_3 "PureText"): the item's text in its colour and font, aligned as the item says, without the TextBox and Viewbox of UC_Text_Uwp.
    /// </summary>
    public class UC_TextPure_Uwp : Grid
    {
        uiitem_base curr_uiitem = null;
        TextBlock tb = null;

        public UC_TextPure_Uwp(uiitem_base item)
        {
            curr_uiitem = item;
            tb = new TextBlock
            {
                Text = StaticTool.ValStr(item.text),
                TextWrapping = TextWrapping.NoWrap,
                Foreground = StaticTool.ValStr(item.text_color) == "" ? "255,0,0,0".ToBrush_Uwp() : item.text_color.ToBrush_Uwp(),
                TextAlignment = item.horizontalAlignment == System.HorizontalAlignment.Center ? TextAlignment.Center
                    : item.horizontalAlignment == System.HorizontalAlignment.Left ? TextAlignment.Left : TextAlignment.Right,
                VerticalAlignment = (Windows.UI.Xaml.VerticalAlignment)(int)item.verticalAlignment,
            };
            // One line as high as the item (as UC_Text_Uwp sizes its text), in the item's font.
            if (item.height > 0) tb.FontSize = item.height;
            if (!string.IsNullOrWhiteSpace(item.text_font)) tb.FontFamily = new Windows.UI.Xaml.Media.FontFamily(item.text_font);
            Background = StaticTool.ValStr(item.bg_color) == "" ? "0,0,0,0".ToBrush_Uwp() : item.bg_color.ToBrush_Uwp();
            Children.Add(tb);
        }
    }
}
