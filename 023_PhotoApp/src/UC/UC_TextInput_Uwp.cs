/*
 * Places a single-line, borderless text box on a Canvas at the position and size given by an item,
 * and keeps every element that shares the item's uicode showing the same text. UpdateToItemVal
 * applies the item's geometry, font, colors and text; it runs once from the constructor and again
 * whenever the caller passes an item. Typing raises Tb_TextChanged, which after a delay writes the
 * new text into each matching item and refreshes their elements. Each item is guarded with
 * change_go during that update. A pointer press selects the text, focuses the box and opens the
 * touch keyboard.
 */
#pragma warning disable
namespace PhotoApp.UC
{
    using Windows.UI.Xaml;
    using Windows.UI.Xaml.Controls;
    using System;
    using System.Linq;
    using Windows.UI.Xaml.Shapes;
    using Windows.UI.Xaml.Media;
    using Windows.UI.Core;
    using Windows.UI.Xaml.Input;
    using Windows.UI;
    using Windows.UI.Xaml.Automation.Peers;
    using System.Runtime.InteropServices.WindowsRuntime;

    class UC_TextInput_Uwp : Grid, IMsgManager, IReset, IText
    {
        uiitem_base curr_uiitem = null;
        internal TextBox tb = null;
        public UC_TextInput_Uwp(uiitem_base uiitem)
        {
            try
            {
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_TextInput_Uwp(uiitem);
                this.curr_uiitem = uiitem;
                tb = new TextBox();
                this.Children.Add(tb);
                tb.AcceptsReturn = false;
                tb.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch;
                tb.VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch;
                tb.Background = new SolidColorBrush(Windows.UI.Colors.Transparent);
                tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
                tb.VerticalContentAlignment = Windows.UI.Xaml.VerticalAlignment.Center;
                tb.BorderThickness = new Thickness(0);
                tb.TextWrapping = TextWrapping.NoWrap;
                tb.TextChanged += Tb_TextChanged;
                tb.GotFocus += Tb_GotFocus;
                tb.PointerPressed += Tb_PointerPressed;


                // Registering with handledEventsToo set to true delivers pointer presses that the
                // TextBox itself marks handled, which a plain += subscription would not receive.
                this.tb.AddHandler(UIElement.PointerPressedEvent, new Windows.UI.Xaml.Input.PointerEventHandler(Tb_PointerPressed), true);

                // Applies the item's layout and text before the padding step below.
                this.UpdateToItemVal(this.curr_uiitem);

                try
                {
                    // Only items whose api_lst_str is "card-text-move-location" take padding from
                    // the config file; every other item gets zero padding.
                    if (uiitem.api_lst_str == "card-text-move-location")
                    {
                        var margin = new Thickness();
                        var fl = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\card.text.move";
                        if (System.IO.File.Exists(fl))
                        {
                            var lns = System.IO.File.ReadAllLines(fl);
                            var pre = "TextInput:";
                            // The first line whose trimmed form starts with "TextInput:" is used;
                            // the select control reads its own "TextSelect:" line from the same
                            // file.
                            var ln1 = lns.FirstOrDefault(a => a.Trim().StartsWith(pre));
                            if (string.IsNullOrWhiteSpace(ln1) == false)
                            {
                                var spl1 = ln1.Trim().Replace(pre, string.Empty).Trim().Split(new char[] { ',' });
                                // Needs exactly four comma-separated numbers in Thickness order:
                                // left, top, right, bottom. "TextInput: 4,2,4,2" gives 4 left, 2
                                // top, 4 right and 2 bottom. Any other count leaves the padding at
                                // zero.
                                if (spl1.Length == 4)
                                {
                                    margin = new Thickness(StaticTool.ValInt(spl1[0]), StaticTool.ValInt(spl1[1]), StaticTool.ValInt(spl1[2]), StaticTool.ValInt(spl1[3]));
                                }
                            }


                        }
                        tb.Padding = margin;
                    }
                    else
                        tb.Padding = new Thickness();
                }
                catch (Exception ex)
                {

                    Loger.error(ex);
                }
            }
            catch (Exception ex_)
            {
                Loger.error(ex_);
            }

        }

