/*
 * Builds a pen-stroke preview: a Viewbox uniformly scales a fixed 170 by 90 canvas holding one
 * thick green arch, so the drawing keeps its proportions at whatever size the returned grid gets.
 */
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    internal static class PenPreviewFactory
    {
        public static Grid CreatePenPreview()
        {
            var root = new Grid
            {
                Background = new SolidColorBrush(Colors.Transparent),
            };

            var viewbox = new Viewbox
            {
                Stretch = Stretch.Uniform,
            };

            var canvas = new Canvas
            {
                Width = 170,
                Height = 90,
            };

            // Round caps reach half the 14 thickness past each end, so the stroke spans x 28 to
            // 142, inside the 170-wide canvas.
            var stroke = new Path
            {
                Stroke = UiColorHelper.ToBrush(System.Drawing.Color.FromArgb(255, 104, 185, 94)),
                StrokeThickness = 14,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                StrokeLineJoin = PenLineJoin.Round,
            };

            var geometry = new PathGeometry();
            var figures = geometry.Figures;
            var figure = new PathFigure
            {
                StartPoint = new Point(35, 58),
                IsClosed = false,
            };

            var segments = figure.Segments;
            // End points both at y 58 with control points at y 30, symmetric about x 85, give one
            // arch centred on the canvas.
            segments.Add(new BezierSegment
            {
                Point1 = new Point(60, 30),
                Point2 = new Point(110, 30),
                Point3 = new Point(135, 58),
            });

            figures.Add(figure);
            stroke.Data = geometry;
            canvas.Children.Add(stroke);
            viewbox.Child = canvas;
            root.Children.Add(viewbox);
            return root;
        }
    }
}
