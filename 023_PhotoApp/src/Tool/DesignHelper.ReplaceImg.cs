using System;
using System.Collections.Generic;
using System.Linq;
using static System.StaticTool;
using Point = Windows.Foundation.Point;

namespace PhotoApp.Tool
{
    public partial class DesignHelper
    {
        /// <summary>
        /// 设计模式：替换这个位置的图片。所选元素（或其中第一个图片元素）的图片换成用户选的文件
        /// （复制到 solu_assets\design），记入设计修改（UISetFast.replaceimg_to_design）并刷新显示。
        /// </summary>
        internal static void AddToDesign_ReplaceImg(uiitem_base s, Point offsetPt)
        {
            try
            {
                List<uiitem_base> lst_img_items = new List<uiitem_base>();
                if (s.layer_type == layertype.Img)
                    lst_img_items.Add(s);
                lst_img_items.AddRange(StaticTool.SearchObjectsWithAttribute<uiitem_base>(s).Where(a => a.layer_type == layertype.Img));
                var img_item = lst_img_items.Distinct().FirstOrDefault();
                if (img_item == null)
                {
                    MessageBoxExt.Show("这个位置没有可替换的图片！");
                    return;
                }
                begin_do_ui_directly_into_uwpqueue(() =>
                {
                    Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                    if (openFileDlg.ShowDialog() != true) return;
                    string file = get_local_relative_imgfile_for_design(openFileDlg.FileName);
                    img_item.file_path = file;
                    UISetFast.replaceimg_to_design(img_item.uicode, file);
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                    {
                        UI_INST_Uwp.Refresh_View_Uwp(img_item);
                    }, 0);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
