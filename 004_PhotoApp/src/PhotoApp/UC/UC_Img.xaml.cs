/*
 * A Border-based control whose constructor only initializes its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_Img.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Img : Border
    {

        public UC_Img(uiitem_base ui)
        { 
            InitializeComponent();
        }

    }
}
