/*
 * Presents five pen-thickness choices as a Grid placed on a Canvas from a layout item's position
 * and size. Calling do_set highlights one choice and publishes its thickness asynchronously
 * through MsgManager.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    public partial class UC_SltPenThick2 : Grid
    {
        Brush brushBack = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
        Brush brushBorder = new SolidColorBrush(System.Windows.Media.Color.FromArgb(0, 0, 0, 0));
        /// <summary>
        /// Selected choices get translucent black, while unselected ones stay fully transparent.
        /// </summary>
        Brush brushBack_Slt = new SolidColorBrush(System.Windows.Media.Color.FromArgb(25, 0, 0, 0));
        Brush brushBorder_Slt = new SolidColorBrush(System.Windows.Media.Color.FromArgb(50, 0, 0, 0));
        public UC_SltPenThick2(uiitem_base uiitem)
        {
            InitializeComponent();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            this.Width = uiitem.width;
            this.Height = uiitem.height;
        }
        /// <summary>
        /// slt_number is 1-based and must be 1 to 5, or indexing throws.
        /// </summary>
        public void do_set(int slt_number = 1)
        {
            Border[] bds = new Border[] { bd_1, bd_2, bd_3, bd_4, bd_5 };
            int[] thks = new int[] { 5, 10, 15, 22, 30 };
            // Clearing every border first leaves only the chosen one highlighted.
            foreach (var item in bds)
            {
                item.Background = brushBack;
                item.BorderBrush = brushBorder;
            }
            bds[slt_number - 1].Background = brushBack_Slt;
            bds[slt_number - 1].BorderBrush = brushBorder_Slt;

            // For example, slt_number 4 sends wd and ht of 22.
            MsgManager.PublishMsgAsyn(Enums.PubMsgType.SltPenThickChanged, new uiitem_base() { wd = thks[slt_number - 1], ht = thks[slt_number - 1], opt = 1 });
        }
    }
}
