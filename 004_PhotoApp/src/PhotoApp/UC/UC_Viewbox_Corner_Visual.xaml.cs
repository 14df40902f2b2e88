/*
 * Hosts one editable item described by a uiitem_base inside a WPF Grid. It keeps the item's canvas
 * position, scale, rotation and visibility in step with this element's RenderTransform and Canvas
 * coordinates. The constructor and reset_operate build a TransformGroup with one ScaleTransform
 * and one RotateTransform from the item's stored values. Pointer presses record the starting
 * position, angle and scale. The two ResultChanged handlers then apply drag offsets and gesture
 * scale or angle on top of those starting values and write the results back to the item. The first
 * values seen are kept so reset_operate can restore them, and SetOperateBtnScale sizes the handles
 * inversely to the content scale.
 */
using OpenCvSharp.XPhoto;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_Viewbox_Corner_Visual.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Viewbox_Corner_Visual : Grid, System.IViewContainer , System.IMsgManager, IReset
    {
        /// <summary>
        /// The item being edited. UpdateToItemVal and reset_operate replace it.
        /// </summary>
        System.uiitem_base curr_uiitem;
        /// <summary>
        /// double.MinValue means "not captured yet". These hold the canvas position from the first
        /// mouse press, and reset_operate restores it.
        /// </summary>
        private double firsttime_move_x = double.MinValue;
        private double firsttime_move_y = double.MinValue;
        /// <summary>
        /// Canvas position at the latest press. Drag offsets are added to it.
        /// </summary>
        private double init_move_x = double.MinValue;
        private double init_move_y = double.MinValue;
        /// <summary>
        /// The first transform values seen by do_scale and do_rotate, restored into the item by
        /// reset_operate.
        /// </summary>
        private double init_scale_x = double.MinValue;
        private double init_scale_y = double.MinValue;
        private double init_rotate = double.MinValue;
        /// <summary>
        /// True when the item can rotate, move or scale. When false, the frame and rotate handle
        /// are removed and the press handlers return early.
        /// </summary>
        private bool curr_can_operate;
        /// <summary>
        /// Scale and angle (angle_beforeDn below) recorded when the rotate handle is pressed.
        /// Gestures multiply onto the scale and add onto the angle.
        /// </summary>
        private double scale_beforeDn = 1;
        private bool is_rotate_going = false;
        private Point pt_rotatecenter;
        private double angle_dn;
        private double dist_to_center_dn;

        private double angle_beforeDn;
        /// <summary>
        /// Null until the delete button is first pressed. It then holds the visibility from before
        /// hiding so reset_operate can restore it.
        /// </summary>
        private bool? firsttime_visible = null;

        public UC_Viewbox_Corner_Visual(System.uiitem_base uiinfo)
        {
            curr_uiitem = uiinfo;
            this.InitializeComponent();

            this.curr_can_operate = uiinfo.can_rotate || uiinfo.can_move || uiinfo.can_scale;
            if (!this.curr_can_operate)
            {

                this.ucv.Children.Remove(this.bd_content);
                this.ucv.Children.Remove(this.wb_rotate);
            }

            if (uiinfo.can_delete)
            {
                this.wb_del.Visibility = Visibility.Visible;

            }
            else
            {
                this.wb_del.Visibility = Visibility.Hidden;
            }

            // Must run before do_scale. Because can_scale implies curr_can_operate, the
            // TransformGroup that do_scale casts to has already been installed here.
            init_scale_rotate();
            if (uiinfo.can_scale)
            {


                System.StaticTool.begin_do_ui(this, () =>
                {
                    // scale_beforeDn is still 1 at this point, so the item's scale becomes exactly
                    // the template scale factor, overriding its stored render scale.
                    do_scale(this.RenderTransform, System.GlobalInfo.curr_phoing_tmplt_scale);
                }, 0);
            }

            this.SetOperateBtnScale();

        }
        public void UpdateToItemVal(object p_uiitem)
        {
            // A null argument, or one that is not a uiitem_base, keeps the current item.
            var val = p_uiitem as System.uiitem_base;
            if (val == null)
            {
                val = this.curr_uiitem;
            }
            else
            {
                this.curr_uiitem = val;
            }
           // Restores the captured first values into the item before sizing, so an update starts
           // from the original pose.
           this. reset_operate(val);
            this.Width = val.width;
            this.Height = val.height;
            // An invisible item ends up Collapsed here, even though reset_operate has just set it
            // to Hidden.
            if (val.visible == true)
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Collapsed;
            }

            if (val.can_delete)
            {
                this.wb_del.Visibility = Visibility.Visible;

            }
            else
            {
                this.wb_del.Visibility = Visibility.Hidden;
            }

            this.bdcut.Width = val.width;
            this.bdcut.Height = val.height;
        }
        public void SubscribeRemove()
        {
        }
        public object ContentEle
        {
            get
            {
                return this.bdvv.Child;
            }
        }

        public UIElement ContentEleSet
        {
            set
            {
                this.bdvv.Child = value;
            }
        }
        /// <summary>
        /// 执行缩放
        /// </summary>
        /// <param name="RenderTransform"></param>
        /// <param name="to_scale"></param>
        private void do_scale(Transform RenderTransform, double to_scale)
        {
            var trsfg = RenderTransform as TransformGroup;
            var sctf = trsfg.Children.OfType<ScaleTransform>().FirstOrDefault();
            if (sctf == null)
            {
                sctf = new ScaleTransform(1, 1);
                trsfg.Children.Add(sctf);
            }
            // Only the first call records the starting scale. Later calls leave it for
            // reset_operate to restore.
            if (init_scale_x == double.MinValue)
            {
                init_scale_x = sctf.ScaleX;
            }
            if (init_scale_y == double.MinValue)
            {
                init_scale_y = sctf.ScaleY;
            }
            // New scale is the press-time scale times the gesture factor, applied to both axes.
            // For example, 1.2 × 1.5 = 1.8.
            sctf.ScaleX = scale_beforeDn * to_scale;
            sctf.ScaleY = scale_beforeDn * to_scale;

            curr_uiitem.render_scale_x = sctf.ScaleX;
            curr_uiitem.render_scale_y = sctf.ScaleY;
        }
        private void do_rotate(Transform RenderTransform, double angle_curr)
        {

            var trsfg = RenderTransform as TransformGroup;
            var sctf = trsfg.Children.OfType<System.Windows.Media.RotateTransform>().FirstOrDefault();
            if (sctf == null)
            {
                sctf = new System.Windows.Media.RotateTransform(0);
                trsfg.Children.Add(sctf);
            }
            //下面这两句是很诡异的设置，主要是有一个6*15照片进入2寸大小的容器，然后还要变换
            sctf.CenterX = 0.5;
            sctf.CenterY = 0.5;
            if (init_rotate == double.MinValue)
            {
                init_rotate = sctf.Angle;
            }

            // Adds how far the gesture has turned since the press to the angle at press time. For
            // example, 30 + (50 − 10) = 70.
            sctf.Angle = angle_beforeDn + (angle_curr - angle_dn);

            curr_uiitem.render_rotate_angle = sctf.Angle;
        }

        /// <summary>
        /// 结束拖动元素
        /// </summary>
        /// <param name="ps"></param>
        private void OnMouseDrag_ResultChanged(object[] ps)
        {
            if (curr_uiitem.can_move == false)
            {
                return;
            }

            //开始拖动
            if (!(ps[0] == this))
            {

                return;
            }


            double all_scale = System.GlobalInfo.curr_phoing_tmplt_scale;
            //按照当前总缩放，查看屏幕坐标

            var run_to_x = (double)ps[1] * all_scale;
            var run_to_y = (double)ps[2] * all_scale;

            Canvas.SetLeft(this, this.init_move_x + run_to_x);
            Canvas.SetTop(this, this.init_move_y + run_to_y);

            curr_uiitem.left = Canvas.GetLeft(this);
            curr_uiitem.top = Canvas.GetTop(this);

            // The dragged position also becomes the item's initial position.
            curr_uiitem.left_init = Canvas.GetLeft(this);
            curr_uiitem.top_init = Canvas.GetTop(this);
 
        }

        private void init_scale_rotate()
        {
            // Transforms are built only when the item is editable or its stored scale or rotation
            // is not the identity. Plain items keep their existing RenderTransform.
            if (curr_can_operate || curr_uiitem.render_rotate_angle != 0 || curr_uiitem.render_scale_x != 1 || curr_uiitem.render_scale_y != 1)
            {
                var tfm = this.RenderTransform as TransformGroup;
                if (tfm == null)
                {
                    tfm = new TransformGroup();
                    this.RenderTransform = tfm;
                }

                this.RenderTransformOrigin = new Point(0.5, 0.5);
                var sctf = tfm.Children.OfType<ScaleTransform>().FirstOrDefault();
                if (sctf == null)
                {
                    sctf = new ScaleTransform(1, 1);
                    tfm.Children.Add(sctf);
                }

                sctf.ScaleX = curr_uiitem.render_scale_x;
                sctf.ScaleY = curr_uiitem.render_scale_y;
                var sctr = tfm.Children.OfType<System.Windows.Media.RotateTransform>().FirstOrDefault();
                if (sctr == null)
                {
                    sctr = new System.Windows.Media.RotateTransform() { Angle = 0, CenterX = 0.5, CenterY = 0.5 };
                    tfm.Children.Add(sctr);
                }

                sctr.Angle = curr_uiitem.render_rotate_angle;

            }
            if (curr_can_operate)
            {
                if (curr_uiitem.can_rotate)
                {
                    wb_rotate.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    wb_rotate.Visibility = System.Windows.Visibility.Hidden;
                }
            }

            bdvv.Stretch = curr_uiitem.stretch;
            // This ext_1 value clears the mask and skips corner rounding.
            if (System.StaticTool.ValStr(curr_uiitem.ext_1) == "OpacityMaskDisabled")
            {
                bdvv.OpacityMask = null;
                return;
            }

            //如果会剪圆角
            if (curr_uiitem.corner_topLeft > 0 || curr_uiitem.corner_topRight > 0 || curr_uiitem.corner_bottomRight > 0 || curr_uiitem.corner_bottomLeft > 0)
            {
                // Radii are taken in the order top-left, top-right, bottom-right, bottom-left.
                this.bdcut.CornerRadius = new CornerRadius( curr_uiitem.corner_topLeft, curr_uiitem.corner_topRight, curr_uiitem.corner_bottomRight, curr_uiitem.corner_bottomLeft);

            }
            else
            {
                // With no rounded corner, the mask is cleared.
                bdvv.OpacityMask = null;
            }


        }


        /// <summary>
        /// 想要改变缩放和角度
        /// </summary>
        /// <param name="ps"></param>
        private void OnMouseScaleRotate_ResultChanged(object[] ps)
        {
            if (curr_uiitem.can_scale == false && curr_uiitem.can_rotate == false)
            {
                return;
            }

            //开始缩放和角度
            if (!(ps[0] == this))
            {

                return;
            }


            // ps[1] is the scale factor relative to the press, and ps[2] is the current gesture
            // angle that do_rotate compares with angle_dn.
            var scale = (double)ps[1];
            var angle = (double)ps[2];

            var TransformGroup = this.RenderTransform as TransformGroup;
            if (curr_uiitem.can_scale)
            {

                do_scale(TransformGroup, scale);
            }
            if (curr_uiitem.can_rotate)
            {

                do_rotate(TransformGroup, angle);
            }

            // Handles are resized after each scale change so they keep a usable on-screen size.
            SetOperateBtnScale();




        }
        public void reset_operate(Object itnew)
        {
            // Adopts the passed item, then copies every captured first value onto it, returning it
            // to its first recorded pose.
            curr_uiitem = itnew as System.uiitem_base;

            if (init_rotate != double.MinValue)
            {
                curr_uiitem.render_rotate_angle = init_rotate;

            }
            if (init_scale_x != double.MinValue)
            {
                curr_uiitem.render_scale_x = init_scale_x;

            }
            if (init_scale_y != double.MinValue)
            {
                curr_uiitem.render_scale_y = init_scale_y;

            }
            if (firsttime_move_x != double.MinValue)
            {
                curr_uiitem.left = firsttime_move_x;
            }
            if (firsttime_move_y != double.MinValue)
            {
                curr_uiitem.top = firsttime_move_y;
            }

            if (firsttime_visible != null)
            {
                curr_uiitem.visible = firsttime_visible.Value;
            }
            Canvas.SetLeft(this, curr_uiitem.left);
            Canvas.SetTop(this, curr_uiitem.top);

            if (curr_uiitem.visible)
            {
                this.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.Visibility = System.Windows.Visibility.Hidden;
            }
            // Rebuilds the transforms from the restored values.
            init_scale_rotate();

            // The rotate handle's visibility is refreshed only when scaling is allowed.
            if (curr_uiitem.can_scale)
            {
                if (curr_uiitem.can_rotate)
                {
                    wb_rotate.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    wb_rotate.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            SetOperateBtnScale();
        }


        private void do_wb_rotate_PreviewMouseLeftButtonDown()
        {
            if (curr_can_operate == false)
            {

                return;
            }

            // Records the baselines for the coming gesture. Without a TransformGroup they fall
            // back to angle 0 and scale 1.
            var TransformGroup = this.RenderTransform as TransformGroup;

            if (TransformGroup != null)
            {
                var rotf = TransformGroup.Children.OfType<System.Windows.Media.RotateTransform>().FirstOrDefault();
                if (rotf != null)
                    angle_beforeDn = rotf.Angle;

                var sctf = TransformGroup.Children.OfType<ScaleTransform>().FirstOrDefault();
                if (rotf != null)
                    scale_beforeDn = sctf.ScaleX;


            }
            else
            {
                angle_beforeDn = 0;
                scale_beforeDn = 1;
            }
        }

        private void wb_rotate_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (curr_can_operate == false)
            {

                return;
            }
            if (System.GlobalInfo.IsTestMode == false)
            {

                // Outside test mode, marking the press handled stops it reaching handlers later on
                // its route.
                e.Handled = true;
            }

            do_wb_rotate_PreviewMouseLeftButtonDown();
        }

        private void wb_rotate_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {

            if (curr_can_operate == false)
            {

                return;
            }
            if (System.GlobalInfo.IsTestMode == false)
            {

                e.Handled = true;
            }

            do_wb_rotate_PreviewMouseLeftButtonDown();
        }

        private void wb_rotate_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }

        private async void SetOperateBtnScale()
        {



            if (this.curr_uiitem == null)
            {
                return;
            }
            if (curr_uiitem.width <= 0)
            {
                return;
            }
            try
            {
                var drui = 1.0;
                var TransformGroup = this.RenderTransform as TransformGroup;
                if (TransformGroup != null)
                {
                    var sctf = TransformGroup.Children.OfType<ScaleTransform>().FirstOrDefault();
                    if (sctf != null)
                        drui = sctf.ScaleX;
                }

                // Handle scale is the inverse of the content scale, clamped to 0.2–3 and then
                // multiplied by 2.5. For example, content scale 2 gives 0.5, then 1.25.
                var scl = 1 / drui;
                scl = Math.Max(0.2, scl);
                scl = Math.Min(3, scl);
                scl *= 2.5;
                if (curr_uiitem.width > 0)
                {
                    var toscale_back = 40 / curr_uiitem.width;

                    // This branch runs for items narrower than 160. It multiplies by width ×
                    // 0.00375. For example, width 100 gives 40/100 = 0.4, a factor of 0.15/0.4 =
                    // 0.375, and 1.25 becomes 0.46875.
                    if (toscale_back > 0.25)
                    {
                        var scaleq = 0.15 / toscale_back;
                        scl *= scaleq;
                    }
                }


                // Sets both buttons and the border on the dispatcher. Border thickness is 2× and
                // stroke thickness 3× the handle scale.
                await this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        this.stf_btn_scale.ScaleX = scl;
                        this.stf_btn_scale.ScaleY = scl;

                        this.stf_btn_del.ScaleX = scl;
                        this.stf_btn_del.ScaleY = scl;


                        this.bd_content.BorderThickness = new Thickness(2 * scl);
                        this.rtstroke.StrokeThickness = 3 * scl;
                    }
                    catch (Exception ex)
                    {

                        System.Loger.error(ex);
                    }
                }));

            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }


        }


        private void wb_rotate_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (curr_can_operate == false)
            {

                return;
            }

            if (curr_uiitem.can_move)
            {
                this.init_move_x = Canvas.GetLeft(this);
                this.init_move_y = Canvas.GetTop(this);

                // Only the first mouse press fills the firsttime values used by reset_operate.
                if (firsttime_move_x == double.MinValue)
                {
                    firsttime_move_x = this.init_move_x;

                }
                if (firsttime_move_y == double.MinValue)
                {
                    firsttime_move_y = this.init_move_y;
                }

            }

        }

        private void bdvv_PreviewStylusDown(object sender, StylusDownEventArgs e)
        {

            if (curr_can_operate == false)
            {

                return;
            }
            if (curr_uiitem.can_move)
            {
                // A stylus press sets the drag baseline but does not record the firsttime values.
                this.init_move_x = Canvas.GetLeft(this);
                this.init_move_y = Canvas.GetTop(this);
            }
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        private void bdvv_PreviewStylusUp(object sender, StylusEventArgs e)
        {
        }

        private void wb_rotate_PreviewMouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {

            // The delete button's press handler. The first press saves the original visibility,
            // then the item is hidden and marked invisible until reset_operate restores it.
            if (firsttime_visible == null)
            {
                firsttime_visible = curr_uiitem.visible;
            }


            this.Visibility = System.Windows.Visibility.Hidden;
            curr_uiitem.visible = false;
        }
    }
}
