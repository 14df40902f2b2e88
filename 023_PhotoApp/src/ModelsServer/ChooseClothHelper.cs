/*
 * Drives a garment-selection step for AI styles whose "typeParamsEanble" property is exactly "1".
 * ready_cloth_data_for_style parses the style's "typeParams" JSON into ChooseTypeGroup lists,
 * caches them in DataCache.ClothData, and hands them to the "code-slt-cloth" control on the UI
 * queue. do_ext_stop_to_slt_cloth shows the selection page and blocks its caller, polling until a
 * per-group completion flag in key_val_dict turns "true" or the wait is abandoned or taken over;
 * check_close_choose calls it when the current group has no entry in DataCache.ClothDataSlt. The
 * two CheckGcTask methods read that per-group selection back and turn it into image URL and type
 * data for outgoing tasks.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static System.GlobalInfo;

namespace PhotoApp.ModelsServer
{
    class ChooseClothHelper
    {
        /// <summary>
        /// Guards _activeClothWaitKey, which the polling loop reads and its finally block resets.
        /// </summary>
        private static readonly object _clothStopLocker = new object();
        /// <summary>
        /// Wait key of the most recent blocking selection; a newer call overwrites it, which makes
        /// any earlier loop see a mismatch and return false. Empty while no wait is active.
        /// </summary>
        private static string _activeClothWaitKey = string.Empty;

        /// <summary>
        /// Subscribes OnClickBackAigc to the "click-code-back-aigc" message, so it must run before
        /// that message is raised for the handler to fire.
        /// </summary>
        public static void InitEvent()
        {
            MsgManager.AddActionToSubscriber("click-code-back-aigc", new Action(OnClickBackAigc));
        }

        

        /// <summary>
        /// Re-shows the "ui-pho-bg-bottom" bar that do_ext_stop_to_slt_cloth hides, but only when
        /// the current style uses garment selection; the animation is queued on the UI thread with
        /// a delay argument of 50.
        /// </summary>
        public static void OnClickBackAigc()
        {
            var ginfo = GlobalInfo.Instance;
            var styleName = StaticTool.Get(ginfo.key_val_dict, "curr-ai-style-param-name");
            // Only the exact string "1" enables the step; any other value, including null, returns
            // early.
            bool selcloth = DataCache.get_style_property(styleName, "typeParamsEanble")=="1";
            if (!selcloth) return;

            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var fe_bar = UI_INST_Uwp.uielement_uiitem_uicode_fe["ui-pho-bg-bottom"].First();
                AnimationHelper_Uwp.Show_FromBottom_With_Opacity_Scale(fe_bar, 0, 60, 1, 1);
            }, 50);
        }


        /// <summary>
        /// Copies the current group's selection into every task. Example: two selected items with
        /// URLs a and b and types "0" and "1", and three entries in lsts_url, give each task
        /// extImgUrl ["a,b","a,b","a,b"] and extImgType ["0,1","0,1","0,1"]. Tasks stay unchanged
        /// when there is no selection or lsts_url is empty, and exceptions are logged instead of
        /// thrown.
        /// </summary>
        public static void CheckGcTask_Cloth_Ai_1(GlobalInfoInst glbinfo,List<string> lsts_url,List<Tool.GcTask> curr_gctasks_to_api)
        {
            try
            {
                if (DataCache.ClothDataSlt.ContainsKey(glbinfo.curr_group_uid) &&
                   DataCache.ClothDataSlt[glbinfo.curr_group_uid] != null &&
                   DataCache.ClothDataSlt[glbinfo.curr_group_uid].Any() &&
                   lsts_url.Count > 0)
                {
                    var lst_img = DataCache.ClothDataSlt[glbinfo.curr_group_uid].Select(a => a.TitleImgPathUrl).ToList();
                    var lst_img_type = DataCache.ClothDataSlt[glbinfo.curr_group_uid].Select(a => a.TitleImgType).ToList();
                    var tag = string.Join(",", lst_img);
                    var tag_att = string.Join(",", lst_img_type);

                    // Array length follows lsts_url, not the task count, and every slot holds the
                    // same joined string.
                    var tag_arr = new string[lsts_url.Count];
                    var tag_att_arr = new string[lsts_url.Count];
                    for (int i = 0; i < lsts_url.Count; i++)
                    {
                        tag_arr[i] = tag;
                        tag_att_arr[i] = tag_att;
                    }
                    // All tasks receive the same two array instances.
                    foreach (var task in curr_gctasks_to_api)
                    {
                        task.extImgUrl = tag_arr;
                        task.extImgType = tag_att_arr;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Same lookup as above, but returns the selection as two parallel lists of URLs and types;
        /// both stay empty when the group has no selection or the lookup throws.
        /// </summary>
        public static void CheckGcTask_Cloth_Ai_2(string curr_group_uid, out List<string> slt_lst_img, out List<string> slt_lst_img_type)
        {
            slt_lst_img = new List<string>();
            slt_lst_img_type = new List<string>();
            try
            {
                if (DataCache.ClothDataSlt.ContainsKey(curr_group_uid) &&
                   DataCache.ClothDataSlt[curr_group_uid] != null &&
                   DataCache.ClothDataSlt[curr_group_uid].Any())
                {
                    var lst_img = DataCache.ClothDataSlt[curr_group_uid].Select(a => a.TitleImgPathUrl).ToList();
                    var lst_img_type = DataCache.ClothDataSlt[curr_group_uid].Select(a => a.TitleImgType).ToList();
                    slt_lst_img = lst_img;
                    slt_lst_img_type = lst_img_type;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// Builds the selection model for the current style and initializes the control. Expected
        /// JSON: an array of groups with "icon" and "params"; each param has Required, Mult, Img
        /// and ImgList; each list entry has PromptEnable, ImgEnable, Prompt, Img and, in a grouped
        /// entry, Imgs.
        /// </summary>
        internal static void ready_cloth_data_for_style()
        {
            try
            {
                var glbinfo = GlobalInfo.Instance;
                var styleName = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                var isCloth = DataCache.get_style_property(styleName, "typeParamsEanble") == "1";
                if (!isCloth)
                {
                    return;
                }


                var lstGroup = new List<UC.UC_ChooseCloth_Uwp.ChooseTypeGroup>();
                // The cache key is per style, so later calls for the same style reuse the parsed
                // list without parsing the JSON again.
                var cacheKey = "lst-style-cloth-" + styleName;

                if (DataCache.ClothData.ContainsKey(cacheKey))
                    lstGroup = DataCache.ClothData[cacheKey] as List<UC.UC_ChooseCloth_Uwp.ChooseTypeGroup>;
                else
                {
                    var strParam = DataCache.get_style_property(styleName, "typeParams");
                    if (!string.IsNullOrWhiteSpace(strParam))
                    {

                        // Malformed JSON makes JArray.Parse throw into the outer catch, leaving
                        // the control uninitialized.
                        var jsonParam = JArray.Parse(strParam);

                        for (int i = 0; i < jsonParam.Count; i++)
                        {
                            var item = jsonParam[i];
                            var curGroup = new UC.UC_ChooseCloth_Uwp.ChooseTypeGroup();
                            var icon = (string)item["icon"];
                            curGroup.TitleImgPath = icon != null ? Tool.ServerVersionHelper.url_plat_to_local_path(icon) : null;
                            // The flag decides below whether "Imgs" sub-lists are read, and it can
                            // be cleared again if they turn out incomplete.
                            curGroup.IsGroup = i == 1;//只有当也第1组pramas时才为组
                            curGroup.ChooseTypeList = new List<UC.UC_ChooseCloth_Uwp.ChooseType>();

                            var arrParams = item["params"] as JArray;
                            // A group without "params" is skipped entirely and never added to
                            // lstGroup.
                            if (arrParams == null)
                            {
                                continue;
                            }

                            for (int j = 0; j < arrParams.Count; j++)
                            {
                                var item2 = arrParams[j];
                                var pCurGroup = new UC.UC_ChooseCloth_Uwp.ChooseType();

                                // A missing Required or Mult key makes the bool cast throw, which
                                // aborts the whole parse into the outer catch.
                                pCurGroup.SltAtLeastOne = (bool)item2["Required"];
                                pCurGroup.CanSltMulti = (bool)item2["Mult"];
                                pCurGroup.TitleImgPathUrl = (string)item2["Img"];
                                pCurGroup.TitleImgPath = Tool.ServerVersionHelper.url_plat_to_local_path((string)item2["Img"]);
                                pCurGroup.ImgItems = new List<UC.UC_ChooseCloth_Uwp.ImgItem>();
                                var imagList = item2["ImgList"] as JArray;
                                if (imagList == null)
                                {
                                    continue;
                                }

                                for (int k = 0; k < imagList.Count; k++)
                                {
                                    var item3 = imagList[k];
                                    var lstImgs = new List<string>();
                                    var lstImgsUrl = new List<string>();
                                    var lstImgType= new List<string>();
                                    if (curGroup.IsGroup)//如果是组的话
                                    {
                                        var imgsJun=item3["Imgs"] as JArray;
                                        if (imgsJun != null)
                                        {
                                            // cc advances only on non-empty Img values, so types
                                            // run "j_0", "j_1" with no gaps. Example: param index
                                            // 2 with Imgs [x, "", y] gives "2_0" and "2_1".
                                            int cc = -1;
                                            foreach (var jit in imgsJun)
                                            {
                                                var img_url=(string)jit["Img"];
                                                if (!string.IsNullOrEmpty(img_url))
                                                {
                                                    cc++;
                                                    lstImgsUrl.Add(img_url);
                                                    lstImgs.Add(FileNameHelper.absolutePath(img_url));
                                                    lstImgType.Add(j + "_" + cc);
                                                }
                                            }
                                        }
                                    }

                                    // TitleImgType is the param index j as text; the sub-image
                                    // arrays stay empty unless the group flag is set.
                                    pCurGroup.ImgItems.Add(new UC.UC_ChooseCloth_Uwp.ImgItem
                                    {
                                        EnablePromit = (bool)item3["PromptEnable"],
                                        IsImg = (bool)item3["ImgEnable"],
                                        PromitStr = (string)item3["Prompt"],
                                        TitleImgPathUrl = (string)item3["Img"],
                                        TitleImgPath = Tool.ServerVersionHelper.url_plat_to_local_path((string)item3["Img"]),
                                        TitleImgType = j.ToString(),
                                        TitleImgPathUrls=lstImgsUrl.ToArray(),
                                        TitleImgPaths=lstImgs.ToArray(),
                                        TitleImgTypes=lstImgType.ToArray()
                                    });
                                }

                                curGroup.ChooseTypeList.Add(pCurGroup);
                            }

                            // A group stays a group only if its first param's first item has at
                            // least two sub-image URLs; otherwise the flag is cleared and every
                            // item's sub-image arrays are emptied, so no partial sub-image data
                            // remains.
                            if (curGroup.IsGroup)
                            {
                                try
                                {
                                    var groupFullParams = curGroup.ChooseTypeList != null &&
                                                      curGroup.ChooseTypeList.Any() &&
                                                      curGroup.ChooseTypeList.First().ImgItems != null &&
                                                      curGroup.ChooseTypeList.First().ImgItems.Any() &&
                                                      curGroup.ChooseTypeList.First().ImgItems.First().TitleImgPathUrls != null &&
                                                      curGroup.ChooseTypeList.First().ImgItems.First().TitleImgPathUrls.Length >= 2;
                                    if (!groupFullParams)
                                    {
                                        curGroup.IsGroup = false;
                                        if (curGroup.ChooseTypeList != null)
                                        {
                                            foreach (var chooseType in curGroup.ChooseTypeList)
                                            {
                                                if (chooseType.ImgItems == null) continue;
                                                foreach (var jitem in chooseType.ImgItems)
                                                {
                                                    jitem.TitleImgPathUrls = new string[] { };
                                                    jitem.TitleImgPaths = new string[] { };
                                                    jitem.TitleImgTypes = new string[] { };
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex23)
                                {
                                    Loger.error(ex23);
                                }
                            }

                            lstGroup.Add(curGroup);
                        }
                    }
                }

                // Written back whether the list came from the cache or was just parsed; a style
                // with no typeParams caches an empty list.
                DataCache.ClothData[cacheKey] = lstGroup;


                // True only if some group has a param with at least one image item; otherwise the
                // control is left untouched.
                var cntBigGroup = lstGroup.Any(g => g.ChooseTypeList != null && g.ChooseTypeList.Any(a => a.ImgItems != null && a.ImgItems.Any()));
                if (!cntBigGroup)
                {
                    //如果参数中不包了实际的图片选项，则直接略过不做处理
                    return;
                }

                // Uses the first control registered under "code-slt-cloth"; without one, nothing
                // is shown.
                var uc_item = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth"].FirstOrDefault() as UC.UC_ChooseCloth_Uwp;
                if (uc_item == null) return;

                var typeParamsColorUI = Windows.UI.Colors.White;
                try
                {
                    // Strips "rgba", the parentheses and spaces, then splits on commas. Example:
                    // "rgba(255, 0, 0, 0.5)" gives [255, 0, 0, 0.5]. Fewer than four values fall
                    // back to opaque white, and a parse exception keeps White.
                    var clrs = StaticTool.ValStr(DataCache.get_style_property(styleName, "typeParamsColor")).ToLower().Replace("rgba", string.Empty).Replace("(", string.Empty).Replace(")", string.Empty).Split(',').Select(a => StaticTool.ValFlt(a.Trim())).ToArray();
                    if (clrs.Length < 4) clrs = new float[] { 255, 255, 255, 1 };
                    // FromArgb takes alpha first, so clrs[3] is scaled from the 0–1 range to
                    // 0–255, for example 0.5 times 255 and then rounded, while red, green and blue
                    // come from clrs[0..2].
                    typeParamsColorUI = Windows.UI.Color.FromArgb((byte)StaticTool.RoundInt(clrs[3] * 255), (byte)StaticTool.RoundInt(clrs[0]), (byte)StaticTool.RoundInt(clrs[1]), (byte)StaticTool.RoundInt(clrs[2]));
                }
                catch (Exception ex2)
                {
                    Loger.error(ex2);
                }


                // The border colour is set before InitUI builds the items; GoToDefault and the
                // alert then run on the built list.
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    uc_item.BorderThemeColor = typeParamsColorUI;
                    uc_item.InitUI(lstGroup);
                    uc_item.GoToDefault();
                    uc_item.AlertFirstInvalidCategory(false);
                }, 0);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }


        /// <summary>
        /// 确保中断当前队伍，直到用户选择了衣服
        /// </summary>
        internal static bool do_ext_stop_to_slt_cloth(System.do_event_info ev_info, System.GlobalInfoInst glbinfo = null)
        {
            // Returns true when the caller may proceed, meaning the step was skipped, the user
            // completed it, or an exception occurred; in all those cases
            // EventResult["event-excute-result-" + id] is set true. It returns false when the user
            // abandons or a newer call takes over, and leaves that entry unset.
            Loger.info("do_ext_stop_to_slt_cloth in");
            var logelse_key = "event-excute-result-" + ev_info.id;
            var waitKey = "";

            try
            {
                if (glbinfo == null) glbinfo = System.GlobalInfo.Instance;
                var curstyleid = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                if (string.IsNullOrWhiteSpace(curstyleid))
                {
                    Loger.error("选择衣服时逻辑中断，因为无法获取styleid！");
                    DataCache.EventResult[logelse_key] = true;
                    return true;
                }
                var is_cloth = DataCache.get_style_property(curstyleid, "typeParamsEanble") == "1";
                if (!is_cloth)
                {
                    Loger.info("当前风格不需要选择衣服,跳过：" + curstyleid);
                    DataCache.EventResult[logelse_key] = true;
                    return true;
                }


                var uc_item = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth"].FirstOrDefault() as UC.UC_ChooseCloth_Uwp;
                if (uc_item == null)
                {
                    Loger.info("当前风格不需要选择衣服,因为ui元素未找到,跳过：" + curstyleid);
                    DataCache.EventResult[logelse_key] = true;
                    return true;
                }

                // Runs a remove_page event on "page-slt-cloth" before the animated show queued
                // below.
                UI_INST.do_events(new List<do_event_info>
                {
                    new do_event_info
                    {
                        do_event = eventtype.remove_page,
                        do_event_param = new param_info
                        {
                            target_uicode = "page-slt-cloth",
                        }
                    }
                });

                // The queued delays of 50, 300 and 1000 order the UI steps: hide the bottom bar,
                // show the selection page, then raise the category alert. OnClickBackAigc shows
                // the bar again.
                System.StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var fe_bar = UI_INST_Uwp.uielement_uiitem_uicode_fe["ui-pho-bg-bottom"].First();
                    AnimationHelper_Uwp.Hide_ToBottom_With_Opacity_Scale(fe_bar, 300, 400, 1, 0.95f);
                }, 50);

                Loger.info("准备显示衣服选择器");
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe["page-slt-cloth"].First();
                    AnimationHelper_Uwp.Show_FromBottom_With_Opacity_Scale(fe, 100, 200, 0.95f, 1);
                    Loger.info("成功显示衣服选择器");
                }, 300);

                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    uc_item.AlertFirstInvalidCategory(true);
                }, 1000);

                var click_exit_key= "finish-clothchoose";
                // The completion flag is keyed by group uid plus "finish-clothchoose". Resetting
                // it to "false" stops an earlier completion for the same group from ending this
                // wait at once.
                var state_key= GlobalInfo.Instance.curr_group_uid + click_exit_key;
                GlobalInfo.key_val_dict[state_key] = "false";
                // A fresh GUID key per call; the loop runs only while ClothData[waitKey] is "1",
                // so removing or changing that entry ends the wait as abandoned.
                waitKey = "choose-cloth-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[waitKey] = "1";
                // Publishing the key makes this call the active one, and any earlier call still
                // polling exits with false on its next check.
                lock (_clothStopLocker)
                {
                    _activeClothWaitKey = waitKey;
                }
                while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, waitKey)) == "1")
                {
                    lock (_clothStopLocker)
                    {
                        if (_activeClothWaitKey != waitKey)
                        {
                            Loger.info("衣服选择阻塞被新实例接管，当前实例退出：" + waitKey);
                            return false;
                        }
                    }
                    // Blocks the calling thread, checking the completion flag every 100 ms; the
                    // comparison ignores case.
                    Thread.Sleep(100);
                    if (StaticTool.ValStr(StaticTool.Get(System.GlobalInfo.key_val_dict, state_key)).ToLower() == "true")
                    {
                        Loger.info("用户完成了衣服选择");
                        // On success the result is marked and the page flies out after a 200 delay
                        // before returning true.
                        DataCache.EventResult[logelse_key] = true;
                        //成功完成
                        UI_INST.do_events(new do_event_info
                        {
                            do_event = eventtype.do_animation,
                            do_event_delay = 200,
                            do_event_param = new param_info
                            {
                                target_uicode = "page-slt-cloth",
                                visible_after_event = false,
                                animation_type = ShaderEffectType.FlyToTopWithScale,
                            }
                        });
                        return true;
                    }
                };
                // Reached when the wait entry stops being "1" before the completion flag turns
                // true.
                Loger.info("用户放弃衣服选择");
                return false;
            }
            catch (Exception ex)
            {
                // Exceptions are recorded as a successful result so the event flow does not stall
                // on this step.
                DataCache.EventResult[logelse_key] = true;
                Loger.error(ex);
                return true;
            }
            finally
            {
                // Removes the wait entry and clears the active key only if it is still this call's
                // key, so a newer call's wait is not disturbed.
                try
                {
                    if (!string.IsNullOrWhiteSpace(waitKey))
                    {
                        DataCache.ClothData.Remove(waitKey);
                        lock (_clothStopLocker)
                        {
                            if (_activeClothWaitKey == waitKey) _activeClothWaitKey = string.Empty;
                        }
                    }
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                }
            }
        }

        /// <summary>
        /// 在发送任务的时候检查当前的选择衣服是否允许进行，同时禁止发送当前请求
        /// </summary>
        internal static bool check_close_choose(do_event_info ev_info, string aiStyle, GlobalInfoInst glbinfo)
        {
            // Returns false only when the style needs a selection, the group has no ClothDataSlt
            // key, and the blocking selection returns false; every other path, including an
            // exception, returns true. The key's presence alone counts, even if its list is empty.
            try
            {
                var exists_cloth_set_before = DataCache.get_style_property(aiStyle, "typeParamsEanble") == "1";
                if (exists_cloth_set_before)
                {
                    var exists_data = DataCache.ClothDataSlt.ContainsKey(glbinfo.curr_group_uid);
                    if (!exists_data)
                    {
                        Loger.info("[ClothGuard] ver-goto触发兜底选衣："
                                   + "group=" + glbinfo.curr_group_uid
                                   + ",style=" + aiStyle);
                        // Blocks this thread until the user completes, abandons, or a newer
                        // selection call takes over.
                        bool is_fi = ChooseClothHelper.do_ext_stop_to_slt_cloth(ev_info, glbinfo);
                        if (!is_fi)
                        {
                            Loger.info("[ClothGuard] ver-goto被拦截：用户未完成选衣，group="
                                       + glbinfo.curr_group_uid + ",style=" + aiStyle);
                            return false;
                        }
                        Loger.info("[ClothGuard] ver-goto兜底选衣通过：group="
                                   + glbinfo.curr_group_uid + ",style=" + aiStyle);
                        return true;
                    }
                    return true;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.error("衣服选择的兜底判断发生了异常，跳过");
                return true;
            }
        }
    }
}
