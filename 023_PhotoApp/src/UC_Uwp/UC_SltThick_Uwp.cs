/*
 * Builds a scrollable grid of tappable pen previews, one for each pairing of a stroke thickness
 * with one of four pen styles, and reports the tapped choice to the rest of the app. The
 * constructor parses the thickness list from ext_2, builds every cell through CreateUIElements and
 * CreateLineEffect, places itself on a Canvas, then selects cell 0 through reset_slt. Three
 * structures share one cell index: bd_arr holds each cell's selection overlay, idx_cell_info maps
 * the index to a thickness row and pen style, and idx_thick_dict holds the preview drawing that
 * do_set_color recolors. Selecting a cell through do_set_slt sets GlobalInfo.curr_drawing_penthick
 * and publishes pen-thickness and pen-type messages.
 */
using PhotoApp.Enums;
using System.Linq;
using System.Collections.Generic;
using System;
using Windows.UI;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Shapes;
using UIColor = Windows.UI.Color;
using HorizontalAlignment = global::Windows.UI.Xaml.HorizontalAlignment;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;


namespace PhotoApp.UC_Uwp
{
    //slt thick and pen type
    public class UC_SltThick_Uwp : Grid
    {
        /// <summary>
        /// Number of pen styles CreateLineEffect draws (0 to 3); a cell's column index modulo this
        /// value gives its pen style.
        /// </summary>
        private const int PEN_TYPE_COUNT = 4;
        uiitem_base? puiitem = null;
        /// <summary>
        /// Key into GlobalInfo.key_val_dict, taken from ext_3; do_set_slt writes an empty string to
        /// it on every call.
        /// </summary>
        string cache_key_name_whenslt = "";
        /// <summary>
        /// Thickness values parsed from ext_2, indexed by a cell's grid row; for example "2,4,6"
        /// gives [2,4,6].
        /// </summary>
        int[]? pen_thick = null;
        Dictionary<int, CellInfo> idx_cell_info = new Dictionary<int, CellInfo>();
        ScrollViewer? sv = null;
        List<string> imglst = new List<string>();
        Dictionary<int, Grid> idx_thick_dict = new Dictionary<int, Grid>();
        /// <summary>
        /// Index of the last valid selection; a request to do_set_slt with an out-of-range index
        /// leaves it unchanged.
        /// </summary>
        int slt_idx = -1;
        /// <summary>
        /// Selection overlays in cell-index order; after do_set_slt at most one of them is Visible.
        /// </summary>
        Border[]? bd_arr = null;


