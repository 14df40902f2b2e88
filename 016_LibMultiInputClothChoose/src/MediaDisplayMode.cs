/*
 * Public enum listing three ways to fit media into an area, numbered zero to two.
 */
namespace Lib.MultiInput.ClothChoose
{
    public enum MediaDisplayMode
    {
        /// <summary>按素材原比例完整显示（可能留边）</summary>
        FitNatural,

        /// <summary>等比放大铺满显示区域，可能裁切（用于鼠标指针等固定区域）</summary>
        FillClip,

        /// <summary>等比缩放到容器内完整显示（Contain），四周留出外框</summary>
        ContainerFit
    }
}
