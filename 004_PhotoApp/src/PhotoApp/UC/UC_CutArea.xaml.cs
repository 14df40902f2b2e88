/*
 * Shows only a rectangular region of another element. The content sits in cc on canvas cv, shifted
 * by the negative cut offset and clipped to the cut rect, so just that region appears at cv's
 * origin. The Viewbox then scales the region to the item's width and height, using the item's
 * stretch mode. UpdateToItemVal resizes the control and gets a fresh rect from
 * UI_INST.Get_Cut_Rect. Through IViewContainer, callers can reach the hosted content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_CutArea.xaml 的交互逻辑
    /// </summary>
    public partial class UC_CutArea : Viewbox, IReset, IViewContainer
    {

        uiitem_base curr_uiitem;

        public UC_CutArea(UIElement content, uiitem_base s, Rect cut_area)
        {

            curr_uiitem = s;
            InitializeComponent();
            wb.Stretch = s.stretch; 
            Width = curr_uiitem.width;
            Height = curr_uiitem.height;

            SetCut(content, s, cut_area);
        }


        public  void UpdateToItemVal(object p_uiitem)
        {

            uiitem_base s = p_uiitem as uiitem_base;

            if (s == null)
            {
                s = curr_uiitem;
            }
            else
            {
                curr_uiitem = s;
            }




            Width = curr_uiitem.width;
            Height = curr_uiitem.height;

            update_area(UI_INST.Get_Cut_Rect(curr_uiitem));



        }

        public void SetCut(UIElement content, uiitem_base s, Rect cut_area)
        {
            cv.Width = cut_area.Width;
            cv.Height = cut_area.Height;
            cc.Content = content;

            // For cut (50,20,100,80), cc moves to (-50,-20), and its clip (50,20)-(150,100), in
            // cc's own coordinates, lands on cv at (0,0)-(100,80).
            Canvas.SetLeft(cc, -cut_area.X);
            Canvas.SetTop(cc, -cut_area.Y);

            cc.Clip = new RectangleGeometry()
            {
                Rect = cut_area
            };
        }



        internal void update_area(Rect cut_area)
        {
            // An empty rect keeps the previous cut.
            if (cut_area == Rect.Empty)
            {
                return;
            }


            cv.Width = cut_area.Width;
            cv.Height = cut_area.Height;

            Canvas.SetLeft(cc, -cut_area.X);
            Canvas.SetTop(cc, -cut_area.Y);

            cc.Clip = new RectangleGeometry()
            {
                Rect = cut_area
            };
        }

        public void reset_operate(object obj)
        {

        }

        /// <summary>
        /// This is null when the hosted content is not a UIElement.
        /// </summary>
        object IViewContainer.ContentEle => cc.Content as UIElement;
    }


}
