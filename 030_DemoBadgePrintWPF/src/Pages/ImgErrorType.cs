/*
 * Lists the outcomes of an image check, each value carrying a Description attribute with a display
 * text; Valid is 0, so a default-initialised value reads as valid.
 */
using Demo.BadgePrint.WPF.Tool;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using static System.PubMsgTypeUv;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// 图片校验错误类型
    /// </summary>
    public enum ImgErrorType
    {
        [System.ComponentModel.Description("图片有效")]
        Valid = 0,

        [System.ComponentModel.Description("图片路径为空")]
        EmptyPath = 1,

        [System.ComponentModel.Description("图片无法加载")]
        FileExistsNot = 2,

        [System.ComponentModel.Description("可能不是有效的图片")]
        FaildedToLoad = 3,
    }
}
