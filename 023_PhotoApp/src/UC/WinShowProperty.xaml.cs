/*
 * Shows a window with an item's picture, its name in the title and a text box, and a text listing
 * of its properties; clicking the picture closes the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PhotoApp.UC
{
    /// <summary>
    /// WinShowProperty.xaml 的交互逻辑
    /// </summary>
    public partial class WinShowProperty : Window
    {
        public WinShowProperty(uiitem_base s, BitmapImage imgpath)
        {
            InitializeComponent() ;
            this.img.Source = imgpath ;
            this.Title = s.uiname + " - " + s.uicode ;
            this.tb2.Text = s.uiname ;
            // AcceptsReturn lets Enter add new lines in this property text box.
            this.tb1.Text = StaticTool.ToPropertyValueString(s) ;
            this.tb1.AcceptsReturn = true ;
        }

        /// <summary>
        /// The picture acts as the close control.
        /// </summary>
        private void img_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Close() ;
        }
    }
}
