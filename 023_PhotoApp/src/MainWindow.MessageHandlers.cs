/*
 * Connects MainWindow to the MsgManager message bus and carries out a group of event actions.
 * init_events subscribes one handler to each message type, and each handler receives the
 * publisher's object[] payload. When a capture finishes, the handlers store the photo path in a
 * GlobalInfo dictionary keyed by photo index and publish a Message, which OnMessage turns into a
 * JSON tip sent over the pipe. They then queue a background refresh on the UI thread for every
 * image element bound to that index. The EVENT_ methods share one pattern: a LogMethodCall gate,
 * then resolving glbinfo, then the action, returning false only when the gate fails or an
 * exception is caught.
 */
using PhotoApp.Enums;
using PhotoApp.UC;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Input;
using System.Drawing;
using System.Windows.Media;
using System.Reflection;
using Brushes = System.Windows.Media.Brushes;
using Point = System.Windows.Point;
using Image = System.Windows.Controls.Image;
using msg.tool;
using Newtonsoft.Json;
using System.Data.Common;
using static DisplaySystem;
using System.Windows.Interop;
using System.Windows.Forms;
using Application = System.Windows.Application;

namespace PhotoApp
{
    public partial class MainWindow
    {
        /// <summary>
        /// Registers nineteen subscriptions. A message published before this runs has no handler
        /// here.
        /// </summary>
        protected void init_events()
        {
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            MsgManager.SubscribeAdd(PubMsgType.CameraListChanged, OnCameraListChanged);
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStart, OnMouseActionStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseScaleRotateStop, OnMouseActionStop);
            MsgManager.SubscribeAdd(PubMsgType.MouseDragStart, OnMouseDragStart);
            MsgManager.SubscribeAdd(PubMsgType.MouseDragStop, OnMouseDragStop);
            MsgManager.SubscribeAdd(PubMsgType.MouseMove, OnMouseMove);
            MsgManager.SubscribeAdd(PubMsgType.MouseDn, OnMouseDn);
            MsgManager.SubscribeAdd(PubMsgType.MouseUp, OnMouseUp);
            MsgManager.SubscribeAdd(PubMsgType.PressKeyChanged, OnPressKeyChanged);
            MsgManager.SubscribeAdd(PubMsgType.GoToNextPhoTake, OnGoToNextPhoTake);
            MsgManager.SubscribeAdd(PubMsgType.StartCapturePhoTimer, OnStartCapturePhoTimer);
            // Full-size captures arrive here; reduced-size captures use the next subscription and
            // are stored in a separate dictionary.
            MsgManager.SubscribeAdd(PubMsgType.FinishCapturePho, OnFinishCapturePhoOne);
            MsgManager.SubscribeAdd(PubMsgType.FinishCapturePhoSmall, OnFinishCapturePhoOneSmall);
            MsgManager.SubscribeAdd(PubMsgType.DoAnimation, OnDoAnimation);
            MsgManager.SubscribeAdd(PubMsgType.SysDataChanged_FileName, OnSysDataChanged_FileName);
            MsgManager.SubscribeAdd(PubMsgType.Message, OnMessage);
            MsgManager.SubscribeAdd(PubMsgType.ListenFileChanged, OnListenFileChanged);
            MsgManager.SubscribeAdd(PubMsgType.Ext, OnExt);
        }

        /// <summary>
        /// Expects ps[0] to be a List&lt;string&gt; of changed paths, of which only the first is
        /// used. The OnListenFileChangedGoing flag drops a notification that arrives while another
        /// is being handled. The finally block clears the flag as soon as the pool tasks are
        /// queued, not when they finish.
        /// </summary>
        protected void OnListenFileChanged(object[] ps)
        {
            if (OnListenFileChangedGoing)
            {
                Loger.ev($"※※※文件监控正忙，跳过：{ps}");
                return;
            }
            if (ps == null || ps.Length < 1)
            {
                Loger.ev("※※※OnListenFileChanged:参数无效，跳过");
                return;
            }
            try
            {
                OnListenFileChangedGoing = true;
                // The loop body runs exactly once, for i = 0.
                for (int i = 0; i < 1; i++)
                {
                    var fpath_list = ps[0] as List<string>;
                    // The last watched path is kept globally. fname is the text after the last
                    // backslash, so "C:\in\a.jpg" gives "a.jpg".
                    GlobalInfo.watch_file_last = fpath_list[0];
                    string fname = GlobalInfo.watch_file_last.Split('\\').LastOrDefault();
                    Loger.ev($"监控到文件：{fname}");

                    // Flattens every uiitem_base reachable through the Searchable-attribute search
                    // of each registered UI item into one list.
                    var uiitem_all_with_eveent = UI_INST.uielement_uiitem.Values.SelectMany(a => a.SearchObjectsWithAttribute<uiitem_base, Lib.Model.SearchableAttribute>()).ToList();
                    using (var it = uiitem_all_with_eveent.Where(a => a.events_after_filecome != null).GetEnumerator())
                        while (it.MoveNext())
                        {
                            // The per-item try means one item that fails to schedule does not stop
                            // the others.
                            try
                            {
                                var uiitem_event = it.Current;
                                // Items whose events_after_filecome list is empty are skipped, so
                                // no empty task is queued.
                                if (uiitem_event.events_after_filecome == null || uiitem_event.events_after_filecome.Count() == 0) continue;
                                //启动异步任务
                                StaticTool.do_thread_from_pool(this, () =>
                                {
                                    // Each item's file-arrival events run on a pool thread, so
                                    // this handler does not wait for them.
                                    UI_INST.do_events(uiitem_event.events_after_filecome);
                                    Loger.ev($"将监控文件 {fname} 发出了一次通知");
                                });
                            }
                            catch (Exception ex) { Loger.error(ex); }
                        }
                }
            }
            finally { OnListenFileChangedGoing = false; }
        }

