/*
 * Shows a back image and a front image with a vertical divider line over them, keeping the width
 * of bdcut equal to the divider's left margin. set_image supplies the pictures, set_animation
 * scales the "sb_ani" and "sb_ani_part" storyboards to a width, and start_animation plays the full
 * sweep. A drag starts when vb_ell is pressed, measured from the point last passed to do_mousedn.
 * do_mousemove then moves the divider, and do_mouseup lets it glide on for two seconds over a
 * distance set by the drag speed. Every interaction method returns early while ani_enable is
 * false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace Tool.Ani
{
    public partial class UC_PrintAni : Canvas
    {
        /// <summary>
        /// Full sweep storyboard; sb_curr_part is the glide played after a drag. Both come from
        /// resources and their children are addressed by index, so the XAML order must match these
        /// indices.
        /// </summary>
        Storyboard sb_curr = null;
        Storyboard sb_curr_part = null;
        public bool disable_ani = false;
        bool ani_enable = true;
        bool whitebg_enable = false;
        /// <summary>
        /// Width that the animations and clamps are scaled to; also the bdcut width shown when
        /// animation is off.
        /// </summary>
        double wd_new = 600;
        /// <summary>
        /// True between a press on vb_ell and the next mouse-up; do_mousemove only moves the
        /// divider while it is set.
        /// </summary>
        bool is_ell_pt_mouse_down = false;
        /// <summary>
        /// Press position from do_mousedn, and the divider margin at press time; drag offsets are
        /// measured from both.
        /// </summary>
        Point pt_mouse_down;
        Thickness pt_ell_when_mousedown;
        public UC_PrintAni(int ui_width, int ui_height, bool disable_ani)
        {
            // When true, SetAniEnable always turns animation off; the other constructor leaves it
            // false.
            this.disable_ani = disable_ani;
            InitializeComponent();
            Width = ui_width;
            Height = ui_height;

            sb_curr = FindResource("sb_ani") as Storyboard;
            sb_curr_part = FindResource("sb_ani_part") as Storyboard;
        }
        public UC_PrintAni(int ui_width, int ui_height)
        {
            InitializeComponent();
            Width = ui_width;
            Height = ui_height;

            sb_curr = FindResource("sb_ani") as Storyboard;
            sb_curr_part = FindResource("sb_ani_part") as Storyboard;
        }
        /// <summary>
        /// Runs the UI changes through Dispatcher.Invoke so it can be called from another thread;
        /// with animation off, bdcut takes the full wd_new width and the divider is hidden.
        /// </summary>
        public void SetAniEnable(bool enable)
        {
            if (disable_ani)
            {
                enable = false;
            }
            ani_enable = enable;
            Dispatcher.Invoke(new Action(() =>
            {
                if (enable)
                {
                    bdcut.Width = 0; ;
                    gridLine.Visibility = Visibility.Visible;
                }
                else
                {
                    bdcut.Width = this.wd_new;
                    gridLine.Visibility = Visibility.Hidden;
                }
            }));
        }
        public void SetWhiteBgEnable(bool enable)
        {
            whitebg_enable = enable;
            Dispatcher.Invoke(new Action(() =>
            {
                if (enable == true)
                {
                    d3ForeBg.Background = Brushes.White;
                }
                else
                {
                    d3ForeBg.Background = Brushes.Transparent;
                }
            }));
        }

        public void set_image(BitmapSource img_back, BitmapSource img_front)
        {
            d3Back.ImageSource = img_back;
            d3Fore.Source = img_front;
        }
        public void set_animation(double wd_new)
        {
            // Stops playback before the key frame values are rewritten.
            stop_animation();
            this.wd_new = wd_new;
            // Key frames 1 to 3 move bdcut to the full width, then back to 0.8667 and 0.875 of it;
            // with wd_new 600 that is 600, 520, 525.
            var dak = sb_curr.Children[2] as DoubleAnimationUsingKeyFrames; // bdcut
            (dak.KeyFrames[1] as EasingDoubleKeyFrame).Value = (0 * wd_new) + wd_new; ;
            (dak.KeyFrames[2] as EasingDoubleKeyFrame).Value = (0.8666666666666667 * wd_new);
            (dak.KeyFrames[3] as EasingDoubleKeyFrame).Value = (0.875 * wd_new);

            // The divider goes to 0.9967 of the width, then 0.8667, then 0.875; for 600 that is
            // 598, 520, 525, matching the later bdcut frames.
            var ta1 = sb_curr.Children[3] as ThicknessAnimation; //gridline - 2000
            ta1.To = new Thickness(0.9966666666666667 * wd_new, 0, 0, 0);

            var ta2 = sb_curr.Children[4] as ThicknessAnimation; //gridline - 200
            ta2.From = new Thickness(0.9966666666666667 * wd_new, 0, 0, 0);
            ta2.To = new Thickness(0.8666666666666667 * wd_new, 0, 0, 0);

            var ta3 = sb_curr.Children[5] as ThicknessAnimation; //gridline - 40
            ta3.From = new Thickness(0.8666666666666667 * wd_new, 0, 0, 0);
            ta3.To = new Thickness(0.875 * wd_new, 0, 0, 0);

            (((sb_curr_part.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0]) as EasingDoubleKeyFrame).Value = 0.8666666666666667 * wd_new;

            var ta1p = sb_curr_part.Children[1] as ThicknessAnimation; //gridline - 2000
            ta1p.From = new Thickness(0.9966666666666667 * wd_new, 0, 0, 0);
            ta1p.To = new Thickness(0.8666666666666667 * wd_new, 0, 0, 0);


            // Resets the starting state to match the enable flag, as SetAniEnable does, but on the
            // calling thread.
            if (ani_enable)
            {
                bdcut.Width = 0;
                gridLine.Visibility = Visibility.Visible;
            }
            else
            {
                bdcut.Width = this.wd_new;
                gridLine.Visibility = Visibility.Hidden;
            }
        }
        public void start_animation()
        {
            if (!ani_enable) { return; }
            if (sb_curr != null) { sb_curr.Stop(); }
            if (sb_curr_part != null) { sb_curr_part.Stop(); }
            // Both storyboards are stopped first so the glide cannot run alongside the sweep.
            sb_curr.Begin();
        }
        public void stop_animation()
        {
            if (sb_curr != null) { sb_curr.Stop(); }
            if (sb_curr_part != null) { sb_curr_part.Stop(); }
            // Hides the divider; a press on vb_ell makes it visible again.
            gridLine.Opacity = 0;
        }
        /// <summary>
        /// Horizontal mouse positions keyed by the time they were seen during a drag; do_mouseup
        /// uses the last second of them to estimate speed. Samples with the same DateTime.Now
        /// overwrite each other.
        /// </summary>
        Dictionary<DateTime, int> time_locx_dict = new Dictionary<DateTime, int>();
        private void vb_ell_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!ani_enable)
            {
                return;
            }
            if (is_ell_pt_mouse_down == false)
            {
                // Margin and width are read before the storyboards stop and written back after, so
                // the divider stays where the animation left it rather than snapping back to its
                // earlier local value.
                pt_ell_when_mousedown = this.gridLine.Margin;
                var wd_bk = bdcut.Width;
                if (sb_curr != null) { sb_curr.Stop(); }
                if (sb_curr_part != null) { sb_curr_part.Stop(); }
                this.gridLine.Margin = pt_ell_when_mousedown;
                this.gridLine.Opacity = 1;
                this.vb_ell.Opacity = 1;
                bdcut.Width = wd_bk;
                time_locx_dict.Clear();
                is_ell_pt_mouse_down = true;
            }
        }
        private void Window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }
        public void do_mousemove(double curr_x, double curr_y)
        {
            if (!ani_enable)
            {
                return;
            }
            if (is_ell_pt_mouse_down)
            {
                var x = curr_x - pt_mouse_down.X;
                var y = pt_mouse_down.Y;
                // New left edge is the press-time margin plus the horizontal drag, clamped to [2,
                // wd_new - 2]; with wd_new 600, a drag that would reach 700 stops at 598. The
                // vertical position is not used.
                gridLine.Margin = new Thickness(Math.Max(2, Math.Min(wd_new - 2, (pt_ell_when_mousedown.Left + x))), pt_ell_when_mousedown.Top, pt_ell_when_mousedown.Right, pt_ell_when_mousedown.Bottom);
                bdcut.Width = Math.Max(0, gridLine.Margin.Left);
                time_locx_dict[DateTime.Now] = (int)curr_x;
            }
        }
        public void do_mousedn(double curr_x, double curr_y)
        {
            if (!ani_enable)
            {
                return;
            }
            // Truncates to whole pixels; this must run before a drag starts, since do_mousemove
            // and do_mouseup measure from this point.
            pt_mouse_down = new Point((int)(curr_x), (int)(curr_y));
        }
        public void do_mouseup(double curr_x, double curr_y)
        {
            if (!ani_enable)
            {
                return;
            }
            if (is_ell_pt_mouse_down)
            {
                is_ell_pt_mouse_down = false;
                var x = curr_x - pt_mouse_down.X;
                // Default glide, used when there are no samples in the last second or they all
                // share one timestamp.
                int glide_px = 100;
                if (time_locx_dict.Any())
                {
                    var dtnow = DateTime.Now.AddSeconds(-1);
                    var ls = (from a in time_locx_dict where a.Key >= dtnow select a).ToList();
                    if (ls.Any())
                    {
                        var xs = (from a in ls select a.Value).ToList();
                        var x_spread = xs.Max() - xs.Min();
                        var time_spread = (from a in ls select a.Key).Max() - (from a in ls select a.Key).Min();
                        var spread_sec = time_spread.TotalSeconds;
                        if (spread_sec > 0)
                        {
                            // Speed is the x range over the time range of the recent samples, not
                            // the net displacement. Example: 400 px over 0.5 s gives 800 px/s, so
                            // the glide is round(0.8 * 200) = 160 px; the factor is capped at 1.5,
                            // so no glide exceeds 300 px.
                            var px_per_sec = (int)Math.Round(x_spread / spread_sec);
                            int sec = 200;
                            glide_px = (int)Math.Round(Math.Min(1.5, px_per_sec / (1000.0)) * sec);
                        }
                    }
                }

                double from_left, dest;
                double ms_slide;
                from_left = gridLine.Margin.Left;
                dest = 0;
                // Direction comes from the sign of the whole drag since the press; a zero drag
                // glides left.
                if (x > 0)
                {
                    dest = from_left + glide_px;
                }
                else
                {
                    dest = from_left - glide_px;
                }
                // Destination is clamped to [0, wd_new - 2], one pixel further left than the drag
                // allows.
                dest = Math.Max(0, dest);
                dest = Math.Min(wd_new-2, dest);
                ms_slide = 2000;

                if (sb_curr_part == null)
                {
                    sb_curr_part = FindResource("sb_ani_part") as Storyboard;
                }
                // Re-times frame 0 and the margin animation to 2000 ms and points both at the
                // destination, so the bdcut width and the divider slide together from the current
                // left edge.
                var dak = (sb_curr_part.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame;
                dak.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds((int)ms_slide));
                dak.Value = dest;

                var ta1p = sb_curr_part.Children[1] as ThicknessAnimation;
                ta1p.Duration = new Duration(TimeSpan.FromMilliseconds((int)ms_slide));
                ta1p.From = new Thickness(from_left, 0, 0, 0);
                ta1p.To = new Thickness(dest, 0, 0, 0);
                sb_curr_part.Begin();
            }
        }
        /// <summary>
        /// Ends the drag without the glide that do_mouseup starts.
        /// </summary>
        private void Window_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!ani_enable)
            {
                return;
            }
            is_ell_pt_mouse_down = false;
        }


        private void gridroot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
