/*
 * A modal message window whose text is set through the static Show, owned by the given window or
 * else the application's main window, with an entrance storyboard started on load. Its button sets
 * DialogResult to true, so Show returns true for that button and false when the window is closed
 * any other way.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace PhotoApp.Pages
{
    /// <summary>
    /// TopMostMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class TopMostMessageBox : Window
    {
        public TopMostMessageBox()
        {
            InitializeComponent();
            this.Loaded += TopMostMessageBox_Loaded;
        }

        private void TopMostMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // 启动动画
            var showAnimation = (Storyboard)FindResource("ShowAnimation");
            showAnimation.Begin(mainBorder);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        public static bool? Show(string message, Window winOwner = null)
        {
            var messageBox = new TopMostMessageBox
            {
                tbMsg = { Text = message },
                Owner = winOwner == null ? System.Windows.Application.Current.MainWindow : winOwner
            };
            return messageBox.ShowDialog();
        }
    }
}
