/*
 * Dialog for enabling NFC printing and choosing a printer. The caller sets UsingNFC and
 * Device_Name before showing it. Loading fills the printer list and applies those values. Confirm
 * writes the choices back and raises eventhandle before closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// NFCControl.xaml 的交互逻辑
    /// </summary>
    public partial class NFCControl : Window
    {
        public delegate void Handle();
        public event Handle eventhandle;

        public string Device_Name { get; set; }
        public bool UsingNFC { get; set; }

        public NFCControl()
        {
            InitializeComponent();
            this.Title = PepeLang.trans(Title);

            PepeLang.trans(gridroot);
            PepeLang.trans(cmb_open);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            UsingNFC = cb_enable_printNFC.IsChecked.Value;
            // With no printer selected, Device_Name becomes null.
            Device_Name = cmb_device.SelectedItem?.ToString();
            // The event is raised before Close, so subscribers can read the updated properties.
            eventhandle?.Invoke();
           
            this.Close();
        }
         

        /// <summary>
        /// Cancelling leaves both properties untouched and raises no event.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            var lstprt = PrintHelper.GetPrinters();
            cmb_device.Items.Clear();
            foreach (var lp in lstprt)
                cmb_device.Items.Add(lp);

            cb_enable_printNFC.IsChecked = UsingNFC;
            // The printer list is rebuilt on every load. A Device_Name that is not among the
            // listed printers leaves nothing selected.
            cmb_device.SelectedItem = Device_Name;
        }
    }
}
