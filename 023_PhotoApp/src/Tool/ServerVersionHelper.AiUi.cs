using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Shows a downloaded AI result in the elements that display it (when_aigc_result_come).
    /// </summary>
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// The AI result file (unformatted, e.g. {cache-dir-name}\ai\AI_{mergename}_s1_0_2.jpg) that
        /// update_ai_32_ele shows next.
        /// </summary>
        private static string ai_323_back_file = "";

        /// <summary>
        /// True for an image element that shows an AI result of this style: its file is one of the
        /// style's result files ({cache-dir-name}\ai\AI_{mergename}_{style}_{layout}_{element}.jpg).
        /// </summary>
        private static bool set_use_ai_323_back(string aiStyle, uiitem_base item)
        {
            return item != null && item.layer_type == layertype.Img
                && StaticTool.ValStr(item.file_path).Contains(@"{cache-dir-name}\ai\AI_{mergename}_" + aiStyle + "_");
        }

        /// <summary>
        /// Records the result file that has just arrived.
        /// </summary>
        private static void update_ai_323_back(string p_string_1 = null, string p_string_2 = null)
        {
            ai_323_back_file = StaticTool.ValStr(p_string_2 ?? p_string_1);
        }

        /// <summary>
        /// Reloads the image of each element whose file is the result recorded by
        /// update_ai_323_back; the other elements of the style wait for their own result.
        /// </summary>
        private static async void update_ai_32_ele(List<uiitem_base> items)
        {
            foreach (var item in items.Where(a => StaticTool.ValStr(a.file_path) == ai_323_back_file))
            {
                try
                {
                    if (GlobalInfo.IsUwp)
                    {
                        await UI_INST_Uwp.SetPropertyValue_With_ImgSource_Cache(item, p_item_file_path, item.file_path);
                    }
                    else
                    {
                        var fe = UI_INST.uielement_uiitem.FirstOrDefault(a => ReferenceEquals(a.Value, item)).Key;
                        var img = fe as System.Windows.Controls.Image ?? StaticTool.GetContent_Image(fe as IViewContainer);
                        if (img != null) UI_INST.GetBgImg(item, img);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        /// <summary>
        /// 生成界面可用的图像数据源：模板位 lstIdx+1 的左侧菜单与右侧内容（各屏）按新结果刷新。
        /// 旧任务的结果只记录状态，不刷新当前界面。
        /// </summary>
        internal static async Task UpdateUiSource(GlobalInfoInst glbinfo, int lstIdx)
        {
            try
            {
                if (glbinfo.curr_aigc_taskuid != GlobalInfo.Instance.curr_aigc_taskuid) return;
                int n = lstIdx + 1;
                var codes = GlobalInfo.ScreenNamePreArr.SelectMany(s => new[] { s + "tmplt-32-ai-1-" + n, s + "content-tmplt-32-ai-1-" + n }).ToArray();
                await refresh_view(codes);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
