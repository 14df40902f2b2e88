using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Demo.BadgePrint.WPF.Pages.WPF
{
    public enum MessageIconType
    {
        Success,
        Info,
        Warning,
        Error,
    }

    /// <summary>
    /// The round status icon of the "设置已保存" notice: a coloured disc with a mark for the type;
    /// IsAnimating makes it pulse.
    /// </summary>
    public class UC_MessageIcon : Grid
    {
        readonly Ellipse disc = new Ellipse();
        readonly TextBlock mark = new TextBlock() { Foreground = Brushes.White, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        MessageIconType iconType = MessageIconType.Success;
        bool isAnimating;

        public UC_MessageIcon()
        {
            Children.Add(disc);
            Children.Add(mark);
            Update();
        }

        public MessageIconType IconType
        {
            get { return iconType; }
            set { iconType = value; Update(); }
        }

        public bool IsAnimating
        {
            get { return isAnimating; }
            set
            {
                isAnimating = value;
                if (value)
                    BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0.4, new Duration(System.TimeSpan.FromSeconds(0.6))) { AutoReverse = true, RepeatBehavior = RepeatBehavior.Forever });
                else
                    BeginAnimation(OpacityProperty, null);
            }
        }

        void Update()
        {
            switch (iconType)
            {
                case MessageIconType.Success: disc.Fill = new SolidColorBrush(Color.FromRgb(0x4C, 0xAF, 0x50)); mark.Text = "✓"; break;
                case MessageIconType.Info: disc.Fill = new SolidColorBrush(Color.FromRgb(0x21, 0x96, 0xF3)); mark.Text = "i"; break;
                case MessageIconType.Warning: disc.Fill = new SolidColorBrush(Color.FromRgb(0xFF, 0x98, 0x00)); mark.Text = "!"; break;
                default: disc.Fill = new SolidColorBrush(Color.FromRgb(0xF4, 0x43, 0x36)); mark.Text = "✕"; break;
            }
        }
    }
}
