using System;

namespace PhotoApp
{
    public partial class UwpHistHelper
    {
        /// <summary>
        /// Stops and removes the video element of a history card's host and forgets the host, so
        /// a recycled or unloaded card holds no player.
        /// </summary>
        private static void ReleaseHostMedia(Windows.UI.Xaml.Controls.Grid host)
        {
            if (host == null) return;
            try
            {
                if (video_hosts.TryGetValue(host, out var media) && media != null)
                {
                    media.Stop();
                    media.Source = null;
                    media.MediaEnded -= Md_MediaEnded;
                    host.Children.Remove(media);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            video_hosts.Remove(host);
            host.Unloaded -= VideoHost_Unloaded;
        }
    }
}
