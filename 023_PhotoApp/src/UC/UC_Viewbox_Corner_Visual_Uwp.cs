/*
 * Wraps one layout item in an editable container. A Viewbox holds the item's content, two stacked
 * rectangles draw its outline, a top-right handle starts scale/rotate gestures and a top-left
 * button hides the item. Pointer presses become start/stop messages on the message bus. The drag
 * offsets and scale/angle results come back through the same bus, and each handler ignores results
 * whose first argument is another container. Results are written to the Canvas position and
 * TransformGroup and back into the item's left, top, render_scale and render_rotate_angle fields,
 * while first-seen values are kept so reset_operate can restore them. TransTextBox items also
 * switch between a press overlay and a focused editing mode, coordinated across containers through
 * DoEventCommon messages.
 */
using PhotoApp.Enums;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Graphics.Display;
using Windows.UI;
using Windows.UI.Composition;
using Windows.UI.Core;
using Windows.UI.Input;
using Windows.UI.Input.Inking;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Markup;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Shapes;
using Path = Windows.UI.Xaml.Shapes.Path;
using VerticalAlignment = global::Windows.UI.Xaml.VerticalAlignment;

namespace PhotoApp.UC
{
    /// <summary>

    /// 操作四边角+中心的拖拽操作容器

    /// </summary>

