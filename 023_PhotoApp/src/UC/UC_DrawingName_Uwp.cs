/*
 * Collects ink on an InkCanvas, shows live preview polylines on a Canvas stacked above it, and
 * after each stroke writes a PNG snapshot of the ink to a cache folder. The line type chooses the
 * style: plain ink, an inverted-colour thin or medium line, four offset coloured copies, or twenty
 * diagonally offset copies. The stroke events share state. OnStrokeStarted builds the offsets and
 * preview lines, OnStrokeContinued extends them with thinned points, OnStrokeEnded drops them, and
 * StrokesCollected adds the derived ink strokes before rendering and saving. Pen colour, thickness
 * and line type arrive as MsgManager messages, subscribed in the constructor and removed by
 * SubscribeRemove.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Windows.UI.Composition;
using Windows.UI.Xaml.Hosting;
using PhotoApp.UC;
using System.Runtime.InteropServices;

namespace PhotoApp.UC
{
    /// <summary>
    /// The control is its own root grid; a Border holds an inner Grid with the ink canvas under the
    /// overlay canvas.
    /// </summary>
    class UC_DrawingName_Uwp : Grid , IMsgManager, IReset
    {
        #region <字段>
        /// <summary>
        /// Layout item this control was built from; later handlers read its id, uicode,
        /// is_del_into_cache flag and events_after_penup.
        /// </summary>
        uiitem_base curr_uiitem = null;
        Grid ucdn = null;
        /// <summary>
        /// Static, so it is shared by every instance: only the first image path request in the
        /// process clears the old sign cache.
        /// </summary>
        static bool is_first_use = true;
        Border bd = null;
        InkCanvas whiteboard = null;
        /// <summary>
        /// Written after each collected stroke from the size used to check the render; the encoded
        /// PNG size comes from the rendered bitmap instead.
        /// </summary>
        int last_save_width = 0;
        int last_save_height = 0;
        /// <summary>
        /// Logical DPI written into the last saved PNG.
        /// </summary>
        float last_save_dpi = 0;
        /// <summary>
        /// Last pen colour applied by SetPenColor; every line type reuses its RGB, and types 1 and
        /// 2 invert it channel by channel.
        /// </summary>
        Windows.UI.Color pencolor_last = Windows.UI.Colors.Black;
        /// <summary>
        /// Current pen width after template scaling; preview widths and copy offsets are derived
        /// from it at stroke start.
        /// </summary>
        double penthick_last = 5;
        AutoResetEvent saveWaitHandle = null;
        /// <summary>
        /// Selects the drawing style: 0 plain ink, 1 and 2 inverted single lines, 3 four offset
        /// colours, 5 and 6 twenty diagonal copies. It stays 3 until a pentypechanged message sets
        /// it.
        /// </summary>
        int lineType = 3;
        /// <summary>
        /// Preview layer holding the polylines of the stroke in progress; it is emptied at stroke
        /// start and at stroke end.
        /// </summary>
        private Windows.UI.Xaml.Controls.Canvas _overlayCanvas;
        /// <summary>
        /// Preview lines in creation order; for line type 3, index i matches lst_offset[i] and
        /// lst_color[i].
        /// </summary>
        private List<Polyline> _tempPolylines = new List<Polyline>();
        // 当前绘制透明度
        double _opacity = 1;

        /// <summary>
        /// Per-stroke offset step, a quarter of the pen width; with width 8 the step is 2, giving
        /// copy offsets (6,6), (4,4), (2,2) and (0,0).
        /// </summary>
        double offset_x = 0d;
        double offset_y = 0d;
        /// <summary>
        /// Rebuilt at every stroke start and read both by the preview and by ProcessStrokesByType,
        /// so the saved copies land where the preview showed them.
        /// </summary>
        Point[] lst_offset = new Point[] { };
        Windows.UI.Color[] lst_color = new Windows.UI.Color[] { };

        // 最小点距离阈值
        const double MIN_POINT_DISTANCE = 100;
        /// <summary>
        /// An X of double.MinValue tells OnStrokeContinued that no point of the current stroke has
        /// been kept yet.
        /// </summary>
        private Point _lastAddedPoint = new Point(double.MinValue, double.MinValue); // 初始化为无效点
        private List<InkStroke> inkStrokes = new List<InkStroke>();
        /// <summary>
        /// Only opt is read here: it scales the alpha of plain ink, so an opt of 1 gives 255.
        /// </summary>
        private uiitem_base penthick_curr = new uiitem_base { wd = 5, ht = 5, opt = 1 };
        #endregion
        /// <summary>
        /// Builds the visual tree at the item's size, applies the global pen colour and a base
        /// width of 5, then hooks messages, stroke events and size callbacks. Any failure is logged
        /// and leaves the control partly built.
        /// </summary>
        public UC_DrawingName_Uwp(uiitem_base uiitem)
        {
            try
            {
                //和当前控件关联的item作为参数
                uiitem = ItemExtHelper.Ext_Before_EleCreate_UC_DrawingName_Uwp(uiitem);

                ucdn = this;
                curr_uiitem = uiitem;

                this.bd = new Border();
                Children.Add(bd);
                bd.Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0");
                bd.Width = uiitem.width;
                bd.Height = uiitem.height;
                var gp = new Grid();
                gp.Width = uiitem.width;
                gp.Height = uiitem.height;
                bd.Child = gp;

                this.whiteboard = new InkCanvas
                {
                    Width = uiitem.width,
                    Height = uiitem.height
                };
                // The ink canvas is added before the overlay, so preview lines draw on top of the
                // ink.
                gp.Children.Add(whiteboard);

                this._overlayCanvas = new Windows.UI.Xaml.Controls.Canvas
                {
                    Width = uiitem.width,
                    Height = uiitem.height,
                    IsHitTestVisible = false, // 不接收鼠标事件，不影响 Ink
                };
                gp.Children.Add(this._overlayCanvas);

                // The InkPresenter takes only pen input by default, so touch and mouse have to be
                // listed to draw with them.
                whiteboard.InkPresenter.InputDeviceTypes = Windows.UI.Core.CoreInputDeviceTypes.Touch | Windows.UI.Core.CoreInputDeviceTypes.Mouse | Windows.UI.Core.CoreInputDeviceTypes.Pen;

                // These attached values take effect only when the parent is a Canvas.
                Canvas.SetLeft(this, uiitem.left);
                Canvas.SetTop(this, uiitem.top);
                Width = uiitem.width;
                Height = uiitem.height;

                // Only R, G and B of the global colour are passed on, so its alpha plays no part
                // here.
                var clr = GlobalInfo.curr_drawing_pencolor;
                // SetPenThick copies pencolor_last into the attributes, so the colour is set
                // first.
                SetPenColor(StaticToolUwp.ToColor_Uwp($"{clr.R},{clr.G},{clr.B}"));
                // SetPenThick scales the 5 by the template scale; at scale 1.5 the width becomes
                // 7.5.
                SetPenThick(5, 5);

                // Each handler added here is removed by SubscribeRemove with the same message type
                // and delegate.
                MsgManager.SubscribeAdd(Enums.PubMsgType.save_sign, OnSave_sign);
                MsgManager.SubscribeAdd(Enums.PubMsgType.SltPenBrushChanged, OnPenBrushChanged);
                MsgManager.SubscribeAdd(Enums.PubMsgType.SltPenThickChanged, OnPenThickChanged);
                MsgManager.SubscribeAdd(Enums.PubMsgType.DoEventCommon, OnPenTypeChanged);
                MsgManager.SubscribeAdd(Enums.PubMsgType.ResetDraw, OnResetDraw);

                // StrokesCollected does the final drawing and saving; the three StrokeInput events
                // only drive the preview.
                whiteboard.InkPresenter.StrokesCollected += Whiteboard_StrokesCollected;
                whiteboard.InkPresenter.StrokeInput.StrokeStarted += OnStrokeStarted;
                whiteboard.InkPresenter.StrokeInput.StrokeContinued += OnStrokeContinued;
                whiteboard.InkPresenter.StrokeInput.StrokeEnded += OnStrokeEnded;

                //防止鼠标落下事件失灵
                bd.PointerPressed += Bd_PreviewMouseDown;
                bd.PointerMoved += Bd_PreviewMouseMove;

                // A change to either Width or Height re-runs force_set_drawsize so the inner
                // elements follow.
                this.RegisterPropertyChangedCallback(FrameworkElement.WidthProperty, OnSizeChanged);
                this.RegisterPropertyChangedCallback(FrameworkElement.HeightProperty, OnSizeChanged);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// An item update only resizes the control to its parent; an argument that is not a
        /// uiitem_base is ignored.
        /// </summary>
        public void UpdateToItemVal(object uiitem)
        {
            try
            {
                if (!(uiitem is uiitem_base uib)) return;

                force_set_drawsize(uib.id);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Looks up the parent item of itmId, then the first UI element registered under the
        /// parent's uicode, and copies that element's Width and Height to this control, the border,
        /// the inner grid, the ink canvas and the overlay. If a lookup misses or no element is
        /// found, nothing changes. Setting this.Width and this.Height raises OnSizeChanged, which
        /// calls back in, and that pass assigns the same values again.
        /// </summary>
        void force_set_drawsize(string itmId)
        {
            try
            {
                //强制设置图像大小和父容器相同
                if (UI_INST_Uwp.item_parent_dict.ContainsKey(itmId))
                {
                    var paarent_uicode = UI_INST_Uwp.item_parent_dict[itmId].uicode;
                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(paarent_uicode))
                    {
                        var pel = UI_INST_Uwp.uielement_uiitem_uicode_fe[paarent_uicode].FirstOrDefault();
                        if (pel != null)
                        {
                            // These are the set values, not ActualWidth, so a parent without an
                            // explicit size yields NaN here.
                            double wd = pel.Width;
                            double ht = pel.Height;

                            this.Width = wd;
                            this.Height = ht;

                            this.bd.Width = this.Width;
                            this.bd.Height = this.Height;

                            // The inner grid is reached through bd.Child because no field holds
                            // it.
                            if (bd.Child is Grid gp)
                            {
                                gp.Width = this.Width;
                                gp.Height = this.Height;
                            }

                            this.whiteboard.Width = this.Width;
                            this.whiteboard.Height = this.Height;

                            if (_overlayCanvas != null)
                            {
                                this._overlayCanvas.Width = this.Width;
                                this._overlayCanvas.Height = this.Height;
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

        /// <summary>
        /// 目标元素尺寸变化
        /// </summary>
        void OnSizeChanged(DependencyObject sender, DependencyProperty dp)
        {
            try
            {
                // Control.WidthProperty and Border.HeightProperty are the inherited
                // FrameworkElement properties, so the checks match the callbacks registered in the
                // constructor; both branches do the same work.
                if (dp == Control.WidthProperty)
                {
                    force_set_drawsize(curr_uiitem.id);
                }
                else if (dp == Border.HeightProperty)
                {
                    force_set_drawsize(curr_uiitem.id);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Marking the pointer event handled stops it from bubbling past the border to outer
        /// elements.
        /// </summary>
        private void Bd_PreviewMouseDown(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            e.Handled = true;
            return;
        }

        private void Bd_PreviewMouseMove(object sender, Windows.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            e.Handled = true;
            return;
        }

        #region 墨迹
        /// <summary>
        /// Starts a stroke: resets point thinning, recomputes the offset step from penthick_last,
        /// and rebuilds the preview lines for the current lineType. In every branch the alpha comes
        /// from _opacity, so an opacity of 1 gives 255.
        /// </summary>
        private void OnStrokeStarted(InkStrokeInput sender, PointerEventArgs args)
        {
            try
            {
                _lastAddedPoint = new Point(double.MinValue, double.MinValue);
                offset_x = penthick_last / 4;
                offset_y = penthick_last / 4;

                lst_offset = new Point[]{
                    new Point(offset_x*3,offset_y*3),
                    new Point(offset_x * 2, offset_y * 2),
                    new Point(offset_x, offset_y),
                    new Point(0,0)
                };

                // Four fixed opaque colours for line type 3, one per offset; the first colour goes
                // with the largest offset.
                lst_color = new Windows.UI.Color[]{
                    Windows.UI.Color.FromArgb(255, 65, 202, 117),
                    Windows.UI.Color.FromArgb(255, 72, 102, 228),
                    Windows.UI.Color.FromArgb(255, 238, 121, 166),
                    Windows.UI.Color.FromArgb(255, 249, 223, 88),
                };

                // Every branch empties the overlay first; a lineType without a branch, such as 4,
                // builds no preview lines.
                if (lineType == 0)
                {
                    // 普通墨迹绘制,不需要添加额外处理
                    // 清空上一条预览线
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();
                }
                else if (lineType == 1)
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();
                    // The preview colour inverts each channel to 255 minus R, G and B, so a pen of
                    // (255,0,0) previews as (0,255,255). The width is penthick_last times 0.23,
                    // rounded: a width of 5 gives 1.
                    var line = new Polyline
                    {
                        Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(_opacity * 255), (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B))),
                        StrokeThickness = Math.Round(penthick_last*0.23),
                        StrokeLineJoin = PenLineJoin.Round,
                        StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round,
                        Points = new PointCollection()
                    };
                    _tempPolylines.Add(line);
                    // There is only one line, so inserting it at 0 gives the same order as adding
                    // it.
                    _overlayCanvas.Children.Insert(0, line);
                }
                else if (lineType == 2)
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();
                    // Same inverted colour as type 1, but the width is penthick_last times 0.75,
                    // rounded: a width of 5 gives 4.
                    var line = new Polyline
                    {
                        Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(_opacity * 255), (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B))),
                        StrokeThickness =Math.Round(penthick_last*0.75),
                        StrokeLineJoin = PenLineJoin.Round,
                        StrokeStartLineCap = PenLineCap.Round,
                        StrokeEndLineCap = PenLineCap.Round,
                        Points = new PointCollection()
                    };
                    _tempPolylines.Add(line);
                    _overlayCanvas.Children.Add(line);
                }
                else if (lineType == 3)
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();

                    // One full-width polyline per offset, added in lst_offset order, so the (0,0)
                    // copy is drawn last and sits on top.
                    for (int i = 0; i < lst_offset.Length; i++)
                    {
                        var ofs = lst_offset[i];
                        var clr = lst_color[i];

                        var line = new Polyline
                        {
                            Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(_opacity * 255), clr.R, clr.G, clr.B)),
                            StrokeThickness = penthick_last,
                            StrokeLineJoin = PenLineJoin.Round,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Points = new PointCollection(),
                        };
                        _tempPolylines.Add(line);
                        _overlayCanvas.Children.Add(line);
                    }
                }
                else if (lineType == 5)
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();

                    // Twenty lines in the pen colour; OnStrokeContinued shifts line i by i units
                    // on both axes, so the last line sits 19 units down and right.
                    for (int i = 0; i < 20; i++)
                    {
                        var line = new Polyline
                        {
                            Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(_opacity * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B)),
                            StrokeThickness = penthick_last,
                            StrokeLineJoin = PenLineJoin.Round,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Points = new PointCollection(),
                        };
                        _tempPolylines.Add(line);
                        _overlayCanvas.Children.Add(line);
                    }
                }
                else if (lineType == 6)
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();

                    // The same twenty lines as type 5, but the shift per line is 1.5 units,
                    // reaching 28.5 for the last.
                    for (int i = 0; i < 20; i++)
                    {
                        var line = new Polyline
                        {
                            Stroke = new SolidColorBrush(Windows.UI.Color.FromArgb((byte)(_opacity * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B)),
                            StrokeThickness = penthick_last,
                            StrokeLineJoin = PenLineJoin.Round,
                            StrokeStartLineCap = PenLineCap.Round,
                            StrokeEndLineCap = PenLineCap.Round,
                            Points = new PointCollection(),
                        };
                        _tempPolylines.Add(line);
                        _overlayCanvas.Children.Add(line);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 计算两个点之间的距离
        /// </summary>
        private double GetDistance(Point p1, Point p2)
        {
            // 计算欧几里得距离
            var dx = p1.X - p2.X;
            var dy = p1.Y - p2.Y;
            // Straight-line distance; GetDistance2 below returns its square.
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// 计算两个点之间的距离,相当2dis没有求开方,节约性能
        /// </summary>
        private double GetDistance2(Point p1, Point p2)
        {
            // 计算欧几里得距离的平方
            var dx = p1.X - p2.X;
            var dy = p1.Y - p2.Y;
            // Comparing this square with a squared threshold gives the same outcome as comparing
            // distances, without Math.Sqrt.
            return dx * dx + dy * dy;
        }

        /// <summary>
        /// Adds the move's intermediate points to the current type's preview lines, skipping points
        /// too close to the last kept one. The squared distance is compared with
        /// MIN_POINT_DISTANCE, so the real threshold is 10 units. From (0,0), the point (6,7) gives
        /// 85 and is skipped, while (6,8) gives 100 and is kept.
        /// </summary>
        private void OnStrokeContinued(InkStrokeInput sender, PointerEventArgs args)
        {
            try
            {
                var pts = args.GetIntermediatePoints();
                foreach (var pt in pts)
                {
                    Point currentPoint = pt.Position;
                    // The first point after a stroke start always passes, because the sentinel X
                    // is double.MinValue.
                    if (_lastAddedPoint.X != double.MinValue)
                    {
                        //温和平滑一点,不需要开方,性能更好
                        double distance = GetDistance2(currentPoint, _lastAddedPoint);
                        if (distance < MIN_POINT_DISTANCE)
                        {
                            continue;
                        }
                    }
                    // Only kept points move the reference, so small moves add a point once the
                    // pointer is 10 units from the last kept point.
                    _lastAddedPoint = currentPoint;

                    // Plain ink needs no preview, because the InkPresenter draws it live.
                    if (lineType == 0)
                    {
                        // 普通墨迹绘制, 不需要添加额外处理
                    }
                    else if (lineType == 1 && _tempPolylines.Count > 0)
                    {
                        _tempPolylines[0].Points.Add(new Point(currentPoint.X, currentPoint.Y));
                    }
                    else if (lineType == 2 && _tempPolylines.Count > 0)
                    {
                        _tempPolylines[0].Points.Add(new Point(currentPoint.X, currentPoint.Y));
                    }
                    else if (lineType == 3)
                    {
                        // Skips the point when the preview was not built at stroke start, for
                        // example when lineType changed mid-stroke; without this check the index
                        // below could run past the list.
                        if (_tempPolylines.Count < lst_offset.Length)
                            continue;

                        for (int i = 0; i < lst_offset.Length; i++)
                        {
                            var ofs = lst_offset[i];
                            _tempPolylines[i].Points.Add(new Point(currentPoint.X + ofs.X, currentPoint.Y + ofs.Y));
                        }
                    }
                    else if (lineType == 5)
                    {
                        if (_tempPolylines.Count < 20)
                            continue;
                        for (int i = 0; i < 20; i++)
                        {
                            // Line i is shifted i units on both axes, matching the offsets
                            // ProcessStrokesByType uses for type 5.
                            _tempPolylines[i].Points.Add(new Point(currentPoint.X + i, currentPoint.Y + i));
                        }
                    }
                    else if (lineType == 6)
                    {
                        if (_tempPolylines.Count < 20)
                            continue;

                        for (int i = 0; i < 20; i++)
                        {
                            _tempPolylines[i].Points.Add(new Point(currentPoint.X + i * 1.5, currentPoint.Y + i * 1.5));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// The preview is dropped at stroke end because the lasting ink comes from the strokes that
        /// ProcessStrokesByType adds.
        /// </summary>
        private void OnStrokeEnded(InkStrokeInput sender, PointerEventArgs args)
        {
            try
            {
                if (lineType != 0) // 非普通墨迹则清掉临时线条
                {
                    _overlayCanvas.Children.Clear();
                    _tempPolylines.Clear();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        #endregion

        /// <summary>
        /// For each collected stroke with at least two points, builds extra ink strokes for the
        /// current lineType from that stroke's ink points, keeping each point's pressure and
        /// applying the identity transform. Type 0 adds nothing. New strokes go into the
        /// StrokeContainer only after the loop, so an exception during building leaves the
        /// container as the presenter left it.
        /// </summary>
        private void ProcessStrokesByType(InkPresenter inkPresenter,InkStrokesCollectedEventArgs args)
        {
            try
            {
                if (inkPresenter == null || args == null) return;

                var newStrokes = new List<InkStroke>();

                foreach (var stroke in args.Strokes)
                {
                    var points = stroke.GetInkPoints();
                    if (points.Count < 2)
                        continue;

                    if (lineType == 1)
                    {
                        // Same inverted colour and 0.23 width factor as the type 1 preview, so the
                        // saved line matches what was shown.
                        var newclr = Windows.UI.Color.FromArgb((byte)(_opacity * 255), (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B)) ;

                        var builder = new InkStrokeBuilder();
                        builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
                        {
                            Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), newclr.R, newclr.G, newclr.B),
                            Size = new Size(Math.Round(penthick_last*0.23), Math.Round(penthick_last*0.23)),
                            FitToCurve = true
                        });

                        // Builds a new stroke from the original points; the original stroke is not
                        // removed from the container here.
                        var newStroke = builder.CreateStrokeFromInkPoints(points, Matrix3x2.Identity);
                        if (newStroke != null) newStrokes.Add(newStroke);
                    }
                    else if (lineType == 2)
                    {
                        var newclr = Windows.UI.Color.FromArgb((byte)(_opacity * 255), (byte)(255 - pencolor_last.R), (byte)(255 - pencolor_last.G), (byte)(255 - pencolor_last.B));
                        
                        var builder = new InkStrokeBuilder();
                        builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
                        {
                            Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), newclr.R, newclr.G, newclr.B),
                            Size = new Size(Math.Round(penthick_last*0.75), Math.Round(penthick_last*0.75)),
                            FitToCurve = true
                        });

                        var newStroke = builder.CreateStrokeFromInkPoints(points, Matrix3x2.Identity);
                        if (newStroke != null) newStrokes.Add(newStroke);
                    }
                    else if (lineType == 3)
                    {
                        // Four strokes per input stroke, each shifted by lst_offset[i] and
                        // coloured lst_color[i]; the offsets were fixed at stroke start.
                        for (int i = 0; i < lst_offset.Length; i++)
                        {
                            var ofs = lst_offset[i];
                            var clr = lst_color[i];
                            var builder = new InkStrokeBuilder();
                            builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
                            {
                                Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), clr.R, clr.G, clr.B),
                                Size = new Size(penthick_last, penthick_last),
                                FitToCurve = true
                            });

                            // Only positions are shifted; pressure is copied, so the width profile
                            // along the stroke is kept.
                            var offsetPoints = points
                                .Select(p => new InkPoint(
                                    new Point(p.Position.X + ofs.X, p.Position.Y + ofs.Y),
                                    p.Pressure))
                                .ToList();

                            var newStroke = builder.CreateStrokeFromInkPoints(offsetPoints, Matrix3x2.Identity);
                            if (newStroke != null) newStrokes.Add(newStroke);
                        }
                    }
                    else if (lineType == 5)
                    {
                        // Twenty strokes per input stroke, with stroke i shifted i units on both
                        // axes; a point at (100,50) appears at every step from (100,50) to
                        // (119,69).
                        for (int i = 0; i < 20; i++)
                        {
                            var builder = new InkStrokeBuilder();
                            builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
                            {
                                Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B),
                                Size = new Size(penthick_last, penthick_last),
                                FitToCurve = true
                            });

                            // 构造偏移后的点集
                            var offsetPoints = points
                                .Select(p => new InkPoint(new Point(p.Position.X + i, p.Position.Y + i), p.Pressure))
                                .ToList();

                            var strokePreview = builder.CreateStrokeFromInkPoints(offsetPoints, Matrix3x2.Identity);
                            if (strokePreview != null) newStrokes.Add(strokePreview);
                        }
                    }
                    else if (lineType == 6)
                    {
                        // Same as type 5 but with a 1.5-unit step, so (100,50) reaches
                        // (128.5,78.5) in the last copy.
                        for (int i = 0; i < 20; i++)
                        {
                            var builder = new InkStrokeBuilder();
                            builder.SetDefaultDrawingAttributes(new InkDrawingAttributes
                            {
                                Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B),
                                Size = new Size(penthick_last, penthick_last),
                                FitToCurve = true
                            });

                            // 构造偏移后的点集
                            var offsetPoints = points
                                .Select(p => new InkPoint(new Point(p.Position.X + i * 1.5, p.Position.Y + i * 1.5), p.Pressure))
                                .ToList();

                            var strokePreview = builder.CreateStrokeFromInkPoints(offsetPoints, Matrix3x2.Identity);
                            if (strokePreview != null) newStrokes.Add(strokePreview);
                        }
                    }
                }

                foreach (var ss in newStrokes)
                {
                    inkPresenter.StrokeContainer.AddStroke(ss);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// After the presenter collects strokes, adds the line-type strokes, renders the whole ink
        /// canvas to a bitmap, encodes it as PNG into a new file in the sign cache, records that
        /// path in GlobalInfo.file_last_sign, then runs the item's events_after_penup. As an async
        /// void handler, its errors surface only through the catch and the log.
        /// </summary>
        private async void Whiteboard_StrokesCollected(object sender, object e)
        {
            try
            {
                var inkCanvas = whiteboard;
                ProcessStrokesByType(sender as InkPresenter, e as Windows.UI.Input.Inking.InkStrokesCollectedEventArgs);
                // ActualWidth is 0 before layout, so the set Width is tried next; if both are 0,
                // nothing is saved and the pen-up events do not run.
                int width = (int)inkCanvas.ActualWidth;
                int height = (int)inkCanvas.ActualHeight;

                if (width == 0 || height == 0)
                {
                    width = (int)inkCanvas.Width;
                    height = (int)inkCanvas.Height;
                    if (width == 0 || height == 0)
                    {
                        Loger.error($"Canvas size is invalid: width={width}, height={height}");
                        return;
                    }
                }

                // Only stored here; the PNG's pixel size below comes from renderBitmap, not from
                // these values.
                last_save_width = width;
                last_save_height = height;

                var renderBitmap = new RenderTargetBitmap();

                // No explicit size is given, so the bitmap takes the canvas's rendered size.
                await renderBitmap.RenderAsync(inkCanvas);

                // RenderTargetBitmap returns BGRA8 pixels, which is why the encoder below is given
                // that format.
                var pixels = await renderBitmap.GetPixelsAsync();

                // 将图像数据保存到文件
                var pixelsNew = pixels;

                pixels = null;

                var stream = new InMemoryRandomAccessStream();

                var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);

                // The logical DPI of the current view is written into the PNG and kept in
                // last_save_dpi.
                last_save_dpi = Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi;

                encoder.SetPixelData(
                      BitmapPixelFormat.Bgra8, // Ensure this matches your pixels format
                      BitmapAlphaMode.Premultiplied,
                      (uint)renderBitmap.PixelWidth,
                      (uint)renderBitmap.PixelHeight,
                      last_save_dpi, // Or your specific DPI
                      last_save_dpi,
                     pixelsNew.ToArray());

                // FlushAsync leaves the stream position at its end; Seek(0) rewinds it so the copy
                // below starts at the first byte.
                await encoder.FlushAsync();
                stream.Seek(0);

                //save

                GlobalInfo.file_last_sign = get_newimgpath();

                // The file name is a fresh GUID, so each stroke produces a new file; earlier files
                // stay until the cache is cleared on the first save of a later process.
                using (var fs = new FileStream(GlobalInfo.file_last_sign, FileMode.Create, FileAccess.Write))
                {
                    await stream.AsStream().CopyToAsync(fs);
                }

                stream.Dispose();
                encoder = null;
                pixelsNew = null;

                // Runs only after the file is written, so these events can read
                // GlobalInfo.file_last_sign.
                UI_INST.do_events(curr_uiitem.events_after_penup);
                inkCanvas = null;
                renderBitmap = null;
                pixels = null;
                pixelsNew = null;
                stream = null;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Runs its body once per process: the first caller deletes the cache\sign folder under the
        /// application base directory together with its contents. A failed delete is logged and not
        /// retried, because the flag is already cleared.
        /// </summary>
        static void reset_dir_cache()
        {
            if (is_first_use)
            {
                is_first_use = false;
                try
                {
                    var imgStore = AppDomain.CurrentDomain.BaseDirectory + "cache\\sign";
                    if (Directory.Exists(imgStore))
                    {
                        Directory.Delete(imgStore, true);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }
        /// <summary>
        /// Clears the sign cache on first use, makes sure the cache and cache\sign folders exist,
        /// and returns a path there whose file name is a new GUID followed by .png.
        /// </summary>
        string get_newimgpath()
        {
            reset_dir_cache();
            var imgStore = AppDomain.CurrentDomain.BaseDirectory + "cache";
            // CreateDirectory leaves an existing folder as it is.
            if (!File.Exists(imgStore)) Directory.CreateDirectory(imgStore);
            imgStore = AppDomain.CurrentDomain.BaseDirectory + "cache\\sign";
            if (!File.Exists(imgStore)) Directory.CreateDirectory(imgStore);

            //返回此文件的路径
            return System.IO.Path.Combine(imgStore, Guid.NewGuid().ToString() + ".png");
        }

        /// <summary>
        /// Removes the five subscriptions made in the constructor; call it when the control is
        /// discarded so its message handlers stop acting.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(Enums.PubMsgType.save_sign, OnSave_sign);
            MsgManager.SubscribeRemove(Enums.PubMsgType.SltPenBrushChanged, OnPenBrushChanged);
            MsgManager.SubscribeRemove(Enums.PubMsgType.SltPenThickChanged, OnPenThickChanged);
            MsgManager.SubscribeRemove(Enums.PubMsgType.DoEventCommon, OnPenTypeChanged);
            MsgManager.SubscribeRemove(Enums.PubMsgType.ResetDraw, OnResetDraw);
        }

        /// <summary>
        /// Applies the global pen thickness to both dimensions unless the item is marked
        /// is_del_into_cache; SetPenThick then scales it.
        /// </summary>
        void OnPenThickChanged(object[] objs)
        {
            try
            {
                if (curr_uiitem.is_del_into_cache) return;

                var penthick = GlobalInfo.curr_drawing_penthick;
                SetPenThick(penthick, penthick);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// DoEventCommon also carries other events, so only messages whose first argument is
        /// "pentypechanged" are used. The second argument gives the type, and a missing one falls
        /// back to 0, plain ink.
        /// </summary>
        void OnPenTypeChanged(object[] objs)
        {
            try
            {
                if (curr_uiitem.is_del_into_cache) return;

                var issetlinetype = objs != null && objs.Length > 0
                    && objs[0].ValStr() == "pentypechanged";
                if (!issetlinetype) return;

                var linetypei = objs != null && objs.Length >= 2 ? objs[1].ValInt() : 0;
                lineType = linetypei;
                UpdateDrawingAttributesForType(lineType);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Copies the current defaults so other settings are kept, then sets the colour with an
        /// alpha from penthick_curr.opt for type 0 or from _opacity for other types, plus the width
        /// penthick_last and curve fitting, and writes them back. With both factors at 1 the alpha
        /// is 255.
        /// </summary>
        void UpdateDrawingAttributesForType(int type)
        {
            try
            {
                whiteboard.begin_do_ui(() =>
                {
                    var attr = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                    if (type == 0)
                    {
                        attr.Color = Windows.UI.Color.FromArgb((byte)(penthick_curr.opt * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B);
                        attr.Size = new Size(penthick_last, penthick_last);
                    }
                    else
                    {
                        attr.Color = Windows.UI.Color.FromArgb((byte)(_opacity * 255), pencolor_last.R, pencolor_last.G, pencolor_last.B);
                        attr.Size = new Size(penthick_last, penthick_last);
                    }
                    attr.FitToCurve = true;
                    whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(attr);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Acts only on messages tagged "key-slt-color-pen" whose second argument is a
        /// Windows.UI.Color; a missing or differently typed second argument throws and is logged.
        /// The cast runs before the is_del_into_cache check.
        /// </summary>
        void OnPenBrushChanged(object[] objs)
        {
            try
            {
                if (objs == null || objs.Length == 0) return;

                var eventid = objs[0].ValStr();

                if (eventid != "key-slt-color-pen") return;

                var data = (Windows.UI.Color)objs[1];

                if (curr_uiitem.is_del_into_cache) return;
                SetPenColor(data);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// With no arguments, or a blank first argument, every instance that receives the message
        /// resets; otherwise only the instance whose item uicode matches resets. A reset removes
        /// all strokes and forgets the last saved path, but the PNG stays on disk.
        /// </summary>
        void OnResetDraw(object[] objs)
        {
            try
            {
                //只需要重置对应的批注就可以了,不需要都重置
                if (objs != null && objs.Length > 0)
                {
                    if (!string.IsNullOrWhiteSpace(objs[0].ValStr()))
                    {
                        if (objs[0].ValStr() != curr_uiitem.uicode) return;
                    }
                }

                whiteboard.begin_do_ui(() =>
                {
                    whiteboard.InkPresenter.StrokeContainer.Clear();
                });

                GlobalInfo.file_last_sign = string.Empty;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        async void OnSave_sign(object[] objs)
        {
            try
            {
                if (curr_uiitem.is_del_into_cache) return;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Replaces the default attributes with new ones holding cr's RGB, an alpha from
        /// penthick_curr.opt and the width penthick_last; settings not given here take
        /// InkDrawingAttributes defaults. pencolor_last is stored only after the update succeeds.
        /// </summary>
        public void SetPenColor(Windows.UI.Color cr)
        {
            whiteboard.begin_do_ui(() =>
            {
                try
                {
                    var attr = new InkDrawingAttributes
                    {
                        Color = Windows.UI.Color.FromArgb((byte)(penthick_curr.opt * 255), cr.R, cr.G, cr.B),
                    };
                    attr.Size = new Size(penthick_last, penthick_last);

                    whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(attr);
                    pencolor_last = cr;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        /// <summary>
        /// Multiplies both dimensions by GlobalInfo.curr_phoing_tmplt_scale, so 5 at scale 2
        /// becomes 10. It then copies the current defaults, applies pencolor_last and the new size,
        /// and stores the scaled width in penthick_last, which previews and derived strokes read.
        /// </summary>
        public void SetPenThick(double wd, double ht)
        {
            try
            {

                wd = wd * GlobalInfo.curr_phoing_tmplt_scale;
                ht = ht * GlobalInfo.curr_phoing_tmplt_scale;

                whiteboard.begin_do_ui(() =>
                {
                    try
                    {
                        var attr = whiteboard.InkPresenter.CopyDefaultDrawingAttributes();
                        attr.Color = pencolor_last;
                        attr.Size = new Size(wd, ht);
                        whiteboard.InkPresenter.UpdateDefaultDrawingAttributes(attr);
                        penthick_last = wd;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Renders the given ink canvas to a PNG at fileName with the same steps as
        /// Whiteboard_StrokesCollected. Unlike that handler, it neither changes
        /// GlobalInfo.file_last_sign nor runs events.
        /// </summary>
        async Task do_save_map(Windows.UI.Xaml.Controls.InkCanvas inkCanvas, string fileName)
        {
            try
            {
                int width = (int)inkCanvas.ActualWidth;
                int height = (int)inkCanvas.ActualHeight;

                // Same size fallback as in Whiteboard_StrokesCollected.
                if (width == 0 || height == 0)
                {
                    width = (int)inkCanvas.Width;
                    height = (int)inkCanvas.Height;
                    if (width == 0 || height == 0) return;
                }

                //获取图片和转换图片
                var renderBitmap = new RenderTargetBitmap();

                await renderBitmap.RenderAsync(inkCanvas);

                var pixels = await renderBitmap.GetPixelsAsync();


                // 将图像数据保存到文件
                var pixelsNew = pixels;
                pixels = null;
                var stream = new InMemoryRandomAccessStream();
                var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, stream);

                encoder.SetPixelData(
                    BitmapPixelFormat.Bgra8, // Ensure this matches your pixels format
                    BitmapAlphaMode.Premultiplied,
                    (uint)renderBitmap.PixelWidth,
                    (uint)renderBitmap.PixelHeight,

                    (double)Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi,
                    (double)Windows.Graphics.Display.DisplayInformation.GetForCurrentView().LogicalDpi,
                   pixelsNew.ToArray());

                await encoder.FlushAsync();
                // As in the stroke handler, the rewind lets the copy start at the first byte.
                stream.Seek(0);

                //save

                using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    await stream.AsStream().CopyToAsync(fs);
                }

                //清空内存
                encoder = null;
                stream.Dispose();
                stream = null;
                inkCanvas = null;
                renderBitmap = null;
                pixels = null;
                pixelsNew = null;
            }
            catch (Exception ex)
            {
                Loger.error(ex);

            }
        }
    }
}
