/*
 * Handles extension events in a style and layout selection flow. It can load templates for a photo
 * type, or poll a server task list for an AI image task that matches the current group and
 * republish it as an "aigc-server-success" event. It also shows or hides per-slot loading
 * indicators on every screen, and decides after "next" whether to skip the layout page or open it.
 * A set of thin wrappers forwards style switching to a common routine with a mode number. The
 * handlers share the GlobalInfoInst they are given (falling back to GlobalInfo.Instance), the
 * static style and template lists keyed by space name, and the per-screen UI item dictionary.
 * Exceptions are logged under the "API-{group no}-{group uid}" tag and reported as false.
 */
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {

        #region do_ext_slt_one_photype

        /// <summary>
        /// 扩展事件-自动选择一张模板
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_slt_one_photype(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Everything sits in one try, so a failure in template loading is logged against the
            // current group and turned into a false return instead of reaching the caller.
            try
            {
                // Callers may leave out the instance. The global singleton is used instead, and
                // the catch block relies on this non-null value when it builds its log tag.
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                var event_type = ev_info.event_ext_name;

                // Any other extension name skips the work and still returns true, so unrelated
                // names count as handled.
                if (event_type == "slt-one-photype")
                {
                    // No progress callback; template images already on disk are not downloaded
                    // again.
                    load_template_by_photype(null, 0, 0, 0, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                // The error is written twice: once to the general error log, and once to the
                // group-scoped log with the stack trace.
                Loger.error(ex);
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion



        #region GetAIImgTask      
        /// <summary>
        /// Polls the client task list every five seconds and blocks the calling thread between
        /// polls. It stops in three cases: an empty response, an empty data list (which clears
        /// IsClienttask), or a task for the current group whose json holds the image placeholder,
        /// which is published as a success event. In every other case, including a failed
        /// deserialization or a task without the placeholder, the loop keeps going.
        /// </summary>
        internal static void GetAIImgTask(GcTask gctask, GlobalInfoInst ginfo)
        {
            string rspJson = "";
            while (true)
            {
                // Only the returned JSON decides what happens next; the state value is not
                // consulted.
                var state = SecHelper.GetCommon(PlatHelper.url_device_clienttasklist, "", out rspJson);
                if (string.IsNullOrEmpty(rspJson))
                {
                    Loger.info("获取AI合成任务Json返回值为空,GetAIImgTask中断"); //返回值null代表没有AB合成任务
                    return;
                }
                var taskList = JsonConvert.DeserializeObject<ClientTaskListModel>(rspJson);
                // A null deserialization result or a null data list is skipped here and by the
                // check below, so polling goes on. An empty list
                // is treated as "no client task" and clears IsClienttask before returning.
                if (taskList != null && taskList.data != null && taskList.data.Count() == 0)
                {
                    ginfo.IsClienttask = false;
                    return;
                }
                // A response that has data but is not marked success falls through to the sleep
                // and is polled again.
                if (taskList != null && taskList.success && taskList.data != null)
                {
                    // The task is matched by comparing taskId with the current group uid, and only
                    // the first match is considered.
                    var item = taskList.data.FirstOrDefault(a => a.taskId == ginfo.curr_group_uid);
                    if (item != null)
                    {
                        // The check is a plain substring search for the literal placeholder text.
                        // A matching task without it is left alone and polled again after the
                        // sleep.
                        if (item.json.Contains("{input:\"$img$\"}"))
                        {
                            // Always true at this point, because the enclosing condition has
                            // already required taskList.success.
                            var bosuccess = taskList.success;
                            ginfo.SecondaiID = item.id;
                            // The queue must hold at least one entry. Its first entry needs at
                            // least three underscore-separated parts: "q_2_5" gives LstIdx 2 and
                            // EleIdx 5. An empty queue or a shorter key throws here, and no local
                            // catch handles it.
                            var queueKeyParts = ginfo.gc_task_ele_queue_dict.First().Split('_');
                            // The server image URL goes into a single image entry with Audit 1 and
                            // is also copied to ImgUrl, so readers of either field get the same
                            // image.
                            GcResult gcres = new GcResult
                            {
                                Images = new List<GcResultItem>
                                    { new GcResultItem { ImageUrl = item.imgUrl, Audit = 1} },
                                ImgUrl = item.imgUrl,
                                LstIdx = queueKeyParts[1].ValInt(),
                                EleIdx = queueKeyParts[2].ValInt(),
                                IsSimulate = true
                            };
                            // Subscribers receive the data array as result, success flag,
                            // instance, in that order, so handlers that index into it depend on
                            // this layout.
                            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info()
                            { do_event = eventtype.event_ext, event_ext_name = "aigc-server-success", subscriber_data = new object[] { gcres, bosuccess, ginfo } });
                            // Both the instance flag and the shared cache entry are set. The cache
                            // entry is keyed by the resolved "{mergename}" name, so later lookups
                            // by that name see a client task.
                            ginfo.IsClienttask = true;
                            DataCache.IsClienttask[FileNameHelper.GetFmtName("{mergename}", "", ginfo)] = true;
                            return;
                        }
                    }
                }
                // Five-second pause before the next poll. There is no retry limit, so polling
                // lasts as long as responses keep falling through.
                Thread.Sleep(5000);
            }
        }
        #endregion

        /// <summary>
        /// 扩展事件-更改UI，突出显示：点击某个位置后，某几个位置的ui变化成什么样
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_aigc_remake_ext(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // For every screen prefix and slots 0 to 3, shows the "loading-1-(i+1)" item when slot
            // i exists among the current style's layouts and layoutidx_aitaskexists_dict marks it
            // true; otherwise it hides the item. For example, with 2 layouts and {0:true,
            // 1:false}, slot 0 shows loading, slot 1 hides, and slots 2 and 3 hide because 2 is
            // not greater than their index.
            try
            {
                #region 
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }

                var event_type = ev_info.event_ext_name;

                {
                    // Resolves the current AI style id through the same placeholder key that the
                    // next-page handler writes to.
                    var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    var aiitem = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    // Only layouts of the current style count, and their number limits which slots
                    // may show loading. A space name missing from either dictionary throws and is
                    // reported by the outer catch as false.
                    var lst_layout =
                        GlobalInfo.Instance.curr_print_tmplt_lst[ev_info.space_name.ValStr()].Where(
                            a => a.aistyle_id == aiStyle).ToList();

                    // Both branches run the same loop. Non-UWP goes through the WPF application
                    // dispatcher and reads mask elements from UI_INST; UWP goes through
                    // begin_do_ui on the grid container and reads them from UI_INST_Uwp.
                    if (!GlobalInfo.IsUwp)
                    {
                        // BeginInvoke queues the async work and returns at once, so this method
                        // returns true before the UI changes. Failures inside the lambda are only
                        // logged by the inner catch and never affect the return value.
                        Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            #region 将这两个标记hide掉, 需要在refresh_style_items 后执行
                            try
                            {
                                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                                {
                                    int tmplt_count = 0;
                                    if (lst_layout != null) tmplt_count = lst_layout.Count;//(try for lst is null)
                                    for (var i = 0; i < 4; i++)
                                    {
                                        // The brace-less nesting pairs the first else with the
                                        // inner dictionary check and the second else with the
                                        // slot-count check. Both paths hide the item; only an
                                        // existing slot with a true flag shows it.
                                        if (tmplt_count > i)
                                            if (glbinfo.layoutidx_aitaskexists_dict.ContainsKey(i) && glbinfo.layoutidx_aitaskexists_dict[i])
                                            {
                                                //显示那个loading动画
                                                await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, true);
                                                //闭合容器图
                                                var lst_to_close = UI_INST.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3 == i.ToString() + ":template-loading-mask").ToList();
                                                foreach (var item in lst_to_close)
                                                {
                                                    item.Width = (item.DataContext as uiitem_base).width_init;
                                                }
                                            }
                                            else
                                            {
                                                await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, false);
                                            }
                                        else
                                        {
                                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, false);
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "重新生成AI时发生了异常：" + ex);
                            }
                            #endregion
                        }));
                    }
                    else
                    {
                        // UWP path; the body matches the dispatcher branch above except for the
                        // source of the mask elements.
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, new Action(async () =>
                        {
                            #region 将这两个标记hide掉, 需要在refresh_style_items 后执行
                            try
                            {
                                foreach (var sname in GlobalInfo.ScreenNamePreArr)
                                {
                                    int tmplt_count = 0;
                                    if (lst_layout != null) tmplt_count = lst_layout.Count;//(try for lst is null)
                                    for (var i = 0; i < 4; i++)
                                    {
                                        if (tmplt_count > i)
                                            if (glbinfo.layoutidx_aitaskexists_dict.ContainsKey(i) && glbinfo.layoutidx_aitaskexists_dict[i])
                                            {
                                                //显示那个loading动画
                                                await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, true);
                                                //闭合容器图
                                                var lst_to_close = UI_INST_Uwp.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3 == i.ToString() + ":template-loading-mask").ToList();
                                                foreach (var item in lst_to_close)
                                                {
                                                    item.Width = (item.DataContext as uiitem_base).width_init;
                                                }
                                            }
                                            else
                                            {
                                                await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, false);
                                            }
                                        else
                                        {
                                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "loading-1-" + (i + 1).ToString()), p_item_visible, false);
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api("API" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "重新生成AI时发生了异常-：" + ex);
                            }
                            #endregion
                        }));
                    }
                }
                #endregion
                return true;
            }
            catch (Exception ex)
            {
                // Catches failures raised before the UI work is queued, such as a missing space
                // name, and reports them as false.
                Loger.info_detail_group_api("API" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "重新生成AI时发生了异常--：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 返回是否已经初始化，已经初始化了不需要显示其它页
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static async Task<bool> do_ext_ver_goto_page_after_clicknext(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Returns false when the closing check fails or no style matches; otherwise it
            // dispatches UI events and returns true. The events queued here run after this method
            // returns.
            try
            {
                #region 
                Loger.info("do_ext_ver_goto_page_after_clicknext in ");
                if (glbinfo == null)
                {
                    glbinfo = GlobalInfo.Instance;
                }
                var event_type = ev_info.event_ext_name;

                uiitem_base aiitem;
                List<uiitem_base> lst_layout;
                {
                    var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    #region 矫正
                    // Correction: if exactly one valid style exists overall, none is chosen yet,
                    // and this space has styles, the space's first style is stored and then
                    // resolved again through the formatter. For example, an empty value becomes
                    // the first aistyle_id, so the lookups below can find it.
                    if (get_all_validstyle_count() == 1 && string.IsNullOrWhiteSpace(aiStyle) && GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].Any())
                    {
                        glbinfo.key_val_dict["curr-ai-style-param-name"] = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].First().aistyle_id;
                        aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                        Loger.info("矫正后：curr-ai-style-param-name" + aiStyle);
                    }
                    #endregion

                    // The closing check gets the already corrected style id; a false result stops
                    // the flow before any lookup.
                    if (!ChooseClothHelper.check_close_choose(ev_info, aiStyle, glbinfo))
                        return false;
                    aiitem = GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    lst_layout =
                        GlobalInfo.Instance.curr_print_tmplt_lst[ev_info.space_name.ValStr()].Where(
                            a => a.aistyle_id == aiStyle).ToList();
                    // Without a matching style item the flow cannot go on. The log records the
                    // requested id and how many styles the space has.
                    if (aiitem == null)
                    {
                        Loger.error("未发现可用的aistyle，无法继续流程：" + aiStyle + "," + GlobalInfo.curr_print_style_lst[ev_info.space_name.ValStr()].Count.ToString());
                        return false;
                    }
                }
                #endregion 

                #region 一些变量
                // AI content counts as present only when the style has an entry in
                // aicode_dynamicImg_dict_ai and that entry is not empty. The ContainsKey check
                // guards the Get call.
                var exists_ai = aicode_dynamicImg_dict_ai.ContainsKey(aiitem.aistyle_id) && aicode_dynamicImg_dict_ai.Get(aiitem.aistyle_id).Any();
                // Exactly one layout: zero layouts, like two or more, leads to the selection page
                // below.
                var layout_single = lst_layout.Count == 1;
                #endregion

                //无ai服装且只有一个布局，直接选中第一个布局并进入下一步
                if (!exists_ai && layout_single)
                {
                    // Records layout 1 as the chosen effect, then on each screen marks item 1 with
                    // its hover, AI and arrow items and shows only the first AI content slot.
                    GlobalInfo.Instance.key_val_dict["slt-effect-no"] = "1";
                    foreach (var sname in GlobalInfo.ScreenNamePreArr)
                    {
                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + ((1).ToString() + "-hover")), p_item_visible, true);

                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + ((1).ToString() + "-hover-ai")), p_item_visible, true);

                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "template-item-1-" + ((1).ToString() + "-hover-arr")), p_item_visible, true);

                        await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(sname + "content-tmplt-32-ai-1-1"), p_item_visible, true);

                        foreach (var code in new string[] { sname + "content-tmplt-32-ai-1-2", sname + "content-tmplt-32-ai-1-3", sname + "content-tmplt-32-ai-1-4" })
                        {
                            await UI_INST_Uwp.SetPropertyValue_With_Visible(MainWindow.solu_code_item_dict.Get(code), p_item_visible, false);
                        }
                    }

                    // The three events are queued in order: the AI task queue is reset (marked
                    // non-asynchronous), server-side generation is started, and then the
                    // "events_after_click" list of img_real_1_next_tmplt is run to move on without
                    // a layout page.
                    UI_INST.do_events(new List<condition_event_info>(){
                   new condition_event_info()
                   {
                       events =new List<do_event_info>(){
                           new do_event_info(){do_event= eventtype.event_ext,is_asyn=false,event_name="重置ai合成任务标记队列",event_ext_name="reset-ai-gc-task-queue" },
                           new do_event_info(){do_event= eventtype.event_ext,event_ext_name="start-ai-gen-in-server" },
                         new do_event_info() {do_event =eventtype.do_event_ref,
                         do_event_param = new param_info() { target_uicode = "img_real_1_next_tmplt",ref_event_name="events_after_click"} }
                       }
                   }
               });
                }
                else
                {
                    //进入布局选择
                    UI_INST.do_events(new List<condition_event_info>(){
                   new condition_event_info()
                   {
                       events =new List<do_event_info>(){
                         new do_event_info() {do_event =eventtype.add_page,
                         do_event_param = new param_info() { target_uicode = "page_slt_printtmplat"} }
                       }
                   }
               });
                    //双屏尽可能保证改变页面
                    if (GlobalInfo.enable_screen2)
                    {
                        // With a second screen, its own prefixed page is added too, with a 100 ms
                        // event delay.
                        UI_INST.do_events(new List<condition_event_info>(){
                       new condition_event_info()
                       {
                           events =new List<do_event_info>(){
                             new do_event_info() {do_event =eventtype.add_page,do_event_delay=100,
                             do_event_param = new param_info() { target_uicode = GlobalInfo.Screen2Name+"-page_slt_printtmplat"} }
                           }
                       }
                   });
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Logged the same way as the other handlers, and false tells the caller the flow
                // did not go ahead.
                Loger.error(ex);
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                    "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        #region 风格选择
        /// <summary>
        /// 异步，选中时自动更改一次风格和选择的布局
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_next(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Mode 0. These wrappers differ only in the mode number passed on, and each returns
            // the common routine's result unchanged.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, 0);
        }
        /// <summary>
        /// 异步，同一空间内的显示项目，选择下一个(按ai)
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_next_ingroup(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Mode 1: next item within the same space, by AI.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, 1);
        }
        /// <summary>
        /// 异步，同一空间内的显示项目，选择上一个(按ai)
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_pre_ingroup(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Mode 2: previous item within the same space, by AI.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, 2);
        }
        /// <summary>
        /// 异步，同一空间内的显示项目，选择最新的AI代替
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_first_ingroup(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Mode 3: the newest AI item within the same space.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, 3);
        }
        /// <summary>
        /// 异步，选中时自动更改一次风格和选择的布局
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_pre(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Mode 4, the reverse of the mode 0 wrapper.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, 4);
        }
        /// <summary>
        /// 选择指定的风格
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_style_fastkey_slt_Select(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            // Passes the current value of BackgroundTaskManager.SelectID instead of a fixed mode,
            // so the outcome depends on what that field holds at call time.
            return do_ext_style_fastkey_slt_common(ev_info, glbinfo, BackgroundTaskManager.SelectID);
        }

        #endregion 风格选择
    }
}
