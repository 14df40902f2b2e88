/*
 * Builds one form row: a fixed-width title column beside a rounded input box that holds a
 * transparent text box, optional clickable quick-option tags, and a red asterisk when input is
 * required. Clicking a tag writes its text into the text box. After construction, each text change
 * repaints the tags so that any tag whose text exactly matches the trimmed input is highlighted,
 * then raises InputValueChanged. The IInputCheck methods report whether a required value is
 * present, show a warning, and expose the field id and the trimmed value.
 */
using System;
using System.Collections.Generic;
using Windows.UI;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace Lib.MultiInput.ClothChoose
{
    public sealed class UC_ClothItem_Input_TextV2 : Grid, IInputCheck
    {
        private readonly InputGroupItem inputGroupItem;
        private readonly ClothChooseTransparentTextBox tb_val;
        private readonly TextBlock tb_inputforce;
        /// <summary>
        /// Holds every quick-option tag border in creation order; each border's Tag carries its
        /// trimmed text, which UpdateTagSelectionVisual compares against the input.
        /// </summary>
        private readonly List<Border> _tagBorders = new List<Border>();

        /// <summary>
        /// Raised only from the TextChanged handler attached at the end of the constructor, so the
        /// default value set during construction does not raise it.
        /// </summary>
        public event EventHandler InputValueChanged;

        public UC_ClothItem_Input_TextV2(InputGroupItem inputGroupItem)
        {
            this.inputGroupItem = inputGroupItem;

            // 布局：左标题(250) | 右输入区(*)
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(250) });
            this.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            TextBlock title = new TextBlock
            {
                Text = inputGroupItem.key,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center,
                FontSize = 50,
                Foreground = new SolidColorBrush(Colors.White),
                FontWeight = FontWeights.Bold,
            };
            this.Children.Add(title);

            Border borderInput = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(153, 89, 89, 89)),
                CornerRadius = new CornerRadius(15),
                Margin = new Thickness(0, 35, 35, 35),
            };
            Grid.SetColumn(borderInput, 1);

            Grid innerGrid = new Grid
            {
                Margin = new Thickness(0, 10, 10, 10),
                VerticalAlignment = VerticalAlignment.Stretch
            };
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            // The Auto column sizes to the quick-option panel, and the star column gives the text
            // box whatever width is left.
            innerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            tb_val = new ClothChooseTransparentTextBox
            {
                FontSize = 50,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 177, 177, 175)),
                TextWrapping = TextWrapping.NoWrap,
                AcceptsReturn = false,
                VerticalAlignment = VerticalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Padding = new Thickness(16, 0, 8, 0),
                Text = inputGroupItem.val_default ?? string.Empty
            };
            Grid.SetColumn(tb_val, 0);
            innerGrid.Children.Add(tb_val);

            List<string> options = inputGroupItem.quick_options;
            // A null or empty options list skips building the panel altogether.
            if (options != null && options.Count > 0)
            {
                StackPanel optionsPanel = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(0, 0, 12, 0)
                };
                Grid.SetColumn(optionsPanel, 1);

                foreach (string option in options)
                {
                    // Blank entries produce no tag, and the rest are trimmed, so " M " becomes the
                    // tag "M".
                    if (string.IsNullOrWhiteSpace(option))
                    {
                        continue;
                    }
                    string tagText = option.Trim();
                    Border optionTag = CreateQuickOptionTag(tagText);
                    optionsPanel.Children.Add(optionTag);
                    _tagBorders.Add(optionTag);
                }

                // The panel is added only if at least one option survived; options such as [" ",
                // ""] add nothing to the grid.
                if (optionsPanel.Children.Count > 0)
                {
                    innerGrid.Children.Add(optionsPanel);
                }
            }

            tb_inputforce = new TextBlock
            {
                Text = "*",
                Foreground = new SolidColorBrush(Colors.Red),
                FontSize = 50,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(-35, 20, 0, 0),
                HorizontalAlignment = HorizontalAlignment.Left,
                Visibility = inputGroupItem.force_input ? Visibility.Visible : Visibility.Collapsed,
                IsHitTestVisible = false,
            };
            innerGrid.Children.Add(tb_inputforce);

            borderInput.Child = innerGrid;
            this.Children.Add(borderInput);

            // The initial paint highlights a tag when the default value already matches it,
            // because the TextChanged handler is not attached yet.
            UpdateTagSelectionVisual();

            tb_val.TextChanged += (s, e) =>
            {
                UpdateTagSelectionVisual();
                InputValueChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        private Border CreateQuickOptionTag(string tagText)
        {
            Border container = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(255, 138, 138, 138)),
                CornerRadius = new CornerRadius(14),
                Padding = new Thickness(22, 10, 22, 10),
                Margin = new Thickness(8, 0, 0, 0),
                Tag = tagText
            };

            TextBlock label = new TextBlock
            {
                Text = tagText,
                FontSize = 40,
                Foreground = new SolidColorBrush(Color.FromArgb(255, 51, 51, 51)),
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };
            container.Child = label;

            // A press replaces the whole input with the tag text and repaints immediately; marking
            // it handled stops the press from bubbling to parent elements.
            container.PointerPressed += (s, e) =>
            {
                tb_val.Text = tagText;
                UpdateTagSelectionVisual();
                e.Handled = true;
            };

            return container;
        }

        /// <summary>
        /// Matching is ordinal and case-sensitive against the trimmed input: " M " matches tag "M",
        /// but "m" does not, and tags with identical text all highlight together.
        /// </summary>
        private void UpdateTagSelectionVisual()
        {
            string current = (tb_val.Text ?? string.Empty).Trim();
            foreach (Border tag in _tagBorders)
            {
                string tagContent = tag.Tag as string ?? string.Empty;
                bool selected = string.Equals(current, tagContent, StringComparison.Ordinal);
                // The selected color is a lighter gray; the unselected color is the same gray the
                // tag was created with.
                tag.Background = selected
                    ? new SolidColorBrush(Color.FromArgb(255, 181, 181, 181))
                    : new SolidColorBrush(Color.FromArgb(255, 138, 138, 138));
            }
        }

        public void ApplyItemBackground(double width, double height)
        {
            // The row background is a brush that BgSizeHelper picks for the given size, using the
            // Input usage.
            this.Background = BgSizeHelper.PickNormalBrush(width, height, BgSizeHelper.BgUsage.Input);
        }

        public void set_inputstate_empty()
        {
            // Empty text matches no tag, because blank options never become tags, so clearing also
            // removes every highlight.
            tb_val.Text = String.Empty;
            UpdateTagSelectionVisual();
        }

        public void set_inputstate_empty_and_focus()
        {
            set_inputstate_empty();
            tb_val.Focus(FocusState.Programmatic);
        }

        public void set_inputstate_focus()
        {
            tb_val.Focus(FocusState.Programmatic);
        }

        public bool CheckOK()
        {
            // Optional fields always pass; required fields fail when the text is null, empty or
            // only whitespace.
            if (!inputGroupItem.force_input)
            {
                return true;
            }
            return !string.IsNullOrWhiteSpace(tb_val.Text);
        }

        public void DoCheckWarning()
        {
            // This shows the warning without checking the value, so callers pair it with CheckOK;
            // fields that are not required never warn.
            if (!inputGroupItem.force_input)
            {
                return;
            }
            ClothChooseUi.TipWarning("请录入：" + inputGroupItem.key);
        }

        public string GetFieldId()
        {
            return inputGroupItem?.field_id;
        }

        public string GetInputValue()
        {
            // The value is trimmed the same way as in the tag comparison, so a highlighted tag's
            // text equals the returned value.
            return (tb_val.Text ?? string.Empty).Trim();
        }
    }
}
