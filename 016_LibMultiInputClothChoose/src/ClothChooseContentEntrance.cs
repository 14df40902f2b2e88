/*
 * Plays a short entrance on a XAML element through its composition Visual: it fades from 0.72 to
 * full opacity while sliding up from 4 units below its rest position. Both parts run over 200 ms
 * with the same cubic Bezier easing. Running Opacity and Offset animations are stopped and the
 * start values are applied before the new animations begin, so calling Play again mid-animation
 * restarts the entrance from the beginning. A null target does nothing.
 */
using System;
using System.Numerics;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 二级菜单内容区出现时的淡入 + 上移（Opacity 0.72→1 + Offset.Y 4→0，200ms ease-out）。
    /// </summary>
    internal static class ClothChooseContentEntrance
    {
        private const int AnimMs = 200;
        private const float StartOpacity = 0.72f;
        private const float OffsetY = 4f;

        public static void Play(FrameworkElement target)
        {
            if (target == null) return;

            var visual = ElementCompositionPreview.GetElementVisual(target);
            var compositor = visual.Compositor;

            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            visual.Opacity = 1f;
            visual.Offset = new Vector3(0f, 0f, 0f);
            // Scale is only reset to 1 here and is not animated, so any leftover scale is cleared.
            visual.Scale = new Vector3(1f, 1f, 1f);

            var easing = compositor.CreateCubicBezierEasingFunction(
                new Vector2(0.25f, 0.1f),
                new Vector2(0.25f, 1f));

            var duration = TimeSpan.FromMilliseconds(AnimMs);

            visual.Opacity = StartOpacity;
            visual.Offset = new Vector3(0f, OffsetY, 0f);

            var opacityAnim = compositor.CreateScalarKeyFrameAnimation();
            opacityAnim.Duration = duration;
            opacityAnim.InsertKeyFrame(0f, StartOpacity);
            opacityAnim.InsertKeyFrame(1f, 1f, easing);

            var offsetAnim = compositor.CreateVector3KeyFrameAnimation();
            offsetAnim.Duration = duration;
            offsetAnim.InsertKeyFrame(0f, new Vector3(0f, OffsetY, 0f));
            offsetAnim.InsertKeyFrame(1f, new Vector3(0f, 0f, 0f), easing);

            visual.StartAnimation("Opacity", opacityAnim);
            visual.StartAnimation("Offset", offsetAnim);
        }
    }
}
