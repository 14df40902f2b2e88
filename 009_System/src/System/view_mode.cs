/*
 * Two modes with Chinese Description labels; ui, at 0, is the default.
 */
using System.ComponentModel;

namespace System
{
    /// <summary>
    /// 编辑模式、运行模式
    /// </summary>
    public enum view_mode
    {

        [Description("UI互动模式")]
        ui=0,

        [Description("打印出图模式，将处于不可编辑模式")]
        print = 1,
    }
}
