/*
 * Border loading indicator with only a "sb_rotate" storyboard and no counter, so StartCounter and
 * FinishCounter do nothing. The storyboard is looked up on the first StartAni or ResumeAni.
 * is_pause lets StartAni resume a paused rotation instead of restarting it, while StopAni clears
 * it so the next start begins from the top.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
namespace Tool.Ani
{
    /// <summary>
    /// UC_Loading6.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Loading6 : Border,PhotoApp.ILoading
    {
        public UC_Loading6()
        {
            InitializeComponent();
        }
        Storyboard sb_main;
        bool is_pause = false;
        public bool AnimationGo { get; set; }

       
        bool _CounterGo = false;

        public bool CounterGo { get => _CounterGo; set => _CounterGo = value; }


        //开始动画
        public void StartAni()
        {
            if (sb_main == null)
            {
                sb_main = FindResource("sb_rotate") as Storyboard;
            }

            // A paused rotation resumes where it stopped; otherwise Stop then Begin restarts it
            // from the beginning.
            if (is_pause)
            {
                sb_main.Resume();
                AnimationGo = true;
            }

            else
            {
                sb_main.Stop();
                sb_main.Begin();
                AnimationGo = true;
            }
        }
        public void StopAni()
        {
            // Before any start has looked up the storyboard, the flags are left as they are.
            if (sb_main == null)
            {
                return;
            }
            sb_main.Stop();
            is_pause = false;
            CounterGo = false;
            AnimationGo = false;
        }
        public void PauseAni()
        {

            if (sb_main == null)
            {
                return;
            }
            sb_main.Pause();
            is_pause = true;
            CounterGo = false;
            AnimationGo = false;
        }
        public void ResumeAni()
        {
            if (sb_main == null)
            {
                // Never started, so there is nothing to resume and it begins from the start.
                sb_main = FindResource("sb_rotate") as Storyboard;
                sb_main.Begin();
                AnimationGo = true;
            }
            else
            {
                sb_main.Resume();
                AnimationGo = true;
            }
        }
        public void StartCounter(object obj)
        {
            
        }

        public void FinishCounter()
        {
            
            
        }
    }
}