        private void Tb_PreviewMouseDown(object sender, object e)
        {
            if (this.curr_uiitem.enable_click == false) return;
            UI_INST.Focus_TextBox_Going = true;
        }
        private void Tb_GotFocus(object sender, RoutedEventArgs e)
        {
            // When the item is not clickable, focusing does not set the shared Focus_TextBox_Going
            // flag.
            if (this.curr_uiitem.enable_click == false) return;
            UI_INST.Focus_TextBox_Going = true;
        }

        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                // Passing anything that is not a uiitem_base, including null, reapplies the
                // current item; a uiitem_base replaces it.
                if (p_uiitem is uiitem_base == false)
                {
                    p_uiitem = this.curr_uiitem;
                }
                else
                {
                    this.curr_uiitem = p_uiitem as uiitem_base;
                }
                Canvas.SetLeft(this, this.curr_uiitem.left);
                Canvas.SetTop(this, this.curr_uiitem.top);
                tb.Width = this.curr_uiitem.width;
                tb.Height = this.curr_uiitem.height;
                // The font fills 70% of the height, rounded: a height of 40 gives 28.
                tb.FontSize = StaticTool.RoundInt(this.curr_uiitem.height * 0.7);
                // For vertical text the box is narrowed to one font size, so it is 28 wide in the
                // example above.
                if (this.curr_uiitem.text_is_ver) this.tb.Width = this.tb.FontSize;
                // Left and Right carry over; any other alignment, including Stretch, centers the
                // content.
                if (this.curr_uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Left;
                else if (this.curr_uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Right;
                else
                    this.tb.HorizontalContentAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;

                // Empty color strings fall back to fixed color strings for both the text and the
                // background.
                this.tb.Foreground = string.IsNullOrEmpty(this.curr_uiitem.text_color) ? StaticToolUwp.ToBrush_Uwp("255,0,0,0") : StaticToolUwp.ToBrush_Uwp(this.curr_uiitem.text_color);
                this.tb.Background = string.IsNullOrEmpty(this.curr_uiitem.bg_color) ? StaticToolUwp.ToBrush_Uwp("0,0,0,0") : StaticToolUwp.ToBrush_Uwp(this.curr_uiitem.bg_color);

                if (string.IsNullOrWhiteSpace(this.curr_uiitem.text_font) == false) this.tb.FontFamily = new FontFamily(this.curr_uiitem.text_font);
                if (string.IsNullOrWhiteSpace(this.curr_uiitem.text_font) == false)
                {
                    // When a font name is set, the family from FontHelper replaces the one built
                    // just above.
                    this.tb.FontFamily = PhotoApp.Tool.FontHelper.GetFontFamilyByName(this.curr_uiitem.text_font);
                }


                // The stored text is passed through PepeLang.trans before it is displayed.
                this.tb.Text = PepeLang.trans(this.curr_uiitem.text);
                this.tb.IsReadOnly = !this.curr_uiitem.enable_click;
                // A non-clickable box is made read-only and collapsed. This method never sets
                // Visibility back, so the box stays collapsed even if a later item is clickable.
                if (this.tb.IsReadOnly)
                {
                    this.tb.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }

        private void Tb_PointerPressed(object sender, object e)
        {
            try
            {
                if (this.curr_uiitem.enable_click == false) return;
                // Neither action runs inside the pointer handler. Selection and focus are passed
                // to begin_do_ui with a delay of 200, and the keyboard is passed to
                // do_thread_action with a delay of 100.
                this.begin_do_ui(() =>
                {
                    this.tb.SelectAll();
                    this.tb.Focus(FocusState.Pointer);
                }, 200);
                this.do_thread_action(() =>
                {


                    PhotoApp.Tool.TouchKeyBoardHelper.Show();

                }, 100);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void Tb_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Returns while change_go is false; the propagation loop below sets that flag on
                // each item while it updates it.
                if (this.curr_uiitem.change_go == false) return;
                if (this.curr_uiitem.enable_click == false) return;

                this.begin_do_ui(() =>
                    {
                        // The text is read when the deferred action runs, 200 after the change, so
                        // it is whatever the box holds at that moment.
                        var str = (sender as TextBox).Text;
                        // Walks every registered element and keeps only those whose item shares
                        // this item's uicode.
                        foreach (FrameworkElement uie in UI_INST_Uwp.uielement_uiitem_id_fe.Values)
                        {
                            var item = uie.DataContext as uiitem_base;
                            if (item == null) continue;
                            if (item.uicode != this.curr_uiitem.uicode) continue;
                            try
                            {
                                // Clearing change_go before the update and restoring it in finally
                                // means the flag comes back even on continue or if the refresh
                                // throws.
                                item.change_go = false;
                                item.text = str;
                                // The own item receives the text, but its element is skipped
                                // because it already shows it.
                                if (item == this.curr_uiitem)
                                {
                                    continue;
                                }
                                // Looks the element up again by item id and refreshes it from the
                                // item's new text.
                                UI_INST_Uwp.correct_fe_update_to_itemval(item, UI_INST_Uwp.uielement_uiitem_id_fe[item.id]);
                            }
                            finally
                            {
                                item.change_go = true;
                            }

                        }
                    }, 200);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// There are no subscriptions to release; the method is empty.
        /// </summary>
        public void SubscribeRemove()
        {
        }


        public void UpdateText(string text)
        {
            try
            {
                tb.begin_do_ui(() =>
                {
                    try
                    {
                        // Unlike typed text, incoming text is formatted with GetFmtName and
                        // translated before it is shown.
                        tb.Text = PepeLang.trans(StaticTool.ValStr(text).GetFmtName(""));
                        // For a card-text-move-location item that is not clickable, the text is
                        // blanked right after being set.
                        if (this.curr_uiitem.api_lst_str == "card-text-move-location" && this.curr_uiitem.enable_click == false)
                        {
                            tb.Text = string.Empty;
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });
            }
            catch (Exception ex_)
            {
                Loger.error(ex_);
            }
        }

    }

}