    internal class UC_Viewbox_Corner_Visual_Uwp : Grid, IViewContainer, IMsgManager, IReset
    {
        /// <summary>
        /// The item being edited. UpdateToItemVal and reset_operate replace it, and every handler
        /// reads its can_move, can_scale, can_rotate and can_delete flags at call time.
        /// </summary>
        System.uiitem_base curr_uiitem = null;
        /// <summary>
        /// True when the item allows rotate, move or scale, or is a design-mode new item. It
        /// decides whether the outline and handle stay attached and whether bus subscriptions are
        /// made, and most pointer handlers return early when it is false.
        /// </summary>
        bool curr_can_operate = false;
        internal Viewbox bdvv = null;
        internal Border bdvvBorder = null;
        /// <summary>
        /// Layer above the content inside the Viewbox that catches presses on the content for move
        /// and focus. It is hidden while a TransTextBox is focused so the text box receives input.
        /// </summary>
        internal Border bdvvPressed = null;
        internal Rectangle bd_content = null;
        internal Rectangle bd_content2 = null;
        internal Grid wb_rotate = null;
        internal Grid wb_del = null;
        internal Grid ucv = null;
        internal ScaleTransform stf_btn_del = null;
        internal ScaleTransform stf_btn_scale = null;
        /// <summary>
        /// Mask shown only while a TransTextBox is focused, so that a press outside the content
        /// lands on it and ends focus.
        /// </summary>
        internal Border bd_bg_helperfocusmove = null;
        public UC_Viewbox_Corner_Visual_Uwp(System.uiitem_base uiinfo)
        {
            // Any exception during construction is logged, and the control keeps only what was
            // built up to that point.
            try
            {
                // Lets the extension helper adjust or replace the item before any element is
                // built; everything below uses the returned instance.
                uiinfo = ItemExtHelper.Ext_Before_EleCreate_UC_Viewbox_Corner_Visual_Uwp(uiinfo);

                this.curr_uiitem = uiinfo;
                // Only Ext layers whose ext_1 is "TransTextBox" take the focus and leave-focus
                // paths; every other item skips those branches.
                this.is_transtextbox = uiinfo.layer_type == System.layertype.Ext && uiinfo.ext_1 == "TransTextBox";
                ucv = this;

                // Movable or design-mode new items get the outside-click mask. It is added first,
                // so it sits below every later child of this Grid.
                if (curr_uiitem.can_move || (curr_uiitem.ext_10 == "is_design_addnew" && System.GlobalInfo.design_mode_enable))
                {
                    // 遮罩的区域

                    this.bd_bg_helperfocusmove = new Windows.UI.Xaml.Controls.Border() {
                        Background = StaticToolUwp.ToBrush_Uwp("0,0,255,0"),
                        Margin = new Thickness(-3000),
                        Visibility = Visibility.Collapsed
                    };
                    // The margin of -3000 on every side stretches the mask far past each edge of
                    // the container, so it covers the surrounding area.
                    this.Children.Add(this.bd_bg_helperfocusmove);
                    this.bd_bg_helperfocusmove.PointerPressed += this.Bd_bg_helperfocusmove_PointerPressed;
                }

                // 背景主内容的区域

                var bdvv = new Windows.UI.Xaml.Controls.Viewbox() {
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch };
                this.bdvv = bdvv;
                // Presses and releases on the content area start and stop a drag through the
                // message bus.
                bdvv.PointerPressed += this.UserControl_PreviewMouseLeftButtonDown;
                bdvv.PointerReleased += this.UserControl_PreviewMouseLeftButtonUp;
                this.Children.Add(bdvv);

                var bdvvgrid = new Grid();
                bdvv.Child = bdvvgrid;

                this.bdvvBorder = new Windows.UI.Xaml.Controls.Border();
                bdvvgrid.Children.Add(this.bdvvBorder);

                // The press overlay is added after bdvvBorder in the same grid, so it is drawn
                // over the hosted content and receives presses first.
                if (uiinfo.can_move || (curr_uiitem.ext_10 == "is_design_addnew" && System.GlobalInfo.design_mode_enable))
                {
                    this.bdvvPressed = new Windows.UI.Xaml.Controls.Border()
                    {
                        Background = StaticToolUwp.ToBrush_Uwp("0,255,0,0"),
                    };
                    bdvvgrid.Children.Add(this.bdvvPressed);
                    this.bdvvPressed.PointerPressed += this.BdvvPressed_PointerPressed;
                }

                // bd_content draws a solid outline. bd_content2 is added after it and draws a
                // dashed outline on top; its StrokeDashOffset is what the flow animation moves.
                this.bd_content = new Rectangle() {
                    StrokeDashOffset = 0,
                    Stroke = StaticToolUwp.ToBrush_Uwp("0,0,0"),
                    StrokeThickness = 2,
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                    UseLayoutRounding = true,
                    Opacity = 1
                };
                this.Children.Add(this.bd_content);

                this.bd_content2 = new Rectangle() {
                    StrokeDashCap = PenLineCap.Flat,
                    StrokeDashOffset = 0,
                    Stroke = StaticToolUwp.ToBrush_Uwp("255,255,255"),
                    StrokeDashArray = new DoubleCollection() { 3, 3 },
                    StrokeThickness = 2,
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                    VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                    UseLayoutRounding = true,
                    Opacity = 1
                };
                this.Children.Add(this.bd_content2);

                // 右上角的旋转操作位置

                this.wb_rotate = new Grid() {
                    Width = 40,
                    Height = 40,
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Visibility = Visibility.Visible,
                    Margin = new Thickness(0, -20, -20, 0),
                    Background = StaticToolUwp.ToBrush_Uwp("13,0,84,166"),
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };
                // A 40×40 handle aligned top-right with -20 margins, so its centre sits on the
                // container's top-right corner. A press on it begins a scale/rotate gesture.
                this.wb_rotate.PointerPressed += this.wb_rotate_PreviewMouseLeftButtonDown;
                this.wb_rotate.PointerReleased += this.wb_rotate_PreviewMouseLeftButtonUp;
                this.Children.Add(this.wb_rotate);

                // stf_btn_scale counteracts the container's own scale (see SetOperateBtnScale).
                // The 0.5,0.5 origin keeps the handle centred on the corner while it scales.
                this.stf_btn_scale = new ScaleTransform() { ScaleX = 1, ScaleY = 1 };
                wb_rotate.RenderTransform = this.stf_btn_scale;

                var wb_rotate_bg = new Border() { Background = StaticToolUwp.ToBrush_Uwp("13,0,84,166") };
                this.wb_rotate.Children.Add(wb_rotate_bg);

                var img_rotate = new Image();
                // The icon file is read synchronously at construction; if the file is missing, the
                // read throws and the outer catch ends construction here.
                var imgPath = System.FileNameHelper.absolutePath(@"solu_assets\common\sizeall.png");
                var img_ui = UI_INST_Uwp.GetImageFrame(File.ReadAllBytes(imgPath));
                img_rotate.Source = img_ui;
                this.wb_rotate.Children.Add(img_rotate);




                // 删除按钮

                this.wb_del = new Grid()
                {
                    Width = 40,
                    Height = 40,
                    HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Visibility = Visibility.Visible,
                    Margin = new Thickness(-20, -20, 50, 0),
                    Background = StaticToolUwp.ToBrush_Uwp("13,0,84,166"),
                    RenderTransformOrigin = new Point(0.5, 0.5)
                };
                // Top-left counterpart of the handle. Its press handler hides the item rather than
                // removing it.
                this.wb_del.PointerPressed += this.wb_rotate_PreviewMouseLeftButtonDown2;
                this.Children.Add(this.wb_del);

                this.stf_btn_del = new ScaleTransform() { ScaleX = 1, ScaleY = 1 };
                wb_del.RenderTransform = this.stf_btn_del;

                var wb_del_bg = new Grid();
                this.wb_del.Children.Add(wb_del_bg);
                wb_del_bg.Children.Add(new Ellipse() { Stroke = StaticToolUwp.ToBrush_Uwp("220,84,0"), Fill = StaticToolUwp.ToBrush_Uwp("13,220,84,0"), StrokeThickness = 4 });
                // The path markup draws two crossing diagonals, from (12,12) to (28,28) and from
                // (28,12) to (12,28), inside the 40×40 button.
                wb_del_bg.Children.Add(new Path() { Stroke = StaticToolUwp.ToBrush_Uwp("220,84,0"), Data = (Geometry)XamlReader.Load("<Geometry xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>M 12,12 l16,16 M28,12 l-16,16</Geometry>"), StrokeThickness = 4 });


                if (!string.IsNullOrWhiteSpace(uiinfo.bg_color))
                {
                    this.Background = StaticToolUwp.ToBrush_Uwp(uiinfo.bg_color);
                }

                // The same move/design condition used above, widened here to include rotate and
                // scale.
                curr_can_operate = uiinfo.can_rotate || uiinfo.can_move || uiinfo.can_scale || (curr_uiitem.ext_10 == "is_design_addnew" && System.GlobalInfo.design_mode_enable);
                if (!curr_can_operate)
                {
                    // Non-operable items lose the outline and the handle. The delete button stays
                    // and depends only on can_delete below.
                    ucv.Children.Remove(this.bd_content);
                    ucv.Children.Remove(this.bd_content2);
                    ucv.Children.Remove(this.wb_rotate);
                }
                else
                {
                    // SubscribeRemove removes exactly these five subscriptions, guarded by the
                    // same flag.
                    System.MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotate_ResultChanged, OnMouseScaleRotate_ResultChanged);
                    System.MsgManager.SubscribeAdd(PubMsgType.MouseDrag_ResultChanged, OnMouseDrag_ResultChanged);
                    System.MsgManager.SubscribeAdd(PubMsgType.MouseDragStart, OnMouseDragStart);
                    System.MsgManager.SubscribeAdd(PubMsgType.MouseDragStop, OnMouseDragStop);
                    System.MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
                }
                if (uiinfo.can_delete)
                    this.wb_del.Visibility = Visibility.Visible;
                else
                    this.wb_del.Visibility = Visibility.Collapsed;

                // Creates the TransformGroup that do_scale and SetOperateBtnScale look up, so it
                // must run before them and after wb_rotate exists.
                init_scale_rotate();
                var is_imglayer = true;
                var ext_10_Val = System.StaticTool.ValStr(uiinfo.ext_10);
                // An ext_10 value starting with "ai-img-layer:" (case-insensitive) marks an image
                // layer. Such layers keep their stored render scale and are not multiplied by the
                // template scale.
                is_imglayer = ext_10_Val.StartsWith("ai-img-layer:", StringComparison.OrdinalIgnoreCase);

                if (uiinfo.can_scale && !is_imglayer)
                {
                    // Runs through the UI dispatcher helper with a 0 delay. scale_beforeDn is
                    // still 1 here, so the applied scale equals the template scale: a template
                    // scale of 0.75 gives ScaleX = ScaleY = 0.75, which is also written back to
                    // render_scale_x/y.
                    System.StaticTool.begin_do_ui(this, () =>
                    {
                        this.do_scale(this.RenderTransform, System.GlobalInfo.curr_phoing_tmplt_scale);
                    },
                    0,
                    CoreDispatcherPriority.Normal);
                }
                else if (is_imglayer)
                {
                    // Logs the item id, template scale, stored render scale and size, so the
                    // skipped case can be traced.
                    System.Loger.info(
                        "ImgLayer编辑控件跳过模板二次缩放：" +
                        $"item={uiinfo.id}，" +
                        $"templateScale={System.GlobalInfo.curr_phoing_tmplt_scale}，" +
                        $"renderScale={uiinfo.render_scale_x},{uiinfo.render_scale_y}，" +
                        $"size={uiinfo.width}x{uiinfo.height}");
                }

                SetOperateBtnScale();

                // 处理 corner 显示：当 corner > 0 时，对容器应用统一圆角
                if (curr_uiitem.corner > 0)
                {
                    // Here the clip goes on the whole container, sized from the item's width and
                    // height.
                    ApplyRoundedCorners(this, System.StaticTool.RoundInt(curr_uiitem.corner));
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void Bd_bg_helperfocusmove_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // A click on the outside mask ends text focus.
            do_leavefocus();
        }

        private void do_leavefocus()
        {
            // Expects bdvvPressed to exist and the hosted child to be a UC_TransTextBox_Uwp. It
            // undoes EnterFocusMode: hides the mask, restores the press overlay, tells the text
            // box to leave focus, resets the background and stops the dashed animation.
            if (this.is_transtextbox)
            {
                this.bd_bg_helperfocusmove.Visibility = Visibility.Collapsed;
                this.bdvvPressed.Visibility = Visibility.Visible;

                var bd_tb = this.bdvvBorder.Child as UC_TransTextBox_Uwp;
                bd_tb.FocusLeave();
                this.Background = StaticToolUwp.ToBrush_Uwp("0,0,0,0");

                // 停止边框流动动画
                StopBorderFlowAnimation();
            }
        }

        DateTime time_masklayer_pointerpressed = DateTime.MinValue;
        Point mousedown_pt;
        private void BdvvPressed_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Press timestamp. OnMouseDragStop treats a stop within 300 ms of it as a click.
            time_masklayer_pointerpressed = DateTime.Now;

            // Press position in content coordinates. EnterFocusMode later passes its rounded X to
            // the text box.
            mousedown_pt = e.GetCurrentPoint(this.bdvvBorder).Position;

            // Snapshots the current angle and scale, so a drag or gesture that follows starts from
            // the present transform.
            this.cache_wb_rotate_PreviewMouseLeftButtonDown();
            var backColor = StaticToolUwp.ToColor_Uwp(this.curr_uiitem.text_color);
            // Each colour channel is 255 minus the text colour's channel, written after a leading
            // 50. For example, text colour 200,40,0 gives "50,55,215,255".
            this.bdvvPressed.Background = StaticToolUwp.ToBrush_Uwp(string.Format("50,{0},{1},{2}", 255 - backColor.R, 255 - backColor.G, 255 - backColor.B));
        }

