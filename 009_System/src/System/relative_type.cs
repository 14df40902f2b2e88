/*
 * Positioning references with implicit values, from 0 for normal to 8 for centerV.
 */
namespace System
{
    /// <summary>
    /// 自左上角到右下角进行排序（第一行，第二行）
    /// </summary>
    public enum relative_type
    {
        normal,
        left,
        right,
        top,
        bottom,
        width,
        height,
        centerH,
        centerV ,
    }
}
