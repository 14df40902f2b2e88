/*
 * Shows a list of bitmaps as a 3D carousel with left, center, right and centerback slots, each a
 * brush with a translate transform and a light. Mouse wheel, horizontal drags and clicks on the
 * slots become "previous" or "next" requests, which trigger_item_change sends out as named ext
 * events through UI_INST.do_events rather than moving the carousel itself. init_pho loads the list
 * and the rest layout. img_show_idx changes only in init_pho and in the goto_pho_* methods, which
 * run when ScrollToItem (through Button_Click or Button_Click2) gets an item one step away; these
 * pick the image for each slot and start 0.5 s animations. Each step records its direction in
 * page_operate_type, which the click hit test reads because the end pose of the last animation
 * decides which model shows which image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

using PhotoApp.Enums;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_StyleList.xaml 的交互逻辑
    /// </summary>
    public partial class UC_StyleList : Grid
    {
        uiitem_base uiitem = null;
        /// <summary>
        /// Point in v3d coordinates where the left button went down; each move is compared with it
        /// to detect a horizontal drag.
        /// </summary>
        Point pt_mousedown = new Point();
        /// <summary>
        /// True from a button press until either its release or a drag past 30 px, whichever comes
        /// first; clearing it on the first of these means one gesture yields either a swipe or a
        /// click, not both.
        /// </summary>
        bool mosue_down = false;

        string file_none = "";

        /// <summary>
        /// Index in filelst of the image treated as current; -1 until init_pho sets it to 0, then
        /// moved by one step, with wrap-around, in each goto_pho_* method.
        /// </summary>
        int img_show_idx= -1;
        /// <summary>
        /// Images shown by the carousel; init_pho replaces it with the caller's list instance, and
        /// every slot index is wrapped into the range 0..Count-1.
        /// </summary>
        List<BitmapSource> filelst = new List<BitmapSource>();

        /// <summary>
        /// Last click position, in v3d coordinates, used as the hit-test point.
        /// </summary>
        Point mousePosition = new Point();

        /// <summary>
        /// Direction of the last carousel step, None after init_pho; HTResult reads it because the
        /// held end pose of the last animation decides which model sits where.
        /// </summary>
        PageOperateType page_operate_type = PageOperateType.None;


        /// <summary>
        /// InitializeComponent has to run before the handlers are attached, because v3d is created
        /// by it.
        /// </summary>
        public UC_StyleList(uiitem_base p_uiitem)
        {
            uiitem = p_uiitem;
            InitializeComponent();
            v3d.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(V3d_PreviewMouseLeftButtonDown);
            v3d.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(V3d_PreviewMouseLeftButtonUp);
            v3d.PreviewMouseMove += new MouseEventHandler(V3d_PreviewMouseMove);
            v3d.PreviewMouseWheel += new MouseWheelEventHandler(V3d_PreviewMouseWheel);
        }

        /// <summary>
        /// Wheel up (positive Delta) requests the previous item and wheel down the next; a zero
        /// Delta does nothing. Unlike the other mouse handlers, this one makes no image-count
        /// check.
        /// </summary>
        private void V3d_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (e.Delta > 0)
            {
                trigger_item_change(PageOperateType.Pre);
            }
            else if (e.Delta < 0)
            {
                trigger_item_change(PageOperateType.Next);
            }
        }

        /// <summary>
        /// Turns a drag into a swipe: once the pointer is more than 30 px left or right of the
        /// press point, the press is consumed and a request is raised. Dragging right, for example
        /// from X 100 to 140, asks for the previous item; dragging left asks for the next. Vertical
        /// movement alone never triggers.
        /// </summary>
        private void V3d_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (filelst.Count <= 1)
            {
                return;
            }
            if (mosue_down)
            {
                var pt_move = e.GetPosition(v3d);
                if (Math.Abs(pt_move.X - pt_mousedown.X) > 30)
                {
                    // Cleared before the request is raised, so further movement in the same drag
                    // and the following release do nothing more.
                    mosue_down = false;
                    var opt = PageOperateType.None;
                    if (pt_move.X > pt_mousedown.X)
                        opt = PageOperateType.Pre;
                    else
                        opt=PageOperateType.Next;
                    trigger_item_change(opt);
                }
            }
        }

        /// <summary>
        /// With one image or none the carousel cannot move, so presses are not tracked.
        /// </summary>
        private void V3d_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (filelst.Count <= 1)
            {
                return;
            }
            mosue_down = true; 
            pt_mousedown = e.GetPosition(v3d);
        }
        /// <summary>
        /// A release that still has the press flag set was not a swipe, so it is handled as a click
        /// on the 3D scene through the hit test. A release after a swipe only clears the flag.
        /// </summary>
        private void V3d_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (filelst.Count <= 1)
            {
                return;
            }
            if (mosue_down)
            {
                mosue_down = false;
                Viewport3D_MouseLeftButtonDown(sender, e);
            }
            else
                mosue_down = false;
        }

        /// <summary>
        /// Steps the carousel to a 1-based item number only when that item is exactly one place
        /// from img_show_idx, counting wrap-around; any larger jump, or the same item, leaves the
        /// display as it is. With five images and img_show_idx 4, sltno 1 gives 0, which matches
        /// the wrap case and steps forward; sltno 4 gives 3 and steps back.
        /// </summary>
        internal void ScrollToItem(int sltno)
        {
            if (filelst.Count <= 1)
            {
                return;
            }
            // sltno is 1-based, and subtracting 1 puts it on the same scale as img_show_idx.
            var new_img_show_idx = sltno - 1;
            // img_show_idx is read inside the delegate, so the comparison uses its value at the
            // moment the delegate runs.
            StaticTool.begin_do_ui(this, () =>
            {
                // With two images both neighbours are the same item, so this first test always
                // matches when the item differs. For example, current 1 and sltno 1 give 0, which
                // is the wrap case, so two-image lists always take the forward path.
                if (new_img_show_idx == img_show_idx + 1
                    || (img_show_idx== filelst.Count-1 &&new_img_show_idx==0) )
                {
                    Button_Click(null,null);
                }
                else if (new_img_show_idx == img_show_idx-1
                    || (new_img_show_idx == filelst.Count- 1 && img_show_idx == 0))
                {
                    Button_Click2(null, null);
                }
            }, 0);
        }

        /// <summary>
        /// Forward step: three or more images use the four-slot animation, and fewer use the
        /// two-slot one.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (filelst.Count>=3)
                goto_pho_next_mul();
            else
                goto_pho_next_2();
             
        }

        

        /// <summary>
        /// Loads a new image list and lays it out at rest; running animations are removed first so
        /// the slots are back at their base positions before the images are placed. An empty list
        /// clears all four slots, and one image fills only center. Two images put item 0 in center
        /// and item 1 in left. Three or more put the last item in left, 0 in center, 1 in right and
        /// 2 in centerback. img_show_idx becomes 0 for any non-empty list.
        /// </summary>
        internal void init_pho(List<BitmapSource> filelst)
        {
            // Reset to None so the click mapping in HTResult starts from the rest layout.
            page_operate_type = PageOperateType.None;
            this.filelst=filelst;
            stop_ani_all();
            if (filelst.Count == 0)
            {
                brush_left.ImageSource = null;
                light_left.Color = Colors.Transparent;

                brush_right.ImageSource = null;
                light_right.Color = Colors.Transparent;

                brush_center.ImageSource = null;
                light_center.Color = Colors.Transparent;

                brush_centerback.ImageSource = null;
                light_centerback.Color = Colors.Transparent;
            }
            else
            {
                try
                {
                    // The early returns in the one- and two-image cases still run the finally
                    // block, so the first-item event is raised for every non-empty list.
                    if (filelst.Count == 1)
                    {
                        brush_left.ImageSource = null;
                        light_left.Color = Colors.Transparent;

                        brush_right.ImageSource = null;
                        light_right.Color = Colors.Transparent;

                        brush_centerback.ImageSource = null;

                        brush_center.ImageSource = filelst[0];
                        img_show_idx = 0;
                        return;
                    }
                    else if (filelst.Count == 2)
                    {
                        brush_right.ImageSource = null;
                        light_right.Color = Colors.Transparent;

                        brush_centerback.ImageSource = null;

                        brush_left.ImageSource = filelst[1];
                        brush_center.ImageSource = filelst[0];
                        img_show_idx = 0;
                        return;
                    }
                    // For five images: left gets item 4, center item 0, right item 1 and
                    // centerback item 2.
                    var file_left = filelst[filelst.Count-1];
                    var file_center = filelst[0];
                    var file_right = filelst[1];
                    var file_centerback = filelst.Count > 2 ? filelst[2] : null ;

                    brush_left.ImageSource = file_left;

                    brush_center.ImageSource = file_center;

                    brush_right.ImageSource = file_right;

                    brush_centerback.ImageSource = file_centerback;
                    img_show_idx=0;
                }catch(Exception es)
                {
                    // A failure while assigning images is logged and not rethrown, and the event
                    // in finally is still raised.
                    Loger.error(es);
                }
                finally
                {
                    // Raised with delay 0 after every non-empty load, as a single condition
                    // holding one event_ext event.
                    var evt_ext_name = "style-fastkey-slt-first-ingroup";
                    UI_INST.do_events(new List<condition_event_info>()
                    {
                        new condition_event_info(){
                            events=new List<do_event_info>()
                            {
                                new do_event_info()
                                {
                                    do_event_delay=0,
                                    do_event=eventtype.event_ext,
                                    event_ext_name=evt_ext_name
                                }
                            }
                        }
                    });
                }
            }
        }



        /// <summary>
        /// Forward step for three or more images. img_show_idx advances with wrap-around. The four
        /// images handed to StartAnimation_order are the items at img_show_idx-2 through
        /// img_show_idx+1, which is the layout before the step; the animation then slides that
        /// layout into the new arrangement.
        /// </summary>
        private void goto_pho_next_mul()
        {
            if (filelst.Count < 3)
                return;
            stop_ani_all();

            // Wraps from the last index back to 0; for example, with five images 4 becomes 0.
            img_show_idx += 1;
            if (img_show_idx == filelst.Count)
                img_show_idx = 0;
            // Window around the new index, shifted down by one in the next line. For five images
            // and new index 1, {0,1,2,3} becomes {-1,0,1,2}, which wraps to items 4, 0, 1 and 2
            // for left, center, right and centerback. For three images and new index 1 the result
            // is items 2, 0, 1 and 2.
            var idxes = new int[] { img_show_idx - 1, img_show_idx, img_show_idx + 1, img_show_idx + 2 };
            idxes = idxes.Select(a => a - 1).ToArray();
            var files = new List<BitmapSource>();
            foreach (var idx in idxes)
            {
                var newidx = idx;
                // After the shift the smallest value is -2 and Count is at least 3, so a single
                // addition of Count is enough. The largest value is Count, which the modulo turns
                // into 0.
                if (newidx < 0)
                    newidx += filelst.Count;
                if (newidx > filelst.Count - 1)
                    newidx %= filelst.Count;
                files.Add(filelst[newidx]);
            }
            StartAnimation_order(files[0], files[1], files[2], files[3]);
            page_operate_type = PageOperateType.Next;
        }
        /// <summary>
        /// Two-slot forward step, also used for backward steps when there are fewer than three
        /// images. After img_show_idx advances with wrap-around, the loop collects the new current
        /// item and the one after it. With two images and current 0, the index becomes 1 and files
        /// holds item 1 then item 0, so left shows the new current item and center the previous
        /// one.
        /// </summary>
        private void goto_pho_next_2()
        {
            stop_ani_all();

            img_show_idx += 1;
            if (img_show_idx == filelst.Count)
                img_show_idx = 0;
            var files = new List<BitmapSource>();
            var newidx = img_show_idx - 1;
            for (int i = 0; i < 2; i++)
            {
                newidx += 1;
                if (newidx == filelst.Count)
                    newidx = 0;
                files.Add(filelst[newidx]);
            }
            StartAnimation_order_2(files[0], files[1]);
            page_operate_type = PageOperateType.Next;
        }
        /// <summary>
        /// Backward step for three or more images. img_show_idx moves back with wrap-around, and
        /// the window img_show_idx-1 to img_show_idx+2 is collected without the extra shift used
        /// for forward steps. The window is then passed reordered, so left gets the new current
        /// item. For five images and current 0, the index becomes 4 and {3,4,5,6} wraps to 3, 4, 0
        /// and 1, giving left 4, center 0, right 1 and centerback 3.
        /// </summary>
        private void goto_pho_pre_mul()
        {
            if (filelst.Count < 3)
                return;
            stop_ani_all();

            // Wraps from 0 to the last index; for example, with five images 0 becomes 4.
            img_show_idx -= 1;
            if (img_show_idx < 0)
                img_show_idx = filelst.Count - 1;
            var idxes = new int[] { img_show_idx - 1, img_show_idx, img_show_idx + 1, img_show_idx + 2 };
            var files = new List<BitmapSource>();
            foreach (var idx in idxes)
            {
                var newidx = idx;
                if (newidx < 0)
                    newidx += filelst.Count;
                if (newidx > filelst.Count - 1)
                    newidx %= filelst.Count;
                files.Add(filelst[newidx]);
            }
            StartAnimation_order_reverse(files[1], files[2], files[3], files[0]);
            page_operate_type = PageOperateType.Pre;
        }


        /// <summary>
        /// Removes the animation from each animated transform offset, brush opacity and light color
        /// by passing null to BeginAnimation, so the property falls back to its base value. Every
        /// step and init_pho call this first, because the animations hold their end values and a
        /// new step would otherwise begin from the pose left by the previous one.
        /// </summary>
        void stop_ani_all()
        {
            if (true)
            {
                // stop right
                trans_right.BeginAnimation(TranslateTransform3D.OffsetXProperty, null);
                trans_right.BeginAnimation(TranslateTransform3D.OffsetZProperty, null);
                brush_right.BeginAnimation(Brush.OpacityProperty, null);
                light_right.BeginAnimation(SolidColorBrush.ColorProperty, null);
            }
            if (true)
            {
                // stop center
                trans_center.BeginAnimation(TranslateTransform3D.OffsetXProperty, null);
                trans_center.BeginAnimation(TranslateTransform3D.OffsetZProperty, null);
                brush_center.BeginAnimation(Brush.OpacityProperty, null);
                light_center.BeginAnimation(SolidColorBrush.ColorProperty, null);
            }
            if (true)
            {
                // stop left
                trans_left.BeginAnimation(TranslateTransform3D.OffsetXProperty, null);
                brush_left.BeginAnimation(Brush.OpacityProperty, null);
                light_left.BeginAnimation(SolidColorBrush.ColorProperty, null);
            }
            if (true)
            {
                // stop centerback
                trans_centerback.BeginAnimation(TranslateTransform3D.OffsetXProperty, null);
                trans_centerback.BeginAnimation(Brush.OpacityProperty, null);
                light_centerback.BeginAnimation(SolidColorBrush.ColorProperty, null);
            }
            if (true)
            {
                // stop left brush
                trans_left.BeginAnimation(TranslateTransform3D.OffsetZProperty, null);
                brush_centerback.BeginAnimation(Brush.OpacityProperty, null);
            }
        }

        /// <summary>
        /// Backward step. With two images, one step back and one step forward reach the same index,
        /// so the two-image forward path is reused.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            if (filelst.Count >= 3)
                goto_pho_pre_mul();
            else
                goto_pho_next_2();

        }
        /// <summary>
        /// Forward animation: assigns the four images, then runs 0.5 s animations on all four slots
        /// at once, with quintic ease-out on offsets and linear opacity changes. right slides from
        /// X 1.9, Z -1.5 to its base position and brightens from 0.7 to 1. center moves to X -1.9,
        /// Z -1.5 and dims to 0.7. left comes from X -1.9 to 0 while fading from 0.7 to 0.
        /// centerback moves from X 0 to 1.9 while rising from 0 to 0.7.
        /// </summary>
        private void StartAnimation_order(BitmapSource file_left, BitmapSource file_center, BitmapSource file_right, BitmapSource file_centerback)
        {
            brush_left.ImageSource = file_left;

            brush_center.ImageSource = file_center;

            brush_right.ImageSource = file_right;

            brush_centerback.ImageSource = file_centerback;
            // One duration and one ease are shared by every animation in the step, so all slots
            // arrive together.
            Duration duration_img = new Duration(TimeSpan.FromSeconds(0.5));
            var ease = new QuinticEase()
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            };

            if (true)
            {
                DoubleAnimation animationPeople_right_3DMove_x = new DoubleAnimation
                {
                    From = 1.9,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_right.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_right_3DMove_x);

                DoubleAnimation animationPeople_right_3DMove_z = new DoubleAnimation
                {
                    From = -1.5,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_right.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_right_3DMove_z);

                DoubleAnimation animationPeople_opacity_right = new DoubleAnimation
                {
                    From = 0.7,
                    To = 1,
                    Duration = duration_img

                };
                brush_right.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_right);

                // From and To are the same color, so the light holds that color during the step
                // and then, under the default HoldEnd fill, until the next stop_ani_all.
                ColorAnimation Light_right = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_right.BeginAnimation(SolidColorBrush.ColorProperty, Light_right);
            }

            if (true)
            {

                DoubleAnimation animationPeople_center_3DMove_x = new DoubleAnimation
                {
                    From = 0,
                    To = -1.9,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_center_3DMove_x);
                DoubleAnimation animationPeople_center_3DMove_z = new DoubleAnimation
                {
                    From = 0,
                    To = -1.5,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_center_3DMove_z);
                DoubleAnimation animationPeople_opacity_center = new DoubleAnimation
                {
                    From = 1,
                    To = 0.7,
                    Duration = duration_img
                };
                brush_center.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_center);

                ColorAnimation Light_center = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_center.BeginAnimation(SolidColorBrush.ColorProperty, Light_center);
            }


            if (true)
            {

                DoubleAnimation animationPeople_left_3DMove_x = new DoubleAnimation
                {
                    From = -1.9,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_left.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_left_3DMove_x);
                DoubleAnimation animationPeople_opacity_left = new DoubleAnimation
                {
                    From = 0.7,
                    To = 0,
                    Duration = duration_img
                };
                brush_left.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_left);

                ColorAnimation Light_left = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_left.BeginAnimation(SolidColorBrush.ColorProperty, Light_left);
            }


            if (true)
            {
                DoubleAnimation animationPeople_centerback_3DMove = new DoubleAnimation
                {
                    From = 0,
                    To = 1.9,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_centerback.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_centerback_3DMove);
                DoubleAnimation animationPeople_opacity_centerback = new DoubleAnimation
                {
                    From = 0 ,
                    To = 0.7,
                    Duration = duration_img
                };
                brush_centerback.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_centerback);
                ColorAnimation Light_centerback = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_centerback.BeginAnimation(SolidColorBrush.ColorProperty, Light_centerback);
            }
        }
        /// <summary>
        /// Two-slot animation. left gets the new current image and comes in from X -1.9, Z -1.5 to
        /// its base position, brightening from 0.7 to 1. center takes the previous image, moves to
        /// X -1.9, Z -1.5 and dims to 0.7. right and centerback are not touched.
        /// </summary>
        private void StartAnimation_order_2(BitmapSource file_left, BitmapSource file_center)
        {
            brush_left.ImageSource = file_left;

            brush_center.ImageSource = file_center;
            Duration duration_img = new Duration(TimeSpan.FromSeconds(0.5));
            var ease = new QuinticEase()
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            };


            if (true)
            {

                DoubleAnimation animationPeople_center_3DMove_x = new DoubleAnimation
                {
                    From = 0,
                    To = -1.9,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_center_3DMove_x);
                DoubleAnimation animationPeople_center_3DMove_z = new DoubleAnimation
                {
                    From = 0,
                    To = -1.5,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_center_3DMove_z);
                DoubleAnimation animationPeople_opacity_center = new DoubleAnimation
                {
                    From = 1,
                    To = 0.7,
                    Duration = duration_img
                };
                brush_center.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_center);

                ColorAnimation Light_center = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_center.BeginAnimation(SolidColorBrush.ColorProperty, Light_center);
            }


            if (true)
            {

                DoubleAnimation animationPeople_left_3DMove_x = new DoubleAnimation
                {
                    From = -1.9,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_left.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_left_3DMove_x);
                
                DoubleAnimation animationPeople_left_3DMove_z = new DoubleAnimation
                {
                    From = -1.5,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_left.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_left_3DMove_z);
                DoubleAnimation animationPeople_opacity_left = new DoubleAnimation
                {
                    From = 0.7,
                    To = 1,
                    Duration = duration_img
                };
                brush_left.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_left);

                ColorAnimation Light_left = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_left.BeginAnimation(SolidColorBrush.ColorProperty, Light_left);
            }


        }
        /// <summary>
        /// Backward animation, mirroring StartAnimation_order. left holds the new current item,
        /// comes in from X -1.9, Z -1.5 to its base position and brightens from 0.7 to 1. center
        /// moves to X 1.9, Z -1.5 and dims to 0.7. right comes from X 1.9 to 0 while fading from
        /// 0.7 to 0. centerback moves from X 0 to -1.9 and rises from 0 to 0.7.
        /// </summary>
        private void StartAnimation_order_reverse(BitmapSource file_left, BitmapSource file_center, BitmapSource file_right, BitmapSource file_centerback)
        {
            brush_left.ImageSource = file_left;

            brush_center.ImageSource = file_center;

            brush_right.ImageSource = file_right;

            brush_centerback.ImageSource = file_centerback;
            Duration duration_img = new Duration(TimeSpan.FromSeconds(0.5));
            var ease = new QuinticEase()
            {
                EasingMode = System.Windows.Media.Animation.EasingMode.EaseOut
            };
            if (true)
            {
                DoubleAnimation animationPeople_left_3DMove_x = new DoubleAnimation
                {
                    From = -1.9,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_left.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_left_3DMove_x);
                DoubleAnimation animationPeople_left_3DMove_z = new DoubleAnimation
                {
                    From = -1.5,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_left.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_left_3DMove_z);
                DoubleAnimation animationPeople_opacity_left = new DoubleAnimation
                {
                    From = 0.7,
                    To = 1,
                    Duration = duration_img
                };
                brush_left.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_left);

                ColorAnimation Light_left = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_left.BeginAnimation(SolidColorBrush.ColorProperty, Light_left);

            }

            if (true)
            {

                DoubleAnimation animationPeople_center_3DMove_x = new DoubleAnimation
                {
                    From = 0,
                    To = 1.9,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_center_3DMove_x);
                DoubleAnimation animationPeople_center_3DMove_z = new DoubleAnimation
                {
                    From = 0,
                    To = -1.5,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_center.BeginAnimation(TranslateTransform3D.OffsetZProperty, animationPeople_center_3DMove_z);
                DoubleAnimation animationPeople_opacity_center = new DoubleAnimation
                {
                    From = 1,
                    To = 0.7,
                    Duration = duration_img
                };
                brush_center.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_center);

                ColorAnimation Light_center = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_center.BeginAnimation(SolidColorBrush.ColorProperty, Light_center);

            }


            if (true)
            {

                DoubleAnimation animationPeople_right_3DMove_x = new DoubleAnimation
                {
                    From = 1.9,
                    To = 0,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_right.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_right_3DMove_x);

                DoubleAnimation animationPeople_opacity_right = new DoubleAnimation
                {
                    From = 0.7,
                    To = 0,
                    Duration = duration_img

                };
                brush_right.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_right);

                ColorAnimation Light_right = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_right.BeginAnimation(SolidColorBrush.ColorProperty, Light_right);

            }

            if (true)
            {
                DoubleAnimation animationPeople_centerback_3DMove = new DoubleAnimation
                {
                    From = 0,
                    To = -1.9,
                    Duration = duration_img,
                    EasingFunction = ease,

                };
                trans_centerback.BeginAnimation(TranslateTransform3D.OffsetXProperty, animationPeople_centerback_3DMove);
                DoubleAnimation animationPeople_opacity_centerback = new DoubleAnimation
                {
                    From = 0,
                    To = 0.7,
                    Duration = duration_img
                };
                brush_centerback.BeginAnimation(Brush.OpacityProperty, animationPeople_opacity_centerback);
                ColorAnimation Light_centerback = new ColorAnimation
                {
                    From = (Color)ColorConverter.ConvertFromString("#00666666"),
                    To = (Color)ColorConverter.ConvertFromString("#00666666"),
                    Duration = duration_img

                };
                light_centerback.BeginAnimation(SolidColorBrush.ColorProperty, Light_centerback);

            }
        }

        private void Button_Click3(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Click path reached from the button-up handler: it hit-tests v3d at the release point
        /// with no filter and lets HTResult decide the request.
        /// </summary>
        private void Viewport3D_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            mousePosition = e.GetPosition(v3d);
            PointHitTestParameters hitParams = new PointHitTestParameters(mousePosition);
            VisualTreeHelper.HitTest(v3d, null, HTResult, hitParams);
        }
        /// <summary>
        /// Acts only on mesh hits whose model is a GeometryModel3D; the request depends on the
        /// model hit and on the last step direction. With three or more images: at rest, left means
        /// previous and right means next; after a backward step, centerBack means previous and
        /// center means next; after a forward step, centerBack means next and center means
        /// previous. With fewer images: at rest, left means next; after a forward step, center
        /// means next; after a backward step, nothing is requested.
        /// </summary>
        private HitTestResultBehavior HTResult(System.Windows.Media.HitTestResult rawresult)
        {
            if (rawresult is RayHitTestResult)
            {
                RayHitTestResult rayResult = rawresult as RayHitTestResult;

                if (rayResult is RayMeshGeometry3DHitTestResult)
                {
                    RayMeshGeometry3DHitTestResult rayMeshResult = rayResult as RayMeshGeometry3DHitTestResult;
                    var mpart3d = rayMeshResult.ModelHit as GeometryModel3D;

                    if (mpart3d != null)
                    {
                        var opt_result = PageOperateType.None;
                        if (filelst.Count >= 3)
                        {
                            if (page_operate_type == PageOperateType.None)
                            {
                                if (mpart3d == this.leftModel)
                                    opt_result = PageOperateType.Pre;
                                else if (mpart3d==this.rightModel)
                                    opt_result = PageOperateType.Next;
                            }
                            else if(page_operate_type== PageOperateType.Pre)
                            {
                                if (mpart3d == this.centerBackModel)
                                    opt_result = PageOperateType.Pre;
                                else if (mpart3d == this.centerModel)
                                    opt_result = PageOperateType.Next;
                            }
                            else if (page_operate_type == PageOperateType.Next)
                            {
                                if (mpart3d == this.centerBackModel)
                                    opt_result = PageOperateType.Next;
                                else if (mpart3d == this.centerModel)
                                    opt_result = PageOperateType.Pre;
                            }
                        }
                        else
                        {
                            if (page_operate_type == PageOperateType.None)
                            {
                                if (mpart3d == this.leftModel)
                                    opt_result = PageOperateType.Next;
                            }else if(page_operate_type == PageOperateType.Pre)
                            {
                            }else if(page_operate_type == PageOperateType.Next)
                            {
                                if (mpart3d == this.leftModel)
                                {
                                }
                                else if (mpart3d == this.centerModel)
                                    opt_result = PageOperateType.Next;
                            }
                        }
                        // Any other model leaves opt_result at None, which trigger_item_change
                        // ignores.
                        trigger_item_change(opt_result);
                    }
                }
            }
            // Stop is returned for every result, so only the first hit reported is examined.
            return HitTestResultBehavior.Stop;
        }

        /// <summary>
        /// Raises the next or previous request as a named event_ext event through
        /// UI_INST.do_events, and raises nothing for None. It neither changes img_show_idx nor
        /// starts an animation.
        /// </summary>
        private void trigger_item_change(PageOperateType opt_result)
        {
            if (opt_result != PageOperateType.None)
            {
                string evt_ext_name = "style-fastkey-slt-next-ingroup";
                if (opt_result == PageOperateType.Pre)
                    evt_ext_name = "style-fastkey-slt-pre-ingroup";
                UI_INST.do_events(new List<condition_event_info>()
                {
                    new condition_event_info(){
                        events=new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                do_event=eventtype.event_ext,
                                event_ext_name=evt_ext_name
                            }
                        }
                    }
                });
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
