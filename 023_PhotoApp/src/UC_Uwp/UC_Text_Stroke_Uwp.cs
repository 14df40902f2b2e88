/*
 * Draws a caption as a horizontal row of outlined characters, one OutlinedTextBlock_Uwp per
 * character, inside a Viewbox that scales the row to the item's box. UpdateToItemVal copies
 * position, size, visibility, font and alignment from the item. It also reads stroke color and
 * width from ext_1 and character spacing from ext_2. UpdateText then rebuilds the row on the UI
 * dispatcher. Blocks taken out of the row are pooled in cache_tb_lst and reused later, so new text
 * mostly restyles existing blocks instead of creating new ones.
 */
using Lib.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace PhotoApp.UC_Uwp
{
    internal class UC_Text_Stroke_Uwp : Grid, IMsgManager, IReset, IText
    {
        private readonly StackPanel spContainer;
        private readonly Viewbox vb;
        private uiitem_base curr_uiitem = null;
        private FontFamily text_font_family = new FontFamily("Microsoft YaHei");
        private Brush text_font_textcolor = new SolidColorBrush(Windows.UI.Colors.Black);
        private int text_split = 0;
        /// <summary>
        /// Stroke settings persist between UpdateToItemVal calls: a key absent from ext_1 leaves
        /// the previous value in place.
        /// </summary>
        private Brush bs_stroke = new SolidColorBrush(Windows.UI.Colors.Transparent);
        private int stroke_thick = 0;
        private string text_last = "";
        /// <summary>
        /// Pool of detached character blocks. It keeps the surplus when text gets shorter, and it
        /// is only touched inside the dispatcher callback.
        /// </summary>
        private readonly List<OutlinedTextBlock_Uwp> cache_tb_lst = new List<OutlinedTextBlock_Uwp>();
        public UC_Text_Stroke_Uwp(uiitem_base uiitem)
        {
            // Construction errors are logged rather than thrown, so the caller still gets a
            // control back.
            try
            {
                uiitem = uiitem.Ext_Before_EleCreate_UC_Text_Stroke_Uwp();
                curr_uiitem = uiitem;
                vb = new Viewbox()
                {
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                };
                spContainer = new StackPanel
                {
                    Orientation = Orientation.Horizontal,
                };
                vb.Child = spContainer; Children.Add(vb);
                UpdateToItemVal(curr_uiitem);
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
                // Any argument that is not a uiitem_base, null included, falls back to the last
                // item.
                var uiitem = p_uiitem as uiitem_base ?? curr_uiitem;  //兼容调试
                curr_uiitem = uiitem;
                Canvas.SetLeft(this, uiitem.left);
                Canvas.SetTop(this, uiitem.top);
                Visibility = uiitem.visible ? Windows.UI.Xaml.Visibility.Visible : Windows.UI.Xaml.Visibility.Collapsed;
                Width = uiitem.width; Height = uiitem.height;
                vb.Width = uiitem.width; vb.Height = uiitem.height;
                spContainer.Width = uiitem.width; spContainer.Height = uiitem.height;
                text_font_textcolor = string.IsNullOrEmpty(uiitem.text_color) ? new SolidColorBrush(Windows.UI.Colors.Black) : uiitem.text_color.ToBrush_Uwp();
                if (!string.IsNullOrWhiteSpace(uiitem.text_font)) text_font_family = new FontFamily(uiitem.text_font);
                // An ext_2 of "text-split:4" gives a 4-unit left margin before every character.
                text_split = StaticTool.ValInt(StaticTool.ValStr(curr_uiitem.ext_2).Replace("text-split:", ""));
                // GetHashCode of an int-backed enum returns its numeric value, so alignment is
                // mapped to the Xaml enum by number and the two enums must keep the same order.
                vb.HorizontalAlignment = (Windows.UI.Xaml.HorizontalAlignment)uiitem.horizontalAlignment.GetHashCode();
                // ext_1 holds key:value pairs separated by semicolons, e.g.
                // "stroke-color:255,255,0,0;stroke-thick:2". Entries without a colon are skipped,
                // and only the text between the first and second colon is taken as the value.
                var ext_arr = StaticTool.ValStr(uiitem.ext_1).Split(';');
                foreach (var ss in ext_arr)
                {
                    var pss = ss.Split(':');
                    if (pss.Length < 2)
                    {
                        continue;
                    }
                    if (pss[0] == "stroke-color") bs_stroke = pss[1].ToBrush_Uwp();
                    if (pss[0] == "stroke-thick") stroke_thick = StaticTool.ValInt(pss[1]);
                }
                // Without a positive stroke-thick the text is never set here, so the control stays
                // empty until UpdateText is called directly. Otherwise the blocks are rebuilt even
                // for the same caption, so new styling is applied.
                if (stroke_thick > 0)
                {
                    text_last = null;
                    UpdateText(PepeLang.trans(uiitem.text.GetFmtName(uiitem.text_fmt)));
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        public void UpdateText(string text)
        {
            try
            {
                text = PepeLang.trans(StaticTool.ValStr(text).GetFmtName(""));
                // Unchanged text is skipped, so repeated updates do not rebuild the character
                // blocks; UpdateToItemVal clears text_last first to force a rebuild.
                if (text == text_last) return;
                text_last = text;
                // Copied before queuing so the callback uses the spacing in effect when UpdateText
                // was called.
                var split = text_split;
                this.begin_do_ui(() =>
                {
                    try
                    {
                        // Every current block goes to the pool before the row is cleared. The loop
                        // below takes from the front of the pool and creates a block only when the
                        // pool is empty. With 3 pooled blocks and 5 characters, 3 are reused and 2
                        // are new.
                        foreach (OutlinedTextBlock_Uwp item in spContainer.Children)
                        {
                            cache_tb_lst.Add(item);
                        }
                        spContainer.Children.Clear();
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            foreach (var item in text)
                            {
                                OutlinedTextBlock_Uwp t;
                                if (cache_tb_lst.Any())
                                {
                                    t = cache_tb_lst.First();
                                    cache_tb_lst.Remove(t);
                                }
                                else
                                {
                                    // New blocks get the current item; reused ones keep the item
                                    // they were built with, and only the properties set below are
                                    // refreshed.
                                    t = new OutlinedTextBlock_Uwp(curr_uiitem);
                                }
                                spContainer.Children.Add(t);
                                // Each character is translated again on its own, after the whole
                                // string already was, and the block shows that per-character
                                // result.
                                t.Text = PepeLang.trans(item.ToString());
                                t.Margin = new Windows.UI.Xaml.Thickness(split, 0, 0, 0);
                                t.SetFontFamily(text_font_family);
                                t.StrokeColor = bs_stroke;
                                t.StrokeThickness = stroke_thick;
                                // Foreground is read from the item's text_color on every rebuild.
                                t.ForegroundColor = curr_uiitem.text_color.ToBrush_Uwp();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Required by IMsgManager; this control registers no message handlers, so there is nothing
        /// to remove.
        /// </summary>
        public void SubscribeRemove()
        {
        }
    }
}
