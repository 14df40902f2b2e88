/*
 * Builds a form row for choosing a colour: a caption on the left, and on the right a rounded
 * swatch plus a "选择" button, with a red asterisk when the field is required. Tapping the swatch or
 * clicking the button opens a flyout holding a ColorPicker. Each colour change goes through
 * ApplyColor, which stores the colour as an "#AARRGGBB" string in SltColorName, paints the swatch
 * and raises InputValueChanged. The IInputCheck members then read that string for required-field
 * checks and for the submitted value, and set_inputstate_empty resets it together with the swatch.
 */
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>颜色选择</summary>
    public sealed class UC_ClothItem_Input_Color : Grid, IInputCheck
    {
        private readonly InputGroupItem inputGroupItem;
        private readonly TextBlock tb_des;
        private readonly Rectangle rt_color;
        private readonly Button btnchoose;
        private readonly TextBlock tb_inputforce;
        /// <summary>
        /// Replaced by a new flyout on every SltColor call; the 确定 handler hides whichever flyout
        /// is stored here when it runs.
        /// </summary>
        private Flyout _colorFlyout;
        /// <summary>
        /// Holds the chosen colour as "#AARRGGBB" hex. It is null until a colour is picked and ""
        /// after a reset; CheckOK and GetInputValue both treat these two the same way.
        /// </summary>
        public string SltColorName;

        /// <summary>
        /// Raised once per ApplyColor call, so it fires for every live change in the picker as well
        /// as on 确定.
        /// </summary>
        public event EventHandler InputValueChanged;

        /// <summary>
        /// Same row layout as the text input: caption (250) | swatch and "选择" button. Both the
        /// swatch and the button open the colour picker.
        /// </summary>
        public UC_ClothItem_Input_Color(InputGroupItem inputGroupItem)
        {
            this.inputGroupItem = inputGroupItem;

            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            tb_des = new TextBlock
            {
                Text = inputGroupItem.key ?? string.Empty,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 50,
                Foreground = new SolidColorBrush(Colors.White),
                FontWeight = Windows.UI.Text.FontWeights.Bold
            };
            Children.Add(tb_des);

            var borderInput = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(153, 89, 89, 89)),
                CornerRadius = new CornerRadius(15),
                Margin = new Thickness(0, 35, 35, 35)
            };
            Grid.SetColumn(borderInput, 1);

            var innerGrid = new Grid { Margin = new Thickness(16, 10, 10, 10) };
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            rt_color = new Rectangle
            {
                RadiusX = 10,
                RadiusY = 10,
                Stroke = new SolidColorBrush(Color.FromArgb(255, 177, 177, 175)),
                StrokeThickness = 2,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Fill = new SolidColorBrush(Colors.Transparent)
            };
            innerGrid.Children.Add(rt_color);

            btnchoose = new Button
            {
                Content = "选择",
                FontSize = 36,
                MinWidth = 140,
                Margin = new Thickness(12, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            Grid.SetColumn(btnchoose, 1);
            innerGrid.Children.Add(btnchoose);

            // The negative left margin pulls the asterisk out past the inner grid into the
            // border's padding. IsHitTestVisible is false so that taps over it still reach the
            // swatch underneath.
            tb_inputforce = new TextBlock
            {
                Text = "*",
                Foreground = new SolidColorBrush(Colors.Red),
                FontSize = 50,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(-51, 20, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Visibility = inputGroupItem.force_input ? Visibility.Visible : Visibility.Collapsed,
                IsHitTestVisible = false
            };
            innerGrid.Children.Add(tb_inputforce);

            borderInput.Child = innerGrid;
            Children.Add(borderInput);

            // Clicking the button and pressing the swatch both lead to SltColor. Loaded is needed
            // because the button's ActualHeight is only known after layout.
            btnchoose.Click += gj;
            rt_color.PointerPressed += gk;
            Loaded += gl;
        }

        public void ApplyItemBackground(double width, double height)
        {
            Background = BgSizeHelper.PickNormalBrush(width, height, BgSizeHelper.BgUsage.Input);
        }

        /// <summary>
        /// Clears the value and makes the swatch fully transparent. A later SltColor sees alpha 0,
        /// so it leaves the picker at its own default instead of seeding it from the swatch.
        /// </summary>
        public void set_inputstate_empty()
        {
            rt_color.Fill = new SolidColorBrush(Colors.Transparent);
            SltColorName = "";
        }

        /// <summary>
        /// Optional fields always pass. A required field passes only once a colour string has been
        /// stored.
        /// </summary>
        public bool CheckOK()
        {
            if (!inputGroupItem.force_input)
                return true;
            return !string.IsNullOrWhiteSpace(SltColorName);
        }

        /// <summary>
        /// Shows the tip only for a required field that has no colour yet, which matches the
        /// condition under which CheckOK returns false.
        /// </summary>
        public void DoCheckWarning()
        {
            if (!inputGroupItem.force_input)
                return;
            if (!string.IsNullOrWhiteSpace(SltColorName))
                return;
            ClothChooseUi.TipWarning($"请录入：{inputGroupItem.key}");
        }

        public string GetFieldId()
        {
            return inputGroupItem?.field_id;
        }

        /// <summary>
        /// Returns the hex string, for example "#FF123456", or an empty string if nothing has been
        /// picked.
        /// </summary>
        public string GetInputValue()
        {
            return (SltColorName ?? string.Empty).Trim();
        }

        private void SltColor()
        {
            var picker = new ColorPicker
            {
                IsColorPreviewVisible = true,
                IsColorSpectrumVisible = true,
                ColorSpectrumShape = ColorSpectrumShape.Box,
                MinWidth = 320,
                MinHeight = 280
            };
            // Seeds the picker with the current swatch colour only when it is not fully
            // transparent, so an empty field does not open on transparent black.
            if (rt_color.Fill is SolidColorBrush cb && cb.Color.A > 0)
                picker.Color = cb.Color;

            // Applies each change live. Closing the flyout by tapping outside it therefore keeps
            // the last colour touched, even without pressing 确定.
            picker.ColorChanged += (s, e) => ApplyColor(picker.Color);

            var btnSure = new Button
            {
                Content = "确定",
                HorizontalAlignment = HorizontalAlignment.Right,
                Margin = new Thickness(0, 8, 0, 0),
                MinWidth = 100
            };
            var sp = new StackPanel { Padding = new Thickness(8) };
            sp.Children.Add(picker);
            sp.Children.Add(btnSure);
            _colorFlyout = new Flyout { Content = sp, Placement = FlyoutPlacementMode.Top };
            btnSure.Click += (s, e) =>
            {
                ApplyColor(picker.Color);
                _colorFlyout.Hide();
            };
            // The flyout is anchored to the button even when the swatch opened it.
            _colorFlyout.ShowAt(btnchoose);
        }

        private void ApplyColor(Color picked)
        {
            // Each channel is written as two uppercase hex digits in A, R, G, B order. For
            // example, A=255, R=18, G=52, B=86 gives "#FF123456".
            SltColorName = $"#{picked.A:X2}{picked.R:X2}{picked.G:X2}{picked.B:X2}";
            rt_color.Fill = new SolidColorBrush(picked);
            // This only matches an explicitly set height below one pixel. It gives the swatch the
            // button's height, or 60 if the button has not been measured yet.
            if (rt_color.Height < 1)
                rt_color.Height = btnchoose.ActualHeight > 0 ? btnchoose.ActualHeight : 60;
            InputValueChanged?.Invoke(this, EventArgs.Empty);
        }

        private void gj(object s, RoutedEventArgs e)
        {
            SltColor();
        }

        private void gk(object s, PointerRoutedEventArgs e)
        {
            SltColor();
            // Marks the press as handled so it does not bubble up to parent elements.
            e.Handled = true;
        }

        private void gl(object s, RoutedEventArgs e)
        {
            // Matches the swatch height to the button. It falls back to 60 when layout has
            // reported no height.
            rt_color.Height = btnchoose.ActualHeight > 0 ? btnchoose.ActualHeight : 60;
        }
    }
}
