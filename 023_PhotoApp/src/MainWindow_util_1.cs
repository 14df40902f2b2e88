/*
 * Prepares the inputs for compositing a result photo from a template snapshot, checks a saved JPEG
 * for a mostly black picture, and swaps the image or video shown by on-screen elements when an
 * event changes their path. EVENT_make_pho_result_prepareparam flattens the snapshot's items and
 * rewrites each one into a fixed, non-interactive print form. It can resize the board to a print
 * layout and apply a print scale, then writes a serialized PhotoMakerInfo to a file under
 * cache\makedata. It returns a dictionary with key 0 as the scale, 1 as the maker info, 2 as the
 * parameter file path, 3 as the output extension and 4 as a print-queue record or null.
 * EVENT_img_path_changed updates the bound uiitem_base and reloads the element on its dispatcher;
 * for an MP4 with a start offset it waits for Me_MediaOpened to set that item's MP4LoadedOK flag.
 */
using Lib.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.UC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SQLite;

using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;

namespace PhotoApp
{
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// 生成合成参数。
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal Dictionary<int, object> EVENT_make_pho_result_prepareparam(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // data_ret is returned on every path. It is empty after an early failure, and after an
            // exception it holds whatever keys were filled before the throw.
            Dictionary<int, object> data_ret = new Dictionary<int, object>();
            if (ev_info == null)
            {
                Loger.error("EVENT_make_pho_result_prepareparam: ev_info 为 null，无法准备合成参数。");
                return data_ret;
            }

            try
            {
                // When LogMethodCall rejects the event, a fresh empty dictionary is returned and
                // nothing is composed.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    return new Dictionary<int, object>();
                }
                // A GlobalInfoInst carried by the event wins over the glbinfo argument, which in
                // turn wins over the shared GlobalInfo.Instance. A ginfo of another type casts to
                // null and falls through to the shared instance.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                param_info param = ev_info.do_event_param;
                // isLog is true only for the "is-merge-result" api name. It gates the
                // print-specific steps below: the init-cut swap, print scaling, the extra
                // background layer, border removal and the print-queue record.
                bool isLog = ev_info.do_event_param.apiname == "is-merge-result";

                string target_ui_code = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                // The snapshot supplies both the template tree and per-uicode property values
                // captured from the live UI. Without a template nothing can be composed, so the
                // empty dictionary is returned.
                MergeUiSnapshot mergeSnapshot = CaptureMergeUiSnapshot(target_ui_code, param);
                if (mergeSnapshot == null || mergeSnapshot.Template == null)
                {
                    Loger.error("EVENT_make_pho_result_prepareparam: 未能取得稳定的模板快照，code=" + target_ui_code);
                    return data_ret;
                }

                uiitem_base board = mergeSnapshot.Template;
                Dictionary<string, Dictionary<string, object>> primitiveValues = mergeSnapshot.PrimitiveValues;

                List<uiitem_base> res = new List<uiitem_base>();
                // FindItem fills res from board. If it adds nothing, First() below throws, and the
                // outer catch reports a composition error.
                FindItem(board, ref res);

                // The property list is read once from the runtime type of the first item and
                // reused for every item in res.
                Type its_type = res.First().GetType();
                var properties = its_type.GetProperties();
                // Only properties whose lower-cased type name is in this list are copied, for
                // example String, Int32, Double, Boolean or Single. Enum, nullable and
                // reference-typed properties keep their current values.
                string[] primitive_types = new string[] { "string", "int32", "int64", "double", "bool", "float", "boolean", "single" };


                foreach (uiitem_base item in res)
                {
                    item.render_type = 0; //RenderOptions.BitmapScalingModeProperty
                    if (item.layer_type == layertype.Img ||
                       item.layer_type == layertype.Gif)
                    {
                        // Image and GIF layers are centred inside their boxes for the composed
                        // output.
                        item.horizontalAlignment = System.HorizontalAlignment.Center;
                        item.verticalAlignment = System.VerticalAlignment.Center;
                    }
                    if (item.ele_childs != null)
                    {
                        // A child image that uses a normal file path is dropped when its resolved
                        // absolute file does not exist. All other children are kept, including
                        // images from other source types.
                        item.ele_childs = item.ele_childs.Where(a =>
                      !(a.layer_type == layertype.Img && a.bg_img_file_type == bg_img_file_type.file_path_normal) ||
                        File.Exists(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(StaticTool.ValStr(a.file_path), "", glbinfo)))
                    ).ToList();
                    }



                    // Snapshot values overwrite the item's properties by name, but only for
                    // properties with both a public getter and a public setter. Names absent from
                    // the snapshot leave the item's value as it is.
                    if (string.IsNullOrWhiteSpace(item.uicode) == false &&
                        (primitiveValues.TryGetValue(item.uicode, out Dictionary<string, object> primitive)))
                    {
                        foreach (PropertyInfo property in properties)
                        {
                            if (property.GetSetMethod() != null && property.GetGetMethod() != null
                                   && primitive_types.Contains(property.PropertyType.Name.ToLower()))
                            {
                                if (primitive.TryGetValue(property.Name, out object val1) == false) continue;

                                property.SetValue(item, val1);
                            }

                        }
                    }
                    // Print-only flags take effect here: corners are squared off and items marked
                    // hide-when-printing become invisible.
                    if (item.is_remove_corner_when_prt)
                    {
                        item.corner = 0;
                    }
                    if (item.is_hide_when_prt)
                    {
                        item.visible = false;
                    }
                    item.enable_img_decode_scl = false;
                    // The relative_info_* fields are cleared only after correct_relative_location
                    // has run on the item. Afterwards the item has no relative layout left and its
                    // *_init sizes are -1.
                    UI_INST.correct_relative_location(item);
                    item.relative_info_left = null;
                    item.relative_info_top = null;
                    item.relative_info_right = null;
                    item.relative_info_bottom = null;
                    item.relative_info_width = null;
                    item.relative_info_height = null;
                    item.left_init = -1;
                    item.top_init = -1;
                    item.width_init = -1;
                    item.height_init = -1;

                    // An image from a non-file source is resolved to a concrete path now and
                    // re-marked as file_path_normal, so the output only needs a plain path.
                    if (item.layer_type == layertype.Img && item.bg_img_file_type != bg_img_file_type.file_path_normal)
                    {
                        item.file_path = UI_INST.GetBgImgPath(item, null);
                        item.bg_img_file_type = bg_img_file_type.file_path_normal;
                    }
                    // Every item gets a new id and is locked against move, rotate, scale and
                    // delete.
                    item.id = Guid.NewGuid().ToString();
                    item.can_move = false;
                    item.can_rotate = false;
                    item.can_scale = false;
                    item.can_delete = false;

                    // Text-select layers become plain text. If the text still equals the default
                    // text registered for its file_path key, it is blanked so the placeholder is
                    // not printed.
                    if (item.layer_type == layertype.TextSelect)
                    {
                        item.layer_type = layertype.Text;
                        if (UC_TextSelect_Uwp.default_text_dict.ContainsKey(StaticTool.ValStr(item.file_path)) && item.text == UC_TextSelect_Uwp.default_text_dict[StaticTool.ValStr(item.file_path)]) item.text = "";
                    }
                    if (item.layer_type == layertype.TextSelect && item.enable_click == false)
                    {
                        item.layer_type = layertype.Text;
                    }
                    // A TransTextBox item whose actual size was recorded takes that size for width
                    // and height and for both *_init values. This replaces the -1 set above.
                    if (item.layer_type == layertype.Ext && item.ext_1 == "TransTextBox")
                    {
                        if (UC_Viewbox_Corner_Visual_Uwp.uicode_actualsize_transtextbox_dict.ContainsKey(item.uicode))
                        {
                            float[] actual_size = UC_Viewbox_Corner_Visual_Uwp.uicode_actualsize_transtextbox_dict[item.uicode];
                            item.width = actual_size[0];
                            item.width_init = actual_size[0];
                            item.height = actual_size[1];
                            item.height_init = actual_size[1];
                        }

                    }
                    item.effect_name = "";
                }

