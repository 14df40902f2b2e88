/*
 * Runs entrance, exit, blink, offset and 3D-flip animations on UWP elements, almost all through
 * the element's composition Visual. Each composition method follows the same steps: it calls
 * do_measure_ele, builds keyframe animations, and stops any running animation on the same
 * properties. It then starts the new animations inside a scoped batch, and when that batch
 * completes it runs the caller's callback. After the callback it checks the shared flags
 * stop_ani_after_animation_complete and backstate_after_animation_complete to stop the animations
 * or hand the visual to BackToInitState. Entrance slides end at the offset returned by
 * get_cache_offset, while the exit slide starts from the visual's current Offset, and
 * Rotate3D_XAML uses a XAML Storyboard on a PlaneProjection that ignores both flags.
 */
using Lib.Model;
using System;
using System.Collections.Concurrent;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Composition;
using Windows.UI.ViewManagement;
using Windows.UI.WindowManagement;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        /// <summary>
        /// Flashes the element by stepping its opacity between 1 and 0 rather than fading, with
        /// each cycle lasting durMillSec (200 ms by default). Key frames at 0, 0.6 and 1.0 mean
        /// opacity is 1 and then 0, with the boundaries set by the step easing. With
        /// IterationBehavior.Forever the animation never runs out, so the batch's Completed handler
        /// waits until the opacity animation is stopped elsewhere.
        /// </summary>
        public static void animation_blink_recording_fast(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 200)
        {
            do_measure_ele(MyElement);
            Visual visual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = visual.Compositor;
            // Clears any earlier opacity animation so the blink starts from its own first key
            // frame instead of competing with a running one.
            visual.StopAnimation("Opacity");

            var animation = compositor.CreateScalarKeyFrameAnimation();
            animation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            animation.IterationBehavior = AnimationIterationBehavior.Forever;
            StepEasingFunction stepEasing = compositor.CreateStepEasingFunction();
            animation.InsertKeyFrame(0.0f, 1.0f, stepEasing);
            animation.InsertKeyFrame(0.6f, 0f, stepEasing);
            animation.InsertKeyFrame(1.0f, 1.0f, stepEasing);

            animation.Target = "Opacity";
            visual.StopAnimation("Opacity");

            // The batch is opened before StartAnimation so that the animation started next is
            // tracked by it; End below closes the batch, and Completed fires once every animation
            // started in between has finished or been stopped.
            var scopedBatch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", animation);
            scopedBatch.Completed += (s, e) =>
            {
                // The callback runs first, so it sees the visual before the stop or restore steps
                // below are applied.
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <param name="x_to">正方向是右边</param>
        /// <param name="y_to">正方向是下面</param>
        public static void animation_offset_xy_fromto(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int durMillSec = 400, int x_from = 0, int x_to = 0, int y_from = 0, int y_to = 0)
        {
            do_measure_ele(MyElement);
            Vector3 offset = new System.Numerics.Vector3();

            // The cubic-bezier control points (0.4,0) and (0.2,1) give a slow start, a quick
            // middle and a gentle settle. The curve is attached only to the final key frame, which
            // shapes the segment leading into it.
            var easing = Compositor.CreateCubicBezierEasingFunction(
                new System.Numerics.Vector2(0.4f, 0f),
                new System.Numerics.Vector2(0.2f, 1f));

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            offsetAnimation.InsertKeyFrame(0.0f, offset + new System.Numerics.Vector3(x_from, y_from, 0.0f));
            offsetAnimation.InsertKeyFrame(1.0f, offset + new System.Numerics.Vector3(x_to, y_to, 0.0f), easing);
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            // Stops any running Offset animation so two offset tweens on one visual do not
            // overlap.
            visual.StopAnimation("Offset");
            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// 从偏离初始值（例如：offset = 100）的地方渐入，动画时间 400 ms
        /// </summary>
        public static void animation_slide_fade_show_from_bottom(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int durMillSec = 400, int offset = 100)
        {
            do_measure_ele(MyElement);
            Vector3 vector_offset = get_cache_offset(visual, MyElement, animationCompleteCallback, "").Offset;

            var easing = Compositor.CreateCubicBezierEasingFunction(
                new System.Numerics.Vector2(0.4f, 0f),
                new System.Numerics.Vector2(0.2f, 1f));

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            // Positive Y is downward, so adding offset starts the element below its resting spot.
            // For example, resting (0,200,0) with offset 100 starts at (0,300,0) and ends at
            // (0,200,0).
            offsetAnimation.InsertKeyFrame(0.0f, vector_offset + new System.Numerics.Vector3(0.0f, offset, 0.0f));
            offsetAnimation.InsertKeyFrame(1.0f, vector_offset, easing);
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, 0.0f);
            opacityAnimation.InsertKeyFrame(1.0f, 1.0f, easing);
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            // Both properties are stopped before the batch is created so neither new animation
            // inherits a half-finished value from a previous entrance or exit.
            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            // Both animations start inside one batch, so the callback waits for the longer of the
            // two; with equal durations they finish together.
            visual.StartAnimation("Opacity", opacityAnimation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// A gentler variant that rises only 10 px over 800 ms and passes no easing function, so
        /// both key frames use the default interpolation.
        /// </summary>
        public static void animation_slide_fade_show_from_bottom_slowsmall(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int durMillSec = 800)
        {
            do_measure_ele(MyElement);
            Vector3 vector_offset = get_cache_offset(visual, MyElement, animationCompleteCallback, "").Offset;

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            // The start is 10 px below the returned offset; with a resting Y of 200 the element
            // travels from 300? no — from 210 up to 200.
            offsetAnimation.InsertKeyFrame(0.0f, vector_offset + new System.Numerics.Vector3(0.0f, 10, 0.0f));
            offsetAnimation.InsertKeyFrame(1.0f, vector_offset);
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, 0.0f);
            opacityAnimation.InsertKeyFrame(1.0f, 1.0f);
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", opacityAnimation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// Same as the slow variant but rises 50 px over 400 ms, again with default interpolation.
        /// </summary>
        public static void animation_slide_fade_show_from_bottom_small(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int durMillSec = 400)
        {
            do_measure_ele(MyElement);
            Vector3 vector_offset = get_cache_offset(visual, MyElement, animationCompleteCallback, "").Offset;

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            offsetAnimation.InsertKeyFrame(0.0f, vector_offset + new System.Numerics.Vector3(0.0f, 50, 0.0f));
            offsetAnimation.InsertKeyFrame(1.0f, vector_offset);
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, 0.0f);
            opacityAnimation.InsertKeyFrame(1.0f, 1.0f);
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", opacityAnimation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// Enters from the left: X starts 50 px less than the returned offset and moves right to it
        /// while opacity goes from 0 to 1.
        /// </summary>
        public static void animation_slide_fade_show_from_left_small(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int durMillSec = 400)
        {
            do_measure_ele(MyElement);
            Vector3 vector_offset = get_cache_offset(visual, MyElement, animationCompleteCallback, "").Offset;

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            // Negative X is leftward, so resting X 80 starts at 30 and ends at 80.
            offsetAnimation.InsertKeyFrame(0.0f, vector_offset + new System.Numerics.Vector3(-50, 0, 0.0f));
            offsetAnimation.InsertKeyFrame(1.0f, vector_offset);
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, 0.0f);
            opacityAnimation.InsertKeyFrame(1.0f, 1.0f);
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);

            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", opacityAnimation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// Slides the element down from wherever it currently is while fading from opacityFrom to
        /// opacityTo, with both defaults giving a 300 px drop over 500 ms. Its start is
        /// visual.Offset rather than the returned cached offset, so an exit can begin mid-position.
        /// </summary>
        public static void Hide_Slide_To_Bottom_Opacity(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int millsec = 500, int offset = 300, float opacityFrom = 1f, float opacityTo = 0f)
        {
            do_measure_ele(MyElement);
            // A zero or negative duration is replaced by 500 ms, so millsec = 0 or -20 both run
            // for 500 ms.
            if (!(millsec > 0)) millsec = 500;
            Vector3 vector_offset = visual.Offset;

            var offsetAnimation = Compositor.CreateVector3KeyFrameAnimation();
            offsetAnimation.InsertKeyFrame(0.0f, vector_offset);
            // The end point is the current offset plus offset pixels downward; from (0,40,0) with
            // the default 300 it ends at (0,340,0).
            offsetAnimation.InsertKeyFrame(1.0f, vector_offset + new System.Numerics.Vector3(0, offset, 0.0f));
            offsetAnimation.Duration = TimeSpan.FromMilliseconds(millsec);

            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, opacityFrom);//1
            opacityAnimation.InsertKeyFrame(1.0f, opacityTo);//0
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(millsec);

            visual.StopAnimation("Opacity");
            visual.StopAnimation("Offset");

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", opacityAnimation);
            visual.StartAnimation("Offset", offsetAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                    visual.StopAnimation("Offset");
                }
                // If this flag is set, BackToInitState runs right after the fade-out and may undo
                // the exit's final offset and opacity.
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// Flips the element in around its vertical centre line from 90 degrees (edge-on) to 0 with
        /// real depth. The depth comes from a perspective transform placed on the parent's visual.
        /// Size comes from the declared Width and Height properties, not from do_measure_ele or
        /// get_ele_size as in the other methods.
        /// </summary>
        internal static void Rotate3D(this FrameworkElement element, Action animationCompleteCallback, double duration = 500, float rotationDepth = 750)
        {
            Visual hostvisual = ElementCompositionPreview.GetElementVisual(element.Parent as FrameworkElement);

            float ListWidth = (float)element.Width;
            float ListHeight = (float)element.Height;
            float ListWidthHalf = ListWidth / 2;
            float ListHeightHalf = ListHeight / 2;

            Visual visual = ElementCompositionPreview.GetElementVisual(element);
            // The 1/rotationDepth term in the fourth column makes far points shrink; with the
            // default 750 it is about 0.00133, and a smaller depth gives a stronger effect.
            Matrix4x4 perspective = new Matrix4x4(
                1, 0, 0, 0,
                0, 1, 0, 0,
                0, 0, 1, 1 / rotationDepth,
                0, 0, 0, 1);

            // Matrices compose left to right here: shift the element's centre to the origin, apply
            // perspective, then shift back. This keeps the vanishing point at the element's centre
            // instead of the parent's top-left corner.
            hostvisual.TransformMatrix =
                Matrix4x4.CreateTranslation(-ListWidthHalf, -ListHeightHalf, 0) *
                perspective *
                Matrix4x4.CreateTranslation(ListWidthHalf, ListHeightHalf, 0);

            // Rotation about the Y axis through the element's centre makes it swing like a door
            // hinged down its middle.
            visual.RotationAxis = new Vector3(0.0f, 1.0f, 0.0f);
            visual.CenterPoint = new Vector3(ListWidthHalf, ListHeightHalf, 0.0f);
            // The angle is reset to 0 before animating, but the first key frame of 90 degrees
            // takes over as soon as the animation starts.
            visual.RotationAngleInDegrees = 0.0f;

            var rotationAnimation = visual.Compositor.CreateScalarKeyFrameAnimation();
            rotationAnimation.InsertKeyFrame(0.0f, 90f);
            rotationAnimation.InsertKeyFrame(1.0f, 0.0f);
            rotationAnimation.Duration = TimeSpan.FromMilliseconds(duration);

            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("RotationAngleInDegrees", rotationAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("RotationAngleInDegrees");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, element);
                }
            };

            scopedBatch.End();
        }

        /// <summary>
        /// 3D 旋转动画
        /// </summary>
        public static void Rotate3D_XAML(this UIElement MyElement, Action animationCompleteCallback, int durMillSec = 500)
        {
            System.Numerics.Vector2 twoPos = get_ele_size(MyElement as FrameworkElement);

            // A projection is created only when the element has none, so an existing projection is
            // reused as it is, including its centre of rotation.
            if (MyElement.Projection == null)
            {
                MyElement.Projection = new PlaneProjection { CenterOfRotationY = twoPos.X / 2 };
            }

            Projection prj = MyElement.Projection;
            DoubleAnimation doubleAnimation = new DoubleAnimation()
            {
                From = -90,
                To = 0,
                Duration = new Duration(TimeSpan.FromMilliseconds(durMillSec))
            };
            Storyboard storyboard = new Storyboard();
            storyboard.Children.Add(doubleAnimation);
            Storyboard.SetTarget(doubleAnimation, prj);
            Storyboard.SetTargetProperty(doubleAnimation, "RotationY");
            // The Completed handler only invokes the callback; the shared stop and restore flags
            // are not consulted on this path.
            storyboard.Completed += (s, e) => animationCompleteCallback?.Invoke();
            storyboard.Begin();
        }

        /// <summary>
        /// 曲线伸缩动画,只能用于 Xaml 控件
        /// </summary>
        public static void StrechHor(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, double durationSeconds = 0.5)
        {
            do_measure_ele(MyElement);
            Visual visual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = visual.Compositor;
            // Stops any running rotation so a repeated call restarts from 90 degrees instead of
            // blending with the previous run.
            visual.StopAnimation("RotationAngleInDegrees");

            // get_ele_size supplies the width and height used to put the centre point in the
            // middle of the element; with a zero size the pivot would sit at the top-left corner.
            Vector2 twoPos = get_ele_size(MyElement);
            float width = twoPos.X;
            float height = twoPos.Y;
            visual.CenterPoint = new Vector3(width / 2, height / 2, 0.0f);
            visual.RotationAxis = new Vector3(0.0f, 1.0f, 0.0f);

            var rotationAnimation = compositor.CreateScalarKeyFrameAnimation();
            rotationAnimation.Duration = TimeSpan.FromSeconds(durationSeconds);
            rotationAnimation.InsertKeyFrame(0.0f, 90f);
            rotationAnimation.InsertKeyFrame(1.0f, 0.0f);

            var scopedBatch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("RotationAngleInDegrees", rotationAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("RotationAngleInDegrees");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
        }

        /// <summary>
        /// 动画渐显
        /// </summary>
        public static Visual Show_Opacity(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int millsec = 500, float opacityFrom = 0f, float opacityTo = 1f)
        {
            do_measure_ele(MyElement);

            // SourceOver blends the visual normally over what lies beneath it, so partial opacity
            // values show through during the fade.
            visual.CompositeMode = CompositionCompositeMode.SourceOver;
            // As in the exit slide, any duration of zero or less becomes 500 ms.
            if (!(millsec > 0)) millsec = 500;
            var opacityAnimation = Compositor.CreateScalarKeyFrameAnimation();
            opacityAnimation.InsertKeyFrame(0.0f, opacityFrom);//0
            opacityAnimation.InsertKeyFrame(1.0f, opacityTo);//1
            opacityAnimation.Duration = TimeSpan.FromMilliseconds(millsec);
            var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", opacityAnimation);
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            scopedBatch.End();
            return visual;
        }
    }
}
