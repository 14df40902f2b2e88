/*
 * Hosts a single DrawingVisual inside a FrameworkElement so it can be placed in a layout. The
 * VisualCollection makes the host its parent, and the two overrides report that one child to WPF
 * for rendering and hit testing. The visual is public so callers can redraw it; it starts as a
 * blue 220×220 square at (150,150).
 */
using System.Windows;
using System.Windows.Media;

namespace Tool.Ani
{
    public class MyVisualHost : FrameworkElement
    {
        private VisualCollection _children;
        public DrawingVisual Content;

        public MyVisualHost()
        {
            _children = new VisualCollection(this);
            Content = CreateDrawingVisual();
            _children.Add(Content);
        }

        private DrawingVisual CreateDrawingVisual()
        {
            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                dc.DrawRectangle(Brushes.Blue, null, new Rect(150, 150, 220, 220));
            }
            return dv;
        }

        protected override int VisualChildrenCount
        {
            get { return _children.Count; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _children[index];
        }
    }
}
