/*
 * Enumerates layer kinds as a serializable enum, most of them labelled in Chinese through the
 * Description attribute. Every value is explicit, so reordering members leaves stored numbers
 * unchanged, and the values fall into separate blocks: 0 to 21, 201 to 205, 800, and 900 onward.
 */
using System.ComponentModel;

namespace System
{
    [Serializable]
    public enum layertype
    {
        [Description("容器")] BG_Container = 0,
        [Description("纯色")] PureColor = 1,
        [Description("图像")] Img = 2,
        [Description("媒体文件")] Media = 3,

        [Description("透明视频")] MediaAlpha = 4,
        [Description("实时预览")] RealLive = 5,
        [Description("签名绘制面板")] DrawingName = 6,
        [Description("表情选择面板")] DrawingFace = 7,
        [Description("数字")] PrintCountValue = 8,
        [Description("列表")] List = 9,
        [Description("只读文本")] Text = 10,
        [Description("可编辑文本")] TextInput = 11,
        [Description("音频文件")] Audio = 12,
        [Description("模板列表")] ListTemplate = 13,
        [Description("可分页模板列表")] ListTemplatePage = 14,

        [Description("页面倒计时（进度条）")] PageCountDown=15,
        [Description("页面倒计时（数字）")] PageCountDownNum = 16,

        [Description("文件监控")] FileWatcherList = 17,

        [Description("加载状态")]  PageLoading = 18,
        [Description("均布列表")] ListUniform = 19,


        [Description("模板列表（相机人列表）")] ListTemplateCam = 20,
         [Description("照片模板")] PhoTemplate = 21,

         /// <summary>
         /// Img_SltAi (201) shares its Description text with Img (2), so the label alone does not
         /// tell the two members apart.
         /// </summary>
         [Description("图像")] Img_SltAi = 201,
         [Description("矢量图形")] Path = 202,

         [Description("页面倒计时（矢量图形）")] PageCountDownPath = 203,

         [Description("动图")] Gif = 204,
         [Description("下拉选项")] TextSelect = 205,

         [Description("扩展")] Ext = 800,
       

         [Description("导引图")] Img_Guide0 = 900,
         /// <summary>
         /// Img_Guide1 to Img_Guide3 carry no Description, unlike Img_Guide0 at 900.
         /// </summary>
         Img_Guide1 = 901,
         Img_Guide2 = 902,
         Img_Guide3 = 903,
        // Members below: names the PhotoApp and its tools use that had no member here; numbered after
        // the existing ones (numbers are stored).
        save_child_fe = 904,
        input_vectorlib_onlyinsert = 905,
        re_ele_input_no_imgbase = 906,
        counter_download_release = 907,
        /// <summary>
        /// At 908 this is the highest value, the last one in the 900 block.
        /// </summary>
        BUTTON = 908,
    }
}
