/*
 * Extension methods that play show and hide transitions on XAML elements, mostly through the
 * Composition visual behind each element. Each composition method measures the element and asks
 * get_cache_offset for a base offset, keyed by the visual and by the id of a uiitem_base
 * DataContext. It then runs a spring on Offset together with an inset-clip animation, plus a fade
 * in the _Opacity variants, inside a scoped batch. When the batch completes, the caller's callback
 * runs first; the shared flags stop_ani_after_animation_complete and
 * backstate_after_animation_complete then decide whether the animations are stopped and whether
 * BackToInitState is called. One variant drives a TranslateTransform through a Storyboard instead,
 * and PrepareShow_WhenUseOffset only positions and clips the element, with no batch or completion
 * handling.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Windows;
using Windows.UI.Composition;
using Windows.UI.Xaml.Hosting;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Xaml.Media.Animation;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        /// <summary>
        /// Returns the Composition visual that backs the element, the same object the other methods
        /// here get from ElementCompositionPreview.GetElementVisual.
        /// </summary>
        public static Visual ToVisual(this Windows.UI.Xaml.UIElement MyElement)
        {
            return ElementCompositionPreview.GetElementVisual(MyElement);
        }

        /// <summary>
        /// Reveals the element upward from below its resting offset. For height 200 and a base
        /// offset of (10,50,0), the spring runs from (10,250,0) to (10,50,0) while the bottom inset
        /// shrinks from 200 to 0 over durMillSec.
        /// </summary>
        public static void Show_Slide_From_Bottom(this Windows.UI.Xaml.FrameworkElement MyElement,Action animationCompleteCallback,int durMillSec=300)
        {
            // The element is measured first, before Width, Height or the cached offset are read
            // below.
            do_measure_ele(MyElement);

            // The id stays empty unless the DataContext is a uiitem_base; either way it is passed
            // on to get_cache_offset.
            string id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;
            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            var height = (float)MyElement.Height;
            // Made visible before any animation starts, so the visual is rendered while it moves
            // in.
            MyElement.Visibility = Windows.UI.Xaml.Visibility.Visible;

            // The Offset returned here is the resting position; every start and end value below is
            // computed relative to it, not to the visual's current Offset.
            var offset = AnimationHelper_Uwp.get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            Vector3 toVector = offset + new Vector3(0, height, 0);

            var cubicease = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

            // The spring's Period is fixed at 100 ms and does not scale with durMillSec, so only
            // the clip animation follows the requested duration.
            var animation = Compositor.CreateSpringVector3Animation();
            animation.Period = TimeSpan.FromMilliseconds(100);
            animation.InitialValue = (offset + new Vector3(0, height, 0));
            animation.FinalValue = (offset + new Vector3(0, 0, 0));


            // A bottom inset equal to the full height clips away the whole visual at the start, so
            // nothing shows at the lowered start position before the reveal begins.
            var insetClip = Compositor.CreateInsetClip(0, 0, 0, height);
            visual.Clip = insetClip;
            var insetClipBottomAnimation = Compositor.CreateScalarKeyFrameAnimation();
            insetClipBottomAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            // Both key frames use the same cubic Bézier easing; from 1 down to 0 the inset shrinks
            // and the visible area grows from the top edge.
            insetClipBottomAnimation.InsertKeyFrame(0, height, cubicease);
            insetClipBottomAnimation.InsertKeyFrame(1, 0, cubicease);


            // The batch is created before the animations start and ended after them, so its
            // Completed event covers exactly these two animations.
            var scopedBatch = Compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
            insetClip.StartAnimation("BottomInset", insetClipBottomAnimation);
            visual.StartAnimation("Offset", animation);

            scopedBatch.Completed += (s, e) =>
            {
                // The callback runs before the animations are stopped or the state is reset, so at
                // that point the visual still shows its last animated values.
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    insetClip.StopAnimation("BottomInset");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    // Reset my clip back to its original position
                    BackToInitState(visual, MyElement);
                }

            };
            // Ending the batch closes it to further animations; Completed can only fire once the
            // batch has been ended and its animations have finished.
            scopedBatch.End();
        }

        /// <summary>
        /// Same slide-up reveal as Show_Slide_From_Bottom, with an opacity fade from 0 to 1 added
        /// to the same batch.
        /// </summary>
        public static void Show_Slide_From_Bottom_Opacity(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            do_measure_ele(MyElement);
            string id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;
            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            var height = (float)MyElement.Height;
            MyElement.Visibility = Windows.UI.Xaml.Visibility.Visible;

            var offset = AnimationHelper_Uwp.get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            Vector3 toVector = offset + new Vector3(0, height, 0);

            var cubicease = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

            var animation = Compositor.CreateSpringVector3Animation();
            animation.Period = TimeSpan.FromMilliseconds(100);
            animation.InitialValue = (offset + new Vector3(0, height, 0));
            animation.FinalValue = (offset + new Vector3(0, 0, 0));

            //动画，向下出现
            var insetClip = Compositor.CreateInsetClip(0, 0, 0, height);
            visual.Clip = insetClip;
            var insetClipBottomAnimation = Compositor.CreateScalarKeyFrameAnimation();
            insetClipBottomAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            insetClipBottomAnimation.InsertKeyFrame(0, height, cubicease);
            insetClipBottomAnimation.InsertKeyFrame(1, 0, cubicease);

            //动画， opacity渐显
            var animation_opacity = Compositor.CreateScalarKeyFrameAnimation();
            // The fade lasts three times durMillSec, so with the default 300 it runs 900 ms,
            // longer than the clip animation, and the batch completes only after it ends.
            animation_opacity.Duration = TimeSpan.FromMilliseconds(durMillSec * 3);
            // The second control point's y of 1.6 lets the curve pass above 1 before the last key
            // frame. At curve parameter 0.8, for example, y is about 1.13 while x is about 0.74.
            var easing_function_opacity = Compositor.CreateCubicBezierEasingFunction(new Vector2(0, 0), new Vector2(0.6f, 1.6f));
            animation_opacity.InsertKeyFrame(0, 0);
            animation_opacity.InsertKeyFrame(1, 1f, easing_function_opacity);

            var scopedBatch = Compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
            insetClip.StartAnimation("BottomInset", insetClipBottomAnimation);
            visual.StartAnimation("Offset", animation);
            visual.StartAnimation("Opacity", animation_opacity);

            // The Opacity animation is stopped together with the other two when the stop flag is
            // set.
            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    insetClip.StopAnimation("BottomInset");
                    visual.StopAnimation("Offset");
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    // Reset my clip back to its original position
                    BackToInitState(visual, MyElement);
                }

            };
            scopedBatch.End();
        }

        /// <summary>
        /// Reveals the element from the right. With width 120 and a base offset of (0,0,0), the
        /// spring moves from (120,0,0) to the origin while the right inset shrinks from 120 to 0,
        /// uncovering the element from its left edge.
        /// </summary>
        public static void Show_Slide_From_Right(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            do_measure_ele(MyElement);

            string id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;
            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            float width = (float)MyElement.Width;
            float height = (float)MyElement.Height;
            MyElement.Visibility = Windows.UI.Xaml.Visibility.Visible;

            var offset = AnimationHelper_Uwp.get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            Vector3 toVector = offset + new Vector3(width, 0, 0);
            var cubicease = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

            var animation = Compositor.CreateSpringVector3Animation();
            animation.Period = TimeSpan.FromMilliseconds(100);
            animation.InitialValue = (offset + new Vector3(width, 0, 0));
            animation.FinalValue = (offset + new Vector3(0, 0, 0));

            // The right inset starts at the full width, so the visual is completely hidden until
            // the inset animation begins.
            var insetClip = Compositor.CreateInsetClip(0, 0, width, 0);
            visual.Clip = insetClip;

            var insetClipRightAnimation = Compositor.CreateScalarKeyFrameAnimation();
            insetClipRightAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            insetClipRightAnimation.InsertKeyFrame(0, width, cubicease);
            insetClipRightAnimation.InsertKeyFrame(1, 0, cubicease);

            var scopedBatch = Compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
            insetClip.StartAnimation("RightInset", insetClipRightAnimation);
            visual.StartAnimation("Offset", animation);

            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    insetClip.StopAnimation("RightInset");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    // Reset my clip back to its original position
                    BackToInitState(visual, MyElement);
                }

            };
            scopedBatch.End();
        }

        /// <summary>
        /// A Storyboard counterpart of the right slide-in that does not use the Composition visual,
        /// get_cache_offset or the completion flags; both the slide and the fade last durMillSec.
        /// </summary>
        public static void Show_Slide_From_Right_Opacity_Xaml(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            do_measure_ele(MyElement);
            // An existing TranslateTransform is reused; any other RenderTransform, or none, is
            // replaced by a new TranslateTransform.
            var translation = MyElement.RenderTransform as Windows.UI.Xaml.Media.TranslateTransform;
            if (translation == null)
            {
                translation = new Windows.UI.Xaml.Media.TranslateTransform();
                MyElement.RenderTransform = translation;
            }

            // Animate from the right
            double offset = MyElement.Width;
            // X is set to the start value before Begin, so the element is already shifted right by
            // its width when the storyboard takes over.
            translation.X = offset;

            var animation = new DoubleAnimation
            {
                From = offset,
                To = 0,
                Duration = TimeSpan.FromMilliseconds(durMillSec),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            var animation_opacity = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(durMillSec),
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };

            // Create a storyboard
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            storyboard.Children.Add(animation_opacity);

            // The slide targets the transform's X property and the fade targets the element's
            // Opacity; nameof yields the property names "X" and "Opacity".
            Storyboard.SetTarget(animation, translation);
            Storyboard.SetTargetProperty(animation, nameof(translation.X));
            Storyboard.SetTarget(animation_opacity, MyElement);
            Storyboard.SetTargetProperty(animation_opacity, nameof(MyElement.Opacity));
            // Only the callback runs on completion; neither stop_ani_after_animation_complete nor
            // backstate_after_animation_complete is consulted here.
            storyboard.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
            };
            storyboard.Begin();
        }

        /// <summary>
        /// Puts the element in its pre-show state for offset-based showing: it becomes visible and
        /// is positioned at its cached offset, but the full-width right inset keeps it clipped out.
        /// </summary>
        public static void PrepareShow_WhenUseOffset(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            do_measure_ele(MyElement);

            var id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;

            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            MyElement.Visibility = Windows.UI.Xaml.Visibility.Visible;

            float width = (float)MyElement.Width;
            float height = (float)MyElement.Height;

            var offset = get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            var animation_1 = Compositor.CreateSpringVector3Animation();
            // With a 1 ms period the spring settles on the cached offset almost at once, so the
            // element is effectively snapped into place.
            animation_1.Period = TimeSpan.FromMilliseconds(1);
            animation_1.InitialValue = (offset + new Vector3(width, 0, 0));
            animation_1.FinalValue = (offset + new Vector3(0, 0, 0));

            // This right inset equals the full width and is never animated here, so the content
            // stays hidden until another animation changes the RightInset.
            var cliprect = Compositor.CreateInsetClip(0, 0, width, 0);
            visual.Clip = cliprect;
            visual.StartAnimation("Offset", animation_1);
        }

        /// <summary>
        /// Right-side reveal of Show_Slide_From_Right combined with the opacity fade; animation_1
        /// moves Offset, animation_3 shrinks RightInset and animation_2 fades in.
        /// </summary>
        public static void Show_Slide_From_Right_Opacity(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            do_measure_ele(MyElement);

            string id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;

            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            MyElement.Visibility = Windows.UI.Xaml.Visibility.Visible;

            float width = (float)MyElement.Width;
            float height = (float)MyElement.Height;

            var offset = get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            Vector3 toVector = offset + new Vector3(width, 0, 0);
            var cubicease = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

            var animation_1 = Compositor.CreateSpringVector3Animation();
            animation_1.Period = TimeSpan.FromMilliseconds(100);
            animation_1.InitialValue = (offset + new Vector3(width, 0, 0));
            animation_1.FinalValue = (offset + new Vector3(0, 0, 0));


            var cliprect = Compositor.CreateInsetClip(0, 0, width, 0);
            visual.Clip = cliprect;
            var animation_3 = Compositor.CreateScalarKeyFrameAnimation();
            animation_3.Duration = TimeSpan.FromMilliseconds(durMillSec);
            animation_3.InsertKeyFrame(0, width, cubicease);
            animation_3.InsertKeyFrame(1, 0, cubicease);

            // Opacity
            var animation_2 = Compositor.CreateScalarKeyFrameAnimation();
            // The fade runs three times durMillSec, so the batch's Completed waits for it rather
            // than for the shorter clip animation.
            animation_2.Duration = TimeSpan.FromMilliseconds(durMillSec * 3);
            var easing_function_opacity = Compositor.CreateCubicBezierEasingFunction(new Vector2(0, 0), new Vector2(0.6f, 1.6f));
            animation_2.InsertKeyFrame(0, 0);
            animation_2.InsertKeyFrame(1, 1, easing_function_opacity);

            // All three animations start inside this batch, so one Completed event covers the
            // slide, the clip and the fade.
            var scopedBatch = Compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
            cliprect.StartAnimation("RightInset", animation_3);
            visual.StartAnimation("Offset", animation_1);
            //动画， opacity渐显
            visual.StartAnimation("Opacity", animation_2);

            scopedBatch.Completed += (s, e) =>
            {
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    cliprect.StopAnimation("RightInset");
                    visual.StopAnimation("Offset");
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    // Reset my clip back to its original position
                    BackToInitState(visual, MyElement);
                }

            };
            scopedBatch.End();


        }



        /// <summary>
        /// 对元素进行向下滑动动画（ is getting vertical Offset）
        /// </summary>
        public static void Hide_Slide_To_Bottom(this Windows.UI.Xaml.FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
            // Hides the element by moving it down by its height while the bottom inset grows from
            // 0 to the full height; for height 200 and a base offset (0,40,0), Offset goes from
            // (0,40,0) to (0,240,0).
            do_measure_ele(MyElement);

            string id_ele = "";
            var ui_base = MyElement.DataContext as uiitem_base;
            if (ui_base != null)
                id_ele = ui_base.id;
            var visual = ElementCompositionPreview.GetElementVisual(MyElement);
            var Compositor = visual.Compositor;
            // Visibility is not changed here; the element stays Visible after the hide and is only
            // clipped out.
            var height = (float)MyElement.Height;

            var offset = AnimationHelper_Uwp.get_cache_offset(visual, MyElement, animationCompleteCallback, id_ele).Offset;

            var cubicease = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.25f, 0.1f), new Vector2(0.25f, 1));

            var animation = Compositor.CreateSpringVector3Animation();
            animation.Period = TimeSpan.FromMilliseconds(100);
            // The motion runs in reverse of Show_Slide_From_Bottom: it starts at the cached offset
            // and ends one height below it.
            animation.InitialValue = (offset + new Vector3(0, 0, 0));
            animation.FinalValue = (offset + new Vector3(0, height, 0));


            // The clip starts with no inset so the whole element is visible, and the inset then
            // grows to the full height.
            var insetClip = Compositor.CreateInsetClip(0, 0, 0, 0);
            visual.Clip = insetClip;
            var insetClip_Animation = Compositor.CreateScalarKeyFrameAnimation();
            insetClip_Animation.Duration = TimeSpan.FromMilliseconds(durMillSec);
            insetClip_Animation.InsertKeyFrame(0, 0, cubicease);
            insetClip_Animation.InsertKeyFrame(1, height, cubicease);

            var scopedBatch = Compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
            insetClip.StartAnimation("BottomInset", insetClip_Animation);
            visual.StartAnimation("Offset", animation);

            scopedBatch.Completed += (s, e) =>
            {
                // After the callback, the flags again decide whether the animations are stopped
                // and whether BackToInitState is called; a reset can undo the hidden end state.
                animationCompleteCallback?.Invoke();
                if (stop_ani_after_animation_complete)
                {
                    insetClip.StopAnimation("BottomInset");
                    visual.StopAnimation("Offset");
                }
                if (backstate_after_animation_complete)
                {
                    // Reset my clip back to its original position
                    BackToInitState(visual, MyElement);
                }

            };
            scopedBatch.End();
        }
    }
}
