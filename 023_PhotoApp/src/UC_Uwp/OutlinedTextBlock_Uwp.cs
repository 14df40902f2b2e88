/*
 * Draws text with an outline by stacking nine TextBlocks in one Grid. Eight copies use the stroke
 * brush, each shifted one pixel toward a different neighbouring direction, and the main copy uses
 * the foreground brush and is added last so it sits on top. The property callbacks route Text and
 * brush changes into UpdateText and UpdateColors, which copy the values onto the main block and
 * every stroke copy. A StrokeThickness change tears down and rebuilds all nine blocks through
 * CreateTextElements. SetFontSize and SetFontFamily push a value onto the blocks that currently
 * exist.
 */
using PhotoApp.Interface;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Windows.UI.Text;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// 带描边效果的文本控件
    /// </summary>
    public class OutlinedTextBlock_Uwp : Grid
    {
        #region 属性
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        public Brush ForegroundColor
        {
            get { return (Brush)GetValue(ForegroundColorProperty); }
            set { SetValue(ForegroundColorProperty, value); }
        }
        public Brush StrokeColor
        {
            get { return (Brush)GetValue(StrokeColorProperty); }
            set { SetValue(StrokeColorProperty, value); }
        }
        public double StrokeThickness
        {
            get { return (double)GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        #endregion
        /// <summary>
        /// Text defaults to an empty string, and each change is copied to all nine blocks through
        /// OnTextChanged.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(OutlinedTextBlock_Uwp), new PropertyMetadata(string.Empty, OnTextChanged));
        /// <summary>
        /// A reference-type default in PropertyMetadata is one brush instance, shared by every
        /// control that has not set its own value.
        /// </summary>
        public static readonly DependencyProperty ForegroundColorProperty = DependencyProperty.Register(nameof(ForegroundColor), typeof(SolidColorBrush), typeof(OutlinedTextBlock_Uwp), new PropertyMetadata(new SolidColorBrush(Windows.UI.Colors.Black), OnForegroundColorChanged));
        public static readonly DependencyProperty StrokeColorProperty = DependencyProperty.Register(nameof(StrokeColor), typeof(SolidColorBrush), typeof(OutlinedTextBlock_Uwp), new PropertyMetadata(new SolidColorBrush(Windows.UI.Colors.White), OnStrokeColorChanged));
        /// <summary>
        /// Any change to this value, whatever it is, rebuilds the whole element tree.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(nameof(StrokeThickness), typeof(double), typeof(OutlinedTextBlock_Uwp), new PropertyMetadata(1.0, OnStrokeThicknessChanged));
        /// <summary>
        /// Front-most block; the Update and Set methods treat null here as "not built yet".
        /// </summary>
        TextBlock mainText;
        /// <summary>
        /// Holds the eight offset copies, which are rebuilt together with mainText and kept in step
        /// with it.
        /// </summary>
        List<TextBlock> strokeTexts;
        /// <summary>
        /// Layout item whose height becomes the initial font size of every block, including after
        /// each rebuild.
        /// </summary>
        uiitem_base itm = null;
        /// <summary>
        /// The constructor stores the layout item and an empty list, then builds the elements. Until CreateTextElements
        /// has run, mainText stays null, and UpdateText, UpdateColors, SetFontSize and
        /// SetFontFamily return without doing anything.
        /// </summary>
        public OutlinedTextBlock_Uwp(uiitem_base pitem)
        {
            itm = pitem;
            strokeTexts = new List<TextBlock>();
            CreateTextElements();
        }
        private void CreateTextElements()
        {
            try
            {
                // Clearing both the Grid children and the list lets a rebuild start from an empty
                // control instead of adding a second set of nine blocks.
                this.Children.Clear();
                strokeTexts.Clear();

                // 创建描边文本元素（8个方向）
                for (int x = -1; x <= 1; x++)
                {
                    for (int y = -1; y <= 1; y++)
                    {
                        // 跳过中心位置
                        if (x == 0 && y == 0) continue;

                        // Top-left alignment makes the margin's left and top values move the
                        // block; for x = 1, y = -1, Thickness(1, -1, -1, 1) shifts the copy one
                        // pixel right and one pixel up.
                        var strokeText = new TextBlock
                        {
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Top,
                            FontSize = itm.height,// 直接使用原生size,
                        };
                        // 根据偏移量设置Margin实现描边效果
                        strokeText.Margin = new Thickness(x, y, -x, -y);
                        strokeTexts.Add(strokeText);
                        this.Children.Add(strokeText);
                    }
                }

                // 添加主体文本
                mainText = new TextBlock
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    FontSize = itm.height // 直接使用原生size
                };
                // Added after the eight copies so it is drawn over them, leaving only their offset
                // edges visible as the outline.
                this.Children.Add(mainText);

                // 初始化属性
                UpdateText();
                // Copying the current property values here lets a rebuild keep Text and both
                // brushes, but a font family set earlier is not applied to the new blocks.
                UpdateColors();
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed; if the first build fails, mainText stays null
                // and later updates do nothing.
                Loger.error(ex);
            }
        }
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast holds because each property is registered with this control type as owner.
            var control = (OutlinedTextBlock_Uwp)d;
            control.UpdateText();
        }
        private static void OnForegroundColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (OutlinedTextBlock_Uwp)d;
            control.UpdateColors();
        }
        private static void OnStrokeColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (OutlinedTextBlock_Uwp)d;
            control.UpdateColors();
        }
        private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (OutlinedTextBlock_Uwp)d;
            control.UpdateStrokeThickness();// 重建结构
        }
        private void UpdateText()
        {
            try
            {
                if (mainText != null)
                {
                    mainText.Text = Text;
                    // 更新所有描边文本
                    foreach (var strokeText in strokeTexts)
                    {
                        strokeText.Text = Text;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void UpdateColors()
        {
            try
            {
                if (mainText != null)
                {
                    mainText.Foreground = ForegroundColor;
                    // 更新所有描边文本颜色
                    foreach (var strokeText in strokeTexts)
                    {
                        // All eight copies share the same stroke brush object.
                        strokeText.Foreground = StrokeColor;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void UpdateStrokeThickness()
        {
            // 简单方案：重新创建所有文本元素
            CreateTextElements();
        }
        /// <summary>
        /// Must be called again after any StrokeThickness change, because the rebuild resets every
        /// block to itm.height.
        /// </summary>
        public void SetFontSize(double newValue)
        {
            try
            {
                if (mainText != null)
                {
                    mainText.FontSize = newValue;
                    // 更新所有描边文本
                    foreach (var strokeText in strokeTexts)
                    {
                        strokeText.FontSize = newValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Applies to all nine blocks so the outline keeps matching the main glyph shapes; it also
        /// has to be repeated after a rebuild.
        /// </summary>
        public void SetFontFamily(FontFamily newValue)
        {
            try
            {
                if (mainText != null)
                {
                    mainText.FontFamily = newValue;
                    // 更新所有描边文本
                    foreach (var strokeText in strokeTexts)
                    {
                        strokeText.FontFamily = newValue;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
