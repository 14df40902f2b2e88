using System.Globalization;
using System.Windows.Data;

namespace PhotoApp.Pages
{
    /// <summary>
    /// The converter Page_Set_ClientControl.xaml declares as resource "avt" (no binding of the page uses it):
    /// shows a device-group value as its text.
    /// </summary>
    public class Cvt_DevG2Str : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return StaticTool.ValStr(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
