/*
 * Gives a Grid sized from the item a composition drop shadow: the constructor adds a rounded
 * Border, then ApplyShadow hangs a SpriteVisual carrying a DropShadow off the grid's own visual
 * and keeps that sprite's size in step with the grid.
 */
using System;
using System.Linq;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Media;
using Windows.UI.Composition;

namespace PhotoApp.UC
{
    public class Effect_Shadow_Layer : Grid
    {
        public Effect_Shadow_Layer(System.uiitem_base item)
        {
            try
            {
                this.Width = item.width;
                this.Height = item.height;

                Windows.UI.Xaml.Controls.Border bd = new Windows.UI.Xaml.Controls.Border()
                {
                    CornerRadius = new CornerRadius(item.corner)
                };

                this.Children.Add(bd);

                // Width and Height must be set before this call, because ApplyShadow reads
                // element.Width and element.Height for the sprite's first size.
                ApplyShadow(this, 15f, 5f, 0.8f);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        // 投影效果
        private void ApplyShadow(FrameworkElement element , float blurRadius = 15f, float offset = 5f , float opacity = 0.5f)
        {
            try
            {
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;

                var dropShadow = compositor.CreateDropShadow();
                dropShadow.Offset = new System.Numerics.Vector3(offset, offset, 0);
                dropShadow.BlurRadius = blurRadius;
                // Opacity becomes an alpha byte clamped to 0–255, e.g. 0.8 gives (int)204.0 = 204
                // and the text "204,0,0,0", while 1.5 would clamp to 255.
                dropShadow.Color = StaticToolUwp.ToColor_Uwp(Math.Max(0 , Math.Min(255 , (int)(255 * opacity))) + ",0,0,0" );

                SpriteVisual spriteVisual = compositor.CreateSpriteVisual();
                spriteVisual.Size = new System.Numerics.Vector2((float)element.Width , (float)element.Height);
                spriteVisual.Shadow = dropShadow;

                // Attaches the sprite as the element's child visual, so the shadow is composed
                // with the grid without joining the XAML tree.
                ElementCompositionPreview.SetElementChildVisual(element, spriteVisual);

                // Later resizes reach the sprite only through this handler; without it the shadow
                // would keep its first size.
                element.SizeChanged += (s , args) =>
                {
                    spriteVisual.Size = new System.Numerics.Vector2( (float)args.NewSize.Width , (float)args.NewSize.Height );
                };
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }
    }
}
