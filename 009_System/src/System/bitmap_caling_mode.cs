using PhotoApp;

namespace System
{
    /// <summary>
    /// 定义图像等比例计算模式的枚举
    /// </summary>
    public enum bitmap_caling_mode
    {
        /// <summary>
        /// 使用默认设置插值模式。
        /// </summary>
        Unspecified = 0,
        /// <summary>
        /// 相当于 Linear 的插值模式。
        /// 性能较低
        /// </summary>
        LowQuality = 1,
        /// <summary>
        /// 相当于 Fant 的插值模式。
        /// </summary>
        HighQuality = 2,
        /// <summary>
        /// 等于 HighQuality 。
        /// </summary>
        Fant = 2,
        /// <summary>
        /// 线性插值模式。
        /// </summary>
        Linear = 1,
        /// <summary>
        /// 最近的邻居插值模式。
        /// </summary>
        NearestNeighbor = 3
    }
}
