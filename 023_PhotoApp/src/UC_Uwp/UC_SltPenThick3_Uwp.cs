/*
 * Pen-thickness picker with one grid column per width listed in the item's ext_2, each column
 * showing a sample curve stroked at that width. Tapping a column shows its highlight, stores the
 * width in GlobalInfo.curr_drawing_penthick and publishes SltPenThickChanged. reset_slt goes back
 * to the first width and reloads the pen color cached for the current photo type. The control
 * recolors its samples on SltPenBrushChanged, and SubscribeRemove drops that subscription.
 */
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Core;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;

namespace PhotoApp.UC_Uwp
{
    public class UC_SltPenThick3_Uwp : Grid, IMsgManager
    {
        private int slt_idx = 0;
        private Path[] path_arr = new Path[] { };
        /// <summary>
        /// Parsed from ext_2: "3,6,10" gives [3,6,10] and three columns. path_arr and bd_arr use
        /// the same indexes.
        /// </summary>
        private int[] pen_thick = null;
        private Border[] bd_arr = null;
        public UC_SltPenThick3_Uwp(uiitem_base uiitem)
        {
            pen_thick = uiitem.ext_2.Split(',').Select(a => StaticTool.ValInt(a)).ToArray();
            CreateUIElements();
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width; Height = uiitem.height;
            reset_slt();
            MsgManager.SubscribeAdd(PubMsgType.SltPenBrushChanged, OnSltPenBrushChanged);
        }
        /// <summary>
        /// Pairs with the SubscribeAdd in the constructor; call it when the control is discarded so
        /// OnSltPenBrushChanged stops being invoked.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.SltPenBrushChanged, OnSltPenBrushChanged);
        }
        private void OnSltPenBrushChanged(object[] param)
        {
            var brush = GlobalInfo.curr_drawing_pencolor;
            // The global color becomes the "A,R,G,B" text that ToBrush_Uwp parses; opaque black
            // gives "255,0,0,0".
            do_set_color($"{brush.A},{brush.R},{brush.G},{brush.B}");
        }
        private void CreateUIElements()
        {
            path_arr = new Path[pen_thick.Length];
            bd_arr = new Border[pen_thick.Length];
            for (int i = 0; i < pen_thick.Length; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
                // Tag holds the 1-based column index, read back in bd_1_Tapped. The alpha-1
                // background is practically invisible but gives the border a brush, so the whole
                // cell takes taps, not just the curve.
                var bd1 = new Border()
                {
                    Tag = i + 1,
                    Background = "1,0,0,0".ToBrush_Uwp(),
                    Margin = new Windows.UI.Xaml.Thickness(5)
                };
                bd1.Tapped += bd_1_Tapped;
                var g = new Grid();
                bd1.Child = g;
                // Highlight frame, kept collapsed until do_set_slt picks this column.
                var bd2 = new Border
                {
                    Tag = i + 1,
                    Visibility = Windows.UI.Xaml.Visibility.Collapsed,
                    BorderThickness = new Windows.UI.Xaml.Thickness(2),
                    BorderBrush = "255,255,255,255".ToBrush_Uwp(),
                    Background = "30,0,0,0".ToBrush_Uwp()
                };
                g.Children.Add(bd2);
                bd_arr[i] = bd2;
                // The Viewbox scales the 150-unit-wide curve to fit the cell, so the stroke widths
                // scale with it and the samples show widths relative to each other.
                var vb1 = new Viewbox
                {
                    Margin = new Windows.UI.Xaml.Thickness(20, 0, 20, 0)
                };
                g.Children.Add(vb1);
                var path1 = new Path
                {
                    StrokeStartLineCap = Windows.UI.Xaml.Media.PenLineCap.Round,
                    StrokeEndLineCap = Windows.UI.Xaml.Media.PenLineCap.Round,
                    Stroke = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Red),
                    StrokeThickness = pen_thick[i],
                    Data = (Geometry)Windows.UI.Xaml.Markup.XamlReader.Load("<PathGeometry xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'><PathGeometry.Figures><PathFigure StartPoint='0,50'><BezierSegment Point1='50,0' Point2='100,100' Point3='150,50' /></PathFigure></PathGeometry.Figures></PathGeometry>"),
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Center,
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Center,
                };
                vb1.Child = path1; path_arr[i] = path1;
                Grid.SetColumn(bd1, i);
                Children.Add(bd1);
            }
        }
        public void reset_slt()
        {
            // This value is replaced by do_set_slt(0) at the end, which stores the first listed
            // width.
            GlobalInfo.curr_drawing_penthick = 5;
            // Pen colors are cached per photo type. The first cached color wins, and black stays
            // when the key is missing, holds no color list, or the list is empty.
            var text_brush_key = "draw-brush-" + GlobalInfo.Instance.curr_photype.GetHashCode();
            GlobalInfo.curr_drawing_pencolor = System.Windows.Media.Colors.Black;
            if (GlobalInfo.key_val_dict_object.ContainsKey(text_brush_key))
            {
                var colors_cache = GlobalInfo.key_val_dict_object[text_brush_key] as List<System.Drawing.Color>;
                if (colors_cache != null && colors_cache.Any())
                {
                    var c = colors_cache.First(); if (colors_cache.Any()) GlobalInfo.curr_drawing_pencolor = System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
                }
            }
            MsgManager.PublishMsgAsyn(PubMsgType.SltPenBrushChanged);
            MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
            slt_idx = 0;
            // The samples themselves are reset to opaque black here.
            do_set_color("255,0,0,0");
            do_set_slt(0);
        }
        public void do_set_color(string color)
        {
            // Passed to begin_do_ui with Normal dispatcher priority; each path gets its own brush
            // parsed from the same string.
            this.begin_do_ui(() =>
            {
                foreach (var path in path_arr)
                {
                    path.Stroke = color.ToBrush_Uwp();
                }
            }, 0, CoreDispatcherPriority.Normal);
        }
        private void bd_1_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Tag is 1-based, so tapping the third column (Tag 3) selects index 2.
            do_set_slt(StaticTool.ValInt((sender as Border).Tag) - 1);
        }
        /// <summary>
        /// slt_idx must lie within pen_thick. An out-of-range index throws after all highlights are
        /// collapsed but before the global width changes.
        /// </summary>
        public void do_set_slt(int slt_idx = 0)
        {
            foreach (var bd in bd_arr)
            {
                bd.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
            }
            bd_arr[slt_idx].Visibility = Windows.UI.Xaml.Visibility.Visible;
            GlobalInfo.curr_drawing_penthick = pen_thick[slt_idx];
            MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
        }
    }
}
