/*
 * Fakes a shadow frame from one prepared bitmap: the Grid, sized from the item, is split into a
 * 2×2 layout and four unstretched copies of imgBg are each pinned to one corner. Negative margins
 * push every copy outward past the grid's edges, so the outer band of the bitmap shows around the
 * item. Stretch.None keeps each copy at the bitmap's natural size, so the corners are not
 * distorted.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC
{
    public class Effect_Shadow_Layer_Fake : Grid
    {
        public Effect_Shadow_Layer_Fake(System.uiitem_base item, Windows.UI.Xaml.Media.Imaging.BitmapImage imgBg, int imgBgMargin)
        {
            try
            {
                this.Width = item.width;
                this.Height = item.height;

                var imgGap = 2;
                // Each copy is pulled 2 pixels less far out than the given margin, e.g. 20 becomes
                // 18, so its outer edges sit 18 pixels beyond the grid.
                imgBgMargin -= imgGap;

                var grid = this;
                // Default star sizing splits the grid into equal halves, giving one quadrant to
                // each corner copy.
                grid.ColumnDefinitions.Add(new ColumnDefinition());
                grid.ColumnDefinitions.Add(new ColumnDefinition());

                grid.RowDefinitions.Add(new RowDefinition());
                grid.RowDefinitions.Add(new RowDefinition());

                {
                    // Top-left copy: negative left and top margins, and Grid.Row and Grid.Column
                    // keep their default 0.
                    var img = new Image()
                    {
                        Stretch = Stretch.None,
                        Source = imgBg,
                        Margin = new Thickness(-imgBgMargin, -imgBgMargin, 0, 0),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Top,
                    };

                    grid.Children.Add(img);
                }

                {
                    // Top-right copy, aligned right in column 1 and pushed out through negative
                    // right and top margins.
                    var img = new Image()
                    {
                        Stretch = Stretch.None,
                        Source = imgBg,
                        Margin = new Thickness(0, -imgBgMargin, -imgBgMargin, 0),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Top,
                    };

                    Grid.SetColumn(img, 1);

                    grid.Children.Add(img);
                }

                {
                    // Bottom-right copy in row 1, column 1, pushed out to the right and downward.
                    var img = new Image()
                    {
                        Stretch = Stretch.None,
                        Source = imgBg,
                        Margin = new Thickness(0, 0, -imgBgMargin, -imgBgMargin),
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Bottom,
                    };

                    Grid.SetColumn(img, 1);
                    Grid.SetRow(img, 1);

                    grid.Children.Add(img);
                }

                {
                    // Bottom-left copy; SetColumn(img, 0) only restates the default column.
                    var img = new Image()
                    {
                        Stretch = Stretch.None,
                        Source = imgBg,
                        Margin = new Thickness(-imgBgMargin, 0, 0, -imgBgMargin),
                        HorizontalAlignment = HorizontalAlignment.Left,
                        VerticalAlignment = VerticalAlignment.Bottom,
                    };

                    Grid.SetColumn(img, 0);
                    Grid.SetRow(img, 1);

                    // Children are drawn in the order added, so wherever copies overlap the later
                    // one shows on top.
                    grid.Children.Add(img);
                }
            }
            catch (Exception ex)
            {
                // A failure keeps whatever copies were already added; the error is only logged.
                System.Loger.error(ex);
            }
        }
    }
}
