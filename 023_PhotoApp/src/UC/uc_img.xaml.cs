/*
 * A Border-based image background element whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.UC
{
    /// <summary>
    /// 图片背景
    /// </summary>
    public partial class UC_Img:Border
    {
        public UC_Img(uiitem_base ui)
        {
            InitializeComponent();
        }
    }
}
