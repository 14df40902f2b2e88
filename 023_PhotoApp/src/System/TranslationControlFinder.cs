/*
 * Collects every element of a given type under a root, once for WPF and once for UWP, for the
 * translation appliers to walk. The WPF path follows the logical tree and also tests the root
 * itself. The UWP path follows the visual tree, tests only children against the type, and stops
 * below a fixed depth. Within one call, both share a visited set so that no element is entered
 * twice. Both stop descending at elements judged to come from a control template.
 */
using System.Collections.Generic;
using System.Reflection;

namespace System
{
    internal static class TranslationControlFinder
    {
        /// <summary>
        /// Returns a new list on each call, filled in depth-first pre-order. A null parent gives an
        /// empty list.
        /// </summary>
        public static List<T> FindAllChildrenOfType<T>(System.Windows.DependencyObject parent) where T : System.Windows.DependencyObject
        {
            var foundControls = new List<T>();
            var visited = new HashSet<System.Windows.DependencyObject>();
            FindAllChildrenOfTypeCore(parent, foundControls, visited);
            return foundControls;
        }

        private static void FindAllChildrenOfTypeCore<T>(
            System.Windows.DependencyObject parent,
            List<T> foundControls,
            HashSet<System.Windows.DependencyObject> visited) where T : System.Windows.DependencyObject
        {
            if (parent == null)
                return;

            // 已访问过则跳过，避免在循环逻辑树里无限递归。
            if (!visited.Add(parent))
                return;

            // 跳过已经由 ContentPresenter 物化为视觉树的模板返回对象。
            var fe = parent as System.Windows.FrameworkElement;
            // Returning here also skips the element's logical children, so a whole templated
            // subtree contributes nothing, including any matches inside it.
            if (fe != null && fe.TemplatedParent != null)
                return;

            if (parent is T)
            {
                foundControls.Add(parent as T);
            }

            // WPF 使用逻辑树而不是 VisualTreeHelper，否则会把 ControlTemplate
            // 里面撑开的隐藏内容当成产品界面翻译目标。
            foreach (var child in System.Windows.LogicalTreeHelper.GetChildren(parent))
            {
                var depChild = child as System.Windows.DependencyObject;
                if (depChild != null)
                {
                    FindAllChildrenOfTypeCore(depChild, foundControls, visited);
                }
            }
        }

        public static List<T> FindAllChildrenOfType<T>(global::Windows.UI.Xaml.DependencyObject parent) where T : global::Windows.UI.Xaml.DependencyObject
        {
            var foundControls = new List<T>();
            var visited = new HashSet<global::Windows.UI.Xaml.DependencyObject>();
            // The root is depth 0, and calls deeper than 64 return at once. Matches are still
            // collected at depth 65, because each one is added by its parent's loop before its own
            // call is cut off.
            FindAllChildrenOfTypeCore(parent, foundControls, visited, 0, 64);
            return foundControls;
        }

        private static void FindAllChildrenOfTypeCore<T>(
            global::Windows.UI.Xaml.DependencyObject parent,
            List<T> foundControls,
            HashSet<global::Windows.UI.Xaml.DependencyObject> visited,
            int depth,
            int maxDepth) where T : global::Windows.UI.Xaml.DependencyObject
        {
            if (parent == null)
                return;

            if (depth > maxDepth)
                return;

            // 已访问过则直接返回，避免在控件树存在回环时递归爆栈。
            if (!visited.Add(parent))
                return;

            // 模板内部控件不属于产品可见界面，统一跳过。
            // HasTemplatedParent 是 WPF 独有属性，UWP 上无法直接访问。
            var fe = parent as global::Windows.UI.Xaml.FrameworkElement;
            // A child that matches T was already added by its parent's loop before this check
            // runs, so the check prunes only what lies below that child.
            if (fe != null && HasTemplatedParent(fe))
                return;

            int childrenCount = global::Windows.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(parent);

            if (childrenCount == 0)
                return;

            for (int i = 0; i < childrenCount; i++)
            {
                var child = global::Windows.UI.Xaml.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    foundControls.Add((T)child);
                }

                FindAllChildrenOfTypeCore(child, foundControls, visited, depth + 1, maxDepth);
            }
        }

        /// <summary>
        /// UWP elements have no public TemplatedParent. The root of a control's template has no
        /// Parent in the object tree (only Content or Children values get one), yet its visual
        /// parent is that Control; such an element counts as templated.
        /// </summary>
        private static bool HasTemplatedParent(global::Windows.UI.Xaml.FrameworkElement element)
        {
            if (element == null)
                return false;

            return element.Parent == null
                && global::Windows.UI.Xaml.Media.VisualTreeHelper.GetParent(element) is global::Windows.UI.Xaml.Controls.Control;
        }
    }
}
