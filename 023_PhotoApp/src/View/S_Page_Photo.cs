using System.Windows;
using System.Windows.Controls;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    public partial class S_Page_Photo
    {
        public S_Page_Photo() {}
    }
    
}
