using System.Linq;

namespace GifToXamlAnimation
{
    public partial class GifMagicHelper_Cache_Uwp
    {
        /// <summary>
        /// Plays the animation again from its first frame.
        /// </summary>
        public void play_reset()
        {
            stop();
            if (surfaceBrush != null && frames.Any()) surfaceBrush.Surface = frames[0];
            play();
        }
    }
}
