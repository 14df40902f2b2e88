/*
 * Edits a rectangle through four integer text boxes plus an enable checkbox, and passes every
 * change to the owner through delegate fields. The constructor fills the boxes before subscribing
 * to TextChanged, so the initial values raise nothing; after that, any box edit rebuilds the whole
 * rectangle. Setting textchange_enable to false mutes those notifications, for instance while the
 * owner writes values back into the boxes.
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
    /// UC_ItemLoc.xaml 的交互逻辑
    /// </summary>
    public partial class UC_ItemLoc : StackPanel
    {
        public Action<bool> CheckChanged;
        public Action<System.Drawing.Rectangle> LocSizeChanged;
        public bool textchange_enable = true;
        public Action ResetAction;

        public UC_ItemLoc(System.Drawing.Rectangle rect, bool enable)
        {
            InitializeComponent();
            this.tb_x.Text = rect.X.ToString();
            this.tb_y.Text = rect.Y.ToString();
            this.tb_w.Text = rect.Width.ToString();
            this.tb_h.Text = rect.Height.ToString();
            this.cbCk.IsChecked = enable;
            this.PreviewMouseDown += UC_ItemLoc_PreviewMouseDown;
            this.tb_x.TextChanged += Tb_x_TextChanged;
            this.tb_y.TextChanged += Tb_x_TextChanged;
            this.tb_w.TextChanged += Tb_x_TextChanged;
            this.tb_h.TextChanged += Tb_x_TextChanged;
        }

        private void Tb_x_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!textchange_enable)
                return;

            // If any box is empty or non-numeric, int.Parse throws and the edit is ignored, so
            // only complete rectangles are reported; for example 10, 20, 30, 40 yields a 30x40
            // rectangle at (10,20).
            try
            {
                int x = int.Parse(this.tb_x.Text);
                int y = int.Parse(this.tb_y.Text);
                int w = int.Parse(this.tb_w.Text);
                int h = int.Parse(this.tb_h.Text);

                LocSizeChanged?.Invoke(new System.Drawing.Rectangle(x, y, w, h));
            }
            catch (Exception)
            {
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

        /// <summary>
        /// Reset behaviour lives entirely in the owner's ResetAction.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ResetAction?.Invoke();
        }
    }

}
