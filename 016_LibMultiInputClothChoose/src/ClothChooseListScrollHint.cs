/*
 * Keeps a tappable "scroll for more" pill visible at the bottom of a host Grid only while its
 * ScrollViewer can still move down. The constructor subscribes to the ScrollViewer's view and size
 * changes and to its content's size changes, and every one of those routes calls Update. Update
 * shows and enables the pill according to CanScrollDown. EnsureUpdatedAsync is for the first
 * layout, when the measurements may not be ready yet. A tap scrolls down by _scrollStep, clamped
 * to the scrollable height, using the same fallback estimate when ScrollableHeight is not usable.
 */
using System;
using System.Threading.Tasks;
using Windows.UI;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 部件列表的「下滑查看更多」提示：ScrollViewer 仍可向下滚动时显示，点击后向下滚动一步。
    ///
    /// 判断依据不只看 ScrollableHeight，同时兼容两种情况：
    ///   a) ScrollViewer 自己算得出 ScrollableHeight。
    ///   b) ScrollableHeight 为 0，但内容（Content 的 ActualHeight）确实大于视口。
    /// 视口高度取 ViewportHeight，为 0 时回退到 ScrollViewer 的 ActualHeight。
    /// </summary>
    internal sealed class ClothChooseListScrollHint
    {
        /// <summary>
        /// The watched ScrollViewer; never null after construction.
        /// </summary>
        private readonly ScrollViewer _scroll;

        /// <summary>
        /// Vertical distance moved per tap; only SetScrollStep changes it.
        /// </summary>
        private double _scrollStep = 120;

        public Border Host { get; }

        private ClothChooseListScrollHint(ScrollViewer scroll)
        {
            _scroll = scroll ?? throw new ArgumentNullException(nameof(scroll));
            Border hostBorder = new Border
            {
                MinWidth = 200,
                Height = 68,
                Padding = new Thickness(20, 0, 20, 0),
                CornerRadius = new CornerRadius(34),
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(88, 20, 16, 12)),
                BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(110, 255, 255, 255)),
                BorderThickness = new Thickness(1),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom,
                Margin = new Thickness(0, 0, 0, 36),
                // 先 Collapsed，由 Update 按可滚动状态显示
                Visibility = Visibility.Collapsed
            };
            // 初始不可点击，可滚动时由 Update 打开
            hostBorder.IsHitTestVisible = false;
            Host = hostBorder;
    
            // ChevronDown 朝下，提示还有更多内容
            StackPanel hintPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            hintPanel.Children.Add(new TextBlock
            {
                Text = "下滑查看更多",
                FontSize = 15,
                Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(200, 255, 255, 255)),
                VerticalAlignment = VerticalAlignment.Center
            });
            hintPanel.Children.Add(CreateChevronDown());
            hostBorder.Child = hintPanel;

            // Host 可点击 -> 向下滚动一步
            Host.Tapped += OnTapped;

            // 滚动位置或 ScrollViewer 大小变化时更新
            _scroll.ViewChanged += OnScrollViewerViewChanged;
            _scroll.SizeChanged += OnScrollSizeChanged;
            // 内容大小变化时更新
            if (_scroll.Content is FrameworkElement content)
            {
                // Only the Content present at construction time is subscribed; content assigned
                // later raises no updates through this handler.
                content.SizeChanged += OnScrollSizeChanged;
            }
        }

        public static ClothChooseListScrollHint Attach(Grid host, ScrollViewer scroll)
        {
            var it = new ClothChooseListScrollHint(scroll);
            // Host is appended as the Grid's last child, so it layers above the children added
            // before it.
            host.Children.Add(it.Host);
            return it;
        }

        public void SetScrollStep(double step)
        {
            // Zero, negative and NaN values are ignored and keep the previous step. Positive
            // infinity is accepted, and a tap then jumps straight to the clamped end.
            if (step > 0 && !double.IsNaN(step))
            {
                _scrollStep = step;
            }
        }

        public void Update()
        {
            bool canScrollDown = CanScrollDown();
            Host.Visibility = canScrollDown ? Visibility.Visible : Visibility.Collapsed;
            // 只有可滚动时才允许点击，省得用户点了什么都不发生
            Host.IsHitTestVisible = canScrollDown;
        }

        /// <summary>
        /// 反复等布局趋于稳定再判，最多 16 轮，每轮间隔 16ms；一旦可见即结束。
        /// 每轮先 <see cref="UIElement.UpdateLayout"/>，让 Update() 基于本帧已排定的量测。
        /// </summary>
        public async Task EnsureUpdatedAsync()
        {
            const int maxPasses = 16;
            // Each pass forces layout, re-evaluates and stops at the first visible result.
            // Otherwise it waits 16 ms and tries again. After 16 hidden passes, at least about 256
            // ms have gone by and one last Update settles the state.
            for (int i = 0; i < maxPasses; i++)
            {
                _scroll.UpdateLayout();
                if (_scroll.Content is FrameworkElement inner)
                {
                    inner.UpdateLayout();
                }

                Update();
                if (Host.Visibility == Visibility.Visible)
                {
                    return;
                }

                await Task.Delay(16);
            }

            Update();
        }

        /// <summary>
        /// 关键判定：
        /// 1) ScrollableHeight 有效 -> 用 ScrollViewer 自己的语义
        /// 2) ScrollableHeight 无效 -> 用「视口 vs 内容」兜底，
        ///    视口高度取 ViewportHeight，为 0 时回退到 ActualHeight
        /// </summary>
        private bool CanScrollDown()
        {
            double offset = _scroll.VerticalOffset;

            // 1) 自己算出来的 scrollable 高度
            if (_scroll.ScrollableHeight > 4)
            {
                // The 4-pixel tolerance treats "almost at the bottom" as the end. With
                // ScrollableHeight 500 and offset 497, 497 < 496 is false, so the hint hides.
                return offset < _scroll.ScrollableHeight - 4;
            }
            
            // 2) 退到「视口 vs 内容」对比
            double viewportH = _scroll.ViewportHeight > 0
                ? _scroll.ViewportHeight
                : _scroll.ActualHeight;

            if (_scroll.Content is FrameworkElement content)
            {
                // When ActualHeight is 0, the declared Height is used instead. If that is unset
                // (NaN), every comparison below is false and the method returns false.
                double contentH = content.ActualHeight > 0 ? content.ActualHeight : content.Height;
                if (viewportH > 0 && contentH > viewportH + 4)
                {
                    // With content 900, viewport 600 and offset 0, the test is 0 < 296, which is
                    // true.
                    return offset < contentH - viewportH - 4;
                }
            }

            return false;
        }

        private void OnTapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // The state is checked again because the visibility set by the last Update may be
            // stale at the moment of the tap.
            if (!CanScrollDown())
            {
                return;
            }

            // 回退高度：若 ScrollableHeight 为 0 但内容可滚动，就用「内容 - 视口」兜底
            double scrollableH = _scroll.ScrollableHeight > 4
                ? _scroll.ScrollableHeight
                : GetFallbackScrollableHeight();
            // With offset 450, step 120 and scrollable height 500, the target is min(570, 500) =
            // 500.
            double next = Math.Min(_scroll.VerticalOffset + _scrollStep, scrollableH);
            // Null leaves the horizontal offset and zoom unchanged; false keeps the scroll
            // animated.
            _scroll.ChangeView(null, next, null, false);
            // Marking the tap handled keeps it from routing on to parent elements.
            e.Handled = true;
        }

        private double GetFallbackScrollableHeight()
        {
            double viewportH = _scroll.ViewportHeight > 0
                ? _scroll.ViewportHeight
                : _scroll.ActualHeight;

            if (_scroll.Content is FrameworkElement content)
            {
                double contentH = content.ActualHeight > 0 ? content.ActualHeight : content.Height;
                // Returns content height minus viewport height, floored at 0. It returns 0 when
                // there is no FrameworkElement content.
                return Math.Max(0, contentH - viewportH);
            }
            return 0;
        }

        private static Path CreateChevronDown()
        {
            return new Path
            {
                Data = new PathGeometry
                {
                    Figures = new PathFigureCollection
                    {
                        new PathFigure
                        {
                            // Two identical V strokes, the second one 4 units lower, form a double
                            // chevron that Uniform stretch fits into 12x12.
                            StartPoint = new Point(0, 0),
                            IsClosed = false,
                            Segments = new PathSegmentCollection
                            {
                                new LineSegment { Point = new Point(5, 5) },
                                new LineSegment { Point = new Point(10, 0) }
                            }
                        },
                        new PathFigure
                        {
                            StartPoint = new Point(0, 4),
                            IsClosed = false,
                            Segments = new PathSegmentCollection
                            {
                                new LineSegment { Point = new Point(5, 9) },
                                new LineSegment { Point = new Point(10, 4) }
                            }
                        }
                    }
                },
                Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb(220, 255, 255, 255)),
                StrokeThickness = 1.8,
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Width = 12,
                Height = 12,
                Stretch = Stretch.Uniform,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(8, 0, 0, 0)
            };
        }

        private void OnScrollViewerViewChanged(object sender, ScrollViewerViewChangedEventArgs e)
        {
            Update();
        }

        private void OnScrollSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Update();
        }
    }
}
