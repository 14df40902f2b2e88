/*
 * Shows the shared print count, GlobalInfo.curr_print_count, as centered read-only text inside a
 * Grid that is sized and placed on a Canvas from a UI item. The constructor builds the text box,
 * fixes its colors for every visual state, wraps it in a Viewbox and subscribes to
 * PrintCountChanged. Each later PrintCountChanged message rereads the global count into the text.
 * SubscribeRemove detaches that handler when the control is discarded.
 */
using PhotoApp.Enums;
using System;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
using HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment;
using VerticalAlignment = Windows.UI.Xaml.VerticalAlignment;
using TextBox = Windows.UI.Xaml.Controls.TextBox;

namespace PhotoApp.UC
{

    public class UC_PrintCountValue_Uwp : Windows.UI.Xaml.Controls.Grid, IMsgManager
    {

        uiitem_base curr_uiitem = null;
        Viewbox vb = null;
        internal TextBox tb = null;


        public UC_PrintCountValue_Uwp(uiitem_base item)
        {
            try
            {
                // The item returned by the extension replaces the argument before any property is
                // read, so every value below comes from it.
                item = item.Ext_Before_EleCreate_UC_PrintCountValue_Uwp();
                curr_uiitem = item;
                tb = new TextBox()
                {
                    AcceptsReturn = false,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    TextAlignment = TextAlignment.Center,
                    VerticalContentAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    BorderThickness = new Windows.UI.Xaml.Thickness(0),
                    IsReadOnly = true,
                };
                var brush = curr_uiitem.bg_color.ToBrush_Uwp();
                var fore_brush = curr_uiitem.text_color.ToBrush_Uwp();
                tb.Background = brush;
                tb.Foreground = fore_brush;//字体颜色
                var t = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Transparent);
                // Setting the TextControl* resources for the normal, pointer-over, focused and
                // disabled states keeps the same brushes in every state; the Background and
                // Foreground properties alone can be replaced by the template's state brushes.
                tb.Resources["TextControlBackground"] = brush;
                tb.Resources["TextControlBackgroundPointerOver"] = brush;
                tb.Resources["TextControlBackgroundFocused"] = brush;
                tb.Resources["TextControlBackgroundDisabled"] = brush;

                tb.Resources["TextControlForeground"] =  fore_brush;
                tb.Resources["TextControlForegroundPointerOver"] =  fore_brush;
                tb.Resources["TextControlForegroundFocused"] =  fore_brush;
                tb.Resources["TextControlForegroundDisabled"] =  fore_brush;

                // The transparent brush in every border state hides the border in all states,
                // together with the zero BorderThickness.
                tb.Resources["TextControlBorderBrush"] = t;
                tb.Resources["TextControlBorderBrushPointerOver"] = t;
                tb.Resources["TextControlBorderBrushFocused"] = t;
                tb.Resources["TextControlBorderBrushDisabled"] = t;

                // Uniform stretch scales the text box to fit the item's width and height while
                // keeping its proportions.
                vb = new Viewbox()
                {
                    Child = tb,
                    Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                };

                this.Children.Add(vb);
                var it = curr_uiitem;
                Canvas.SetLeft(this, it.left);
                Canvas.SetTop(this, it.top);
                this.Width = it.width;
                this.Height = it.height;

                vb.Width = it.width;
                vb.Height = it.height;

                // A size of zero or below falls back to 12; for example 0 gives 12 and 24 stays
                // 24.
                tb.FontSize = it.text_size <= 0 ? 12 : it.text_size;
                // An empty color string falls back to a fixed default color string, and this brush
                // replaces the foreground set earlier.
                tb.Foreground =  (string.IsNullOrEmpty(it.text_color) ? "255,0,0,0" : it.text_color).ToBrush_Uwp();
                MsgManager.SubscribeAdd(PubMsgType.PrintCountChanged,OnPrintCountChanged);
                // This writes a shared global, so every new instance resets the current count to
                // the group's default whenever a print group setting is present.
                if (GlobalInfo.pho_group_set_prt_curr != null) GlobalInfo.curr_print_count = GlobalInfo.pho_group_set_prt_curr.print_default_count;
                tb.Text = (GlobalInfo.curr_print_count).ToString();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }
        

        void OnPrintCountChanged(object[] ps)
        {
            try
            {
                // Items already moved into the cache are skipped, so a control kept in the cache
                // does not update its text.
                if (curr_uiitem.is_del_into_cache) return;
                // The count is read inside the callback, so the text shows the value at the moment
                // the callback runs.
                tb.begin_do_ui(() =>
                {
                    tb.Text = (GlobalInfo.curr_print_count).ToString();

                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        /// <summary>
        /// Until this is called, MsgManager keeps the handler and calls this control on every
        /// PrintCountChanged.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.PrintCountChanged, OnPrintCountChanged);

        }
    }
}
