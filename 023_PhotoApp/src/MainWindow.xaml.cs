/*
 * Handlers run UI events against elements hosted in the UWP layer, plus Win32 imports for window
 * and resource queries. Each non-forwarding handler first calls LogMethodCall, which can stop it
 * with false. Most then take a GlobalInfoInst from the event or from GlobalInfo.Instance, and find
 * target elements by uicode in the shared UI_INST_Uwp dictionaries. Changes to elements are queued
 * onto the element's own dispatcher. Several handlers just forward to their non-UWP counterparts,
 * and check_event_page_outter hands an event to a child window when its target belongs to another
 * page category.
 */
using Camera_NET;
using Lib.Model;
using Newtonsoft.Json;
using PhotoApp.Tool;
using PhotoApp.UC_Uwp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Resources;
using Timer = System.Timers.Timer;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private Timer uiHealthMonitorTimer; // UI健康状态监控计时器
        private System.Threading.Timer processResourceMonitorTimer; // 进程资源监控计时器
        private DateTime mainWindowLoadStartTime; // 记录MainWindow加载开始时间
        static internal Action<object> log_ui_action_camera;
        #region ui pro
        #region 帮助函数

        /// <summary>
        /// Win32 call that returns the count of GDI or USER objects held by a process handle;
        /// uiFlags selects which kind is counted.
        /// </summary>
        [DllImport("user32.dll")]
        static extern uint GetGuiResources(IntPtr hProcess, uint uiFlags);

        /// <summary>
        /// Win32 call that fills lpRect with the window's bounds in screen coordinates and returns
        /// false on failure.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
        /// <summary>
        /// Win32 call that asks the system to bring the given window to the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool SetForegroundWindow(IntPtr hWnd);
        #endregion
        #endregion
        #region 按键
        #endregion

        #region 事件实现
        /// <summary>
        /// Handler for an event that only needs logging: it returns true when LogMethodCall accepts
        /// the call, false if LogMethodCall refuses it or throws.
        /// </summary>
        private bool EVENT_none_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // A false result from LogMethodCall ends the handler with false before any other
                // work.
                if (!LogMethodCall(MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                return true;
            }
            catch (Exception e)
            {
                Loger.error(e);
                return false;
            }
        }
        /// <summary>
        /// Points each target element at a new image path and refreshes it. Only LogMethodCall
        /// refusing, a null param or an exception gives false; targets that cannot be found are
        /// logged and skipped, and the result is still true.
        /// </summary>
        internal bool EVENT_img_path_changed_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall(MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                // Prefer the instance carried by the event; if ginfo is not a GlobalInfoInst the
                // cast gives null and the global singleton is used instead.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;
                if (param == null)
                    return false;

                // Targets are a comma list after GetFmtName; for "a,,b" only "a" and "b" are
                // processed, because blank entries are dropped.
                foreach (var k in FileNameHelper.GetFmtName(param.target_uicode, "").Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(k))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，执行图像变化事件失败，因为对象不存在:" + k);
                        continue;
                    }

                    var uiObj =UI_INST_Uwp.uielement_uiitem_uicode_item[k].FirstOrDefault();
                    var uiobj_fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[k].FirstOrDefault();
                    // The old path is captured before it is overwritten, so DrawHelper receives
                    // both the previous and the new path for this uicode.
                    var pre = uiObj.file_path;
                    uiObj.file_path = FileNameHelper.GetFmtName(ev_info.do_event_param.val_img_path, "");
                    uiObj.bg_img_file_type = ev_info.do_event_param.val_img_source_type;
                    uiObj.bg_img_file_key = ev_info.do_event_param.val_img_path_key;
                    uiObj.takepho_idx = ev_info.do_event_param.param_pho_idx;
                    DrawHelper.Check_AddOperate_ImgPathChanged(ev_info, uiObj.uicode, pre, uiObj.file_path);
                    Windows.UI.Xaml.FrameworkElement itm_fe = null;
                    // Element lookup tries the item id first, mapped through try_get_container,
                    // and falls back to the first element under the uicode, also mapped to its
                    // container.
                    if (UI_INST_Uwp.uielement_uiitem_id_fe.TryGetValue(uiObj.id, out var fe1))
                        itm_fe = UI_INST_Uwp.try_get_container(fe1);
                    if (itm_fe == null)
                    {
                        if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(k))
                        {
                            itm_fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[k].FirstOrDefault();
                            if (itm_fe != null)
                                itm_fe = UI_INST_Uwp.try_get_container(itm_fe);
                        }
                    } 

                    // The image reload is only queued through begin_do_ui, so the success log
                    // below is written before the update has actually run.
                    if (itm_fe is Windows.UI.Xaml.Controls.Image)
                    {
                        StaticTool.begin_do_ui(itm_fe, () =>
                        {
                            try
                            {
                                UI_INST_Uwp.GetBgImg_Uwp(uiObj, itm_fe as Windows.UI.Xaml.Controls.Image, glbinfo);
                            }
                            catch (Exception e1)
                            {
                                Loger.error(e1);
                            }
                        });
                        Loger.ev(ev_info.id + "事件中，成功执行了图像变化");
                        continue;
                    }
                    else if (itm_fe is UC_GifImage)
                    {
                        // GIF controls take their source from the file_path on their DataContext,
                        // which matches uiObj only when that item is the element's DataContext.
                        StaticTool.begin_do_ui(itm_fe, () =>
                        {
                            try
                            {
                                (itm_fe as UC_GifImage).Source = (itm_fe.DataContext as uiitem_base).file_path;
                            }
                            catch (Exception e1)
                            {
                                Loger.error(e1);
                            }
                        });
                        Loger.ev(ev_info.id + "事件中，成功执行了图像变化");
                        continue;
                    }
                    // The MediaElement check uses the raw first element for the uicode, not the
                    // container found above.
                    var fe = 
                        UI_INST_Uwp.uielement_uiitem_uicode_fe.Get(k).FirstOrDefault();
                    if (fe is Windows.UI.Xaml.Controls.MediaElement)
                    {
                        Windows.UI.Xaml.Controls.MediaElement me = fe as Windows.UI.Xaml.Controls.MediaElement;
                        uiitem_base uiitem_item = null;
                        // The absolute media path is computed on the calling thread before
                        // dispatch, using the item fields just assigned.
                        var fpath = FileNameHelper.absolutePath(UI_INST.GetBgImgPath(uiObj, null));
                        bool? set_sourcedone = null;
                        StaticTool.begin_do_ui(me
                            , () =>
                            {
                                try
                                {
                                    if (uiitem_item == null)
                                        uiitem_item = me.DataContext as uiitem_base;
                                    // The old media is muted, its source cleared and playback
                                    // paused before SetSourceLocal loads the new file.
                                    me.Volume = 0;
                                    me.Source = null;
                                    me.Pause();
                                    UI_INST_Uwp.SetSourceLocal(me, fpath);
                                    set_sourcedone = true;
                                }
                                catch (Exception e1)
                                {
                                    Loger.error(e1);
                                    set_sourcedone = false;
                                }
                            });

                        Loger.ev(ev_info.id + "事件中，成功执行了图像变化");
                    }
                    else
                        Loger.ev("※※※" + ev_info.id + "事件中，执行图像变化事件失败，因为对象未找到:" + k);
                }
                return true;
            }
            catch (Exception e)
            {
                Loger.error(e);
                return false;
            }
        }
        /// <summary>
        /// Starts a composition animation on each target element. A target that is missing still
        /// runs events_after_done, so chained events continue; the handler returns true once all
        /// targets are queued, not when the animations finish.
        /// </summary>
        internal bool EVENT_do_animation_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall(MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;
                // Unlike the other handlers, blank entries are not filtered out here, so each one
                // goes through the missing-target branch below.
                var tcode_set = FileNameHelper.GetFmtName(param.target_uicode,"").Split(',');
                foreach (var tcode in tcode_set)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，执行动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        // After-done events run once for each missing target code, honouring the
                        // event's is_asyn flag.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();
                    {
                        var uc_start = fe;
                        Action act = () =>
                        {
                            try
                            {
                                uiitem_base uib = uc_start.DataContext as uiitem_base;
                                // A hidden item whose event does not ask for it to become visible
                                // is collapsed without animating, and its after-done events are
                                // run directly.
                                if (uib != null && !uib.visible && ev_info.do_event_param.visible_after_event == false)
                                {
                                    uc_start.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                                    UI_INST.do_events(ev_info.events_after_done);
                                    return;
                                }

                                var _compositor = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(uc_start).Compositor;
                                // The compositor comes from the element's own visual; the
                                // after-done events go to the animation helper, which receives
                                // them instead of this method.
                                AnimationHelper_Uwp.apply_animation_for_ui(_compositor, ev_info, uc_start, ev_info.events_after_done);
                                Loger.ev(ev_info.id + "事件中，成功启动了" + tcode + "的动画。");
                            }
                            catch (Exception e1)
                            {
                                Loger.error(e1);
                            };
                        };
                        // Runs inline when already on the element's UI thread; otherwise RunAsync
                        // queues it at Normal priority without waiting for it.
                        if (uc_start.Dispatcher.HasThreadAccess)
                        {
                            act();
                        }
                        else
                        {
                            uc_start.Dispatcher.RunAsync( Windows.UI.Core.CoreDispatcherPriority.Normal
                                ,             new Windows.UI.Core.DispatchedHandler(() => {
                                  
                                    act();
                                   
                                }));
                        }
                }
                }

                return true;
            }
            catch (Exception e)
            {
                Loger.error(e);
                return false;
            }
        }
        /// <summary>
        /// Print-count handlers for the UWP layer forward unchanged to the shared implementations.
        /// </summary>
        internal bool EVENT_printcount_upper_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
            => EVENT_printcount_upper(ev_info, glbinfo);

        internal bool EVENT_printcount_value_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
            => EVENT_printcount_value(ev_info, glbinfo);
        internal bool EVENT_printcount_lower_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
            => EVENT_printcount_lower(ev_info, glbinfo);

        /// <summary>
        /// Pushes param.val_text to text elements. If no target code is given, every Text and
        /// TextInput item is updated. This handler calls UpdateText on the calling thread without
        /// dispatching.
        /// </summary>
        internal bool EVENT_text_changed_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall(MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var param = ev_info.do_event_param;

                var tcode_set = FileNameHelper.GetFmtName(StaticTool.ValStr(param.target_uicode), "").Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                // An empty or blank target list becomes a broadcast, for example "" or " , "
                // reaches every text layer.
                if (tcode_set.Count == 0)
                    tcode_set = UI_INST_Uwp.uielement_uiitem_uicode_item.Values.SelectMany(a => a).Where(a => a.layer_type == layertype.Text || a.layer_type == layertype.TextInput).Select(a => a.uicode).ToList();
                foreach (string k in tcode_set)
                {
                    List<Windows.UI.Xaml.FrameworkElement> les = new List<Windows.UI.Xaml.FrameworkElement>();
                    // A key is first treated as a uicode, which can match several elements, and
                    // then as an item id, which matches one.
                    if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(k))
                    {
                        les.AddRange(UI_INST_Uwp.uielement_uiitem_uicode_fe[k]);
                    }
                    else if (UI_INST_Uwp.uielement_uiitem_id_fe.ContainsKey(k))
                    {
                        les.Add(UI_INST_Uwp.uielement_uiitem_id_fe[k]);
                    }
                    foreach (var fe in les)
                    {
                        if (fe != null)
                        {
                            // Only elements registered in container_ele_dict whose entry
                            // implements IText are updated; all others are skipped without
                            // logging.
                            if (UI_INST_Uwp.container_ele_dict.ContainsKey(fe))
                            {
                                var txttable = UI_INST_Uwp.container_ele_dict[fe] as IText;
                                if (txttable != null)
                                {
                                    txttable.UpdateText(param.val_text);
                                }
                            }
                        }
                    }
                }
                // Success is logged even when no element matched.
                Loger.ev(ev_info.id + "事件中，成功通知了文本变化事件。");
                return true;
            }
            catch (Exception e)
            {
                Loger.error(e);
                return false;
            }
        }
        /// <summary>
        /// Forwarders to the shared in-order event and upload handlers.
        /// </summary>
        internal bool EVENT_do_events_without_condition_inorder_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
            => EVENT_do_events_without_condition_inorder(ev_info, glbinfo);
        internal bool EVENT_upload_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
                    => EVENT_upload(ev_info, glbinfo);

        /// <summary>
        /// Returns true when the event was handed to a child window because target_uicode belongs
        /// to a page category other than curr_page_cat. It returns false when there is no param,
        /// the code is unknown, or the category matches, so the caller handles the event itself.
        /// </summary>
        bool check_event_page_outter(System.do_event_info ev_info, string key)
        {
            string destCode = "";
            var param = ev_info.do_event_param;

            if (param != null)
            {
                destCode = StaticTool.ValStr(param.target_uicode)  ;
                if (UI_INST.code_pagecat_dict.ContainsKey(destCode))
                {
                    string catE = UI_INST.code_pagecat_dict[destCode];
                    // Both categories go through ValStr before the compare, so they are compared
                    // in the same form.
                    if (StaticTool.ValStr(catE) != StaticTool.ValStr(UI_INST.curr_page_cat))
                    {
                        //外部页面
                        string guid = Guid.NewGuid().ToString();
                        // The whole event is written as JSON to cache\childp\<guid> under the app
                        // directory; CheckDir is called first so the folder exists.
                        string map_file = AppDomain.CurrentDomain.BaseDirectory + "cache\\childp\\" + guid;
                        FileNameHelper.CheckDir(map_file);
                        File.WriteAllText(map_file, Newtonsoft.Json.JsonConvert.SerializeObject(ev_info));

                        // The message is sent only after the file is written, and it carries just
                        // the guid, as PageToCode, which names that file.
                        send_msg_to_child_win(new PhotoApp.Models.CmdInfo() { CmdType = key, PageToCode = guid });
                        return true;
                    }
                }
            }
            return false;
        }
        #endregion
    }
}