        /// <summary>
        /// Turns a payload of at least two entries into a three-string tip. ps[0] may be a
        /// LogMessageType, as published by the capture handlers, and is converted with ValStr. A
        /// missing third entry becomes "".
        /// </summary>
        protected void OnMessage(object[] ps)
        {
            // A null lock setting, like show_sys_msg being false, stops the message before any
            // screen work.
            if (GlobalInfo.pho_group_set_lock == null)
            {
                Loger.ev($"※※※当前处于锁定状态，不处理消息。");
                return;
            }
            if (!GlobalInfo.pho_group_set_lock.show_sys_msg)
            {
                Loger.ev($"※※※当前系统设定为不处理消息，跳过。");
                return;
            }
            if (ps == null || ps.Length < 2)
            {
                Loger.ev($"※※※OnMessage 参数错误，不处理。");
                return;
            }
            try
            {
                // The main window handle is read on the dispatcher thread once and then cached in
                // curr_window_active_handle for later messages.
                if (this.curr_window_active_handle == IntPtr.Zero)
                {
                    winmain.Dispatcher.Invoke(new Action(() =>
                    {
                        this.curr_window_active_handle = new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle;
                    }));
                }

                // Picks the monitor that contains the main window, not necessarily the system's
                // primary monitor.
                Screen primaryScreen = System.Windows.Forms.Screen.FromHandle(this.curr_window_active_handle);

                // 获取系统所有显示器信息
                DisplayInfo[] displays = DisplaySystem.GetAllDisplays();
                // 创建坐标转换器
                CoordinateTransformer transformer = new CoordinateTransformer(displays);

                // 提供要转换的虚拟坐标点
                var virtualPoint = transformer.VirtualToPhysical(new System.Drawing.Point(primaryScreen.Bounds.Left.RoundInt(), primaryScreen.Bounds.Top.RoundInt()));

                // The center is Right minus half the width, and likewise Bottom minus half the
                // height. For bounds starting at Left 1920 with Width 1920, Right is 3840 and the
                // center X is 2880 before the virtual-to-physical conversion.
                var centerPoint = transformer.VirtualToPhysical(new System.Drawing.Point(primaryScreen.Bounds.Right - primaryScreen.Bounds.Width / 2, primaryScreen.Bounds.Bottom - primaryScreen.Bounds.Height / 2));


                // 调用转换方法
                var q = new TipMsgValues<string, string, string, int, int, int, int>(ps.Length > 0 ? ps[0].ValStr() : "", ps.Length > 1 ? ps[1].ValStr() : "", ps.Length > 2 ? ps[2].ValStr() : "", 5000, 10000, centerPoint.X, centerPoint.Y);
                // The tip, holding the three strings, the two fixed integers and the physical
                // center, is serialized with Json.NET and handed to the pipe service.
                string data = JsonConvert.SerializeObject(q);
                PipeMessageService.SendMessage_Msg(data);
            }
            catch (Exception ex)
            {
                // Failures in screen lookup, serialization or sending are only logged, and the
                // message is dropped.
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Checks the GlobalInfo.pho_group_set_filename setting with DataCheck.IsValid. The reason
        /// text is not used, and exceptions are logged.
        /// </summary>
        protected void OnSysDataChanged_FileName(object[] param)
        {
            try
            {
                string reason;
                if (!DataCheck.IsValid(GlobalInfo.pho_group_set_filename, out reason))
                {
                    return;
                }
            }
            catch (Exception ex) { Loger.error(ex); }
        }

        //应用一个动画【异步】
        protected void OnDoAnimation(object[] param)
        {
            try
            {
                // param[0] must be a param_info. Its target_uicode is formatted with GetFmtName
                // before lookup, so the key can differ from the raw configured code.
                var ani_info = param[0] as param_info;
                string ctrl_code = FileNameHelper.GetFmtName(ani_info.target_uicode);
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(ctrl_code))
                {
                    Loger.ev($"※※※动画目标无效：{ctrl_code},请检查动画:{ani_info.id}");
                    return;
                }
                // Presence is tested in uielement_uiitem_uicode_item, but the elements are read
                // from uielement_uiitem_uicode_fe. A key missing from the second dictionary ends
                // in the outer catch.
                var uc_start = UI_INST.uielement_uiitem_uicode_fe[ctrl_code];
                // The animation is applied through do_ui on the application's dispatcher. Only the
                // first element registered for the code receives it.
                StaticTool.do_ui(System.Windows.Application.Current, () =>
                {
                    try
                    {
                        AnimationHelper.apply_animation_for_ui(ani_info, uc_start.FirstOrDefault());
                        Loger.ev($"成功应用了动画：{ani_info.target_uicode}:{ani_info.id}");
                    }
                    catch (Exception ex)
                    {
                        Loger.ev($"※※※应用动画发生了异常：{ani_info.target_uicode}:{ani_info.id}");
                        Loger.error(ex);
                    }
                });
            }
            catch (Exception ex) { Loger.error(ex); }
        }
        /// <summary>
        /// 拍照完了之后通知UI
        /// </summary>
        /// <param name="param"></param>
        protected void OnFinishCapturePhoOne(object[] param)
        {
            try
            {
                // Payload order is param[0] as the photo path string and param[1] as the boxed int
                // photo index. A wrong type throws and is logged by the outer catch.
                string phopath = (string)param[0];
                int currphoidx = (int)param[1];
                bg_img_file_type[] file_type_lst = new bg_img_file_type[] { };
                // Writing by index replaces any earlier path for the same photo slot.
                GlobalInfo.CurrPhoGroupDict_Large[currphoidx] = phopath;
                // Replaces the empty initial array, so only elements using file_from_pho_large
                // match.
                file_type_lst = new bg_img_file_type[] { bg_img_file_type.file_from_pho_large };
                // A null path yields an empty file name in the status text, which OnMessage
                // receives through its subscription.
                MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_OK, PepeLang.trans("完成拍照：") + (phopath ?? "").Split('\\').LastOrDefault() });

                // Takes a snapshot of the element map with ToList before filtering, so the query
                // runs against a fixed list.
                var uielelist = UI_INST.uielement_uiitem.ToList();
                // An element matches when it is an Img layer, its background type is in
                // file_type_lst, and its takepho_idx equals the captured index.
                var mathcedList = uielelist.Where(a => a.Value.layer_type == layertype.Img && file_type_lst.Contains(a.Value.bg_img_file_type) && a.Value.takepho_idx == currphoidx).ToList();

                foreach (var uiitem_match in mathcedList)
                {
                    try
                    {
                        // Each refresh is handed to do_ui separately, so one failing element only
                        // logs its own exception.
                        StaticTool.do_ui(System.Windows.Application.Current, () =>
                        {
                            try
                            {
                                // A bare Image is reloaded directly. Any other key is treated as
                                // an IViewContainer, and its content Image is reloaded.
                                if (uiitem_match.Key is Image)
                                    UI_INST.GetBgImg(uiitem_match.Value, uiitem_match.Key as Image);
                                else
                                {
                                    var ele_img = StaticTool.GetContent_Image(uiitem_match.Key as IViewContainer);
                                    UI_INST.GetBgImg(uiitem_match.Value, ele_img);
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.ev("※※※OnFinishCapturePhoOne更新头像时发生了异常:" + ex);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Loger.ev("※※※OnFinishCapturePhoOne更新头像时发生了异常.:" + ex);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// 拍照完了之后通知UI
        /// </summary>
        /// <param name="param"></param>
        protected void OnFinishCapturePhoOneSmall(object[] param)
        {
            try
            {
                // Same payload as the full-size handler: a path string, then an int index.
                string phopath = (string)param[0];
                int currphoidx = (int)param[1];
                bg_img_file_type[] file_type_lst = new bg_img_file_type[] { };
                // Small results go to CurrPhoGroupDict_Small, so small and large captures for the
                // same index are kept apart.
                GlobalInfo.CurrPhoGroupDict_Small[currphoidx] = phopath;
                // Only elements whose background type is capture_pho_last_small are refreshed
                // here.
                file_type_lst = new bg_img_file_type[] { bg_img_file_type.capture_pho_last_small };
                MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_OK, PepeLang.trans("完成拍照小：") + (phopath ?? "").Split('\\').LastOrDefault() });

                var uielelist = UI_INST.uielement_uiitem.ToList();
                var mathcedList = uielelist.Where(a => a.Value.layer_type == layertype.Img && file_type_lst.Contains(a.Value.bg_img_file_type) && a.Value.takepho_idx == currphoidx).ToList();

                foreach (var uiitem_match in mathcedList)
                {
                    try
                    {
                        StaticTool.do_ui(System.Windows.Application.Current, () =>
                        {
                            try
                            {
                                if (uiitem_match.Key is Image)
                                    UI_INST.GetBgImg(uiitem_match.Value, uiitem_match.Key as Image);
                                else
                                {
                                    var ele_img = StaticTool.GetContent_Image(uiitem_match.Key as IViewContainer);
                                    UI_INST.GetBgImg(uiitem_match.Value, ele_img);
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.ev("※※※OnFinishCapturePhoOne更新头像时发生了异常:" + ex);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Loger.ev("※※※OnFinishCapturePhoOne更新头像时发生了异常.:" + ex);
                    }
                }

                // Unlike the full-size handler, this one runs events_after_pho once the refreshes
                // have been handed to do_ui.
                UI_INST.do_events(this.events_after_pho);

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 将引用型事件转为静态的事件
        /// </summary>
        /// <param name="ev_info_copy"></param>
        private void change_refevent_to_static(object ev_info_copy)
        {
            // Both searches run over the same object graph, so a reference can only resolve to a
            // uiitem found inside ev_info_copy.
            var all_uiitems = ev_info_copy.SearchObjectsWithAttribute<uiitem_base, Lib.Model.SearchableAttribute>();
            var all_ev = ev_info_copy.SearchObjectsWithAttribute<do_event_info, Lib.Model.SearchableAttribute>();

            // Each do_event_ref event with a parameter block is reset to none before its target is
            // looked up. An unresolved reference therefore stops being a reference instead of
            // staying pending.
            foreach (var ev_info in all_ev.Where(a => a.do_event == eventtype.do_event_ref))
            {
                if (ev_info.do_event_param == null) { continue; }
                ev_info.do_event = eventtype.none;
                string tcode = ev_info.do_event_param.target_uicode;
                string evname = ev_info.do_event_param.ref_event_name;
                // The target is matched by uicode or by id, and the first match wins.
                var item_target = all_uiitems.FirstOrDefault(a => a.uicode == tcode || a.id == tcode);
                if (item_target == null) { continue; }

                //从target取事件
                var propertyInfos = item_target.GetType().GetProperties();
                var propInfo = propertyInfos.FirstOrDefault(a => a.Name == evname);
                // The named property must be public and have both getter and setter. Its value is
                // cast to List<condition_event_info>, so a property of another type throws and the
                // exception goes to the caller.
                if (propInfo == null) continue;
                // 检查属性是否同时具有get和set方法并且可读可写
                if (!(propInfo.GetGetMethod() != null && propInfo.GetSetMethod() != null))
                    continue;

                //找到了事件
                var evlist = (List<condition_event_info>)propInfo.GetValue(item_target);
                if (evlist == null || evlist.Count == 0) continue;
                // The deep copy is what gets rewritten by the recursion, so the target item's own
                // event list keeps its references.
                evlist = evlist.DeepCopy();
                ev_info.events_after_done = evlist;

                foreach (var cond_ev in evlist)
                {
                    // Recursing into each copied condition event also resolves references nested
                    // inside the referenced events.
                    change_refevent_to_static(cond_ev);
                }
            }
        }

        /// <summary>
        /// 某个排队器异步循环处理所有任务。【异步】
        /// </summary>
        /// <param name="queuename"></param>
        private void start_a_taskqueue(string queuename)
        {
            // Never returns, so it must run on its own thread. task_queue_dict must already hold
            // queuename, or the first lookup throws.
            while (true)
            {
                // The emptiness check is outside the lock, but the removal of the first item and
                // its execution both happen while holding task_queue_dict_locker.
                if (task_queue_dict[queuename].Any())
                {
                    lock (task_queue_dict_locker)
                    {
                        var queued_ev = task_queue_dict[queuename].First();
                        task_queue_dict[queuename].RemoveAt(0);
                        // The queued event is wrapped in a one-event condition bag so it can go
                        // through the common do_events path with its own is_asyn flag.
                        var ev_bag = new List<condition_event_info>() { new condition_event_info() { events = new List<do_event_info>() { queued_ev } } };
                        UI_INST.do_events(ev_bag, queued_ev.is_asyn);
                    }
                    // A 200 ms pause follows each handled item, and a 1 s pause follows each empty
                    // check. A queue of 5 items therefore takes at least 1 s plus the run time of
                    // its events.
                    Thread.Sleep(200);
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
        }

        /// <summary>
        /// 取景框变化后的通知
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_cut_area_Changed(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {
                // A false result from LogMethodCall ends the action as failed before anything is
                // published.
                if (!LogMethodCall($"事件ID：{ev_info.id}", MethodBase.GetCurrentMethod(), ev_info)) return false;

                // 运行
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Priority is ev_info.ginfo first, then the glbinfo argument, then
                // GlobalInfo.Instance.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // is_asyn chooses between the asynchronous and the synchronous publish of
                // Cut_Area_Changed.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.Cut_Area_Changed);
                else
                    MsgManager.PublishMsg(PubMsgType.Cut_Area_Changed);
                Loger.ev($"已通知Cut_Area_Changed事件处理");
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 等待条件满足
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_wait_condition(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {
                if (!LogMethodCall($"事件ID：{ev_info.id}", MethodBase.GetCurrentMethod(), ev_info)) return false;

                // 运行
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution order: the event's own ginfo first, then the argument, then the
                // shared instance.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                Loger.ev($"正在等待时机成熟");

                // With no condition list, the wait counts as already satisfied.
                if (ev_info.do_event_param == null || ev_info.do_event_param.conditions == null || ev_info.do_event_param.conditions.Length == 0) return true;

                // Polls every 500 ms until all conditions match at once or max_wait_millsec
                // passes. With 3000 ms this gives about six checks.
                var start = DateTime.Now;
                //timeout
                while ((DateTime.Now - start).TotalMilliseconds < ev_info.do_event_param.max_wait_millsec)
                {
                    if (ev_info.do_event_param.conditions.All(a => UI_INST.ConditionMatch(a))) break;
                    Thread.Sleep(500);
                }

                // A timeout is not told apart from success: both paths log, publish the completion
                // message and return true.
                Loger.ev($"事件{{{ev_info.id}}}的时机成熟");
                MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_OK, PepeLang.trans("完成了一组API的的调用") });

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 取景框更新
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_update_cut_area(do_event_info ev_info, GlobalInfoInst? glbinfo = null)
        {
            try
            {
                if (!LogMethodCall($"事件ID：{ev_info.id}", MethodBase.GetCurrentMethod(), ev_info)) return false;

                // 运行
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var codearr = new string[] { };
                // target_uicode is formatted against glbinfo and may list several codes, so "a,b"
                // selects the items coded a and b. A blank result selects every cut-area element.
                string raw_codelist = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!string.IsNullOrWhiteSpace(raw_codelist)) codearr = raw_codelist.Split(',');
                // Only elements whose cut_area_type is not none are candidates in either branch.
                List<System.Windows.FrameworkElement>? parent_list = codearr.Any() ?
                    UI_INST.uielement_uiitem.Where(a => a.Value.cut_area_type != cut_area_type.none && codearr.Contains(a.Value.uicode)).Select(a => a.Key).ToList() :
                    UI_INST.uielement_uiitem.Where(a => a.Value.cut_area_type != cut_area_type.none).Select(a => a.Key).ToList();

                foreach (var ele in parent_list)
                {
                    // BeginInvoke only queues each update, so the method logs success and returns
                    // before any area is redrawn.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Elements whose DataContext is not a uiitem_base are skipped. The
                            // rectangle comes from Get_Cut_Rect for that item.
                            uiitem_base item = ele.DataContext as uiitem_base; if (item == null) return;
                            if (ele is UC_CutArea)
                            {
                                (ele as UC_CutArea).update_area(UI_INST.Get_Cut_Rect(item));
                            }
                            else if (ele is IViewContainer)
                            {
                                // A container qualifies only when its ContentEle is a UC_CutArea;
                                // any other content is skipped.
                                var uc_cut_area = (ele as IViewContainer).ContentEle as UC_CutArea;
                                if (uc_cut_area == null) return;
                                uc_cut_area.update_area(UI_INST.Get_Cut_Rect(item));
                            }
                        }
                        catch (Exception ex) { Loger.error(ex); }
                    }));
                }

                Loger.ev($"成功处理了:EVENT_update_cut_area:{ev_info.id}");
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

    }




}
