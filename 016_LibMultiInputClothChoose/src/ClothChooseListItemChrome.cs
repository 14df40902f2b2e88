/*
 * Builds the visual shell for one selectable list item: a fixed-size Grid holding a stretching
 * content Border and a round check-mark badge overlaid in its top-right corner. Create stores the
 * finished object in the Grid's Tag, so an event handler that only receives the Grid as sender can
 * get it back through FromSender. ApplySelection then shows the selected state by swapping the
 * content background brush and showing or hiding the badge. The expected order is Create once per
 * item, then FromSender followed by ApplySelection whenever the selection changes.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// Keeps the three elements of one item together; instances only come from Create because the
    /// constructor is private.
    /// </summary>
    internal sealed class ClothChooseListItemChrome
    {
        public Grid Shell { get; }

        public Border ContentHost { get; }

        public Border SelectionBadge { get; }

        private ClothChooseListItemChrome(Grid shell, Border contentHost, Border selectionBadge)
        {
            Shell = shell;
            ContentHost = contentHost;
            SelectionBadge = selectionBadge;
        }

        public static ClothChooseListItemChrome Create(double width, double height)
        {
            Grid shell = new Grid
            {
                Width = width,
                Height = height
            };

            Border contentHost = new Border
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch
            };
            // The badge's size and margin follow the item's width and height.
            Border badge = CreateSelectionBadge(width, height);

            // The content is added before the badge, so the badge draws on top of the content in
            // the Grid.
            shell.Children.Add(contentHost);
            shell.Children.Add(badge);

            ClothChooseListItemChrome chrome = new ClothChooseListItemChrome(shell, contentHost, badge);
            // FromSender relies on this Tag, and the return value is read back from it, so it is
            // the object the Grid now carries.
            shell.Tag = chrome;
            return (ClothChooseListItemChrome)shell.Tag;
        }

        public static ClothChooseListItemChrome FromSender(object sender)
        {
            // Returns null when the sender is not a Grid or its Tag holds something other than a
            // chrome object.
            return (sender as Grid)?.Tag as ClothChooseListItemChrome;
        }

        public static void ApplySelection(ClothChooseListItemChrome chrome, bool selected, ImageBrush normalBrush, ImageBrush selectedBrush)
        {
            // A null chrome is ignored, so a FromSender result can be passed in without checking
            // it.
            if (chrome == null)
            {
                return;
            }

            // Either brush may be null; the Background then simply takes that value.
            chrome.ContentHost.Background = selected ? selectedBrush : normalBrush;
            chrome.SelectionBadge.Visibility = selected ? Visibility.Visible : Visibility.Collapsed;
        }

        private static Border CreateSelectionBadge(double itemWidth, double itemHeight)
        {
            // The badge scales with the shorter side, floored at 1. At 300x400 the axis is 300,
            // 300*0.13 = 39 gives the badge size, and max(22, 18) gives a margin of 22. A 200 side
            // gives 26, which rises to 34; a 500 side gives 65, which is capped at 46, with a
            // margin of 30.
            double axis = System.Math.Max(1, System.Math.Min(itemWidth, itemHeight));
            double badgeSize = System.Math.Max(34, System.Math.Min(46, axis * 0.13));
            double margin = System.Math.Max(22, axis * 0.06);

            Viewbox iconViewbox = new Viewbox
            {
                Width = badgeSize * 0.46,
                Height = badgeSize * 0.46,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                Child = new Path
                {
                    Data = new PathGeometry
                    {
                        Figures = new PathFigureCollection
                        {
                            new PathFigure
                            {
                                // The two strokes form a check mark in a small local coordinate
                                // space. Uniform stretch fits it into a Viewbox that is 46% of the
                                // badge size.
                                StartPoint = new Point(2, 7),
                                IsClosed = false,
                                Segments = new PathSegmentCollection
                                {
                                    new LineSegment { Point = new Point(6, 11) },
                                    new LineSegment { Point = new Point(14, 3) }
                                }
                            }
                        }
                    },
                    Stroke = new SolidColorBrush(Windows.UI.Colors.White),
                    StrokeThickness = 3,
                    StrokeLineJoin = PenLineJoin.Round,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Stretch = Stretch.Uniform
                }
            };

            // 白色描边圆 + 绿色渐变底，中间白色对勾
            return new Border
            {
                Width = badgeSize,
                Height = badgeSize,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, margin, margin, 0),
                CornerRadius = new CornerRadius(badgeSize / 2),
                BorderBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 255, 255)),
                BorderThickness = new Thickness(3),
                Background = new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0),
                    EndPoint = new Point(1, 1),
                    GradientStops =
                    {
                        new GradientStop { Color = ClothChooseAccentColors.SuccessGreenGlow, Offset = 0 },
                        new GradientStop { Color = ClothChooseAccentColors.SuccessGreenBright, Offset = 0.5 },
                        new GradientStop { Color = ClothChooseAccentColors.SuccessGreenMid, Offset = 1 }
                    }
                },
                Child = iconViewbox,
                Visibility = Visibility.Collapsed,
                IsHitTestVisible = false
            };
        }
    }
}