        public UC_SltThick_Uwp(uiitem_base uiitem)
        {
            try
            {
                pen_thick = uiitem.ext_2.Split(',').Select(a => StaticTool.ValInt(a)).ToArray();
                // puiitem has to be assigned before CreateUIElements runs, because that method
                // reads its width and height to size the ScrollViewer and the content grid.
                puiitem = uiitem;
                // Assigned before reset_slt, because do_set_slt writes to this key.
                cache_key_name_whenslt = puiitem.ext_3;
                CreateUIElements(uiitem);
                Canvas.SetLeft(this, uiitem.left);
                Canvas.SetTop(this, uiitem.top);
                Width = uiitem.width;
                Height = uiitem.height;
                // Selects cell 0, so a pen thickness and pen type are published as soon as the
                // control is built.
                reset_slt();
                DiagnoseBdArr();
            }
            catch (Exception ex)
            {
                // A failure anywhere above is only logged, so later steps such as the initial
                // selection are skipped and the control can be left partly built.
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Logs each empty slot of bd_arr by its index, or logs once if the array itself was never
        /// created.
        /// </summary>
        void DiagnoseBdArr()
        {
            try
            {
                if (bd_arr == null)
                {
                    Loger.error("DiagnoseBdArr: bd_arr is null!");
                    return;
                }
                
                int nullCount = 0;
                int validCount = 0;
                
                for (int i = 0; i < bd_arr.Length; i++)
                {
                    if (bd_arr[i] == null)
                    {
                        nullCount++;
                        Loger.error($"DiagnoseBdArr: bd_arr[{i}] is null");
                    }
                    else
                    {
                        validCount++;
                    }
                }
                
           
            }
            catch (Exception ex)
            {
                Loger.error($"DiagnoseBdArr error: {ex}");
            }
        }

        /// <summary>
        /// Lays out a content grid of ext_int_2 rows by ext_int_1 × 4 columns inside a ScrollViewer
        /// with hidden scrollbars. For example, ext_int_1 = 1, ext_int_2 = 3 and height 300 give 4
        /// columns, 3 rows of height 100 and 12 cells; cell idx 5 sits at row 1, column 1, so its
        /// ThickIndex is 1 and its PenType is 1.
        /// </summary>
        void CreateUIElements(uiitem_base uiitem)
        {
            int rows = uiitem.ext_int_1;
            int columns = uiitem.ext_int_2;
            int totalCells = rows * PEN_TYPE_COUNT;
            int cellWidth = (int)uiitem.width / totalCells;
            int cellHeight = (int)uiitem.height / columns;
            bd_arr = new Border[totalCells * columns];
            int gridMargin = uiitem.ext_int_3;
            
            // 创建ScrollViewer作为可滚动容器
            sv = new ScrollViewer();
            sv.Width = puiitem.width;
            sv.Height = puiitem.height;
            sv.HorizontalScrollBarVisibility = ScrollBarVisibility.Hidden;
            sv.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            this.Children.Add(sv);
            
            // 创建Grid作为ScrollViewer的内容
            Grid grid = new Grid();
            grid.Width = puiitem.width;
            // cellHeight comes from integer division, so the grid height is rounded down: height
            // 301 over 3 rows gives rows of 100 and a grid 300 high.
            grid.Height = columns * cellHeight;
            sv.Content = grid;

            // Starts at -1 because it is incremented at the top of each cell, so the first cell is
            // 0 and indices run in row-major order that matches bd_arr.
            int idx = -1;
            int createdCount = 0;
            int errorCount = 0;
            
            // 添加RowDefinition和ColumnDefinition
            for (int row = 0; row < columns; row++)
            {
                grid.RowDefinitions.Add(new RowDefinition());
            }
            for (int col = 0; col < totalCells; col++)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition());
            }
            
            // 添加cell到grid中
            for (int row = 0; row < columns; row++)
            {
                for (int col = 0; col < totalCells;)
                {
                    try
                    {
                        idx++;
                        // The grid row picks the thickness and the column modulo 4 picks the
                        // style, so with ext_int_1 = 2 the columns 1 and 5 repeat the same
                        // thickness and style.
                        var ti = row;
                        var pt = col % PEN_TYPE_COUNT;
                        idx_cell_info[idx] = new CellInfo() { ThickIndex = ti, PenType = pt };
                        // Tag stores the index plus one, and bd_1_Tapped subtracts one to get it
                        // back. The almost transparent background still gives the border a brush,
                        // so taps register across the whole cell.
                        var bd = new Border { Tag = idx + 1, Background = StaticToolUwp.ToBrush_Uwp("1,0,0,0"), Margin = new Thickness(5) };
                        bd.Tapped += bd_1_Tapped;
                        var gd = new Grid();
                        bd.Child = gd;
                        // Selection overlay; it stays hidden until do_set_slt shows it.
                        var bdnormal = new Border { Tag = idx + 1, Visibility = Visibility.Collapsed, BorderThickness = new Thickness(2), BorderBrush = StaticToolUwp.ToBrush_Uwp("255,255,255,255"), Background = StaticToolUwp.ToBrush_Uwp("30,0,0,0"), };
                        gd.Children.Add(bdnormal);
                        // Faint frame at 0.3 opacity that is always visible; it is added after the
                        // overlay, so it renders above it.
                        var bdhigh = new Border { Tag = idx + 1, Visibility = Visibility.Visible, BorderThickness = new Thickness(2), BorderBrush = StaticToolUwp.ToBrush_Uwp("255,255,255,255"), Background = StaticToolUwp.ToBrush_Uwp("20,0,0,0"), Opacity = 0.3 };
                        gd.Children.Add(bdhigh);
                        bd_arr[idx] = bdnormal;
                        var linuie = CreateLineEffect(ti, pt);
                        idx_thick_dict[idx] = linuie;

                        // The Viewbox scales the fixed 200×150 preview to fit the cell, inset by
                        // the margin from ext_int_3.
                        var vb = new Viewbox { Margin = new Thickness(gridMargin) };
                        vb.Child = linuie;
                        gd.Children.Add(vb);

                        Grid.SetColumn(bd, col);
                        Grid.SetRow(bd, row);
                        grid.Children.Add(bd);
                        
                        createdCount++;
                    }
                    catch (Exception cellEx)
                    {
                        // A failed cell is logged and skipped, but col still advances below, so
                        // later cells keep their positions and idx stays aligned with bd_arr.
                        errorCount++;
                        Loger.error($"CreateUIElements cell error at r={row}, c={col}, cridx={idx}: {cellEx.Message}\n{cellEx.StackTrace}");
                    }
                    col++;
                }
            }
        }

        /// <summary>
        /// Parses a new geometry on each call: a single Bezier curve from (0,50) to (150,50).
        /// </summary>
        Geometry CreatePathGeometry()
        {
            return (Geometry)XamlReader.Load(
          "<PathGeometry xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
          "<PathGeometry.Figures>" +
          "<PathFigure StartPoint='0,50'>" +
          "<BezierSegment Point1='50,0' Point2='100,100' Point3='150,50' />" +
          "</PathFigure>" +
          "</PathGeometry.Figures>" +
          "</PathGeometry>"
      );
        }

