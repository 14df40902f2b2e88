/*
 * Builds a form row for free-text input: a caption on the left, and on the right a rounded border
 * holding a multi-line text box that starts with the item's default value. A red asterisk is shown
 * when the item is required. The IInputCheck members read the box's text to decide whether a
 * required field is filled, to show a warning and to return the trimmed value. Extra methods let
 * callers clear the box and/or move keyboard focus to it.
 */
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 输入类型 Text。
    /// </summary>
    public sealed class UC_ClothItem_Input_Text : Grid, IInputCheck
    {
        private readonly InputGroupItem inputGroupItem;
        private readonly TextBlock tb_des;
        private readonly ClothChooseTransparentTextBox tb_val;
        private readonly TextBlock tb_inputforce;

        public UC_ClothItem_Input_Text(InputGroupItem inputGroupItem)
        {
            this.inputGroupItem = inputGroupItem;
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            tb_des = new TextBlock
            {
                Text = inputGroupItem.key,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 50,
                Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Colors.White),
                FontWeight = FontWeights.Bold
            };
            Children.Add(tb_des);

            var border = new Border
            {
                Background = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0x99, 0x59, 0x59, 0x59)),
                CornerRadius = new CornerRadius(15),
                Margin = new Thickness(0, 35, 35, 35)
            };
            Grid.SetColumn(border, 1);

            var innerGrid = new Grid
            {
                Margin = new Thickness(0, 10, 10, 10),
                VerticalAlignment = VerticalAlignment.Stretch
            };

            // AcceptsReturn together with wrapping lets the value span several lines. A null
            // default becomes an empty box.
            tb_val = new ClothChooseTransparentTextBox
            {
                FontSize = 50,
                Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Color.FromArgb(0xFF, 0xB1, 0xB1, 0xAF)),
                TextWrapping = TextWrapping.Wrap,
                AcceptsReturn = true,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(10, 0, 10, 0),
                Text = inputGroupItem.val_default ?? string.Empty
            };

            // The negative left margin places the asterisk over the box's left padding inside the
            // rounded border.
            tb_inputforce = new TextBlock
            {
                Text = "*",
                Foreground = new Windows.UI.Xaml.Media.SolidColorBrush(Colors.Red),
                FontSize = 50,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(-35, 20, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Visibility = inputGroupItem.force_input ? Visibility.Visible : Visibility.Collapsed
            };

            innerGrid.Children.Add(tb_val);
            innerGrid.Children.Add(tb_inputforce);
            border.Child = innerGrid;
            Children.Add(border);
        }

        public void ApplyItemBackground(double width, double height)
        {
            Background = BgSizeHelper.PickNormalBrush(width, height, BgSizeHelper.BgUsage.Input);
        }

        public void set_inputstate_empty()
        {
            tb_val.Text = string.Empty;
        }

        /// <summary>
        /// Clears the text first and then requests programmatic focus, so the user can type
        /// straight into an empty box.
        /// </summary>
        public void set_inputstate_empty_and_focus()
        {
            tb_val.Text = string.Empty;
            tb_val.Focus(FocusState.Programmatic);
        }

        public void set_inputstate_focus()
        {
            tb_val.Focus(FocusState.Programmatic);
        }

        /// <summary>
        /// Optional fields always pass. For required ones, text made only of spaces or line breaks
        /// counts as empty, which is consistent with the trimming in GetInputValue.
        /// </summary>
        public bool CheckOK()
        {
            if (!inputGroupItem.force_input)
                return true;
            return !string.IsNullOrWhiteSpace(tb_val.Text);
        }

        /// <summary>
        /// Only the required flag decides whether the tip is shown; the current text is not
        /// consulted here.
        /// </summary>
        public void DoCheckWarning()
        {
            if (!inputGroupItem.force_input)
                return;
            ClothChooseUi.TipWarning($"请录入：{inputGroupItem.key}");
        }

        public string GetFieldId()
        {
            return inputGroupItem?.field_id;
        }

        /// <summary>
        /// Leading and trailing whitespace, including newlines typed with Enter, is removed. For
        /// example, "  abc\r" becomes "abc".
        /// </summary>
        public string GetInputValue()
        {
            return (tb_val.Text ?? string.Empty).Trim();
        }
    }
}
