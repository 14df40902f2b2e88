/*
 * Extension methods on FrameworkElement that run Windows.UI.Composition animations on the
 * element's composition visual: slide-away hides with an inset clip and optional fade, a stepped
 * looping rotation, a looping rise-and-fade-in with a prepare step that holds the element hidden,
 * and an opacity blink. Most methods measure the element, get its visual and read a baseline
 * offset from get_cache_offset. That helper keeps one snapshot per key in ele_offset_init_dict,
 * keyed by the DataContext item's id or else the visual's hash code. Animations start inside a
 * scoped batch whose Completed handler calls the callback and then, depending on two shared flags,
 * stops the animations and restores the initial state.
 */
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Numerics;
using System.Windows.Media.Imaging;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Hosting;
using System.Diagnostics.Contracts;
using Windows.UI.Composition.Effects;
using Application = System.Windows.Application;
using System.Resources;
using System.Windows.Ink;
using static PhotoApp.AnimationHelper_Uwp;


namespace PhotoApp
{
	public static partial class AnimationHelper_Uwp
	{
        /// <summary>
        /// Slides the element down by its own height while an inset clip hides it and its opacity
        /// fades to zero.
        /// </summary>
        public static void Hide_Slide_To_Bottom_Opacity(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
			MyElement.do_measure_ele();
			// An empty key makes get_cache_offset fall back to the visual's hash code.
			string key = "";
			uiitem_base ui_item = MyElement.DataContext as uiitem_base;
			if (ui_item != null)
				key = ui_item.id;

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			var _height = (float)MyElement.Height;

			// The baseline is the cached starting offset, shifted by any change in the item's
			// left/top since it was cached, so the slide starts from where the element really is.
			var beforeOffset = _visual.get_cache_offset(MyElement, animationCompleteCallback, key).Offset;

			var linear = _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0.25f, 0.1f), new System.Numerics.Vector2(0.25f, 1.0f));
			var spring = _compositor.CreateSpringVector3Animation();
			spring.Period = TimeSpan.FromMilliseconds(100);
			spring.InitialValue = beforeOffset;
			// Example: a baseline of (10, 0, 0) and a height of 40 give a spring target of (10,
			// 40, 0).
			spring.FinalValue = beforeOffset + new System.Numerics.Vector3(0, _height, 0);

			var clip = _compositor.CreateInsetClip();
			// The clip is in the visual's own coordinates and moves with it, so when BottomInset
			// reaches the full height, nothing is left visible; any earlier Clip is replaced.
			_visual.Clip = clip;

			var clipAnimation = _compositor.CreateScalarKeyFrameAnimation();
			clipAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
			clipAnimation.InsertKeyFrame(0, 0, linear);
			clipAnimation.InsertKeyFrame(1, _height, linear);