        /// <summary>
        /// Draws one cell's preview on a fixed 200×150 grid scaled 1.2× about its centre (100,75).
        /// The stroke width is twice the thickness value, so thickness 5 gives tck 10.
        /// </summary>
        Grid CreateLineEffect(int thickIndex, int penType)
        {
            // 创建一个Grid包含UI元素
            var grid = new Grid();
            grid.Width = 200d;
            grid.Height = 150d;
            var gridTransform = new ScaleTransform
            {
                ScaleX = 1.2,
                ScaleY = 1.2,
                CenterX = 100d,
                CenterY = 75d
            };
            grid.RenderTransform = gridTransform;
            
            // An out-of-range thickness index returns an empty preview instead of throwing.
            if (pen_thick == null || thickIndex < 0 || thickIndex >= pen_thick.Length)
            {
                Loger.error($"CreateLineEffect: Invalid thickIndex={thickIndex}, pen_thick.Length={pen_thick?.Length ?? 0}");
                return grid;
            }
            var tck = pen_thick[thickIndex] * 2;
            
            // 根据penType创建不同的UI效果
            if (penType == 0)
            {
                var path = new Path();
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.Stroke = new SolidColorBrush(Colors.Black);
                path.StrokeThickness = tck;
                path.Data = CreatePathGeometry();
                path.VerticalAlignment = VerticalAlignment.Center;
                path.HorizontalAlignment = HorizontalAlignment.Center;
                grid.Children.Add(path);
            }
            else if (penType == 1)
            {
                var path = new Path();
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.Stroke = new SolidColorBrush(Colors.Black);
                path.StrokeThickness = tck;
                path.Data = CreatePathGeometry();
                path.VerticalAlignment = VerticalAlignment.Center;
                path.HorizontalAlignment = HorizontalAlignment.Center;
                grid.Children.Add(path);

                // Style 1 overlays a thin white line; with tck 10 it is 2.3 wide and shifted 3 up
                // and 3 left through negative margins.
                var path2 = new Path();
                path2.StrokeStartLineCap = PenLineCap.Round;
                path2.StrokeEndLineCap = PenLineCap.Round;
                path2.Stroke = new SolidColorBrush(Colors.White);
                path2.StrokeThickness = tck * 0.23;
                path2.Data = CreatePathGeometry();
                path2.VerticalAlignment = VerticalAlignment.Center;
                path2.HorizontalAlignment = HorizontalAlignment.Center;
                path2.Margin = new Thickness(-tck * 0.3, -tck * 0.3, 0, 0);
                grid.Children.Add(path2);
            }
            else if (penType == 2)
            {
                var path = new Path();
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.Stroke = new SolidColorBrush(Colors.Black);
                path.StrokeThickness = tck;
                path.Data = CreatePathGeometry();
                path.VerticalAlignment = VerticalAlignment.Center;
                path.HorizontalAlignment = HorizontalAlignment.Center;
                grid.Children.Add(path);

                // Style 2 overlays a wide white core; with tck 10 it is 7.5 wide and shifted by 1.
                var path2 = new Path();
                path2.StrokeStartLineCap = PenLineCap.Round;
                path2.StrokeEndLineCap = PenLineCap.Round;
                path2.Stroke = new SolidColorBrush(Colors.White);
                path2.StrokeThickness = tck * 0.75;
                path2.Data = CreatePathGeometry();
                path2.VerticalAlignment = VerticalAlignment.Center;
                path2.HorizontalAlignment = HorizontalAlignment.Center;
                path2.Margin = new Thickness(-tck * 0.1, -tck * 0.1, 0, 0);
                grid.Children.Add(path2);
            }
            else if (penType == 3)
            {
                // 极端彩(四个线条堆叠)
                double offset = tck / 4d;
                Windows.UI.Color[] colors = new Windows.UI.Color[4]
                {
                    Windows.UI.Color.FromArgb(255, 65, 202, 117),  // #41CA75
                    Windows.UI.Color.FromArgb(255, 72, 102, 228),  // #4866E4
                    Windows.UI.Color.FromArgb(255, 238, 121, 166), // #EE79A6
                    Windows.UI.Color.FromArgb(255, 249, 223, 88)   // #F9DF58
                };
                // Later children render on top, so the last, unshifted path covers the three
                // before it, which are offset diagonally by 3, 2 and 1 steps; with tck 10 each
                // step is 2.5, so the first path moves by 7.5.
                for (int i = 0; i < 4; i++)
                {
                    var path = new Path();
                    path.StrokeStartLineCap = PenLineCap.Round;
                    path.StrokeEndLineCap = PenLineCap.Round;
                    path.Stroke = new Windows.UI.Xaml.Media.SolidColorBrush(colors[i]);
                    path.StrokeThickness = tck;
                    path.Data = CreatePathGeometry();
                    path.VerticalAlignment = VerticalAlignment.Center;
                    path.HorizontalAlignment = HorizontalAlignment.Center;
                    path.RenderTransform = new Windows.UI.Xaml.Media.TranslateTransform
                    {
                        X = offset * (3 - i),
                        Y = offset * (3 - i)
                    };
                    grid.Children.Add(path);
                }
            }

            return grid;
        }

