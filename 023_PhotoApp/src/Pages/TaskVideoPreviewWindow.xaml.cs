/*
 * A window that plays one task video in a loop and shows a progress bar and time text. Rendering
 * is forced to software mode. The media source is set only after the first ContentRendered, and it
 * is paused first; MediaOpened then rewinds it and starts play. Every async continuation records
 * playbackVersion before it awaits and checks it afterwards. A failure or close increments that
 * counter, so pending restarts quit instead of touching a stopped player. Closing the window
 * detaches all handlers and releases the media.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

namespace PhotoApp.Pages
{
    public partial class TaskVideoPreviewWindow:Window
    {
        private readonly string videoPath;
        private readonly DispatcherTimer timer;
        private bool closed;
        /// <summary>
        /// Token for the current playback run: ShowFailure and ReleasePlayback increment it, so an
        /// awaited step that sees a different value stops.
        /// </summary>
        private int playbackVersion;
        /// <summary>
        /// Lets MediaOpened start playback only once; later MediaOpened events are ignored.
        /// </summary>
        private bool opening=true;
        public TaskVideoPreviewWindow(string path,string taskName)
        {
            InitializeComponent();
            videoPath=Path.GetFullPath(path);
            TitleText.Text=taskName;
            // Ticks every 250 ms on this window's dispatcher at Background priority, to refresh
            // the progress.
            timer=new DispatcherTimer(DispatcherPriority.Background,Dispatcher)
            {
                Interval=TimeSpan.FromMilliseconds(250)
            };
            timer.Tick+=UpdateProgress;
            Player.MediaOpened+=MediaOpened;
            Player.MediaEnded+=MediaEnded;
            Player.MediaFailed+=MediaFailed;
            // Software-only rendering is set on the window's HwndSource once the handle exists,
            // which is the earliest point a CompositionTarget is available.
            SourceInitialized+=delegate
            {
                var source=HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if(source!=null&&source.CompositionTarget!=null)
                    source.CompositionTarget.RenderMode=RenderMode.SoftwareOnly;
            };
            ContentRendered+=StartPlayback;
            Closed+=ReleasePlayback;
            PreviewKeyDown+=delegate(object sender,KeyEventArgs e)
            {
                if(e.Key==Key.Escape)Close();
            };
        }
        private void StartPlayback(object sender,EventArgs e)
        {
            // The handler removes itself, so the source is set only on the first ContentRendered.
            ContentRendered-=StartPlayback;
            if(closed)return;
            try
            {
                // A missing file raises FileNotFoundException, which is routed to ShowFailure like
                // any other error.
                if(!File.Exists(videoPath))throw new FileNotFoundException("未找到视频文件。",videoPath);
                Player.Source=new Uri(videoPath,UriKind.Absolute);
                Player.Pause();
                Loger.info("任务视频预览准备：软件呈现，暂停预加载："+videoPath);
            }
            catch(Exception ex)
            {
                ShowFailure(ex);
            }
        }
        private async void MediaOpened(object sender,RoutedEventArgs e)
        {
            if(closed||!opening)return;
            opening=false;
            int version=playbackVersion;
            try
            {
                // Yields until the dispatcher reaches ContextIdle, so play starts after pending
                // layout and render work. The version and closed checks after it cover a close or
                // failure during that wait.
                await Dispatcher.InvokeAsync(delegate
                {
                },DispatcherPriority.ContextIdle);
                if(closed||version!=playbackVersion)return;
                Player.Position=TimeSpan.Zero;
                Player.Play();
                timer.Start();
                UpdateProgress(null,EventArgs.Empty);
                Loger.info("任务视频预览开始首轮："+videoPath);
            }
            catch(Exception ex)
            {
                ShowFailure(ex);
            }
        }
        private void UpdateProgress(object sender,EventArgs e)
        {
            if(closed||!Player.NaturalDuration.HasTimeSpan)return;
            var total=Player.NaturalDuration.TimeSpan.TotalSeconds;
            // Progress is the position as a fraction of the duration, clamped to 0..1. For
            // example, 30 s into a 120 s video gives 0.25. A zero duration gives 0.
            Progress.Value=total>0d?Math.Max(0d,Math.Min(1d,Player.Position.TotalSeconds/total)):0d;
            StatusText.Text=Player.Position.ToString(@"hh\:mm\:ss")+" / "+Player.NaturalDuration.TimeSpan.ToString(@"hh\:mm\:ss");
        }
        private async void MediaEnded(object sender,RoutedEventArgs e)
        {
            timer.Stop();
            Progress.Value=1d;
            int version=playbackVersion;
            // Waits 500 ms before rewinding and replaying, which gives a short pause between
            // loops. The version check then drops the restart if the window closed or failed in
            // the meantime.
            await Task.Delay(500);
            if(closed||version!=playbackVersion)return;
            try
            {
                Player.Position=TimeSpan.Zero;
                Player.Play();
                timer.Start();
            }
            catch(Exception ex)
            {
                ShowFailure(ex);
            }
        }
        private void MediaFailed(object sender,ExceptionRoutedEventArgs e)
        {
            ShowFailure(e.ErrorException);
        }
        private void ShowFailure(Exception error)
        {
            if(closed)return;
            // Increments the version to cancel any pending awaited restart, and clears opening so
            // a late MediaOpened does not start play again.
            playbackVersion++;
            opening=false;
            timer.Stop();
            Player.Close();
            StatusText.Text="视频预览失败："+error.Message;
            Loger.error(new Exception("任务视频预览失败："+videoPath,error));
        }
        private void ReleasePlayback(object sender,EventArgs e)
        {
            // Marks the window closed before releasing anything, so any handler still queued
            // returns early.
            closed=true;
            playbackVersion++;
            timer.Stop();
            timer.Tick-=UpdateProgress;
            Player.MediaOpened-=MediaOpened;
            Player.MediaEnded-=MediaEnded;
            Player.MediaFailed-=MediaFailed;
            Player.Close();
            Player.Source=null;
        }
        private void Close_Click(object sender,RoutedEventArgs e)
        {
            Close();
        }
    }
}
