/*
 * Edit panel for one placement item. Four text boxes hold a rectangle's X, Y, width and height, a
 * combo box picks an NFC USB value, a check box toggles the item and a button asks for a reset.
 * The constructor fills the controls before it subscribes to their change events, so the initial
 * values raise no callbacks. Edits reach the owner through the public Action fields, and
 * textchange_enable lets the owner mute the rectangle and NFC callbacks while it rewrites the
 * controls itself.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// UC_ItemLoc_Manual.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ItemLoc_Manual : StackPanel
    {
        public Action<bool> CheckChanged;
        public Action<Rectangle> LocSizeChanged;
        public Action<string> NfcUsbChanged;
        public Action ResetAction;

        /// <summary>
        /// NFC USB 下拉选项: 1、2
        /// </summary>
        public static readonly string[] NfcUsbOptions = new[] { "1", "2" };

        /// <summary>
        /// When false, text and selection changes are ignored, but the check box and reset
        /// callbacks still fire.
        /// </summary>
        public bool textchange_enable = true;

        public UC_ItemLoc_Manual(Rectangle rect, bool enable, string nfcUsb = "")
        {
            InitializeComponent();

            this.trans();

            tb_x.Text = rect.X.ToString();
            tb_y.Text = rect.Y.ToString();
            tb_w.Text = rect.Width.ToString();
            tb_h.Text = rect.Height.ToString();
            tb_nfc_usb.ItemsSource = NfcUsbOptions;
            // A value not in the list, such as "" or "3", gives index -1 and falls back to the
            // first option, "1".
            int idx = Array.IndexOf(NfcUsbOptions, nfcUsb ?? "");
            tb_nfc_usb.SelectedIndex = idx >= 0 ? idx : 0;
            cbCk.IsChecked = enable;

            this.PreviewMouseDown += UC_ItemLoc_PreviewMouseDown;
            tb_x.TextChanged += Tb_x_TextChanged;
            tb_y.TextChanged += Tb_x_TextChanged;
            tb_w.TextChanged += Tb_x_TextChanged;
            tb_h.TextChanged += Tb_x_TextChanged;
            tb_nfc_usb.SelectionChanged += Tb_nfc_usb_SelectionChanged;
        }

        /// <summary>
        /// All four boxes share this handler, so any edit reparses every box and reports the whole
        /// rectangle.
        /// </summary>
        private void Tb_x_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textchange_enable)
                return;

            try
            {
                // Text that is not an integer, such as an empty box during editing, makes
                // int.Parse throw; the catch logs it and no rectangle is reported.
                int x = int.Parse(tb_x.Text);
                int y = int.Parse(tb_y.Text);
                int w = int.Parse(tb_w.Text);
                int h = int.Parse(tb_h.Text);

                // For example, boxes holding 10, 20, 100 and 50 report Rectangle(10, 20, 100, 50).
                LocSizeChanged?.Invoke(new Rectangle(x, y, w, h));
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void Tb_nfc_usb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!textchange_enable)
                return;

            try
            {
                // A missing selection is reported as an empty string rather than null.
                string nfcUsb = tb_nfc_usb.SelectedItem as string ?? "";
                NfcUsbChanged?.Invoke(nfcUsb);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void UC_ItemLoc_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            CheckChanged?.Invoke(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckChanged?.Invoke(false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ResetAction?.Invoke();
        }
    }
}
