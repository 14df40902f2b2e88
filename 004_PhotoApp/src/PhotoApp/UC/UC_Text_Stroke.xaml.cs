// Moved unchanged from UC_TextInput.xaml.cs, which holds 004's copies of UC_TextInput, UC_TextSelect and
// UC_Text_Split (PhotoApp builds 023's copies of those); PhotoApp builds this class with its own XAML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;

namespace PhotoApp.UC
{
    public partial class UC_Text_Stroke : Grid, IMsgManager, IReset, IText
    {
        //--------------------------------- 区域 : 字段变量 ---------------------------------//

        private int text_split = 0;
        System.Windows.Media.FontFamily text_font_family = new System.Windows.Media.FontFamily("微软雅黑");
        System.Windows.Media.Brush text_font_textcolor = Brushes.Black;
        uiitem_base curr_uiitem;
        private int stroke_thick = 0;
        OutlinedTextBlock tbLine;
        System.Windows.Media.Brush bs_stroke = Brushes.Transparent;
        //--------------------------------- 区域 : 构造函数 ---------------------------------//
        // 实例化 初始化ui控件
        public UC_Text_Stroke(uiitem_base uiitem)
        {
            curr_uiitem = uiitem;

            InitializeComponent();
            UpdateToItemVal(curr_uiitem);
        }
      

        // 将ui属性值和data.uiitem属性值进行同步
        public void UpdateToItemVal(object p_uiitem)
        {
            var uiitem = p_uiitem as uiitem_base;
            if (uiitem == null)
                uiitem = curr_uiitem;
            else
                curr_uiitem = uiitem;

            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);

            if (uiitem.visible)
            {
                Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                Visibility = System.Windows.Visibility.Collapsed;
            }

            this.Width = uiitem.width;
            this.Height = uiitem.height;

            // The Viewbox and the panel are both sized to the item, so the drawn characters scale
            // to fit the item's box.
            this.vb.Width = uiitem.width;
            this.vb.Height = uiitem.height;
            this.spContainer.Width = uiitem.width;
            this.spContainer.Height = uiitem.height;
            text_font_textcolor = string.IsNullOrEmpty(uiitem.text_color) ? System.Windows.Media.Brushes.Black : uiitem.text_color.ToBrush();

            if (!string.IsNullOrWhiteSpace(uiitem.text_font))
                text_font_family = new FontFamily(uiitem.text_font);

            this.text_split = uiitem.ext_2.ValStr().Replace("text-split:", "").ValInt();
            if (uiitem.horizontalAlignment == System.HorizontalAlignment.Left)
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            else if (uiitem.horizontalAlignment == System.HorizontalAlignment.Right)
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
            else
                vb.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;

            var arrExt = uiitem.ext_1.ValStr().Split(';');
            foreach (var ext in arrExt)
            {
                var arrKeyVal = ext.Split(':');
                if (arrKeyVal.Length >= 2)
                {
                    if (arrKeyVal[0] == "stroke-color")
                    {
                        bs_stroke = arrKeyVal[1].ToBrush();
                    }
                    else if (arrKeyVal[0] == "stroke-thick")
                    {
                        stroke_thick = arrKeyVal[1].ValInt();
                    }
                }
            }

            // Characters are built only when the stroke thickness is positive. Otherwise the panel
            // keeps whatever it held.
            if (stroke_thick > 0)
            {
                text_last = null;
                // The item's format is applied here, and UpdateText then formats again with an
                // empty pattern.
                UpdateText(FileNameHelper.GetFmtName(uiitem.text, uiitem.text_fmt));
            }
        }

        public void SubscribeRemove()
        {
        }
        string text_last = "";

        List<OutlinedTextBlock> cache_tb_lst = new List<OutlinedTextBlock>();
       
        public async void UpdateText(string text)
        {
            // As in UC_Text_Split, unchanged text returns early (UpdateToItemVal clears text_last
            // first, so new styling is applied), and the pooled blocks are reused for each
            // character.
            text = FileNameHelper.GetFmtName(text.ValStr(), "");
            if (text == text_last)
                return;

            text_last = text;
            int split = text_split;
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // Every child of this panel is an OutlinedTextBlock, because only this method
                    // adds to it.
                    foreach (OutlinedTextBlock tb in spContainer.Children)
                    {
                        cache_tb_lst.Add(tb);
                    }

                    spContainer.Children.Clear();
                    {
                        {
                            if (!string.IsNullOrWhiteSpace(text))
                            {
                                foreach (var c in text)
                                {
                                    OutlinedTextBlock twi = null;
                                    if (cache_tb_lst.Any())
                                    {
                                        twi = cache_tb_lst.First();
                                        cache_tb_lst.Remove(twi);
                                    }
                                    else
                                    {
                                        twi = new OutlinedTextBlock();
                                    }
                                    spContainer.Children.Add(twi);
                                    twi.Text = c.ToString().trans();
                                    twi.Margin = new Thickness(split, 0, 0, 0);

                                    twi.FontFamily = text_font_family;
                                    twi.Stroke = bs_stroke;
                                    twi.StrokeThickness = stroke_thick;
                                    // Each character takes its fill from the current item's colour
                                    // when it is drawn, not from a value cached by
                                    // UpdateToItemVal.
                                    twi.Fill = curr_uiitem.text_color.ToBrush();
                                }
                            }
                        }
                    }

                    if (tbLine != null)
                    {
                        tbLine.Text = text.trans();
                    }


                }
                catch (Exception e) { Loger.error(e); }
            }));
        }
    }
}
