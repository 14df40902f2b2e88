using System.ComponentModel;

namespace PhotoApp
{
    /// <summary>
    /// 录制类型
    /// </summary>
    public enum RecordingType
    {
        /// <summary>
        /// 不录制 
        /// </summary>
        [Description("不录制")]
        None = 0,


        /// <summary>
        /// 非AR签的预览录制
        /// </summary>
        [Description("非AR签的 预览录制")]
        ARPreview = 1,
         

        /// <summary>
        /// AR签原生录制
        /// </summary>
        [Description("AR签 原生录制")]
        ARSignInit = 2,


        /// <summary>
        /// AR签的预览录制
        /// </summary>
        [Description("AR签的 预览录制")]
        ARSignPreview = 3,
    }


}
