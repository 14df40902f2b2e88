/*
 * Shows a rectangular cut of another element inside a Viewbox, which scales it to the item's size.
 * The content is shifted by the negative cut origin on an inner canvas sized to the cut, then
 * clipped to the cut rectangle, so only that region shows. The constructor sets stretch and size
 * and applies the first cut through SetCut. UpdateToItemVal later re-reads the item and recomputes
 * the cut through UI_INST.Get_Cut_Rect.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PhotoApp.UC
{
    public partial class UC_CutArea : Viewbox, IReset,IViewContainer
    {
        uiitem_base curr_uiitem = null;
        public UC_CutArea(UIElement content,uiitem_base s,Rect cut_area)
        {
            curr_uiitem = null;
            curr_uiitem = s;
            this.InitializeComponent();

            // The item's stretch value is cast straight to the WPF Stretch enum, so its numeric
            // values must match Stretch's.
            this.wb.Stretch = (System.Windows.Media.Stretch)s.stretch;
            this.Width = curr_uiitem.width;
            this.Height = curr_uiitem.height;
            SetCut(content,s, cut_area);
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
            {
                uiitem = curr_uiitem;
            }
            else
            {
                curr_uiitem = uiitem;
            }
            this.Width = curr_uiitem.width;
            this.Height = curr_uiitem.height;
            update_area(UI_INST.Get_Cut_Rect(curr_uiitem));
        }

        public void SetCut(UIElement content,uiitem_base s,Rect cut_area)
        {
            cv.Width = cut_area.Width;
            cv.Height = cut_area.Height;

            cc.Content = content;
            // Example: a 100x80 cut at (30,20) shifts the content to (-30,-20), so the cut's
            // corner lands at the canvas origin. The clip is in the content's own coordinates, so
            // it keeps exactly that region.
            Canvas.SetLeft(cc, -cut_area.X);
            Canvas.SetTop(cc, -cut_area.Y);
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = cut_area;
            cc.Clip = rectangleGeometry;
        }

        internal void update_area(System.Windows.Rect cut_area)
        {
            // An empty rectangle from Get_Cut_Rect leaves the previous cut, canvas size and clip
            // in place.
            if (cut_area == System.Windows.Rect.Empty) return;
            cv.Width = cut_area.Width;
            cv.Height = cut_area.Height;

            Canvas.SetLeft(cc, -cut_area.X);
            Canvas.SetTop(cc, -cut_area.Y);
            RectangleGeometry rectangleGeometry = new RectangleGeometry();
            rectangleGeometry.Rect = cut_area;
            cc.Clip = rectangleGeometry;
        }

        public void reset_operate(object obj)
        {
        }

        /// <summary>
        /// Through IViewContainer this exposes the wrapped element, not the Viewbox itself.
        /// </summary>
        object IViewContainer.ContentEle => cc.Content as UIElement;
    }
}
