/*
 * Plain settings for the demo draw item: line type, color, thickness with its slider range, and a
 * shape pen entry, all read and written as properties for binding. Clone returns a separate
 * object, so later edits to the original's properties do not change a copy kept as a comparison
 * baseline.
 */
using Windows.UI;

namespace Lib.MultiInput.ClothChoose.PenEffectDemo
{
    /// <summary>
    /// Demo 绘制项配置（纯数据，便于与设置台 XAML 绑定；不含 GDI+）。
    /// </summary>
    public sealed class ClothDrawPenDemoSettings
    {
        public int LineType { get; set; }
        public Color Color { get; set; }
        public double Thickness { get; set; }
        /// <summary>slider 物理最小值，如 10；与 UWP 纹理/矢量笔制一致。</summary>
        public int ThicknessMin { get; set; } = 10;
        /// <summary>物理最大值，如 80。</summary>
        public int ThicknessMax { get; set; } = 80;
        public ClothPenTypeImageEntry ShapePen { get; set; }

        /// <summary>
        /// 供 Demo 静默重绘与回溯比较读副本，避免外部滑块/复选改动共享引用导致写错比较基线。
        /// </summary>
        public ClothDrawPenDemoSettings Clone()
        {
            // The range properties are copied along with the current values, so the copy keeps the
            // same slider bounds.
            return new ClothDrawPenDemoSettings
            {
                LineType = LineType,
                Color = Color,
                Thickness = Thickness,
                ThicknessMin = ThicknessMin,
                ThicknessMax = ThicknessMax,
                ShapePen = ShapePen
            };
        }
    }
}
