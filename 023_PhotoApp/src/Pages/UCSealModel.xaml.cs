/*
 * A user control for one detected seal shape that holds the shape's cropped image and a PrintInfo
 * with its position and size. UpBackGround toggles a 2-pixel red selection border, treating a null
 * or transparent brush as off.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PhotoApp.Pages
{
    /// <summary>
    /// UCSealModel.xaml 的交互逻辑
    /// </summary>
    public partial class UCSealModel : UserControl
    {
        public Lib.Model.PhoSet.SealPrintInfo PrintInfo { get; set; } = new Lib.Model.PhoSet.SealPrintInfo();

        public UCSealModel()
        {
            InitializeComponent();
            PepeLang.trans(this.gridroot, null);
        }

        public BitmapSource CroppedImage { get; set; }

        public void UpBackGround()
        {
            if (this.BorderBrush == System.Windows.Media.Brushes.Transparent || this.BorderBrush == null)
            {
                this.BorderBrush = System.Windows.Media.Brushes.Red;
                this.BorderThickness = new Thickness(2);
            }
            else
            {
                this.BorderBrush = System.Windows.Media.Brushes.Transparent;
                this.BorderThickness = new Thickness(0);
            }
        }
    }
}
