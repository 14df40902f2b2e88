/*
 * Builds circular plus badges as XAML Borders and resizes existing ones. Create maps the size
 * option to a ClothDrawToolsLayout width for CreateSized, which centres a crossed-rectangle plus
 * in a grey-outlined circle and places it. ApplyLayoutToBadge later resizes and re-margins an
 * existing badge in place.
 */
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    internal static class ClothChoosePlusBadgeFactory
    {
        public enum PlusBadgeSize
        {
            Small,
            Large,
        }

        public enum PlusBadgePlacement
        {
            CornerTopRight,
            InlineLeading,
        }

        /// <summary>
        /// Both parameters are optional, so a bare call gives a small top-right badge; any size
        /// other than Large gets the small width.
        /// </summary>
        public static Border Create(PlusBadgeSize size = PlusBadgeSize.Small, PlusBadgePlacement placement = PlusBadgePlacement.CornerTopRight)
        {
            if (size == PlusBadgeSize.Large)
            {
                return CreateSized(ClothDrawToolsLayout.PlusBadgeLargeSize, placement);
            }

            return CreateSized(ClothDrawToolsLayout.PlusBadgeSmallSize, placement);
        }

        private static Border CreateSized(double width, PlusBadgePlacement placement)
        {
            // Half the width as corner radius turns the square Border into a circle, e.g. width 24
            // gives radius 12.
            double radius = width / 2.0;
            SolidColorBrush plusFill = new SolidColorBrush(Color.FromArgb(0xFF, 0x60, 0x60, 0x60));

            // The glyph has two fixed scales: up to width 22 an 8-unit arm with 1.6 bars, above it
            // an 11-unit arm with 2.0 bars, e.g. width 30 gives 11 and 2.0.
            double armLength = width <= 22.0 ? 8.0 : 11.0;
            double barThickness = width <= 22.0 ? 1.6 : 2.0;
            // The stretching grid fills the border so the centred plus lands in the middle of the
            // circle.
            var plusGrid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
            };
            plusGrid.Children.Add(CreatePlusShape(armLength, barThickness, plusFill));

            var border = new Border
            {
                Width = width,
                Height = width,
                CornerRadius = new CornerRadius(radius),
                Background = new SolidColorBrush(Color.FromArgb(0xFF, 0xF5, 0xF5, 0xF5)),
                BorderBrush = new SolidColorBrush(Color.FromArgb(0xFF, 0x70, 0x70, 0x70)),
                BorderThickness = new Thickness(1),
                Child = plusGrid,
            };

            // Inline placement centres the badge in its slot with a right gap before following
            // content; any other placement pins it to the top-right corner with top and right
            // offsets.
            if (placement == PlusBadgePlacement.InlineLeading)
            {
                border.HorizontalAlignment = HorizontalAlignment.Center;
                border.VerticalAlignment = VerticalAlignment.Center;
                border.Margin = new Thickness(0, 0, ClothDrawToolsLayout.PlusBadgeInlineMarginRight, 0);
            }
            else
            {
                border.HorizontalAlignment = HorizontalAlignment.Right;
                border.VerticalAlignment = VerticalAlignment.Top;
                border.Margin = new Thickness(0, ClothDrawToolsLayout.PlusBadgeCornerMarginTop, ClothDrawToolsLayout.PlusBadgeCornerMarginRight, 0);
            }
            return border;
        }

        /// <summary>
        /// Both rectangles span the full arm length and are centred on both axes, so they cross at
        /// the midpoint as a symmetric plus.
        /// </summary>
        private static Grid CreatePlusShape(double armLength, double thickness, Brush fill)
        {
            var grid = new Grid
            {
                Width = armLength,
                Height = armLength,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };

            var horizontal = new Rectangle
            {
                Width = armLength,
                Height = thickness,
                Fill = fill,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
            };
            grid.Children.Add(horizontal);

            var vertical = new Rectangle
            {
                Width = thickness,
                Height = armLength,
                Fill = fill,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
            };
            grid.Children.Add(vertical);

            return grid;
        }

        public static void ApplyLayoutToBadge(
            Border badge,
            PlusBadgeSize size,
            PlusBadgePlacement placement)
        {
            // A null badge is ignored rather than throwing.
            if (badge == null)
            {
                return;
            }
            // Only size, radius and margin change here; alignment and the plus glyph's arm length
            // and thickness keep the values set when the badge was built.
            double width = size == PlusBadgeSize.Large ? ClothDrawToolsLayout.PlusBadgeLargeSize : ClothDrawToolsLayout.PlusBadgeSmallSize;
            badge.Width = width;
            badge.Height = width;
            badge.CornerRadius = new CornerRadius(width / 2.0);
            if (placement == PlusBadgePlacement.InlineLeading)
            {
                badge.Margin = new Thickness(0, 0, ClothDrawToolsLayout.PlusBadgeInlineMarginRight, 0);
            }
            else
            {
                badge.Margin = new Thickness(0, ClothDrawToolsLayout.PlusBadgeCornerMarginTop, ClothDrawToolsLayout.PlusBadgeCornerMarginRight, 0);
            }
        }
    }
}
