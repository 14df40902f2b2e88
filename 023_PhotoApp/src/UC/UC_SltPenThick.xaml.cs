/*
 * Places a pen-thickness picker using a layout item's left, top, width and height. On a left click
 * it reads the clicked element's Tag as a thick_type and maps it to a square size and an opacity.
 * It then publishes that size and opacity asynchronously as a SltPenThickChanged message.
 */
using PhotoApp.Enums;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_SltPenThick.xaml 的互動邏輯
    /// </summary>
    public partial class UC_SltPenThick : UserControl
    {
        /// <summary>
        /// Canvas.SetLeft and Canvas.SetTop only affect placement when this control sits directly
        /// inside a Canvas; width and height come straight from the layout item.
        /// </summary>
        public UC_SltPenThick(System.uiitem_base uiitem)
        {
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
        }

        private void wp_container_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The Tag of the clicked element must hold the integer value of a thick_type member as
            // text, because int.Parse throws on anything else.
            thick_type thick = (thick_type)int.Parse((sender as System.Windows.FrameworkElement).Tag.ToString());
            double wd = 0;
            double ht = 0;
            // These starting values remain when the Tag matches no case below: size 0 by 0 with
            // opacity 0.5.
            double ab = 0.5;
            // Each size comes in an opaque (1) and a half-transparent (0.5) variant; for example
            // _middle_opacity yields 5 by 5 at 0.5.
            switch (thick)
            {
                case thick_type._small_black:
                    wd = 2;
                    ht = 2;
                    ab = 1;
                    break;
                case thick_type._small_opacity:
                    wd = 2;
                    ht = 2;
                    ab = 0.5;
                    break;
                case thick_type._middle_black:
                    wd = 5;
                    ht = 5;
                    ab = 1;
                    break;
                case thick_type._middle_opacity:
                    wd = 5;
                    ht = 5;
                    ab = 0.5;
                    break;
                case thick_type._large_black:
                    wd = 10;
                    ht = 10;
                    ab = 1;
                    break;
                case thick_type._large_opacity:
                    wd = 10;
                    ht = 10;
                    ab = 0.5;
                    break;
            }
            // Only wd, ht and opt are filled on the published item, so subscribers read the pen
            // size and opacity from those three fields.
            System.MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged, new System.uiitem_base() { wd = wd,ht = ht,opt = ab });
        }
    }
}
