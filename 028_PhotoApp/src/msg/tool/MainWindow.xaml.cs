using Newtonsoft.Json;
using PhotoApp.UC;
using System;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Media.Animation;

namespace msg.tool
{
    internal class AnimationHelper
    {
		public static void apply_animation_for_ui(UCMsgItem uc_new, Action callback)
		{
			var useTime = 1000;

			uc_new.Visibility = Visibility.Visible;
			uc_new.Opacity = 0;
			// The start margin is replaced at once by the margin animation's From value.
			uc_new.Margin = new Thickness(35);//慢慢往上来的效果

			DoubleAnimation opacityAnimation = new DoubleAnimation
			{
				From = 0,
				To = 1,
				Duration = TimeSpan.FromMilliseconds(useTime), // 持续时间
				EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } // 可选的缓动函数
			};

			// The top margin animates from 35 to 0, so the item slides up 35 units while fading in
			// over the same second.
			ThicknessAnimation marginAnimation = new ThicknessAnimation
			{
				From = new Thickness(0, 35, 0, 0),//慢慢往上来的效果
				To = new Thickness(0),
				Duration = TimeSpan.FromMilliseconds(useTime), // 持续时间
				EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } // 可选的缓动函数
			};

			Storyboard storyboard = new Storyboard();
			storyboard.Children.Add(opacityAnimation);
			storyboard.Children.Add(marginAnimation);

			Storyboard.SetTarget(opacityAnimation, uc_new);
			Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(UIElement.OpacityProperty));

			Storyboard.SetTarget(marginAnimation, uc_new);
			Storyboard.SetTargetProperty(marginAnimation, new PropertyPath(FrameworkElement.MarginProperty));

			// The callback runs only when the storyboard completes; a null callback is skipped.
			storyboard.Completed += (s, e) => { //动画结束时回调
				if (callback != null)
				{
					callback();
				}
			};
			// Begin must run on the UI thread that owns uc_new.
			storyboard.Begin();
		}
	}
}
