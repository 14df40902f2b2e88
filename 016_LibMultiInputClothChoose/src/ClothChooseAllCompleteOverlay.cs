using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 全部必填完成后的提示浮层：半透明遮罩 + 提示卡片（有锚点时卡片位于锚点上方）。
    /// 每轮（Reset 之间）只弹一次；点击任意处关闭并触发 Dismissed。
    /// </summary>
    internal sealed class ClothChooseAllCompleteOverlay : Grid
    {
        private readonly Border card;
        private bool shownThisRound;

        public event Action Dismissed;

        public ClothChooseAllCompleteOverlay()
        {
            HorizontalAlignment = HorizontalAlignment.Stretch;
            VerticalAlignment = VerticalAlignment.Stretch;
            Background = new SolidColorBrush(Windows.UI.Color.FromArgb(140, 0, 0, 0));
            Visibility = Visibility.Collapsed;

            var sp = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center };
            sp.Children.Add(new TextBlock
            {
                Text = "全部选择已完成",
                FontSize = 44,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                HorizontalAlignment = HorizontalAlignment.Center
            });
            sp.Children.Add(new TextBlock
            {
                Text = "点击「下一步」继续",
                FontSize = 28,
                Margin = new Thickness(0, 12, 0, 0),
                Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(230, 255, 255, 255)),
                HorizontalAlignment = HorizontalAlignment.Center
            });
            card = new Border
            {
                Padding = new Thickness(48, 32, 48, 32),
                CornerRadius = new CornerRadius(32),
                Background = new SolidColorBrush(ClothChooseAccentColors.SuccessGreenDeep),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = sp
            };
            Children.Add(card);
            Tapped += (s, e) =>
            {
                e.Handled = true;
                Dismiss();
            };
        }

        /// <summary>Hides the overlay and allows it to show again.</summary>
        public void Reset()
        {
            shownThisRound = false;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the overlay once per round when everything is complete; with an anchor the card
        /// sits just above it (for example above the submit button).
        /// </summary>
        public void ShowIfNeeded(bool allComplete, FrameworkElement anchor)
        {
            if (!allComplete || shownThisRound) return;
            shownThisRound = true;
            PlaceCard(anchor);
            Visibility = Visibility.Visible;
        }

        private void PlaceCard(FrameworkElement anchor)
        {
            card.VerticalAlignment = VerticalAlignment.Center;
            card.Margin = new Thickness(0);
            if (anchor == null || ActualHeight <= 0) return;
            try
            {
                var top = anchor.TransformToVisual(this).TransformPoint(new Point(0, 0)).Y;
                if (top <= 0 || top > ActualHeight) return;
                card.VerticalAlignment = VerticalAlignment.Bottom;
                card.Margin = new Thickness(0, 0, 0, ActualHeight - top + 24);
            }
            catch (ArgumentException)
            {
                // The anchor is in another visual tree; the card stays centred.
            }
        }

        private void Dismiss()
        {
            if (Visibility != Visibility.Visible) return;
            Visibility = Visibility.Collapsed;
            Dismissed?.Invoke();
        }
    }
}
