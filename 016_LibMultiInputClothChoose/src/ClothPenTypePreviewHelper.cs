/*
 * Draws pen-type previews as vector ink. Each preview pairs an InkCanvas, which receives one ink
 * stroke along a fixed arc, with an overlay Canvas that receives extra Polyline layers. A
 * preview's list position chooses both the arc's start point and, through MapPreviewEffectType,
 * the overlay: an inverted-colour core line, four offset rainbow layers, or five stacked copies.
 * Rainbow colours come from rotating the pen colour's hue through a local RGB/HSV conversion pair.
 * BuildArcPreviewPoints is also used by the raster preview helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Windows.Foundation;
using Windows.UI;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    internal static class ClothPenTypePreviewHelper
    {
        /// <summary>
        /// Pairs the two lists by index up to the shorter one; the index is the typeIndex, so list
        /// order decides each slot's effect.
        /// </summary>
        public static void RefreshAll(
            IList<InkCanvas> previewInks,
            IList<Canvas> previewOverlays,
            Color penColor,
            double penThickness)
        {
            if (previewInks == null || previewOverlays == null)
            {
                return;
            }

            int count = Math.Min(previewInks.Count, previewOverlays.Count);
            for (int i = 0; i < count; i++)
            {
                DrawPreviewStroke(previewInks[i], previewOverlays[i], i, penColor, penThickness);
            }
        }

        /// <summary>
        /// Clears both targets first, so repeated calls replace earlier drawings instead of
        /// stacking on them. Any exception is swallowed and leaves whatever was drawn up to that
        /// point.
        /// </summary>
        public static void DrawPreviewStroke(
            InkCanvas previewInk,
            Canvas previewOverlay,
            int typeIndex,
            Color penColor,
            double penThickness)
        {
            if (previewInk == null || previewOverlay == null)
            {
                return;
            }

            try
            {
                previewInk.InkPresenter.StrokeContainer.Clear();
                previewOverlay.Children.Clear();

                // The arc is built for a fixed 120×56 area, whatever the real size of the
                // controls.
                var arcPoints = BuildArcPreviewPoints(120d, 56d, typeIndex);
                if (arcPoints.Count < 2)
                {
                    return;
                }

                var attrs = new InkDrawingAttributes
                {
                    Color = penColor,
                    Size = new Size(penThickness, penThickness),
                    FitToCurve = true,
                    PenTip = PenTipShape.Circle,
                    IgnorePressure = true,
                };

                var builder = new InkStrokeBuilder();
                builder.SetDefaultDrawingAttributes(attrs);
                // Every point gets pressure 0.5; because IgnorePressure is set, the width comes
                // from Size alone.
                var inkPoints = arcPoints.Select(p => new InkPoint(p, 0.5f)).ToList();
                var stroke = builder.CreateStrokeFromInkPoints(inkPoints, Matrix3x2.Identity);
                if (stroke != null)
                {
                    previewInk.InkPresenter.StrokeContainer.AddStroke(stroke);
                }

                // The number comes from MapPreviewEffectType; 0 and any number without a case add
                // no overlay.
                switch (MapPreviewEffectType(typeIndex))
                {
                    case 1:
                        // A thin line in the inverse colour along the arc: thickness 8 gives 1.84,
                        // which rounds to 2.
                        AddInversePolyline(previewOverlay, arcPoints, penColor, penThickness * 0.23);
                        break;
                    case 2:
                        AddInversePolyline(previewOverlay, arcPoints, penColor, penThickness * 0.75);
                        break;
                    case 3:
                        AddRainbowPolylines(previewOverlay, arcPoints, penColor, penThickness);
                        break;
                    case 5:
                        AddShadowPolylines(previewOverlay, arcPoints, penColor, penThickness, 1.0);
                        break;
                    case 6:
                        AddShadowPolylines(previewOverlay, arcPoints, penColor, penThickness, 1.5);
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Indices 4 and 6 both map to 5, and 5 and 7 both map to 6; 0, negative indices and
        /// indices above 7 give 0. No index yields 4.
        /// </summary>
        private static int MapPreviewEffectType(int index)
        {
            return index switch
            {
                0 => 0,
                1 => 1,
                2 => 2,
                3 => 3,
                4 => 5,
                5 => 6,
                6 => 5,
                7 => 6,
                _ => 0,
            };
        }

        /// <summary>
        /// Samples a quadratic Bézier from (0.1w, 0.72h) through control (0.5w, 0.28h) to (0.9w,
        /// 0.72h). For 120×56 the start is (12, 40.32), the control is (60, 15.68), and t = 0.5
        /// gives the top point (60, 28).
        /// </summary>
        public static List<Point> BuildArcPreviewPoints(double containerWidth, double containerHeight, int typeIndex)
        {
            var points = new List<Point>();
            double startX = containerWidth * 0.1;
            double endX = containerWidth * 0.9;
            double controlX = containerWidth * 0.5;
            double startY = containerHeight * 0.72;
            double controlY = containerHeight * 0.28;
            // For 3 and 6 the start moves left by 4% of the width and up by 4% of the height.
            // Because the y formula reuses startY for the end, the end point rises as well, while
            // endX stays the same.
            if (typeIndex == 3 || typeIndex == 6)
            {
                startX -= containerWidth * 0.04;
                startY -= containerHeight * 0.04;
            }

            const int segments = 28;
            for (int i = 0; i < segments; i++)
            {
                // t runs from 0 to 1 inclusive in 27 equal steps, so the first and last points are
                // exactly the two endpoints.
                double t = i / (double)(segments - 1);
                double mt = 1d - t;
                double x = mt * mt * startX + 2d * mt * t * controlX + t * t * endX;
                double y = mt * mt * startY + 2d * mt * t * controlY + t * t * startY;
                points.Add(new Point(x, y));
            }

            return points;
        }

        private static void AddInversePolyline(
            Canvas overlay,
            IList<Point> points,
            Color penColor,
            double thickness)
        {
            // Each channel is inverted at full alpha, e.g. pen (255, 0, 0) gives (0, 255, 255).
            var line = new Polyline
            {
                Stroke = new SolidColorBrush(Color.FromArgb(255, (byte)(255 - penColor.R), (byte)(255 - penColor.G), (byte)(255 - penColor.B))),
                StrokeThickness = Math.Max(1d, Math.Round(thickness)),
                StrokeLineJoin = PenLineJoin.Round,
                StrokeStartLineCap = PenLineCap.Round,
                StrokeEndLineCap = PenLineCap.Round,
                Points = new PointCollection()
            };

            foreach (var p in points)
            {
                line.Points.Add(p);
            }

            overlay.Children.Add(line);
        }

        private static void AddRainbowPolylines(
            Canvas overlay,
            IList<Point> points,
            Color penColor,
            double penThickness)
        {
            // Offsets are quarters of the thickness: thickness 8 gives diagonal shifts of 6, 4, 2
            // and 0.
            double step = penThickness / 4d;
            var offsets = new[]
            {
                new Point(step * 3, step * 3),
                new Point(step * 2, step * 2),
                new Point(step, step),
                new Point(0d, 0d),
            };
            var colors = GetRainbowColors(penColor);

            // Layers are added from the largest offset to none, so colors[0] lies furthest
            // down-right and colors[3] sits on the arc itself, on top.
            for (int layer = 0; layer < offsets.Length; layer++)
            {
                var line = new Polyline
                {
                    Stroke = new SolidColorBrush(colors[layer]),
                    StrokeThickness = penThickness,
                    StrokeLineJoin = PenLineJoin.Round,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Points = new PointCollection()
                };

                foreach (var p in points)
                {
                    line.Points.Add(new Point(p.X + offsets[layer].X, p.Y + offsets[layer].Y));
                }

                overlay.Children.Add(line);
            }
        }

        private static void AddShadowPolylines(
            Canvas overlay,
            IList<Point> points,
            Color penColor,
            double penThickness,
            double offsetScale)
        {
            // Five copies in the pen colour, shifted diagonally by i × offsetScale: scale 1.0
            // gives 1 to 5, and scale 1.5 gives 1.5 to 7.5.
            for (int i = 1; i <= 5; i++)
            {
                var line = new Polyline
                {
                    Stroke = new SolidColorBrush(penColor),
                    StrokeThickness = penThickness,
                    StrokeLineJoin = PenLineJoin.Round,
                    StrokeStartLineCap = PenLineCap.Round,
                    StrokeEndLineCap = PenLineCap.Round,
                    Points = new PointCollection()
                };

                foreach (var p in points)
                {
                    line.Points.Add(new Point(p.X + i * offsetScale, p.Y + i * offsetScale));
                }

                overlay.Children.Add(line);
            }
        }

        /// <summary>
        /// Returns four colours for the four rainbow layers, the first nearest the pen colour.
        /// </summary>
        public static Color[] GetRainbowColors(Color baseColor)
        {
            RgbToHsv(baseColor.R, baseColor.G, baseColor.B, out double h, out double s, out double v);
            // Hues from 45 to 75, or bright warm colours with low blue, get the fixed palette. For
            // example, (250, 200, 100) has hue 40 but passes the RGB test.
            if ((h >= 45d && h <= 75d) || (baseColor.R > 200 && baseColor.G > 180 && baseColor.B < 150))
            {
                return new[]
                {
                    Color.FromArgb(255, 65, 202, 117),
                    Color.FromArgb(255, 72, 102, 228),
                    Color.FromArgb(255, 238, 121, 166),
                    Color.FromArgb(255, 249, 223, 88)
                };
            }

            // Clamps saturation to 0.65 to 0.95 and value to 0.7 to 0.95. Pure red (s = 1, v = 1)
            // uses 0.95 and 0.95, giving (242, 12, 12). A grey has h = 0 and s = 0, so its palette
            // is built around red at saturation 0.65.
            double baseS = Math.Max(0.65, Math.Min(0.95, s));
            double baseV = Math.Max(0.7, Math.Min(0.95, v));
            return new[]
            {
                HsvToRgb(h, baseS, baseV),
                HsvToRgb((h + 90d) % 360d, baseS * 0.92, baseV * 0.95),
                HsvToRgb((h + 180d) % 360d, baseS * 0.9, baseV * 0.93),
                HsvToRgb((h + 270d) % 360d, baseS * 0.88, baseV * 0.94)
            };
        }

        /// <summary>
        /// Hexcone conversion returning h in [0, 360) and s and v in [0, 1].
        /// </summary>
        private static void RgbToHsv(byte r, byte g, byte b, out double h, out double s, out double v)
        {
            double rf = r / 255d;
            double gf = g / 255d;
            double bf = b / 255d;
            double max = Math.Max(rf, Math.Max(gf, bf));
            double min = Math.Min(rf, Math.Min(gf, bf));
            double delta = max - min;

            if (delta == 0)
            {
                h = 0d;
            }
            else if (max == rf)
            {
                // C# % keeps the dividend's sign, so the hue can be negative here; it is wrapped
                // below. For example, (255, 0, 128) gives about −30.1, which becomes 329.9.
                h = 60d * (((gf - bf) / delta) % 6d);
            }
            else if (max == gf)
            {
                h = 60d * (((bf - rf) / delta) + 2d);
            }
            else
            {
                h = 60d * (((rf - gf) / delta) + 4d);
            }

            if (h < 0)
            {
                h += 360d;
            }

            // Black has max 0, so saturation is set to 0 rather than dividing by zero.
            s = max == 0 ? 0d : delta / max;
            v = max;
        }

        /// <summary>
        /// Picks one of six 60° sectors; callers pass hues reduced with % 360, and any h of 360 or
        /// more would fall into the last sector.
        /// </summary>
        private static Color HsvToRgb(double h, double s, double v)
        {
            double c = v * s;
            double x = c * (1 - Math.Abs((h / 60d % 2) - 1));
            double m = v - c;

            double r1;
            double g1;
            double b1;
            if (h < 60) { r1 = c; g1 = x; b1 = 0; }
            else if (h < 120) { r1 = x; g1 = c; b1 = 0; }
            else if (h < 180) { r1 = 0; g1 = c; b1 = x; }
            else if (h < 240) { r1 = 0; g1 = x; b1 = c; }
            else if (h < 300) { r1 = x; g1 = 0; b1 = c; }
            else { r1 = c; g1 = 0; b1 = x; }

            // m lifts every channel to the target value before scaling to 0 to 255 and rounding.
            return Color.FromArgb(
                255,
                (byte)Math.Round((r1 + m) * 255d),
                (byte)Math.Round((g1 + m) * 255d),
                (byte)Math.Round((b1 + m) * 255d));
        }
    }
}