                // AI 图层必须以“加载瞬间保存的 bitmap”为准：
                // 它既能对齐当前图本身，也能连续修正底图，不会继续依赖旧缓存和旧文件名猜测。
                ApplyAiImageLayersToMergeSnapshot(board, glbinfo);


                // The default output path comes from the merge file-name format; a non-blank
                // api_out_pho_path replaces it.
                string filepath = FileNameHelper.GetFmtName(glbinfo.pho_group_set_filename.file_fullname_merge_fmt, "", glbinfo);
                if (!string.IsNullOrWhiteSpace(param.api_out_pho_path))
                {
                    filepath = UI_INST.GetImgPathFromType(param.api_out_img_source_type, param.api_out_pho_path, "", param.api_out_pho_idx);
                }
                FileNameHelper.CheckDir(filepath);
            
               
               
               // For example, C:\out\merge\a.jpg gives filename a.jpg and a print path of
               // C:\out\merge-print\a.jpg. The original path is kept as the small image.
               string filename = filepath.Split('\\').Last();
                string filepath_print2 = Path.Combine(new FileInfo(filepath).Directory.Parent.FullName, "merge-print", filename);
                string filepath_small = filepath;
                filepath = filepath_print2;

                FileNameHelper.CheckDir(filepath);                
                // The output size is the board size times its scale, rounded; a width of 600 with
                // scale_x 2 gives 1200.
                int width = StaticTool.RoundInt(board.width* board.scale_x);
                int height = StaticTool.RoundInt(board.height* board.scale_y);
                

