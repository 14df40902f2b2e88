/*
 * Runs Composition-layer animations on UWP elements: opacity fades, rotate-scale-fade "blink"
 * effects, and slides to or from below combined with a fade. The FrameworkElement overloads of
 * Hide_Opacity and Show_Opacity fetch the element's Visual and Compositor, then hand off to Visual
 * overloads. Those build keyframe animations, start them inside a scoped batch, and on batch
 * completion consult the class's shared flags stop_ani_after_animation_complete and
 * backstate_after_animation_complete to stop the animations and call BackToInitState. The two
 * slide methods stand alone. They reset the visual, animate Offset.Y and Opacity, marshal cleanup
 * to the element's dispatcher, and log progress every 200 ms while the animation runs.
 */
using System;
using Windows.UI.Xaml.Hosting;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.UI.Composition;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Foundation;

namespace PhotoApp
{
    public static partial class AnimationHelper_Uwp
    {
        /// <summary>
        /// Fades the visual's Opacity from opacityFrom to opacityTo over millsec milliseconds and
        /// returns the same visual so calls can be chained. With the defaults it runs 1 to 0 over
        /// 500 ms.
        /// </summary>
        public static Visual Hide_Opacity(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback, Compositor Compositor, int millsec = 500, float opacityFrom = 1f, float opacityTo = 0f)
        {
            visual.CompositeMode = CompositionCompositeMode.SourceOver;
            // The control points (0.4,0) and (0.6,1) give a symmetric ease-in-out curve. Halfway
            // through, at 250 ms with the defaults, opacity is exactly 0.5, with slow change at
            // both ends.
            CubicBezierEasingFunction cubicBezierEasingFunction = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
            ScalarKeyFrameAnimation scalarKeyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
            scalarKeyFrameAnimation.InsertKeyFrame(0f, opacityFrom, cubicBezierEasingFunction);
            scalarKeyFrameAnimation.InsertKeyFrame(1f, opacityTo, cubicBezierEasingFunction);
            scalarKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            // Any running opacity animation is stopped before the batch is created, so that
            // animation is not tracked by the new batch.
            visual.StopAnimation("Opacity");
            // Only animations started between CreateScopedBatch and End belong to this batch, so
            // StartAnimation must stay between these two calls.
            CompositionScopedBatch compositionScopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("Opacity", scalarKeyFrameAnimation);
            // The caller's callback runs first, before the optional stop and reset, so it still
            // sees the visual in its animated end state.
            compositionScopedBatch.Completed += delegate (object s, CompositionBatchCompletedEventArgs e)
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
            compositionScopedBatch.End();
            return visual;
        }
        /// <summary>
        /// Plays a one-shot entrance over millsec ms: the visual spins 0 to 60 degrees, grows from
        /// 0.6 to full scale, and fades in from 0 to 1, all at once.
        /// </summary>
        public static Visual RotateBlink(this Visual visual, FrameworkElement MyElement, Compositor Compositor, int millsec = 800)
        {
            visual.CompositeMode = CompositionCompositeMode.SourceOver;
            Vector2 ele_size = get_ele_size(MyElement);
            // Rotation and scale pivot on CenterPoint, so it is set to the element's middle. A
            // 200×100 element gives (100, 50, 0).
            visual.CenterPoint = new Vector3(ele_size.X / 2f, ele_size.Y / 2f, 0f);
            CubicBezierEasingFunction easing = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
            LinearEasingFunction linearEasingFunction = Compositor.CreateLinearEasingFunction();
            ScalarKeyFrameAnimation keyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
            // Linear rotation at the default 800 ms turns 60/800 = 0.075 degrees per ms, so the
            // visual has turned 30 degrees at 400 ms.
            keyFrameAnimation.InsertKeyFrame(0f, 0f, linearEasingFunction);
            keyFrameAnimation.InsertKeyFrame(1f, 60f, linearEasingFunction);
            keyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            Vector3KeyFrameAnimation vector3KeyFrameAnimation = Compositor.CreateVector3KeyFrameAnimation();
            // Z stays at 1 because only X and Y scaling are visible on a flat element. Linearly,
            // scale reaches 0.8 at the halfway point.
            vector3KeyFrameAnimation.InsertKeyFrame(0f, new Vector3(0.6f, 0.6f, 1f), linearEasingFunction);
            vector3KeyFrameAnimation.InsertKeyFrame(1f, new Vector3(1f, 1f, 1f), linearEasingFunction);
            vector3KeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            ScalarKeyFrameAnimation scalarKeyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
            // Opacity uses the eased curve rather than the linear one, so the fade-in lags the
            // spin at the start and settles at the end.
            scalarKeyFrameAnimation.InsertKeyFrame(0f, 0f, easing);
            scalarKeyFrameAnimation.InsertKeyFrame(1f, 1f, easing);
            scalarKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            scalarKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            // All three animations are started inside one batch, so Completed waits for the last
            // of them.
            CompositionScopedBatch compositionScopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("RotationAngleInDegrees", keyFrameAnimation);
            visual.StartAnimation("Scale", vector3KeyFrameAnimation);
            visual.StartAnimation("Opacity", scalarKeyFrameAnimation);
            compositionScopedBatch.Completed += delegate (object s, CompositionBatchCompletedEventArgs e)
            {
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("RotationAngleInDegrees");
                    visual.StopAnimation("Scale");
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            compositionScopedBatch.End();
            return visual;
        }
        /// <summary>
        /// Looping variant: a very long linear spin plus scale and opacity pulses that repeat
        /// forever.
        /// </summary>
        public static Visual RotateBlink2(this Visual visual, FrameworkElement MyElement, Compositor Compositor, int millsec = 800)
        {
            visual.CompositeMode = CompositionCompositeMode.SourceOver;
            Vector2 ele_size = get_ele_size(MyElement);
            visual.CenterPoint = new Vector3(ele_size.X / 2f, ele_size.Y / 2f, 0f);
            CubicBezierEasingFunction easing = Compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
            LinearEasingFunction linearEasingFunction = Compositor.CreateLinearEasingFunction();
            ScalarKeyFrameAnimation keyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
            keyFrameAnimation.InsertKeyFrame(0f, 0f, linearEasingFunction);
            // The rotation lasts millsec*1000 ms, which is 800 000 ms at the default, turning
            // 90000/800 = 112.5 degrees per second. millsec must stay at or below 2 147 483 for
            // the int product to fit.
            keyFrameAnimation.InsertKeyFrame(1f, 90000f, linearEasingFunction);
            keyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)(millsec * 1000));
            Vector3KeyFrameAnimation vector3KeyFrameAnimation = Compositor.CreateVector3KeyFrameAnimation();
            vector3KeyFrameAnimation.InsertKeyFrame(0f, new Vector3(0.8f, 0.8f, 1f), linearEasingFunction);
            vector3KeyFrameAnimation.InsertKeyFrame(0.5f, new Vector3(1f, 1f, 1f), linearEasingFunction);
            vector3KeyFrameAnimation.InsertKeyFrame(1f, new Vector3(0.8f, 0.8f, 1f), linearEasingFunction);
            // One scale cycle takes millsec*2 ms, 1600 ms by default. It goes 0.8 up to 1 at 800
            // ms and back to 0.8, then restarts.
            vector3KeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)(millsec * 2));
            vector3KeyFrameAnimation.IterationBehavior = AnimationIterationBehavior.Forever;
            ScalarKeyFrameAnimation scalarKeyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
            // Three keyframes make opacity pulse 0.6, then 1, then 0.6 within one cycle, so the
            // visual never becomes fully transparent.
            scalarKeyFrameAnimation.InsertKeyFrame(0f, 0.6f, easing);
            scalarKeyFrameAnimation.InsertKeyFrame(0.5f, 1f, easing);
            scalarKeyFrameAnimation.InsertKeyFrame(1f, 0.6f, easing);
            scalarKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)millsec);
            // This later assignment is the one in effect, so opacity shares the 1600 ms cycle of
            // the scale pulse and the two stay in step.
            scalarKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds((double)(millsec * 2));
            scalarKeyFrameAnimation.IterationBehavior = AnimationIterationBehavior.Forever;
            CompositionScopedBatch compositionScopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
            visual.StartAnimation("RotationAngleInDegrees", keyFrameAnimation);
            visual.StartAnimation("Scale", vector3KeyFrameAnimation);
            visual.StartAnimation("Opacity", scalarKeyFrameAnimation);
            compositionScopedBatch.Completed += delegate (object s, CompositionBatchCompletedEventArgs e)
            {
                if (stop_ani_after_animation_complete)
                {
                    visual.StopAnimation("RotationAngleInDegrees");
                    visual.StopAnimation("Scale");
                    visual.StopAnimation("Opacity");
                }
                if (backstate_after_animation_complete)
                {
                    BackToInitState(visual, MyElement);
                }
            };
            compositionScopedBatch.End();
            return visual;
        }
        /// <summary>
        /// Fades the element out over 500 ms from opacity 1 to 0. do_measure_ele runs before the
        /// Visual is fetched.
        /// </summary>
        public static Visual Hide_Opacity(this FrameworkElement MyElement, Action animationCompleteCallback)
        {
            do_measure_ele(MyElement);
            Visual elementVisual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = elementVisual.Compositor;
            return elementVisual.Hide_Opacity(MyElement, animationCompleteCallback, compositor, 500, 1f, 0f);
        }
        /// <summary>
        /// Fades the element in over 500 ms from opacity 0 to 1 through the Visual overload of
        /// Show_Opacity.
        /// </summary>
        public static Visual Show_Opacity(this FrameworkElement MyElement, Action animationCompleteCallback)
        {
            do_measure_ele(MyElement);
            Visual elementVisual = ElementCompositionPreview.GetElementVisual(MyElement);
            Compositor compositor = elementVisual.Compositor;
            return elementVisual.Show_Opacity(MyElement, animationCompleteCallback, compositor, 500, 0f, 1f);
        }
        // ============================================================
        // 底部平移 + 透明度动画
        // ============================================================
        public static void Hide_ToBottom_With_Opacity(this FrameworkElement fe,
                                                        double offsetDistance = 80,
                                                        int duration = 600,
                                                        Action onCompleted = null)
        {
            // A null element returns at once without invoking onCompleted.
            if (fe == null) return;

            try
            {
                // All progress is logged under the "AnimationTest1" tag; the debug timer uses
                // "AnimationTest1_Debug".
                System.Loger.info("AnimationTest1", $"开始动画 - 元素: {fe.GetType().Name}, 偏移: {offsetDistance}, 时长: {duration}");

                // 确保元素有效
                fe.Visibility = Visibility.Visible;

                // ElementCompositionPreview exposes the Composition visual behind the XAML
                // element, and its Compositor creates the animations.
                Visual visual = ElementCompositionPreview.GetElementVisual(fe);
                Compositor compositor = visual.Compositor;

                // 记录初始状态
                System.Loger.info("AnimationTest1", $"初始 Visual.Opacity: {visual.Opacity}, Visual.Offset: {visual.Offset}");

                // 设置Visual属性
                visual.CompositeMode = CompositionCompositeMode.SourceOver;
                // Opacity is forced to 1 before animating, so the fade always starts from fully
                // opaque, matching keyframe 0 of the opacity animation.
                visual.Opacity = 1f;


                // 创建动画
                visual.StopAnimation("Offset.Y");
                visual.StopAnimation("Opacity");

                // The batch is created before either StartAnimation call so both animations are
                // tracked, and it is ended after them.
                CompositionScopedBatch batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);


                // 移动动画
                var offsetAnimation = compositor.CreateScalarKeyFrameAnimation();
                offsetAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                var easing = compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
                offsetAnimation.InsertKeyFrame(0f, 0f, easing);
                // Positive Y points down in Composition, so the element slides offsetDistance
                // pixels downward. With the defaults that is 80 px over 600 ms.
                offsetAnimation.InsertKeyFrame(1f, (float)offsetDistance, easing);//向下移动offsetDistance

                // 透明度动画
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                var easing2 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
                // The fade runs on the same duration and easing as the slide, so the element is
                // fully transparent exactly when it reaches the bottom.
                opacityAnimation.InsertKeyFrame(0f, 1f, easing2);//1f
                opacityAnimation.InsertKeyFrame(1f, 0f, easing2);//1f——0f

                System.Loger.info("AnimationTest1", "准备启动动画...");

                // 启动动画
                visual.StartAnimation("Offset.Y", offsetAnimation);
                visual.StartAnimation("Opacity", opacityAnimation);

                System.Loger.info("AnimationTest1", "动画已启动");


                // 动画完成回调
                batch.Completed += (sender, args) =>
                {
                    System.Loger.info("AnimationTest1", "动画完成回调触发");

                    // The cleanup is queued on the element's dispatcher and not awaited, so
                    // onCompleted runs some time after the batch completes, on the UI thread.
                    fe.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        System.Loger.info("AnimationTest1", $"动画完成 - 最终 Visual.Opacity: {visual.Opacity}");

                        visual.StopAnimation("Offset.Y");
                        visual.StopAnimation("Opacity");


                        // The element is collapsed first and the visual is then reset to offset
                        // (0,0,0) and opacity 1. A later show or layout therefore starts from the
                        // resting state, not from the faded, shifted one. This also clears any X
                        // or Z offset.
                        fe.Visibility = Visibility.Collapsed;
                        visual.Offset = new Vector3(0, 0, 0);
                        visual.Opacity = 1f;


                        System.Loger.info("AnimationTest1", "属性已重置");

                        // onCompleted runs only after the reset, so a caller may show the element
                        // again straight away.
                        onCompleted?.Invoke();
                    });
                };

                // 结束批次
                batch.End();

                // 调试定时器
                var debugTimer = new DispatcherTimer();
                // Logs sampled values every 200 ms. With the default 600 ms duration it logs about
                // three times, then stops itself on the first tick past 600 ms.
                debugTimer.Interval = TimeSpan.FromMilliseconds(200);
                var startTime = DateTime.Now;

                debugTimer.Tick += (s, args) =>
                {
                    var elapsed = (DateTime.Now - startTime).TotalMilliseconds;
                    // Elapsed time is measured with wall-clock DateTime.Now from when the timer is
                    // created, not from the compositor's clock.
                    if (elapsed <= duration)
                    {
                        System.Loger.info("AnimationTest1_Debug",
                            $"时间: {elapsed:F0}ms, Visual.Opacity: {visual.Opacity}, Visual.Offset.Y: {visual.Offset.Y}");
                    }
                    else
                    {
                        debugTimer.Stop();
                    }
                };
                debugTimer.Start();
            }
            catch (Exception ex)
            {
                // On any exception the element is collapsed at once and onCompleted still runs, so
                // callers waiting on it are not left hanging.
                System.Loger.error("AnimationTest1 动画执行失败：" + ex.Message);
                fe.Visibility = Visibility.Collapsed; // 降级显示
                onCompleted?.Invoke();
            }
        }

        // ============================================================
        // 从底部上移 + 透明度动画（出现动画）
        // ============================================================
        public static void Show_FromBottom_With_Opacity(this FrameworkElement fe,
                                                 double offsetDistance = 80,
                                                 int duration = 600,
                                                 Action onCompleted = null)
        {
            // A null element returns at once without invoking onCompleted.
            if (fe == null) return;

            try
            {
                // 确保元素可见
                fe.Visibility = Visibility.Visible;

                Visual visual = ElementCompositionPreview.GetElementVisual(fe);
                Compositor compositor = visual.Compositor;

                // 记录初始状态
                System.Loger.info("AnimationTest2", $"初始 Visual.Opacity: {visual.Opacity}, Visual.Offset: {visual.Offset}");

                // 设置Visual属性
                visual.CompositeMode = CompositionCompositeMode.SourceOver;

                // 设置初始状态：位置在下方，透明度为0
                visual.Offset = new Vector3(0, (float)offsetDistance, 0); // 设置初始位置
                // The visual is placed offsetDistance below its resting place and made transparent
                // before the animations start. These values match keyframe 0, so nothing flashes
                // at full opacity in the first frame.
                visual.Opacity = 0f;                                     // 设置初始透明度 

                // 停止之前的动画
                visual.StopAnimation("Offset.Y");
                visual.StopAnimation("Opacity");

                CompositionScopedBatch batch = compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // 移动动画（从下方移动到原位）
                var offsetAnimation = compositor.CreateScalarKeyFrameAnimation();
                offsetAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                var easing = compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
                // The slide runs the reverse of the hide: with the defaults it goes from 80 px
                // below up to 0 over 600 ms, on the same ease-in-out curve.
                offsetAnimation.InsertKeyFrame(0f, (float)offsetDistance, easing); // 从下方初始位置开始
                offsetAnimation.InsertKeyFrame(1f, 0f, easing);                    // 移动到原始位置

                // 透明度动画（从透明到不透明）
                var opacityAnimation = compositor.CreateScalarKeyFrameAnimation();
                opacityAnimation.Duration = TimeSpan.FromMilliseconds(duration);
                var easing2 = compositor.CreateCubicBezierEasingFunction(new Vector2(0.4f, 0f), new Vector2(0.6f, 1f));
                opacityAnimation.InsertKeyFrame(0f, 0f, easing2); // 从透明开始
                opacityAnimation.InsertKeyFrame(1f, 1f, easing2); // 到完全不透明

                System.Loger.info("AnimationTest2", "准备启动出现动画...");

                // 启动动画
                visual.StartAnimation("Offset.Y", offsetAnimation);
                visual.StartAnimation("Opacity", opacityAnimation);

                System.Loger.info("AnimationTest2", "出现动画已启动");

                // 动画完成回调
                batch.Completed += (sender, args) =>
                {
                    System.Loger.info("AnimationTest2", "出现动画完成");

                    // As with the hide, cleanup is queued on the element's dispatcher and
                    // onCompleted runs after it.
                    fe.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () =>
                    {
                        System.Loger.info("AnimationTest2", $"动画完成 - 最终 Visual.Opacity: {visual.Opacity}, Visual.Offset.Y: {visual.Offset.Y}");

                        visual.StopAnimation("Offset.Y");
                        visual.StopAnimation("Opacity");

                        // 确保最终状态为可见且在原位
                        visual.Offset = new Vector3(0, 0, 0);
                        // The final values are written explicitly after stopping the animations,
                        // so the element ends at offset 0, opacity 1 and Visible.
                        visual.Opacity = 1f;
                        fe.Visibility = Visibility.Visible;

                        System.Loger.info("AnimationTest2", "出现动画属性已确认");

                        onCompleted?.Invoke();
                    });
                };

                // 结束批次
                batch.End();

                // 调试定时器
                var debugTimer = new DispatcherTimer();
                debugTimer.Interval = TimeSpan.FromMilliseconds(200);
                var startTime = DateTime.Now;

                debugTimer.Tick += (s, args) =>
                {
                    var elapsed = (DateTime.Now - startTime).TotalMilliseconds;
                    if (elapsed <= duration)
                    {
                        // Uses the "AnimationTest2_Debug" tag so these samples can be told apart
                        // from the hide animation's log.
                        System.Loger.info("AnimationTest2_Debug",
                            $"时间: {elapsed:F0}ms, Visual.Opacity: {visual.Opacity}, Visual.Offset.Y: {visual.Offset.Y}");
                    }
                    else
                    {
                        debugTimer.Stop();
                    }
                };
                debugTimer.Start();
            }
            catch (Exception ex)
            {
                System.Loger.error("AnimationTest2 动画执行失败：" + ex.Message);
                fe.Visibility = Visibility.Visible; // 降级显示
                // The fallback leaves the element fully shown at its resting position before
                // onCompleted runs, the same end state as a successful show.
                var visual = ElementCompositionPreview.GetElementVisual(fe);
                visual.Offset = new Vector3(0, 0, 0);
                visual.Opacity = 1f;
                onCompleted?.Invoke();
            }
        }
    }
}
