using Newtonsoft.Json;
using PhotoApp.UC;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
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

    /// <summary>
    /// The toast window (the first commit had only its pieces). It listens on pipe-pepe-tip-msg, where
    /// PhotoApp sends q(type, text, text2, 5000, 10000, centre x, centre y) as JSON, and shows each message
    /// as a UCMsgItem on the screen whose centre is given: green for *_OK, orange for *_Warning, red for
    /// *_Error; errors stay the longer time (10000 ms), the rest the shorter (5000 ms).
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The scaling of the screen the toasts show on (1.5 at 144 dpi).
        /// </summary>
        public static double uiscaleX = 1;

        PipeMessageService _messageService;

        public MainWindow(System.Drawing.Rectangle rect)
        {
            InitializeComponent();
            move_to(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

            _messageService = new PipeMessageService();
            _messageService.MessageReceived += OnMessageReceived;
            _messageService.StartListening();
        }

        // The centre is in physical pixels; WPF places the window in units of 96 dpi.
        void move_to(int cx, int cy)
        {
            uiscaleX = ScreenScalingHelper.GetMonitorScaling(new System.Drawing.Point(cx, cy));
            Left = cx / uiscaleX - Width / 2;
            Top = cy / uiscaleX - Height / 2;
        }

        private void OnMessageReceived(string message)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    // q's fields in their order: the names are the sender's.
                    var ps = Newtonsoft.Json.Linq.JObject.Parse(message).Properties().Select(a => a.Value).ToList();
                    var type = ps[0].ToString();
                    var msg = ps[1].ToString();
                    if (!string.IsNullOrWhiteSpace(ps[2].ToString()))
                    {
                        msg += "\r\n" + ps[2].ToString();
                    }
                    move_to((int)ps[5], (int)ps[6]);

                    Brush brush = type.EndsWith("Error") ? Brushes.Red : type.EndsWith("Warning") ? Brushes.Orange : Brushes.Green;
                    var showms = type.EndsWith("Error") ? (int)ps[4] : (int)ps[3];
                    var uc = new UCMsgItem(brush, msg);
                    sp_msgs.Children.Add(uc);
                    AnimationHelper.apply_animation_for_ui(uc, null);
                    Task.Delay(showms).ContinueWith(t => this.Dispatcher.Invoke(new Action(() => sp_msgs.Children.Remove(uc))));
                }
                catch (Exception)
                {
                }
            }));
        }
    }
}
