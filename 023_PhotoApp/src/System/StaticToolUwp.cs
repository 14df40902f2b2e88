/*
 * Extension methods that turn comma- and semicolon-separated text into UWP XAML values: Thickness,
 * Color, and solid or two-stop linear gradient brushes. ToBrush_Uwp builds on the string
 * ToColor_Uwp, which parses bytes and hands them to the byte-array ToColor_Uwp. Numeric parts of
 * thicknesses and gradient points go through StaticTool.ValDb. Short or null input yields a
 * transparent colour or a default value.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media;
using static System.StaticTool;

namespace System
{
    public static class StaticToolUwp
    {
        /// <summary>
        /// One value gives equal sides, so "10" becomes 10 on every side. Otherwise the first four
        /// values are left, top, right and bottom, so "1,2,3,4" gives left 1, top 2, right 3,
        /// bottom 4. Input must hold one value or at least four, because with two or three the read
        /// of sizevs[3] throws; values past the fourth are ignored.
        /// </summary>
        public static Thickness ToThickness_Uwp(this string uiitem)
        {
            if (uiitem == null)
                return default(Thickness);
            double[] sizevs = uiitem.Split(',').Select(a => StaticTool.ValDb(a)).ToArray();
            if (sizevs.Length == 1)
                return new Thickness(sizevs[0]);
            else
                return new Thickness(sizevs[0], sizevs[1], sizevs[2], sizevs[3]);
        }
        /// <summary>
        /// Three bytes are RGB made fully opaque, so {255,0,0} gives opaque red. Four bytes are
        /// read alpha first, so {128,0,0,255} gives half-transparent blue. Any other length, and
        /// null, gives transparent black.
        /// </summary>
        public static global::Windows.UI.Color ToColor_Uwp(this byte[] uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return global::Windows.UI.Color.FromArgb(0, 0, 0, 0);
            else if (uiitem.Length == 3)
                return global::Windows.UI.Color.FromArgb(255, uiitem[0], uiitem[1], uiitem[2]);
            else if (uiitem.Length == 4)
                return global::Windows.UI.Color.FromArgb(uiitem[0], uiitem[1], uiitem[2], uiitem[3]);
            else
                return global::Windows.UI.Color.FromArgb(0, 0, 0, 0);
        }
        /// <summary>
        /// Each comma-separated part must be an integer from 0 to 255, since byte.Parse throws on
        /// other text or larger values instead of falling back. Strings shorter than three
        /// characters return transparent.
        /// </summary>
        public static global::Windows.UI.Color ToColor_Uwp(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
                return global::Windows.UI.Color.FromArgb(0, 0, 0, 0);
            else
                return uiitem.Split(',').Select(a => byte.Parse(a)).ToArray().ToColor_Uwp();
        }
        public static Brush ToBrush_Uwp(this string uiitem)
        {
            if (uiitem == null || uiitem.Length < 3)
            {
                return new SolidColorBrush(global::Windows.UI.Color.FromArgb(0, 0, 0, 0));
            }
            else
            {
                // Parts are separated by ';'. A single part is one solid colour; two or more parts
                // make a gradient.
                var ms = uiitem.Split(';');
                if (ms.Length == 1)
                {
                    // A single part without a comma is not treated as a colour list, so text such
                    // as "red" gives a transparent brush.
                    if (string.IsNullOrEmpty(ms[0]) || ms[0].Contains(","))
                    {
                        return new SolidColorBrush(ms[0].ToColor_Uwp());
                    }
                    else
                    {
                        return new SolidColorBrush(global::Windows.UI.Color.FromArgb(0, 0, 0, 0));
                    }
                }
                else
                {
                    global::Windows.UI.Color c1 = ms[0].ToColor_Uwp();
                    global::Windows.UI.Color c2 = ms[1].ToColor_Uwp();
                    global::Windows.Foundation.Point start = new global::Windows.Foundation.Point(0, 0);
                    global::Windows.Foundation.Point end = new global::Windows.Foundation.Point(0, 0);
                    // Parts three and four are "x,y" points, and any missing point stays at (0,0).
                    // Under the brush's default relative mapping, "255,0,0;0,0,255;0,0;1,1" runs
                    // from red at the top-left corner to blue at the bottom-right.
                    if (ms.Length > 2)
                    {
                        var p1 = ms[2].Split(',');
                        start = new global::Windows.Foundation.Point(StaticTool.ValDb(p1[0]), StaticTool.ValDb(p1[1]));
                    }
                    if (ms.Length > 3)
                    {
                        var p2 = ms[3].Split(',');
                        end = new global::Windows.Foundation.Point(StaticTool.ValDb(p2[0]), StaticTool.ValDb(p2[1]));
                    }
                    LinearGradientBrush lgc = new LinearGradientBrush()
                    {
                        StartPoint = start,
                        EndPoint = end
                    };
                    // The first colour sits at offset 0 and the second at offset 1, giving a
                    // two-stop gradient.
                    lgc.GradientStops = new GradientStopCollection();
                    lgc.GradientStops.Add(new GradientStop() { Offset = 0, Color = c1 });
                    lgc.GradientStops.Add(new GradientStop() { Offset = 1, Color = c2 });
                    return lgc;
                }
            }
        }

    }
}
