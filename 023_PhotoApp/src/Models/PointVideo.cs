/*
 * Two doubles, x and y; because this is a struct, assignment copies the pair.
 */
using System.Data.SQLite;






using System.Windows;

namespace PhotoApp.Models
{
    /// <summary>
    /// 视频框坐标记录
    /// </summary>
    public struct PointVideo
    {
        public double x { get; set; }

        public double y { get; set; }
    }
}
