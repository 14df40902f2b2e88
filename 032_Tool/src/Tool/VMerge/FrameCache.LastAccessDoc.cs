using System;
using System.Collections.Generic;
using System.Drawing;

namespace Tool.VMerge
{
    /// <summary>
    /// Cached frames for one source file; LastAccessTime records when the entry was last used.
    /// </summary>
    public partial class FrameCache
    {
    }
}
