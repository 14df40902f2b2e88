/*
 * Two property bags with no logic: ClothPaintSubmitInfo groups a category id, a local path and a
 * URL for an image, and a brush size, color and style; the notice type holds one message string.
 */
namespace Lib.MultiInput.ClothChoose
{
    /// <summary>
    /// 试换穿上的图片信息：用于「提交」点击时返回给调用方。
    /// </summary>
    public sealed class ClothPaintSubmitInfo
    {
        public string CategoryId { get; set; }
        public string LocalImagePath { get; set; }
        public string ImageUrl { get; set; }
        public int BrushSize { get; set; }
        public string BrushColor { get; set; }
        public string BrushStyle { get; set; }
    }

    /// <summary>校验提示信息。</summary>
    internal sealed class ClothChooseValidationNoticeInfo
    {
        public string Message { get; set; }
    }
}
