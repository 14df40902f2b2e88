/*
 * Plays a short save notice on a given Border and TextBlock by setting the translated text,
 * growing the border's height from 0 to 40 and then fading it out. All the work runs through the
 * application dispatcher. A single static field holds the storyboard that is playing, so each call
 * stops the previous one before it starts its own, and the completion handler clears that field.
 * Exceptions raised while the animation is being set up are ignored.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace System
{
    /// <summary>
    /// 消息处理辅助函数
    /// </summary>
    class MessageHelperUv
    {
        /// <summary>
        /// Storyboard that is playing, or null. It is set and cleared only inside the dispatcher
        /// callback and the completion handler below.
        /// </summary>
        private static Storyboard _currentSaveAnimationStoryboard;

        #region 显示保存动画的方法
        /// <summary>
        /// 显示保存通知动画
        /// </summary>
        /// <param name="borderSaveNotification">保存通知Border控件</param>
        /// <param name="txtSaveNotification">保存通知TextBlock控件</param>
        /// <param name="tip">显示文本，默认为“已自动保存”</param>
        internal static void ShowSaveNotification(Border borderSaveNotification, TextBlock txtSaveNotification, string tip = "已自动保存")
        {
            try
            {
                // Invoke is synchronous, so the caller waits until the animation has been set up,
                // not until it ends, and may call from any thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // 设置显示文本
                    string text = string.IsNullOrWhiteSpace(tip) ? "已自动保存" : tip;
                    txtSaveNotification.Text = UiTransExt.trans(text);

                    // 检查并取消当前正在运行的动画
                    if (_currentSaveAnimationStoryboard!=null)
                    {
                        // Stopping the earlier run keeps two storyboards from driving the same
                        // border at once.
                        _currentSaveAnimationStoryboard.Stop();
                        _currentSaveAnimationStoryboard = null;
                    }

                    // 清除之前可能存在的动画，避免动画冲突
                    borderSaveNotification.BeginAnimation(FrameworkElement.HeightProperty, null);
                    // Passing null removes the animation on each property, so the local values set
                    // next take effect instead of being overridden.
                    borderSaveNotification.BeginAnimation(UIElement.OpacityProperty, null);

                    // 重置初始状态
                    borderSaveNotification.Height = 0;
                    // A previous run may have left the border faded, so opacity goes back to fully
                    // visible.
                    borderSaveNotification.Opacity = 1.0;

                    // 创建动画序列
                    var storyboard = new Storyboard();

                    // 阶段1：展开高度（400ms）
                    var expandAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 40,
                        Duration = TimeSpan.FromMilliseconds(400),
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
                    };
                    // The target is set as an object rather than by name, so Begin() needs no
                    // containing element or name scope.
                    Storyboard.SetTarget(expandAnimation, borderSaveNotification);
                    Storyboard.SetTargetProperty(expandAnimation, new PropertyPath(FrameworkElement.HeightProperty));
                    storyboard.Children.Add(expandAnimation);

                    // 阶段2：消失动画（从第700ms开始，300ms）
                    var fadeAnimation = new DoubleAnimation
                    {
                        From = 1.0,
                        To = 0,
                        Duration = TimeSpan.FromMilliseconds(300),
                        BeginTime = TimeSpan.FromMilliseconds(700), // 700ms后开始
                        EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
                    };
                    Storyboard.SetTarget(fadeAnimation, borderSaveNotification);
                    Storyboard.SetTargetProperty(fadeAnimation, new PropertyPath(UIElement.OpacityProperty));
                    // Timeline: the height reaches 40 at 400 ms and holds while the border stays
                    // fully visible until 700 ms, then the border fades to 0 by 1000 ms.
                    storyboard.Children.Add(fadeAnimation);

                    // 动画完成事件：重置状态
                    storyboard.Completed += (s, e) =>
                    {
                        // Puts the local values back to the starting state and clears the field,
                        // so the next call finds nothing to stop.
                        borderSaveNotification.Height = 0;
                        borderSaveNotification.Opacity = 1.0; // 恢复透明度为1
                        _currentSaveAnimationStoryboard = null;
                    };

                    // 保存当前动画引用并开始播放
                    _currentSaveAnimationStoryboard = storyboard;
                    // Both children start together, and the fade waits for its 700 ms BeginTime.
                    storyboard.Begin();
                });
            }
            catch (Exception)
            {
                // 忽略动画执行中的异常，避免影响主功能
            }
        }
        #endregion
    }
}
