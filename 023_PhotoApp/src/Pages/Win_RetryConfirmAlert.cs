using System;
using System.Windows;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Asks the operator to confirm running a task again in a new task ("在新任务重试"); on Yes the
    /// given action runs (the callers publish "try-task-again" with the group number).
    /// </summary>
    internal static class Win_RetryConfirmAlert
    {
        internal static void ShowForRetryConfirm(string groupno, Action on_confirm)
        {
            var text = PepeLang.trans("确定要在新任务中重新处理本组照片吗？") + "\r\n" + groupno;
            if (MessageBoxExt.Show(text, PepeLang.trans("重新尝试"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                on_confirm?.Invoke();
        }
    }
}
