using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// Image picker (Ext item "SltImg"): the images of ext_2 (comma list of paths); the chosen
    /// path is kept under ext_3.
    /// </summary>
    public class UC_SltImg_Uwp : UC_SltList_Uwp
    {
        public UC_SltImg_Uwp(uiitem_base uiitem) : base(uiitem)
        {
            SetValues(StaticTool.ValStr(uiitem.ext_2).Split(','));
        }

        protected override UIElement CreateCell(string value)
        {
            var img = new Image { Stretch = Windows.UI.Xaml.Media.Stretch.Uniform, Margin = new Thickness(4) };
            img.ToBitmapImg_Static_uwp(value);
            return img;
        }
    }
}
