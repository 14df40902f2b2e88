/*
 * Edits a design layout made of uiitem_base nodes while the app runs. Most entry points find the
 * clicked item's parent by searching child lists for its id, change the tree (insert, remove or
 * copy fields), report the change through UISetFast, and then rebuild or refresh the view on the
 * viewboxRoot dispatcher. Two trees are involved: the live items, held in
 * MainWindow.solu_code_item_dict or in UI_INST_Uwp's lists, and AllItemsInitDict, which sets which
 * items may be changed and receives the applied edits. AddToDesign_Modify gathers the clicked item
 * and its visible neighbours and opens WinDesignItem. ApplyDesign_Modify copies edited fields into
 * AllItemsInitDict, and ApplyDesign_Delete removes an item from both trees. Each method catches
 * and logs exceptions raised on its own thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using PhotoApp;
using static System.StaticTool;
using Windows.Foundation;
using WinGrid = Windows.UI.Xaml.Controls.Grid;
using WinUI = Windows.UI.Xaml.UIElement;
using PhotoApp.Pages;
using static System.PepeLang;
using Microsoft.Win32;
using Windows.Globalization.DateTimeFormatting;
using Windows.Networking.NetworkOperators;
using WinMedia = Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media;
using Windows.Media.Core;
using Windows.Media.Protection.PlayReady;
using Image = System.Windows.Controls.Image;
using Point = Windows.Foundation.Point;

namespace PhotoApp.Tool
{
    public partial class DesignHelper
    {
        public static uiitem_base SoluItem { get; set; }
        /// <summary>
        /// Items that may be edited, looked up by id or by child id. When it is null,
        /// AddToDesign_Modify skips its filter, while ApplyDesign_Delete and ApplyDesign_Modify end
        /// in a NullReferenceException that is caught and logged.
        /// </summary>
        public static Dictionary<string, uiitem_base> AllItemsInitDict { get; set; }

        internal static void AddToDesign_AddNewImg(uiitem_base s, Point offsetPt)
        {
            try
            {
                string imgfile = "";
                begin_do_ui_directly_into_uwpqueue(() =>
                {
                    Microsoft.Win32.OpenFileDialog openFileDlg = new Microsoft.Win32.OpenFileDialog();
                    Nullable<bool> result = openFileDlg.ShowDialog();

                    // Cancelling or closing the dialog leaves both the tree and the disk
                    // unchanged.
                    if (result != true) return;

                    // 获得文件路径
                    imgfile = openFileDlg.FileName;

                    // The extension is taken from the last dot, so "C:\pics\a.b.jpg" gives ".jpg".
                    // The copy gets a fresh GUID name with that extension.
                    int idx = imgfile.LastIndexOf(".");
                    string ext_str = imgfile.Substring(idx);

                    // The copy is placed under BaseDirectory\solu_assets\design. The Replace that
                    // follows strips BaseDirectory, so file_path stores a relative path such as
                    // "solu_assets\design\<guid>.jpg".
                    string dstFile = AppDomain.CurrentDomain.BaseDirectory + $"solu_assets\\design\\" + Guid.NewGuid().ToString() + ext_str;
                    FileNameHelper.CheckDir(dstFile);
                    File.Copy(imgfile, dstFile);
                    dstFile = dstFile.Replace(AppDomain.CurrentDomain.BaseDirectory, string.Empty);



                    List<uiitem_base> lst_item_all = UI_INST_Uwp.uielement_uiitem_uicode_item.SelectMany(a => a.Value).ToList();

                    // The parent is the first item whose ele_childs contains an entry with s.id.
                    // If none matches, pitem is null, the next line throws, and the exception
                    // propagates out of the lambda.
                    uiitem_base pitem = lst_item_all.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == s.id));
                    List<uiitem_base> lstele = pitem.ele_childs;
                    List<string> ids = lstele.Select(a => a.id).ToList();
                    int idxitem = ids.IndexOf(s.id);

                    // The new image goes directly after s among its siblings: if s is at index 2,
                    // the new item is inserted at index 3.
                    int newidx = idxitem + 1;
                    // Fresh GUIDs for id and uicode keep the new item distinct from existing ones.
                    // It starts at 200 x 150, positioned at s's left/top plus offsetPt rounded by
                    // StaticTool.RoundInt, and ext_10 marks it as added in design.
                    uiitem_base item = new uiitem_base()
                    {
                        id = Guid.NewGuid().ToString(),
                        uicode = Guid.NewGuid().ToString(),
                        left = s.left + StaticTool.RoundInt(offsetPt.X),
                        top = s.top + StaticTool.RoundInt(offsetPt.Y),
                        width = 200,
                        height = 150,
                        layer_type = layertype.Img,
                        stretch = System.Stretch.UniformToFill,
                        file_path = dstFile,

                        ext_10 = "is_design_addnew",
                        can_move = true,
                        can_rotate = true,
                        can_scale = true,
                    };
                    // The steps run in this order: the child list is changed first, then UISetFast
                    // gets the parent uicode and insert index, then the parent's element cache is
                    // prepared, and only then is its view rebuilt on the viewboxRoot dispatcher.
                    lstele.Insert(newidx, item);
                    pitem.ele_childs = lstele;
                    UISetFast.add_new_to_design(pitem.uicode, newidx, item);
                    MainWindow.ready_cache_for_eles(pitem);
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                    {
                        UI_INST_Uwp.Get_View(pitem);
                    }, 0);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void AddToDesign_DelNewImg(uiitem_base s, Point offsetPt)
        {
            try
            {
                List<uiitem_base> lst_item_all = UI_INST_Uwp.uielement_uiitem_uicode_item.SelectMany(a => a.Value).ToList();

                // Uses the same parent lookup as AddToDesign_AddNewImg, across all UI_INST_Uwp
                // item lists.
                uiitem_base pitem = lst_item_all.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == s.id));
                List<uiitem_base> lstele = pitem.ele_childs;
                List<string> ids = lstele.Select(a => a.id).ToList();
                int idxitem = ids.IndexOf(s.id);


                // If s is not among the children, IndexOf returns -1 and RemoveAt throws; a null
                // parent throws one step earlier. In both cases the exception is logged and
                // nothing is removed.
                pitem.ele_childs.RemoveAt(idxitem);
                // The removal is reported by s.uicode, and the parent view is then refreshed
                // rather than rebuilt.
                UISetFast.del_new_to_design(s.uicode);
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                {
                    UI_INST_Uwp.Refresh_View_Uwp(pitem);
                }, 0);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void AddToDesign_ReplaceText(uiitem_base s, Point offsetPt)
        {
            try
            {
                // Candidates are s itself when it is a text layer, plus every text-layer item that
                // SearchObjectsWithAttribute returns for s. Distinct then drops entries that are
                // equal under uiitem_base equality.
                List<uiitem_base> lst_text_items = new List<uiitem_base>();
                if (s.layer_type == layertype.Text)
                    lst_text_items.Add(s);

                List<uiitem_base> lst_child = StaticTool.SearchObjectsWithAttribute<uiitem_base>(s).Where(a => a.layer_type == layertype.Text).ToList();
                if (lst_child.Any())
                    lst_text_items.AddRange(lst_child);

                lst_text_items = lst_text_items.Distinct().ToList();
                if (lst_text_items.Any())
                {
                    begin_do_ui_directly_into_uwpqueue(() =>
                    {

                        WinSltTextItem win = new WinSltTextItem(lst_text_items);
                        // Only a confirmed dialog applies a change. The chosen item's uicode and
                        // current text are sent to UISetFast before its view is refreshed.
                        if (win.ShowDialog().GetValueOrDefault())
                        {
                            var text_item = win.SltItem;
                            UISetFast.replacetext_to_design(text_item.uicode, text_item.text);
                            StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                            {
                                UI_INST_Uwp.Refresh_View_Uwp(text_item);
                            }, 0);
                        }
                    });
                }
                else
                {
                    // Reached when neither s nor any searched child is a text layer.
                    MessageBoxExt.Show("这个位置没有可替换的图片！");
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void ApplyDesign_Delete(uiitem_base s)
        {
            try
            {
                // The live parent comes from MainWindow.solu_code_item_dict and the editable
                // parent from AllItemsInitDict. Both must be found unless s is the is_design_empty
                // placeholder.
                List<uiitem_base> lst_item_all = MainWindow.solu_code_item_dict.Values.ToList();

                uiitem_base pitem = lst_item_all.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == s.id));

                var item_src = AllItemsInitDict.Values.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == s.id));

                if (StaticTool.ValStr(s.ext_1) != "is_design_empty")
                {
                    if (pitem == null || item_src == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            TopMostMessageBox.Show(PepeLang.trans("该元素不可更改--！"), WinDesignItem.instance);
                        });
                        return;
                    }
                }
                var tmp_childs = pitem.ele_childs;
                // List.Remove matches on equality with the object s, not on id, and is applied to
                // both the live parent's children and the editable parent's children.
                tmp_childs.Remove(s);
                pitem.ele_childs = tmp_childs;

                var tmp_childs2 = item_src.ele_childs;
                tmp_childs2.Remove(s);
                item_src.ele_childs = tmp_childs2;


                // After the parent view is rebuilt, the designer is reopened on a background task
                // with an is_design_empty placeholder, so AddToDesign_Modify skips its parent
                // lookup.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                {
                    UI_INST_Uwp.Get_View(pitem);
                    Task.Run(() =>
                    {
                        AddToDesign_Modify(new uiitem_base()
                        {
                            ext_1 = "is_design_empty"
                        }, 0);
                    });
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// 获取设计时使用的相对路径（写入JSON）：
        /// 1. 空值返回空
        /// 2. 相对路径直接返回
        /// 3. 绝对路径且在项目内，返回相对路径
        /// 4. 绝对路径且在项目外：复制到 solu_assets/design 并返回相对路径
        /// </summary>
        /// <param name="srcFile">原始文件路径（绝对/相对）</param>
        /// <returns>规范化后的相对路径（动态随程序运行目录）</returns>
        private static string get_local_relative_imgfile_for_design(string srcFile)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(srcFile)) return string.Empty;

                // 获取当前程序运行目录
                string projectRoot = AppDomain.CurrentDomain.BaseDirectory;
                string filePath = srcFile.Trim();

                // 1. 处理相对路径（直接返回）
                if (!Path.IsPathRooted(filePath))
                {
                    // Example: "\img\a.png" becomes "img\a.png".
                    return filePath.TrimStart('\\', '/');
                }

                // 2. 处理绝对路径（判断是否在项目内）
                if (filePath.StartsWith(projectRoot, StringComparison.OrdinalIgnoreCase))
                {
                    // Example with BaseDirectory "D:\app\": "D:\app\solu_assets\x.png" gives
                    // "solu_assets\x.png".
                    return filePath.Replace(projectRoot, string.Empty).TrimStart('\\', '/');
                }

                // 3. 绝对路径且在项目外：复制到 solu_assets/design
                if (File.Exists(filePath))
                {
                    string ext = Path.GetExtension(filePath);

                    string destDir = Path.Combine(projectRoot, "solu_assets", "design");
                    string destFile = Path.Combine(destDir, Guid.NewGuid().ToString() + ext);

                    // 创建目标目录（确保存在）
                    FileNameHelper.CheckDir(destFile);

                    // Overwrite is allowed, and the result is relative, such as
                    // "solu_assets\design\<guid>.png". A rooted path outside BaseDirectory whose
                    // file does not exist skips this branch and is returned trimmed but still
                    // absolute.
                    File.Copy(filePath, destFile, true);

                    return destFile.Replace(projectRoot, string.Empty).TrimStart('\\', '/');
                }



                // 5. 兜底返回
                return filePath;
            }
            catch (Exception ex)
            {
                // On any failure the original, untrimmed srcFile is returned.
                Loger.error(ex);
                return srcFile;
            }
        }

        internal static void AddToDesign_Modify(uiitem_base s, int slt_item_idx_default = 0)
        {
            try
            {
                // The order of this list decides what slt_item_idx_default selects: s first, then
                // its preceding sibling, then its parent, then its grandparent, each added only if
                // visible. Example: s at child index 3 adds the child at index 2, while s at index
                // 0 adds no sibling.
                List<uiitem_base> item_click_lst = new List<uiitem_base>() { s };
                if (StaticTool.ValStr(s.ext_1) != "is_design_empty")
                {
                    List<uiitem_base> lst_item_all = MainWindow.solu_code_item_dict.Values.ToList();

                    uiitem_base item_parent1 = lst_item_all.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == s.id));
                    if (item_parent1 != null)
                    {
                        int idx_parent1 = item_parent1.ele_childs.IndexOf(s);
                        if (idx_parent1 > 0)
                        {
                            var item_sib1 = item_parent1.ele_childs[idx_parent1 - 1];
                            if (item_sib1.visible) item_click_lst.Add(item_sib1);
                        }
                        if (item_parent1.visible)
                            item_click_lst.Add(item_parent1);

                        // The grandparent is the item whose children include the parent's id.
                        var item_parent2 = lst_item_all.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == item_parent1.id));
                        if (item_parent2 != null && item_parent2.visible)
                            item_click_lst.Add(item_parent2);
                    }
                }

                // The restriction applies unless key_val_dict holds "is-dev-mode-design" with a
                // value equal to "true", ignoring case. A missing key counts as off.
                if (!GlobalInfo.key_val_dict.ContainsKey("is-dev-mode-design") || StaticTool.ValStr(GlobalInfo.key_val_dict["is-dev-mode-design"]).ToLower() != "true")
                {
                    if (AllItemsInitDict != null)
                    {
                        // The list is filtered against AllItemsInitDict. If nothing survives, a
                        // top-most message is shown and the designer is not opened.
                        item_click_lst = item_click_lst.Where(a => AllItemsInitDict.Values.Any(b => b.id == s.id)).ToList();
                        if (item_click_lst.Count == 0)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                TopMostMessageBox.Show(PepeLang.trans("该元素不可更改-！"), WinDesignItem.instance);
                            });
                            return;
                        }
                    }
                }
                // Dispatcher.Invoke is synchronous, so this thread waits until the WPF dispatcher
                // has run WinDesignItem.Design.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WinDesignItem.Design(item_click_lst, slt_item_idx_default);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void AddToDesign_Modify_Hide(uiitem_base s)
        {
            try
            {
                List<uiitem_base> lst_text_items = new List<uiitem_base>();
                lst_text_items.Add(s);

                begin_do_ui_directly_into_uwpqueue(() =>
                {
                    uiitem_base text_item_copy = s;
                    uiitem_base text_item = lst_text_items.First(a => a.id == text_item_copy.id);
                    // ext_b_3 is cleared while left changes and is then restored, so the flag ends
                    // with the value it started with.
                    bool oldval = text_item.ext_b_3;
                    text_item.ext_b_3 = false;
                    // Hiding is done by setting left to 100000, not by changing visible. That
                    // change is then sent to UISetFast and the view is refreshed.
                    text_item.left = 100000;
                    text_item.ext_b_3 = oldval;


                    UISetFast.add_change_to_design(text_item);
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                    {
                        UI_INST_Uwp.Refresh_View_Uwp(text_item);
                    }, 0);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void AddToDesign_Modify_Scale(uiitem_base s)
        {
            try
            {
                begin_do_ui_directly_into_uwpqueue(() =>
                {

                    //事先客户端已更新完成，无需再更新，只需要再发送到图片处理端
                    UISetFast.add_change_to_design(s);
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                    {
                        UI_INST_Uwp.Refresh_View_Uwp(s);
                    }, 0);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void ApplyDesign_Modify(uiitem_base s)
        {
            try
            {
                if (StaticTool.ValStr(s.ext_1) != "is_design_empty")
                {
                    // Matched by the item's own id, unlike ApplyDesign_Delete, which matches by
                    // child id. A missing source shows a top-most message and stops.
                    uiitem_base item_sourc = AllItemsInitDict.Values.FirstOrDefault(a => a.id == s.id);

                    if (item_sourc == null)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            TopMostMessageBox.Show(PepeLang.trans("该元素不可更改！"), WinDesignItem.instance);
                        });
                        return;
                    }
                    // Only these ten properties are copied. ext_b_3 is cleared during the copy and
                    // set to true afterwards, whatever it held before.
                    item_sourc.ext_b_3 = false;
                    item_sourc.left = s.left;
                    item_sourc.top = s.top;
                    item_sourc.width = s.width;
                    item_sourc.height = s.height;
                    item_sourc.visible = s.visible;
                    item_sourc.opacity = s.opacity;
                    item_sourc.file_path = s.file_path;
                    item_sourc.text = s.text;
                    item_sourc.text_font = s.text_font;
                    item_sourc.text_color = s.text_color;
                    item_sourc.ext_b_3 = true;
                }

                // The view work also runs for the is_design_empty placeholder, which skips the
                // copy.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                {
                    var win_unit = UI_INST_Uwp.Get_View(s);
                    if (win_unit is IText)
                    {
                        // For text views the text is set to s.text plus "-" and then to s.text, so
                        // the final update always differs from the one just before it. A
                        // background task sets ext_b_3 back to true after 500 ms.
                        s.ext_b_3 = false;
                        (win_unit as IText).UpdateText(s.text + "-");
                        (win_unit as IText).UpdateText(s.text);
                        Task.Run(new Action(() => { Thread.Sleep(500); s.ext_b_3 = true; }));
                    }
                    // Finally the item's image source is reloaded through the no-cache path.
                    StaticTool.do_update_imgsource_nocache_uwp(s);
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
