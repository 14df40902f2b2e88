/*
 * A modal WPF success window: the static Show builds it with a message and blocks until the OK
 * button sets a true result and closes it.
 */
using System.Windows;
using System.Windows.Media.Animation;

namespace Demo.BadgePrint.WPF.Pages
{
    public partial class CustomSuccessDialog : Window
    {
        public CustomSuccessDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so MessageText exists before its text is set.
        /// </summary>
        public CustomSuccessDialog(string message) : this()
        {
            MessageText.Text = message;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog then returns true.
            DialogResult = true;
            Close();
        }

        public static void Show(string message)
        {
            var dialog = new CustomSuccessDialog(message);
            dialog.ShowDialog();
        }
    }
}
