using System.Collections.Generic;

namespace GifToXamlAnimation
{
    /// <summary>
    /// A GIF's decoded frames as GifMagicHelper_Cache_Uwp keeps them in its cache: the frames' bytes
    /// one after another in cache_file (.b), this info as Base64 JSON in cache_file_info (.if).
    /// </summary>
    public class GifInfo
    {
        public string GifFilePath { get; set; }
        public string cache_file { get; set; }
        public string cache_file_info { get; set; }
        public List<GifFrameInfo> FrameList { get; set; } = new List<GifFrameInfo>();
    }

    /// <summary>One frame of a GifInfo: where its bytes lie in the .b file and how long it shows (ms).</summary>
    public class GifFrameInfo
    {
        public int ByteIdxStart { get; set; }
        public int ByteLen { get; set; }
        public double AnimationDelay { get; set; }
    }
}
