/*
 * Defines a raster brush. A session starts with BeginSession and a context, then down, move and up
 * pointer calls build a stroke. Between moves, the current layer or surface can be read or copied.
 */
using System.Drawing;

namespace Lib.MultiInput.ClothChoose.DrawBrushes
{
    /// <summary>光栅绘制笔（在 GDI 会话层合成）</summary>
    internal interface IClothRasterBrush
    {
        int LineType { get; }

        void BeginSession(ClothRasterBrushContext context);

        void PrepareForNextStroke();

        void OnPointerDown(float x, float y);
        void OnPointerMove(float x, float y);
        Bitmap OnPointerUp();

        /// <summary>当前笔迹图层（模拟页面绘制预览用）</summary>
        Bitmap GetLivePreviewBitmap();

        /// <summary>当前会话绘制表面（供笔迹着色/合成读取）</summary>
        Bitmap GetLiveSessionSurface();

        void CopyLivePreviewTo(Bitmap target);
        void Dispose();
    }
}