			var fadeAnimation = _compositor.CreateScalarKeyFrameAnimation();
			// The fade runs three times as long as the clip, and the batch waits for its longest
			// animation; with the default of 300 ms, Completed fires after about 900 ms.
			fadeAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec * 3);
			// A second control point with y = 1.6 makes the curve overshoot, so progress passes
			// the end value before it settles.
			var linear_b = _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0, 0f), new System.Numerics.Vector2(0.6f, 1.6f));
			fadeAnimation.InsertKeyFrame(0, 1);
			fadeAnimation.InsertKeyFrame(1, 0, linear_b);


			// The batch tracks only the animations started between its creation and End, so the
			// three StartAnimation calls must stay in that span.
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			clip.StartAnimation("BottomInset", clipAnimation);
			_visual.StartAnimation("Offset", spring);
			_visual.StartAnimation("Opacity", fadeAnimation);
			batch.Completed += delegate
			{
				// The callback runs before the optional stop and reset, so it sees the state the
				// animations left behind.
				animationCompleteCallback?.Invoke();

				if (stop_ani_after_animation_complete)	
				{
					clip.StopAnimation("BottomInset");
					_visual.StopAnimation("Offset");
					_visual.StopAnimation("Opacity");
				}

				if (backstate_after_animation_complete)
				{
					BackToInitState(_visual, MyElement);
				}
			};
			batch.End();
		}

        /// <summary>
        /// Same as the bottom slide but moves right by the element's width and clips with
        /// RightInset, with no fade.
        /// </summary>
        public static void Hide_Slide_To_Right(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 300)
        {
			MyElement.do_measure_ele();
			string key = "";
			uiitem_base ui_item = MyElement.DataContext as uiitem_base;
			if (ui_item != null)
				key = ui_item.id;

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			var _width = (float)MyElement.Width;

			var beforeOffset = _visual.get_cache_offset(MyElement, animationCompleteCallback, key).Offset;

			var linear = _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0.25f, 0.1f), new System.Numerics.Vector2(0.25f, 1.0f));
			var spring = _compositor.CreateSpringVector3Animation();
			spring.Period = TimeSpan.FromMilliseconds(100);
			spring.InitialValue = beforeOffset;
			spring.FinalValue = beforeOffset + new System.Numerics.Vector3(_width, 0, 0);

			var clip = _compositor.CreateInsetClip();
			_visual.Clip = clip;

			var clipAnimation = _compositor.CreateScalarKeyFrameAnimation();
			clipAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
			clipAnimation.InsertKeyFrame(0, 0, linear);
			clipAnimation.InsertKeyFrame(1, _width, linear);

			// Completed fires once both the clip (durMillSec) and the spring have finished.
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			clip.StartAnimation("RightInset", clipAnimation);
			_visual.StartAnimation("Offset", spring);
			batch.Completed += delegate
			{
				animationCompleteCallback?.Invoke();

				if (stop_ani_after_animation_complete)	//动画完成之后，清除item实例动画
				{
					clip.StopAnimation("RightInset");
					_visual.StopAnimation("Offset");
				}

				if (backstate_after_animation_complete)
				{
					BackToInitState(_visual, MyElement);
				}
			};
			batch.End();
		}


		/// <summary>
		/// Combines the rightward slide and clip with the three-times-longer fade to zero.
		/// </summary>
		public static void Hide_Slide_To_Right_Opacity(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec=300)
		{
			MyElement.do_measure_ele();
			string key = "";
			uiitem_base ui_item = MyElement.DataContext as uiitem_base;
			if (ui_item != null)
				key = ui_item.id;

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			var _width = (float)MyElement.Width;

			var beforeOffset = _visual.get_cache_offset(MyElement,animationCompleteCallback, key).Offset;

			var linear = _compositor.CreateCubicBezierEasingFunction( new System.Numerics.Vector2(0.25f, 0.1f), new System.Numerics.Vector2(0.25f, 1.0f));
			var spring = _compositor.CreateSpringVector3Animation();
			spring.Period = TimeSpan.FromMilliseconds(100);
			spring.InitialValue = beforeOffset;
			spring.FinalValue = beforeOffset + new System.Numerics.Vector3(_width, 0, 0);

			var clip = _compositor.CreateInsetClip();
			_visual.Clip = clip;

			var clipAnimation = _compositor.CreateScalarKeyFrameAnimation();
			clipAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec);
			clipAnimation.InsertKeyFrame(0, 0, linear);
			clipAnimation.InsertKeyFrame(1, _width, linear);

			var fadeAnimation = _compositor.CreateScalarKeyFrameAnimation();
			fadeAnimation.Duration = TimeSpan.FromMilliseconds(durMillSec*3);
			var linear_b = _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0, 0f), new System.Numerics.Vector2(0.6f, 1.6f));
			fadeAnimation.InsertKeyFrame(0,  1);
			fadeAnimation.InsertKeyFrame(1,  0, linear_b);


			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			clip.StartAnimation("RightInset", clipAnimation);
			_visual.StartAnimation("Offset", spring);
			_visual.StartAnimation("Opacity", fadeAnimation);
			batch.Completed += delegate {

                animationCompleteCallback?.Invoke();

                if (stop_ani_after_animation_complete)	//动画完成之后，清除item实例动画
				{
					clip.StopAnimation("RightInset");
					_visual.StopAnimation("Offset");
					_visual.StopAnimation("Opacity");
        }

                if (backstate_after_animation_complete)
                {
                    BackToInitState(_visual, MyElement);
                }


			};
			batch.End();
		}


		#region Before Animation
		/// <summary>
		/// Get the Xaml float Element Init offset before animation
		/// </summary>
		private static CacheInitInfoBeforeAni get_cache_offset(this Visual visual,FrameworkElement MyElement, Action animationCompleteCallback, string key = "")
		{
			// Measuring first means the later layout-dependent reads see current values.
			MyElement.do_measure_ele();

			var ui_item = MyElement.DataContext as uiitem_base;
			double left_init_back = 0;
			double top_init_back = 0;
            if (ui_item != null)
			{
				left_init_back = ui_item.left;
				top_init_back = ui_item.top;
			}
			// Elements without a data item are tracked per visual instance instead of per item id.
			if (string.IsNullOrWhiteSpace(key))
			{
				key = visual.GetHashCode().ToString();
			}

			// The first snapshot for a key is kept, and later calls never overwrite it; a visual
			// whose offset is still all zero is not cached, so a later call with a nonzero offset
			// can still create the entry.
			if (!ele_offset_init_dict.ContainsKey(key)  )
			{
				if (visual.Offset.X != 0 || visual.Offset.Y != 0 || visual.Offset.Z != 0)	//说明不是一张全新的画布，而是别的元素已经开始动画，这个offset是附加偏移
				{
					ele_offset_init_dict[key] = new CacheInitInfoBeforeAni
					{
						Offset = visual.Offset,
						Opacity = visual.Opacity,
						Scale = visual.Scale,
						RotationAngleInDegrees = visual.RotationAngleInDegrees,
						RotationAngle = visual.RotationAngle,
						Left = left_init_back,
						Top = top_init_back,
					};
				}
			}

			if (ele_offset_init_dict.ContainsKey(key))
			{
				var cache_info = ele_offset_init_dict[key];
				var beforeCache = new CacheInitInfoBeforeAni
				{
					Left = cache_info.Left,
					Top = cache_info.Top,
					Offset =  new Vector3((float)(cache_info.Offset.X + left_init_back - cache_info.Left), (float)(cache_info.Offset.Y + top_init_back - cache_info.Top), 0),
					Opacity = cache_info.Opacity,
					RotationAngle = cache_info.RotationAngle,
					RotationAngleInDegrees = cache_info.RotationAngleInDegrees,
					Scale = cache_info.Scale
				};
				return beforeCache;
			}
			else
			{
				// With no snapshot for the key, callers receive the type's default value instead
				// of a measured baseline.
				return default(CacheInitInfoBeforeAni);
			}
		}

		#endregion


		#region Rotation
		/// <summary>
		/// 加载动画：撕开裂纹动画
		/// </summary>
		public static Visual StartDiscreteRotationAnimation_LoadingSplitRotate(this FrameworkElement MyElement, Action animationCompleteCallback = null)
		{
			// Spins the element around its centre in 36° jumps, forever, and returns its visual.
			MyElement.do_measure_ele();

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;

			_visual.StopAnimation("RotationAngleInDegrees");
			var wh = get_ele_size(MyElement);
			// Rotation pivots about the element's centre, half its measured width and height.
			_visual.CenterPoint = new System.Numerics.Vector3(wh.X / 2, wh.Y / 2, 0);

			int lay_cnt = 5;
			// 1.25 s per turn for lay_cnt turns: 1.25 × 5 × 1000 = 6250 ms per loop.
			int toral_ms = (int)(1.25 * lay_cnt * 1000);

			var rotationAnimation = _compositor.CreateScalarKeyFrameAnimation();
			rotationAnimation.Duration = System.TimeSpan.FromSeconds(toral_ms / 1000d);
			rotationAnimation.IterationBehavior = AnimationIterationBehavior.Forever;

			var stepFunction = _compositor.CreateStepEasingFunction();
			stepFunction.IsFinalStepSingleFrame = false;

			int interval_cnt = 10 * lay_cnt;
			var progress_arr = new float[interval_cnt];
			var value_arr = new float[interval_cnt];
			for (int i = 0; i < interval_cnt; i++)
			{
				progress_arr[i] = ((float)i) / interval_cnt;
				// 50 key frames at progress 0, 0.02, …, 0.98 with values 0, −36, …, −1764, so each
				// step lasts 6250 / 50 = 125 ms.
				value_arr[i] = -i * 36;

			}
			// After the reversal the angle climbs from −1764 to 0. −1764 is 36 modulo 360, so
			// wrapping from 0 back to the start looks like one more 36° step, and the loop has no
			// visible seam.
			value_arr = Enumerable.Reverse(value_arr).ToArray();
			for (var i = 0; i < progress_arr.Length; i++)
			{
				// The step easing makes the angle jump between key-frame values instead of
				// sweeping smoothly.
				rotationAnimation.InsertKeyFrame(progress_arr[i], value_arr[i], stepFunction);
			}

			_visual.StopAnimation("RotationAngleInDegrees");
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);

			_visual.StartAnimation("RotationAngleInDegrees", rotationAnimation);
			// The animation repeats forever, so this handler runs only after the rotation is
			// stopped, for example through the returned visual.
			batch.Completed += delegate {

				animationCompleteCallback?.Invoke();

				if (stop_ani_after_animation_complete)	//动画完成之后，清除item实例动画
				{
					_visual.StopAnimation("RotationAngleInDegrees");
				}

				if (backstate_after_animation_complete)
				{
					BackToInitState(_visual, MyElement);
				}
			};
			batch.End();

			return _visual;
		}


		#endregion



		#region Opacity + OffsetY
		public static void look_up_animation_prepare(this FrameworkElement MyElement)
		{
			MyElement.do_measure_ele();
			string key = "";
			uiitem_base ui_item = MyElement.DataContext as uiitem_base;
			if (ui_item != null)
				key = ui_item.id;

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			// A 1 ms looping animation pins the properties almost at once: opacity stays 0 and the
			// offset stays at the baseline until look_up_animation replaces both.
			var linear_dur = TimeSpan.FromMilliseconds(1);

			//线性变化opacity
			var linear_o = _compositor.CreateScalarKeyFrameAnimation();
			linear_o.Duration = linear_dur;

			linear_o.IterationBehavior = AnimationIterationBehavior.Forever;

			linear_o.InsertKeyFrame(0, 0);
			linear_o.InsertKeyFrame(1, 0);

			linear_o.Target = "Opacity";

			// A null callback is passed here because get_cache_offset only needs the element and
			// key.
			var beforeOffset = _visual.get_cache_offset(MyElement, null, key).Offset;
			//向上位移动画1无弹性
			var linear_offset = _compositor.CreateVector3KeyFrameAnimation();
			linear_offset.Duration = linear_dur;

			linear_offset.IterationBehavior = AnimationIterationBehavior.Forever;
			CubicBezierEasingFunction easing_fun
				= _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0.0f, 0f), new System.Numerics.Vector2(0.6f, 1f));
			// Starting 1 px below the baseline gives the group a real Offset motion.
			linear_offset.InsertKeyFrame(0, new System.Numerics.Vector3(beforeOffset.X, beforeOffset.Y + 1, 0));
			linear_offset.InsertKeyFrame(1, new System.Numerics.Vector3(beforeOffset.X, beforeOffset.Y + 0, 0), easing_fun);

			linear_offset.Target = "Offset";

			var animationGroup = _compositor.CreateAnimationGroup();
			animationGroup.Add(linear_o);
			animationGroup.Add(linear_offset);

			// Any running Opacity or Offset animation is stopped before the group starts on the
			// same properties.
			_visual.StopAnimation("Opacity");
			_visual.StopAnimation("Offset");
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			// The batch gets no Completed handler, so nothing runs when it ends.
			_visual.StartAnimationGroup(animationGroup);

			batch.End();
		}

		/// <summary>
		/// 新特性、更新按钮的动画
		/// </summary>
		public static void look_up_animation(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec= 2000)
		{
			// Repeatedly rises the element into place while fading it in; call
			// look_up_animation_prepare first to keep it hidden beforehand.
			MyElement.do_measure_ele();
			string key = "";
			uiitem_base ui_item = MyElement.DataContext as uiitem_base;
			if (ui_item != null)
				key = ui_item.id;


			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			var linear_dur = TimeSpan.FromMilliseconds(durMillSec);

			//线性变化opacity
			var linear_o = _compositor.CreateScalarKeyFrameAnimation();
			linear_o.Duration = linear_dur;

			linear_o.IterationBehavior = AnimationIterationBehavior.Forever;

			linear_o.InsertKeyFrame(0, 0);
			// Opacity reaches 1 at 40% of the loop (800 ms with the default 2000) and holds until
			// the loop restarts at 0.
			linear_o.InsertKeyFrame(0.4f, 1);
			linear_o.InsertKeyFrame(1, 1);

			linear_o.Target = "Opacity";

			var beforeOffset = _visual.get_cache_offset(MyElement, animationCompleteCallback,key).Offset;
			//向上位移动画1无弹性
			var linear_offset = _compositor.CreateVector3KeyFrameAnimation();
			linear_offset.Duration = linear_dur;

			linear_offset.IterationBehavior = AnimationIterationBehavior.Forever;
			CubicBezierEasingFunction easing_fun
				= _compositor.CreateCubicBezierEasingFunction(new System.Numerics.Vector2(0.0f, 0f), new System.Numerics.Vector2(0.6f, 1f));
			// Each loop starts 30 px below the baseline and eases up to it over the full duration.
			linear_offset.InsertKeyFrame(0, new System.Numerics.Vector3(beforeOffset.X, beforeOffset.Y + 30, 0));
			linear_offset.InsertKeyFrame(1, new System.Numerics.Vector3(beforeOffset.X, beforeOffset.Y + 0, 0), easing_fun);

			linear_offset.Target = "Offset";

			var animationGroup = _compositor.CreateAnimationGroup();
			animationGroup.Add(linear_o);
			animationGroup.Add(linear_offset);

			_visual.StopAnimation("Opacity");
			_visual.StopAnimation("Offset");
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			_visual.StartAnimationGroup(animationGroup);
			// Both animations loop forever, so this runs only after the group is stopped;
			// StopAnimationGroup then removes both at once.
			batch.Completed += delegate {
				animationCompleteCallback?.Invoke();

				if (stop_ani_after_animation_complete)	//动画完成之后，清除item实例动画
				{
					_visual.StopAnimationGroup(animationGroup);
				}

				if (backstate_after_animation_complete)
				{
					BackToInitState(_visual, MyElement);
				}
			};
			batch.End();
		}

		#endregion


		#region Opacity change
		/// <summary>
		/// 录制按钮闪烁
		/// </summary>
		public static void animation_blink_recording(this FrameworkElement MyElement, Action animationCompleteCallback, int durMillSec = 500)
		{
			// Loops the element's opacity between fully visible and invisible in sharp jumps.
			MyElement.do_measure_ele();

			var _visual = MyElement.get_ele_visual();
			var _compositor = _visual.Compositor;
			_visual.StopAnimation("Opacity");

			var blinkAnimation = _compositor.CreateScalarKeyFrameAnimation();
			blinkAnimation.Duration = TimeSpan.FromMilliseconds(500); ;
			blinkAnimation.IterationBehavior = AnimationIterationBehavior.Forever;
			var stepFunction = _compositor.CreateStepEasingFunction();

			// The step easing switches opacity at the key-frame times instead of fading: visible
			// for the first 60% of each 500 ms loop (300 ms), hidden until the end, then visible
			// again.
			blinkAnimation.InsertKeyFrame(0, 1, stepFunction);
			blinkAnimation.InsertKeyFrame(0.6f, 0, stepFunction);
			blinkAnimation.InsertKeyFrame(1, 1, stepFunction);
			blinkAnimation.Target = "Opacity";

			_visual.StopAnimation("Opacity");
			var batch = _compositor.CreateScopedBatch(Windows.UI.Composition.CompositionBatchTypes.Animation);
			_visual.StartAnimation("Opacity", blinkAnimation);

			// Because the blink loops forever, this handler runs only once the Opacity animation
			// has been stopped.
			batch.Completed += delegate {

				animationCompleteCallback?.Invoke();

				if (stop_ani_after_animation_complete)	//动画完成之后，清除item实例动画
				{
					_visual.StopAnimation("Opacity");
				}

				if (backstate_after_animation_complete)
				{
					BackToInitState(_visual, MyElement);
				}
			};
			batch.End();
		}
    }
		#endregion
	}
