/*
 * Declares the photo-editing view class with only an empty constructor.
 */
namespace PhotoApp.View
{
    /// <summary>
    /// 照片编辑界面
    /// </summary>
    public partial class H_Page_PhoEdit
    {
        /// <summary>
        /// Does no setup, so construction here has no side effects.
        /// </summary>
        public H_Page_PhoEdit() { }
    }
}
