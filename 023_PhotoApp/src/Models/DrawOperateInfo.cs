using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.Models
{
    /// <summary>
    /// 绘制结构图中属性操作信息
    /// </summary>
    public class DrawOperateInfo
    {
        /// <summary>
        /// 操作类型
        ///     x - 水平定位
        ///     y = 垂直定位
        ///     w - 宽
        ///     h - 高
        ///     opacity - 透明度
        ///     zindex - 当前层
        ///     newIndex - 最大层+1
        ///     new - 新增元素
        ///     del - 删除元素
        ///     group - 组合元素       
        ///     ungroup - 取消组合元素
        ///     imgChanged - 更换贴图
        ///     align_h - 水平对齐
        ///     align_v - 垂直对齐
        /// </summary>
        public string Operate { get; set; }

        /// <summary>
        /// 代号
        /// </summary>
        public string TargetCode { get; set; }

        /// <summary>
        /// 操作"更换贴图"时，赋值替换前文件名
        /// </summary>
        public string ImgPathChanged_ImgOld { get; set; } = null;

        /// <summary>
        /// 操作"更换贴图"时，赋值替换后文件名
        /// </summary>
        public string ImgPathChanged_ImgNew { get; set; } = null;

        /// <summary>
        /// 操作元素实例引用
        /// </summary>
        public object TargetItem
        {
            // Held as object, so callers cast it to the element type they expect.
            get; set;
        }

        /// <summary>
        /// 操作元素的逻辑父引用
        /// </summary>
        public string TargetParentCode
        {
            // The logical parent is kept as a code, not a reference, so it can be looked up again
            // later.
            get;
            set;
        }

        /// <summary>
        /// 被操作元素的父容器，如果被操作元素位于非容器内就赋值null
        /// </summary>
        public Panel FeParent
        {
            // Null when the element is not inside a Panel, so callers must check before removing
            // or reinserting.
            get;
            set;
        }

        /// <summary>
        /// 被操作元素
        /// </summary>
        public FrameworkElement FeCurr
        {
            // The live element the operation acts on, used alongside FeParent to undo or redo
            // placement.
            get;
            set;
        }
    }
}
