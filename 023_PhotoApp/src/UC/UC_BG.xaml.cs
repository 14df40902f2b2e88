/*
 * Shows an item's child views on an inner canvas `cv`, with size and position taken from a
 * uiitem_base record. The constructor stores the record and sets clipping. It then calls
 * UpdateToItemVal to apply layout and LoadItems to build the children. Both methods can be called
 * again later to re-apply a changed record or to rebuild the children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PhotoApp.UC
{
    /// <summary>
    /// Interaction logic for UC_BG.xaml
    /// </summary>
    public partial class UC_BG : Canvas, IReset, ILoadItems
    {
        uiitem_base curr_uiitem = null;

        public UC_BG(uiitem_base uiitem ) 
        {
            curr_uiitem = uiitem;
            InitializeComponent();
            
            cv.ClipToBounds = uiitem.clip_to_bounds;

            UpdateToItemVal(curr_uiitem);

            LoadItems();
        }

        /// <summary>
        /// Passing null, or anything that is not a uiitem_base, re-applies the stored record; a
        /// uiitem_base replaces the stored record first.
        /// </summary>
        public void UpdateToItemVal(object p_uiitem)
        {
            uiitem_base uiitem = p_uiitem as uiitem_base;
            if (uiitem == null) uiitem = curr_uiitem;
            else curr_uiitem = uiitem;

            // The outer size is scaled while `cv` keeps the unscaled size: for example, width 200
            // with scale_x 1.5 gives Width 300 and cv.Width 200.
            Width = curr_uiitem.width* curr_uiitem.scale_x;
            Height = curr_uiitem.height * curr_uiitem.scale_x;
            cv.Width = curr_uiitem.width;
            cv.Height = curr_uiitem.height;

            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            // When enable_viewbox_corner is set, Visibility is left unchanged.
            if (!curr_uiitem.enable_viewbox_corner)
            {
                if (uiitem.visible) Visibility = Visibility.Visible;
                else Visibility = Visibility.Collapsed;
            }

        }

        public  void LoadItems()
        {
            if (curr_uiitem.ele_childs == null) curr_uiitem.ele_childs = new List<uiitem_base>();
            var childs = curr_uiitem.ele_childs;
            
            if (childs == null || childs.Count == 0)
            {
                cv.Children.Clear();
                return;
            }

            // The children are rebuilt from scratch on each call, so repeated calls do not pile up
            // duplicate views.
            cv.Children.Clear();
            foreach (var item in childs)
            {
                var child = UI_INST.Refresh_View_Wpf(item);
                if (child == null) continue;

                // A WPF element can belong to only one panel, so it is detached from any previous
                // parent before being added to `cv`.
                var parent = (child as FrameworkElement).Parent as Panel;
                if (parent != null)
                {
                    parent.Children.Remove(child);
                }


                cv.Children.Add(child);
            }
        }
    }
}
