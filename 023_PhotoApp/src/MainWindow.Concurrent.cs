/*
 * Routes one UI event record either onto a named background task queue or straight to its handler.
 * OnDoEventCommon unwraps the record, lets an extension hook veto it and skips disabled records. A
 * record with a queue name is deep-copied and has brace tokens in its searchable string properties
 * resolved. The copy is then appended under a lock to a per-name list, and that list's worker
 * thread is started the first time the name is seen. A record without a queue name is mapped by
 * its event type to an EVENT_ handler from one of two tables, chosen by the display mode. The
 * handler runs synchronously or on a pool thread against a shared or merge-specific global
 * instance, then the record's follow-up events fire unless the handler already ran them.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using PhotoApp.ModelsServer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace PhotoApp
{
    public partial class MainWindow : System.Windows.Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Entry point for every configured event record. Only param[0] is used, and it must be a
        /// do_event_info. Any other elements in the array are ignored. The method returns nothing,
        /// so callers cannot tell whether the event was queued, run, skipped or unmatched.
        /// </summary>
        public void OnDoEventCommon(Object[]param)
        {
            // The try covers only the code that runs on the calling thread. A handler started on a
            // pool thread below runs outside this block, so its exceptions are not caught here.
            try
            {
                // 检查输入参数的有效性
                if (param == null || param.Length == 0)
                    return;

                // 尝试将第一个参数转换为 do_event_info 类型
                System.do_event_info ev_info = param[0] as System.do_event_info;
                // A wrong-typed first element is dropped silently with no log entry, unlike the
                // disabled case below, which is logged.
                if (ev_info == null)
                    return; // 如果转换失败，则直接返回，不继续执行后续逻辑

                // The before hook runs ahead of the enable check, so it also sees disabled
                // records. When it returns false, the record is abandoned without a log entry and
                // the after hook is never reached.
                if (!ItemExtHelper.Ext_Before_OnDoEventCommon_Events(ev_info))
                    return;

                // A record with enable == false stops here. It is neither queued nor dispatched,
                // and its events_after_done never run.
                if (ev_info.enable == false)
                {
                    // The target code is passed through the same GetFmtName formatting as the
                    // queued values. When do_event_param is null, an empty string is logged
                    // instead, so the log line never throws on a missing parameter.
                    Loger.ev("※※※跳过禁用事件：id:" + ev_info.id + ",event:" + ev_info.do_event.ToString() + ",target_code:" + (ev_info.do_event_param == null ? "" :  FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode)));

                    return;
                }
                /// 特殊事件处理，用于UI测试人员随机触控测试
                ModelsServer.SpecialProcess01.do_1(ev_info);
                // 获取事件类型
                System.eventtype event_type = ev_info.do_event;
                // 初始化返回值
                bool b = false;

                // Logged for every enabled record before the queue-or-direct decision. Each
                // executed or queued event therefore leaves one of these lines, carrying its id
                // and event type.
                Loger.ev("准备执行事件：id:" + ev_info.id + ",event:" + ev_info.do_event.ToString() + ",target_code:" + (ev_info.do_event_param == null ? "" : FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode)));

                // A record with a non-whitespace queue name is not executed here at all. It is
                // stored for the queue's worker thread, and this call returns without running any
                // handler.
                if (!string.IsNullOrWhiteSpace(ev_info.task_queue_name))//记录事件到任务队列
                {
                    // The queue gets a deep copy. Later changes to the caller's record, or the
                    // rewriting below, cannot leak between the queued entry and the original.
                    do_event_info queue_ev_info = ev_info.DeepCopy();
                    // This conversion is applied to the copy before its strings are formatted.
                    // Whatever it produces is formatted together with the record's own fields.
                    change_refevent_to_static(queue_ev_info);
                    // Collects the objects inside the copy that carry SearchableAttribute. Only
                    // those objects have their properties rewritten in the loop below.
                    var objectsWithAttribute = StaticTool.SearchObjectsWithAttribute<object, SearchableAttribute>(queue_ev_info);

                    // 对每个Object执行操作
                    //先替换参数里的带格式符

                    foreach (object obj in objectsWithAttribute)
                    {
                        // 获取所有属性（注意：这只包括公共属性）
                        PropertyInfo[] properties = obj.GetType().GetProperties();
                        // 遍历属性列表
                        foreach (PropertyInfo item in properties)
                        {
                            // 确保属性可以读写
                            if (item.GetGetMethod() != null && item.GetSetMethod() != null && item.PropertyType.Name.ToLower().Contains("string"))
                            {
                                // 对属性值中的格式符进行格式化处理
                                string updatedValue = Regex.Replace(StaticTool.ValStr(item.GetValue(obj)), @"\{[^\}]+\}",
                                    me =>
                                    {
                                        // Tokens beginning with "{change:" are returned unchanged
                                        // and stay in the queued copy as written. For example,
                                        // "{change:x}" stays as "{change:x}".
                                        if (StaticTool.ValStr(me.Value).StartsWith("{change:"))
                                            return me.Value;
                                        // Every other brace token, for example "{abc}" in
                                        // "img_{abc}.jpg", is replaced by GetFmtName of the whole
                                        // token including its braces. The rest of the string is
                                        // untouched. The value is fixed now, at enqueue time, not
                                        // when the queue later runs the event.
                                        return FileNameHelper.GetFmtName(me.Value);
                                    });

                                // 设置属性值
                                item.SetValue(obj, updatedValue);
                            }
                        }
                    }
                    // Reads the queue name before it is cleared on the copy, so the dictionary key
                    // is still the original name.
                    string taskname = queue_ev_info.task_queue_name;
                    // Blanks the name on the stored copy. If that copy is later passed back
                    // through this method, it takes the direct-dispatch branch instead of being
                    // queued again.
                    queue_ev_info.task_queue_name = "";
                    // One lock guards both task_queue_dict and taskqueeuname_thread. The list
                    // lookup, the append and the thread check then happen as one step for
                    // concurrent callers.
                    lock (task_queue_dict_locker)
                    {
                        // The first event seen for a name creates its list. Events for the same
                        // name share one list and keep the order in which callers reached this
                        // lock.
                        if (!task_queue_dict.ContainsKey(taskname))
                            task_queue_dict.Add(taskname, new List<System.do_event_info>());
                        // The copy is appended, not the caller's record. The queue therefore holds
                        // formatted snapshots.
                        task_queue_dict[taskname].Add(queue_ev_info);
                        Loger.info("向任务队列 " + taskname + " 中添加了一个任务：" + queue_ev_info.id);
                        // Only one worker thread is started per queue name. A later event for a
                        // name already in taskqueeuname_thread is just appended, and this method
                        // never removes entries from either dictionary.
                        if (!taskqueeuname_thread.ContainsKey(taskname))//尚未开启线程
                        {

                            // The lambda captures the local taskname, so each thread works on its
                            // own queue name.
                            Thread th = new Thread(() =>
                            {
                                try
                                {
                                    // An exception thrown while the queue runs ends this thread
                                    // after being logged.
                                    start_a_taskqueue(taskname);//任务执行如果发生错误，对应的事件将丢弃

                                }
                                catch (Exception ex)
                                {
                                    // Catching here keeps a failing queue from escaping as an
                                    // unhandled exception on its own thread.
                                    Loger.error(ex);
                                }
                            });
                            // The thread is started while the lock is still held. It can begin
                            // running before its entry is recorded on the next line.
                            th.Start();
                            // Recording the thread under its name is what makes the check above
                            // skip starting a second thread for the same queue.
                            taskqueeuname_thread.Add(taskname, th);
                            Loger.info("启动了一个新的队列处理： " + taskname);

                        }
                    }
                }
                else//直接处理事件
                {
                    // Stays null for any event type missing from the chosen table. In that case
                    // nothing is executed, and no follow-up events run for this record.
                    Func<do_event_info, GlobalInfoInst, bool> method = null;
                    // The display mode picks one of two lookup tables for the same event types.
                    // Shared handlers appear in both tables; the others have a _uwp variant.
                    // img_to_thumb, slt_printtemplate_changed, ele_adjust_changed,
                    // slt_solu_changed and slt_ai_changed are listed only in this first table.
                    if (!GlobalInfo.IsUwp)
                    {
                        // 根据不同的事件类型进行相应的处理
                        if (event_type == System.eventtype.img_path_changed)
                            method = EVENT_img_path_changed;
                        else if (event_type == System.eventtype.img_to_thumb)
                            method = EVENT_img_to_thumb;
                        else if (event_type == System.eventtype.update_img_source)
                            method = EVENT_update_img_source;
                        else if (event_type == System.eventtype.make_pho_result)
                            method = EVENT_make_pho_result;
                        else if (event_type == System.eventtype.printcount_lower)
                            method = EVENT_printcount_lower;
                        else if (event_type == System.eventtype.printcount_upper)
                            method = EVENT_printcount_upper;
                        else if (event_type == System.eventtype.commoncount_value)
                            method = EVENT_commoncount_value;
                        else if (event_type == System.eventtype.commoncount_lower)
                            method = EVENT_commoncount_lower;
                        else if (event_type == System.eventtype.commoncount_upper)
                            method = EVENT_commoncount_upper;
                        else if (event_type == System.eventtype.printcount_value)
                            method = EVENT_printcount_value;
                        else if (event_type == System.eventtype.make_pho_qr)
                            method = EVENT_make_pho_qr;
                        else if (event_type == System.eventtype.pho_next)
                            method = EVENT_pho_next;
                        else if (event_type == System.eventtype.print)
                            method = EVENT_print;
                        else if (event_type == System.eventtype.slt_printtemplate_changed)
                            method = EVENT_slt_printtemplate_changed;
                        else if (event_type == System.eventtype.text_changed)
                            method = EVENT_text_changed;
                        else if (event_type == System.eventtype.text_update)
                            method = EVENT_text_update;
                        else if (event_type == System.eventtype.text_selectall)
                            method = EVENT_text_selectall;
                        else if (event_type == System.eventtype.remove_page)
                            method = EVENT_remove_page;
                        else if (event_type == System.eventtype.disable_do_event)
                            method = EVENT_disable_do_event;
                        else if (event_type == System.eventtype.enable_doevent)
                            method = EVENT_enable_doevent;
                        else if (event_type == System.eventtype.do_animation)
                            method = EVENT_do_animation;
                        else if (event_type == System.eventtype.pause_animation)
                            method = EVENT_pause_animation;
                        else if (event_type == System.eventtype.resume_animation)
                            method = EVENT_resume_animation;
                        else if (event_type == System.eventtype.stop_animation)
                            method = EVENT_stop_animation;
                        else if (event_type == System.eventtype.do_events_init)
                            method = EVENT_do_events_init;
                        else if (event_type == System.eventtype.do_events_1)
                            method = EVENT_do_events_1;
                        else if (event_type == System.eventtype.do_events_2)
                            method = EVENT_do_events_2;
                        else if (event_type == System.eventtype.do_events_3)
                            method = EVENT_do_events_3;
                        else if (event_type == System.eventtype.visible)
                            method = EVENT_visible;
                        else if (event_type == System.eventtype.hide)
                            method = EVENT_hide;
                        else if (event_type == System.eventtype.media_play)
                            method = EVENT_media_play;
                        else if (event_type == System.eventtype.media_stop)
                            method = EVENT_media_stop;
                        else if (event_type == System.eventtype.gif_play)
                            method = EVENT_gif_play;
                        else if (event_type == System.eventtype.gif_stop)
                            method = EVENT_gif_stop;
                        else if (event_type == System.eventtype.audio_play)
                            method = EVENT_audio_play;
                        else if (event_type == System.eventtype.audio_stop)
                            method = EVENT_audio_stop;
                        else if (event_type == System.eventtype.event_stop)
                            method = EVENT_event_stop;
                        else if (event_type == System.eventtype.enable_click_false)
                            method = EVENT_enable_click_false;
                        else if (event_type == System.eventtype.enable_click_true)
                            method = EVENT_enable_click_true;
                        else if (event_type == System.eventtype.pho_one_pic)
                            method = EVENT_pho_one_pic;
                        else if (event_type == System.eventtype.save_name)
                            method = EVENT_save_name;
                        else if (event_type == System.eventtype.ele_adjust_changed)
                            method = EVENT_ele_adjust_changed;
                        else if (event_type == System.eventtype.pho_process_by_api)
                            method = EVENT_pho_process_by_api;
                        else if (event_type == System.eventtype.add_ele_to_ui)
                            method = EVENT_add_ele_to_ui;
                        else if (event_type == System.eventtype.add_img_to_ui)
                            method = EVENT_add_img_to_ui;
                        else if (event_type == System.eventtype.reset_operate)
                            method = EVENT_reset_operate;
                        else if (event_type == System.eventtype.reset_effect)
                            method = EVENT_reset_effect;
                        else if (event_type == System.eventtype.pen_color_changed)
                            method = EVENT_pen_color_changed;
                        else if (event_type == System.eventtype.reset_draw)
                            method = EVENT_reset_draw;
                        else if (event_type == System.eventtype.stop_real_liveview)
                            method = EVENT_stop_real_liveview;
                        else if (event_type == System.eventtype.start_real_liveview)
                            method = EVENT_start_real_liveview;
                        else if (event_type == System.eventtype.start_dir_watching)
                            method = EVENT_start_dir_watching;
                        else if (event_type == System.eventtype.stop_dir_watching)
                            method = EVENT_stop_dir_watching;
                        else if (event_type == System.eventtype.pause_real_liveview)
                            method = EVENT_pause_real_liveview;
                        else if (event_type == System.eventtype.resume_real_liveview)
                            method = EVENT_resume_real_liveview;
                        else if (event_type == System.eventtype.clear_children)
                            method = EVENT_clear_children;
                        else if (event_type == System.eventtype.do_action)
                            method = EVENT_do_action;
                        else if (event_type == System.eventtype.slt_solu_changed)
                            method = EVENT_slt_solu_changed;
                        else if (event_type == System.eventtype.page_lower)
                            method = EVENT_page_lower;
                        else if (event_type == System.eventtype.page_upper)
                            method = EVENT_page_upper;
                        else if (event_type == System.eventtype.slt_hst_changed)
                            method = EVENT_slt_hst_changed;
                        else if (event_type == System.eventtype.pho_idx_changed)
                            method = EVENT_pho_idx_changed;
                        else if (event_type == System.eventtype.slt_ai_changed)
                            method = EVENT_slt_ai_changed;
                        else if (event_type == System.eventtype.upload)
                            method = EVENT_upload;
                        else if (event_type == System.eventtype.wait_condition)
                            method = EVENT_wait_condition;
                        else if (event_type == System.eventtype.cut_area_Changed)
                            method = EVENT_cut_area_Changed;
                        else if (event_type == System.eventtype.update_cut_area)
                            method = EVENT_update_cut_area;
                        else if (event_type == System.eventtype.list_refresh)
                            method = EVENT_list_refresh;
                        else if (event_type == System.eventtype.disable_edit_mode)
                            method = EVENT_disable_edit_mode;
                        else if (event_type == System.eventtype.pagecountdown_start)
                            method = EVENT_pagecountdown_start;
                        else if (event_type == System.eventtype.pagecountdown_stop)
                            method = EVENT_pagecountdown_stop;
                        else if (event_type == System.eventtype.do_event_ref)
                            method = EVENT_do_event_ref;
                        else if (event_type == System.eventtype.counter_add)
                            method = EVENT_counter_add;
                        else if (event_type == System.eventtype.counter_reset)
                            method = EVENT_counter_reset;
                        else if (event_type == System.eventtype.keyvalue_changed)
                            method = EVENT_keyvalue_changed;
                        else if (event_type == System.eventtype.set_item_property)
                            method = EVENT_set_item_property;
                        else if (event_type == System.eventtype.new_groupno)
                            method = EVENT_new_groupno;
                        else if (event_type == System.eventtype.select_lst_item)
                            method = EVENT_select_lst_item;
                        else if (event_type == System.eventtype.pho_mul_init)
                            method = EVENT_pho_mul_init;
                        else if (event_type == System.eventtype.add_page)
                            method = EVENT_add_page;
                        else if (event_type == System.eventtype.win_size_toggle)
                            method = EVENT_win_size_toggle;
                        else if (event_type == System.eventtype.show_cfg_camera)
                            method = EVENT_show_cfg_camera;
                        else if (event_type == System.eventtype.show_cfg_solu)
                            method = EVENT_show_cfg_solu;
                        else if (event_type == System.eventtype.show_cfg_multi)
                            method = EVENT_show_cfg_multi;
                        else if (event_type == System.eventtype.none)
                            method = EVENT_none;
                        else if (event_type == System.eventtype.do_events_without_condition_inorder)
                            method = EVENT_do_events_without_condition_inorder;
                        else if (event_type == System.eventtype.test_msg)
                            method = EVENT_test_msg;
                        else if (event_type == System.eventtype.find_method)
                            method = EVENT_find_method;
                        else if (event_type == System.eventtype.publish_subscriber)
                            method = EVENT_publish_subscriber;
                        else if (event_type == System.eventtype.touch_keyboard_on)
                            method = EVENT_touch_keyboard_on;
                        else if (event_type == System.eventtype.touch_keyboard_off)
                            method = EVENT_touch_keyboard_off;
                        else if (event_type == System.eventtype.ele_focus)
                            method = EVENT_ele_focus;
                        else if (event_type == System.eventtype.event_ext)
                            method = EVENT_event_ext;
                        // Handlers run against the shared GlobalInfo.Instance by default.
                        System.GlobalInfoInst inst = GlobalInfo.Instance;
                        // A record with a non-blank aigc_mergename that is found in
                        // mergename_global_dict runs against that entry's instance instead. An
                        // unknown merge name silently falls back to the shared instance.
                        if (ev_info.aigc_mergename.IsNotNullOrEmptyOrWhiteSpace() && GlobalInfo.mergename_global_dict.ContainsKey(ev_info.aigc_mergename))
                        {
                            inst = GlobalInfo.mergename_global_dict[ev_info.aigc_mergename];
                        }

                        // Handlers come only from the table above. An unmatched type skips the
                        // rest of this branch and goes straight to the after hook.
                        if (method != null)
                        {
                            // The flag is cleared before each run so a value left over from an
                            // earlier run of the same record cannot suppress this run's
                            // follow-ups. A handler sets it to true when it has fired
                            // events_after_done itself.
                            ev_info.events_after_done_processed = false;
                            // is_asyn == false runs the handler on the calling thread. The
                            // follow-ups then run before this method returns.
                            if (ev_info.is_asyn == false)
                            {
                                // 同步执行相应方法
                                b = method(ev_info, inst);
                                // Follow-ups are skipped in two cases: the event type is listed in
                                // events_selfdo_afterdone, or the handler marked the record as
                                // already processed. This prevents events_after_done from firing
                                // twice.
                                var let = !events_selfdo_afterdone.Contains(event_type) && ev_info.events_after_done_processed == false;
                                if (let)
                                    UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);

                            }
                            else
                            {
                                // 启动异步操作
                                StaticTool.do_thread_from_pool(() => {
                                    // The handler's bool result is discarded on this path. The
                                    // follow-ups below run on the pool thread only after the
                                    // handler returns.
                                    method(ev_info, inst);

                                    // The same double-firing guard as the synchronous path,
                                    // evaluated after the handler finishes on the pool thread.
                                    // Because is_asyn is true here, the follow-ups are also
                                    // requested asynchronously.
                                    var at = !events_selfdo_afterdone.Contains(event_type) && ev_info.events_after_done_processed == false;
                                    if (at)
                                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);

                                }, 0);
                                // Control returns here as soon as the work is submitted. The after
                                // hook at the end can therefore run before this handler or its
                                // follow-ups have finished.
                                b = true; // 假设异步操作总是成功提交，实际结果依赖于你的业务逻辑
                            }

                        }
                    }
                    else if (GlobalInfo.IsUwp)
                    {
                        // 根据不同的事件类型进行相应的处理
                        if (event_type == System.eventtype.img_path_changed)
                            method = EVENT_img_path_changed_uwp;
                        else if (event_type == System.eventtype.update_img_source)
                            method = EVENT_update_img_source_uwp;
                        else if (event_type == System.eventtype.make_pho_result)
                            method = EVENT_make_pho_result;
                        else if (event_type == System.eventtype.printcount_lower)
                            method = EVENT_printcount_lower_uwp;
                        else if (event_type == System.eventtype.printcount_upper)
                            method = EVENT_printcount_upper_uwp;
                        else if (event_type == System.eventtype.commoncount_value)
                            method = EVENT_commoncount_value_uwp;
                        else if (event_type == System.eventtype.commoncount_lower)
                            method = EVENT_commoncount_lower_uwp;
                        else if (event_type == System.eventtype.commoncount_upper)
                            method = EVENT_commoncount_upper_uwp;
                        else if (event_type == System.eventtype.printcount_value)
                            method = EVENT_printcount_value_uwp;
                        else if (event_type == System.eventtype.make_pho_qr)
                            method = EVENT_make_pho_qr;
                        else if (event_type == System.eventtype.pho_next)
                            method = EVENT_pho_next;
                        else if (event_type == System.eventtype.print)
                            method = EVENT_print;
                        else if (event_type == System.eventtype.text_changed)
                            method = EVENT_text_changed_uwp;
                        else if (event_type == System.eventtype.text_update)
                            method = EVENT_text_update_uwp;
                        else if (event_type == System.eventtype.text_selectall)
                            method = EVENT_text_selectall_uwp;
                        else if (event_type == System.eventtype.remove_page)
                            method = EVENT_remove_page_uwp;
                        else if (event_type == System.eventtype.disable_do_event)
                            method = EVENT_disable_do_event;
                        else if (event_type == System.eventtype.enable_doevent)
                            method = EVENT_enable_doevent;
                        else if (event_type == System.eventtype.do_animation)
                            method = EVENT_do_animation_uwp;
                        else if (event_type == System.eventtype.pause_animation)
                            method = EVENT_pause_animation_uwp;
                        else if (event_type == System.eventtype.resume_animation)
                            method = EVENT_resume_animation_uwp;
                        else if (event_type == System.eventtype.stop_animation)
                            method = EVENT_stop_animation_uwp;
                        else if (event_type == System.eventtype.do_events_init)
                            method = EVENT_do_events_init_uwp;
                        else if (event_type == System.eventtype.do_events_1)
                            method = EVENT_do_events_1_uwp;
                        else if (event_type == System.eventtype.do_events_2)
                            method = EVENT_do_events_2_uwp;
                        else if (event_type == System.eventtype.do_events_3)
                            method = EVENT_do_events_3_uwp;
                        else if (event_type == System.eventtype.visible)
                            method = EVENT_visible_uwp;
                        else if (event_type == System.eventtype.hide)
                            method = EVENT_hide_uwp;
                        else if (event_type == System.eventtype.media_play)
                            method = EVENT_media_play_uwp;
                        else if (event_type == System.eventtype.media_stop)
                            method = EVENT_media_stop_uwp;
                        else if (event_type == System.eventtype.gif_play)
                            method = EVENT_gif_play_uwp;
                        else if (event_type == System.eventtype.gif_stop)
                            method = EVENT_gif_stop_uwp;
                        else if (event_type == System.eventtype.audio_play)
                            method = EVENT_audio_play_uwp;
                        else if (event_type == System.eventtype.audio_stop)
                            method = EVENT_audio_stop_uwp;
                        else if (event_type == System.eventtype.event_stop)
                            method = EVENT_event_stop;
                        else if (event_type == System.eventtype.enable_click_false)
                            method = EVENT_enable_click_false_uwp;
                        else if (event_type == System.eventtype.enable_click_true)
                            method = EVENT_enable_click_true_uwp;
                        else if (event_type == System.eventtype.pho_one_pic)
                            method = EVENT_pho_one_pic;
                        else if (event_type == System.eventtype.save_name)
                            method = EVENT_save_name;
                        else if (event_type == System.eventtype.pho_process_by_api)
                            method = EVENT_pho_process_by_api_uwp;
                        else if (event_type == System.eventtype.add_ele_to_ui)
                            method = EVENT_add_ele_to_ui_uwp;
                        else if (event_type == System.eventtype.add_img_to_ui)
                            method = EVENT_add_img_to_ui_uwp;
                        else if (event_type == System.eventtype.reset_operate)
                            method = EVENT_reset_operate_uwp;
                        else if (event_type == System.eventtype.reset_effect)
                            method = EVENT_reset_effect_uwp;
                        else if (event_type == System.eventtype.pen_color_changed)
                            method = EVENT_pen_color_changed;
                        else if (event_type == System.eventtype.reset_draw)
                            method = EVENT_reset_draw;
                        else if (event_type == System.eventtype.stop_real_liveview)
                            method = EVENT_stop_real_liveview;
                        else if (event_type == System.eventtype.start_real_liveview)
                            method = EVENT_start_real_liveview;
                        else if (event_type == System.eventtype.start_dir_watching)
                            method = EVENT_start_dir_watching;
                        else if (event_type == System.eventtype.stop_dir_watching)
                            method = EVENT_stop_dir_watching;
                        else if (event_type == System.eventtype.pause_real_liveview)
                            method = EVENT_pause_real_liveview;
                        else if (event_type == System.eventtype.resume_real_liveview)
                            method = EVENT_resume_real_liveview;
                        else if (event_type == System.eventtype.clear_children)
                            method = EVENT_clear_children_uwp;
                        else if (event_type == System.eventtype.do_action)
                            method = EVENT_do_action;
                        else if (event_type == System.eventtype.page_lower)
                            method = EVENT_page_lower_uwp;
                        else if (event_type == System.eventtype.page_upper)
                            method = EVENT_page_upper_uwp;
                        else if (event_type == System.eventtype.slt_hst_changed)
                            method = EVENT_slt_hst_changed;
                        else if (event_type == System.eventtype.pho_idx_changed)
                            method = EVENT_pho_idx_changed;
                        else if (event_type == System.eventtype.upload)
                            method = EVENT_upload_uwp;
                        else if (event_type == System.eventtype.wait_condition)
                            method = EVENT_wait_condition;
                        else if (event_type == System.eventtype.cut_area_Changed)
                            method = EVENT_cut_area_Changed;
                        else if (event_type == System.eventtype.update_cut_area)
                            method = EVENT_update_cut_area_uwp;
                        else if (event_type == System.eventtype.list_refresh)
                            method = EVENT_list_refresh_uwp;
                        else if (event_type == System.eventtype.disable_edit_mode)
                            method = EVENT_disable_edit_mode_uwp;
                        else if (event_type == System.eventtype.pagecountdown_start)
                            method = EVENT_pagecountdown_start_uwp;
                        else if (event_type == System.eventtype.pagecountdown_stop)
                            method = EVENT_pagecountdown_stop_uwp;
                        else if (event_type == System.eventtype.do_event_ref)
                            method = EVENT_do_event_ref_uwp;
                        else if (event_type == System.eventtype.counter_add)
                            method = EVENT_counter_add;
                        else if (event_type == System.eventtype.counter_reset)
                            method = EVENT_counter_reset;
                        else if (event_type == System.eventtype.keyvalue_changed)
                            method = EVENT_keyvalue_changed;
                        else if (event_type == System.eventtype.set_item_property)
                            method = EVENT_set_item_property_uwp;
                        else if (event_type == System.eventtype.new_groupno)
                            method = EVENT_new_groupno;
                        else if (event_type == System.eventtype.select_lst_item)
                            method = EVENT_select_lst_item;
                        else if (event_type == System.eventtype.pho_mul_init)
                            method = EVENT_pho_mul_init;
                        else if (event_type == System.eventtype.add_page)
                            method = EVENT_add_page;
                        else if (event_type == System.eventtype.win_size_toggle)
                            method = EVENT_win_size_toggle;
                        else if (event_type == System.eventtype.show_cfg_camera)
                            method = EVENT_show_cfg_camera;
                        else if (event_type == System.eventtype.show_cfg_solu)
                            method = EVENT_show_cfg_solu;
                        else if (event_type == System.eventtype.show_cfg_multi)
                            method = EVENT_show_cfg_multi;
                        else if (event_type == System.eventtype.none)
                            method = EVENT_none_uwp;
                        else if (event_type == System.eventtype.do_events_without_condition_inorder)
                            method = EVENT_do_events_without_condition_inorder_uwp;
                        else if (event_type == System.eventtype.test_msg)
                            method = EVENT_test_msg;
                        else if (event_type == System.eventtype.find_method)
                            method = EVENT_find_method;
                        else if (event_type == System.eventtype.publish_subscriber)
                            method = EVENT_publish_subscriber;
                        else if (event_type == System.eventtype.touch_keyboard_on)
                            method = EVENT_touch_keyboard_on;
                        else if (event_type == System.eventtype.touch_keyboard_off)
                            method = EVENT_touch_keyboard_off;
                        else if (event_type == System.eventtype.ele_focus)
                            method = EVENT_ele_focus_uwp;
                        else if (event_type == System.eventtype.event_ext)
                            method = EVENT_event_ext_uwp;
                        // The display-mode branch repeats the same instance choice as the other
                        // table: shared instance unless a known merge name selects another.
                        System.GlobalInfoInst inst = GlobalInfo.Instance;
                        if (ev_info.aigc_mergename.IsNotNullOrEmptyOrWhiteSpace() && GlobalInfo.mergename_global_dict.ContainsKey(ev_info.aigc_mergename))
                        {
                            inst = GlobalInfo.mergename_global_dict[ev_info.aigc_mergename];
                        }

                        // As in the other branch, an event type with no entry in this table runs
                        // nothing and fires no follow-ups.
                        if (method != null)
                        {
                            ev_info.events_after_done_processed = false;
                            if (ev_info.is_asyn == false)
                            {
                                // 同步执行相应方法
                                b = method(ev_info, inst);
                                // The flag reset and the events_selfdo_afterdone check work the
                                // same way here. Handlers in this table must set
                                // events_after_done_processed when they fire follow-ups
                                // themselves.
                                var let = !events_selfdo_afterdone.Contains(event_type) && ev_info.events_after_done_processed == false;
                                if (let)
                                    UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);

                            }
                            else
                            {
                                // 启动异步操作
                                StaticTool.do_thread_from_pool(() => {
                                    // The handler runs on a pool thread and its result is dropped.
                                    // The record object is shared with that thread while the
                                    // caller continues.
                                    method(ev_info, inst);

                                    var at = !events_selfdo_afterdone.Contains(event_type) && ev_info.events_after_done_processed == false;
                                    if (at)
                                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);

                                }, 0);
                                // Submission returns immediately, so the after hook below does not
                                // wait for this handler.
                                b = true; // 假设异步操作总是成功提交，实际结果依赖于你的业务逻辑
                            }
                        }
                    }
                }

                // 调用 Ext_After_OnDoEventCommon_Events 方法处理后置扩展逻辑
                if (!ItemExtHelper.Ext_After_OnDoEventCommon_Events(ev_info))
                    return;
            }
            catch (Exception ex)
            {
                // Exceptions from the hooks, the string rewriting, the queue registration or a
                // synchronous handler end up here. They are passed to the error extension and are
                // not rethrown to the caller.
                ex.error();
            }
            
            
        }
    }
}
