using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace System
{
    /// <summary>
    /// Recursive helpers that collect every descendant of a given type from a WPF or a UWP visual
    /// tree.
    /// </summary>
    class ControlFinder
    {
        /// <summary>
        /// Walks the WPF visual tree depth first. The parent is added when it matches T, and each
        /// matching descendant is added once, by its own call. The result can be empty but is
        /// never null.
        /// </summary>
        public static List<T> FindAllChildrenOfType<T>(DependencyObject parent) where T : DependencyObject
        {
            var foundControls = new List<T>();

            if (parent == null) return new List<T>();

            if (parent is T)
            {
                foundControls.Add(parent as T);
            }
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            // A GroupBox with no visual children yet, for example before its template is applied,
            // is searched through its Content instead, after the GroupBox itself.
            if (childrenCount == 0)
            {
                //visual报错的会直接退出 尝试通过 content 控件的形式
                if (parent is GroupBox && (parent as GroupBox).Content != null)
                    foundControls.AddRange(FindAllChildrenOfType<T>((parent as GroupBox).Content as DependencyObject));
            }
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                foundControls.AddRange(FindAllChildrenOfType<T>(child));
            }
            return foundControls;
        }

        /// <summary>
        /// UWP variant. Unlike the WPF overload, the parent itself is never added; only descendants
        /// are checked against T.
        /// </summary>
        public static List<T> FindAllChildrenOfType<T>(global::Windows.UI.Xaml.DependencyObject parent) where T : global::Windows.UI.Xaml.DependencyObject
        {
            var foundControls = new List<T>();

            if (parent == null) return new List<T>();

            int childrenCount = global::Windows.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(parent);
            // A leaf returns an empty list rather than null, so callers can always AddRange the
            // result.
            if (childrenCount == 0)
            {
                return new List<T>();
            }
            for (int i = 0; i < childrenCount; i++)
            {
                var child = global::Windows.UI.Xaml.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    foundControls.Add((T)child);
                }
                foundControls.AddRange(FindAllChildrenOfType<T>(child));
            }
            return foundControls;
        }
    }
}
