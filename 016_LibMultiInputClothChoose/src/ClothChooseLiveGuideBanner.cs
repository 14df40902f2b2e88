using System;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 选择区顶部的引导横幅：红底「请从下面选择 N 项」，绿底「本组已完成」；支持打字机逐字显示。
    /// 不接收点击，覆盖在 Cat2 内容上方。
    /// </summary>
    internal sealed class ClothChooseLiveGuideBanner : Grid
    {
        private const int TypewriterCharMs = 45;
        private const string DoneText = "本组已完成";
        private const string DefaultSuffix = "项";

        private readonly Border pill;
        private readonly TextBlock text;
        private DispatcherTimer typeTimer;

        public ClothChooseLiveGuideBanner()
        {
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Top;
            Margin = new Thickness(0, 16, 0, 0);
            IsHitTestVisible = false;
            Visibility = Visibility.Collapsed;
            text = new TextBlock
            {
                FontSize = 30,
                FontWeight = Windows.UI.Text.FontWeights.Bold,
                Foreground = new SolidColorBrush(Windows.UI.Colors.White),
                TextAlignment = TextAlignment.Center
            };
            pill = new Border
            {
                Padding = new Thickness(28, 10, 28, 10),
                CornerRadius = new CornerRadius(24),
                Child = text
            };
            Children.Add(pill);
        }

        /// <summary>Stops a running typewriter; its completion callback is dropped.</summary>
        public void Cancel()
        {
            typeTimer?.Stop();
            typeTimer = null;
        }

        public void Hide()
        {
            Cancel();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shows the text at once. A done banner shows lead as it is on green; otherwise the
        /// remaining count and suffix (default "项") follow the lead on red, e.g. "请再选择 2 项".
        /// </summary>
        public void ShowStatic(string lead, int remaining, string suffix, bool done)
        {
            Cancel();
            ApplyLook(done);
            text.Text = BuildText(lead, remaining, suffix, done);
            Visibility = Visibility.Visible;
        }

        public void PlayGuideTypewriter(string lead, int remaining, string suffix, Action onComplete)
        {
            ApplyLook(false);
            Type(BuildText(lead, remaining, suffix, false), onComplete);
        }

        public void PlayDoneTypewriter(Action onComplete)
        {
            ApplyLook(true);
            Type(DoneText, onComplete);
        }

        private static string BuildText(string lead, int remaining, string suffix, bool done)
        {
            if (done || remaining <= 0)
                return lead ?? string.Empty;
            return $"{lead} {remaining} {suffix ?? DefaultSuffix}";
        }

        private void ApplyLook(bool done)
        {
            pill.Background = new SolidColorBrush(done
                ? ClothChooseAccentColors.GuideBannerGreenBackground
                : ClothChooseAccentColors.GuideBannerRedBackground);
        }

        private void Type(string full, Action onComplete)
        {
            Cancel();
            Visibility = Visibility.Visible;
            text.Text = string.Empty;
            int shown = 0;
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(TypewriterCharMs) };
            typeTimer = timer;
            timer.Tick += (s, e) =>
            {
                // A timer replaced by a newer call or by Cancel does nothing more.
                if (typeTimer != timer)
                {
                    timer.Stop();
                    return;
                }
                shown++;
                text.Text = full.Substring(0, Math.Min(shown, full.Length));
                if (shown < full.Length) return;
                timer.Stop();
                typeTimer = null;
                onComplete?.Invoke();
            };
            timer.Start();
        }
    }
}
