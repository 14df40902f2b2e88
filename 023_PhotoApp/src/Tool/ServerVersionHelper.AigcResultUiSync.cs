/*
 * Downloads the files of a server-side AIGC generation result and pushes them into both the WPF
 * and the UWP views of a photo group. Func_HanleServerListDown_Aigc_NewText reads the style, the
 * list index and the saved background and template keys. It then hands a GcResult to
 * Func_HanleServerListDown_Aigc_NewText_After_GetResultArr. That method swaps each server path for
 * a local path via Down_Aigc_Res and updates loading, print and layout UI on the dispatcher. It
 * then calls Func_001, which refreshes the generated images and, once the group is complete, hides
 * the loading masks. Sync_CardTextMoveLocation separately copies one item's text to every linked
 * card text element in both UI trees.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.UC;
using Path = System.IO.Path;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        #region AIGC 服务端生成结果 UI 同步（通过文件服务）
        /// <summary>
        /// 将服务端生成的 AIGC 结果下载到本地，并更新界面上对应的显示内容。
        /// </summary>
        private static async Task Func_HanleServerListDown_Aigc_NewText(GlobalInfoInst glbinfo, JsonElement jsonRoot, do_event_info ev_info)
        {
            // Collects step messages across the whole flow. It is passed by reference into the
            // follow-on methods, which append to the same builder.
            StringBuilder detailedLog = new StringBuilder();
            // These locals are passed by value into the follow-on method. The assignments made
            // there never come back here, so the catch log below always prints them as empty.
            string curr_group_code_when_gc = "";
            string curr_group_uid_when_gc = "";
            try
            {
                // Queued without waiting, so the watch may be created after the steps below have
                // already run.
                Application.Current.Dispatcher.BeginInvoke(new Action(() => Step_Watch.EnsureTaskWatchCreated(glbinfo)));

                // ===== 依次处理每一个 AIGC 风格 =====
                string aiStyle = get_and_clear_hst_info(glbinfo,ev_info.group_code, $"api_{ev_info.group_code}_aigc_style", "")!;
                // With no stored style there is nothing to process, and the "start" callback is
                // not fired.
                if (string.IsNullOrWhiteSpace(aiStyle)) return;
                glbinfo.Action_Aigc_Group_generating_inprocess?.Invoke("start");
                Loger.info_detail_group_api("API-"+ev_info.group_code+"-"+ ev_info.group_uid, "开始生成Aigc内容");

                // The server's result array is looked up under the style name plus a suffix. For
                // example, a style "s1" reads the property "s1_aigcrst".
                string ai_rst_key = $"{aiStyle}_aigcrst";
                GcResult rst = new GcResult();
                // A missing property, a non-array value or an empty array all take the no-result
                // branch. That branch still derives LstIdx and reads the same four background and
                // template keys as the main path, then only restarts the UI timers.
                if (!jsonRoot.TryGetProperty(ai_rst_key, out JsonElement ai_rst_arr) ||
                    ai_rst_arr.ValueKind != JsonValueKind.Array || ai_rst_arr.GetArrayLength() == 0)
                {
                    //没有结果了
                    rst.LstIdx = glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { "fullgroup_idx_sum" }).Action_Num_Inc().ToString();
                    rst.BgImgNewBefore = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_before", "")!;
                    rst.BgSkipNewBegor = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgno_newbefore_after_end", "")!;
                    rst.TplStockKey = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_template_trycache_stockkey", "")!;
                    rst.TplSkipKey = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_template_tryskip_freeskipkey", "")!;
                    // Blocks until StartAllUItimers finishes. Any failure surfaces here as an
                    // AggregateException and is handled by the catch below.
                    start_uitimer_actions();
                    return;
                }

                // Both branches derive LstIdx the same way, from the value stored for
                // "fullgroup_idx_sum". Func_001 later turns it back into an int for the
                // group-finish callback.
                rst.LstIdx = glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { "fullgroup_idx_sum" }).Action_Num_Inc().ToString();
                rst.BgImgNewBefore = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_before", "")!;
                rst.BgSkipNewBegor = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgno_newbefore_after_end", "")!;
                rst.TplStockKey = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_template_trycache_stockkey", "")!;
                rst.TplSkipKey = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bgnew_template_tryskip_freeskipkey", "")!;

                // The reused-background and template-result keys are built from the first result
                // string. For example, group "G1" with a first entry "abc" reads
                // "api_G1_aigc_bg_cache_abc".
                rst.BgImgReused = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_bg_cache_{ai_rst_arr.Str_Get_Idx(0)}", "")!;
                rst.TplResult = get_and_clear_hst_info(glbinfo, ev_info.group_code, $"api_{ev_info.group_code}_aigc_tpl_result_{ai_rst_arr.Str_Get_Idx(0)}", "")!;
                // ResultArr starts out holding the raw strings from the server. The follow-on
                // method overwrites each slot in place with a local path, so its indexes must
                // match the array order.
                for (int i = 0; i < ai_rst_arr.GetArrayLength(); i++)
                {
                    string newtext = ai_rst_arr.Str_Get_Idx(i);
                    rst.ResultArr.Add(newtext);
                }
                // From here, ResultArr always holds at least one entry.
                await Func_HanleServerListDown_Aigc_NewText_After_GetResultArr(glbinfo, jsonRoot, ev_info, detailedLog, curr_group_code_when_gc, curr_group_uid_when_gc, aiStyle, rst);

                Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid, "完成生成Aigc内容");
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so the returned task completes normally. The
                // caller cannot tell this failure from success.
                detailedLog.AppendLine($"❌ 处理 _aigcrst / _replacetxt 时出错: {ex.Message} {ex.StackTrace}");
                Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid + "-cgid:"+curr_group_code_when_gc+"-cguid:"+curr_group_uid_when_gc, "处理 _aigcrst 时出错: " + ex.Message + ", " + ex.StackTrace);
                //这时liststate还没修改
                return;
            }
        }

        /// <summary>
        /// Turns each server path in rst into a local file, rebuilds the group's UI on the
        /// dispatcher, then always finishes with Func_001, even if the UI step threw.
        /// </summary>
        private static async Task Func_HanleServerListDown_Aigc_NewText_After_GetResultArr(GlobalInfoInst glbinfo, JsonElement jsonRoot, do_event_info ev_info, StringBuilder detailedLog, string curr_group_code_when_gc, string curr_group_uid_when_gc, string aiStyle, GcResult rst)
        {
            int result_count = rst.ResultArr.Count;
            // Leaves early only when there are no results, no new background and no template
            // result. In that case only the UI timers are restarted.
            if (result_count == 0 && string.IsNullOrWhiteSpace(rst.BgImgNewBefore) && string.IsNullOrWhiteSpace(rst.TplResult))
            {
                //没有结果了
                start_uitimer_actions();
                return;
            }

            //从服务端下载主题背景
            detailedLog.AppendLine($"[信息] 开始下载主题背景 {rst.BgImgReused}");
            detailedLog.AppendLine($"[信息] 所属token {ev_info.group_token}"); 
            // Each download uses the group token and the "currEntryPath" value from ex_info. A
            // blank return leaves the field holding the server string instead of a local path.
            string fnl_rst = await Down_Aigc_Res(glbinfo, ev_info.group_token, ev_info.ex_info.GetProperty("currEntryPath").str_val_handle_nothing(), rst.BgImgReused);
            Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid, $"开始下载主题背景：fnl_rst: {fnl_rst} 下载地址 {rst.BgImgReused} 所属token {ev_info.group_token}");
            if (string.IsNullOrWhiteSpace(fnl_rst))
            {
                //skip
            }
            else
            {
                // Only a non-blank download result is converted to a local path, so a failed
                // download keeps the earlier value.
                rst.BgImgReused = FileNameHelper.localPath(fnl_rst)!;
            }


            //从服务端下载效果
            detailedLog.AppendLine($"[信息] 开始下载效果文件 {rst.TplResult}");
            detailedLog.AppendLine($"[信息] 所属token {ev_info.group_token}");
            // The template result is downloaded the same way as the background. The same rule
            // applies: a blank return keeps the server value.
            fnl_rst = await Down_Aigc_Res(glbinfo, ev_info.group_token, ev_info.ex_info.GetProperty("currEntryPath").str_val_handle_nothing(), rst.TplResult);
            Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid, $"开始下载效果文件：fnl_rst: {fnl_rst} 下载地址 {rst.TplResult} 所属token {ev_info.group_token}");

            if (string.IsNullOrWhiteSpace(fnl_rst))
            {
                //skip
            }
            else
            {
                rst.TplResult = FileNameHelper.localPath(fnl_rst)!;
            }

            //从服务端下载所有的aigc结果文件到本地
            detailedLog.AppendLine($"[信息] 开始下载 {result_count} 张 Aigc 结果图片");
            detailedLog.AppendLine($"[信息] 所属token {ev_info.group_token}");
            for (int i = 0; i < result_count; i++)
            {
                // The remote path for result i comes from glb_gc_res_map, not from ResultArr. For
                // example, group "G1", i=0 reads "api_G1_aigc_done_file_name_0".
                string key = $"api_{ev_info.group_code}_aigc_done_file_name_{i}";

                // When no map entry exists, slot i keeps the raw server string from the result
                // array.
                if (!glbinfo.glb_gc_res_map.ContainsKey(key)) continue;

                string sourcefilepath = glbinfo.glb_gc_res_map[key];
                fnl_rst = await Down_Aigc_Res(glbinfo, ev_info.group_token, ev_info.ex_info.GetProperty("currEntryPath").str_val_handle_nothing(), sourcefilepath);
                // Unlike the other downloads, there is no blank check here. Whatever Down_Aigc_Res
                // returns goes straight through FileNameHelper.localPath into the slot.
                rst.ResultArr[i] = FileNameHelper.localPath(fnl_rst)!;
            }
            Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid, "完成下载生成的结果的aigc文件");


            detailedLog.AppendLine($"[信息] 开始下载结果背景图片 {rst.BgImgNewBefore}");
            detailedLog.AppendLine($"[信息] 所属token {ev_info.group_token}");
            // Downloads the new background. A blank return keeps the server value, as with the
            // other downloads.
            fnl_rst = await Down_Aigc_Res(glbinfo, ev_info.group_token, ev_info.ex_info.GetProperty("currEntryPath").str_val_handle_nothing(), rst.BgImgNewBefore);
            if (string.IsNullOrWhiteSpace(fnl_rst))
            {
                //skip
            }
            else
            {
                rst.BgImgNewBefore = FileNameHelper.localPath(fnl_rst)!;
            }
            detailedLog.AppendLine($"[信息] 开始下载用户自定义背景 {rst.BgSkipNewBegor}");
            detailedLog.AppendLine($"[信息] 所属token {ev_info.group_token}");
            // The user-defined background follows the same keep-on-blank rule.
            fnl_rst = await Down_Aigc_Res(glbinfo, ev_info.group_token, ev_info.ex_info.GetProperty("currEntryPath").str_val_handle_nothing(), rst.BgSkipNewBegor);
            if (string.IsNullOrWhiteSpace(fnl_rst))
            {
                //skip
            }
            else
            {
                rst.BgSkipNewBegor = FileNameHelper.localPath(fnl_rst)!;
            }


            // ===== 用生成的第一张图替换 UI 显示 =====
            Loger.info_detail_group_api("API-" + ev_info.group_code + "-" + ev_info.group_uid, "开始替换UI显示");
            // Stays at 1 if an exception occurs before the assignment from ex_info below. Func_001
            // uses this value to build its mask key.
            int layout_idx = 1;
            // Set only by the downloaded-count check below. Func_001 reads it to decide whether to
            // remove the loading masks and raise the group-finish callback.
            bool gc_done_all_in_group = false;
            try
            {
                // 读取所有生成结果的本地路径
                if (string.IsNullOrEmpty(rst.TplResult) &&
                    string.IsNullOrEmpty(rst.BgImgNewBefore) &&
                    string.IsNullOrEmpty(rst.BgSkipNewBegor) &&
                    !System.IO.File.Exists(rst.BgImgReused) &&
                    rst.ResultArr.Count == 0)
                {
                    // The check uses File.Exists only for the reused background; the other fields
                    // are tested just for emptiness. Throwing jumps to the outer catch, which
                    // logs, and Func_001 still runs afterwards.
                    throw new Exception($"无本地文件替换UI，设计器未指定UI替换，跳过");
                }

                // The value chosen here is the one that the blur-suffix test and the task-name
                // trimming below both work from.
                rst.BgImgReused = rst.BgImgReused.NullOrBlankVal(rst.BgImgNewBefore) ?? rst.BgSkipNewBegor;

                StaticTool.base_uimap_element_K_FE_V__for_down_template.Replace_Key(new Dictionary<string, string>());
                StaticTool.base_uimap_element_K_FE_V__for_down_template_uwp.Replace_Key(new Dictionary<string, string>());
                StaticTool.base_uimap_element_K_FE_V__for_down.Replace_Key(new Dictionary<string, string>());
                StaticTool.base_uimap_element_K_FE_V__for_down_uwp.Replace_Key(new Dictionary<string, string>());

                //先暂时赋值。后面还有时机再次判断切换
                layout_idx = ev_info.ex_info.GetProperty("curr_layout_idx").intval_handle_nothing(1);

                // 👇新增倒计时占位背景的逻辑
                if (!rst.BgImgReused.ToLower().EndsWith(camdevice_cam.showunloaded_blur_image_formatstr))
                {
                    // Per-list-index state key. For example, group "G1", style "s1", LstIdx "5"
                    // gives "G1_s1_Groups_gc_state_LstIdx_5".
                    string gc_state_key = $"{ev_info.group_code}_{aiStyle}_Groups_gc_state_LstIdx_{rst.LstIdx}";
                    string gc_state_str = glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { gc_state_key });
                    // The stored lines are parsed into the list of results already downloaded for
                    // this list index. Then one entry per new result is appended, stamped with the
                    // current time in milliseconds.
                    List<gc_state_for_HanleServerListDown_Aigc_NewText> gc_state_arr_Has_Been_Downloaded = StaticTool.Json_Jdoc_Lines_To_List<gc_state_for_HanleServerListDown_Aigc_NewText>(gc_state_str);
                    gc_state_arr_Has_Been_Downloaded.AddRange(rst.ResultArr.Select(c => new gc_state_for_HanleServerListDown_Aigc_NewText(c, StaticTool.CurrentTimeMillis())));
                    gc_state_str = StaticTool.Json_Jdoc_List_To_Lines(gc_state_arr_Has_Been_Downloaded);
                    // Called with both a key and a value to write the extended list back under the
                    // same key.
                    glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { gc_state_key, gc_state_str });
                    // int.Parse throws on a missing or non-numeric count. That skips the whole UI
                    // block and lands in the outer catch.
                    int groupnum = int.Parse(glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { "api_edited_code_group_layout_count" }));
                    // Example: 2 stored plus 2 new results against a layout count of 4 gives 4 >=
                    // 4, so the group counts as complete.
                    if (gc_state_arr_Has_Been_Downloaded.Count >= groupnum)
                    {
                        gc_done_all_in_group = true;
                    }
                }

                // These are this method's own parameters. From here on they label the later log
                // lines and the Func_001 call with the current group.
                curr_group_code_when_gc = ev_info.group_code;
                curr_group_uid_when_gc = ev_info.group_uid;

                // ===== 🌟【新增】传入图层关闭与 PrintAni 控制 =====
                bool enable_prt_ani = ev_info.ex_info.GetProperty("enable_prt_ani").boolval_handle_nothing(true);
                bool enable_prt_whitebg = ev_info.ex_info.GetProperty("enable_prt_whitebg").boolval_handle_nothing(true);

                string[] codesPho = new string[] { $"{ev_info.group_code}_pho_{ev_info.group_uid}", $"{ev_info.group_code}_detail_pho_{ev_info.group_uid}" };
                string[] codesTmplate = new string[] { $"{ev_info.group_code}_template_{ev_info.group_uid}", $"{ev_info.group_code}_detail_template_{ev_info.group_uid}" };
                // The pho and live refresh codes name the UI elements whose DataContext is rebound
                // at the end of the UI block.
                string[] codesRefreshView_Pho = MainWindow.Instance.GetFullRefreshUiItemCodes(glbinfo, "pho", ev_info.group_code, ev_info.group_uid);
                string[] codesRefreshView_Live = MainWindow.Instance.GetFullRefreshUiItemCodes(glbinfo, "live", ev_info.group_code, ev_info.group_uid);

                // All layout items tied to this style. A null page list or item list gives an
                // empty list, which leaves aiitem null.
                List<System.uiitem_base> lst_layout = glbinfo.pagejsoninfoarr_all?.items?.Where(c => c.aistyle_id == aiStyle).ToList() ?? new List<uiitem_base> { };
                // Uses the same "template-loading-mask" suffix that Func_001 matches in its
                // "<layout>:template-loading-mask" key.
                bool multi_layout = lst_layout.Any(c => c.ext_3.EndsWith($"template-loading-mask"));
                System.uiitem_base? aiitem = lst_layout.FirstOrDefault();


                // a. 截断后缀获取任务名前缀 (例如 "zp", "zpf_tz1")
                string taskName = rst.BgImgReused;
                // Example: "C:\x\zp_bg_layer_1.jpg" becomes "C:\x\zp". The suffix branches keep
                // the directory, while the fallback branch keeps only the file name without
                // extension.
                if (taskName.EndsWith("_bg_layer_none.jpg")) taskName = taskName.Substring(0, taskName.Length - "_bg_layer_none.jpg".Length);
                else if (taskName.EndsWith("_bg_layer_1.jpg")) taskName = taskName.Substring(0, taskName.Length - "_bg_layer_1.jpg".Length);
                else if (taskName.EndsWith("_whitebg_aftscrcap.jpg")) taskName = taskName.Substring(0, taskName.Length - "_whitebg_aftscrcap.jpg".Length);
                else taskName = Path.GetFileNameWithoutExtension(taskName);

                // b. 获取支付信息
                PayInfo payinfo = StaticTool.Get_PayInfoObj(glbinfo, ev_info.paramssz, ev_info.ex_info);

                // c. 生成打印进度核心参数
                string msg = "请稍等";
                bool curr_pay_by_ui = true; 

                // Queued on the dispatcher and awaited, so the code after this block runs after
                // these UI changes are applied.
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // The disabled set is rebuilt for this group only, with its two
                        // printstep_0 entries.
                        UI_INST.PaySuccess_FreePoint_Disabled.Clear();
                        UI_INST.PaySuccess_FreePoint_Disabled.Add($"printstep_0_{ev_info.group_code}_in");
                        UI_INST.PaySuccess_FreePoint_Disabled.Add($"printstep_0_{ev_info.group_code}_as_copyin");

                        foreach (KeyValuePair<uiitem_base, UC_PrintAni> kvp in UI_INST_Uwp.item_printani_dict)
                        {
                            kvp.Value.SetAniEnable(enable_prt_ani);
                            kvp.Value.SetWhiteBgEnable(enable_prt_whitebg);
                        }
                        // Fired with 0 before any layout changes are made.
                        glbinfo.TaskFinish_Group_NoHistory_BeforeFinished?.Invoke(0);

                        if (aiitem != null)
                        {
                            // Blocks the UI thread until the hook returns its photo count. The
                            // value is stored in the shared Current_Layer_Num, which the code
                            // after the awaited block reads.
                            Current_Layer_Num = Task.Run(async() => await GetPhotoNumFromHook(StaticTool.Get_PayInfoObj(glbinfo, ev_info.paramssz, ev_info.ex_info))).Result;
                            Program.opencv_funcs.Proc_ExecuteOnUIRunning(() => UI_INST.AutoChangeLayout_MultiPhoto(glbinfo, codesPho, aiitem, Current_Layer_Num, in multi_layout));

                            if (!string.IsNullOrWhiteSpace(ev_info.ex_info.GetProperty("ishowimgloading_ui_name").str_val_empty_nothing()))
                            {
                                string ishowloading = ev_info.ex_info.GetProperty("ishowimgloading_ui_name").str_val_handle_nothing();
                                // The prefix is added only when it is missing. For example, "a"
                                // becomes "ishowimgloading_ui_a", and an already prefixed name is
                                // kept as is.
                                if (!ishowloading.StartsWith("ishowimgloading_ui_")) ishowloading = "ishowimgloading_ui_" + (ishowloading);

                                UI_INST.RecalcisShowLoadingUiState(glbinfo, msg, ishowloading);
                                // An explicit loading UI name overrides the rule lookup, so the
                                // shared ishowloading_ui is cleared.
                                ishowloading_ui = null;
                            }
                            else
                            {
                                MainWindow.ChangeShowLoadingRule(glbinfo,aiitem, ev_info.paramssz);
                                // Takes the first positive number in ext_str split on '_'. For
                                // example, "2_1" gives 2. The ?? 1 applies only when ext_str is
                                // null, so "0_0" yields 0.
                                int curr_pho_num = aiitem.ext_str?.Split('_')?.Select(c => StaticTool.ValInt(c))?.Where(c => c > 0)?.FirstOrDefault() ?? 1;
                                // The photo count captured at start wins when it is positive.
                                int photo_num = GlobalInfoInst.curr_total_photo_num_when_start > 0 ? GlobalInfoInst.curr_total_photo_num_when_start : curr_pho_num;
                                string uicode = aiitem.ext_str ?? "1_1";
                                // Pads the code with one "_1" per missing photo. For example,
                                // "1_1" with 1 current photo and 3 in total becomes "1_1_1_1".
                                while (curr_pho_num < photo_num)
                                {
                                    uicode += "_1";
                                    curr_pho_num++;
                                }

                                // Finds the loading rule whose value equals the padded code. The
                                // result is null when no rule matches.
                                ishowloading_ui = glbinfo.img_loading_judge_ui_rules.Where(c => c.Value == uicode)?.Select(c => c.Key)?.FirstOrDefault();
                                UI_INST.RecalcisShowLoadingUiState(glbinfo, msg, ishowloading_ui);

                                Show_ChildLayerVideoClip();
                            }

                            // Stored as an empty string when the layout has no work directory.
                            ev_info.ex_info.SetProperty($"pho_work_dir", aiitem.pho_work_dir ?? "");
                        }

                        // Runs the print-or-pay step for each item clicked in this group, one at a
                        // time, blocking the UI thread on each. now_begin_print is reset after
                        // every item.
                        foreach (string itemid in UI_INST.group_code_clicked_itemid_when_conditionsatisfied_dict.GetValueOrDefault(ev_info.group_code, new List<string> { }))
                        {
                            (Task.Run(async () => await Print_UserInfo_UI_Or_Pay(glbinfo, itemid, ev_info))).Wait();
                            MainWindow.now_begin_print = false;
                        }

                        // The tag labels this batch of queued tasks before HanleTasksArr runs them
                        // through Func_009.
                        Cache_HanleTasksArr_Tag = "更新生成图状态 _aigcrst";
                        HanleTasksArr((bg_task) => { Func_009(glbinfo, (Action)bg_task); });
                        // A non-positive count from the hook is forced to 1. The wide offset,
                        // loading rule, highlight and loading state are then reset from
                        // camdevice_cam.
                        if (Current_Layer_Num <= 0)
                        {
                            Current_Layer_Num = 1;
                            Mouse_Hook.SetWideOffsetRule(glbinfo, camdevice_cam.payinfo, camdevice_cam.process_info.GetProperty("wide_offset"));
                            MainWindow.ChangeShowLoadingRule(glbinfo, camdevice_cam.load_from_uiitem, camdevice_cam.payinfo, MainWindow.ProEnterValue(camdevice_cam.process_info.GetProperty("show_loading_whentakephoto")));
                            UI_INST.show_highlight_block_for_UI_Running_And_Img_Loading(glbinfo, camdevice_cam.payinfo, false);
                            UI_INST.RecalcisShowLoadingUiState(glbinfo, "");
                        }

                        // Recomputes the photo numbers the same way as above, because the branch
                        // that set them may not have run.
                        if (lst_layout.Any())
                        {
                            int curr_pho_num = aiitem?.ext_str?.Split('_')?.Select(c => StaticTool.ValInt(c))?.Where(c => c > 0)?.FirstOrDefault() ?? 1;
                            int photo_num = GlobalInfoInst.curr_total_photo_num_when_start > 0 ? GlobalInfoInst.curr_total_photo_num_when_start : curr_pho_num;

                            UI_INST.AutoChangeText_MultiPhoto(glbinfo, codesTmplate, in payinfo, in photo_num, in curr_pho_num, lst_layout, in multi_layout, useEditCodeFlag: true);
                        }

                        // Rebinds the DataContext of every element registered under each pho
                        // refresh code. Codes missing from the map are skipped.
                        if (codesRefreshView_Pho.Length > 0)
                        {
                            foreach (string code in codesRefreshView_Pho)
                            {
                                if (UI_INST.uielement_uiitem_uicode_fe.ContainsKey(code))
                                {
                                    foreach (var fe in UI_INST.uielement_uiitem_uicode_fe[code])
                                    {
                                        fe.Rebind_DataContext_For_Refresh();
                                    }
                                }
                            }
                        }

                        // Does the same rebinding for the live refresh codes.
                        if (codesRefreshView_Live.Length > 0)
                        {
                            foreach (string code in codesRefreshView_Live)
                            {
                                if (UI_INST.uielement_uiitem_uicode_fe.ContainsKey(code))
                                {
                                    foreach (var fe in UI_INST.uielement_uiitem_uicode_fe[code])
                                    {
                                        fe.Rebind_DataContext_For_Refresh();
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex_ui)
                    {
                        // UI errors are only logged. The outer flow still goes on to store the
                        // layer number and run the tasks.
                        Loger.error(ex_ui);
                    }
                }));

                // Not awaited, so the UWP print animation flags may be applied after the values
                // below are stored.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        foreach (KeyValuePair<uiitem_base, UC_PrintAni_Uwp> kvp in UI_INST_Uwp.item_printani_dict)
                        {
                            kvp.Value.SetAniEnable(enable_prt_ani);
                            kvp.Value.SetWhiteBgEnable(enable_prt_whitebg);
                        }
                    }
                    catch (Exception ex_uwp)
                    {
                        Loger.error(ex_uwp);
                    }
                }));

                detailedLog.AppendLine($"[信息] 编排后结果生效...");
                // Current_Layer_Num has been set by the dispatcher block awaited above.
                SetGlobalValueEx(ev_info.ex_info, "curr_layer_num", Current_Layer_Num);
                SetGlobalValueEx(ev_info.ex_info, "photoNum", Current_Layer_Num);
                SetGlobalValueEx(ev_info.ex_info, "virtual_source_file_name", virtual_source_file_name);
                SetGlobalValueEx(ev_info.ex_info, "real_source_file_name", real_source_file_name);
                // Runs the queued tasks only after the global values above are set.
                await HanleTasks();

                detailedLog.AppendLine($"[信息] 操作UI成功");
            }
            catch (Exception ex)
            {
                // Any failure from the no-file check onward ends here. The method then still calls
                // Func_001.
                detailedLog.AppendLine($"[警告] 替换UI时发生异常: {ex.Message}");
                detailedLog.AppendLine($"[警告] 异常堆栈: {ex.StackTrace}");
                Loger.info_detail_group_api("API-" + curr_group_code_when_gc + "-" + curr_group_uid_when_gc, $"替换UI时发生异常：{ex.Message}，{ex.StackTrace}");
            }

            await Func_001(glbinfo, aiStyle, detailedLog, rst, curr_group_code_when_gc, curr_group_uid_when_gc, layout_idx, gc_done_all_in_group);


            Loger.info_detail_group_api("API-" + curr_group_code_when_gc + "-" + curr_group_uid_when_gc, "完成替换UI显示");
            return;
        }

        /// <summary>
        /// Runs StartAllUItimers on the thread pool and blocks the caller until it finishes.
        /// Task.Yield makes the timer start run after Task.Run returns rather than inline.
        /// </summary>
        private static void start_uitimer_actions()
        {
            (Task.Run(async () => { await Task.Yield(); await StartAllUItimers(); })).Wait();
        }

        /// <summary>
        /// Refreshes every image bound to the style, first in WPF and then in UWP, each through a
        /// blocking Invoke. When gc_done_all_in_group is set it also collapses the loading masks
        /// for layout_idx. It then raises the count-change callback and, if the group is complete,
        /// the finish callback.
        /// </summary>
        private static async Task Func_001(GlobalInfoInst glbinfo, string aiStyle, StringBuilder detailedLog, GcResult rst, string curr_group_code, string curr_group_uid, int layout_idx, bool gc_done_all_in_group)
        {
            List<uiitem_base> eles_to_updatesource = glbinfo.pagejsoninfoarr_all?.items?.Where(c => c.aistyle_id == aiStyle).ToList() ?? new List<uiitem_base> { };
            // Only the first result is applied to the preview layers; an empty ResultArr gives "".
            string done_file_name = rst.ResultArr.FirstOrDefault() ?? "";
            // Example: layout_idx 2 gives the key "2:template-loading-mask".
            string mask_key = layout_idx.ToString() + ":template-loading-mask";

            // 更新 WPF 界面上的生成图
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    foreach (uiitem_base item in eles_to_updatesource)
                    {
                        StaticTool.do_update_imgsource_nocache(item, out string _);
                        MainWindow.ApplyAiImageLayersToPreview(item, glbinfo, done_file_name, false);
                    }
                    if (gc_done_all_in_group)
                    {
                        // Matches masks from the shared static list and from the registered WPF
                        // elements by the same ext_3 key.
                        List<uiitem_base> lst_mask = group_layout_idx_loading_mask_whengc.Where(c => c.ext_3 == mask_key).ToList();
                        List<FrameworkElement> lst_mask_fe = UI_INST.uielement_uiitem_id_fe.Values.Where(c => c.DataContext is uiitem_base && (c.DataContext as uiitem_base).ext_3 == mask_key).ToList();
                        foreach (FrameworkElement fe in lst_mask_fe)
                        {
                            // A width of 0 hides the mask element without removing it.
                            fe.Width = 0;
                        }
                        foreach (uiitem_base mask in lst_mask)
                        {
                            // A parent_uicode missing from the map throws KeyNotFoundException.
                            // The catch below then skips the remaining masks.
                            foreach (FrameworkElement fe in UI_INST.uielement_uiitem_uicode_fe[mask.parent_uicode])
                            {
                                uiitem_base parent = fe.DataContext as uiitem_base;
                                if (parent.ele_childs != null && parent.ele_childs.Any())
                                {
                                    FrameworkElement child_fe = UI_INST.uielement_uiitem_id_fe[parent.ele_childs[0].id];
                                    // In WPF both the element's Effect and the model's effect_name
                                    // are cleared. The UWP branch clears only effect_name.
                                    child_fe.Effect = null;
                                    parent.ele_childs[0].effect_name = "";
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    detailedLog.AppendLine($"[警告] UI更新时发生异常: {ex}");
                    detailedLog.AppendLine($"[警告] 异常堆栈: {ex.StackTrace}");
                    Loger.info_detail_group_api("API-" + curr_group_code + "-" + curr_group_uid, $"UI更新发生异常：{ex.Message}，{ex.StackTrace}");
                }
            });

            // 更新 UWP 界面上的生成图
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    foreach (uiitem_base item in eles_to_updatesource)
                    {
                        // The UWP refresh uses the same item list and first result as the WPF pass
                        // above.
                        StaticTool.do_update_imgsource_nocache_uwp(item, null);
                        MainWindow.ApplyAiImageLayersToPreview(item, glbinfo, done_file_name, true);
                    }
                    if (gc_done_all_in_group)
                    {
                        List<uiitem_base> lst_mask = group_layout_idx_loading_mask_whengc.Where(c => c.ext_3 == mask_key).ToList();
                        List<global::Windows.UI.Xaml.FrameworkElement> lst_mask_fe = UI_INST_Uwp.uielement_uiitem_id_fe.Values.Where(c => c.DataContext is uiitem_base && (c.DataContext as uiitem_base).ext_3 == mask_key).ToList();
                        foreach (global::Windows.UI.Xaml.FrameworkElement fe in lst_mask_fe)
                        {
                            fe.Width = 0;
                        }
                        foreach (uiitem_base mask in lst_mask)
                        {
                            foreach (global::Windows.UI.Xaml.FrameworkElement fe in UI_INST_Uwp.uielement_uiitem_uicode_fe[mask.parent_uicode])
                            {
                                uiitem_base parent = fe.DataContext as uiitem_base;
                                if (parent.ele_childs != null && parent.ele_childs.Any())
                                {
                                    parent.ele_childs[0].effect_name = "";
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    detailedLog.AppendLine($"[警告] UWP UI更新时发生异常: {ex}");
                    detailedLog.AppendLine($"[警告] 异常堆栈: {ex.StackTrace}");
                    Loger.info_detail_group_api("API-" + curr_group_code + "-" + curr_group_uid, $"UWP UI更新发生异常：{ex.Message}，{ex.StackTrace}");
                }
            });

            // Fired on every call, whether or not the group is complete.
            Application.Current.Dispatcher.Invoke(() => glbinfo.Action_Aigc_Done_CountChange?.Invoke());
            if (gc_done_all_in_group)
            {
                // ValInt turns the stored list index back into a number for the finish callback.
                int lstnumber = StaticTool.ValInt(rst.LstIdx);
                Application.Current.Dispatcher.Invoke(() => glbinfo.Action_Aigc_Group_Finish?.Invoke(lstnumber));
            }
        }

        /// <summary>
        /// Copies item.text into every Text layer that has the "card-text-move-location" API and
        /// shares item's first ext_arr_1 entry, in the WPF tree and then the UWP tree. Each pass
        /// runs through a blocking Invoke and logs its own errors.
        /// </summary>
        internal static void Sync_CardTextMoveLocation(uiitem_base item)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    // The matching list is built first and then updated. If item.ext_arr_1 is null
                    // or empty, the predicate throws and the catch logs it.
                    List<KeyValuePair<string, FrameworkElement>> lst = UI_INST.uielement_uiitem_id_fe.Where(c => Is_CardTextMoveLocation_Of(c.Value.DataContext as uiitem_base, item)).ToList();
                    foreach (KeyValuePair<string, FrameworkElement> kvp in lst)
                    {
                        uiitem_base itm = kvp.Value.DataContext as uiitem_base;
                        // The model text is set before the element is told to redraw. An element
                        // that is not an IText makes the cast null, which throws and stops the
                        // rest of this pass.
                        itm.text = item.text;
                        (kvp.Value as IText).UpdateText(itm.text);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });

            Application.Current.Dispatcher.Invoke(() =>
            {
                try
                {
                    List<KeyValuePair<string, global::Windows.UI.Xaml.FrameworkElement>> lst = UI_INST_Uwp.uielement_uiitem_id_fe.Where(c => Is_CardTextMoveLocation_Of(c.Value.DataContext as uiitem_base, item)).ToList();
                    foreach (KeyValuePair<string, global::Windows.UI.Xaml.FrameworkElement> kvp in lst)
                    {
                        uiitem_base itm = kvp.Value.DataContext as uiitem_base;
                        // Same update for UWP elements. The value goes through object before the
                        // cast to IText.
                        itm.text = item.text;
                        ((object)kvp.Value as IText).UpdateText(itm.text);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        private static bool Is_CardTextMoveLocation_Of(uiitem_base itm, uiitem_base item)
        {
            // The null check comes first because the DataContext cast yields null for elements
            // that are not uiitem_base. An empty ext_arr_1 on the candidate is rejected before
            // indexing.
            return itm != null
                && itm.layer_type == layertype.Text
                && itm.api_lst_str == "card-text-move-location"
                && itm.ext_arr_1 != null
                && itm.ext_arr_1.Length != 0
                && itm.ext_arr_1[0] == item.ext_arr_1[0];
        }
        #endregion
    }
}
