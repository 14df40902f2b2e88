/*
 * Grid arithmetic for placing items absolutely on a Canvas, with one margin before the first row
 * or column, between each pair and after the last. A cell is sized with ResolveItemSize, placed at
 * ItemLeft and ItemTop, and the canvas height comes from CanvasExtent.
 */
using Windows.Foundation;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace Lib.MultiInput.ClothChoose
{
    /// <summary>三级多选列表：Canvas 绝对定位网格布局（支持行/列间留白）。</summary>
    internal static class ClothChooseListLayoutHelper
    {
        /// <summary>由「可用长宽 + 每行/每列个数」计算单格行长宽（含首尾留白）。</summary>
        public static double ComputeItemSpan(double viewport, int countPerAxis, double margin)
        {
            if (countPerAxis <= 0 || viewport <= 0)
                return viewport;
            // Example: viewport 300, 3 per axis, margin 15 gives (300 - 60) / 3 = 80. A zero or
            // negative count or viewport returns the viewport unchanged.
            return (viewport - (countPerAxis + 1) * margin) / countPerAxis;
        }

        public static double RowStride(double itemHeight, double margin) => margin + itemHeight;

        /// <summary>Canvas 总高（末行底边 = extent - bottomMargin）。</summary>
        public static double CanvasExtent(int rowCount, double itemHeight, double margin)
        {
            if (rowCount <= 0) return 0;
            // Example: 2 rows of 80 with margin 15 give 45 + 160 = 205; row 1 spans 110 to 190,
            // leaving one margin below.
            return (rowCount + 1) * margin + rowCount * itemHeight;
        }

        /// <summary>行顶：Top = (row+1)*margin + row*itemHeight。</summary>
        public static double ItemTop(int row, double itemHeight, double margin)
            => (row + 1) * margin + row * itemHeight;

        public static double ItemLeft(int col, double itemWidth, double margin)
            => (col + 1) * margin + col * itemWidth;

        /// <summary>解析单格长宽：forceSquare 时按列数定列宽、行高=列宽。</summary>
        public static void ResolveItemSize(
            double viewportWidth,
            double viewportHeight,
            int rowCount,
            int colCount,
            double margin,
            bool forceSquare,
            out double itemWidth,
            out double itemHeight)
        {
            itemWidth = ComputeItemSpan(viewportWidth, colCount, margin);
            double spanH = ComputeItemSpan(viewportHeight, rowCount, margin);
            if (!forceSquare)
            {
                itemHeight = spanH;
                return;
            }

            // Square cells take the column width, and the row-based height is not used.
            itemHeight = itemWidth;
        }
    }
}
