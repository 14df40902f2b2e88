/*
 * Shows a page timeout indicator made of outer and inner images driven by storyboard Storyboard1.
 * The storyboard runs over count_down_during_millsec, and when it completes it fires the item's
 * events_after_pagetimeout. The constructor places the control, loads both images, applies the
 * inner margin and patches the storyboard's key frames. Count_Start restarts the animation, and
 * Count_Stop halts it.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace PhotoApp.UC
{
    /// <summary>
    /// UC_PageCountDown.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PageCountDown : Grid, ICountDown
    {

        uiitem_base curr_uiitem;

        public UC_PageCountDown(uiitem_base uiitem)
        {

            curr_uiitem = uiitem;

            InitializeComponent();


            Canvas.SetLeft(this, uiitem.left);
            Canvas.SetTop(this, uiitem.top);
            Width = uiitem.width;
            Height = uiitem.height;


            me_bg.Source = new BitmapImage(new Uri(FileNameHelper.absolutePath(curr_uiitem.count_down_file_outter), UriKind.RelativeOrAbsolute));
            me_content.Source = new BitmapImage(new Uri(FileNameHelper.absolutePath(curr_uiitem.count_down_file_inner),UriKind.RelativeOrAbsolute));


            // count_down_inner_margin is "left,top,right,bottom", e.g. "10,10,10,10"; any other
            // number of parts leaves the margin unchanged.
            string[] ss = uiitem.count_down_inner_margin.Split(',');

            if (ss.Length == 4)
            {
                me_content.Margin = new Thickness(ss[0].ValInt(), ss[1].ValInt(), ss[2].ValInt(), ss[3].ValInt());

            }


            // The resource's first two children must be DoubleAnimationUsingKeyFrames whose first
            // key frame is an EasingDoubleKeyFrame; otherwise the casts below yield null and
            // throw. A duration of 30000 makes both frames end at 30 seconds.
            sb = FindResource("Storyboard1") as Storyboard;


            ((sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame).KeyTime = TimeSpan.FromMilliseconds(curr_uiitem.count_down_during_millsec);
            ((sb.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame).KeyTime = TimeSpan.FromMilliseconds(curr_uiitem.count_down_during_millsec);


            // In reverse mode, both animations run to 0 and both gradient stops start at 1.
            if (curr_uiitem.count_down_reverse)
            {
                ((sb.Children[0] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame).Value = 0;
                ((sb.Children[1] as DoubleAnimationUsingKeyFrames).KeyFrames[0] as EasingDoubleKeyFrame).Value = 0;
                gs_1.Offset = 1;
                gs_2.Offset = 1;
            }

        }



        Storyboard sb;

        public void Count_Start()
        {

            // Unsubscribing first keeps repeated starts from stacking handlers, which would fire
            // the timeout events several times per completion.
            sb.Completed -= Sb_Completed;
            sb.Completed += Sb_Completed;

            // Stopping resets any running countdown, and Begin is then scheduled through
            // StaticTool.begin_do_ui instead of being called directly.
            sb.Stop();

            StaticTool.begin_do_ui(this, () =>
            {
                sb.Begin();
            }, 100);
        }

        private void Sb_Completed(object sender, EventArgs e)
        {
            if (curr_uiitem.events_after_pagetimeout != null)
            {
                UI_INST.do_events(curr_uiitem.events_after_pagetimeout);
            }
        }

        public void Count_Stop()
        {
            // Storyboard.Stop does not raise Completed, so stopping never runs the timeout events.
            sb.Stop();
        }
    }
}
