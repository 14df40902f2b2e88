/*
 * A row of text boxes editing a rectangle's X, Y, width and height plus a separate text value,
 * with a check box and a reset button. Edits are reported through public delegate fields that the
 * owner assigns. The owner can set textchange_enable to false while filling the boxes from code,
 * which keeps the delegates from firing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// UC_ItemLoc_Auto.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ItemLoc_Auto : StackPanel
    {
        public Action<bool>CheckChanged;
        public Action<System.Drawing.Rectangle> LocSizeChanged;

        public Action<string> HdChanged;
        public Action ResetAction;

        /// <summary>
        /// When false, both text-change handlers return before invoking any delegate.
        /// </summary>
        public bool textchange_enable = true;
        public UC_ItemLoc_Auto(System.Drawing.Rectangle rect,bool enable,string hd)
        {
            InitializeComponent();
            this.trans();

            tb_x.Text =  rect.X.ToString();
            tb_y.Text = rect.Y.ToString() ;
            tb_w.Text =  rect.Width.ToString() ;
            tb_h.Text =  rect.Height.ToString();
            tb_hd.Text = hd;

            cbCk.IsChecked = enable;

            // Handlers are attached after the boxes are filled, so the initial values raise no
            // callbacks.
            this.PreviewMouseDown += UC_ItemLoc_PreviewMouseDown;
            tb_x.TextChanged += Tb_x_TextChanged;
            tb_y.TextChanged += Tb_x_TextChanged;
            tb_w.TextChanged += Tb_x_TextChanged;
            tb_h.TextChanged += Tb_x_TextChanged;
            tb_hd.TextChanged += Tb_hd_TextChanged;
        }

        private void Tb_hd_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textchange_enable)
                return;
            try
            {
                HdChanged?.Invoke(tb_hd.Text);
            }
            catch(Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void Tb_x_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textchange_enable)
                return;
            try
            {
                // All four boxes are parsed on each change. If any is not an integer, such as a
                // box emptied mid-edit, int.Parse throws and the error is logged. No rectangle is
                // sent until all four parse again.
                int x = int.Parse(tb_x.Text);
                int y = int.Parse(tb_y.Text);
                int w = int.Parse(tb_w.Text);
                int h = int.Parse(tb_h.Text);

                LocSizeChanged?.Invoke(new System.Drawing.Rectangle(x, y, w, h));
            }
            catch(Exception ex)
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
            // Reset is left entirely to the owner; this handler changes none of the control's
            // boxes.
            ResetAction?.Invoke();
        }
    }
}
