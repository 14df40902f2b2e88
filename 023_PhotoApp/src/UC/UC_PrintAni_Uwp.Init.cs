using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;

namespace PhotoApp.UC
{
    public partial class UC_PrintAni_Uwp
    {
        /// <summary>
        /// Builds the layers in code, as Tool.Ani's WPF UC_PrintAni declares them in XAML: gridroot with
        /// the back photo (d3Back) as background and the back border over it, d3ForeBg holding the
        /// front photo d3Fore and its border d3Fore_border (the front is revealed by ApplyClip), and
        /// the divider gridLine (hidden until the reveal) with its drag handle vb_ell.
        /// </summary>
        private void do_init(int ui_width, int ui_height)
        {
            d3Back = new ImageBrush { Stretch = Stretch.Fill };
            gridroot = new Grid { Width = ui_width, Height = ui_height, Background = d3Back };
            gridroot.PointerPressed += gridroot_PointerPressed;

            d3BackBorder = new Border { Width = ui_width, Height = ui_height };
            gridroot.Children.Add(d3BackBorder);

            d3ForeBg = new Grid { Width = ui_width, Height = ui_height, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Left, Background = new SolidColorBrush(Colors.Transparent) };
            d3Fore = new Image { Stretch = Stretch.Fill, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Left };
            d3Fore_border = new Image { Width = ui_width, Height = ui_height, Stretch = Stretch.Fill, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Left };
            d3ForeBg.Children.Add(d3Fore);
            d3ForeBg.Children.Add(d3Fore_border);
            gridroot.Children.Add(d3ForeBg);

            gridLine = new Grid { Width = 2, Height = ui_height, HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment.Left, Opacity = 0 };
            gridLine.Children.Add(new Rectangle { Fill = new SolidColorBrush(Colors.White) });
            stf = new ScaleTransform { ScaleX = 1, ScaleY = 1 };
            var ell = new Grid { Width = 30, Height = 30 };
            ell.Children.Add(new Ellipse { Fill = new SolidColorBrush(Colors.White), Stroke = new SolidColorBrush(Colors.Gray), StrokeThickness = 1 });
            ell.Children.Add(new Polygon { Points = { new Windows.Foundation.Point(12, 10), new Windows.Foundation.Point(6, 15), new Windows.Foundation.Point(12, 20) }, Fill = new SolidColorBrush(Colors.Gray) });
            ell.Children.Add(new Polygon { Points = { new Windows.Foundation.Point(18, 10), new Windows.Foundation.Point(24, 15), new Windows.Foundation.Point(18, 20) }, Fill = new SolidColorBrush(Colors.Gray) });
            vb_ell = new Viewbox
            {
                Width = 30,
                Height = 30,
                Margin = new Thickness(-14, 0, -14, 0),
                VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment.Center,
                RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5),
                RenderTransform = stf,
                Child = ell,
            };
            vb_ell.PointerPressed += vb_ell_PointerPressed;
            gridLine.Children.Add(vb_ell);
            gridroot.Children.Add(gridLine);

            Children.Add(gridroot);
            PointerMoved += UC_PrintAni_Uwp_PointerMoved;
            PointerReleased += UC_PrintAni_Uwp_PointerReleased;
            RegisterPropertyChangedCallback(WidthProperty, OnWidthChanged);
            RegisterPropertyChangedCallback(HeightProperty, OnWidthChanged);

            // Nothing of the front photo shows until the reveal runs.
            ApplyClip(d3ForeBg, 0);
            api_init();
        }
    }
}
