/*
 * Handles load and click events for the photo, template-selection, template-edit and print pages.
 * Each handler shows or hides UI elements, sets their left offsets or sets their image sources,
 * finding each element in MainWindow.solu_code_item_dict by a screen prefix plus a code. Each
 * handler uses GlobalInfo.Instance when no glbinfo is passed, and returns true on success or logs
 * the exception and returns false. The handlers share state through glbinfo.key_val_dict: the
 * template-loaded and remake handlers write slt-effect-no, and the edit, remake and text-selection
 * handlers read it back as a one-based slot number. Work that touches controls directly is queued
 * on the WPF dispatcher or, under UWP, handed to StaticTool.begin_do_ui.
 */
using Lib.Model;
using Lib.Trans;
using PhotoApp;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Windows.Graphics.Display;
using Windows.Graphics.Imaging;
using Windows.Media.Capture;
using Windows.Media.FaceAnalysis;
using Windows.Storage;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Media.Imaging;
using uielement = Windows.UI.Xaml.UIElement;
using XamlMedia = Windows.UI.Xaml.Media;
using XamlRender = Windows.UI.Xaml.Media;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 放主线代码转换过来的部分
    /// </summary>
    public static partial class ServerVersionHelper
    {
        #region 把主线代码询过来的
        /// <summary>
        /// 原来是index-main
        /// page-tmplate-loaded
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal static async Task<bool> do_ext_ver_block_page_pho_loaded(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // Callers may omit glbinfo; the shared singleton is then used for every read and
                // write below.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;
                // The style lookup runs inside the loop, so it is repeated for every screen prefix
                // in GlobalInfo.ScreenNamePreArr.
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    // When no style id is set yet, one is taken from the print-style list or,
                    // failing that, from the dynamic image dictionary.
                    if (string.IsNullOrWhiteSpace(aiStyle))
                    {
                        // The left-menu number is parsed to an int and matched against ext_int_2
                        // of the style entries, while the hash code of curr_photype is matched
                        // against ext_int_1.
                        var curr_groupno = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:left-menu-num}", "", glbinfo));
                        var curr_photype_tmp = glbinfo.curr_photype.GetHashCode();
                        // Only the print-style list stored under the empty key is searched, and
                        // the first entry matching both numbers wins.
                        var aiStyleItem = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno);
                        if (aiStyleItem != null)
                        {
                            aiStyle = aiStyleItem.aistyle_id;
                            Loger.error("当前风格id：" + curr_groupno + ",当前的拍照类型：：" + glbinfo.curr_photype.GetHashCode() + ",风格code:" + aiStyle);
                        }
                        else if (aicode_dynamicImg_dict.Any())
                        {
                            // With no matching style entry, the first key enumerated from
                            // aicode_dynamicImg_dict is used; if that dictionary is empty too,
                            // aiStyle keeps its blank value.
                            aiStyle = aicode_dynamicImg_dict.First().Key;
                            Loger.error("当前风格id：" + curr_groupno + ",当前的拍照类型：：：" + glbinfo.curr_photype.GetHashCode() + ",风格code:" + aiStyle);
                        }
                        // The result, blank or not, is stored under curr-ai-style-param-name in
                        // key_val_dict.
                        glbinfo.key_val_dict["curr-ai-style-param-name"] = aiStyle;
                    }

                    // The photo count is the highest zero-based takepho_idx for this style plus
                    // one, so indices 0, 1 and 2 give 3. An empty list makes Enumerable.Max throw,
                    // and the catch below turns that into a false result.
                    var count_pho_sum = (StaticTool.Get(aicode_dynamicImg_dict, aiStyle).Max(a => a.takepho_idx) + 1);
                    // Slot 1 is not toggled here. Slots 2, 3 and 4 are shown only when the count
                    // exceeds 1, 2 and 3, so a count of 3 shows the backgrounds for slots 2 and 3
                    // and hides slot 4.
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_doe_2_bg"), p_item_visible, count_pho_sum > 1, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_doe_3_bg"), p_item_visible, count_pho_sum > 2, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_doe_4_bg"), p_item_visible, count_pho_sum > 3, 0);
                    // The done markers use the same thresholds as the backgrounds above.
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_2"), p_item_visible, count_pho_sum > 1, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_3"), p_item_visible, count_pho_sum > 2, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_4"), p_item_visible, count_pho_sum > 3, 0);

                    // The delete buttons use the same thresholds again, so each slot's background,
                    // done marker and delete button stay in step.
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_2_del"), p_item_visible, count_pho_sum > 1, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_3_del"), p_item_visible, count_pho_sum > 2, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_pho_done_4_del"), p_item_visible, count_pho_sum > 3, 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Failures are logged under a key built from the current group number and group
                // uid, and the caller gets false instead of an exception.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 原来是
        /// index-main index-main-template-28
        /// page-tmplate-loaded
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal static async Task<bool> do_ext_ver_block_page_template_loaded(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;

                // Sets the flag so the next AI generation result counts as the first one again;
                // the remake handler sets the same flag.
                glbinfo.isFirstAiGcResult = true;

                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    // The AI failure panel is hidden each time this page loads.
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page-aigc-fail"), p_item_visible, false, 0);

                    // All twelve hover overlays for slots 1 to 4 are hidden first, so at most one
                    // slot is highlighted after the selection below.
                    foreach (var code in new[] {
                        sname+string.Format("template-item-1-{0}-hover",1),
                        sname+string.Format("template-item-1-{0}-hover",2),
                        sname+string.Format("template-item-1-{0}-hover",3),
                        sname+string.Format("template-item-1-{0}-hover",4),
                        sname+string.Format("template-item-1-{0}-hover-ai",1),
                        sname+string.Format("template-item-1-{0}-hover-ai",2),
                        sname+string.Format("template-item-1-{0}-hover-ai",3),
                        sname+string.Format("template-item-1-{0}-hover-ai",4),

                        sname+string.Format("template-item-1-{0}-hover-arr",1),
                        sname+string.Format("template-item-1-{0}-hover-arr",2),
                        sname+string.Format("template-item-1-{0}-hover-arr",3),
                        sname+string.Format("template-item-1-{0}-hover-arr",4),
                    })
                    {
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(code), p_item_visible, false, 0);
                    }

                    // layoutidx_aitaskexists_dict maps a zero-based layout index to whether that
                    // layout has an AI task.
                    var default_slt_idx = 0;
                    if (glbinfo.layoutidx_aitaskexists_dict.Any(a => a.Value == false))
                    {
                        // The default is the first layout without an AI task, in dictionary
                        // enumeration order. For entries {0: true, 1: false, 2: false} the index
                        // is 1 and the stored slt-effect-no is "2".
                        default_slt_idx = glbinfo.layoutidx_aitaskexists_dict.First(a => a.Value == false).Key;
                        var default_slt_num = default_slt_idx + 1;
                        glbinfo.key_val_dict["slt-effect-no"] = default_slt_num.ToString();
                        // Only the chosen slot's three hover overlays and its content panel are
                        // made visible.
                        foreach (var code in new[] {
                            sname + string.Format("template-item-1-{0}-hover", default_slt_num),
                            sname + string.Format("template-item-1-{0}-hover-ai", default_slt_num),
                            sname + string.Format("template-item-1-{0}-hover-arr", default_slt_num),
                            sname + string.Format("content-tmplt-32-ai-1-{0}",default_slt_num)
                        })
                        {
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(code), p_item_visible, true, 0);
                        }
                    }
                    else
                    {
                        // When every layout has an AI task, or the dictionary is empty, no slot is
                        // selected and "-1" is stored. The edit handler then computes index -2 and
                        // shows no content panel.
                        glbinfo.key_val_dict["slt-effect-no"] = "-1";
                        // Content panel 1 is shown and panels 2 to 4 are hidden; this call omits
                        // the fourth argument that the other calls pass as 0.
                        for (var i = 1; i <= 4; ++i)
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + string.Format("content-tmplt-32-ai-1-{0}", i)), p_item_visible, i == 1);
                    }

                    // show_remake is true only when some layout has an AI task and the free
                    // regeneration count is positive. For example, one AI layout with a count of 0
                    // gives false.
                    var count_max = GlobalInfo.plat_free_re_cg_count;
                    var need_ai = glbinfo.layoutidx_aitaskexists_dict.Any(a => a.Value == true);
                    var show_remake = need_ai && count_max > 0;
                    // The remake button is hidden here whatever show_remake is; show_remake only
                    // picks the next button's left offset below.
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "ai4-bg-btn-remake"), p_item_visible, false, 0);

                    // no_ai is the same condition that chose a default slot above, so the next
                    // button appears exactly when a slot was preselected.
                    var no_ai = glbinfo.layoutidx_aitaskexists_dict.Any(a => a.Value == false);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"), p_item_visible, no_ai, 0);
                    // Offsets are set only for the standard UI, and not when the element code is
                    // in the list from get_uicodes_customer_ui_set_fromcache_move.
                    if (!CfgHelper.is_custom_ui && CfgHelper.custom_ui_type != 4)
                    {
                        var uicode_uiset_lst = UISetFast.get_uicodes_customer_ui_set_fromcache_move();
                        if (!uicode_uiset_lst.Contains(sname + "real_1_next_tmplt"))
                        {
                            // The empty prefix gets offsets that depend on screen orientation,
                            // while any other prefix uses a single pair of values.
                            if (string.IsNullOrWhiteSpace(sname))
                            {
                                // A vertical screen uses 360 or 590 and a horizontal screen uses
                                // 802 or 1015; the larger value is chosen when show_remake is
                                // true.
                                if (!GlobalInfo.plat_is_screen_hor)
                                {
                                    if (!show_remake)
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                           p_item_left, 360, 0);
                                    }
                                    else
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                          p_item_left, 590, 0);
                                    }
                                }
                                else
                                {
                                    if (!show_remake)
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                          p_item_left, 802, 0);
                                    }
                                    else
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                          p_item_left, 1015, 0);
                                    }
                                }
                            }
                            else
                            {
                                // Prefixed screens use 275 without the remake button and 430 with
                                // it.
                                if (!show_remake)
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                      p_item_left, 275, 0);
                                }
                                else
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                      p_item_left, 430, 0);
                                }
                            }
                        }
                    }
                }



                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Runs after the remake button is clicked. It sets the next button's offset for the empty
        /// prefix only, clears the selection when the selected slot has an AI task, and then raises
        /// do_events_2 on page_slt_printtmplat.
        /// </summary>
        internal static async Task<bool> do_ext_ver_block_page_template_btn_remake_after_click(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;
                // slt-effect-no is one-based. Subtracting 1 and clamping at 0 maps "3" to index 2
                // and "-1" to index 0.
                var sltEffectIdx = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                sltEffectIdx = Math.Max(0, sltEffectIdx);

                glbinfo.isFirstAiGcResult = true;

                // The done counter is incremented only in this local variable and is then compared
                // with the max counter to pick the next button's offset.
                var count_done = StaticTool.Get(GlobalInfo.Instance.counter_add_val_dict, "free-regc-count-done");
                var count_max = StaticTool.Get(GlobalInfo.Instance.counter_add_val_dict, "free-regc-count-max");
                // With done 1 and max 2, the incremented value 2 reaches the max, so the button
                // gets the no-remake offset, for example 360 on a vertical screen.
                ++count_done;
                // Only the empty prefix is handled here, and the braces below only scope the
                // block.
                string sname = "";
                {
                    var uicode_uiset_lst = UISetFast.get_uicodes_customer_ui_set_fromcache_move();
                    // When the code is in the customer UI list, both the offset change and the
                    // selection reset below are skipped.
                    if (!uicode_uiset_lst.Contains(sname + "real_1_next_tmplt"))
                    {
                        if (string.IsNullOrWhiteSpace(sname))
                        {
                            if (!GlobalInfo.plat_is_screen_hor)
                            {
                                // The offsets match the page-loaded handler: reaching the max uses
                                // the same values as having no remake button.
                                if (count_done >= count_max)
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                   p_item_left, 360, 0);
                                }
                                else
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                   p_item_left, 590, 0);
                                }
                            }
                            else
                            {
                                if (count_done >= count_max)
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                   p_item_left, 802, 0);
                                }
                                else
                                {
                                    await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                                   p_item_left, 1015, 0);
                                }
                            }
                        }
                        else
                        {
                            if (count_done >= count_max)
                            {
                                await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                               p_item_left, 275, 0);
                            }
                            else
                            {
                                await UI_INST_Uwp.SetPropertyValue_With_UiUpdate(MainWindow.solu_code_item_dict.Get(sname + "real_1_next_tmplt"),
                               p_item_left, 430, 0);
                            }
                        }
                        // If the selected layout has an AI task, its hover overlays are hidden and
                        // slt-effect-no is set to "0" on GlobalInfo.Instance, not on glbinfo. On a
                        // later read the edit handler computes index -1 and shows no content
                        // panel, while the text-selection handler clamps it to the first template.
                        var slt_is_ai = glbinfo.layoutidx_aitaskexists_dict.Get(sltEffectIdx);
                        if (slt_is_ai)
                        {
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + (sltEffectIdx + 1) + "-hover"), p_item_visible, false, 0);
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + (sltEffectIdx + 1) + "-hover-ai"), p_item_visible, false, 0);
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + (sltEffectIdx + 1) + "-hover-arr"), p_item_visible, false, 0);

                            GlobalInfo.Instance.key_val_dict["slt-effect-no"] = "0";
                        }
                    }
                }

                // Raises a reference event that targets page_slt_printtmplat with ref_event_name
                // do_events_2; nothing returned by do_events is checked before this method returns
                // true.
                UI_INST.do_events(new List<condition_event_info>
                {
                        new condition_event_info { events =new List<do_event_info>
                        { new do_event_info{ do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "page_slt_printtmplat", ref_event_name = "do_events_2" }, event_name = "全部重新开始生成" }
                        } }
                });

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// index-main index-main-template-34
        /// template-edit-layout-loaded
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal static async Task<bool> do_ext_ver_block_page_template_edit_loaded(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;


                // Unlike the remake handler, this index is not clamped. "2" gives 1 and shows only
                // content panel 2, while "-1" or "0" matches no panel and hides all four.
                var sltEffectIdx = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    for (var i = 1; i <= 4; ++i)
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "content-tmplt-32-ai-1-" + i), p_item_visible, i == sltEffectIdx + 1);

                    // Vertical screens show the border check and its summary and hide the face and
                    // pen items. Horizontal screens show the face items and hide the pen items,
                    // leaving check-border and page_slt_border_sum unchanged.
                    if (!GlobalInfo.plat_is_screen_hor)
                    {
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "check-border"), p_item_visible, true, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page_slt_border_sum"), p_item_visible, true, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "check-face"), p_item_visible, false, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page_slt_face_sum"), p_item_visible, false, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "check-pen"), p_item_visible, false, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page_slt_color_sum"), p_item_visible, false, 0);
                    }
                    else
                    {
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "check-face"), p_item_visible, true, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page_slt_face_sum"), p_item_visible, true, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "check-pen"), p_item_visible, false, 0);
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "page_slt_color_sum"), p_item_visible, false, 0);
                    }

                    // The template photo element is looked up with the indexer rather than Get and
                    // is given an empty file path.
                    await UI_INST_Uwp.SetPropertyValue_With_ImgSource_Cache(MainWindow.solu_code_item_dict[sname + "bd-pho-tmplate"], p_item_file_path, "", 0);
                    // The white and limit backgrounds are shown only for pho_type.证件照.
                    var show = glbinfo.curr_photype == pho_type.证件照;
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "bg-white-tmplt-content"), p_item_visible, show, 0);
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "bg-limit-tmplt-content"), p_item_visible, show, 0);
                }
                // The loading masks are collapsed by setting Width to 0 on every element whose
                // uiitem_base DataContext has an ext_3 ending in :template-loading-mask. The WPF
                // element table is used here and the UWP table in the branch below.
                if (!GlobalInfo.IsUwp)
                {
                    // BeginInvoke only queues the work, so this method goes on without waiting.
                    // The inner try/catch is needed because an exception raised later on the
                    // dispatcher cannot reach the outer catch.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // ToList takes a snapshot of the matching elements before their widths
                            // are changed.
                            var feList = UI_INST.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3.ValStr().EndsWith(":template-loading-mask")).ToList();
                            foreach (var fe in feList)
                            {
                                fe.Width = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                        }
                    }), null);
                }
                else
                {
                    // Under UWP the same work is handed to begin_do_ui with the grid container and
                    // is again guarded by its own try/catch.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => {
                        try
                        {
                            var feList = UI_INST_Uwp.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3.ValStr().EndsWith(":template-loading-mask")).ToList();
                            foreach (var fe in feList)
                            {
                                fe.Width = 0;
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                        }
                    });
                }

                // Runs after the mask removal has been queued; on the WPF dispatcher path the
                // removal may not have run yet when this call starts.
                MainWindow.RestoreAiImageLayersToPreview(glbinfo, GlobalInfo.IsUwp);

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 支付成功 调起打印前的 加载合成的图片
        /// index-main index-main-template-35
        /// template-print-layout-loaded
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal static async Task<bool> do_ext_ver_block_page_print_loaded(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var event_type = ev_info.event_ext_name;
                // 设置正确的打印模板显示 状态 页面-打印完成 关键信息：当前选择排版
                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                {
                    // The white merge-result background is shown only for pho_type.证件照.
                    var show = glbinfo.curr_photype == pho_type.证件照;
                    await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "bg-white-merge-result"), p_item_visible, show, 0);

                    // The QR print-template element is refreshed through the WPF or the UWP path,
                    // whichever matches GlobalInfo.IsUwp.
                    if (!GlobalInfo.IsUwp)
                        UI_INST.Refresh_View_Wpf(MainWindow.solu_code_item_dict[sname + "curr_qr_printtmplt"]);
                    else UI_INST_Uwp.Refresh_View(MainWindow.solu_code_item_dict[sname + "curr_qr_printtmplt"]);
                }

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion


        #region 以下是uwp的三方平台
        /// <summary>
        /// 专门为ext_events（template-edit-layout-loaded）服务的，直接copy同名方法的代码到这里 
        /// 如果遇到提示获取不到 inst类 说明套死
        /// </summary>
        /// <returns></returns>
        internal static bool do_ext_select_text_all_when_layoutload(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            string event_type;
            string aiStyle;
            uiitem_base aiItem;
            List<uiitem_base> lst;
            var sltEffectIdx = 0;
            uiitem_base tplItem;
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                event_type = ev_info.event_ext_name;

                #region 根据排版是否有表单，点击ai生成之后选中表单里的文字以便直接修改
                // All the work here runs only when the hash code of the photo type equals 6; for
                // other types the method returns true without doing anything.
                if (glbinfo.curr_photype.GetHashCode() == 6)
                {
                    aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    aiItem = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    // Collects, in list order, the templates for the current space whose
                    // aistyle_id matches the current style.
                    lst = GlobalInfo.Instance.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)].Where(a => a.aistyle_id == aiStyle).ToList();
                    // The one-based slt-effect-no picks one of these templates after clamping at
                    // 0, so "3" selects lst[2]. An index past the end throws
                    // ArgumentOutOfRangeException, which the outer catch logs before returning
                    // false.
                    sltEffectIdx = (StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1);
                    sltEffectIdx = Math.Max(0, sltEffectIdx);
                    tplItem = lst[sltEffectIdx];

                    // The template's attribute-marked members are searched for the first
                    // uiitem_base whose layer_type is TextInput; if there is none, nothing more
                    // happens.
                    var textinputItem = StaticTool.SearchObjectsWithAttribute<System.uiitem_base>(tplItem).Where(a => a != null).Select(a => a as System.uiitem_base).FirstOrDefault(a => a.layer_type == layertype.TextInput);
                    if (textinputItem != null)
                    {
                        // The control is looked up on the UI thread by the text item's id plus
                        // idtag_template_rightcontent. The lookup is queued, so this synchronous
                        // method returns before it runs.
                        if (!GlobalInfo.IsUwp)
                        {
                            PhotoApp.UC.UC_TextInput textItem = null;
                            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    // If the control found is not a UC_TextInput, the as-cast
                                    // gives null and the selection is skipped.
                                    textItem = UI_INST.GetFeContent(textinputItem.id + idtag_template_rightcontent).FirstOrDefault() as PhotoApp.UC.UC_TextInput;
                                    if (textItem != null)
                                    {
                                        // All its text is selected and the box is focused before
                                        // the touch keyboard is shown, so typed input replaces the
                                        // whole text.
                                        textItem.tb.SelectAll();
                                        textItem.tb.Focus();
                                        TouchKeyBoardHelper.Show();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                                }
                            }), null);
                        }
                        else
                        {

                            PhotoApp.UC.UC_TextInput_Uwp textItem = null;
                            StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                            {
                                try
                                {
                                    // The UWP branch looks up UC_TextInput_Uwp with the same id
                                    // and selects all its text before showing the touch keyboard.
                                    textItem = UI_INST_Uwp.GetFeContent_Uwp(textinputItem.id + idtag_template_rightcontent).FirstOrDefault() as PhotoApp.UC.UC_TextInput_Uwp;
                                    if (textItem != null)
                                    {
                                        textItem.tb.SelectAll();
                                        TouchKeyBoardHelper.Show();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                                }
                            });
                        }
                    }
                }
                #endregion

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion

    }
}
