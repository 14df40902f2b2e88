/*
 * Wraps an element in a grid of the same size with an empty, optionally rounded border behind it,
 * then attaches a composition drop shadow to that border so the shadow shows around the element.
 * ApplyShadow builds the shadow sprite and keeps it sized to the border.
 */
using System;
using System.Numerics;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media.Imaging;

namespace PhotoApp.UC
{
    public class Effect_Shadow_WithLayer : Grid
    {
        /// <summary>创建 带有投影层的容器</summary>
        public Effect_Shadow_WithLayer(FrameworkElement fe, int corner = 0)
        {
            try
            {
                Width = fe.Width;
                Height = fe.Height;
                Children.Add(fe);
                Border bd = new Border { CornerRadius = new CornerRadius(corner) };
                // Inserting at index 0 puts the border below fe in z-order, so the shadow is drawn
                // under the content.
                Children.Insert(0, bd);
                ApplyShadow(bd, 15, 5, .6f);
            }
            catch (Exception ext)
            {
                // Errors are logged and swallowed, so a failure leaves a partly built container
                // rather than throwing to the caller.
                Loger.error(ext);
            }
        }
        private void ApplyShadow(FrameworkElement element, float blurRadius = 15, float offset = 5, float opacity = .5f)
        {
            try
            {
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;
                var dropShadow = compositor.CreateDropShadow();
                dropShadow.Offset = new Vector3(offset, offset, 0);
                dropShadow.BlurRadius = blurRadius;
                // Opacity is scaled to 0–255 and clamped; .6f gives 153, which leads the comma
                // string and is followed by three zeros.
                dropShadow.Color = StaticToolUwp.ToColor_Uwp(Math.Max(0, Math.Min(255, (int)(255 * opacity))) + ",0,0,0");
                var spriteVisual = compositor.CreateSpriteVisual();
                spriteVisual.Size = new Vector2((float)element.Width, (float)element.Height);
                spriteVisual.Shadow = dropShadow;
                ElementCompositionPreview.SetElementChildVisual(element, spriteVisual);
                //尺寸改变时
                element.SizeChanged += (s, args) =>
                {
                    // The sprite starts at the declared Width and Height; this handler resets it
                    // to the laid-out size after each resize, so the shadow follows the border.
                    spriteVisual.Size = new Vector2((float)args.NewSize.Width, (float)args.NewSize.Height);
                };
            }
            catch (Exception ext)
            {
                Loger.error(ext);
            }
        }
    }
}