        /// <summary>

        /// 蒙版区域

        /// </summary>

        internal void edit_enable()
        {
            // The outline and press overlay return only for movable items, while the handle and
            // delete button follow their own flags. The null checks cover elements that were never
            // created.
            if (this.curr_uiitem.can_move)
            {
                if (this.bdvvPressed != null) this.bdvvPressed.Visibility = Visibility.Visible;
                if (this.bd_content != null) this.bd_content.Visibility = Visibility.Visible;
                if (this.bd_content2 != null) this.bd_content2.Visibility = Visibility.Visible;
            }
            if (this.curr_uiitem.can_rotate || this.curr_uiitem.can_scale)
                if (this.wb_rotate != null) this.wb_rotate.Visibility = Visibility.Visible;
            if (this.curr_uiitem.can_delete)
                if (this.wb_del != null) this.wb_del.Visibility = Visibility.Visible;
        }

        /// <summary>

        /// 蒙版区域

        /// </summary>

        internal void edit_disable()
        {
            // Hides every editing adornment regardless of flags, leaving only the content.
            if (this.bdvvPressed != null) this.bdvvPressed.Visibility = Visibility.Collapsed;
            if (this.bd_content != null) this.bd_content.Visibility = Visibility.Collapsed;
            if (this.bd_content2 != null) this.bd_content2.Visibility = Visibility.Collapsed;
            if (this.wb_rotate != null) this.wb_rotate.Visibility = Visibility.Collapsed;
            if (this.wb_del != null) this.wb_del.Visibility = Visibility.Collapsed;
        }

        internal bool is_transtextbox = false;

        private void OnDoEventCommon(object[] ps)
        {
            // ps[0] selects the action and ps[1] is an optional comma-separated list of item ids.
            // For "TransTextBox_LeaveFocus" the list names items to leave alone, so every other
            // TransTextBox container leaves focus.
            if (ps != null && ps.Length > 0 && System.StaticTool.ValStr(ps[0]) == "TransTextBox_LeaveFocus")
            {

                var al_except_uiitemid = new List<string>();
                if (ps.Length > 1)
                {
                    // The split does no trimming: "a,b" gives "a" and "b", but "a, b" gives "a"
                    // and " b", so ids must be sent without spaces.
                    al_except_uiitemid = System.StaticTool.ValStr(ps[1]).Split(new char[]{ ','}).ToList();
                }

                if (al_except_uiitemid.Contains(this.curr_uiitem.id)) return;

                if (this.is_transtextbox)
                {
                    // Runs through the UI dispatcher helper with a 10 delay argument rather than
                    // inline.
                    System.StaticTool.begin_do_ui(this, () =>
                    {
                        do_leavefocus();
                    },
                    10,
                    CoreDispatcherPriority.Normal);
                }
            }
            else if (ps != null && ps.Length > 0 && System.StaticTool.ValStr(ps[0]) == "TransTextBox_Focus")
            {
                var al_except_uiitemid = new List<string>();
                if (ps.Length > 1)
                {
                    al_except_uiitemid = System.StaticTool.ValStr(ps[1]).Split(new char[] { ',' }).ToList();
                }

                if (!al_except_uiitemid.Contains(this.curr_uiitem.id)) return;

                if (this.is_transtextbox)
                {
                    EnterFocusMode();
                }
            }
        }

