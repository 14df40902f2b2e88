/*
 * Builds transitions that swap one XAML element for another by driving the Composition visual
 * behind each element; a few effects also use XAML storyboards and plane projections. Most effects
 * follow the same setup. They lay out both elements if they have no width yet. They call
 * StopAnimationAllExt on each visual, which stops earlier animations, resets offset, opacity,
 * scale and rotation, and removes any child visual. Then get_cache_offset supplies a starting
 * offset. The mask-based wipes draw the incoming element through a CompositionVisualSurface into a
 * SpriteVisual, attach that sprite as the child visual of the outgoing element, and animate
 * gradient stop offsets to reveal it. Three static dictionaries carry state between calls:
 * storyboards and projections registered by the 3D flips, so a later call can stop and reset them,
 * and offsets recorded per key by get_cache_offset.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Size = Windows.Foundation.Size;

namespace PhotoApp.Tool
{
	/// <summary>
	/// Static class whose methods double as extension methods on Visual; the three dictionaries
	/// below are its only state and are shared by every transition it runs, whatever element pair
	/// is involved.
	/// </summary>
	public static class EPhoAnimation
    {
        /// <summary>
        /// Maps a composition visual to the XAML Storyboard a 3D flip started for it. Both flipped
        /// visuals get the same storyboard, and StopAnimationAllExt stops it and removes only the
        /// key it was called with.
        /// </summary>
        static Dictionary<Visual, Storyboard> visual_story_dict_cache = new Dictionary<Visual, Storyboard>();
        /// <summary>
        /// Maps a visual to a PlaneProjection whose RotationX/Y/Z StopAnimationAllExt sets back to
        /// zero before removing the entry; only the two ChangeNext_3DFlip_Common methods add
        /// entries.
        /// </summary>
        static Dictionary<Visual, PlaneProjection> visual_rotation_dict_cache = new Dictionary<Visual, PlaneProjection>();
        /// <summary>
        /// Starting state per string key, written once by get_cache_offset the first time it sees a
        /// non-zero Offset for that key. Nothing in this class removes entries, so the first
        /// recorded offset stays the reference for every later call with that key.
        /// </summary>
        static Dictionary<string, CacheInitInfoBeforeAni> ele_offset_init_dict = new Dictionary<string, CacheInitInfoBeforeAni>();

        //对FrameworkElement进行测量
        static void do_measure_ele(this FrameworkElement MyElement)
        {
            // A null element is ignored, so the method returns without measuring.
            if (MyElement == null) return;
            // Runs a manual layout pass only when Width is unset (NaN) or 0; an element with an
            // explicit non-zero Width is left alone. Callers read ActualWidth and ActualHeight
            // right after this to size sprites and travel distances, and an element that has never
            // been laid out reports 0 for both.
            if (double.IsNaN(MyElement.Width) || MyElement.Width == 0)
            {
                // Measuring against infinity lets the element report its natural content size in
                // DesiredSize, unconstrained by any parent.
                MyElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                // Arranging at the desired size is what fills ActualWidth and ActualHeight;
                // callers use only that size, not the position.
                MyElement.Arrange(new Windows.Foundation.Rect(0, 0, MyElement.DesiredSize.Width, MyElement.DesiredSize.Height));
            }
        }

        #region 切换
        //切换动画 从左右到中间，像两对扇门一样
        public static void ChangeNext_Split_Fly_To_SideLR(Compositor Compositor , FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Cuts a picture into 7 horizontal strips that spin about the vertical axis and fly
            // off alternately right and left, bottom strips first. After the parameter swap below,
            // the strips are copies of the element passed in as eleHide, hosted as the child
            // visual of the element passed in as eleShow. Any exception in setup or in the
            // animation calls is caught and discarded, leaving whatever was already applied.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);

                //和页面切换的方向相反
                var t_ele = eleHide;
                // From here on eleHide names the element passed in as eleShow and vice versa.
                // Every later use follows the swapped names, including the z-order and which
                // visual is copied into the strips.
                eleHide = eleShow;
                eleShow = t_ele;
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);

                // Both visuals are reset before anything is read or set, so an effect still
                // running from an earlier transition cannot leave an offset, scale or child visual
                // behind.
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                // With the swap, the element passed in as eleShow gets z-index 2 and hosts the
                // strips, above the element passed in as eleHide at 1.
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);


                // Number of strips. Each strip is a full-size sprite masked down to a band 1/7 of
                // the height, so changing this count changes both the band height and the delay
                // pattern further down.
                int yStrip = 7;
                float stripHeight = (float)eleHide.ActualHeight / yStrip;
                // One container holds all strip sprites and replaces any existing child visual of
                // the host element; a later StopAnimationAllExt on the host sets the child visual
                // to null, which drops the strips.
                ContainerVisual containerVisual = Compositor.CreateContainerVisual();
                ElementCompositionPreview.SetElementChildVisual(eleHide, containerVisual);

                for (int i = 0; i < yStrip; i++)
                {
                    CompositionLinearGradientBrush opacityBrushStripe = Compositor.CreateLinearGradientBrush();

                    //以0 水平中点为锚
                    opacityBrushStripe.StartPoint = new System.Numerics.Vector2(0 - 0f, 0);
                    // Start (0,0) and end (0,1) make the gradient run top to bottom in relative
                    // units, so the stop offsets below are fractions of the element height.
                    opacityBrushStripe.EndPoint = new System.Numerics.Vector2(0 - 0f, 1);

                    CompositionColorGradientStopCollection opacityStopsStripe = opacityBrushStripe.ColorStops;
                    // Band limits for strip i. With 7 strips, i = 2 gives a = 2/7 ≈ 0.286 and b =
                    // 3/7 ≈ 0.429.
                    float a = (float) i * (float) ( 1.0f / yStrip );
                    float b = ( i + 1 ) * ( 1.0f / yStrip );
                    // Two stops share each edge offset, so alpha jumps from transparent to opaque
                    // at a and back at b with no ramp; only that band of the copied picture passes
                    // through the mask.
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(a + 0, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(a + 0f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(b - 0f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(b + 0, Colors.Transparent));

                    SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();
                    
                    // Every sprite is as large as the host element; the mask, not the sprite size,
                    // decides which band shows.
                    spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                    // sVisual is the visual of the swapped eleShow, that is, of the element passed
                    // in as eleHide, so each strip renders that element's picture.
                    visualSurface.SourceVisual = sVisual;
                    visualSurface.SourceSize = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                    // SourceSize and the sprite both take the host's ActualWidth and ActualHeight,
                    // so Fill maps the captured surface onto the sprite one to one.
                    surfaceBrush.Stretch = CompositionStretch.Fill;


                    // The mask brush multiplies the copied picture by the alpha of the stripe
                    // gradient, leaving one visible band per sprite.
                    CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                    maskBrush.Source = surfaceBrush;
                    maskBrush.Mask = opacityBrushStripe;

                    spriteVisual.Brush = maskBrush;
                    // InsertAtTop stacks each new strip above the ones before it, so lower strips
                    // draw over upper ones where they cross while flying.
                    containerVisual.Children.InsertAtTop(spriteVisual);


                    // Control points (0,0) and (0.9,1) make the motion slow down into its end; one
                    // easing is shared by the move and the spin.
                    var easing = Compositor.CreateCubicBezierEasingFunction(
                      new System.Numerics.Vector2(0.0f, 0.0f),
                      new System.Numerics.Vector2(0.9f, 1.0f));

                    // Each strip moves from its own zero offset inside the container.
                    Vector3KeyFrameAnimation offsetKeyFrameAnimation = Compositor.CreateVector3KeyFrameAnimation();
                    //import 动画会继承原始visual.Offset,且踢掉Translation（如果有）
                    offsetKeyFrameAnimation.InsertKeyFrame(0.0f, new System.Numerics.Vector3(0f, 0f, 0f), easing);
                    // Even strips end one host width to the right and odd strips one width to the
                    // left, so neighbouring bands part in opposite directions. With an 800-wide
                    // host, strip 0 ends at (800,0,0) and strip 1 at (-800,0,0).
                    if (i%2==0)
                        offsetKeyFrameAnimation.InsertKeyFrame(1.0f, new System.Numerics.Vector3((float)eleHide.ActualWidth, 0f, 0f), easing);
                    else
                        offsetKeyFrameAnimation.InsertKeyFrame(1.0f, new System.Numerics.Vector3(-(float)eleHide.ActualWidth, 0f, 0f), easing);
                    offsetKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds(1000);
                    // Integer division pairs the strips. yStrip / 2 is 3, so strips 0 and 1 wait
                    // 450 ms, strips 2 and 3 wait 300 ms, strips 4 and 5 wait 150 ms, and strip 6
                    // starts at once. The bottom strip leaves first, the top pair last, and the
                    // whole effect ends after 1450 ms.
                    offsetKeyFrameAnimation.DelayTime = TimeSpan.FromMilliseconds((yStrip / 2 - i / 2) * 150);

                    // A full 0 to 360 degree turn with the same duration and delay as the move, so
                    // each strip faces front again when it arrives at its end offset.
                    ScalarKeyFrameAnimation rotateKeyFrameAnimation = Compositor.CreateScalarKeyFrameAnimation();
                    rotateKeyFrameAnimation.InsertKeyFrame(0.0f, 0f, easing);
                    rotateKeyFrameAnimation.InsertKeyFrame(1.0f, 360f, easing);
                    rotateKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds(1000);
                    rotateKeyFrameAnimation.DelayTime = TimeSpan.FromMilliseconds((yStrip / 2 - i / 2) * 150);

                    // Spins about the vertical axis through the host's centre. Because every
                    // sprite spans the whole host, all strips share this pivot rather than turning
                    // about their own band.
                    spriteVisual.RotationAxis = new System.Numerics.Vector3(0f, 1f, 0f);
                    spriteVisual.CenterPoint = new System.Numerics.Vector3((float)eleHide.ActualWidth / 2f, (float)eleHide.ActualHeight / 2f, 0);
                    // The batch has no Completed handler, so nothing runs when a strip finishes;
                    // the strips stay attached until StopAnimationAllExt clears the host's child
                    // visual.
                    var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                    spriteVisual.StartAnimation("Offset", offsetKeyFrameAnimation);
                    spriteVisual.StartAnimation("RotationAngleInDegrees", rotateKeyFrameAnimation);

                    scopedBatch.End();
                }
            }
            catch (Exception ex)
            {
            }
        }


        //切换动画 从左右到中间，像两对扇门一样
        public static void Show_Split_Fly_To_SideLR2(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Same seven-strip split as ChangeNext_Split_Fly_To_SideLR, including the parameter
            // swap, the strip masks and the staggered delays, except that the strips only slide
            // apart without spinning. Exceptions are caught and discarded here as well.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);

                //和页面切换的方向相反
                var t_ele = eleHide;
                eleHide = eleShow;
                eleShow = t_ele;
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);

                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);


                int yStrip = 7;
                float stripHeight = (float)eleHide.ActualHeight / yStrip;
                ContainerVisual containerVisual = Compositor.CreateContainerVisual();
                // Replaces any child visual on the host, so strips from an earlier split on the
                // same element are dropped before new ones are added.
                ElementCompositionPreview.SetElementChildVisual(eleHide, containerVisual);

                for (int i = 0; i < yStrip; i++)
                {
                    CompositionLinearGradientBrush opacityBrushStripe = Compositor.CreateLinearGradientBrush();

                    //以0 水平中点为锚
                    opacityBrushStripe.StartPoint = new System.Numerics.Vector2(0 - 0f, 0);
                    opacityBrushStripe.EndPoint = new System.Numerics.Vector2(0 - 0f, 1);

                    CompositionColorGradientStopCollection opacityStopsStripe = opacityBrushStripe.ColorStops;
                    float a = (float)i * (float)(1.0f / yStrip);
                    float b = (i + 1) * (1.0f / yStrip);
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(a + 0, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(a + 0f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(b - 0f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(b + 0, Colors.Transparent));

                    SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                    spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                    visualSurface.SourceVisual = sVisual;
                    visualSurface.SourceSize = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                    surfaceBrush.Stretch = CompositionStretch.Fill;


                    CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                    maskBrush.Source = surfaceBrush;
                    maskBrush.Mask = opacityBrushStripe;

                    spriteVisual.Brush = maskBrush;
                    containerVisual.Children.InsertAtTop(spriteVisual);


                    var easing = Compositor.CreateCubicBezierEasingFunction(
                      new System.Numerics.Vector2(0.0f, 0.0f),
                      new System.Numerics.Vector2(0.9f, 1.0f));

                    Vector3KeyFrameAnimation offsetKeyFrameAnimation = Compositor.CreateVector3KeyFrameAnimation();
                    //import 动画会继承原始visual.Offset,且踢掉Translation（如果有）
                    offsetKeyFrameAnimation.InsertKeyFrame(0.0f, new System.Numerics.Vector3(0f, 0f, 0f), easing);

                    // Alternating directions as in the spinning version: even strips move right by
                    // the host width, odd strips move left.
                    if (i % 2 == 0)
                        offsetKeyFrameAnimation.InsertKeyFrame(1.0f, new System.Numerics.Vector3((float)eleHide.ActualWidth, 0f, 0f), easing);
                    else
                        offsetKeyFrameAnimation.InsertKeyFrame(1.0f, new System.Numerics.Vector3(-(float)eleHide.ActualWidth, 0f, 0f), easing);

                    offsetKeyFrameAnimation.Duration = TimeSpan.FromMilliseconds(1000);
                    // Same pairing as the spinning version: 450, 450, 300, 300, 150, 150 and 0 ms
                    // for strips 0 to 6.
                    offsetKeyFrameAnimation.DelayTime = TimeSpan.FromMilliseconds((yStrip / 2 - i / 2) * 150);

                    var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                    spriteVisual.StartAnimation("Offset", offsetKeyFrameAnimation);

                    scopedBatch.End();
                }
            }
            catch (Exception ex)
            {
            }
        }



        //切换动画 3d 翻转
        public static void ChangeNext_3DFlip(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Fixed one-second flip; ChangeNext_3DFlip_Common does the work.
            ChangeNext_3DFlip_Common(Compositor, eleHide, eleShow, 1000, setZIdx);
        }
        /// <summary>
        /// Turns the outgoing element to its back while the incoming one turns from its back to the
        /// front. A XAML Storyboard drives each element's PlaneProjection and Opacity, and a
        /// Composition scale dip runs on both visuals. millsecDur sets the length of the rotation
        /// and the fades; the scale dip runs 1.5 times as long.
        /// </summary>
        public static void ChangeNext_3DFlip_Common(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, int millsecDur = 1000, bool setZIdx = true)
        {
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);

                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                // StopAnimationAllExt also stops any storyboard left by an earlier flip and sets
                // each element's Projection to null, so both null checks below create fresh
                // projections every time.
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);

                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);



                // Sizes are read after do_measure_ele and set the scale pivot at each element's
                // centre.
                var hSize = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                var sSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);

                PlaneProjection hProjection = null;
                if (eleHide.Projection == null)
                {
                    eleHide.Projection = new PlaneProjection { CenterOfRotationY = hSize.X / 2, };
                }
                if (eleShow.Projection == null)
                    eleShow.Projection = new PlaneProjection { CenterOfRotationY = sSize.X / 2 };

                hProjection = eleHide.Projection as PlaneProjection;
                var sProjection = eleShow.Projection as PlaneProjection;
                // Registers a projection under both visuals so StopAnimationAllExt on either one
                // zeroes its rotation; both entries point at the outgoing element's projection.
                visual_rotation_dict_cache[hVisual] = hProjection;
                visual_rotation_dict_cache[sVisual] = hProjection;

                //scale 与projection rotateY 组合，实现3d 旋转时，切换的元素都会有scale，结合offset，
                //会使得旋转过程中，元素变長变短，达到仿3D的效果
                //造成 scale为伪动画，transform 都为 1,但相对位置offset ,opacity ,rotate 发生了变化
                hVisual.CenterPoint = new System.Numerics.Vector3(hSize.X / 2, hSize.Y / 2, 0);

                // Composition scale is applied about CenterPoint, so centring it makes the 0.9 dip
                // shrink each element toward its middle rather than its top-left corner.
                sVisual.CenterPoint = new System.Numerics.Vector3(sSize.X / 2, sSize.Y / 2, 0);

                // The incoming projection starts at 180 degrees, the same as doubleAnimation2's
                // From, so the element begins turned away.
                sProjection.RotationY = 180;

                // Starts hidden; doubleAnimation4 fades it in.
                eleShow.Opacity = 0;


                // EaseIn on all four storyboard animations: the rotations and fades start slowly
                // and are fastest at the end.
                CubicEase easing = new CubicEase { EasingMode = EasingMode.EaseIn };
                // The outgoing projection turns 0 to 180 and the incoming one 180 to 360 with the
                // same timing and easing, so the two stay exactly half a turn apart throughout.
                DoubleAnimation doubleAnimation1 = new DoubleAnimation
                {
                    From = 0,
                    To = 180,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };
                DoubleAnimation doubleAnimation2 = new DoubleAnimation
                {
                    From = 180,
                    To = 360,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };

                // The outgoing element fades 1 to 0 while the incoming one fades 0 to 1 over the
                // same time, a cross-fade alongside the rotation.
                DoubleAnimation doubleAnimation3 = new DoubleAnimation
                {
                    From = 1.0d,
                    To = 0d,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };
                DoubleAnimation doubleAnimation4 = new DoubleAnimation
                {
                    From = 0,
                    To = 1.0d,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };

                // All four animations share one Storyboard, so a single Begin starts them together
                // and a single Stop from StopAnimationAllExt ends them all.
                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation1);
                storyboard.Children.Add(doubleAnimation2);
                storyboard.Children.Add(doubleAnimation3);
                storyboard.Children.Add(doubleAnimation4);


                Storyboard.SetTarget(doubleAnimation1, hProjection);
                Storyboard.SetTargetProperty(doubleAnimation1, nameof(PlaneProjection.RotationY));    //可以实现两个方向，RotationX 和RotationY 创建并行动画完成。

                Storyboard.SetTarget(doubleAnimation2, sProjection);
                Storyboard.SetTargetProperty(doubleAnimation2, nameof(PlaneProjection.RotationY));


                // Opacity is animated on the XAML element, not on the composition visual, so
                // StopAnimationAllExt's reset of the visual's Opacity does not touch these values.
                Storyboard.SetTarget(doubleAnimation3, eleHide);
                Storyboard.SetTargetProperty(doubleAnimation3, "Opacity");

                Storyboard.SetTarget(doubleAnimation4, eleShow);
                Storyboard.SetTargetProperty(doubleAnimation4, "Opacity");

                // One scalar animation is started on Scale.X and Scale.Y of both visuals: 1 at the
                // start, 0.9 halfway, 1 again at the end. With millsecDur = 1000 it lasts 1500 ms
                // and reaches 0.9 at 750 ms, while the storyboard has already finished at 1000 ms.
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();

                keyFrameanimation.InsertKeyFrame(0.0f, 1.0f);
                keyFrameanimation.InsertKeyFrame(0.5f, 0.9f);
                keyFrameanimation.InsertKeyFrame(1.0f, 1.0f);
                // The cast truncates: millsecDur 333 gives 499.5, which becomes 499 ms.
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds((int)(millsecDur*1.5) );
                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                storyboard.Begin();
                // Cached under both visuals so a later transition on either element can stop it.
                visual_story_dict_cache[hVisual] = storyboard;
                visual_story_dict_cache[sVisual] = storyboard;

                // A composition animation on a subchannel such as Scale.X drives only that
                // component; the same animation object is reused for all four starts.
                hVisual.StartAnimation("Scale.X", keyFrameanimation);
                hVisual.StartAnimation("Scale.Y", keyFrameanimation);
                sVisual.StartAnimation("Scale.X", keyFrameanimation);
                sVisual.StartAnimation("Scale.Y", keyFrameanimation);

                // The Completed handler is empty, so nothing is restored when the animations end;
                // the elements keep their final projection angles and opacities until the next
                // StopAnimationAllExt.
                scopedBatch.Completed += (s, e) =>
                 {
                 };
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }



        //切换动画 3d 翻转 方向（纵向）
        public static void ChangeNext_3DFlip_Common_Back(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, int millsecDur = 1000, bool setZIdx = true)
        {
            // Reverse-direction flip with the same structure as ChangeNext_3DFlip_Common. The
            // outgoing projection turns 0 to -180 and the incoming one from 180 back to 0, with
            // the same fades and storyboard caching, while its scale animation holds at 1 for its
            // whole run. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);

                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                }
                // The outgoing element is raised to z-index 2 even when setZIdx is false; only the
                // incoming element's z-index depends on the flag.
                Canvas.SetZIndex(eleHide, 2);
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);


                var hSize = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                var sSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);

                PlaneProjection hProjection = null;
                if (eleHide.Projection == null)
                {
                    eleHide.Projection = new PlaneProjection { CenterOfRotationY = hSize.X / 2, };
                }
                if (eleShow.Projection == null)
                    eleShow.Projection = new PlaneProjection { CenterOfRotationY = sSize.X / 2 };

                hProjection = eleHide.Projection as PlaneProjection;
                var sProjection = eleShow.Projection as PlaneProjection;
                visual_rotation_dict_cache[hVisual] = hProjection;
                visual_rotation_dict_cache[sVisual] = hProjection;

                //scale 与projection rotateY 组合，实现3d 旋转时，切换的元素都会有scale，结合offset，
                //会使得旋转过程中，元素变長变短，达到仿3D的效果
                //造成 scale为伪动画，transform 都为 1，但相对位置offset ,opacity ,rotate 发生了变化
                hVisual.CenterPoint = new System.Numerics.Vector3(hSize.X / 2, hSize.Y / 2, 0);

                sVisual.CenterPoint = new System.Numerics.Vector3(sSize.X / 2, sSize.Y / 2, 0);

                // The incoming projection is set to 0 here, while doubleAnimation2 starts from
                // 180; once the storyboard begins, the animation's From value is what shows.
                sProjection.RotationY = 0;

                // eleShow.Opacity is set to 0, and doubleAnimation4 fades it in from 0 to 1 once
                // the storyboard begins.
                eleShow.Opacity = 0;


                CubicEase easing = new CubicEase { EasingMode = EasingMode.EaseIn };
                // A negative target turns the outgoing element the opposite way from the forward
                // flip.
                DoubleAnimation doubleAnimation1 = new DoubleAnimation
                {
                    From = 0,
                    To = -180,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };
                DoubleAnimation doubleAnimation2 = new DoubleAnimation
                {
                    From = 180,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };

                DoubleAnimation doubleAnimation3 = new DoubleAnimation
                {
                    From = 1.0d,
                    To = 0d,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };
                DoubleAnimation doubleAnimation4 = new DoubleAnimation
                {
                    From = 0,
                    To = 1.0d,
                    Duration = new Duration(TimeSpan.FromMilliseconds(millsecDur)),
                    EasingFunction = easing
                };

                Storyboard storyboard = new Storyboard();
                storyboard.Children.Add(doubleAnimation1);
                storyboard.Children.Add(doubleAnimation2);
                storyboard.Children.Add(doubleAnimation3);
                storyboard.Children.Add(doubleAnimation4);


                Storyboard.SetTarget(doubleAnimation1, hProjection);
                Storyboard.SetTargetProperty(doubleAnimation1, nameof(PlaneProjection.RotationY));    //可以实现两个方向，RotationX 和RotationY 创建并行动画完成。

                Storyboard.SetTarget(doubleAnimation2, sProjection);
                Storyboard.SetTargetProperty(doubleAnimation2, nameof(PlaneProjection.RotationY));


                Storyboard.SetTarget(doubleAnimation3, eleHide);
                Storyboard.SetTargetProperty(doubleAnimation3, "Opacity");

                Storyboard.SetTarget(doubleAnimation4, eleShow);
                Storyboard.SetTargetProperty(doubleAnimation4, "Opacity");

                // Keyframes 1 and 1 keep Scale at 1 for 1.5 × millsecDur. Starting the animation
                // still takes over Scale.X and Scale.Y on both visuals for that time.
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();

                keyFrameanimation.InsertKeyFrame(0.0f, 1.0f);
                keyFrameanimation.InsertKeyFrame(1.0f, 1.0f);
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds((int)(millsecDur * 1.5));
                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // As in the forward flip, one storyboard runs all four animations and is cached
                // under both visuals for StopAnimationAllExt.
                storyboard.Begin();
                visual_story_dict_cache[hVisual] = storyboard;
                visual_story_dict_cache[sVisual] = storyboard;

                
                hVisual.StartAnimation("Scale.X", keyFrameanimation);
                hVisual.StartAnimation("Scale.Y", keyFrameanimation);
                sVisual.StartAnimation("Scale.X", keyFrameanimation);
                sVisual.StartAnimation("Scale.Y", keyFrameanimation);

                scopedBatch.Completed += (s, e) =>
                {
                };
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }


        //切换动画 3d 翻转
        public static void Show_3DFlip2(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Flip done only with composition properties. Both visuals spin about a centre taken
            // from the outgoing element over 1000 ms, the outgoing one from 0 to 180 degrees and
            // the incoming one from 180 to 360. The opacities are timed so the outgoing picture is
            // gone by the halfway point and the incoming one appears only after it. Exceptions are
            // caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                //set center
                var centerPoint = new System.Numerics.Vector3((float)eleHide.ActualWidth / 2f, (float)eleHide.ActualHeight / 2f, 0f);
                // One pivot for both visuals, computed from the outgoing element's size; an
                // incoming element of a different size turns about a point that is not its own
                // centre.
                hVisual.CenterPoint = centerPoint;
                sVisual.CenterPoint = centerPoint;

                // Only the incoming visual's rotation axis is set to the vertical axis here.
                sVisual.RotationAxis = new System.Numerics.Vector3(0, 1, 0);
                // These starting values match the start of the incoming animations below, so
                // nothing jumps when they start.
                sVisual.RotationAngleInDegrees = 180;
                sVisual.Opacity = 0;


                // Outgoing angle keyframes: 0, then 90 at 500 ms, then 180 at 1000 ms, a steady
                // half turn.
                var angleAni = Compositor.CreateScalarKeyFrameAnimation();

                angleAni.InsertKeyFrame(0.0f, 0f);
                angleAni.InsertKeyFrame(0.5f, 90);
                angleAni.InsertKeyFrame(1.0f, 180);
                angleAni.Duration = TimeSpan.FromMilliseconds(1000);

                // Outgoing opacity falls from 1 to 0 during the first 500 ms and then stays at 0.
                var opacityAni = Compositor.CreateScalarKeyFrameAnimation();
                opacityAni.InsertKeyFrame(0.0f, 1f);
                opacityAni.InsertKeyFrame(0.5f, 0.0f);
                opacityAni.InsertKeyFrame(0.5f, 0.0f);
                opacityAni.InsertKeyFrame(1.0f, 0f);
                opacityAni.Duration = TimeSpan.FromMilliseconds(1000);

                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Incoming angles run 180, 270, 360, so at 500 ms it is edge-on at 270 degrees,
                // just as its fade-in starts.
                var sAngleAni = Compositor.CreateScalarKeyFrameAnimation();
                sAngleAni.InsertKeyFrame(0.0f, 180f);
                sAngleAni.InsertKeyFrame(0.5f, 270);
                sAngleAni.InsertKeyFrame(1.0f, 360);
                sAngleAni.Duration = TimeSpan.FromMilliseconds(1000);

                // Incoming opacity holds at 0 for the first half, then rises to 1 by 1000 ms.
                // Together with opacityAni, neither picture is visible at the 500 ms mark.
                var sOpacityAni = Compositor.CreateScalarKeyFrameAnimation();
                sOpacityAni.InsertKeyFrame(0.0f, 0f);
                sOpacityAni.InsertKeyFrame(0.5f, 0.0f);
                sOpacityAni.InsertKeyFrame(1.0f, 1f);
                sOpacityAni.Duration = TimeSpan.FromMilliseconds(1000);

                hVisual.StartAnimation("RotationAngleInDegrees", angleAni);
                hVisual.StartAnimation("Opacity", opacityAni);

                sVisual.StartAnimation("RotationAngleInDegrees", sAngleAni);
                sVisual.StartAnimation("Opacity", sOpacityAni);

                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 从右到左，就像老式字幕机投影屏上移动切换一样
        public static void ChangeNext_SlideNew_From_Right(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The incoming element enters from the right over 1000 ms;
            // ChangeNext_SlideNewFrom_Common matches the direction string exactly.
            ChangeNext_SlideNewFrom_Common(Compositor, eleHide, eleShow, "right",1000, setZIdx);
        }
        public static void ChangeNext_SlideNew_From_Top(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The incoming element enters from the top, pushing the outgoing one down.
            ChangeNext_SlideNewFrom_Common(Compositor, eleHide, eleShow, "top",1000, setZIdx);
        }
        public static void ChangeNext_SlideNew_From_Bottom(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The incoming element enters from the bottom, pushing the outgoing one up.
            ChangeNext_SlideNewFrom_Common(Compositor, eleHide, eleShow, "bottom",1000, setZIdx);
        }
        public static void ChangeNext_SlideNew_From_Left(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The incoming element enters from the left, pushing the outgoing one right.
            ChangeNext_SlideNewFrom_Common(Compositor, eleHide, eleShow, "left", 1000, setZIdx);
        }

        /// <summary>
        /// Pushes the outgoing element off one side while the incoming element slides in from the
        /// opposite side into its place. Each moves by its own width or height over durMillsec.
        /// from must be exactly "left", "top", "right" or "bottom"; any other string leaves both
        /// animations null.
        /// </summary>
        public static void ChangeNext_SlideNewFrom_Common(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, string from, int durMillsec = 1000, bool setZIdx = true)
        {
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    // Both elements get z-index 1 when setZIdx is true, so neither is forced above
                    // the other.
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 1);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                // Undoes opacity or visibility left by earlier effects, on both the XAML element
                // and its visual, because a slide needs both pictures fully drawn.
                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 1;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;


                // Control points (0,0) and (0.1,1) give a fast start that settles gently into the
                // final position.
                var easing = Compositor.CreateCubicBezierEasingFunction(
                  new System.Numerics.Vector2(0.0f, 0.0f),
                  new System.Numerics.Vector2(0.1f, 1.0f));

                Vector3KeyFrameAnimation sAni = null;
                Vector3KeyFrameAnimation hAni = null;

                // In each branch, the incoming element starts one size away on the named side and
                // ends at its cached offset, while the outgoing one starts at its cached offset
                // and moves one size the other way. With both 800 wide and zero offsets, "left"
                // moves the incoming element from (-800,0) to (0,0) and the outgoing one from
                // (0,0) to (800,0).
                if (from == "left")
                {
                    sAni = Compositor.CreateVector3KeyFrameAnimation();
                    // show_init_cache_info.Offset is the position from get_cache_offset, or the
                    // Offset of a default CacheInitInfoBeforeAni when no entry exists for this
                    // visual.
                    sAni.InsertKeyFrame(0.0f, show_init_cache_info.Offset+new System.Numerics.Vector3(-(float)eleShow.ActualWidth, 0, 0), easing);
                    sAni.InsertKeyFrame(1.0f, show_init_cache_info.Offset, easing);
                    sAni.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    hAni = Compositor.CreateVector3KeyFrameAnimation();
                    hAni.InsertKeyFrame(0.0f, hide_init_cache_info.Offset, easing);
                    hAni.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3((float)eleHide.ActualWidth, 0, 0), easing);
                    hAni.Duration = TimeSpan.FromMilliseconds(durMillsec);
                }
                else if (from == "top")
                {
                    sAni = Compositor.CreateVector3KeyFrameAnimation();
                    sAni.InsertKeyFrame(0.0f, show_init_cache_info.Offset + new System.Numerics.Vector3(0, -(float)eleShow.ActualHeight, 0), easing);
                    sAni.InsertKeyFrame(1.0f, show_init_cache_info.Offset, easing);
                    sAni.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    hAni = Compositor.CreateVector3KeyFrameAnimation();
                    hAni.InsertKeyFrame(0.0f, hide_init_cache_info.Offset, easing);
                    hAni.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, (float)eleHide.ActualHeight, 0), easing);
                    hAni.Duration = TimeSpan.FromMilliseconds(durMillsec);
                }
                else if (from == "right")
                {
                    sAni = Compositor.CreateVector3KeyFrameAnimation();
                    sAni.InsertKeyFrame(0.0f, show_init_cache_info.Offset + new System.Numerics.Vector3((float)eleShow.ActualWidth, 0, 0), easing);
                    sAni.InsertKeyFrame(1.0f, show_init_cache_info.Offset, easing);
                    sAni.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    hAni = Compositor.CreateVector3KeyFrameAnimation();
                    hAni.InsertKeyFrame(0.0f, hide_init_cache_info.Offset, easing);
                    hAni.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(-(float)eleHide.ActualWidth, 0, 0), easing);
                    hAni.Duration = TimeSpan.FromMilliseconds(durMillsec);
                }
                else if (from == "bottom")
                {
                    sAni = Compositor.CreateVector3KeyFrameAnimation();
                    sAni.InsertKeyFrame(0.0f, show_init_cache_info.Offset + new System.Numerics.Vector3(0, (float)eleShow.ActualHeight, 0), easing);
                    sAni.InsertKeyFrame(1.0f, show_init_cache_info.Offset, easing);
                    sAni.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    hAni = Compositor.CreateVector3KeyFrameAnimation();
                    hAni.InsertKeyFrame(0.0f, hide_init_cache_info.Offset, easing);
                    hAni.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, -(float)eleHide.ActualHeight, 0), easing);
                    hAni.Duration = TimeSpan.FromMilliseconds(durMillsec);
                }
                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // The Offset animations take over the Offset that StopAnimationAllExt just reset
                // to zero.
                sVisual.StartAnimation("Offset", sAni);
                hVisual.StartAnimation("Offset", hAni);

                // Empty Completed handler: each element stays at its end offset, the outgoing one
                // outside its slot, until the next reset.
                scopedBatch.Completed += (s, e) =>
                {
                };
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 从右到左，就像老式字幕机投影屏上移动切换一样
        public static void ChangeNext_SlideOld_To_Left(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The outgoing element leaves to the left over 1000 ms, uncovering the incoming one,
            // which does not move.
            ChangeNext_SlideOld_To_Common(Compositor, eleHide, eleShow, "left", 1000, setZIdx);
        }
        public static void ChangeNext_SlideOld_To_Right(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The outgoing element leaves to the right.
            ChangeNext_SlideOld_To_Common(Compositor, eleHide, eleShow, "right", 1000, setZIdx);
        }
        public static void ChangeNext_SlideOld_To_Top(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The outgoing element leaves upward.
            ChangeNext_SlideOld_To_Common(Compositor, eleHide, eleShow, "top", 1000, setZIdx);
        }
        public static void ChangeNext_SlideOld_To_Bottom(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // The outgoing element leaves downward.
            ChangeNext_SlideOld_To_Common(Compositor, eleHide, eleShow, "bottom", 1000, setZIdx);
        }

        /// <summary>
        /// Moves only the outgoing element toward the side named by to ("left", "right", "top",
        /// "bottom"), uncovering the incoming element underneath, which is not animated. Here the
        /// string names where the old element goes, whereas in ChangeNext_SlideNewFrom_Common it
        /// names where the new one comes from. Exceptions are caught and discarded.
        /// </summary>
        public static void ChangeNext_SlideOld_To_Common(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, string to, int durMillsec = 1000, bool setZIdx = true)
        {
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    // The outgoing element sits above the incoming one, so it covers it until it
                    // has moved away.
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                var easing = Compositor.CreateCubicBezierEasingFunction(
                  new System.Numerics.Vector2(0.0f, 0.0f),
                  new System.Numerics.Vector2(0.1f, 1.0f));

                Vector3KeyFrameAnimation ani = null;

                // The animation is created before the branch, so an unrecognised to string leaves
                // it with no keyframes.
                ani = Compositor.CreateVector3KeyFrameAnimation();
                if (to == "left")
                {
                    // Each branch starts at the cached offset and ends one element width or height
                    // away. "top" ends at Y minus the height, for example (0,-600) for a 600-high
                    // element with a zero offset.
                    ani.InsertKeyFrame(0.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, 0, 0), easing);
                    ani.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(-(float)eleHide.ActualWidth, 0, 0), easing);
                }
                else if (to == "right")
                {
                    ani.InsertKeyFrame(0.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, 0, 0), easing);
                    ani.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3((float)eleHide.ActualWidth, 0, 0), easing);
                }
                else if (to == "top")
                {
                    ani.InsertKeyFrame(0.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, 0, 0), easing);
                    ani.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, -(float)eleHide.ActualHeight, 0), easing);
                }
                else if (to == "bottom")
                {
                    ani.InsertKeyFrame(0.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, 0, 0), easing);
                    ani.InsertKeyFrame(1.0f, hide_init_cache_info.Offset + new System.Numerics.Vector3(0, (float)eleHide.ActualHeight, 0), easing);
                }                
                ani.Duration = TimeSpan.FromMilliseconds(durMillsec);

                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Only the outgoing visual is animated; the incoming one stays wherever
                // StopAnimationAllExt left it, at Offset zero.
                hVisual.StartAnimation("Offset", ani);
                
                scopedBatch.Completed += (s, e) =>
                {
                };
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 中间渐变消失，然后中间渐变显示(同一位置)
        public static void ChangeNext_Dispear_Then_Apear_Opacity(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Cross-fade with a zoom. The outgoing visual fades out and grows to 110% over 2500
            // ms. The incoming one waits 1500 ms, then fades in and shrinks from 110% to 100% over
            // 2500 ms. The transition ends at 4000 ms, and the two overlap between 1500 and 2500
            // ms. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                // Resets both elements and visuals to fully visible; the incoming visual's opacity
                // and scale are then overridden just below.
                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 1;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;

                // Preset to the first keyframes of shAni1 and shAni2. By default a composition
                // animation leaves the current value in place during DelayTime, so these keep the
                // incoming picture hidden and enlarged for the first 1500 ms.
                sVisual.Opacity = 0;
                sVisual.Scale = new System.Numerics.Vector3(1.1f);

                // Each visual scales about its own centre.
                var h_center = new System.Numerics.Vector3((float)eleHide.ActualWidth / 2, (float)eleHide.ActualHeight / 2, 0);
                var s_center = new System.Numerics.Vector3((float)eleShow.ActualWidth / 2, (float)eleShow.ActualHeight / 2, 0);
                hVisual.CenterPoint = h_center;
                sVisual.CenterPoint = s_center;

                int dur = 2500;
                // sAni1 and sAni2 are started on the outgoing visual and shAni1 and shAni2 on the
                // incoming one, as the StartAnimation calls below show.
                var sAni1 = Compositor.CreateScalarKeyFrameAnimation();
                sAni1.InsertKeyFrame(0.0f, 1.0f);
                sAni1.InsertKeyFrame(1.0f, 0.0f);
                sAni1.Duration = TimeSpan.FromMilliseconds(dur);
                var sAni2 = Compositor.CreateVector3KeyFrameAnimation();
                sAni2.InsertKeyFrame(0.0f, new System.Numerics.Vector3(1.0f) );
                sAni2.InsertKeyFrame(1.0f, new System.Numerics.Vector3(1.1f));
                sAni2.Duration = TimeSpan.FromMilliseconds(dur);

                //delay 1.5 second

                var shAni1 = Compositor.CreateScalarKeyFrameAnimation();
                shAni1.InsertKeyFrame(0.0f, 0.0f);
                shAni1.InsertKeyFrame(1.0f, 1.0f);
                shAni1.Duration = TimeSpan.FromMilliseconds( dur);
                // The incoming fade starts 1500 ms in, 1000 ms before the outgoing fade ends.
                shAni1.DelayTime = TimeSpan.FromMilliseconds(1500);

                var shAni2 = Compositor.CreateVector3KeyFrameAnimation();
                shAni2.InsertKeyFrame(0.0f, new System.Numerics.Vector3(1.1f));
                shAni2.InsertKeyFrame(1.0f, new System.Numerics.Vector3(1.0f) );
                shAni2.Duration = TimeSpan.FromMilliseconds(dur);
                shAni2.DelayTime = TimeSpan.FromMilliseconds(1500);


                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Opacity and Scale are animated as whole properties here, so no Scale.X or
                // Scale.Y subchannel animation is involved.
                hVisual.StartAnimation("Opacity", sAni1);
                hVisual.StartAnimation("Scale", sAni2);
                sVisual.StartAnimation("Opacity", shAni1);
                sVisual.StartAnimation("Scale", shAni2);
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 中间渐变显示，然后两边渐变消失
        public static void ChangeNext_From_Center_To_CircleSide_Opacity_Grandient(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Reveals the incoming element as a disc that grows from the centre with a soft rim. A
            // copy of the incoming visual, masked by an animated radial gradient, is drawn as the
            // child visual of the outgoing element, while the incoming visual itself stays at
            // opacity 0. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    // The incoming element is placed above, but at visual opacity 0 it shows
                    // nothing; what appears is the masked copy attached to the outgoing element.
                    Canvas.SetZIndex(eleShow, 2);
                    Canvas.SetZIndex(eleHide, 1);
                }

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;

                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                // Centre (0.5,0.5) and radius 1.5 are in the brush's default relative units, so
                // offset 1 lies 1.5 element sizes from the centre along each axis.
                CompositionRadialGradientBrush compositionLinearGradientBrush =Compositor.CreateRadialGradientBrush();
                compositionLinearGradientBrush.CenterPoint= new System.Numerics.Vector2(0.5f, 0.5f);
                compositionLinearGradientBrush.EllipseRadius = new System.Numerics.Vector2(1.5f, 1.5f);



                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                // Stop 0 pins white at the centre and stop 3 pins transparent at the rim. Stops 1
                // and 2 are added at 0.5 but are animated from 0 below, giving an opaque core and
                // a soft ramp between them.
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.Transparent));

                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                // The sprite takes the outgoing element's size while the surface captures the
                // incoming element at its own size; Fill stretches one to the other if they
                // differ.
                spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;


                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;

                spriteVisual.Brush = maskBrush;
                // Replaces the outgoing element's child visual. The copy stays after the animation
                // and is removed only by a later StopAnimationAllExt on this element.
                ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);

                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);


                int durMillsec = 2000;
                // Stop 1 grows from 0 to 0.5 and stop 2 from 0 to 1, linearly over 2000 ms, so the
                // core and its fading rim widen together. At the end the core reaches 0.5 of the
                // radius, while a corner of the element lies at about 0.47 of it, so the whole
                // copy is opaque.
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                var linearEasing = Compositor.CreateLinearEasingFunction();
                keyFrameanimation.InsertKeyFrame(0.0f, 0.0f, linearEasing);
                keyFrameanimation.InsertKeyFrame(1.0f, 0.5f, linearEasing);
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds(durMillsec);

                var keyFrameanimation2 = Compositor.CreateScalarKeyFrameAnimation();
                keyFrameanimation2.InsertKeyFrame(0.0f, 0.0f, linearEasing);
                keyFrameanimation2.InsertKeyFrame(1.0f, 1f, linearEasing);
                keyFrameanimation2.Duration = TimeSpan.FromMilliseconds(durMillsec);


                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Animating the Offset of single colour stops moves the gradient edges without
                // rebuilding the brush; the indexes follow the order in which the stops were
                // added.
                opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                opacityStopsStripe[2].StartAnimation("Offset", keyFrameanimation2);
                scopedBatch.End();

            }
            catch (Exception ex)
            {
            }
        }
        //切换动画 中间渐变显示，然后两边渐变消失
        public static void Show_From_Center_To_LeftRight_Opacity_Grandient(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Reveals the incoming element as a soft-edged vertical band that widens from the
            // middle to the full width over 4000 ms, using the same masked-copy technique as the
            // radial reveal. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 2);
                    Canvas.SetZIndex(eleHide, 1);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;

                    CompositionLinearGradientBrush compositionLinearGradientBrush =Compositor.CreateLinearGradientBrush();
                    //以0 水平中点为锚
                    compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0 - 0.5f, 0);
                    // The gradient axis runs from x = -0.5 to x = 1.5, twice the element width, so
                    // a stop at offset o sits at x = -0.5 + 2o and the element spans offsets 0.25
                    // to 0.75.
                    compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 + 0.5f, 0);



                    CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                    // Six stops: transparent ends, a ramp up between stops 1 and 2, an opaque
                    // plateau between 2 and 3, and a ramp down between 3 and 4. Only stops 1 to 4
                    // move.
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.Transparent));

                    SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                    spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                    visualSurface.SourceVisual = sVisual;
                    visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                    CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                    surfaceBrush.Stretch = CompositionStretch.Fill;


                    CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                    maskBrush.Source = surfaceBrush;
                    maskBrush.Mask = compositionLinearGradientBrush;

                    spriteVisual.Brush = maskBrush;
                    // The masked copy becomes the outgoing element's child visual, replacing
                    // whatever was there.
                    ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);

                    sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);


                    int durMillsec = 4000;
                    // At the start the ramps run from 0.4 to 0.5 and from 0.5 to 0.6 around an
                    // empty plateau, a faint glow from x = 0.3 to x = 0.7. At the end stop 1 is at
                    // 0, stop 2 at 0.1 (x = -0.3), stop 3 at 0.9 (x = 1.3) and stop 4 at 1, so the
                    // plateau covers the whole element.
                    var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                    var linearEasing = Compositor.CreateLinearEasingFunction();
                    keyFrameanimation.InsertKeyFrame(0.0f, 0.4f, linearEasing);
                    keyFrameanimation.InsertKeyFrame(1.0f, 0.0f, linearEasing);
                    keyFrameanimation.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    var keyFrameanimation2 = Compositor.CreateScalarKeyFrameAnimation();
                    keyFrameanimation2.InsertKeyFrame(0.0f, 0.5f, linearEasing);
                    keyFrameanimation2.InsertKeyFrame(1.0f, 0.1f, linearEasing);
                    keyFrameanimation2.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    var keyFrameanimation3 = Compositor.CreateScalarKeyFrameAnimation();
                    keyFrameanimation3.InsertKeyFrame(0.0f, 0.5f, linearEasing);
                    keyFrameanimation3.InsertKeyFrame(1.0f, 0.9f, linearEasing);
                    keyFrameanimation3.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    var keyFrameanimation4 = Compositor.CreateScalarKeyFrameAnimation();
                    keyFrameanimation4.InsertKeyFrame(0.0f, 0.6f, linearEasing);
                    keyFrameanimation4.InsertKeyFrame(1.0f, 1f, linearEasing);
                    keyFrameanimation4.Duration = TimeSpan.FromMilliseconds(durMillsec);


                    var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                    // Each stop gets its own animation by index, in the order the stops were
                    // added.
                    opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                    opacityStopsStripe[2].StartAnimation("Offset", keyFrameanimation2);
                    opacityStopsStripe[3].StartAnimation("Offset", keyFrameanimation3);
                    opacityStopsStripe[4].StartAnimation("Offset", keyFrameanimation4);
                    scopedBatch.End();

            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 中间渐变显示，然后两边渐变消失
        public static void ChangeNext_From_Center_To_LeftRight_Opacity_Liner(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Hard-edged version of the centre reveal: an opaque band grows from the vertical
            // centre line to both sides over 1000 ms. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 2);
                    Canvas.SetZIndex(eleHide, 1);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;

                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();
                //以0 水平中点为锚
                compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0 - 0, 0);
                // The axis runs from x = 0 to x = 1, so stop offsets equal fractions of the
                // element width.
                compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 + 0f, 0);



                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                // Stops 1 to 4 all start at 0.5, so the visible band starts with zero width.
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.Transparent));

                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;


                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;

                spriteVisual.Brush = maskBrush;
                // Same hosting as the other wipes: the masked copy replaces the outgoing element's
                // child visual and stays until the next reset.
                ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);

                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);


                int durMillsec = 1000;
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                var linearEasing = Compositor.CreateLinearEasingFunction();
                keyFrameanimation.InsertKeyFrame(0.0f, 0.5f, linearEasing);
                keyFrameanimation.InsertKeyFrame(1.0f, 0f, linearEasing);
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds(durMillsec);

                var keyFrameanimation2 = Compositor.CreateScalarKeyFrameAnimation();
                keyFrameanimation2.InsertKeyFrame(0.0f, 0.5f, linearEasing);
                keyFrameanimation2.InsertKeyFrame(1.0f, 1f, linearEasing);
                keyFrameanimation2.Duration = TimeSpan.FromMilliseconds(durMillsec);

                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Stops 1 and 2 share one animation and so move together, forming a hard left
                // edge; stops 3 and 4 do the same on the right. The edges run from 0.5 to 0 and
                // from 0.5 to 1, so at 500 ms they are at 0.25 and 0.75 and the middle half is
                // visible.
                opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                opacityStopsStripe[2].StartAnimation("Offset", keyFrameanimation);

                opacityStopsStripe[3].StartAnimation("Offset", keyFrameanimation2);
                opacityStopsStripe[4].StartAnimation("Offset", keyFrameanimation2);
                scopedBatch.End();

            }
            catch (Exception ex)
            {
            }
        }





        //切换动画 右侧渐变消失
        public static void ChangeNext_Opacity_Grandient_From_Right(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Soft wipe that enters from the right edge; ChangeNext_Opacity_Grandient_From_Common
            // does the work.
            ChangeNext_Opacity_Grandient_From_Common(Compositor, eleHide, eleShow, "right", setZIdx);
        }
        public static void ChangeNext_Opacity_Grandient_From_Left(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Soft wipe that enters from the left edge.
            ChangeNext_Opacity_Grandient_From_Common(Compositor, eleHide, eleShow, "left", setZIdx);
        }
        public static void ChangeNext_Opacity_Grandient_From_Top(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Soft wipe that enters from the top edge.
            ChangeNext_Opacity_Grandient_From_Common(Compositor, eleHide, eleShow, "top", setZIdx);
        }
        public static void ChangeNext_Opacity_Grandient_From_Bottom(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Soft wipe that enters from the bottom edge.
            ChangeNext_Opacity_Grandient_From_Common(Compositor, eleHide, eleShow, "bottom", setZIdx);
        }

        /// <summary>
        /// Soft-edged wipe that uncovers a masked copy of the incoming element from the side named
        /// by from over 3000 ms. The gradient axis is three element sizes long, and its first two
        /// stops slide back along it so that the ramp crosses the element. Exceptions are caught
        /// and discarded.
        /// </summary>
        static void ChangeNext_Opacity_Grandient_From_Common(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, string from, bool setZIdx = true)
        {
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 2);
                    Canvas.SetZIndex(eleHide, 1);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;


                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();

                // Each branch points the axis from the opposite side toward the named one, so the
                // opaque end lies on the named side and the reveal starts there. For "right", a
                // stop at offset o sits at x = -1 + 3o widths, so the element spans offsets 1/3 to
                // 2/3. Any other from string keeps the brush's default points.
                if(from== "left")
                {
                    compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(2, 0);
                    compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(-1, 0);
                }
                else if(from == "top")
                {
                    compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0, 2f);
                    compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(0, -1f);
                }
                else if (from == "right")
                {
                    compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(-1, 0);
                    compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(2, 0);
                }
                else if (from == "bottom")
                {
                    compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0, -1f);
                    compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(0, 2f);
                }


                    CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                    // Stop 0 is transparent and stops 1 and 2 are white, so opacity ramps between
                    // the first two offsets; those two are animated, overriding the offsets given
                    // here.
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                    opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.White));

                    SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                    spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                    CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                    visualSurface.SourceVisual = sVisual;
                    visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                    CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                    surfaceBrush.Stretch = CompositionStretch.Fill;


                    CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                    maskBrush.Source = surfaceBrush;
                    maskBrush.Mask = compositionLinearGradientBrush;

                    spriteVisual.Brush = maskBrush;
                    // The masked copy replaces the outgoing element's child visual and stays until
                    // the next StopAnimationAllExt on it.
                    ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);
                    
                    sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);


                    int durMillsec = 3000;
                    var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                    var linearEasing = Compositor.CreateLinearEasingFunction();
                    // Stop 1 moves from 1.0 to 0.2 and stop 0 from 0.8 to 0. At the start the ramp
                    // lies between 0.8 and 1, entirely past the element's 1/3 to 2/3, so nothing
                    // shows. At the end it lies between 0 and 0.2, entirely before it, so the copy
                    // is fully opaque. In between the ramp crosses the element starting from the
                    // named side.
                    keyFrameanimation.InsertKeyFrame(0.0f, 1.0f, linearEasing);
                    keyFrameanimation.InsertKeyFrame(1.0f, 0.2f, linearEasing);
                    keyFrameanimation.Duration = TimeSpan.FromMilliseconds(durMillsec);

                    var keyFrameanimation2 = Compositor.CreateScalarKeyFrameAnimation();
                    keyFrameanimation2.InsertKeyFrame(0.0f, 0.8f, linearEasing);
                    keyFrameanimation2.InsertKeyFrame(1.0f, 0f, linearEasing);
                    keyFrameanimation2.Duration = TimeSpan.FromMilliseconds(durMillsec);


                    var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                    // Stop 0 gets keyframeanimation2 and stop 1 gets keyframeanimation; the
                    // indexes follow the order of the Add calls.
                    opacityStopsStripe[0].StartAnimation("Offset", keyFrameanimation2);
                    opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                    scopedBatch.End();

            }
            catch (Exception ex)
            {
            }
        }

        //渐变透明结体
        public static void Show_From_Right_Opacity_Grandient2(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow)
        {
            // Right-side soft wipe like the "right" case of
            // ChangeNext_Opacity_Grandient_From_Common, but over 2000 ms and without z-index,
            // opacity or visibility setup. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                // This resets the incoming visual's properties but clears the child visual and
                // projection of eleHide, the element that receives the sprite below.
                sVisual.StopAnimationAllExt(eleHide);
                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();
                // Same -1 to 2 axis as the directional wipe: offset o sits at x = -1 + 3o, so the
                // element spans offsets 1/3 to 2/3.
                compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0 - 1, 0);
                compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 - 0 + 1, 0);
                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                // The stops start at 0.7, 1 and 1; the third stop stays at 1 and is never
                // animated.
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.7f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1f, Colors.White));
                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();
                spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;
                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;
                spriteVisual.Brush = maskBrush;
                ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);
                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);
                int durMillsec = 2000;
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                var linearEasing = Compositor.CreateLinearEasingFunction();
                // Stop 1 moves from 1.0 to 0.3 and stop 0 from 0.7 to 0, so the ramp goes from
                // 0.7–1 (past the element) to 0–0.3 (before it), and the copy is fully revealed
                // after 2000 ms.
                keyFrameanimation.InsertKeyFrame(0.0f, 1.0f, linearEasing);
                keyFrameanimation.InsertKeyFrame(1.0f, 0.3f, linearEasing);
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds(durMillsec);
                var keyFrameanimation2 = Compositor.CreateScalarKeyFrameAnimation();
                keyFrameanimation2.InsertKeyFrame(0.0f, 0.7f, linearEasing);
                keyFrameanimation2.InsertKeyFrame(1.0f, 0f, linearEasing);
                keyFrameanimation2.Duration = TimeSpan.FromMilliseconds(durMillsec);
                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);
                opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                opacityStopsStripe[0].StartAnimation("Offset", keyFrameanimation2);
                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }
        //渐变透明
        public static void Show_From_Right_Opacity_Liner(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Hard-edged wipe over 2000 ms that reveals a masked copy of the incoming element from
            // the right edge toward the left. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    Canvas.SetZIndex(eleShow, 2);
                    Canvas.SetZIndex(eleHide, 1);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                // The incoming element starts at opacity 0 here, like the other mask wipes. Only
                // the masked copy shows it during the wipe.
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;


                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();

                // The axis runs from 0 to 1 across the width, so offsets are fractions of the
                // element width.
                compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0, 0);
                compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 - 0f, 0);

                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.White));

                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();

                spriteVisual.Size = new System.Numerics.Vector2((float)eleHide.ActualWidth, (float)eleHide.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)eleShow.ActualWidth, (float)eleShow.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;


                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;

                spriteVisual.Brush = maskBrush;
                // The masked copy becomes the outgoing element's child visual, as in the other
                // mask wipes.
                ElementCompositionPreview.SetElementChildVisual(eleHide, spriteVisual);

                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);
                // One animation on both stops 1 and 2 keeps them together as a hard edge, moving
                // from offset 1, where nothing shows, to 0, where everything shows. No easing is
                // passed, so the keyframes use the default.
                var keyFrameanimation = Compositor.CreateScalarKeyFrameAnimation();
                keyFrameanimation.InsertKeyFrame(0.0f, 1.0f);
                keyFrameanimation.InsertKeyFrame(1.0f, 0f);
                keyFrameanimation.Duration = TimeSpan.FromMilliseconds(2000);

                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                opacityStopsStripe[1].StartAnimation("Offset", keyFrameanimation);
                opacityStopsStripe[2].StartAnimation("Offset", keyFrameanimation);

                scopedBatch.End();

            }
            catch (Exception ex)
            {
            }
        }

        //切换动画 3000毫秒，渐隐渐显
        public static void ChangeNext_Opacity_Base(Compositor Compositor, FrameworkElement eleHide, FrameworkElement eleShow, bool setZIdx = true)
        {
            // Plain cross-fade over 3000 ms. The outgoing visual, drawn above, goes from opacity 1
            // to 0, and the incoming one goes from 0 to 1. Exceptions are caught and discarded.
            try
            {
                do_measure_ele(eleHide);
                do_measure_ele(eleShow);
                var hVisual = ElementCompositionPreview.GetElementVisual(eleHide);
                var sVisual = ElementCompositionPreview.GetElementVisual(eleShow);
                hVisual.StopAnimationAllExt(eleHide);
                sVisual.StopAnimationAllExt(eleShow);
                var hide_init_cache_info = hVisual.get_cache_offset(eleHide);
                var show_init_cache_info = sVisual.get_cache_offset(eleShow);

                //是否设置层叠了
                if (setZIdx)
                {
                    // The outgoing element is above the incoming one, so the incoming picture
                    // shows through as the outgoing one fades.
                    Canvas.SetZIndex(eleShow, 1);
                    Canvas.SetZIndex(eleHide, 2);
                }
                //启用translation
                ElementCompositionPreview.SetIsTranslationEnabled(eleShow, true);
                ElementCompositionPreview.SetIsTranslationEnabled(eleHide, true);

                eleShow.Opacity = 1;
                eleHide.Opacity = 1;
                eleShow.Visibility = Visibility.Visible;
                eleHide.Visibility = Visibility.Visible;

                hVisual.Opacity = 1;
                // Preset to aAni's first keyframe value, so the incoming picture does not flash
                // before the fade starts.
                sVisual.Opacity = 0;
                hVisual.IsVisible = true;
                sVisual.IsVisible = true;

                // Fast start that settles into the end. Both fades share this easing, so at every
                // frame the two opacities are e and 1 - e and sum to 1.
                var easing = Compositor.CreateCubicBezierEasingFunction(
                  new System.Numerics.Vector2(0.0f, 0.0f),
                  new System.Numerics.Vector2(0.2f, 1.0f));

                int durations = 3000;
                var dAni = Compositor.CreateScalarKeyFrameAnimation();
                dAni.InsertKeyFrame(0.0f, 1f, easing);
                dAni.InsertKeyFrame(1.0f, 0.0f, easing);
                dAni.Duration = TimeSpan.FromMilliseconds(durations);

                var aAni = Compositor.CreateScalarKeyFrameAnimation();
                aAni.InsertKeyFrame(0.0f, 0.0f, easing);
                aAni.InsertKeyFrame(1.0f, 1.0f, easing);
                aAni.Duration = TimeSpan.FromMilliseconds(durations);

                var scopedBatch = Compositor.CreateScopedBatch(CompositionBatchTypes.Animation);

                // Both fades are started inside one scoped batch; no Completed handler is
                // attached.
                hVisual.StartAnimation("Opacity", dAni);
                sVisual.StartAnimation("Opacity", aAni);

                scopedBatch.End();
            }
            catch (Exception ex)
            {
            }
        }
        #endregion



        /// <summary>
        /// Static, unanimated use of the mask technique: draws sourceElement's visual into a sprite
        /// on MyElement through a hard-edged horizontal mask, without resetting either element
        /// first. Exceptions are caught and discarded.
        /// </summary>
        public static void ShowTest4(Compositor Compositor, FrameworkElement MyElement, FrameworkElement sourceElement)
        {
            try
            {
                do_measure_ele(MyElement);
                do_measure_ele(sourceElement);
                var sVisual = ElementCompositionPreview.GetElementVisual(sourceElement);

                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();
                // The axis runs from -1 to 2, so the hard edge at offset 0.5 lands at x = -1 + 3 ×
                // 0.5 = 0.5. The right half of the source shows and the left half is transparent.
                compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0 - 1, 0);
                compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 - 0 + 1, 0);
                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.White));
                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();
                spriteVisual.Size = new System.Numerics.Vector2((float)MyElement.ActualWidth, (float)MyElement.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)sourceElement.ActualWidth, (float)sourceElement.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;
                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;
                spriteVisual.Brush = maskBrush;
                // Replaces MyElement's child visual; nothing in this method removes it again.
                ElementCompositionPreview.SetElementChildVisual(MyElement, spriteVisual);
                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same hard-edged right-half mask as ShowTest4, drawn onto MyElement from sourceElement
        /// with no animation.
        /// </summary>
        public static void ShowTest3(this Visual visual, FrameworkElement MyElement, Compositor Compositor, FrameworkElement sourceElement)
        {
            try
            {
                do_measure_ele(MyElement);
                do_measure_ele(sourceElement);
                var sVisual = ElementCompositionPreview.GetElementVisual(sourceElement);

                CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();
                // With a 0 to 1 axis, the edge at offset 0.5 sits exactly at half the width.
                compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0, 0);
                compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 - 0f, 0);
                CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
                opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.White));
                SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();
                spriteVisual.Size = new System.Numerics.Vector2((float)MyElement.ActualWidth, (float)MyElement.ActualHeight);
                CompositionVisualSurface visualSurface = Compositor.CreateVisualSurface();
                visualSurface.SourceVisual = sVisual;
                visualSurface.SourceSize = new System.Numerics.Vector2((float)sourceElement.ActualWidth, (float)sourceElement.ActualHeight);
                CompositionSurfaceBrush surfaceBrush = Compositor.CreateSurfaceBrush(visualSurface);
                surfaceBrush.Stretch = CompositionStretch.Fill;
                CompositionMaskBrush maskBrush = Compositor.CreateMaskBrush();
                maskBrush.Source = surfaceBrush;
                maskBrush.Mask = compositionLinearGradientBrush;
                spriteVisual.Brush = maskBrush;
                ElementCompositionPreview.SetElementChildVisual(MyElement, spriteVisual);
                sVisual.Offset = new System.Numerics.Vector3(0, 0, 0);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Paints the gradient directly instead of using it as a mask: a sprite over MyElement that
        /// is transparent on the left half and white on the right half. Unlike the other effect
        /// methods it has no try block, so exceptions reach the caller.
        /// </summary>
        public static void ShowTest2(this Visual visual, FrameworkElement MyElement, Compositor Compositor)
        {
            do_measure_ele(MyElement);
            CompositionLinearGradientBrush compositionLinearGradientBrush = Compositor.CreateLinearGradientBrush();
            compositionLinearGradientBrush.StartPoint = new System.Numerics.Vector2(0, 0);
            compositionLinearGradientBrush.EndPoint = new System.Numerics.Vector2(1 - 0f, 0);
            CompositionColorGradientStopCollection opacityStopsStripe = compositionLinearGradientBrush.ColorStops;
            opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0, Colors.Transparent));
            opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.Transparent));
            opacityStopsStripe.Add(Compositor.CreateColorGradientStop(0.5f, Colors.White));
            opacityStopsStripe.Add(Compositor.CreateColorGradientStop(1, Colors.White));
            SpriteVisual spriteVisual = Compositor.CreateSpriteVisual();
            spriteVisual.Size = new System.Numerics.Vector2((float)MyElement.ActualWidth, (float)MyElement.ActualHeight);

            // The gradient is the sprite's own brush, so the white half covers MyElement's content
            // instead of revealing another element.
            spriteVisual.Brush = compositionLinearGradientBrush;
            ElementCompositionPreview.SetElementChildVisual(MyElement, spriteVisual);
        }



        /// <summary>
        /// Returns the offset an animation should treat as the visual's home position. The first
        /// time Offset is non-zero for a key, it records the visual's Offset, Opacity, Scale and
        /// rotation together with the data item's left and top. On every call it shifts the
        /// recorded Offset by how far left and top have moved since then. Example: recorded
        /// Offset.X is 100 with Left 50 and item.left is now 80, so the returned X is 100 + 80 - 50
        /// = 130.
        /// </summary>
        private static CacheInitInfoBeforeAni get_cache_offset(this Visual visual, FrameworkElement MyElement, Action animationCompleteCallback = null, string key = "")
        {
            double left = 0;
            double top = 0;
            // Only a DataContext of type uiitem_base supplies a position; otherwise left and top
            // stay 0.
            if (MyElement.DataContext is uiitem_base item)
            {
                left = item.left;
                top = item.top;
            }

            if (string.IsNullOrWhiteSpace(key))
            {
                // The default key is the visual's hash code as text; every call in this class
                // relies on this default.
                key = visual.GetHashCode().ToString();
            }

            if (!ele_offset_init_dict.ContainsKey(key))
            {
                // A zero Offset is not recorded. The transitions call StopAnimationAllExt, which
                // sets Offset to zero, just before calling this, so an entry is added only if
                // Offset still reads non-zero at that point.
                if (visual.Offset.X != 0 || visual.Offset.Y != 0 || visual.Offset.Z != 0)
                {
                    // Written once per key; later calls never overwrite it.
                    ele_offset_init_dict[key] = new CacheInitInfoBeforeAni
                    {
                        Offset = visual.Offset,
                        Opacity = visual.Opacity,
                        Scale = visual.Scale,
                        RotationAngleInDegrees = visual.RotationAngleInDegrees,
                        RotationAngle = visual.RotationAngle,
                        Left = left,
                        Top = top,
                    };
                }
            }
            // The returned Z is always 0, Left and Top stay the recorded values, and opacity,
            // scale and rotation are copied unchanged.
            if (ele_offset_init_dict.ContainsKey(key))
            {
                var info = ele_offset_init_dict[key];

                //如果相对出场的位置有变化，进行计算
                var cumstomInfo = new CacheInitInfoBeforeAni
                {
                    Left = info.Left,
                    Top = info.Top,
                    Offset = new System.Numerics.Vector3((float)(info.Offset.X + left - info.Left), (float)(info.Offset.Y + top - info.Top), 0),
                    Opacity = info.Opacity,
                    RotationAngle = info.RotationAngle,
                    RotationAngleInDegrees = info.RotationAngleInDegrees,
                    Scale = info.Scale,
                    
                };

                return cumstomInfo;
            }
            // With no entry, a new CacheInitInfoBeforeAni is returned, and the slide effects then
            // animate around its Offset.
            return new CacheInitInfoBeforeAni();
        }

        //开始动画前，停止当前的各种动画
        public static void StopAnimationAllExt(this Visual v, FrameworkElement fe)
        {
            // Returns a visual and its element to a neutral state before a new transition. It
            // stops composition animations on opacity, offset, scale (whole and per axis) and
            // rotation, then stops and forgets any storyboard or projection a 3D flip registered,
            // resets the animated values, and removes the element's child visual and projection.
            // CenterPoint, RotationAxis and the element's own XAML Opacity are left as they are.
            v.StopAnimation("Opacity");
            v.StopAnimation("Offset");
            v.StopAnimation("Scale");
            v.StopAnimation("RotationAngleInDegrees");
            // Scale.X and Scale.Y are stopped separately because the 3D flips animate those
            // subchannels rather than Scale as a whole.
            v.StopAnimation("Scale.X");
            v.StopAnimation("Scale.Y");

            if (visual_story_dict_cache.ContainsKey(v))
            {
                // Stopping the shared storyboard ends the animations on both flipped elements, but
                // only this visual's key is removed; the other visual's entry still points at the
                // same storyboard until that visual is reset too.
                visual_story_dict_cache[v].Stop();
                visual_story_dict_cache.Remove(v);
            }
            if (visual_rotation_dict_cache.ContainsKey(v))
            {
                // Rotation is zeroed before the entry is removed; the element's projection is then
                // detached when fe.Projection is set to null at the end.
                visual_rotation_dict_cache[v].RotationX = 0;
                visual_rotation_dict_cache[v].RotationY = 0;
                visual_rotation_dict_cache[v].RotationZ = 0;
                visual_rotation_dict_cache.Remove(v);
            }

            // These values take effect at once, because the animations that drove these properties
            // have been stopped above.
            v.Offset = new System.Numerics.Vector3(0, 0, 0);

            v.IsVisible = true;
            v.Opacity = 1;
            v.Scale = new System.Numerics.Vector3(1, 1, 1);
            v.RotationAngleInDegrees = 0;
            // Removes any strip container or masked sprite an earlier effect attached, so copies
            // of another element are no longer drawn over this one.
            ElementCompositionPreview.SetElementChildVisual(fe,null);
            fe.Projection = null;
        }

    }
}
