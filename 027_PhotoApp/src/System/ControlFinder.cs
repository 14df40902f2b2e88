/*
 * Extension method that collects every element of type T in a visual subtree, depth-first, with
 * the starting element first when it matches. A GroupBox that has no visual children, such as one
 * whose template has not been applied yet, is searched through its Content instead. A null start
 * returns an empty list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace System
{
    static class ControlFinder
    {
        // 递归查找所有指定类型的子控件的辅助方法
        public static List<T> FindAllChildrenOfType<T>(this DependencyObject parent) where T : DependencyObject
        {
            List<T> resultList = new List<T>();
            
            if (parent == null)
                return new List<T>();
                
            // 如果当前父对象是T类型，则添加到结果中
            if (parent is T directCast)
            {
                resultList.Add(parent as T);
            }
            
            // 获取子元素数量
            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            
            // 如果没有可视子元素，检查是否是GroupBox并获取其Content
            if (childCount == 0 && parent is GroupBox groupBox && groupBox.Content != null)
            {
                // 处理GroupBox的Content（逻辑子元素）
                return FindAllChildrenOfType<T>(groupBox.Content as DependencyObject);
            }
            
            // 遍历所有子元素
            for (int i = 0; i < childCount; i++)
            {
                // Each child's matches are appended in child order, so the results follow the tree
                // in pre-order.
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                
                // 递归查找该子元素及其所有后代
                resultList.AddRange(FindAllChildrenOfType<T>(child));
            }
            
            return resultList;
        }
    }
}
