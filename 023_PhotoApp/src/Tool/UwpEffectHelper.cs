/*
 * Gives Grid, Border and Canvas elements a translucent background. SetEffect maps the name
 * "AcrylicBrush" to the matching ApplyAcrylicBrush extension. Each extension goes through
 * ApplyBlurWithFallback to ApplyBrushToElement with a solid black brush of alpha 150. Other effect
 * names and other element types are left unchanged. The two acrylic builders configure a blur-only
 * UWP AcrylicBrush from either the in-app backdrop or the host window backdrop.
 */
using System;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using WinMedia = Windows.UI.Xaml.Media;

namespace PhotoApp.Tool
{
    public static class UwpEffectHelper
    {
        private static bool? _isAcrylicSupported;
        /// <summary>
        /// Any int is stored; SetFallbackStrategy does not check the range.
        /// </summary>
        private static int _fallbackStrategy = 0; // 0: 使用系统色, 1: 使用棋盘格

        public static void SetFallbackStrategy(int strategy)
        {
            _fallbackStrategy = strategy;
        }

        private static WinMedia.AcrylicBrush GetAcrylicBrush_Backdrop()
        {
            var acrylicBrush = new WinMedia.AcrylicBrush();
            // Backdrop blurs what lies behind the element inside the app. A transparent tint at
            // opacity 0 leaves only the blur, and FallbackColor (black at alpha 120 of 255) is
            // shown when acrylic cannot render.
            acrylicBrush.BackgroundSource = WinMedia.AcrylicBackgroundSource.Backdrop;
            // 最简化的丙烯酸设置：完全透明
            acrylicBrush.TintColor = Windows.UI.Colors.Transparent;
            acrylicBrush.TintOpacity = 0d;
            acrylicBrush.FallbackColor = Windows.UI.Color.FromArgb(120, 0, 0, 0);
            // 禁用色调过渡动画
            acrylicBrush.TintTransitionDuration = System.TimeSpan.FromMilliseconds(0);
            return acrylicBrush;
        }

        private static WinMedia.AcrylicBrush GetAcrylicBrush_HostBackdrop()
        {
            var acrylicBrush = new WinMedia.AcrylicBrush();
            // HostBackdrop samples what lies behind the app window instead; every other setting
            // matches the Backdrop variant.
            acrylicBrush.BackgroundSource = WinMedia.AcrylicBackgroundSource.HostBackdrop;
            // 最简化的丙烯酸设置：完全透明
            acrylicBrush.TintColor = Windows.UI.Colors.Transparent;
            acrylicBrush.TintOpacity = 0d;
            acrylicBrush.FallbackColor = Windows.UI.Color.FromArgb(120, 0, 0, 0);
            // 禁用色调过渡动画
            acrylicBrush.TintTransitionDuration = System.TimeSpan.FromMilliseconds(0);
            return acrylicBrush;
        }


        /// <summary>
        /// 获取备用方案的画笔（半透明黑色）
        /// </summary>
        private static WinMedia.Brush GetFallbackBrush()
        {
            // 使用指定半透明黑色：颜色值 #96000000（96是透明度的十六进制，约为59%透明度）
            return new WinMedia.SolidColorBrush(
                Windows.UI.Color.FromArgb(150, 0, 0, 0));
        }

        /// <summary>
        /// 应用模糊效果并添加备用背景
        /// </summary>
        private static void ApplyBlurWithFallback(Windows.UI.Xaml.FrameworkElement element)
        {
            // The element gets the solid brush from GetFallbackBrush: black at alpha 150 of 255,
            // about 0.59 opacity.
            ApplyBrushToElement(element, GetFallbackBrush());
        }

        /// <summary>
        /// 将画笔应用到不同类型的元素
        /// </summary>
        private static void ApplyBrushToElement(Windows.UI.Xaml.FrameworkElement element, Windows.UI.Xaml.Media.Brush brush)
        {
            // Pattern matching on the concrete type sets Background; any other FrameworkElement is
            // left as it is.
            switch (element)
            {
                case Windows.UI.Xaml.Controls.Grid grid:
                    grid.Background = brush;
                    break;
                case Windows.UI.Xaml.Controls.Border border:
                    border.Background = brush;
                    break;
                case Windows.UI.Xaml.Controls.Canvas canvas:
                    canvas.Background = brush;
                    break;

            }
        }

        /// <summary>
        /// 为Grid元素添加模糊效果
        /// </summary>
        public static void ApplyAcrylicBrush(this Grid border)
        {
            // All three overloads share this path, so a change in ApplyBlurWithFallback changes
            // every supported element type.
            ApplyBlurWithFallback(border);
        }

        /// <summary>
        /// 为Border元素添加模糊效果
        /// </summary>
        public static void ApplyAcrylicBrush(this Border border)
        {
            ApplyBlurWithFallback(border);
        }
        /// <summary>
        /// 为Canvas元素添加模糊效果
        /// </summary>
        public static void ApplyAcrylicBrush(this Canvas border)
        {
            ApplyBlurWithFallback(border);

        }


        internal static void SetEffect(FrameworkElement fe, string effect_name)
        {
            switch (effect_name)
            {
                case "AcrylicBrush":
                    {
                        // The type test plus cast selects the overload at compile time. An element
                        // of another type, or any other effect name, gets no brush.
                        if (fe is Grid)
                        {
                            (fe as Grid).ApplyAcrylicBrush();
                        }
                        else if (fe is Border)
                        {
                            (fe as Border).ApplyAcrylicBrush();
                        }
                        else if (fe is Canvas)
                        {
                            (fe as Canvas).ApplyAcrylicBrush();
                        }
                        break;
                    }

            }


        }
    }
}