        /// <summary>
        /// Selects cell 0 and scrolls back to the top; do_set_slt runs even when sv was never
        /// created.
        /// </summary>
        public void reset_slt()
        {
            slt_idx = 0;
            do_set_slt(slt_idx);
            if (sv == null) return;
            sv.ScrollToVerticalOffset(0);
        }

        /// <summary>
        /// 获取颜色的反色
        /// </summary>
        private UIColor GetInverseColor(UIColor color)
        {
            // Inverts each RGB channel and forces full opacity, so (200,100,0) becomes
            // (55,155,255).
            return UIColor.FromArgb(255,
                (byte)(255 - color.R),
                (byte)(255 - color.G),
                (byte)(255 - color.B));
        }

        /// <summary>
        /// Style 3 previews are not matched by either branch below, so they keep their four fixed
        /// colours.
        /// </summary>
        public void do_set_color(UIColor cr)
        {
            try
            {
                if (bd_arr == null || bd_arr.Length == 0) return;
                
                // 计算反色
                UIColor inverseColor = GetInverseColor(cr);
                
                foreach (var kvp in idx_thick_dict)
                {
                    var idx = kvp.Key;
                    Grid uieGrid = kvp.Value;
                    if (!idx_cell_info.ContainsKey(idx)) continue;
                    var info = idx_cell_info[idx];
                    int penType = info.PenType;
                    
                    if (penType == 0)
                    {
                        // penType=0: 只有一个主 Path，使用 cr 颜色
                        foreach (UIElement child in uieGrid.Children)
                        {
                            if (child is Path path)
                            {
                                path.Stroke = new SolidColorBrush(cr);
                            }
                        }
                    }
                    else if (penType == 1 || penType == 2)
                    {
                        // penType=1/2: 第一个 Path 用 cr，第二个 Path 用反色
                        int pathIndex = 0;
                        foreach (UIElement child in uieGrid.Children)
                        {
                            if (child is Path path)
                            {
                                // Relies on the child order from CreateLineEffect, where the outer
                                // stroke is added before the inner one.
                                if (pathIndex == 0)
                                {
                                    path.Stroke = new SolidColorBrush(cr);
                                }
                                else if (pathIndex == 1)
                                {
                                    path.Stroke = new SolidColorBrush(inverseColor);
                                }
                                pathIndex++;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        void bd_1_Tapped(object sender, TappedRoutedEventArgs e)
        {
            // Tags hold idx + 1, so subtracting one gives the cell index.
            do_set_slt(StaticTool.ValInt((sender as FrameworkElement).Tag) - 1);
        }

        /// <summary>
        /// Hides every overlay and clears the cache key, then shows the chosen overlay. With the
        /// default -1, or an index that has no cell info, everything stays hidden, the key stays
        /// empty and no messages are published.
        /// </summary>
        public void do_set_slt(int slt_idx = -1)
        {
            try
            {
                if (bd_arr == null || bd_arr.Length == 0) return;
                for (int i = 0; i < bd_arr.Length; i++)
                {
                    if (bd_arr[i] != null)
                    {
                        bd_arr[i].Visibility = Visibility.Collapsed;
                    }
                }
                GlobalInfo.key_val_dict[cache_key_name_whenslt] = string.Empty;
                if (slt_idx > -1 && slt_idx < bd_arr.Length && idx_cell_info.ContainsKey(slt_idx))
                {
                    if (bd_arr[slt_idx] == null)
                    {
                        Loger.error($"do_set_slt: bd_arr[{slt_idx}] is null!");
                        return;
                    }
                    bd_arr[slt_idx].Visibility = Visibility.Visible;
                    this.slt_idx = slt_idx;
                    var info = idx_cell_info[slt_idx];
                    var ti = info.ThickIndex;
                    var pt = info.PenType;
                    // Stores the raw thickness value, not the doubled stroke width used in the
                    // preview.
                    GlobalInfo.curr_drawing_penthick = pen_thick[ti];
                    // The thickness is stored before the messages go out, so handlers of
                    // SltPenThickChanged can read the new value.
                    MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
                    MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "pentypechanged", pt);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Maps a cell index to its thickness row and its pen style (0 to 3).
        /// </summary>
        private class CellInfo
        {
            public int ThickIndex { get; set; }
            public int PenType { get; set; }
        }
    }
}
