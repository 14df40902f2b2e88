/*
 * Applies the selected photo category's server settings to the loaded UI template.
 * load_template_by_photype reads the current category from the key/value store and sets the output
 * format, price, free re-edit and reprint allowances and colours from the global settings. It then
 * passes that category's JSON and a line-based mapping text to dynamic_param_and_video_set, which
 * writes values onto UI items by reflection. After that it builds per-screen code lists and queues
 * menu, status-icon and page-highlight updates through StaticTool.begin_do_ui. Both methods repeat
 * their work for each prefix in GlobalInfo.ScreenNamePreArr, prepending it to every item code so
 * each screen gets its own copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Drawing;
using System.Media;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Data.SqlTypes;
using System.Text.Encodings.Web;
using System.Linq.Expressions;
using System.Text.Json;
using System.IO;
using System.Reflection;


namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// Returns an empty string when obj is null, when the indexer yields null for the key, or
        /// when indexing throws, for example because obj has no string indexer.
        /// </summary>
        private static string GetDynamicValue(dynamic obj, string key)
        {
            try
            {
                if (obj == null) return string.Empty;
                return obj[key]?.ToString() ?? string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// Each non-blank line of txtname has the form key:codes:props. key selects the setting in
        /// sett_glob_photype, and codes and props are comma lists after FileNameHelper.GetFmtName.
        /// For "logo:a,b:file_path,text", item a gets file_path and item b gets text. If the two
        /// lists differ in length, every code uses the first prop. After the mapping, each screen's
        /// index slots are set up for either video or images.
        /// </summary>
        public async static Task dynamic_param_and_video_set(dynamic sett_glob_photype, string txtname)
        {
            var fast_set_uicodes = UISetFast.get_uicodes_customer_ui_set_replacefile();
            // Accepts CRLF, CR or LF endings. StringSplitOptions.None keeps empty entries, and the
            // blank-line check below skips them.
            var lns = txtname.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
            for (int n = 0; n < lns.Length; n++)
            {
                try
                {
                    var ln = lns[n];
                    if (string.IsNullOrWhiteSpace(ln)) continue;
                    // Lines with fewer than three parts are ignored, and parts after the third are
                    // dropped.
                    var ln_arr = ln.Split(':');
                    if (ln_arr.Length > 2)
                    {

                        var key = ln_arr[0];
                        var setlst = FileNameHelper.GetFmtName(ln_arr[1], "").Split(',');
                        var setlst_val = FileNameHelper.GetFmtName(ln_arr[2], "").Split(',');
                        string plat_set_val = "";
                        // One setting value per line, shared by every code on that line.
                        plat_set_val = GetDynamicValue(sett_glob_photype, key);
                        var pname = setlst_val[0];
                        for (int i = 0; i < setlst.Length; i++)
                        {
                            try
                            {
                                var code = setlst[i];
                                // Codes listed by UISetFast are left alone here.
                                if (fast_set_uicodes.Contains(code)) continue;

                                // Pairs code i with prop i only when both lists have the same
                                // count. Otherwise pname keeps the first prop.
                                if (setlst_val.Length == setlst.Length) pname = setlst_val[i];
                                object objItem = null;
                                // id_object_insolu_dict is checked first, so a code present in
                                // both dictionaries resolves to the id object.
                                if (id_object_insolu_dict.ContainsKey(code)) objItem = StaticTool.Get(id_object_insolu_dict, code);
                                else if (uicode_item_insolu_dict.ContainsKey(code)) objItem = StaticTool.Get(uicode_item_insolu_dict, code);
                                if (objItem == null) continue;

                                // The property name must match exactly, including case. An unknown
                                // name skips the code.
                                PropertyInfo pinfo = objItem.GetType().GetProperties().FirstOrDefault(a => a.Name == pname);
                                if (pinfo == null) continue;
                                // An empty or missing setting leaves the item's current value
                                // untouched.
                                if (!string.IsNullOrWhiteSpace(plat_set_val))
                                {

                                    var ftmp = plat_set_val;

                                    try
                                    {
                                        // For file_path, the comparison ignores case and the
                                        // platform URL is converted to a local path before it is
                                        // applied through the image-source cache.
                                        if (pname.ToLower() == "file_path")
                                        {
                                            ftmp = url_plat_to_local_path(plat_set_val);
                                            // Skips the set when the item already points at the
                                            // same absolute file, so the image is not reloaded.
                                            var filesame = objItem is uiitem_base && FileNameHelper.absolutePath((objItem as uiitem_base).file_path) == FileNameHelper.absolutePath(ftmp);
                                            if (!filesame) await UI_INST_Uwp.SetPropertyValue_With_ImgSource_Cache(objItem, pinfo, ftmp);
                                        }
                                        else
                                        {
                                            // Here the raw setting value is compared with the
                                            // item's file_path. Objects that are not uiitem_base
                                            // always receive the value.
                                            var filesame = objItem is uiitem_base && FileNameHelper.absolutePath((objItem as uiitem_base).file_path) == FileNameHelper.absolutePath(ftmp);
                                            if (!filesame) StaticToolPart.SetPropertyValue(objItem, pinfo, ftmp);
                                        }
                                    }
                                    catch (Exception dp)
                                    {
                                        // Logs the property name and value. A failing property
                                        // only skips itself; the remaining codes still run.
                                        Loger.error($"资源包设置属性值异常：{dp?.ToString()},,key:{pname},val:{plat_set_val}");
                                    }
                                }
                                objItem = null;
                            }
                            catch (Exception ex)
                            {
                                // A failure on one code is logged and the loop moves on to the
                                // next code.
                                Loger.error(ex);
                            }
                            finally
                            {
                            }
                        }
                    }
                    continue;

                }
                catch (Exception ex)
                {
                    // A failure on one line is logged and processing resumes at the next line.
                    Loger.error(ex);
                    continue;
                }
                finally
                {

                }
            }
            foreach (var spaceNamePre in GlobalInfo.ScreenNamePreArr)
            {
                if (GlobalInfo.adv_is_video)
                {
                    // Video mode clears slots 2 to 5, switches slot 1 to the Media layer type, and
                    // then loads idx_video_file into slot 1 when that setting is present.
                    for (var i = 2; i <= 5; i++)
                    {
                        StaticToolPart.SetPropertyValue(StaticTool.Get(uicode_item_insolu_dict, spaceNamePre + "idx-img-" + i.ToString()), p_item_file_path, "");
                    }
                    StaticToolPart.SetPropertyValue(StaticTool.Get(uicode_item_insolu_dict, spaceNamePre + ("idx-img-" + 1)), p_item_layertype, layertype.Media);

                    string plat_set_val = (string)StaticTool.GetValueByJsonKey(sett_glob_photype, "idx_video_file");
                    if (!string.IsNullOrWhiteSpace(plat_set_val))
                    {
                        var ftmp = url_plat_to_local_path(plat_set_val);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(uicode_item_insolu_dict, spaceNamePre + ("idx-img-" + 1)), p_item_file_path, ftmp);

                    }
                }
                else
                {
                    // Image mode collects file paths from up to five slots that exist, then keeps
                    // only non-empty paths of files present on disk.
                    var adv_lst = new List<string>();
                    for (var i = 1; i <= 5; i++)
                    {
                        if (uicode_item_insolu_dict.ContainsKey(spaceNamePre + ("idx-img-" + i.ToString()))) adv_lst.Add(StaticTool.GetPropertyValue<string>(StaticTool.Get(uicode_item_insolu_dict, spaceNamePre + ("idx-img-" + i.ToString())), "file_path"));
                    }
                    adv_lst = adv_lst.Where(a => !string.IsNullOrWhiteSpace(a) && File.Exists(a)).ToList();

                    if (adv_lst.Count > 0)
                    {

                        // At most five slots are read, so this always holds when any image exists.
                        // With 3 images, "id-idx-loop-intv-subs-3" gets "show-idx-img-1" as its
                        // start.
                        if (adv_lst.Count <= 5)
                        {
                            var dinfo = StaticTool.Get(id_object_insolu_dict, spaceNamePre + ("id-idx-loop-intv-subs-" + adv_lst.Count)) as do_event_info;
                            dinfo.do_event_param.val = "show-idx-img-" + 1;
                        }
                    }
                    // With a single image, the loop event's parameter is emptied, which replaces
                    // the value just set above.
                    if (adv_lst.Count == 1)
                    {
                        var dinfo = StaticTool.Get(id_object_insolu_dict, spaceNamePre + ("id-idx-loop-intv-subs-" + adv_lst.Count)) as do_event_info;
                        dinfo.do_event_param.val = "";

                    }
                }

            }
        }
        /// <summary>
        /// Bracketed by the common before and after extension hooks, each keyed by this method's
        /// name. A false result from the before hook skips the whole load.
        /// </summary>
        internal static void load_template_by_photype(Action<double> action_process, double pctDur, double pctFrom, double pctTo, bool skip_download_img_when_exists)
        {
            if (!ItemExtHelper.Ext_Before_Method_Common(System.Reflection.MethodBase.GetCurrentMethod().Name)) return;


            if (photype_cat_dict.Count == 1)
            {
                // When only one category exists, it is written into the store as the current one.
                GlobalInfo.key_val_dict["curr_photype"] = StaticTool.ValStr(photype_cat_dict.First().Key);
            }

            // The current category id is read back from the key/value store, so it falls back to
            // whatever was stored earlier unless only one category exists, in which case that
            // category is forced above.
            GlobalInfo.Instance.curr_photype = (pho_type)StaticTool.ValInt(FileNameHelper.GetFmtName("{key:curr_photype}"));
            var curr_photype = GlobalInfo.Instance.curr_photype;


            // The name list is indexed by the enum value minus one, so categories are numbered
            // from 1. Value 3 reads all_photype_name[2].
            curr_photype_name = all_photype_name[curr_photype.GetHashCode() - 1];

            // Throws when the current category has no entry in photype_cat_dict.
            photype_cat_slt = photype_cat_dict[curr_photype.GetHashCode()];
            var photype_lst_cout = photype_cat_slt.Count;

            // "photype_ui_0" holds settings shared by all categories. JsonElement.GetProperty
            // throws KeyNotFoundException when a key is absent.
            var sett_glob_photype_common = sett_glob.GetProperty("photype_ui_" + (0).ToString());
            var sett_glob_photype = sett_glob.GetProperty("photype_ui_" + curr_photype.GetHashCode().ToString());

            #region 类目特定配置
            GlobalInfo.key_val_dict["pho-tag"] = "normal";

            GlobalInfo.plat_price_cg_prt = DataCache.get_style_price(curr_photype);

            // Merge output format: PNG for idx_p1_1_8_a4_bigpic, BMP for Size3P, JPG for
            // everything else.
            if (curr_photype == pho_type.idx_p1_1_8_a4_bigpic)
            {
                GlobalInfo.key_val_dict["merge-fmt-tail"] = "PNG";
            }
            else
            {
                if (curr_photype == pho_type.Size3P)
                {
                    GlobalInfo.key_val_dict["merge-fmt-tail"] = "BMP";
                }
                else
                {
                    GlobalInfo.key_val_dict["merge-fmt-tail"] = "JPG";
                }

            }
            GlobalInfo.plat_price_cg_prt = DataCache.get_style_price(curr_photype);
            // Setting keys embed the category number, so category 2 reads
            // "price_photype2_free_re_cg_count". The matching counter starts at that allowance.
            GlobalInfo.plat_free_re_cg_count = StaticTool.ValInt(StaticTool.GetPropertySafe(sett_glob, ("price_photype" + curr_photype.GetHashCode().ToString() + "_free_re_cg_count")));//免费再次修改次数。  
            GlobalInfo.counter_add_val_dict["free-regc-count-done"] = GlobalInfo.plat_free_re_cg_count;


            GlobalInfo.plat_free_re_prt_count = StaticTool.ValInt(StaticTool.GetPropertySafe(sett_glob, ("price_photype" + curr_photype.GetHashCode().ToString() + "_free_re_prt_count")));//免费再次打印次数
            GlobalInfo.counter_add_val_dict["free-prt-count-done"] = GlobalInfo.plat_free_re_prt_count;


            // Colours come from the category-specific block, not the common one.
            GlobalInfo.plat_qr_cr_fore = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, ("qrcolor")));//二维码前景色
            GlobalInfo.plat_qr_cr_back = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, ("qrbgcolor")));//二维码背景色
            GlobalInfo.plat_text_cr_fore = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, ("unicolor")));//文字前景色
            GlobalInfo.plat_text_cr_back = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, ("unirevcolor")));//文字背景色
            #endregion

            // Device status image from the common block. It is applied further down only if the
            // status image has no source yet.
            var logo_device = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype_common, "img_bg_devicestatus"));


            foreach (var n in GlobalInfo.ScreenNamePreArr)
            {

                // Points each screen's first style-selector parameter at the current category's
                // first container, for example "container_cat-2_1".
                StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, n + "id-param-sltstyle-slt-first"), p_param_target_uicode, n + "container_cat-" + (curr_photype.GetHashCode()) + "_1");

            }


            #region 替换文字类目
            try
            {

                // With exactly one valid style, the mapping runs only on the first load, which is
                // marked by "ui-load-done". Otherwise it runs on every call.
                var pl_count = get_all_validstyle_count();
                var showOne = pl_count == 1;
                if (!showOne || (showOne && !GlobalInfo.key_val_dict.ContainsKey("ui-load-done")))
                {
                    GlobalInfo.key_val_dict["ui-load-done"] = "true";
                    // Re-parses the category block with Newtonsoft so GetDynamicValue can read it
                    // through the JObject string indexer.
                    dynamic jstr = JsonConvert.DeserializeObject<dynamic>(sett_glob.GetProperty("photype_ui_" + (curr_photype.GetHashCode()).ToString()).ToString());
                    // Not awaited, so this method continues as soon as the async call first
                    // yields. Exceptions raised after that point never reach this catch.
                    dynamic_param_and_video_set(jstr, text_set_local_photype);
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            #endregion

            // Created lazily on first load and kept across later loads.
            if (GlobalInfo.curr_print_tmplt_lst == null) GlobalInfo.curr_print_tmplt_lst = new Dictionary<string, List<uiitem_base>>();
            if (GlobalInfo.curr_print_style_lst == null) GlobalInfo.curr_print_style_lst = new Dictionary<string, List<uiitem_base>>();
            foreach (var spaceNamePre in GlobalInfo.ScreenNamePreArr)
            {
                List<string> loop_move_eles = new List<string>();
                List<string> loop_move_toread = new List<string>();
                List<string> loop_print_tmplts = new List<string>();
                List<string> loop_print_containers = new List<string>();
                // Per style page i, reads the lst_style array and builds one code per style j.
                // With category 2, page 1 and two styles, it produces "container-slt-2-1-1",
                // "container-slt-2-1-2" and their "-bg" forms.
                for (int i = 0; i < photype_lst_cout; i++)
                {
                    loop_print_tmplts.Add(spaceNamePre + "print_lst_selector-" + (i + 1));
                    loop_print_containers.Add(spaceNamePre + "curr_slt_printtmplt_container-" + (i + 1));

                    var item = photype_cat_slt[i];
                    var container_slt_cat = StaticTool.GetPropertySafe(item, "lst_style");
                    var container_slt_items_count = 0;
                    try
                    {
                        // A missing or non-array lst_style leaves the count at 0, so no codes are
                        // added for that page.
                        container_slt_items_count = container_slt_cat.GetArrayLength();
                    }
                    catch (Exception ex) { }
                    for (int j = 0; j < container_slt_items_count; j++)
                    {
                        loop_move_eles.Add(spaceNamePre + "container-slt-" + curr_photype.GetHashCode().ToString() + "-" + (i + 1) + "-" + (j + 1));
                        loop_move_toread.Add(spaceNamePre + "container-slt-" + curr_photype.GetHashCode().ToString() + "-" + (i + 1) + "-" + (j + 1) + "-bg");
                    }
                }

                // The "-bg" codes joined with commas become the target list of the hide parameter.
                var hide_codes = string.Join(",", loop_move_toread);
                StaticToolPart.SetPropertyValue(StaticTool.Get(id_object_insolu_dict, spaceNamePre + "id-p-hide-lst-after-stylepageremoved"), p_param_target_uicode, hide_codes);








                // The serialized group template is cached once from the first screen that has the
                // item. Later screens see a non-empty string and skip.
                if (string.IsNullOrWhiteSpace(item_style_template_jstr))
                {

                    if (uicode_item_insolu_dict.ContainsKey(spaceNamePre + "content_group_[groupno]"))
                    {
                        uiitem_base item = StaticTool.Get(uicode_item_insolu_dict, spaceNamePre + "content_group_[groupno]");
                        if (item != null) item_style_template_jstr = JsonConvert.SerializeObject(item);
                    }
                }

            }



            #region 分类页面菜单
            // Runs on the UI dispatcher and only fills the device status image when it is still
            // empty, so an already loaded image is kept.
            if (UI_INST_Uwp.curr_win_uwp.viewboxRoot != null)
            {
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.viewboxRoot, () =>
                {
                    try
                    {
                        if (UI_INST_Uwp.curr_win_uwp?.uC_DeviceStatusBar != null && UI_INST_Uwp.curr_win_uwp?.uC_DeviceStatusBar.imgDeviceStatus != null)
                        {
                            if (UI_INST_Uwp.curr_win_uwp.uC_DeviceStatusBar.imgDeviceStatus.Source == null)
                            {
                                UI_INST_Uwp.ToBitmapImg_Static_uwp(UI_INST_Uwp.curr_win_uwp.uC_DeviceStatusBar.imgDeviceStatus, url_plat_to_local_path(logo_device), -1);

                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }

                }, 500);


            }
            #endregion
            // Per screen: applies title colours, hides every left-menu entry and then shows the
            // current category's entry. It then replaces the content group's children with this
            // screen's category layout and fires the first container's events_after_click.
            StaticTool.begin_do_ui(async () =>
            {
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {


                    var unicolor = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, "unicolor"));
                    var unirevcolor = StaticTool.ValStr(StaticTool.GetPropertySafe(sett_glob_photype, "unirevcolor"));

                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "txt_cat_slt_title"), p_item_text_color, unicolor);
                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "txt_cat_slt_title"), p_item_bg_color, unirevcolor);



                    {
                        uiitem_base item_left_menu_photype_lst = StaticTool.Get(MainWindow.solu_code_item_dict, sname + "code-left-menu-lst-container");
                        if (item_left_menu_photype_lst != null)
                        {
                            foreach (var it in item_left_menu_photype_lst.ele_childs)
                            {

                                await UI_INST_Uwp.SetPropertyValue_With_VisibleBegin(it, p_item_visible, false);//visible标记为属性设置动作故需要异步画面

                            }

                            var keycurr = sname + "code-left-menu-lst-" + (curr_photype.GetHashCode()).ToString();

                            await UI_INST_Uwp.SetPropertyValue_With_VisibleBegin(StaticTool.Get(MainWindow.solu_code_item_dict, keycurr), p_item_visible, true);//visible标记为属性设置动作故需要异步画面

                        }


                    }

                    {
                        uiitem_base item_content_group_container = StaticTool.Get(MainWindow.solu_code_item_dict, sname + "content_group_container");
                        if (item_content_group_container != null)
                        {
                            // photype_lst is indexed by screen prefix and then by category number.
                            await UI_INST_Uwp.SetPropertyValue_With_UiUpdateBegin(item_content_group_container, p_elechilds, new System.Collections.Generic.List<uiitem_base>() { photype_lst[sname][curr_photype.GetHashCode()] });//异步，自动更新画面。


                            var keycurr = sname + "container_cat-" + (curr_photype.GetHashCode()).ToString() + "_1";
                            UI_INST.do_events(new do_event_info() { do_event = eventtype.do_event_ref, do_event_param = new param_info() { target_uicode = keycurr, ref_event_name = "events_after_click" } });
                        }


                    }

                }
            }, 100);//先显示样式布局，再切换类目菜单



            #region 切换页码高亮背景

            // For each prefix, hides the element for every pho_type value and then shows the
            // current category's, so exactly one page indicator per prefix stays visible.
            StaticTool.begin_do_ui(async () =>
            {
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    foreach (var pre in new string[] { "draw-btn-lst-", "page_slt_text-", "page_slt_bg-", "page_slt_border-", "page_slt_face-" })
                    {

                        foreach (var it in Enum.GetValues(typeof(pho_type)))
                        {
                            UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + pre + ((int)it).ToString()), p_item_visible, false);

                        }

                        var keycurr = sname + pre + curr_photype.GetHashCode().ToString();
                        UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, keycurr), p_item_visible, true);

                    }

                }
            }, 800);//同时显示切换类目和图片模块。

            #endregion

            // Runs the common after hook with this method's name.
            if (!ItemExtHelper.Ext_After_Method_Common(System.Reflection.MethodBase.GetCurrentMethod().Name)) return;

        }


    }
}
