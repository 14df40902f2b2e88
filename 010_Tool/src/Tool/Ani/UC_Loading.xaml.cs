/*
 * Viewbox loading indicator driven by the "Storyboard1" resource, which it looks up lazily on the
 * first StartAni or ResumeAni. The AnimationGo and CounterGo flags record whether it is running.
 * The interface's counter methods do nothing here, so CounterGo changes only through its setter
 * and the stop and pause calls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Tool.Ani
{
    /// <summary>
    /// UC_Loading2.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Loading : Viewbox, PhotoApp.ILoading
    {
        uiitem_base curr_uiitem;
        bool loaded = false;
        public bool AnimationGo { get; set; }

        Storyboard sb_curr;

        public UC_Loading(uiitem_base curr_uiitem)
        {
            this.curr_uiitem = curr_uiitem;
            this.InitializeComponent();

            // The size comes from the item's width and height, both multiplied by scale_x.
            this.Width = curr_uiitem.width * curr_uiitem.scale_x;
            this.Height = curr_uiitem.height * curr_uiitem.scale_x;
            this.Loaded += UC_Loading_Loaded;
        }
        public UC_Loading()
        {
            InitializeComponent();
            this.Loaded += UC_Loading_Loaded;
        }

        private void UC_Loading_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void StopAni()
        {
            if (sb_curr != null)
            {
                sb_curr.Stop();
            }
            CounterGo = false;
            AnimationGo = false;
        }
        public void PauseAni()
        {
          
            if (sb_curr != null)
            {
                sb_curr.Pause();
            }
            CounterGo = false;
            AnimationGo = false;
        }
        public void ResumeAni()
        {
            if (sb_curr == null)
            {
                // With no storyboard yet there is nothing paused to resume, so it is looked up and
                // started from the beginning; FindResource throws if the key is missing.
                sb_curr = FindResource("Storyboard1") as Storyboard;
                sb_curr.Begin();
                AnimationGo = true;
            }
            else
            {
                sb_curr.Resume();
                AnimationGo = true;
            }
        }
        public void StartAni()
        {
            if (sb_curr == null)
            {
                sb_curr = FindResource("Storyboard1") as Storyboard;

            }
            // Begin restarts the storyboard from its start even when it was paused.
            sb_curr.Begin();
            AnimationGo = true;
        }

        public void StartCounter(object obj)
        {
            
        }
        public void FinishCounter()
        {
            
        }
        bool _CounterGo = false;

        public bool CounterGo { get => _CounterGo; set => _CounterGo = value; }
    }
}
