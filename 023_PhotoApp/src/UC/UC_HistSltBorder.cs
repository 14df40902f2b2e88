using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// The borders a history photo can be given (Ext item "HistSltBorder"): the history page sets
    /// the style's border images with SetImageList (GlobalInfo.HistSltBorder); the chosen border's
    /// path is kept under ext_3 and the item's events_after_sltone run.
    /// </summary>
    public class UC_HistSltBorder : UC_Uwp.UC_SltList_Uwp
    {
        public UC_HistSltBorder(uiitem_base uiitem) : base(uiitem)
        {
        }

        public void SetImageList(List<string> imgs)
        {
            SetValues(imgs);
        }

        protected override UIElement CreateCell(string value)
        {
            var img = new Image { Stretch = Windows.UI.Xaml.Media.Stretch.Uniform, Margin = new Thickness(4) };
            img.ToBitmapImg_Static_uwp(value);
            return img;
        }
    }
}
