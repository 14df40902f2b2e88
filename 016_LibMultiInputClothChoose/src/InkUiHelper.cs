/*
 * Runs an action on the UI thread that owns a XAML element and silently swallows any exception the
 * action throws. If the element has no dispatcher, or the caller is already on that thread, the
 * action runs inline and synchronously. Otherwise it is queued at Normal priority and the method
 * returns without waiting.
 */
using System;
using Windows.UI.Core;
using TFrameworkElement = Windows.UI.Xaml.FrameworkElement;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 在控件所属的 UI 线程上执行操作，执行中的异常静默忽略。
    /// </summary>
    internal static class InkUiHelper
    {
        public static void BeginDoUi(TFrameworkElement element, Action action)
        {
            // A null element or null action makes the call a silent no-op.
            if (element == null || action == null)
            {
                return;
            }

            CoreDispatcher dispatcher = element.Dispatcher;
            if (dispatcher == null)
            {
                try
                {
                    action();
                }
                catch
                {
                }
                return;
            }

            if (dispatcher.HasThreadAccess)
            {
                try
                {
                    action();
                }
                catch
                {
                }
                return;
            }

            // The returned operation is discarded, so callers cannot await or observe when the
            // queued action finishes.
            _ = dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                try
                {
                    action();
                }
                catch
                {
                }
            });
        }
    }
}