        bool curr_is_draging = false;

        private void OnMouseDragStart(object[] ps)
        {
            // Set on every drag start, because this handler does not check the sender.
            // OnMouseDragStop combines it with the press time.
            curr_is_draging = true;
        }

        private void OnMouseDragStop(object[] ps)
        {
            if (System.GlobalInfo.design_mode_enable)
            {
                // In design mode, every stop passes the item and this control to
                // UISetFast.reset_change_to_design before the click check.
                UISetFast.reset_change_to_design(this.curr_uiitem, this);
            }

            // A stop counts as a click only if a drag started and the last overlay press was under
            // 300 ms ago. A press at t and a stop at t+120 ms enter focus mode; a stop at t+450 ms
            // only resets the overlay colour. curr_is_draging is cleared only on the click branch.
            var is_mouse_click = curr_is_draging && (DateTime.Now - time_masklayer_pointerpressed).TotalMilliseconds < 300;
            if (!is_mouse_click)
            {
                System.StaticTool.begin_do_ui(this, () =>
                {
                    if (this.bdvvPressed != null) this.bdvvPressed.Background = StaticToolUwp.ToBrush_Uwp("0,255,0,0");
                },
                10,
                CoreDispatcherPriority.Normal);
            }
            else
            {
                EnterFocusMode();
                curr_is_draging = false;
            }
        }

