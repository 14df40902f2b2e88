using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// Font picker (Ext item "SltText"): a sample (the item's text, else "Aa") in each font of
    /// ext_2 (comma list of font families); the chosen family is kept under ext_3. do_set_color
    /// paints the samples in the current text colour.
    /// </summary>
    public class UC_SltFont_Uwp : UC_SltList_Uwp
    {
        public UC_SltFont_Uwp(uiitem_base uiitem) : base(uiitem)
        {
            SetValues(StaticTool.ValStr(uiitem.ext_2).Split(','));
        }

        protected override UIElement CreateCell(string value)
        {
            var vb = new Viewbox { Margin = new Thickness(4) };
            vb.Child = new TextBlock
            {
                Text = string.IsNullOrWhiteSpace(puiitem.text) ? "Aa" : puiitem.text,
                FontFamily = new FontFamily(value),
                Foreground = StaticTool.ValStr(puiitem.text_color) == "" ? "255,0,0,0".ToBrush_Uwp() : puiitem.text_color.ToBrush_Uwp(),
            };
            return vb;
        }

        public void do_set_color(Windows.UI.Color cr)
        {
            foreach (var g in cells)
                foreach (var child in g.Children)
                    if (child is Viewbox vb && vb.Child is TextBlock tb) tb.Foreground = new SolidColorBrush(cr);
        }
    }
}
