/*
 * Draws an inner shadow for a rounded rectangle sized and placed from the item, with all setup
 * done once in the constructor. An outer border bdroot2 extends past the control by a margin on
 * every side. Geometries rg1 and rg3 describe the inner rounded rect at that margin offset, and
 * rg2 describes the whole enlarged area. The shadow effect dse takes its color from border_color
 * and, optionally, its direction from ext_2.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_InnerShadow.xaml 的交互逻辑
    /// </summary>
    public partial class UC_InnerShadow : UserControl
    {

        uiitem_base curr_uiitem;

        public UC_InnerShadow(uiitem_base uiitem)
        {
            InitializeComponent();
            curr_uiitem = uiitem;

            this.ClipToBounds = uiitem.clip_to_bounds;


            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;


            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);




            bdroot.Width = this.Width;
            bdroot.Height = this.Height;


            // With a 200x100 control, bdroot2 is 240x140, rg1 and rg3 are (20,20,200,100), and rg2
            // is (0,0,240,140).
            int margin = 20;
            bdroot2.Width = this.Width + margin * 2;
            bdroot2.Height = this.Height + margin * 2;

            rg1.Rect = new Rect(margin, margin, this.Width, this.Height);
            rg3.Rect = rg1.Rect;
            rg2.Rect = new Rect(0, 0, this.Width + margin * 2, this.Height + margin * 2);

            rg1.RadiusX = curr_uiitem.corner;
            rg1.RadiusY = curr_uiitem.corner;
            rg3.RadiusX = curr_uiitem.corner;
            rg3.RadiusY = curr_uiitem.corner;




            Color c = curr_uiitem.border_color.ToColor();

            dse.Color = c;

            // An ext_2 of "InnerShadowDirection:135" sets Direction to 135; any other value keeps
            // the XAML default.
            if (curr_uiitem.ext_2.ValStr().StartsWith("InnerShadowDirection:"))
            {
                dse.Direction = curr_uiitem.ext_2.ValStr().Replace("InnerShadowDirection:", "").ValInt();
            }


        }

    }

}
