/*
 * A WPF user control that wraps a content element in a frame the user can move, scale and rotate
 * through a corner handle, and hide through a second handle. Press handlers publish start and stop
 * messages through MsgManager, and the component handling those messages publishes drag and
 * scale-rotate results back. The two ResultChanged handlers apply those results to the Canvas
 * position and to a TransformGroup, and write them back into curr_uiitem. The first values seen
 * are kept in fields that use double.MinValue (or null) to mean "not recorded yet", so that
 * reset_operate can put the item back to them. The handle sizes are recomputed whenever the
 * control's own scale changes.
 */
using PhotoApp.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_Viewbox_Corner_Visual.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Viewbox_Corner_Visual : System.IViewContainer, System.IMsgManager, IReset
    { 
        /// <summary>
        /// The data item this control shows. Every handler reads its can_* flags, and the handlers
        /// write position, scale, angle and visibility back into it.
        /// </summary>
        System.uiitem_base curr_uiitem = null;
        /// <summary>
        /// True when the item allows rotating, moving or scaling. It is fixed at construction,
        /// gates the subscriptions and every press handler, and lets SubscribeRemove undo exactly
        /// what the constructor subscribed.
        /// </summary>
        bool curr_can_operate = false;
        /// <summary>
        /// Position at the first mouse press of a drag, recorded once. reset_operate restores the
        /// item's left and top to it.
        /// </summary>
        double firsttime_move_x = double.MinValue, firsttime_move_y = double.MinValue;
        /// <summary>
        /// Canvas position at the start of the current drag. Drag results are offsets added to this
        /// base.
        /// </summary>
        double init_move_x = double.MinValue, init_move_y = double.MinValue;
        /// <summary>
        /// Scale and angle read from the transforms the first time do_scale or do_rotate runs.
        /// reset_operate copies them back into the item.
        /// </summary>
        double init_scale_x = double.MinValue, init_scale_y = double.MinValue, init_rotate = double.MinValue;
        bool is_rotate_going = false;
        Point pt_rotatecenter = new Point();
        /// <summary>
        /// The shown code never reassigns angle_dn, so it stays 0 and do_rotate adds angle_curr
        /// directly to angle_beforeDn.
        /// </summary>
        double angle_dn = 0, dist_to_center_dn = 0;
        /// <summary>
        /// Angle snapshot taken when the handle is pressed. Rotation results are applied relative
        /// to it.
        /// </summary>
        double angle_beforeDn = 0;
        /// <summary>
        /// Scale snapshot taken at handle press; do_scale multiplies it by the incoming factor. For
        /// example, a snapshot of 1.5 and a factor of 2 give a scale of 3.
        /// </summary>
        double scale_beforeDn = 1;
        /// <summary>
        /// InitializeComponent must run before the named elements are touched. Items that allow no
        /// operation lose the content border and the rotate handle entirely.
        /// </summary>
        public UC_Viewbox_Corner_Visual(System.uiitem_base uiinfo)
        {
            curr_uiitem = uiinfo;
            InitializeComponent();
              
            curr_can_operate = (uiinfo.can_rotate || uiinfo.can_move || uiinfo.can_scale);
            if (!curr_can_operate)
            {
                this.ucv.Children.Remove(this.bd_content);
                this.ucv.Children.Remove(this.wb_rotate);
            }
            else
            {
                // All instances subscribe to the same messages, so each handler filters on ps[0].
                // These subscriptions stay active until SubscribeRemove is called.
                System.MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotate_ResultChanged, OnMouseScaleRotate_ResultChanged);
                System.MsgManager.SubscribeAdd(PubMsgType.MouseDrag_ResultChanged, OnMouseDrag_ResultChanged);
                
            }
            if (uiinfo.can_delete) this.wb_del.Visibility = Visibility.Visible; else this.wb_del.Visibility = Visibility.Collapsed;

            //缩放/选择
            init_scale_rotate();

            // Items whose ext_10 starts with this prefix (compared case-insensitively) do not
            // receive the template scale on top of their own render scale.
            var isimg = System.StaticTool.ValStr(uiinfo.ext_10).StartsWith("ai-img-layer:", StringComparison.OrdinalIgnoreCase);
            if (uiinfo.can_scale && !isimg)
            {
                // If this runs before any handle press, scale_beforeDn is still 1, so ScaleX and
                // ScaleY become the template scale. init_scale_x and init_scale_y then keep the
                // scale that init_scale_rotate applied from the item.
                System.StaticTool.begin_do_ui(this, () =>
                {
                    do_scale(this.RenderTransform, System.GlobalInfo.curr_phoing_tmplt_scale);
                });
            }
            else if (isimg)
            {
                System.Loger.info("ImgLayer编辑控件跳过模板二次缩放：item=" + uiinfo.id
                    + "，" + $"templateScale={System.GlobalInfo.curr_phoing_tmplt_scale}，"
                    + $"renderScale={uiinfo.render_scale_x},{uiinfo.render_scale_y}，"
                    + $"size={uiinfo.width}x{uiinfo.height}");
            }

            // Sizes the handles for whatever scale is in effect after construction.
            this.SetOperateBtnScale();
        }

        #region IViewContainer接口
        /// <summary>
        /// 更新对象
        /// </summary>
        /// <param name="p_uiitem"></param>
        public void UpdateToItemVal(object p_uiitem)
        {
            // A null argument or a non-item argument falls back to the current item. reset_operate
            // then restores the recorded initial values before width, height and visibility are
            // read from the item.
            var curr = p_uiitem as System.uiitem_base;
            if (curr == null)
            {
                curr = this.curr_uiitem;
            }
            else
            {
                this.curr_uiitem = curr;
            }

            reset_operate(curr);

            this.Width = curr.width;
            this.Height = curr.height;
            this.Visibility = curr.visible ? Visibility.Visible : Visibility.Collapsed;

            if (curr.can_delete) this.wb_del.Visibility = Visibility.Visible; else this.wb_del.Visibility = Visibility.Collapsed;

            // The clipping border is sized to the item, so its corner radius lines up with the
            // content.
            this.bdcut.Width = curr.width;
            this.bdcut.Height = curr.height;
        }

        /// <summary>
        /// 取消订阅
        /// </summary>
        public void SubscribeRemove()
        {
            // Unsubscribes under the same flag the constructor used to subscribe.
            if (curr_can_operate)
            {
                System.MsgManager.SubscribeRemove(PubMsgType.MouseScaleRotate_ResultChanged, OnMouseScaleRotate_ResultChanged);
                System.MsgManager.SubscribeRemove(PubMsgType.MouseDrag_ResultChanged, OnMouseDrag_ResultChanged);
            }
        }

        /// <summary>
        /// 内容控件
        /// </summary>
        public object ContentEle
        {
            // Returns whatever element is currently hosted inside bdvv.
            get { return bdvv.Child; }
        }

        /// <summary>
        /// 内容控件
        /// </summary>
        public UIElement ContentEleSet
        {
            // Write-only counterpart that replaces the element hosted in bdvv.
            set { bdvv.Child = value; }
        }
        #endregion

        /// <summary>
        /// Expects RenderTransform to be a TransformGroup, which init_scale_rotate creates for
        /// operable items, and adds a ScaleTransform if none exists. Both axes get the same factor,
        /// and the result is written back to render_scale_x and render_scale_y.
        /// </summary>
        void do_scale(System.Windows.Media.Transform RenderTransform, double to_scale)
        {
            var trans_group = RenderTransform as TransformGroup;

            var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
            if (scale_trans == null)
            {
                scale_trans = new ScaleTransform(1, 1);
                trans_group.Children.Add(scale_trans);
            }

            if (init_scale_x == double.MinValue) init_scale_x = scale_trans.ScaleX;
            if (init_scale_y == double.MinValue) init_scale_y = scale_trans.ScaleY;

            scale_trans.ScaleX = scale_beforeDn * to_scale;
            scale_trans.ScaleY = scale_beforeDn * to_scale;

            curr_uiitem.render_scale_x = scale_trans.ScaleX;
            curr_uiitem.render_scale_y = scale_trans.ScaleY;
        }

        /// <summary>
        /// Rotates around the centre and stores the final angle in the item. For example,
        /// angle_beforeDn 30 and angle_curr 45 with angle_dn 0 give 75 degrees.
        /// </summary>
        void do_rotate(System.Windows.Media.Transform RenderTransform, double angle_curr)
        {
            TransformGroup trans_group = RenderTransform as TransformGroup;

            var rotate_trans = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
            if (rotate_trans == null)
            {
                rotate_trans = new RotateTransform(0);
                trans_group.Children.Add(rotate_trans);
            }
            rotate_trans.CenterX = 0.5;
            rotate_trans.CenterY = 0.5;

            if (init_rotate == double.MinValue)
            {
                init_rotate = rotate_trans.Angle;
            }
            rotate_trans.Angle = angle_beforeDn + (angle_curr - angle_dn);

            curr_uiitem.render_rotate_angle = rotate_trans.Angle;
        }

        /// <summary>
        /// ps[0] is the dragged control, and ps[1] and ps[2] are the x and y offsets as doubles.
        /// Offsets are multiplied by the template scale, so an offset of 10 at scale 0.5 moves the
        /// control 5 units.
        /// </summary>
        void OnMouseDrag_ResultChanged(object[] ps)
        {
            if (!curr_uiitem.can_move) return;
            var wb = ps[0] as FrameworkElement;
            if (wb != this) return;

            var render_scale = System.GlobalInfo.curr_phoing_tmplt_scale;

            var x_offset = ((double)ps[1]) * render_scale;
            var y_offset = ((double)ps[2]) * render_scale;

            Canvas.SetLeft(this, init_move_x + x_offset);
            Canvas.SetTop(this, init_move_y + y_offset);


            // Both left/top and left_init/top_init receive the new position after each drag
            // result.
            curr_uiitem.left = Canvas.GetLeft(this);
            curr_uiitem.top = Canvas.GetTop(this);


            curr_uiitem.left_init = Canvas.GetLeft(this);
            curr_uiitem.top_init = Canvas.GetTop(this);

        }
        /// <summary>
        /// A TransformGroup is built only when the item is operable or already carries a
        /// non-identity rotation or scale. The origin is set to the centre, the item's render scale
        /// and angle are applied, and then handle visibility, stretch and corner clipping are set.
        /// </summary>
        void init_scale_rotate()
        {
            if (curr_can_operate ||
                curr_uiitem.render_rotate_angle != 0 || curr_uiitem.render_scale_x != 1 || curr_uiitem.render_scale_y != 1)
            {
                var trans_group = this.RenderTransform as TransformGroup;
                if (trans_group == null)
                {
                    trans_group = new TransformGroup();
                    this.RenderTransform = trans_group;
                }
                this.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);

                var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                if (scale_trans == null)
                {
                    scale_trans = new ScaleTransform(1, 1);
                    trans_group.Children.Add(scale_trans);
                }
                scale_trans.ScaleX = curr_uiitem.render_scale_x;
                scale_trans.ScaleY = curr_uiitem.render_scale_y;


                var rotate_trans = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
                if (rotate_trans == null)
                {
                    rotate_trans = new RotateTransform()
                    {
                        Angle = 0,
                        CenterX = 0.5,
                        CenterY = 0.5,
                    };
                    trans_group.Children.Add(rotate_trans);
                }
                rotate_trans.Angle = curr_uiitem.render_rotate_angle;

            }

            //右下角缩放和旋转控件
            if (curr_can_operate)
            {
                if (curr_uiitem.can_rotate) this.wb_rotate.Visibility = Visibility.Visible; else this.wb_rotate.Visibility = Visibility.Collapsed;
            }

            {
                // The item stores stretch as a number, which is cast to the WPF Stretch enum.
                this.bdvv.Stretch = (System.Windows.Media.Stretch)curr_uiitem.stretch;

                var ext1 = System.StaticTool.ValStr(curr_uiitem.ext_1);
                // When ext_1 is exactly "OpacityMaskDisabled", the mask is cleared and the corner
                // radius is left alone. Otherwise, any positive corner sets the bdcut radius, and
                // all corners at zero clear the mask.
                bool maskenable = ext1 == "OpacityMaskDisabled";
                if (maskenable)
                {
                    this.bdvv.OpacityMask = null;
                }
                else
                if (curr_uiitem.corner_topLeft > 0 || curr_uiitem.corner_topRight > 0 || curr_uiitem.corner_bottomRight > 0 || curr_uiitem.corner_bottomLeft > 0)
                {
                    this.bdcut.CornerRadius = new CornerRadius(curr_uiitem.corner_topLeft
                                , curr_uiitem.corner_topRight
                                , curr_uiitem.corner_bottomRight
                                , curr_uiitem.corner_bottomLeft);
                }
                else
                {
                    this.bdvv.OpacityMask = null;
                }
            }
        }


        /// <summary>
        /// ps[0] is the target control and ps[1] and ps[2] are doubles. Each transform is applied
        /// only if the item allows it, and the handles are resized afterwards because the control's
        /// scale may have changed.
        /// </summary>
        void OnMouseScaleRotate_ResultChanged(object[] ps)
        {
            if (!curr_uiitem.can_scale && !curr_uiitem.can_rotate) return;
            var wb = ps[0] as FrameworkElement;
            if (wb != this) return;
            var angle_new = (double)ps[1];
            var scale_new = (double)ps[2];

            var trans_group = this.RenderTransform as TransformGroup;

            if (curr_uiitem.can_scale)
                do_scale(trans_group, angle_new);
            if (curr_uiitem.can_rotate)
                do_rotate(trans_group, scale_new);

            this.SetOperateBtnScale();
        }


        /// <summary>
        /// 重置操作到最初状态
        /// </summary>
        public void reset_operate(object itnew)
        {

            // The argument must be a uiitem_base because it is dereferenced immediately. Only
            // values that were actually recorded overwrite the item's fields.
            curr_uiitem = itnew as System.uiitem_base;

            if (init_rotate != double.MinValue) curr_uiitem.render_rotate_angle = init_rotate;
            if (init_scale_x != double.MinValue) curr_uiitem.render_scale_x = init_scale_x;
            if (init_scale_y != double.MinValue) curr_uiitem.render_scale_y = init_scale_y;
            if (firsttime_move_x != double.MinValue)
            {
                curr_uiitem.left = firsttime_move_x;
            }
            if (firsttime_move_y != double.MinValue)
            {
                curr_uiitem.top = firsttime_move_y;
            }
            // firsttime_visible is set only by the hide handler, so this restores the visibility
            // that handler changed.
            if (firsttime_visible.HasValue)
            {
                //隐藏操作手柄后才会还原初始状态
                curr_uiitem.visible = firsttime_visible.Value;
            }

            // The Canvas position is applied after the restored values are written into the item.
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            if (curr_uiitem.visible) this.Visibility = Visibility.Visible; else this.Visibility = Visibility.Collapsed;

            // Reapplies the transforms from the item's restored scale and angle.
            init_scale_rotate();

            //右下角缩放和旋转控件
            {
                if (curr_uiitem.can_scale)
                {
                    if (curr_uiitem.can_rotate) this.wb_rotate.Visibility = Visibility.Visible; else this.wb_rotate.Visibility = Visibility.Collapsed;
                }
            }

            {
                SetOperateBtnScale();
            }
        }

        /// <summary>
        /// Snapshots the current angle and scale so the gesture results are applied relative to
        /// them. With no TransformGroup, the snapshot falls back to angle 0 and scale 1.
        /// </summary>
        void do_wb_rotate_PreviewMouseLeftButtonDown()
        {
            if (!curr_can_operate) return;

            //记录缩放和旋转
            var trans_group = this.RenderTransform as TransformGroup;
            if (trans_group != null)
            {
                var rotate_trans = trans_group.Children.OfType<RotateTransform>().FirstOrDefault();
                if (rotate_trans != null) angle_beforeDn = rotate_trans.Angle;

                var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                if (rotate_trans != null) scale_beforeDn = scale_trans.ScaleX;
            }
            else
            {
                angle_beforeDn = 0;
                scale_beforeDn = 1;
            }
        }

        private void wb_rotate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!curr_can_operate) return;
            // In test mode the event is left unhandled, so it keeps routing to other listeners.
            if (!System.GlobalInfo.IsTestMode)
                e.Handled = true;


            this.do_wb_rotate_PreviewMouseLeftButtonDown();
            // The payload is this control, the hosted content and the event args. The receiver of
            // the start message is what later publishes MouseScaleRotate_ResultChanged.
            System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStart, new object[] { this, this.bdvv.Child, e });
        }

        private void wb_rotate_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (!curr_can_operate) return;
            if (!System.GlobalInfo.IsTestMode)
                e.Handled = true;

            this.do_wb_rotate_PreviewMouseLeftButtonDown();

            System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStart, new object[] { this, this.bdvv.Child, e });
        }

        private void wb_rotate_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!curr_can_operate) return;
            // The stop message carries an empty payload.
            System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStop, new object[] { });
        }


        /// <summary>
        /// Makes handle size inversely proportional to the control's scale, clamped and then
        /// enlarged. For example, ScaleX 0.5 gives 2 after clamping to [0.2, 3], and ×2.5 gives 5;
        /// with width 100, 40/100 = 0.4 &gt; 0.25, so it is multiplied by 0.15/0.4, giving 1.875.
        /// </summary>
        async void SetOperateBtnScale()
        {
            if (this.curr_uiitem == null) return;

            var css_w = curr_uiitem.width;
            // A zero or negative width returns early, which also keeps the division by width below
            // from running on it.
            if (css_w <= 0) return;
            try
            {
                double scale_self = 1;
                var trans_group = this.RenderTransform as TransformGroup;
                if (trans_group != null)
                {
                    var scale_trans = trans_group.Children.OfType<ScaleTransform>().FirstOrDefault();
                    if (scale_trans != null)
                    {
                        scale_self = scale_trans.ScaleX;
                    }
                }
                var scl = 1d / scale_self;
                scl = Math.Max(0.2, scl);
                scl = Math.Min(3, scl);
                scl *= 2.5;
                if (curr_uiitem.width > 0)
                {
                    var scl_btn_pct = 40d / curr_uiitem.width;
                    if (scl_btn_pct > 0.25)
                    {
                        var scltmp = 0.15 / scl_btn_pct;//允许的scl
                        scl *= scltmp;
                    }
                }

                // The new values are applied through the Dispatcher, so the handle transforms and
                // the border and stroke thicknesses change on the UI thread. Because the method is
                // async void, errors are logged rather than returned to callers.
                await (this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        stf_btn_scale.ScaleX = scl;
                        stf_btn_scale.ScaleY = scl;
                        stf_btn_del.ScaleX = scl;
                        stf_btn_del.ScaleY = scl;
                        this.bd_content.BorderThickness = new Thickness(2 * scl);
                        this.rtstroke.StrokeThickness = 3 * scl;
                    }
                    catch (Exception ex)
                    {
                        System.Loger.error(ex);
                    }
                }), new object[] { }));
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        private void wb_rotate_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (!curr_can_operate) return;
            System.MsgManager.PublishMsg(PubMsgType.MouseScaleRotateStop, new object[] { });
        }

        /// <summary>
        /// A mouse press records the drag base every time and the first-press position only once.
        /// </summary>
        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!curr_can_operate) return;

            //记录X，Y【操作后】第一次的位置，作为【操作开始】的起始值，计算mouse move结果值的基准值
            if (curr_uiitem.can_move)
            {
                init_move_x = Canvas.GetLeft(this);
                init_move_y = Canvas.GetTop(this);
                if (firsttime_move_x == double.MinValue) firsttime_move_x = init_move_x;
                if (firsttime_move_y == double.MinValue) firsttime_move_y = init_move_y;


                System.MsgManager.PublishMsg(PubMsgType.MouseDragStart, new object[] { this, e });
            }
        }


        /// <summary>
        /// The stylus path records the drag base only; it does not set the first-press fields.
        /// </summary>
        private void bdvv_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {
            if (!curr_can_operate) return;

            //记录X，Y【操作后】第一次的位置，作为【操作开始】的起始值，计算mouse move结果值的基准值
            if (curr_uiitem.can_move)
            {
                init_move_x = Canvas.GetLeft(this);
                init_move_y = Canvas.GetTop(this);
                System.MsgManager.PublishMsg(PubMsgType.MouseDragStart, new object[] { this, e });
            }
        }

        /// <summary>
        /// Ends a mouse drag with an empty payload.
        /// </summary>
        private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!curr_can_operate) return;
            System.MsgManager.PublishMsg(PubMsgType.MouseDragStop, new object[] { });
        }

        /// <summary>
        /// Ends a stylus drag with an empty payload.
        /// </summary>
        private void bdvv_PreviewStylusUp(object sender, StylusEventArgs e)
        {
            if (!curr_can_operate) return;
            System.MsgManager.PublishMsg(PubMsgType.MouseDragStop, new object[] { });
        }
        /// <summary>
        /// Hides the control and marks the item invisible. The original visibility is remembered
        /// only on the first call, so reset_operate can restore it.
        /// </summary>
        private void wb_rotate_PreviewMouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {
            if (firsttime_visible == null)
            {
                firsttime_visible = curr_uiitem.visible;
            }
            this.Visibility = Visibility.Collapsed;
            curr_uiitem.visible = false;
        }
        /// <summary>
        /// Null until the hide handler first runs.
        /// </summary>
        private bool? firsttime_visible = null;
    }
}
