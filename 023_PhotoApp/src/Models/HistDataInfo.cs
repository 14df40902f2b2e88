using System.Collections.Generic;

namespace PhotoApp.Models
{
    /// <summary>The history list last shown on the history screen, pinned groups first (ServerVersionHelper).</summary>
    public static class HistDataInfo
    {
        public static List<HstInfo> CurrList { get; set; } = new List<HstInfo>();
    }
}
