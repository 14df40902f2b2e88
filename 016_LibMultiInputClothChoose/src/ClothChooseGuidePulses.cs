using System;
using System.Collections.Generic;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>Scale pulse shared by the guide highlights.</summary>
    internal static class ClothChoosePulseAnimation
    {
        public static Storyboard Begin(UIElement target, double toScale, TimeSpan halfPeriod, bool forever)
        {
            var scale = target.RenderTransform as ScaleTransform;
            if (scale == null)
            {
                scale = new ScaleTransform { ScaleX = 1, ScaleY = 1 };
                target.RenderTransform = scale;
                target.RenderTransformOrigin = new Point(0.5, 0.5);
            }

            var sb = new Storyboard();
            foreach (var property in new[] { "ScaleX", "ScaleY" })
            {
                var anim = new DoubleAnimation
                {
                    From = 1,
                    To = toScale,
                    Duration = halfPeriod,
                    AutoReverse = true,
                    EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut }
                };
                if (forever)
                    anim.RepeatBehavior = RepeatBehavior.Forever;
                Storyboard.SetTarget(anim, scale);
                Storyboard.SetTargetProperty(anim, property);
                sb.Children.Add(anim);
            }
            sb.Begin();
            return sb;
        }

        public static void End(Storyboard sb, UIElement target)
        {
            sb?.Stop();
            if (target?.RenderTransform is ScaleTransform scale)
            {
                scale.ScaleX = 1;
                scale.ScaleY = 1;
            }
        }
    }

    /// <summary>流程完成后「下一步」按钮的持续呼吸提示；同时只有一个按钮在跳动。</summary>
    internal static class ClothChooseSubmitButtonPulse
    {
        private static Button _button;
        private static Storyboard _storyboard;

        public static void Start(Button button)
        {
            if (button == null) return;
            Stop();
            _button = button;
            _storyboard = ClothChoosePulseAnimation.Begin(button, 1.08, TimeSpan.FromMilliseconds(600), forever: true);
        }

        public static void Stop()
        {
            ClothChoosePulseAnimation.End(_storyboard, _button);
            _storyboard = null;
            _button = null;
        }
    }

    /// <summary>引导切换到另一个一级分类时，左侧图标跳动一次（持续给定时长）。</summary>
    internal static class ClothChooseCat1RailPulse
    {
        private static Border _target;
        private static Storyboard _storyboard;

        public static void Pulse(Border target, TimeSpan duration)
        {
            if (target == null) return;
            Stop();
            _target = target;
            // One grow-and-back cycle spread over the whole duration.
            var half = TimeSpan.FromMilliseconds(Math.Max(1, duration.TotalMilliseconds / 2));
            var sb = ClothChoosePulseAnimation.Begin(target, 1.15, half, forever: false);
            _storyboard = sb;
            sb.Completed += (s, e) =>
            {
                if (_storyboard == sb) Stop();
            };
        }

        public static void Stop()
        {
            ClothChoosePulseAnimation.End(_storyboard, _target);
            _storyboard = null;
            _target = null;
        }
    }

    /// <summary>
    /// 选项提示跳动。当前引导流程只会停止它（ApplyItemPulse 仅调用 StopAll），不会启动。
    /// </summary>
    internal static class ClothChooseGuideItemPulse
    {
        private static readonly List<(Storyboard sb, UIElement target)> Active = new List<(Storyboard, UIElement)>();

        public static void StopAll()
        {
            foreach (var (sb, target) in Active)
                ClothChoosePulseAnimation.End(sb, target);
            Active.Clear();
        }
    }
}
