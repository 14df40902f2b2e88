/*
 * Draws a text as a horizontal row of one TextBlock per character, with a fixed gap before each
 * character, scaled by a Viewbox into the box the item defines. UpdateToItemVal reads position,
 * visibility, alignment, colour, font and spacing from the item, then forces UpdateText to rebuild
 * the row. UpdateText compares the text with the last one and hands the rebuild to begin_do_ui,
 * which first reuses TextBlocks kept in cache_tb_lst from the previous row and only then creates
 * new ones. The colour, font and spacing fields are shared state that the rebuild reads, so they
 * must be set before UpdateText runs.
 */
using System;
using PhotoApp;
using System.Collections.Generic;
using System.Linq;
using Windows.Foundation;
using Windows.System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;using xui = Windows.UI.Xaml;using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using static System.StaticTool;
using static System.FileNameHelper;
using Windows.UI.ViewManagement;
using Windows.Graphics.Imaging;

namespace PhotoApp.UC
{
    public class UC_Text_Split_Uwp : Grid, IMsgManager, IReset, IText
    {
        private uiitem_base curr_uiitem = null;
        private FontFamily text_font_family = new FontFamily("微软雅黑");
        private Brush text_font_textcolor = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Left margin, in pixels, given to every character block.
        /// </summary>
        private int text_split = 0;
        private Viewbox vb = null;
        private Grid gridp = null;
        private StackPanel spContainer = null;
        private Border bdline = null;//下划线
        private OutlinedTextBlock tbLine = null;
        private string text_last = "";
        /// <summary>
        /// Spare TextBlocks kept between rebuilds, so a new row takes existing blocks before
        /// allocating new ones.
        /// </summary>
        private List<TextBlock> cache_tb_lst = new List<TextBlock>();
        public UC_Text_Split_Uwp(uiitem_base uiitem)
        {
            try
            {
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_Text_Split_Uwp(uiitem);
                curr_uiitem = uiitem;

                // The Viewbox scales the whole row to the control's fixed size, so the
                // per-character font size sets proportions rather than final size.
                vb = new Viewbox();
                this.Children.Add(vb);
                gridp = new Grid();
                vb.Child = gridp;


                spContainer = new StackPanel() { Orientation = Orientation.Horizontal };
                gridp.Children.Add(spContainer);
                bdline = new Border()
                {
                    Visibility = Visibility.Collapsed,
                    BorderBrush = new SolidColorBrush(Colors.White),
                    BorderThickness = new Thickness(0, 0, 0, 1.4),
                    Margin = new Thickness(2, 0, 2, -5),//这个padding太小，至少需要-3，下划线才不会压住文字。
                };
                gridp.Children.Add(bdline);

                UpdateToItemVal(curr_uiitem);

            }
            catch (Exception e) { Loger.error(e); }
        }


        /// <summary>
        /// Position is set through Canvas attached properties, so it takes effect only when this
        /// control sits in a Canvas.
        /// </summary>
        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                uiitem_base a = p_uiitem as uiitem_base;
                if (a == null)
                {
                    a = curr_uiitem;
                }
                else
                {
                    curr_uiitem = a;//记录当前对象
                }

                Canvas.SetLeft(this, a.left);
                Canvas.SetTop(this, a.top);



                if (a.visible)
                    Visibility = Visibility.Visible;
                else
                    Visibility = Visibility.Collapsed;

                //这两个值必须在StackPanel定义后面定义，否则局面错乱。
                gridp.HorizontalAlignment = (Windows.UI.Xaml.HorizontalAlignment)(a.horizontalAlignment).GetHashCode();
                gridp.VerticalAlignment = (Windows.UI.Xaml.VerticalAlignment)(a.verticalAlignment).GetHashCode();


                //尺寸已经没法用了 强制按设计器写出
                this.Width = a.width;
                this.Height = a.height;

                // A missing colour falls back to a fixed colour string, while a blank font keeps
                // whatever font was set before.
                if (string.IsNullOrEmpty(a.text_color))
                    text_font_textcolor = StaticToolUwp.ToBrush_Uwp("255,0,0,0");
                else
                    text_font_textcolor = StaticToolUwp.ToBrush_Uwp(a.text_color);

                if (!string.IsNullOrWhiteSpace(a.text_font))
                    text_font_family = new FontFamily(a.text_font);

                // ext_2 is read with its "text-split:" prefix removed, so "text-split:4" gives a
                // gap of 4 before each character.
                text_split = StaticTool.ValInt(StaticTool.ValStr(curr_uiitem.ext_2).Replace("text-split:", ""));

                var text = System.PepeLang.trans(FileNameHelper.GetFmtName(a.text, a.text_fmt));

                text_last = null;
                UpdateText(text);

                //vb前置的对齐控制
                if (a.horizontalAlignment == System.HorizontalAlignment.Left)
                    vb.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left;
                else if (a.horizontalAlignment == System.HorizontalAlignment.Right)
                    vb.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Right;
                else
                    vb.HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center;
            }
            catch (Exception e) { Loger.error(e); }
        }


        public void SubscribeRemove()
        {

        }
        public void UpdateText(string text)
        {
            try
            {
                text = StaticTool.ValStr(text).GetFmtName("");

                // Unchanged text is skipped; UpdateToItemVal clears text_last first, so colour, font
                // or spacing changes still rebuild the row.
                if (text == text_last) return;
                text_last = text;

                // The spacing is copied into a local so the callback uses the value current at
                // this call.
                var split = text_split;
                StaticTool.begin_do_ui(this, () =>
                {
                    try
                    {
                        // All current blocks move to the cache first, and reuse takes from its
                        // front. For example, "AB" then "ABCD" reuses the two blocks and creates
                        // two more; a later "A" reuses one and leaves three cached.
                        foreach (TextBlock _tb in spContainer.Children) cache_tb_lst.Add(_tb);
                        spContainer.Children.Clear();
                        // Empty or whitespace-only text leaves the row empty while the old blocks
                        // stay in the cache.
                        if (!string.IsNullOrWhiteSpace(text))
                        {
                            foreach (var c1 in text.ToArray())
                            {
                                TextBlock tb=null;
                                if (cache_tb_lst.Any())
                                {
                                    tb = cache_tb_lst.First();
                                    cache_tb_lst.Remove(tb);
                                }
                                else
                                {
                                    tb = new TextBlock();
                                }

                                spContainer.Children.Add(tb);

                                // Each character is translated on its own through PepeLang.trans.
                                tb.Text = System.PepeLang.trans(c1+"");
                                tb.Margin = new Thickness(split, 0, 0, 0);
                                tb.Foreground = text_font_textcolor;
                                tb.FontFamily = text_font_family;
                                // The font size equals the item height, so each glyph is sized to
                                // the box height before the Viewbox scales the row.
                                tb.FontSize = curr_uiitem.height;
                            }
                        }
                        else
                        {
                        }

                        if (tbLine != null)
                            tbLine.Text = System.PepeLang.trans(text);

                    }
                    catch (Exception e) { Loger.error(e); }
                });
            }
            catch (Exception e) { Loger.error(e); }
        }

    }
}
