/*
 * Holds one decoded source: its path, its duration in milliseconds, and its frames as file paths
 * or in-memory bitmaps, so that a time can be mapped to a frame index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Policy;

namespace Tool.VMerge
{
    public partial class FrameCache
    {
        public string FilePath { get; set; }
        public int DurationMillsec { get; set; }
        public List<string> Frames { get; set; } = new List<string>();
        public DateTime LastAccessTime { get; set; }

        public List<Bitmap> BitmapFrames { get; set; } = new List<Bitmap>();
    }
}
