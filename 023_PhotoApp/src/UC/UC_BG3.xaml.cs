/*
 * Builds a Grid that sizes and places itself from a uiitem_base record and fills its inner canvas
 * `cv` with the record's child views, all once in the constructor. It has no method to re-apply
 * the record or reload the children afterwards.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PhotoApp.UC
{
    /// <summary>
    /// Interaction logic for UC_BG3.xaml
    /// </summary>
    public partial class UC_BG3 : Grid
    {
        uiitem_base curr_uiitem = null;

        public UC_BG3(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();

            cv.ClipToBounds = uiitem.clip_to_bounds;

            Width = curr_uiitem.width * curr_uiitem.scale_x;
            Height = curr_uiitem.height * curr_uiitem.scale_x;
            cv.Width = curr_uiitem.width;
            cv.Height = curr_uiitem.height;

            // These attached properties take effect only when this Grid sits inside a Canvas.
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            load_view_dynamic();


        }

        private void load_view_dynamic()
        {
           
            // A null list is replaced by an empty one stored on the record, so the record's child
            // list is non-null afterwards.
            if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();
            var childs = curr_uiitem.ele_childs;
            if (childs == null || childs.Count == 0) return;

            foreach (var item in childs)
            {
                var child = UI_INST.Get_View(item);
                if (child == null) continue;

                var parent = (child as FrameworkElement).Parent as Panel;
                // Detaching from a previous panel keeps WPF's one-parent rule from rejecting the
                // Add below.
                if (parent != null) parent.Children.Remove(child);

                cv.Children.Add(child);
            }
        }
    }
}
