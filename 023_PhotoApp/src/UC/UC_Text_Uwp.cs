/*
 * Displays a UI item's text as a borderless text box scaled by a Viewbox inside a Grid. The
 * constructor creates the box and its brushes once and then calls UpdateToItemVal. UpdateToItemVal
 * sets position, visibility, size, font, color, alignment and text from an item, and it can be
 * called again later with a new item. UpdateText changes only the text. Both text paths pass the
 * text through FileNameHelper.GetFmtName and then PepeLang.trans.
 */
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment;
using TextBox = Windows.UI.Xaml.Controls.TextBox;

namespace PhotoApp.UC
{
    public class UC_Text_Uwp : Grid, IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem = null;
        Viewbox vb = null;
        TextBox tb = null;
        public UC_Text_Uwp(uiitem_base item)
        {
            try
            {
                // The returned item replaces the argument and becomes the stored item.
                item = item.Ext_Before_EleCreate_UC_Text_Uwp();
                curr_uiitem = item;

                vb = new Viewbox();
                this.Children.Add(vb);
                tb = new TextBox()
                {
                    AcceptsReturn = false,                    
                    Background= "0,0,0,0".ToBrush_Uwp(),
                    BorderThickness = new Windows.UI.Xaml.Thickness(0),
                    IsReadOnly = true,
                    TextAlignment = TextAlignment.Center,
                    Padding = new Windows.UI.Xaml.Thickness(0),
                };
                // Text alignment is mapped from the item's alignment; any value other than Center
                // or Left becomes Right.
                if (item.horizontalAlignment == System.HorizontalAlignment.Center) tb.TextAlignment = TextAlignment.Center;
                else if (item.horizontalAlignment == System.HorizontalAlignment.Left) tb.TextAlignment = TextAlignment.Left;
                else tb.TextAlignment = TextAlignment.Right;


                var brush = curr_uiitem.bg_color.ToBrush_Uwp();
                var fore_brush = curr_uiitem.text_color.ToBrush_Uwp();
                tb.Background = brush;
                tb.Foreground = fore_brush;//字体颜色
                var t = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Transparent);
                // Each visual-state resource gets the same brush, so hovering, focusing or
                // disabling does not change the colors.
                tb.Resources["TextControlBackground"] = brush;
                tb.Resources["TextControlBackgroundPointerOver"] = brush;
                tb.Resources["TextControlBackgroundFocused"] = brush;
                tb.Resources["TextControlBackgroundDisabled"] = brush;

                tb.Resources["TextControlForeground"] = fore_brush;
                tb.Resources["TextControlForegroundPointerOver"] = fore_brush;
                tb.Resources["TextControlForegroundFocused"] = fore_brush;
                tb.Resources["TextControlForegroundDisabled"] = fore_brush;

                tb.Resources["TextControlBorderBrush"] = t;
                tb.Resources["TextControlBorderBrushPointerOver"] = t;
                tb.Resources["TextControlBorderBrushFocused"] = t;
                tb.Resources["TextControlBorderBrushDisabled"] = t;

                vb.Child = tb;
                this.UpdateToItemVal(curr_uiitem);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                // When the argument is null or not a uiitem_base, the stored item is used again;
                // otherwise the new item replaces it for later calls.
                var item = p_uiitem as uiitem_base;
                if (item == null) item = curr_uiitem;
                else { 
                    curr_uiitem = item;
                }
                Canvas.SetLeft(this, item.left);
                Canvas.SetTop(this, item.top);
                // Any value of visible other than true collapses the control, so it takes no
                // layout space.
                if (item.visible) this.Visibility = Visibility.Visible;
                else this.Visibility = Visibility.Collapsed;

                Width = item.width;
                Height = item.height;
                // The font size equals the item height, and the Viewbox then scales the box to
                // fit; for example, an item 40 high gets 40-point text.
                tb.FontSize= item.height;
                if (item.text_is_ver)
                {
                    // Vertical text narrows the box to one font-size column, for example 40 wide
                    // at height 40.
                    tb.Width = tb.FontSize;
                }

                tb.Foreground = string.IsNullOrEmpty(item.text_color) ? "255,0,0,0".ToBrush_Uwp() : (item.text_color.ToBrush_Uwp());
                if (!string.IsNullOrWhiteSpace(item.text_font))
                    tb.FontFamily = new Windows.UI.Xaml.Media.FontFamily(item.text_font);


                  // This runs after the plain FontFamily assignment, so the family returned by
                  // FontHelper is the one that remains.
                  if (!string.IsNullOrWhiteSpace(item.text_font))
                {
                    tb.FontFamily = Tool.FontHelper.GetFontFamilyByName(item.text_font);
                }

                // The raw text is first formatted with text_fmt by GetFmtName, and the result is
                // then passed through PepeLang.trans.
                tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(item.text, item.text_fmt)); ;
                // The Viewbox placement follows the item alignment; any value that is not Left or
                // Right is centered.
                if (item.horizontalAlignment == System.HorizontalAlignment.Left) vb.HorizontalAlignment = HorizontalAlignment.Left;
                else if (item.horizontalAlignment == System.HorizontalAlignment.Right) vb.HorizontalAlignment = HorizontalAlignment.Right;
                else vb.HorizontalAlignment = HorizontalAlignment.Center;
                // The box can be edited only when enable_click is true.
                tb.IsReadOnly = !item.enable_click;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        public void SubscribeRemove()
        {
        }
        void OnPrintCountChanged(object[] ps)
        {
            // Items moved into the cache keep their current text.
            if (curr_uiitem.is_del_into_cache) return;
            tb.begin_do_ui(() =>
            {
                tb.Text = (GlobalInfo.curr_print_count).ToString();

            });
        }


        /// <summary>
        /// Only the text changes here, and no text_fmt argument is passed to GetFmtName. The
        /// assignment runs inside a begin_do_ui callback.
        /// </summary>
        public void UpdateText(string text)
        {

            tb.begin_do_ui(() =>
            {
                tb.Text = PepeLang.trans(FileNameHelper.GetFmtName(text));

            });
        }
    }
}
