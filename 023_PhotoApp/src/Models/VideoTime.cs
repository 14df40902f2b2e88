/*
 * Playback timing: an offset and a duration plus an integer playback rate.
 */
using PhotoApp.Models;

namespace PhotoApp.Models
{
    public struct VideoTime
    {
        public double offset { get; set; }
        public long duration { get; set; }
        public int playbackRate { get; set; }
    }
}
