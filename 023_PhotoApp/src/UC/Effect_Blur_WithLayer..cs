/*
 * Lays a dark, frosted layer over a given element: a Grid sized from the item holds the element
 * and, above it, a Border painted with an acrylic brush that samples what lies behind it.
 * FilterInfo is a separate holder for a filter's type, name and translated name.
 */
using System;
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace PhotoApp.UC
{
    public class FilterInfo
    {
        //
        // 摘要:
        //     滤镜类型
        public PhotoApp.Tool.FilterType Type { get; set; }
        //
        // 摘要:
        //     滤镜名称
        public string Name { get; set; }

        //
        // 摘要:
        //     翻译名称
        public string NameTrans { get; set; }
    }

    public class Effect_Blur_WithLayer : Grid
    {
        public Effect_Blur_WithLayer(System.uiitem_base item, FrameworkElement fe)
        {
            try
            {
                this.Width = item.width;
                this.Height = item.height;
                this.Children.Add(fe);


                // Added after fe so it is drawn over it; the Backdrop acrylic then blurs fe and
                // anything beneath the grid.
                Windows.UI.Xaml.Controls.Border bd = new Windows.UI.Xaml.Controls.Border();
                this.Children.Add(bd);
                bd.Opacity = 1;
                bd.Background = GetBackdrop( 80 );
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// 透射效果背景
        /// </summary>
        /// <returns></returns>
        private AcrylicBrush GetBackdrop(byte blackAlpha = 0)
        {
            try
            {
                AcrylicBrush backdrop = new AcrylicBrush();
                backdrop.BackgroundSource = AcrylicBackgroundSource.Backdrop;

                // Builds colour text with blackAlpha first and three zero channels, e.g. 80 gives
                // "80,0,0,0"; with the default 0 the text is "0,0,0,0".
                backdrop.TintColor = StaticToolUwp.ToColor_Uwp(blackAlpha + ",0,0,0");

                return backdrop;
            }
            catch ( Exception ex )
            {
                System.Loger.error(ex);
                return null;
            }
        }
    }
}
