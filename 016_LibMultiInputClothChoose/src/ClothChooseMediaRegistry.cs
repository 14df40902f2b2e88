using System.Collections.Generic;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 媒体注册表：一页内所有选项的视频与 GIF。StartAll 开启播放，StopAll 停止并释放视频源；
    /// 开启期间切换面板后由 RefreshSourcesIfEnabled 重新分配：正在显示的面板加载源并播放，
    /// 其余的停止、释放源并折叠（折叠的 MediaElement 不会被重试播放唤醒）。
    /// </summary>
    internal sealed class ClothChooseMediaRegistry
    {
        private sealed class VideoEntry
        {
            public MediaElement Element;
            public string Path;
        }

        private sealed class GifEntry
        {
            public UC_RoundedGifView View;
            public string Path;
        }

        private readonly List<VideoEntry> videos = new List<VideoEntry>();
        private readonly List<GifEntry> gifs = new List<GifEntry>();
        private bool playbackEnabled;

        /// <summary>
        /// Creates the registry-owned element for a video tile. It has no source until playback
        /// is enabled, so tiles of a page that is not playing decode nothing.
        /// </summary>
        public MediaElement CreateVideoElement(string path)
        {
            var me = new MediaElement
            {
                AutoPlay = false,
                IsMuted = true,
                AreTransportControlsEnabled = false,
                IsHitTestVisible = false
            };
            ClothChooseMediaPresenter.AttachLoopingPlayback(me);
            videos.Add(new VideoEntry { Element = me, Path = path });
            if (playbackEnabled)
                StartVideo(videos[videos.Count - 1]);
            return me;
        }

        public void RegisterGif(UC_RoundedGifView gif, string path)
        {
            if (gif == null) return;
            gifs.Add(new GifEntry { View = gif, Path = path });
            if (playbackEnabled)
                ApplyGif(gifs[gifs.Count - 1]);
            else
                gif.Stop();
        }

        public void StartAll()
        {
            playbackEnabled = true;
            foreach (var v in videos)
                StartVideo(v);
            foreach (var g in gifs)
                ApplyGif(g);
        }

        public void StopAll()
        {
            playbackEnabled = false;
            foreach (var v in videos)
            {
                try
                {
                    v.Element.Stop();
                }
                catch
                {
                    // An element whose media failed to open cannot be stopped; its source is
                    // still dropped below.
                }
                v.Element.Source = null;
            }
            foreach (var g in gifs)
                g.View.Stop();
        }

        /// <summary>After a panel switch: only while playback is on, restore sources and play.</summary>
        public void RefreshSourcesIfEnabled()
        {
            if (!playbackEnabled) return;
            foreach (var v in videos)
                StartVideo(v);
            foreach (var g in gifs)
                ApplyGif(g);
        }

        public void Clear()
        {
            StopAll();
            videos.Clear();
            gifs.Clear();
        }

        private static void StartVideo(VideoEntry v)
        {
            if (!IsShown(v.Element))
            {
                try
                {
                    v.Element.Stop();
                }
                catch
                {
                    // Same as StopAll: the source is dropped either way.
                }
                v.Element.Source = null;
                v.Element.Visibility = Visibility.Collapsed;
                return;
            }
            v.Element.Visibility = Visibility.Visible;
            if (v.Element.Source == null && !string.IsNullOrWhiteSpace(v.Path))
                v.Element.Source = UC_RoundedVideoView.ToMediaUri(v.Path);
            ClothChooseMediaPresenter.RequestPlayVideo(v.Element);
        }

        private static void ApplyGif(GifEntry g)
        {
            if (IsShown(g.View))
                g.View.Play();
            else
                g.View.Stop();
        }

        /// <summary>
        /// False when an ancestor is collapsed, or when the element lies in a slide host panel
        /// that is not the host's current one (host → canvas → track → panel).
        /// </summary>
        private static bool IsShown(UIElement element)
        {
            DependencyObject current = element;
            DependencyObject below1 = null, below2 = null, below3 = null;
            while (current != null)
            {
                if (current != element && current is UIElement ui && ui.Visibility != Visibility.Visible)
                    return false;
                if (current is ClothChooseCat2SlideHost host && below3 != null
                    && !ReferenceEquals(host.GetPanel(host.CurrentIndex), below3))
                    return false;
                below3 = below2;
                below2 = below1;
                below1 = current;
                current = VisualTreeHelper.GetParent(current);
            }
            return true;
        }
    }
}
