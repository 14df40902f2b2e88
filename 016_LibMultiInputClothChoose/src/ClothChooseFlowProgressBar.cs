using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>流程进度条：每个必填小项一段，完成的段显示为绿色。</summary>
    internal sealed class ClothChooseFlowProgressBar : StackPanel
    {
        private readonly List<Border> segments = new List<Border>();

        public ClothChooseFlowProgressBar()
        {
            Orientation = Orientation.Horizontal;
            HorizontalAlignment = HorizontalAlignment.Center;
        }

        public void SetSegmentCount(int count)
        {
            Children.Clear();
            segments.Clear();
            for (int i = 0; i < count; i++)
            {
                var seg = new Border
                {
                    Width = 48,
                    Height = 10,
                    CornerRadius = new CornerRadius(5),
                    Margin = new Thickness(4, 0, 4, 0)
                };
                segments.Add(seg);
                Children.Add(seg);
                SetDone(i, false);
            }
        }

        public void SetDone(int index, bool done)
        {
            if (index < 0 || index >= segments.Count) return;
            segments[index].Background = new SolidColorBrush(done
                ? ClothChooseAccentColors.SuccessGreenBright
                : Windows.UI.Color.FromArgb(90, 255, 255, 255));
        }
    }
}
