using System;
using System.Collections.Generic;
using System.Linq;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;

namespace PhotoApp.UC_Uwp
{
    /// <summary>
    /// The common part of the UWP pickers (colour, image, font, history border): one cell per
    /// value in a row, the chosen cell framed, the choice kept in GlobalInfo.key_val_dict under the
    /// item's ext_3 and the item's events_after_sltone run, as UC_SltThick_Uwp does for pens.
    /// </summary>
    public abstract class UC_SltList_Uwp : Grid
    {
        protected uiitem_base puiitem = null;
        protected List<string> values = new List<string>();
        protected List<Border> frames = new List<Border>();
        protected List<Grid> cells = new List<Grid>();
        protected int slt_idx = -1;

        protected UC_SltList_Uwp(uiitem_base uiitem)
        {
            puiitem = uiitem;
            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width;
            Height = uiitem.height;
        }

        /// <summary>The content of one cell (a colour swatch, an image, a font sample).</summary>
        protected abstract UIElement CreateCell(string value);

        /// <summary>Fills the cells from the values; nothing is chosen until a cell is tapped.</summary>
        public void SetValues(IEnumerable<string> lst)
        {
            values = lst.Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            Children.Clear(); ColumnDefinitions.Clear(); frames.Clear(); cells.Clear();
            slt_idx = -1;
            for (int i = 0; i < values.Count; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition());
                var bd = new Border { Tag = i, Background = "1,0,0,0".ToBrush_Uwp(), Margin = new Thickness(5) };
                bd.Tapped += Bd_Tapped;
                var g = new Grid();
                bd.Child = g;
                var frame = new Border { Visibility = Visibility.Collapsed, BorderThickness = new Thickness(2), BorderBrush = "255,255,255,255".ToBrush_Uwp(), Background = "30,0,0,0".ToBrush_Uwp() };
                g.Children.Add(frame);
                g.Children.Add(CreateCell(values[i]));
                frames.Add(frame);
                cells.Add(g);
                Grid.SetColumn(bd, i);
                Children.Add(bd);
            }
        }

        private void Bd_Tapped(object sender, TappedRoutedEventArgs e)
        {
            do_set_slt(StaticTool.ValInt((sender as FrameworkElement).Tag));
            UI_INST.do_events(puiitem.events_after_sltone);
        }

        /// <summary>Frames the chosen cell and keeps its value under ext_3.</summary>
        public void do_set_slt(int idx)
        {
            for (int i = 0; i < frames.Count; i++) frames[i].Visibility = i == idx ? Visibility.Visible : Visibility.Collapsed;
            if (idx < 0 || idx >= values.Count) return;
            slt_idx = idx;
            if (!string.IsNullOrWhiteSpace(puiitem.ext_3)) GlobalInfo.key_val_dict[puiitem.ext_3] = values[idx];
            OnSelected(values[idx]);
        }

        protected virtual void OnSelected(string value) { }
    }
}
