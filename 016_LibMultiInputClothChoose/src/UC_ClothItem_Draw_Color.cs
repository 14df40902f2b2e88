/*
 * Renders a row of color choices for a drawing tool: preset rings taken from the DrawConfigInfo
 * color list on the left, and a custom-color control on the right that opens a ColorPicker flyout.
 * On load and on every resize, the preset rings are rebuilt to fit the width and the previous
 * selection is restored through SetColor. Preset presses and the picker's confirm button both
 * write selectedColor and the config's ColorDefault. They fire colorChangeAction only when the
 * color actually differs. SetColor and the empty-state reset apply a color without notifying.
 */
using Lib.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothItem_Draw_Color : Grid, IInputCheck
    {
        /// <summary>
        /// Diameter of each preset ring; together with MinItemMarginH it sets the 58-unit slot used
        /// to decide how many rings fit.
        /// </summary>
        private const double ColorItemSize = 50;
        private const double MinItemMarginH = 4;
        private const double MaxItemMarginH = 12;
        /// <summary>
        /// Upper cap on the number of preset rings shown, whatever the width or the length of the
        /// color list.
        /// </summary>
        private const int MaxPresetColorLimit = 20;

        /// <summary>
        /// Config whose ColorList feeds the presets; its ColorDefault is written on every
        /// selection, so a config passed in by the caller reflects the current color.
        /// </summary>
        private readonly DrawConfigInfo curr_group;
        private readonly StackPanel sp_colorlist;
        private readonly Grid customColorHost;
        private readonly Ellipse customColorRing;
        private readonly Ellipse customColorInner;
        private readonly Border customColorPlusBadge;
        private readonly List<Ellipse> colorItems = new List<Ellipse>();
        private Flyout colorFlyout;
        /// <summary>
        /// Current color; an alpha of 0, as in the default value, is treated as nothing chosen when
        /// restoring the selection or seeding the picker.
        /// </summary>
        private Color selectedColor;
        private bool customColorSelected;

        /// <summary>
        /// Callback for user-driven changes only; it is raised from preset presses and picker
        /// confirmation when the new color differs from the previous one.
        /// </summary>
        public Action<Color> colorChangeAction;

        /// <summary>
        /// Preset rings on the left, the custom ring (rainbow ring, swatch and plus badge) on the
        /// right. The rings are built once the width is known (Loaded / SizeChanged).
        /// </summary>
        public UC_ClothItem_Draw_Color(uiitem_base item, DrawConfigInfo drawCfgInfo)
        {
            curr_group = drawCfgInfo ?? new DrawConfigInfo();
            selectedColor = curr_group.ColorDefault;
            Background = ClothChooseTransparentUi.TransparentBrush;
            Height = ClothDrawToolsLayout.ColorRowHeight;
            Margin = new Thickness(ClothDrawToolsLayout.ColorRowMarginLeft, 0, ClothDrawToolsLayout.ColorRowMarginRight, 0);
            // Column 0 takes the remaining width for the presets; column 1 sizes itself to the
            // custom-color host.
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            sp_colorlist = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left
            };
            Children.Add(sp_colorlist);

            customColorRing = new Ellipse
            {
                Width = ClothDrawToolsLayout.CustomColorRingSize,
                Height = ClothDrawToolsLayout.CustomColorRingSize,
                StrokeThickness = ClothDrawToolsLayout.CustomColorRingStroke,
                Fill = new SolidColorBrush(Windows.UI.Colors.Transparent),
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            customColorInner = new Ellipse
            {
                Width = ClothDrawToolsLayout.CustomColorInnerSize,
                Height = ClothDrawToolsLayout.CustomColorInnerSize,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                IsHitTestVisible = false
            };
            customColorPlusBadge = ClothChoosePlusBadgeFactory.Create(
                ClothChoosePlusBadgeFactory.PlusBadgeSize.Small,
                ClothChoosePlusBadgeFactory.PlusBadgePlacement.CornerTopRight);
            // Stacks the rainbow ring, the inner swatch and the plus badge in one cell, drawn in
            // the order they are added, so the badge sits on top.
            customColorHost = new Grid
            {
                Width = ClothDrawToolsLayout.CustomColorHostWidth,
                Height = ClothDrawToolsLayout.CustomColorHostHeight,
                Margin = ClothDrawToolsLayout.CustomColorHostMargin(),
                VerticalAlignment = VerticalAlignment.Center,
                Background = ClothChooseTransparentUi.TransparentBrush
            };
            customColorHost.Children.Add(customColorRing);
            customColorHost.Children.Add(customColorInner);
            customColorHost.Children.Add(customColorPlusBadge);
            Grid.SetColumn(customColorHost, 1);
            Children.Add(customColorHost);

            // Start in the inactive palette look until SetColor decides whether the current color
            // is a preset.
            UpdateCustomColorVisual(active: false);
            customColorHost.PointerPressed += CustomColor_PointerPressed;
            // Rings cannot be laid out in the constructor because ActualWidth is not known yet;
            // both events rebuild them.
            Loaded += Slt_Loaded;
            SizeChanged += Slt_SizeChanged;
        }

        private void Slt_Loaded(object sender, RoutedEventArgs e)
        {
            ReloadColorItems();
        }

        private void Slt_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ReloadColorItems();
        }

        private void ReloadColorItems()
        {
            // Before layout ActualWidth is 0, so the width comes out zero or negative and the
            // rebuild is skipped until a later SizeChanged.
            double availableWidth = GetPresetColorsAvailableWidth();
            if (availableWidth <= 0)
            {
                return;
            }

            int displayCount = ComputePresetDisplayCount(availableWidth);
            double marginH = ComputeItemMarginH(availableWidth, displayCount);
            // Capture the selection before the rings are cleared; if nothing has been chosen
            // (alpha 0), fall back to the configured default.
            Color restoreColor = selectedColor.A > 0 ? selectedColor : curr_group.ColorDefault;

            sp_colorlist.Children.Clear();
            colorItems.Clear();

            foreach (var color in BuildColorList(displayCount))
            {
                var item = CreateColorItem(color, marginH);
                colorItems.Add(item);
                sp_colorlist.Children.Add(item);
            }

            // Re-select without notifying: a matching preset is filled again, otherwise the color
            // shows in the custom swatch.
            SetColor(restoreColor);
        }

        private double GetPresetColorsAvailableWidth()
        {
            // The custom host's own width plus both of its margins is subtracted, along with this
            // control's margins.
            double customChrome = customColorHost.Width + customColorHost.Margin.Left + customColorHost.Margin.Right;
            return ActualWidth - Margin.Left - Margin.Right - customChrome;
        }

        private int ComputePresetDisplayCount(double availableWidth)
        {
            // An empty or missing list still counts as one, matching the single default-color
            // fallback in BuildColorList.
            int sourceCount = curr_group.ColorList != null && curr_group.ColorList.Length > 0
                ? curr_group.ColorList.Length
                : 1;

            if (availableWidth <= ColorItemSize)
            {
                return 1;
            }

            // Each slot is the ring plus the minimum margin on both sides, 58 units. For example,
            // 400 available gives floor(6.9) = 6, and with 10 configured colors the result is
            // min(10, 20, 6) = 6.
            int fitByAvailableWidth = (int)Math.Floor(availableWidth / (ColorItemSize + MinItemMarginH * 2));
            return Math.Max(
                1,
                Math.Min(
                    sourceCount,
                    Math.Min(MaxPresetColorLimit, fitByAvailableWidth)));
        }

        private static double ComputeItemMarginH(double availableWidth, int count)
        {
            if (count <= 0)
            {
                // Guard only; ComputePresetDisplayCount never returns less than 1.
                return 8;
            }

            // Spread the leftover width evenly on both sides of each ring, then clamp it to 4..12.
            // For example, 400 wide with 6 rings gives (400 - 300) / 12 ≈ 8.33; with 2 rings it
            // would be 75 and is capped at 12.
            double computed = (availableWidth - count * ColorItemSize) / (2.0 * count);
            return Math.Max(MinItemMarginH, Math.Min(MaxItemMarginH, computed));
        }

        /// <summary>
        /// Resets to the default resolved from the color list and ColorDefault, going through
        /// SetColor so no change callback fires.
        /// </summary>
        public void set_inputstate_empty_forall()
        {
            SetColor(DrawConfigColorHelper.ResolveDefaultForWhiteCanvas(
                curr_group.ColorList,
                curr_group.ColorDefault));
        }

        /// <summary>
        /// Any color counts as valid input, so the check always passes and DoCheckWarning has
        /// nothing to report.
        /// </summary>
        public bool CheckOK()
        {
            return true;
        }

        public void DoCheckWarning()
        {
        }

        public void SetColor(Color cr)
        {
            // Match by value against each ring's Tag, so a color restored after a rebuild still
            // finds its newly created ring.
            var matched = colorItems.FirstOrDefault(a =>
            {
                return a.Tag is Color c && UiColorHelper.ColorEquals(c, cr);
            });

            if (matched != null)
            {
                ApplySelectedPreset(matched, notify: false);
                return;
            }

            if (colorItems.Count > 0)
            {
                ClearPresetSelection();
            }

            // No preset matches, including when no rings exist yet, so the color is shown in the
            // custom swatch.
            ApplyCustomColorSelection(cr, notify: false);
        }

        private Color[] BuildColorList(int displayCount)
        {
            if (curr_group.ColorList != null && curr_group.ColorList.Length > 0)
            {
                // Take keeps the configured order and drops the colors that did not fit the width.
                return curr_group.ColorList.Take(displayCount).ToArray();
            }

            return new[] { curr_group.ColorDefault };
        }

        private Ellipse CreateColorItem(Color color, double marginH)
        {
            // The stroke shows the preset color as a ring, and the transparent fill is swapped for
            // the solid color when selected. Tag carries the color for matching and selection.
            var item = new Ellipse
            {
                Width = ColorItemSize,
                Height = ColorItemSize,
                StrokeThickness = 5,
                Stroke = UiColorHelper.ToBrush(color),
                Fill = new SolidColorBrush(Windows.UI.Colors.Transparent),
                Margin = new Thickness(marginH, 0, marginH, 0),
                Tag = color
            };
            item.PointerPressed += ColorItem_PointerPressed;
            return item;
        }

        private static Windows.UI.Xaml.Media.Brush CreateRainbowRingBrush()
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(1, 1)
            };
            // Fixed diagonal gradient used as the custom ring's stroke in both the active and
            // inactive states.
            brush.GradientStops = new GradientStopCollection
            {
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 255, 59, 48), Offset = 0 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 255, 214, 0), Offset = 0.28 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 76, 217, 100), Offset = 0.56 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 0, 122, 255), Offset = 0.84 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 175, 82, 222), Offset = 1 }
            };
            return brush;
        }

        private static Windows.UI.Xaml.Media.Brush CreatePaletteIconBrush()
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Windows.Foundation.Point(0, 0),
                EndPoint = new Windows.Foundation.Point(1, 1)
            };
            // Diagonal gradient that fills the inner swatch while no custom color is active.
            brush.GradientStops = new GradientStopCollection
            {
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 255, 105, 97), Offset = 0 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 255, 204, 0), Offset = 0.5 },
                new GradientStop { Color = Windows.UI.Color.FromArgb(255, 52, 199, 89), Offset = 1 }
            };
            return brush;
        }

        private void ColorItem_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            if (sender is Ellipse item)
            {
                ApplySelectedPreset(item, notify: true);
            }

            // Marked handled so the press does not bubble on to parent elements.
            e.Handled = true;
        }

        private void CustomColor_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            ShowColorPickerFlyout();
            e.Handled = true;
        }

        private void ShowColorPickerFlyout()
        {
            // A new picker and flyout are built on each press; colorFlyout always refers to the
            // latest one.
            var picker = new ColorPicker
            {
                IsColorPreviewVisible = true,
                IsColorSpectrumVisible = true,
                ColorSpectrumShape = ColorSpectrumShape.Box,
                MinWidth = 320,
                MinHeight = 280,
            };

            // Seed the picker only when a color is set; otherwise it keeps its own initial color.
            if (selectedColor.A > 0)
            {
                picker.Color = UiColorHelper.ToBrush(selectedColor).Color;
            }

            var confirmButton = new Button
            {
                Content = "确定",
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0),
                MinWidth = 100
            };

            var flyoutContent = new StackPanel
            {
                Padding = new Thickness(8)
            };
            flyoutContent.Children.Add(picker);
            flyoutContent.Children.Add(confirmButton);

            colorFlyout = new Flyout
            {
                Content = flyoutContent,
                Placement = FlyoutPlacementMode.Top
            };

            // Only the confirm button applies the color; closing the flyout any other way leaves
            // the selection unchanged.
            confirmButton.Click += (s, e) =>
            {
                ApplyCustomColorFromPicker(picker.Color);
                colorFlyout.Hide();
            };
            colorFlyout.ShowAt(customColorHost);
        }

        private void ApplyCustomColorFromPicker(Windows.UI.Color picked)
        {
            // Convert the picker's Windows.UI.Color to the System.Drawing.Color used by the rest
            // of the control, channel by channel.
            var color = Color.FromArgb(picked.A, picked.R, picked.G, picked.B);
            ApplyCustomColorSelection(color, notify: true);
        }

        private void ApplySelectedPreset(Ellipse selected, bool notify)
        {
            // Leaving custom mode resets the custom host to its palette look before the presets
            // are refilled.
            customColorSelected = false;
            UpdateCustomColorVisual(active: false);

            Color targetColor;

            foreach (var item in colorItems)
            {
                if (!(item.Tag is Color c))
                {
                    continue;
                }

                // Exactly the pressed ring gets its color as fill; all others return to
                // transparent.
                item.Fill = (item == selected)
                    ? UiColorHelper.ToBrush(c)
                    : new SolidColorBrush(Windows.UI.Colors.Transparent);
            }

            if (selected.Tag is Color selectedPresetColor)
            {
                targetColor = selectedPresetColor;
            }
            else
            {
                return;
            }

            // Compare with the previous color before overwriting it, so pressing the same ring
            // again raises nothing.
            bool changed = !UiColorHelper.ColorEquals(targetColor, selectedColor);
            selectedColor = targetColor;
            curr_group.ColorDefault = targetColor;

            if (notify && changed)
            {
                colorChangeAction?.Invoke(targetColor);
            }
        }

        private void ApplyCustomColorSelection(Color newColor, bool notify)
        {
            customColorSelected = true;
            // A picked custom color clears every preset fill, even when it equals one of the
            // presets.
            ClearPresetSelection();
            UpdateCustomColorVisual(active: true, color: newColor);

            bool changed = !UiColorHelper.ColorEquals(newColor, selectedColor);
            selectedColor = newColor;
            curr_group.ColorDefault = newColor;

            if (notify && changed)
            {
                colorChangeAction?.Invoke(newColor);
            }
        }

        private void ClearPresetSelection()
        {
            foreach (var item in colorItems)
            {
                item.Fill = new SolidColorBrush(Windows.UI.Colors.Transparent);
            }
        }

        private void UpdateCustomColorVisual(bool active, Color color = default)
        {
            // The plus badge stays visible in both states.
            customColorPlusBadge.Visibility = Visibility.Visible;

            if (active)
            {
                // Active: the swatch shows the chosen color at 38 units. Inactive (below): it
                // shows the palette gradient at 34.
                customColorRing.StrokeThickness = 5;
                customColorRing.Stroke = CreateRainbowRingBrush();
                customColorInner.Fill = UiColorHelper.ToBrush(color);
                customColorInner.Width = 38;
                customColorInner.Height = 38;
            }
            else
            {
                customColorRing.StrokeThickness = 5;
                customColorRing.Stroke = CreateRainbowRingBrush();
                customColorInner.Fill = CreatePaletteIconBrush();
                customColorInner.Width = 34;
                customColorInner.Height = 34;
            }
        }
    }
}
