/*
 * Lets a ScrollViewer's vertical scroll position be set, bound or animated through an attached
 * double property, because ScrollViewer.VerticalOffset itself is read-only. Writing the attached
 * value runs the change callback, which scrolls the viewer to that offset.
 */
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// 使用 DependencyProperty 实现滚动动画绑定
/// </summary>
namespace PhotoApp.UC
{
    public static class ScrollViewerAnimator
    {
        // 定义一个附加属性，用于控制 ScrollViewer.VerticalOffset
        public static readonly DependencyProperty VerticalOffsetProperty =
            DependencyProperty.RegisterAttached(
                "VerticalOffset",
                typeof(double),
                typeof(ScrollViewerAnimator),
                new PropertyMetadata(0.0, OnVerticalOffsetChanged));

        // 设置附加属性的值
        public static void SetVerticalOffset(DependencyObject element, double value)
        {
            element.SetValue(VerticalOffsetProperty, value);
        }

        // 获取附加属性的值
        public static double GetVerticalOffset(DependencyObject element)
        {
            return (double)element.GetValue(VerticalOffsetProperty);
        }

        // 当 VerticalOffset 值改变时，更新 ScrollViewer.VerticalOffset
        private static void OnVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Elements that are not a ScrollViewer keep the value but nothing scrolls.
            if (d is ScrollViewer scrollViewer)
            {
                // The callback runs only when the value actually changes, so assigning the default
                // 0.0 to a fresh element does not scroll it.
                scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
            }
        }
    }

}
