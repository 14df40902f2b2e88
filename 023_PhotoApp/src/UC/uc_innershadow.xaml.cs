/*
 * Draws an inner shadow over an area placed from a uiitem_base. The control and bdroot are sized
 * to the item, and bdroot2 is made 20 units larger on every side. rg1 and rg3 mark the inner
 * rectangle, offset by that margin and rounded by the item's corner value. rg2 covers the whole
 * enlarged area. dse takes its colour from border_color, and its direction from ext_2 when that
 * field carries the direction prefix.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// 内阴影
    /// </summary>
    public partial class UC_InnerShadow : UserControl
    {
        uiitem_base curr_uiitem;
        public UC_InnerShadow(uiitem_base uiitem)
        {
            InitializeComponent();

            curr_uiitem = uiitem;

            this.ClipToBounds = uiitem.clip_to_bounds;
            // Both width and height are multiplied by scale_x.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            bdroot.Width = this.Width;
            bdroot.Height = this.Height;

            // Example: with a width of 100, bdroot2 is 140 wide, rg1 is (20, 20, 100, 100) and rg2
            // is (0, 0, 140, 140).
            var ol = 20;
            bdroot2.Width = this.Width + ol * 2;
            bdroot2.Height = this.Height + ol * 2;

            rg1.Rect = new Rect(ol, ol, this.Width, this.Height);
            rg3.Rect = rg1.Rect;
            rg2.Rect = new Rect(0, 0, this.Width + ol * 2, this.Height + ol * 2);

            rg1.RadiusX = curr_uiitem.corner;
            rg1.RadiusY = curr_uiitem.corner;
            rg3.RadiusX = curr_uiitem.corner;
            rg3.RadiusY = curr_uiitem.corner;

            var cr = StaticTool.ToColor(curr_uiitem.border_color);
            dse.Color = cr;
            // Example: "InnerShadowDirection:315" sets Direction to 315.
            if (StaticTool.ValStr(curr_uiitem.ext_2).StartsWith("InnerShadowDirection:"))
            {
                dse.Direction = StaticTool.ValInt(StaticTool.ValStr(curr_uiitem.ext_2).Replace("InnerShadowDirection:", ""));
            }
        }
    }
}
