using System;
using System.Collections.Generic;
using System.Drawing;

namespace Tool.VMerge
{
    /// <summary>
    /// Cached frames for one source file; LastAccessTime records when the entry was last used.
    /// </summary>
    public class FrameCache
    {
        public string FilePath { get; set; }
        public List<string> Frames { get; set; }
        public int DurationMillsec { get; set; }
        public DateTime LastAccessTime { get; set; }
        public List<Bitmap> BitmapFrames { get; set; }
    }
}
