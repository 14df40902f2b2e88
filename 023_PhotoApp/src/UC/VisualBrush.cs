/*
 * Exposes a XAML element's live rendering as a brush. Setting SourceElement wraps the element's
 * composition visual in a visual surface and a surface brush, which become this brush's
 * CompositionBrush. The surface size starts from the element's declared Width and Height and then
 * follows its SizeChanged events.
 */
using System;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Graphics.Capture;
using Windows.System;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Input;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

namespace PhotoApp.UC
{
    public class VisualBrush : XamlCompositionBrushBase
    {
        public FrameworkElement SourceElement
        {
            get { return (FrameworkElement)GetValue(SourceElementProperty); }
            set { SetValue(SourceElementProperty, value); }
        }

        /// <summary>
        /// The change callback rebuilds the brush each time the value changes, including when it is
        /// set back to null.
        /// </summary>
        public static readonly DependencyProperty SourceElementProperty =
            DependencyProperty.Register(nameof(SourceElement), typeof(FrameworkElement), typeof(VisualBrush), new PropertyMetadata(null, OnSourceElementChanged));

        private static void OnSourceElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var brush = (VisualBrush)d;
            brush.UpdateBrush();
        }

        private void UpdateBrush()
        {
            try
            {
                if (SourceElement == null)
                {
                    // A null source leaves no CompositionBrush set.
                    base.CompositionBrush = null;
                    return;
                }

                // 获取当前合成器
                var compositor = Window.Current.Compositor;

                // 创建一个可视化表面
                var visualSurface = compositor.CreateVisualSurface();

                // 获取源控件的 Visual
                var sourceVisual = ElementCompositionPreview.GetElementVisual(SourceElement);

                // 设置可视化表面的源 Visual 和大小
                visualSurface.SourceVisual = sourceVisual;
                // The declared Width and Height may be unset here; the SizeChanged handler below
                // replaces them with the laid-out size.
                visualSurface.SourceSize = new Vector2((float)SourceElement.Width, (float)SourceElement.Height);
                
                // 创建一个表面画刷，并将可视化表面作为其纹理
                var surfaceBrush = compositor.CreateSurfaceBrush(visualSurface);

                // 设置画刷的 CompositionBrush
                base.CompositionBrush = surfaceBrush;

                //尺寸改变时
                SourceElement.SizeChanged += (s, e) =>
                {
                    // Keeps the surface's source size equal to the element's actual size after
                    // each layout change.
                    visualSurface.SourceSize = new Vector2((float)e.NewSize.Width, (float)e.NewSize.Height);
                };

            }
            catch (Exception ext)
            {
                Loger.error(ext);
            }
        }


    }
}
