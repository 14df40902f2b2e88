/*
 * A dialog where the user switches watermark printing on or off, picks an image file and picks an
 * overcoat option, with the public properties carrying these values in and out. The caller sets
 * OpenWaterPrint and ImgUrl before showing it, and Window_Loaded copies them into the controls.
 * Confirming writes the choices back, raises eventhandle and closes, so subscribers read the
 * properties inside the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// WaterMarkPrint.xaml 的交互逻辑
    /// </summary>
    public partial class WaterMarkPrint : Window
    {
        
       
        public WaterMarkPrint()
        {
            InitializeComponent();
            // Translation runs after InitializeComponent because the named controls exist only
            // once it has built them.
            Title = PepeLang.trans(Title);
            PepeLang.trans(gridroot, null);
            PepeLang.trans(ovcoat, null);
        }

       public int WaterOvcoat { set; get ; }
       public string ImgUrl { set; get; }
       public bool OpenWaterPrint { set; get; }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The properties must be set before the window loads, or the controls show their
            // defaults.
            cb_enable_printNFC.IsChecked = OpenWaterPrint;
            imgpath.Text = ImgUrl;
        }

        public delegate void Handle();
        public event Handle eventhandle;

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenWaterPrint = cb_enable_printNFC.IsChecked.Value;
            // With watermark printing on, a missing file aborts before the overcoat is mapped, the
            // event fires or the window closes, but OpenWaterPrint has already been overwritten
            // from the checkbox. With it off, the path is taken as typed.
            if (!OpenWaterPrint || System.IO.File.Exists(imgpath.Text))
                ImgUrl = imgpath.Text;
            else
            {
                System.Windows.Forms.MessageBox.Show(PepeLang.trans("当前文件不存在，请重新选择"));
                return;
            }
            // Any other index, such as -1 with nothing selected, leaves WaterOvcoat at its
            // previous value.
            switch (ovcoat.SelectedIndex)
            {
                case 0:
                    WaterOvcoat = 101;
                    break;
                case 1:
                    WaterOvcoat = 121;
                    break;
                case 2:
                    WaterOvcoat = 122;
                    break;
            }
            // The event fires before Close, and with no subscriber it is skipped.
            eventhandle?.Invoke();
            Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog opendialog = new Microsoft.Win32.OpenFileDialog();
            opendialog.Filter = "图片文件 (*.jpg;*.jpeg;*.png;*.bmp)|*.jpg;*.jpeg;*.png;*.bmp|所有文件 (*.*)|*.*";
            opendialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            if (opendialog.ShowDialog() == true)
            {
                imgpath.Text = opendialog.FileName;
                // ImgUrl changes at once, so closing through Button_Click_2 afterwards still keeps
                // the browsed path.
                ImgUrl = opendialog.FileName;
            }
        }
    }
}