                // In the new UI, the print style and template list for the current AI style are
                // looked up by space_name. The resize below happens only when a style exists and
                // at least one matching template is visible.
                if (Loger.is_newui)
                {
                    string ai_style = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);

                    //排版规格
                    var print_set = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)]
                           .FirstOrDefault(a => a.aistyle_id == ai_style);
                    List<uiitem_base> lst_board = GlobalInfo.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)]
                        .Where(a => a.aistyle_id == ai_style).ToList();
                    if (print_set != null && lst_board != null && lst_board.Any(a => a.visible))
                    {
                        // The first visible template supplies the target width and height.
                        int wd_new = StaticTool.ValInt(lst_board.First(a => a.visible).width);
                        int ht_new = StaticTool.ValInt(lst_board.First(a => a.visible).height);

                        //设置新的合成后大小
                        List<uiitem_base> lst_all = StaticTool.SearchObjectsWithAttribute<uiitem_base, SearchableAttribute>(board);
                        // The first searchable item supplies the design size that the other items
                        // are compared against.
                        double wd_design = lst_all[0].width;
                        double ht_design = lst_all[0].height;
                        // Descendants of the "slt-one-aistyle-content" item are excluded from the
                        // exact-size stretch below, but that item itself is not.
                        uiitem_base contents = lst_all.FirstOrDefault(a => a.uicode.Contains("slt-one-aistyle-content"));
                        List<uiitem_base> li_remove_container = StaticTool.SearchObjectsWithAttribute<uiitem_base>(contents);
                        li_remove_container.Remove(contents);
                        //调整所有原始尺寸的元素的大小，新尺寸与其一致
                        List<uiitem_base> avtie_eles = lst_all.Where(a => a.width == wd_design && a.height == ht_design).ToList();
                        avtie_eles = avtie_eles.Except(li_remove_container).ToList();
                        uiitem_base active_eles = lst_all.LastOrDefault(a => a.uicode.Contains("curr_slt_printtmplt_dynamic_eles"));
                        var sub_eles = active_eles == null ? new List<uiitem_base>() : active_eles.ele_childs;

                        sub_eles = sub_eles.Except(avtie_eles).ToList();

                        foreach (uiitem_base uit in avtie_eles)
                        {
                            uit.width = wd_new;
                            uit.height = ht_new;
                        }

                        // rate uses widths only. With a design width of 1200 and a new width of
                        // 1800, rate is 1.5, so a child at left 100 with width 400 becomes left
                        // 150 with width 600. Heights scale by the same 1.5.
                        double rate = wd_new / (double)wd_design;

                        //调整所有动态尺寸的元素的裁剪元素的坐标和大小
                        foreach (uiitem_base uit in sub_eles)
                        {
                            uit.left = uit.left * rate;
                            uit.top = uit.top * rate;
                            uit.width = uit.width * rate;
                            uit.height = uit.height * rate;
                        }


                        // From here the template size is the output size, and width_now and
                        // height_now below inherit it as the small-image size.
                        width = wd_new;
                        height = ht_new;

                    }
                }

                // For print results in the new UI, a visible image from an \init\ folder switches
                // to its \init-cut\ counterpart, but only when both files exist.
                if (Loger.is_newui & isLog)
                {
                    List<uiitem_base> all_ele = res.Where(a => a.layer_type == layertype.Img && a.visible && StaticTool.ValStr(a.file_path).Contains("\\init\\")).ToList();
                    foreach (uiitem_base itm in all_ele)
                    {
                        string script1 = itm.file_path;
                        string script2 = itm.file_path.Replace("\\init\\", "\\init-cut\\");
                        if (File.Exists(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(script1, "", glbinfo))) &&
                            File.Exists(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(script2, "", glbinfo))))
                        {
                            itm.file_path = script2;
                        }
                    }
                }

                // scale_now stays 1 unless print scaling applies. width_now and height_now keep
                // the unscaled size for the small image.
                double scale_now = 1;
                int width_now = width;
                int height_now = height;
                if (isLog)
                {
                    PhoGroupInfo pho_group_set = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);

                    // Mode 0 uses the configured fixed factor. Any other mode derives the factor
                    // from the first visible image whose path contains {mergename}: a
                    // 3000-pixel-wide file in a 1000-wide box gives 3.0. If no such image exists
                    // or its width reads 0, the factor stays 1.
                    if (pho_group_set.result_scale_mode == 0)
                    {
                        scale_now = pho_group_set.result_scale;
                    }
                    else
                    {
                        uiitem_base pic_item = res.FirstOrDefault(a => a.layer_type == layertype.Img && a.visible && a.width > 0 &&
                        StaticTool.ValStr(a.file_path).Contains("{mergename}"));
                        if (pic_item != null)
                        {
                            string pic_path = pic_item.file_path;
                            var pic_size = ImgHelper.GetImgSize(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(pic_path, "", glbinfo)));
                            if (pic_size.Width > 0)
                            {
                                scale_now = pic_size.Width / (double)pic_item.width;
                            }
                        }
                    }


                    Loger.info("当前设置的打印缩放倍率为：" + scale_now.ToString());
                    // Any factor other than 1 multiplies the print width and height and the left,
                    // top, width and height of every searchable item under the board.
                    if (scale_now != 1)
                    {
                        width = StaticTool.RoundInt(width * scale_now);
                        height = StaticTool.RoundInt(height * scale_now);
                        var li = StaticTool.SearchObjectsWithAttribute<uiitem_base>(board);
                        foreach (var uiitem_item in li)
                        {
                            uiitem_item.left *= scale_now;
                            uiitem_item.top *= scale_now;
                            uiitem_item.width *= scale_now;
                            uiitem_item.height *= scale_now;
                        }
                    }
                }


               
                // Key 0 always carries the scale that was used.
                data_ret[0] = scale_now;

                if (isLog)
                {
                    // Errors while adding the background are logged and swallowed, so composition
                    // continues without it. A missing print style also ends up in this catch.
                    try
                    {
                        string ai_style = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                        var print_set = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)]
                      .FirstOrDefault(a => a.aistyle_id == ai_style);

                        // When the style's first extra entry is "keepBgImg", a deep copy of the AI
                        // person layer pointing at the init-cut image is inserted first in that
                        // layer's parent. It therefore draws underneath the person.
                        bool have_bg = (print_set.ext_arr_1 != null && print_set.ext_arr_1.FirstOrDefault() == "keepBgImg");
                        if (have_bg)
                        {
                            Loger.info("该模板需要添加底背景：" + ai_style);
                            List<uiitem_base> li = StaticTool.SearchObjectsWithAttribute<uiitem_base>(board);
                            var itm_person = li.FirstOrDefault(a => a.layer_type == layertype.Img &&
                            StaticTool.ValStr(a.file_path).Contains("{cache-dir-name}\\ai\\AI_{mergename}_")
                            );
                            if (itm_person != null)
                            {
                                var itm_person_new = StaticTool.DeepCopy(itm_person);
                                itm_person_new.id = Guid.NewGuid().ToString();
                                itm_person_new.uicode = Guid.NewGuid().ToString();
                                itm_person_new.file_path = @"{cache-dir-name}\init-cut\{mergename}-1.jpg";
                                var itm_person_parent = li.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Contains(itm_person));
                                if (itm_person_parent != null)
                                {
                                    itm_person_parent.ele_childs.Insert(0, itm_person_new);
                                    Loger.info("该模板成功添加了底背景：" + ai_style);
                                }
                                else
                                {
                                    Loger.error("给模板添加底部背景时未找到模板元素！！");
                                }
                            }
                            else
                            {
                                Loger.error("给模板添加底部背景时未找到模板元素！");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error("添加底背景时出错：" + ex);
                    }
                }

                
                Loger.info("准备合成结果图到文件：" + filepath);
                // Border removal runs only for print results.
                if (isLog)BackgroundTaskManager_Ai_2.RemoveBorder(glbinfo, board);
                // Unless curr_photype's hash code is 2, a white layer the size of the board is
                // inserted first so it sits beneath everything. When the hash code is 2 no such
                // layer is added and the extension below becomes png.
                if (glbinfo.curr_photype.GetHashCode() != 2)
                {
                    board.ele_childs.Insert(0, new uiitem_base()
                    {
                        layer_type = layertype.PureColor,
                        bg_color = "255,255,255,255",
                        width = board.width,
                        height = board.height,
                        ext_1 = "force-add-white-bg"
                    });
                }
                // A trial flag equal to "true" in any letter case adds a board-sized,
                // non-hit-testable image as the last child, which puts it on top of all other
                // layers.
                if (GlobalInfo.key_val_dict.ContainsKey("is_trial") &&
                    GlobalInfo.key_val_dict["is_trial"].ToLower() == "true")
                {
                    board.ele_childs.Add(new uiitem_base()
                    {
                        width = board.width,
                        height = board.height,
                        layer_type = layertype.Img,
                        stretch = System.Stretch.UniformToFill,
                        isHitTestVisible = false,
                        file_path = "solu_assets\\common\\user.pp"
                    });
                }

                // The print target gets the scaled size, while the small target keeps the unscaled
                // one. glbinfo is stored as JSON with reference loops ignored.
                PhotoMakerInfo makeinfo = new PhotoMakerInfo()
                {
                    print_path = filepath,
                    print_width = width,
                    print_height = height,
                    small_path = filepath_small,
                    small_width = width_now,
                    small_height = height_now,
                    glbinfo = JsonConvert.SerializeObject(glbinfo, new JsonSerializerSettings()
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                    }),
                    view = board,
                    dpi = param.dpi
                };
                // The merge name and the full view tree are logged only when the "log-print-item"
                // switch is present.
                if (Loger.lns_all.Contains("log-print-item"))
                {
                    Loger.info("mergeinfo", FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                    Loger.info("mergeinfo", JsonConvert.SerializeObject(makeinfo.view));
                }
                data_ret[1] = makeinfo;
                string filepath_json = "";
                filepath_json = JsonConvert.SerializeObject(makeinfo);//只序列化一次，否则 view 头清空然后又增加，导致布局改变
                // The JSON is written to a new GUID-named file under cache\makedata. Its path
                // becomes key 2 and the extension becomes key 3.
                var filepath_phomaker_param = AppDomain.CurrentDomain.BaseDirectory + @"cache\makedata\" + Guid.NewGuid().ToString();
                FileNameHelper.CheckDir(filepath_phomaker_param);
                File.WriteAllText(filepath_phomaker_param, filepath_json);

                var filepath_phomaker = AppDomain.CurrentDomain.BaseDirectory + "phomaker.exe";
                var filepath_phomaker_ext = "jpg";
                if (glbinfo.curr_photype.GetHashCode() == 2) filepath_phomaker_ext = "png";
                data_ret[2] = filepath_phomaker_param;
                data_ret[3] = filepath_phomaker_ext;
                
                // Print results get a queue record built from the current template plan size and
                // the matching print style. When no style matches, cut_type is 0 and isClient is
                // false. Other results store null at key 4.
                if (isLog)
                {
                    string ai_style = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    // The print style is looked up under ev_info.space_name, as above.
                    var print_set = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)]
                        .FirstOrDefault(a => a.aistyle_id == ai_style);
                    System.Drawing.Size sz_plan = PrintPool.get_curr_tmplt_size();
                    int wd = sz_plan.Width;
                    int ht = sz_plan.Height;
                    PrintQueueItemInfoHist img = new PrintQueueItemInfoHist()
                    {
                        aiStyle = ai_style,
                        code = FileNameHelper.GetFmtName("{mergename}", "", glbinfo),
                        group_uid = glbinfo.curr_group_uid,
                        fname = filepath,
                        pcount = 1,
                        template_wd = wd,
                        template_ht = ht,
                        cut_type = print_set?.cut_type ?? 0,
                        isClient = print_set?.isClient ?? false,
                        pho_type = glbinfo.curr_photype.GetHashCode(),
                    };
                    data_ret[4] = img;
                }
                else
                {
                    data_ret[4] = null;
                }

                // On success a localized message is published. The catch below publishes an error
                // message and returns the keys filled so far.
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_OK, PepeLang.trans("照片合成成功!"));
                Loger.info(ev_info.id + "事件中，模板合成成功。");
                return data_ret;
            }
            catch (Exception es)
            {

                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("照片合成异常!") + es.Message);
                Loger.error("照片合成异常!" + es);
                return data_ret;
            }

        }
        /// <summary>
        /// Only .jpg paths, matched in any letter case, are checked, and the outcome is only
        /// logged. A sampled pixel counts as black only when it is fully opaque pure black.
        /// </summary>
        public static void check_black_img(string file, string jstr_merge)
        {
            try
            {
                if (!StaticTool.ValStr(file).ToLower().EndsWith(".jpg")) return;
                Loger.info("开始跟踪检测黑图：" + file);

                //打开图片                
                System.Drawing.Bitmap image = System.Drawing.Image.FromFile(file) as System.Drawing.Bitmap;

                //锁定整个图片
                LockBitmap lockBitmap = new LockBitmap(image);
                // GetPixel is called only between LockBits and UnlockBits, and the image is
                // disposed after unlocking.
                lockBitmap.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);
                // Each loop adds jumpSize and then its own increment, so every 51st column and row
                // is sampled. A 1020×510 image gives 20 columns times 10 rows, or 200 samples.
                int jumpSize = 50;
                int sample_size = 0;
                int sample_black = 0;
                for (int _y = 0; _y < lockBitmap.Height; _y++)
                {
                    for (int _x = 0; _x < lockBitmap.Width; _x++)
                    {
                        //获得点的颜色
                        System.Drawing.Color pixel = lockBitmap.GetPixel(_x, _y);
                        bool _is_black = (pixel.A == 255 && pixel.R == 0 && pixel.G == 0 && pixel.B == 0);
                        sample_size++;
                        if (_is_black) sample_black++;
                        _x = _x + jumpSize;
                    }
                    _y = _y + jumpSize;
                }
                lockBitmap.UnlockBits();
                image.Dispose();

                // The image counts as black only when more than 80 percent of samples are black.
                // With 200 samples, 161 black ones is enough but 160 is not.
                bool is_black_img = (sample_black > sample_size * 0.8);
                Loger.info("黑图检测结果：" + (is_black_img ? "黑图" : "正常") + ":" + file);
                if (is_black_img)
                {
                    Loger.error("检测到黑图:" + file + ",合成对象："+ jstr_merge);
                }


            }
            catch (Exception ex)
            {
                Loger.error("跟踪检测黑图时发生了异常：" + ex);
            }
        }

        /// <summary>
        /// target_uicode may hold several comma-separated codes, and blank entries are skipped. An
        /// unknown code is logged and skipped, so the method still returns true. It returns false
        /// only when LogMethodCall rejects the event, when param is null, or on an exception.
        /// </summary>
        internal bool EVENT_img_path_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                param_info param = ev_info.do_event_param;
                if (param == null) return false;

                var target_ui_code = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                foreach (var code in target_ui_code.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(code) == false)
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，执行图像变化事件失败，因为对象不存在:" + code);
                        continue;
                    }
                    List<KeyValuePair<System.Windows.FrameworkElement, uiitem_base>> p = UI_INST.uielement_uiitem.ToList();
                    p = p.Where(a => a.Value.uicode == code).ToList();

                    {
                        // The first item and the first element registered for the code are used.
                        // The new path, source type, key and photo index are written onto the item
                        // before the reload, because GetBgImg and GetBgImgPath are given this
                        // item.
                        uiitem_base uiValue = UI_INST.uielement_uiitem_uicode_item[code].FirstOrDefault();
                        FrameworkElement feElement = UI_INST.uielement_uiitem_uicode_fe[code].FirstOrDefault();

                        uiValue.file_path = FileNameHelper.GetFmtName(ev_info.do_event_param.val_img_path, "", glbinfo);
                        uiValue.bg_img_file_type = ev_info.do_event_param.val_img_source_type;
                        uiValue.bg_img_file_key = ev_info.do_event_param.val_img_path_key;
                        uiValue.takepho_idx = ev_info.do_event_param.param_pho_idx;
                        // The Image is found in img_item_dict by the item's id. Its Source is
                        // replaced asynchronously on its dispatcher, so the success log is written
                        // when the work is queued, not after it loads.
                        var itm = UI_INST.img_item_dict.FirstOrDefault(a => a.Value.id == uiValue.id);
                        if (itm.Key is System.Windows.Controls.Image)
                        {
                            itm.Key.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    (itm.Key as System.Windows.Controls.Image).Source = UI_INST.GetBgImg(uiValue);
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            }));
                            Loger.ev(ev_info.id + "事件中，成功执行了图像变化");
                        }
                        else
                        {
                            // Otherwise a MediaElement is muted, its source cleared and playback
                            // paused before the new absolute path is assigned. All of this runs on
                            // its dispatcher.
                            if (StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, code).FirstOrDefault() is MediaElement)
                            {
                                var me = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, code).FirstOrDefault() as MediaElement;
                                string fpath = FileNameHelper.absolutePath(UI_INST.GetBgImgPath(uiValue));
                                me.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    try
                                    {
                                        me.Volume = 0;
                                        me.Source = null;
                                        me.Pause();
                                        me.Source = new Uri(fpath, UriKind.Absolute);
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error(ex);
                                    }
                                }));
                                Loger.ev(ev_info.id + "事件中，成功执行了图像变化");
                                // For an existing .mp4 with a positive start offset, the item's
                                // MP4LoadedOK flag is set to false and playback starts. This
                                // thread then polls every 50 ms for up to 3000 ms until
                                // Me_MediaOpened sets the flag. After the timeout it carries on
                                // regardless.
                                if (File.Exists(fpath) && fpath.ToLower().EndsWith(".mp4"))
                                {
                                    if (uiValue.media_start_pos_ms > 0)
                                    {
                                        MP4LoadedOK[uiValue.id] = false;
                                        me.Dispatcher.BeginInvoke(new Action(() =>
                                        {
                                            try
                                            {
                                                me.Volume = 0;
                                                // Removing the handler before adding it keeps one
                                                // subscription even when the same element is
                                                // reloaded repeatedly.
                                                me.MediaOpened -= Me_MediaOpened;
                                                me.MediaOpened += new RoutedEventHandler(Me_MediaOpened);
                                                me.Play();
                                            }
                                            catch (Exception ex)
                                            {
                                                Loger.error(ex);
                                            }
                                        }));
                                        DateTime time = DateTime.Now;
                                        while ((DateTime.Now - time).TotalMilliseconds < 3000)
                                        {
                                            Thread.Sleep(50);
                                            if (MP4LoadedOK[uiValue.id] == true)
                                            {
                                                Loger.ev(ev_info.id + "事件中，成功执行了图像变化-视频预加载完成");
                                                break;
                                            }
                                        }

                                    }
                                }

                            }
                            else
                            {
                                Loger.ev("※※※" + ev_info.id + "事件中，执行图像变化事件失败，因为对象未找到:" + code);
                            }
                        }

                    }

                }



                return true;
            }
            catch (Exception es)
            {
                Loger.error(es);
                return false;
            }


        }

        /// <summary>
        /// The handler detaches itself, so it runs once per attachment. An item without auto-play
        /// is hidden, then begin_do_ui runs the action with media_start_pos_ms to pause, show the
        /// element, restore volume if audio is enabled and set the loaded flag. An auto-play item
        /// gets full volume and the flag right away.
        /// </summary>
        private void Me_MediaOpened(object sender, RoutedEventArgs e)
        {
            var me = sender as MediaElement;
            me.MediaOpened -= Me_MediaOpened;
            var uiitem_item = me.DataContext as uiitem_base;
            if (uiitem_item.is_auto_play == false)
            {
                me.Visibility = Visibility.Hidden;
                StaticTool.begin_do_ui(me, new Action(() =>
                {
                    me.Pause();
                    me.Visibility = Visibility.Visible;
                    if (uiitem_item.is_audio_enable)
                        me.Volume = 1;
                    MP4LoadedOK[uiitem_item.id] = true;
                }), uiitem_item.media_start_pos_ms);
            }
            else
            {
                me.Volume = 1;
                MP4LoadedOK[uiitem_item.id] = true;
            }
        }

    }




}