        private void EnterFocusMode()
        {
            System.StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    // The press highlight is cleared for every item; the remaining steps apply
                    // only to TransTextBox items.
                    this.bdvvPressed.Background = StaticToolUwp.ToBrush_Uwp("0,255,0,0");
                    if (this.is_transtextbox)
                    {
                        this.bdvvPressed.Visibility = Visibility.Collapsed;

                        var bd_tb = this.bdvvBorder.Child as UC_TransTextBox_Uwp;
                        // The rounded X of the earlier press tells the text box where to focus.
                        bd_tb.FocusByLocX(System.StaticTool.RoundInt(mousedown_pt.X));
                        var backColor = StaticToolUwp.ToColor_Uwp(this.curr_uiitem.text_color);
                        this.Background = StaticToolUwp.ToBrush_Uwp(string.Format("80,{0},{1},{2}", 255 - backColor.R, 255 - backColor.G, 255 - backColor.B));
                        // 启动边框流动动画作为视觉反馈
                        StartBorderFlowAnimation(duration: 1.5, dashLength: 3, gapLength: 3);
                        // The outside mask goes up last, so a later press outside the content ends
                        // focus through do_leavefocus.
                        this.bd_bg_helperfocusmove.Visibility = Visibility.Visible;

                        // 发消息其他元素退出所有编辑与焦点状态
                        System.MsgManager.PublishMsg(PubMsgType.DoEventCommon, new object[] { "TransTextBox_LeaveFocus", this.curr_uiitem.id });
                    }
                }
                catch (Exception ex) { System.Loger.error(ex); }
            },
            10,
            CoreDispatcherPriority.Normal);

            // Runs immediately, outside the dispatched block, for both TransTextBox and TextInput
            // items.
            if (this.curr_uiitem != null && (( this.curr_uiitem.layer_type == System.layertype.Ext && this.curr_uiitem.ext_1 == "TransTextBox") 
                || this.curr_uiitem.layer_type == System.layertype.TextInput))
                PhotoApp.Tool.TouchKeyBoardHelper.Show();
        }

        /// <summary>

        /// 对图片容器进行圆角处理

        /// </summary>

        private void ApplyClip(UIElement element, double wd, double ht)
        {
            try
            {
                // Clips through the element's composition visual using the given size. No corner
                // radius is set, so the clip is rectangular and anchored at the visual's origin.
                var vis = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(element);
                var compositor = vis.Compositor;
                var roundedClip = compositor.CreateRoundedRectangleGeometry();
                roundedClip.Size = new System.Numerics.Vector2((float)wd, (float)ht);
                var clip = compositor.CreateGeometricClip(roundedClip);
                vis.Clip = clip;
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        public void ApplyRoundedCorners(UIElement element, float radius)
        {
            try
            {
                // The radius applies to both axes of every corner. The size comes from the item's
                // width and height, not from element, and is copied at call time, so the clip does
                // not follow later size changes until this is called again.
                var vis = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(element);
                var compositor = vis.Compositor;
                var roundedClip = compositor.CreateRoundedRectangleGeometry();
                roundedClip.CornerRadius = new System.Numerics.Vector2(radius, radius);
                roundedClip.Size = new System.Numerics.Vector2((float)this.curr_uiitem.width, (float)this.curr_uiitem.height);
                var clip = compositor.CreateGeometricClip(roundedClip);
                vis.Clip = clip;
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void Bdvv_PointerPressed(object sender, PointerRoutedEventArgs e)
        {

        }

        private Path get_path()
        {
            try
            {
                // Builds in code the same cross as the delete button's path markup:
                // (12,12)→(28,28) and (28,12)→(12,28), stroke width 4.
                var path = new Path();
                path.Stroke = new SolidColorBrush(Color.FromArgb(255, 220, 84, 0));

                var pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(12, 12);
                LineSegment apenLineSegment = new LineSegment();
                apenLineSegment.Point = new Point(12.0 + 16.0, 12.0 + 16.0);
                pathFigure.Segments.Add(apenLineSegment);

                var pathFigure2 = new PathFigure();
                pathFigure2.StartPoint = new Point(12.0 + 16, 12);
                var penLineSegment2 = new LineSegment();
                penLineSegment2.Point = new Point(12.0, 12.0 + 16);
                pathFigure2.Segments.Add(penLineSegment2);


                var geometry = new PathGeometry()
                {
                    Figures = new PathFigureCollection() {
                        pathFigure,pathFigure2
                    }
                };

                path.Data = geometry;
                path.StrokeThickness = 4;

                return path;
            }
            catch (Exception ex) { System.Loger.error(ex); return null; }
        }
        /// <summary>

        /// 设置响应被操作的item_base适配到UI层

        /// </summary>

        /// <param name="p_uiitem"></param>

        public void UpdateToItemVal(object p_uiitem)
        {
            try
            {
                // A null or non-uiitem_base argument falls back to the current item; otherwise the
                // argument replaces it. reset_operate then writes any captured first-seen
                // rotation, scale, position and visibility onto that item.
                var uiitem = (p_uiitem as System.uiitem_base);
                if (uiitem == null)
                {
                    uiitem = this.curr_uiitem;
                }
                else
                {
                    this.curr_uiitem = uiitem;
                }

                reset_operate(uiitem);

                // Width and height come straight from the item. For TransTextBox items, the
                // SizeChanged handler later replaces them with the content's size.
                this.Width = uiitem.width;
                this.Height = uiitem.height;

                this.Visibility = uiitem.visible ? Visibility.Visible : Visibility.Collapsed;
                if (uiitem.can_delete)
                    this.wb_del.Visibility = Visibility.Visible;
                else
                    this.wb_del.Visibility = Visibility.Collapsed;

                // 当 corner 大于 0 时，对视口容器 bdvv 应用统一圆角
                if (curr_uiitem.corner > 0)
                {
                    // Here the clip goes on the Viewbox, whereas the constructor clips the whole
                    // container.
                    ApplyRoundedCorners(this.bdvv, System.StaticTool.RoundInt(curr_uiitem.corner));
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// Removes the drag, scale/rotate result, DragStart, DragStop and DoEventCommon
        /// subscriptions made in the constructor.
        /// </summary>
        public void SubscribeRemove()
        {
            // Uses the same flag as the constructor, so only subscriptions that were actually made
            // are removed.
            if (this.curr_can_operate)
            {
                System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.MouseScaleRotate_ResultChanged, OnMouseScaleRotate_ResultChanged);
                System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.MouseDrag_ResultChanged, OnMouseDrag_ResultChanged);
                System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.MouseDragStart, OnMouseDragStart);
                System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.MouseDragStop, OnMouseDragStop);
                System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.DoEventCommon, OnDoEventCommon);
            }
        }

        /// <summary>
        /// The hosted content, which is the child of bdvvBorder inside the Viewbox.
        /// </summary>
        public object ContentEle { get => this.bdvvBorder.Child; }
        public UIElement ContentEleSet
        {
            set
            {
                // value must be a FrameworkElement, because the cast result is dereferenced. Each
                // set attaches another SizeChanged handler to the new element.
                this.bdvvBorder.Child = value;

                var fmk = value as Windows.UI.Xaml.FrameworkElement;
                fmk.SizeChanged += UC_Viewbox_Corner_Visual_Uwp_SizeChanged;
            }
        }

        private void UC_Viewbox_Corner_Visual_Uwp_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // ActualSize is a Vector2: X is the content's width and Y its height.
            var sz = (sender as FrameworkElement).ActualSize;
            if (this.is_transtextbox)
            {
                this.Width = sz.X;
                this.Height = sz.Y;
                // Static dictionary shared by all containers and keyed by uicode. The latest size
                // wins, so two items with the same uicode overwrite each other.
                uicode_actualsize_transtextbox_dict[curr_uiitem.uicode] = new float[] { sz.X, sz.Y };
            }
        }

        public static Dictionary<string, float[]> uicode_actualsize_transtextbox_dict = new Dictionary<string, float[]>();
        private void do_scale(Transform RenderTransform, double to_scale)
        {
            try
            {
                // RenderTransform must be the TransformGroup built by init_scale_rotate. Otherwise
                // the cast yields null and the catch logs the error.
                var trans_group = RenderTransform as TransformGroup;
                var scaleTransform = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                if (scaleTransform == null)
                {
                    scaleTransform = new ScaleTransform();
                    trans_group.Children.Add(scaleTransform);
                }

                // The stored render scale is loaded first so the first call can capture it as
                // init_scale_x/y for reset_operate; the next lines overwrite both axes.
                scaleTransform.ScaleX = this.curr_uiitem.render_scale_x;
                scaleTransform.ScaleY = this.curr_uiitem.render_scale_y;

                if (this.init_scale_x == double.MinValue) init_scale_x = scaleTransform.ScaleX;
                if (this.init_scale_y == double.MinValue) init_scale_y = scaleTransform.ScaleY;

                // The result is uniform: scale before the gesture times the gesture factor, e.g.
                // 1.2 × 1.5 = 1.8 on both axes. It is written back to the item so it persists.
                scaleTransform.ScaleX = this.scale_beforeDn * to_scale;
                scaleTransform.ScaleY = this.scale_beforeDn * to_scale;

                this.curr_uiitem.render_scale_x = scaleTransform.ScaleX;
                this.curr_uiitem.render_scale_y = scaleTransform.ScaleY;
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void do_rotate(Transform RenderTransform, double angle_curr)
        {
            try
            {
                if (this.curr_uiitem.uicode == "img-start-draw") { };
                var trans_group = RenderTransform as TransformGroup;
                var rotateTransform = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
                if (rotateTransform == null)
                {
                    rotateTransform = new RotateTransform();
                    trans_group.Children.Add(rotateTransform);
                }

                rotateTransform.CenterX = 0.5;
                rotateTransform.CenterY = 0.5;
                // The first call captures the angle the item had before any gesture, for
                // reset_operate.
                if (init_rotate == double.MinValue)
                {
                    this.init_rotate = rotateTransform.Angle;
                }

                // New angle = angle cached at press + (gesture angle − angle_dn). With
                // angle_beforeDn 30, angle_dn 0 and angle_curr 45, the result is 75.
                rotateTransform.Angle = this.angle_beforeDn + (angle_curr - this.angle_dn);

                this.curr_uiitem.render_rotate_angle = rotateTransform.Angle;
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// double.MinValue means "not captured yet". firsttime_* hold the position at the first
        /// press and serve reset_operate; init_move_* are refreshed on every press and serve as the
        /// drag origin.
        /// </summary>
        internal double firsttime_move_x = double.MinValue;
        internal double firsttime_move_y = double.MinValue;
        internal double init_move_x = double.MinValue;
        internal double init_move_y = double.MinValue;
        private void OnMouseDrag_ResultChanged(object[] ps)
        {
            try
            {
                // Every container receives every drag result; the sender check keeps only messages
                // meant for this one.
                if (!this.curr_uiitem.can_move) return;
                var sender = ps[0] as FrameworkElement;
                if (sender != this) return;

                var scale = 1d;
                // Items whose ext_4 contains "is-tmplt-inner-ele-with-scale" multiply the offset
                // by the template scale.
                if (System.StaticTool.ValStr(this.curr_uiitem.ext_4).Contains("is-tmplt-inner-ele-with-scale"))
                {
                    scale = System.GlobalInfo.curr_phoing_tmplt_scale;
                }

                // ps[1] and ps[2] must be boxed doubles. For example, start left 100 with offset
                // 20 and template scale 0.5 gives 10, so the new left is 110.
                var ptX = (double)ps[1] * scale;
                var ptY = (double)ps[2] * scale;

                Canvas.SetLeft(this, init_move_x + (ptX));
                Canvas.SetTop(this, init_move_y + (ptY));

                this.curr_uiitem.left = Canvas.GetLeft(this);
                this.curr_uiitem.top = Canvas.GetTop(this);
                // The *_init fields are overwritten as well, so the dragged position becomes the
                // item's new initial position.
                this.curr_uiitem.left_init = Canvas.GetLeft(this);
                this.curr_uiitem.top_init = Canvas.GetTop(this);

                if (System.GlobalInfo.design_mode_enable)
                {
                    UISetFast.add_change_to_design(this.curr_uiitem);
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// As with the move fields, MinValue means not captured; the first do_scale or do_rotate
        /// fills them in.
        /// </summary>
        internal double init_scale_x = double.MinValue;
        internal double init_scale_y = double.MinValue;
        internal double init_rotate = double.MinValue;
        private void init_scale_rotate()
        {
            try
            {
                // A TransformGroup is built only when the item is operable or has a non-identity
                // stored rotation or scale. An inert item at scale 1 and angle 0 keeps its
                // existing RenderTransform.
                if (curr_can_operate || 
                    curr_uiitem.render_rotate_angle != 0 || 
                    curr_uiitem.render_scale_x != 1 ||
                    curr_uiitem.render_scale_y != 1)
                {
                    var trans_group = this.RenderTransform as TransformGroup;
                    if (trans_group == null)
                    {
                        trans_group = new TransformGroup();
                        this.RenderTransform = trans_group;
                    }

                    // Scale and rotation then act about the container's centre.
                    this.RenderTransformOrigin = new Point(0.5, 0.5);

                    var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                    if (scale_trans == null)
                    {
                        scale_trans = new ScaleTransform();
                        trans_group.Children.Add(scale_trans);
                    }
                    scale_trans.ScaleX = this.curr_uiitem.render_scale_x;
                    scale_trans.ScaleY = this.curr_uiitem.render_scale_y;

                    var angle_trans = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
                    if (angle_trans == null)
                    {
                        angle_trans = new RotateTransform() { Angle = 0, CenterX = 0.5, CenterY = 0.5 };
                        trans_group.Children.Add(angle_trans);
                    }
                    angle_trans.Angle = this.curr_uiitem.render_rotate_angle;
                }

                if (curr_can_operate)
                {
                    if (this.curr_uiitem.can_rotate)
                        this.wb_rotate.Visibility = Visibility.Visible;
                    else
                        this.wb_rotate.Visibility = Visibility.Collapsed;
                }

                // The item's stretch value is cast directly to the XAML Stretch enum, so the two
                // numberings must match.
                this.bdvv.Stretch = (global::Windows.UI.Xaml.Media.Stretch)this.curr_uiitem.stretch;

                // 预览模式：当未请求 OpacityMaskDisabled 时，对容器应用统一圆角（由 ItemConvert 将角半径提升到 corner）
                var previewMaskDisabled = System.StaticTool.ValStr(this.curr_uiitem.ext_1) == "OpacityMaskDisabled";
                // When ext_1 is "OpacityMaskDisabled", the method stops here and no corner clip is
                // applied.
                if (previewMaskDisabled)
                {
                    return;
                }

                // Any per-corner radius above 0 triggers a uniform clip whose radius is the single
                // corner value, not the individual corner values.
                if (this.curr_uiitem.corner_topLeft > 0 || this.curr_uiitem.corner_topRight > 0 || this.curr_uiitem.corner_bottomRight > 0 || this.curr_uiitem.corner_bottomLeft > 0)
                {
                    ApplyRoundedCorners(
                    System.StaticTool.RoundInt(this.curr_uiitem.corner)
                    );
                }

            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void OnMouseScaleRotate_ResultChanged(object[] ps)
        {
            try
            {
                // ps[1] is the gesture scale factor and ps[2] the gesture angle, both boxed
                // doubles. Each is applied only if the matching flag allows it.
                if (!this.curr_uiitem.can_scale && !this.curr_uiitem.can_rotate) return;
                var sender = ps[0] as FrameworkElement;
                if (sender != this) return;

                double ScaleValue = (double)ps[1];
                double angle = (double)ps[2];

                var trans_group = this.RenderTransform as TransformGroup;

                if (this.curr_uiitem.can_scale)
                    do_scale(trans_group, ScaleValue);
                if (this.curr_uiitem.can_rotate)
                    do_rotate(trans_group, angle);

                // Recomputed after every scale change, so the handles and outline keep their
                // on-screen size.
                SetOperateBtnScale();

                if (System.GlobalInfo.design_mode_enable)
                {
                    UISetFast.add_change_to_design(this.curr_uiitem);
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>

        /// 元素回重置位置大小等状态

        /// </summary>

        public void reset_operate(object itnew)
        {
            try
            {
                // itnew must be a uiitem_base. Captured first-seen values overwrite its rotation,
                // scale, position and visibility; values never captured leave the item's own
                // values in place.
                this.curr_uiitem = itnew as System.uiitem_base;

                if (init_rotate != double.MinValue)
                    this.curr_uiitem.render_rotate_angle = init_rotate;
                if (init_scale_x != double.MinValue)
                    this.curr_uiitem.render_scale_x = init_scale_x;
                if (init_scale_y != double.MinValue)
                    this.curr_uiitem.render_scale_y = init_scale_y;

                if(firsttime_move_x != double.MinValue)
                {
                    this.curr_uiitem.left = firsttime_move_x;
                }
                if (firsttime_move_y != double.MinValue)
                {
                    this.curr_uiitem.top = firsttime_move_y;
                }
                if(this.firsttime_visible.HasValue)
                {
                    this.curr_uiitem.visible = this.firsttime_visible.Value;
                }

                // The Canvas position is set from the item whether or not a value was restored.
                Canvas.SetLeft(this, this.curr_uiitem.left);
                Canvas.SetTop(this, this.curr_uiitem.top);
                if (this.curr_uiitem.visible)
                    this.Visibility = Visibility.Visible;
                else
                    this.Visibility = Visibility.Collapsed;

                init_scale_rotate();

                // Handle visibility is reassessed here only for scalable items; other items keep
                // what init_scale_rotate set.
                if (this.curr_uiitem.can_scale)
                {
                    if (this.curr_uiitem.can_rotate)
                        this.wb_rotate.Visibility = Visibility.Visible;
                    else
                        this.wb_rotate.Visibility = Visibility.Collapsed;
                }

                SetOperateBtnScale();
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void cache_wb_rotate_PreviewMouseLeftButtonDown()
        {
            try
            {
                // Called before each gesture to record the transform, so do_scale and do_rotate
                // work relative to it. Without a TransformGroup it falls back to angle 0 and scale
                // 1.
                if (!curr_can_operate) return;

                var trans_group = this.RenderTransform as TransformGroup;
                if (trans_group != null)
                {
                    var angle_trans = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
                    if (angle_trans != null)
                        this.angle_beforeDn = angle_trans.Angle;

                    var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                    // scale_beforeDn takes ScaleX only, matching the uniform scale applied in
                    // do_scale.
                    if (angle_trans != null)
                        this.scale_beforeDn = scale_trans.ScaleX;
                }
                else
                {
                    this.angle_beforeDn = 0;
                    this.scale_beforeDn = 1;
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        Point pt_rotatecenter;
        bool is_rotate_going = false;
        double angle_dn = 0;
        double dist_to_center_dn = 0;
        /// <summary>
        /// The transform at the last press. The defaults of 0 and 1 stand for no rotation and unit
        /// scale.
        /// </summary>
        double angle_beforeDn = 0;
        double scale_beforeDn = 1;
        private void wb_rotate_PreviewMouseLeftButtonDown(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!curr_can_operate) return;
                // Outside test mode, the press is marked handled so it is not processed further up
                // the tree.
                if (!System.GlobalInfo.IsTestMode)
                    e.Handled = true;

                cache_wb_rotate_PreviewMouseLeftButtonDown();

                // The message carries this container, the hosted content and the raw pointer
                // arguments.
                System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStart, new object[] { this, this.bdvvBorder.Child, e });
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// Stylus variant that repeats the mouse-down sequence.
        /// </summary>
        private void wb_rotate_PreviewStylusDown(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!curr_can_operate) return;
                if (!System.GlobalInfo.IsTestMode)
                    e.Handled = true;

                cache_wb_rotate_PreviewMouseLeftButtonDown();

                System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStart, new object[] { this, this.bdvvBorder.Child, e });
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void wb_rotate_PreviewMouseLeftButtonUp(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!curr_can_operate) return;
                // The stop message has an empty payload and names no container.
                System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStop, new object[] { });
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }


        private async void SetOperateBtnScale()
        {
            // Skips the work when there is no item or its width is not positive.
            if (this.curr_uiitem == null) return;
            if (this.curr_uiitem.width <= 0) return;
            try
            {
                var scale_self = 1d;
                var trans_group = this.RenderTransform as TransformGroup;
                if (trans_group != null)
                {
                    var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                    if (scale_trans != null)
                    {
                        scale_self = scale_trans.ScaleX;
                    }
                }

                // The factor is the inverse of the container's scale, times the template scale for
                // marked items, clamped to 0.1–10. For example, scale 2 gives 0.5; scale 2 with
                // template 0.8 gives 0.4; scale 0.05 gives 20, which clamps to 10.
                var scl = 1 / scale_self;
                if (System.StaticTool.ValStr(this.curr_uiitem.ext_4).Contains("is-tmplt-inner-ele-with-scale"))
                {
                    scl *= System.GlobalInfo.curr_phoing_tmplt_scale;
                }
                scl = Math.Max(0.1, scl);
                scl = Math.Min(10, scl);

                System.StaticTool.begin_do_ui(this, () =>
                {
                    try
                    {
                        this.stf_btn_scale.ScaleX = scl;
                        this.stf_btn_scale.ScaleY = scl;

                        if (this.stf_btn_del != null)
                        {
                            this.stf_btn_del.ScaleX = scl;
                            this.stf_btn_del.ScaleY = scl;
                        }

                        // The outline thickness uses the same factor: at scale 2 it is 2 × 0.5 =
                        // 1, which the container's own scale brings back to about 2 on screen.
                        this.bd_content.StrokeThickness = 2 * scl;
                        this.bd_content2.StrokeThickness = 2 * scl;
                    }
                    catch (Exception ex) { System.Loger.error(ex); }
                },
                0,
                CoreDispatcherPriority.Normal);
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void wb_rotate_PreviewStylusUp(object sender, PointerRoutedEventArgs e)
        {
            if (!curr_can_operate) return;
            System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStop, new object[] { });
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!curr_can_operate) return;
                // Returns when UISetFast reports a right-button press, so right-clicks do not
                // start a drag.
                if (UISetFast.CheckMouseRightButtonEvent(sender, e)) return;

                if (curr_uiitem.can_move)
                {
                    // The drag origin is the Canvas position at press time, and
                    // OnMouseDrag_ResultChanged adds offsets to it. The first press also fixes
                    // firsttime_move_x/y for reset_operate.
                    init_move_x = Canvas.GetLeft(this);
                    init_move_y = Canvas.GetTop(this);
                    if (firsttime_move_x == double.MinValue) firsttime_move_x = init_move_x;
                    if (firsttime_move_y == double.MinValue) firsttime_move_y = init_move_y;
                    System.MsgManager.PublishMsg(PubMsgType.MouseDragStart, new object[] { this, e });
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// Stylus variant of the press. Unlike the mouse handler, it does not record
        /// firsttime_move_x/y.
        /// </summary>
        private void bdvv_PreviewStylusDown(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                if (!curr_can_operate) return;
                if (curr_uiitem.can_move)
                {
                    init_move_x = Canvas.GetLeft(this);
                    init_move_y = Canvas.GetTop(this);
                    System.MsgManager.PublishMsg(PubMsgType.MouseDragStart, new object[] { this, e });
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, PointerRoutedEventArgs e)
        {
            if (!curr_can_operate) return;
            // Empty payload, like the scale/rotate stop.
            System.MsgManager.PublishMsg(PubMsgType.MouseDragStop, new object[] { });
        }

        private void bdvv_PreviewStylusUp(object sender, PointerRoutedEventArgs e)
        {
            if (!curr_can_operate) return;
            System.MsgManager.PublishMsg(PubMsgType.MouseDragStop, new object[] { });
        }

        /// <summary>
        /// Visibility at the first delete press. It stays null until then, and reset_operate
        /// restores it.
        /// </summary>
        private bool? firsttime_visible = null;
        private void wb_rotate_PreviewMouseLeftButtonDown2(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                // Delete hides the container and sets visible to false but keeps the item, so
                // reset_operate can bring it back.
                if (!this.firsttime_visible.HasValue)
                {
                    this.firsttime_visible = this.curr_uiitem.visible;
                }

                this.Visibility = Visibility.Collapsed;
                this.curr_uiitem.visible = false;

                // 隐藏前停止边框流动动画
                StopBorderFlowAnimation();

                do_leavefocus();

                // 若控件所在的元素，属性设置为添加到绘制的操作缓存中，则在隐藏状态下其也需要被清除
                if(curr_uiitem.ext_2 == "add-to-draw-operate-cache")
                {
                    // Only items whose ext_2 is "add-to-draw-operate-cache" are passed to
                    // DrawHelper after being hidden.
                    DrawHelper.Check_AddOperate_DelEle_ByVisible(curr_uiitem);
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>

        /// 对当前容器应用统一圆角

        /// </summary>

        private void ApplyRoundedCorners(float radius)
        {
            try
            {
                // Same clip as the public overload, always applied to this container.
                UIElement element = this;
                var vis = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(element);
                var compositor = vis.Compositor;
                var roundedClip = compositor.CreateRoundedRectangleGeometry();
                roundedClip.CornerRadius = new System.Numerics.Vector2(radius, radius);
                roundedClip.Size = new System.Numerics.Vector2((float)this.curr_uiitem.width, (float)this.curr_uiitem.height);
                var clip = compositor.CreateGeometricClip(roundedClip);
                vis.Clip = clip;
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>
        /// Created by the first StartBorderFlowAnimation call and reused afterwards.
        /// </summary>
        private Storyboard storyboardFlowBorder;

        /// <summary>

        /// 为当前编辑容器启动一个"虚线"边框流动动画，作为编辑(设计)状态的视觉反馈。

        /// 动画通过改变 Rectangle.StrokeDashOffset 属性实现，简单高效。

        /// </summary>

        /// <param name="duration">动画周期(秒)，建议0.8~1.5</param>

        /// <param name="dashLength">虚线段长度(DIP)</param>

        /// <param name="gapLength">虚线间隔长度(DIP)</param>

        public void StartBorderFlowAnimation(double duration = 1.5, double dashLength = 3, double gapLength = 3)
        {
            try
            {
                var bd = this.bd_content2;
                // Once the storyboard exists it is simply restarted, so the duration, dash and gap
                // arguments of later calls have no effect.
                if (this.storyboardFlowBorder != null)
                {
                    // 已经创建过动画，重新开始即可
                    this.storyboardFlowBorder.Begin();
                    return;
                }

                // Visibility and opacity are forced on, so the dashed outline shows even if
                // edit_disable hid it.
                bd.Visibility = Visibility.Visible;
                bd.Opacity = 1;

                // 设置虚线模式
                bd.StrokeDashArray = new DoubleCollection() { dashLength, gapLength };

                // 初始偏移设为0
                bd.StrokeDashOffset = 0;

                // 使用DoubleAnimation改变StrokeDashOffset实现“框框”流动效果
                var anim = new DoubleAnimation()
                {
                    From = dashLength + gapLength, // 从起始偏移开始
                    To = 0,                         // 到0结束，形成从右到左(或取决于偏移方向)流动
                    Duration = TimeSpan.FromSeconds(duration),
                    RepeatBehavior = RepeatBehavior.Forever,
                    EnableDependentAnimation = true // 必须启用依赖动画，StrokeDashOffset为非独立属性
                };

                // Animating from dash+gap down to 0 shifts the pattern by one full period per
                // cycle, so each repeat joins seamlessly. With dash and gap of 3, the offset runs
                // from 6 to 0 every 1.5 s.
                this.storyboardFlowBorder = new Storyboard();
                this.storyboardFlowBorder.Children.Add(anim);

                Storyboard.SetTarget(anim, bd);
                Storyboard.SetTargetProperty(anim, "StrokeDashOffset");

                this.storyboardFlowBorder.Begin();
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }

        /// <summary>

        /// 停止流动动画(可在焦点丢失或释放资源时调用)

        /// </summary>

        public void StopBorderFlowAnimation()
        {
            try
            {
                if (this.storyboardFlowBorder != null)
                {
                    // Stopping does not clear the field, so the next start takes the restart
                    // branch.
                    this.storyboardFlowBorder.Stop();
                    // 停止动画但不移除对象，方便再次Start时复用
                }
            }
            catch (Exception ex) { System.Loger.error(ex); }
        }
    }
}
