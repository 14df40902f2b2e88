/*
 * Builds a grid the size of the given element and places a 2×2 layer behind it. The layer holds
 * four copies of one bitmap, each pinned to a different outer corner and pushed outward, so the
 * bitmap's edges frame the element. ApplyShadow is a separate helper that attaches a composition
 * drop shadow to an element and resizes it with that element.
 */
using System;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Hosting;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC
{
    public class Effect_Shadow_WithLayer_Fake : Grid
    {
        public Effect_Shadow_WithLayer_Fake(FrameworkElement fe, BitmapImage imgBg, int imgBgMargin)
        {
            try
            {
                Width = fe.Width;
                Height = fe.Height;
                // The container copies fe's declared Width and Height, so an element without
                // explicit sizes leaves the container's sizes unset (NaN) as well.
                Children.Add(fe);
                Grid grid = new Grid();
                //2*2
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                // Two default star-sized columns and two rows split the area into equal quadrants,
                // one for each corner copy.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());
                //左上
                var img = new Image
                {
                    Stretch = Windows.UI.Xaml.Media.Stretch.None,
                    Source = imgBg,
                    Margin = new Thickness(-imgBgMargin, -imgBgMargin, -1, -1),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                // Stretch.None keeps the bitmap at its own pixel size. The outer margins of
                // -imgBgMargin push it past the left and top edges (with 20, by 20 px), while the
                // inner sides get only -1, which widens its slot one pixel toward the centre.
                grid.Children.Add(img);
                //右上
                img = new Image
                {
                    Stretch = Windows.UI.Xaml.Media.Stretch.None,
                    Source = imgBg,
                    Margin = new Thickness(-1, -imgBgMargin, -imgBgMargin, -1),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                };
                // The remaining copies follow the same pattern: alignment and the large negative
                // margins always point at the cell's outer corner, and SetColumn/SetRow pick the
                // matching quadrant.
                Grid.SetColumn(img, 1);
                grid.Children.Add(img);
                //右下
                img = new Image
                {
                    Stretch = Windows.UI.Xaml.Media.Stretch.None,
                    Source = imgBg,
                    Margin = new Thickness(-1, -1, -imgBgMargin, -imgBgMargin),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };
                Grid.SetColumn(img, 1);
                Grid.SetRow(img, 1);
                grid.Children.Add(img);
                //左下
                img = new Image
                {
                    Stretch = Windows.UI.Xaml.Media.Stretch.None,
                    Source = imgBg,
                    Margin = new Thickness(-imgBgMargin, -1, -1, -imgBgMargin),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Bottom,
                };
                Grid.SetColumn(img, 0);
                Grid.SetRow(img, 1);
                grid.Children.Add(img);
                // Inserted at index 0, so the corner layer renders beneath fe, which was added
                // first.
                Children.Insert(0, grid);
            }
            catch (Exception ext)
            {
                // Errors are logged and swallowed, so a failure leaves a partly built container
                // instead of throwing.
                Loger.error(ext);
            }
        }
        /// <summary>
        /// Attaches a drop shadow by hosting a sprite visual as the element's composition child.
        /// The offset is applied equally on X and Y, and the default .5f opacity becomes 127 after
        /// scaling by 255 and clamping to 0–255.
        /// </summary>
        private void ApplyShadow(FrameworkElement element, float blurRadius = 15, float offset = 5, float opacity = .5f)
        {
            try
            {
                var visual = ElementCompositionPreview.GetElementVisual(element);
                var compositor = visual.Compositor;
                var dropShadow = compositor.CreateDropShadow();
                dropShadow.Offset = new Vector3(offset, offset, 0);
                dropShadow.BlurRadius = blurRadius;
                dropShadow.Color = StaticToolUwp.ToColor_Uwp(Math.Max(0, Math.Min(255, (int)(255 * opacity))) + ",0,0,0");
                var spriteVisual = compositor.CreateSpriteVisual();
                spriteVisual.Size = new Vector2((float)element.Width, (float)element.Height);
                spriteVisual.Shadow = dropShadow;
                ElementCompositionPreview.SetElementChildVisual(element, spriteVisual);
                //尺寸改变时
                element.SizeChanged += (s, args) =>
                {
                    // Resizes the shadow sprite to the element's new layout size after every
                    // SizeChanged.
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
