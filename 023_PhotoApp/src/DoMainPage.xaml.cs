/*
 * Handles script-driven UI events that hide elements and start, pause, resume or stop their
 * animations, as partial members of the main window. Each handler first passes the event through
 * LogMethodCall. It then takes the global info from the event or falls back to the shared
 * GlobalInfo.Instance, expands target_uicode through FileNameHelper.GetFmtName and splits the
 * result on commas. Target codes are looked up in the UI_INST or UI_INST_Uwp dictionaries, which
 * map a code to its framework elements and model items, and visual changes are queued onto the UI
 * thread through StaticTool. An unregistered code is logged but still fires events_after_done, and
 * any exception caught by a handler ends in a grouped API log entry and a false return.
 */
using PhotoApp.Models;
using System;
using System.Web;
using System.ComponentModel;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Net.Http;
using System.Drawing.Imaging;

using System.Data;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Drawing;
using System.Windows.Media.Effects;
using OpenCvSharp;
using Point = System.Windows.Point;
using System.Drawing.Drawing2D;
using System.IO.Compression;
using Color = System.Windows.Media.Color;
using Brushes = System.Windows.Media.Brushes;
using Matrix = System.Windows.Media.Matrix;
using Window = System.Windows.Window;
using Application = System.Windows.Application;

namespace PhotoApp {
    /// <summary>
    /// 此文件中的代码为处理DO脚本中事件的部分代码
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged {

        #region ---------DO解析动画功能 --------- //
        /// <summary>
        /// 控制UI，除名称符合过滤器的UI全部隐藏
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_hide_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Returns false when the log gate rejects the event or an exception is caught here.
            // Otherwise it returns true once the loop ends, even when no code matched a registered
            // UI element.
            try {
                // LogMethodCall acts as a gate: when it returns false, the event is dropped before
                // any target is touched.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                // An event-specific ginfo takes priority. If it is not a GlobalInfoInst, the
                // as-cast yields null and the next check falls back to the shared instance.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info p_info = ev_info.do_event_param;  // 获取参数对象
                // 获取真实的目标动画目标控件名称 支持通配符
                string real_code = FileNameHelper.GetFmtName(FileNameHelper.GetFmtName(p_info.target_uicode, "", glbinfo) ?? "", "", glbinfo);
                // Empty and whitespace pieces are filtered out, so an input like "a,,b" is handled
                // as the two codes a and b.
                foreach (var code in real_code.Split(',').Where(a => !string.IsNullOrWhiteSpace(a))) {
                    if (string.IsNullOrWhiteSpace(code))
                        continue;
                    // 先检查是否存在这个UI了；
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                    // This only writes an extra log line for this one code; the hide itself
                    // proceeds the same way as for any other code.
                    if (code == "img-light-for-cam") {
                        Loger.info("test", "隐藏了光图");
                    }
                    // When several elements are registered under one code, only the first is used
                    // as the starting point.
                    var uc_src = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();    // 获取操作目标控件
                    // The result of try_get_container, not the registered element itself, is what
                    // gets collapsed below.
                    var uc_start = UI_INST_Uwp.try_get_container(uc_src);
                    // 实际窗口UI的真实visible 属性隐藏虚拟窗口中目标项
                    UI_INST_Uwp.uielement_uiitem_uicode_item[code].FirstOrDefault().visible = false;
                    // 启用跳过后续默认执行的事件
                    ev_info.events_after_done_processed = true;
                    // 递归强制修改所有子项的visible属性；
                    StaticTool.begin_do_ui(uc_start, () => {
                        // The collapse, the visibility refresh for the code and the follow-up
                        // events all run inside one scheduled UI action, so the follow-ups see the
                        // element already collapsed. Collapsed also removes the element from
                        // layout.
                        uc_start.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        UI_INST_Uwp.do_update_visible_by_ref(code);

                        // Because this sits inside the loop, events_after_done are dispatched once
                        // per matched code: hiding "a,b" runs them twice. If no code matches, this
                        // handler does not run them at all.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);  // 递归调用此方法后续同级的事件；；；要在UI渲染隐藏之后执行；；；
                    });
                    Loger.ev(ev_info.id + "事件中，隐藏目标对象" + code + "成功。");
                }
                return true;
            }
            catch (Exception ex) {
                // glbinfo tags the log entry with the current group number and group uid. The
                // exception is swallowed and reported to the caller as false.
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }

        }
        /// <summary>
        /// 控制元素的动画播放
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_do_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Returns true once every target has been handled or scheduled. Failures inside the
            // scheduled UI action are only logged and never change this result.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;  // 获取参数对象
                //动画目标获取；；；
                var target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        // UI不存在了 跳过并继续后续事件；
                        Loger.ev("※※※" + ev_info.id + "事件中，执行动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        // A missing target fires the follow-ups immediately, once for each missing
                        // code, so the event chain does not wait on an animation that never
                        // starts.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }
                    // Only the first registered element for the code is used. The container
                    // returned by try_get_container becomes the animation target.
                    var p_rec = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    // 增加父元素支持
                    var uc_start = UI_INST.try_get_container(p_rec);
                    // The lambda runs through the application dispatcher. Exceptions thrown inside
                    // it are caught and logged there and never reach the outer catch.
                    StaticTool.do_ui(Application.Current, () => {
                        try {
                            // The model item comes from the container's DataContext. If that is
                            // not a uiitem_base, both visibility checks below are skipped.
                            var ui_item = uc_start.DataContext as uiitem_base;
                            // 检查是否当前为隐藏状态？；；；则直接设置为隐藏，并跳过动画参数执行；；；
                            if (ui_item != null && ui_item.visible == false
                            && ev_info.do_event_param.visible_after_event == false) {
                                // visible_after_event is a nullable bool compared with false, so
                                // this branch runs only when it is explicitly false and the item
                                // is already hidden. In that case the element is hidden without
                                // animating and the follow-ups run straight away.
                                uc_start.Visibility = Visibility.Hidden;
                                UI_INST.do_events(ev_info.events_after_done);
                                return;
                            }

                            // A non-null visible_after_event is written to the model item before
                            // the animation starts. The follow-up events are then handed to
                            // apply_animation_for_ui along with val_text, so on this path they are
                            // not run by this handler itself.
                            if (ev_info.do_event_param.visible_after_event != null && ui_item != null) {
                                ui_item.visible = ev_info.do_event_param.visible_after_event.Value;
                            }

                            // 调用控件的动画；
                            AnimationHelper.apply_animation_for_ui(ani_info, uc_start, ev_info.events_after_done, param_text: ani_info.val_text);
                            Loger.ev(ev_info.id + "事件中，成功启动了" + tcode + "的动画。");
                        }
                        catch (Exception ex) {
                            Loger.error(ex);
                        }
                    }, 0);
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// 暂停元素动画事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_pause_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Pauses animations either for every known element or for the listed codes, minus any
            // codes excluded by an except: filter. Elements with a registered animation are paused
            // through AnimationHelper; the rest are paused through their loading view, if they
            // have one.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;
                var target_uicodes = new string[0];
                // A null parameter or a blank target_uicode means all targets. The code list is
                // then built from every non-null entry of fe_item_dict, with duplicates removed,
                // and every stored storyboard is paused as well.
                if (ani_info == null || string.IsNullOrWhiteSpace(ani_info.target_uicode)) {   // 如果没有传入目标控件UICODE 则为全部
                    target_uicodes = AnimationHelper.fe_item_dict.Values.Where(a => (a) != null).Select(a => a.uicode).Distinct().ToArray();
                    // The storyboard loop is queued on the UI thread. It skips null entries and
                    // records true in animation_stop_dict for each storyboard it pauses.
                    StaticTool.begin_do_ui(this, () => {
                        foreach (var ani in AnimationHelper.key_storyboard_local_dict.Values) {
                            if (ani == null)
                                continue;

                            ani.Pause();
                            AnimationHelper.animation_stop_dict[ani] = true;
                        }
                    }, 0);
                }
                else {
                    if (ani_info != null) {
                        target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                    }
                }

                // The exclusion list is read from val_text through ValStr and only applies when
                // the text starts with except:.
                var filters = StaticTool.ValStr(ani_info?.val_text);     // 排除过滤器
                // Example: with target_uicode "a,b,c" and val_text "except:b", the list becomes a
                // and c. Replace removes every occurrence of except:, and Except also drops
                // duplicate codes from the result.
                if (filters.StartsWith("except:")) {
                    filters = filters.Replace("except:", "");
                    // Excluded codes are formatted and split in the same way as the target codes,
                    // so placeholders work in both.
                    var ignors = FileNameHelper.GetFmtName(filters, "", glbinfo).Split(',');
                    if (ignors.Any())
                        target_uicodes = target_uicodes.Except(ignors).ToArray();
                }


                // Follow-up events run only for codes that are not registered; a successful pause
                // does not fire events_after_done here.
                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        // UI不存在了 暂停动画失败日志记录；但是还是继续执行events_after_done；
                        Loger.ev("※※※" + ev_info.id + "事件中，暂停动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var p_rec = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    var uc_start = p_rec;
                    // Elements with an entry in fe_ani_dict are paused through that entry on the
                    // UI thread; Pause receives the element itself.
                    if (AnimationHelper.fe_ani_dict.ContainsKey(uc_start)) {
                        StaticTool.do_ui(Application.Current, () => {
                            try {
                                AnimationHelper.fe_ani_dict[uc_start].Pause(uc_start);
                                Loger.ev(ev_info.id + "事件中，成功暂停了" + tcode + "的动画。");
                            }
                            catch (Exception ex) {
                                Loger.error(ex);
                            }
                        }, 0);
                    }
                    else {
                        // Otherwise, the first model item for the code is looked up in
                        // item_loading_dict. If its loading view implements ILoading, that
                        // animation is paused; if not, nothing happens for this code.
                        var uitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                        if (UI_INST.item_loading_dict.ContainsKey(uitem)) {
                            var loading = UI_INST.item_loading_dict[uitem];
                            (loading as ILoading)?.PauseAni();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// 暂停动画（Uwp）
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_pause_animation_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Follows the same flow as EVENT_pause_animation but against the UWP registries and
            // without a bulk storyboard pause. Only targets with no entry in
            // AnimationHelper_Uwp.fe_ani_dict are acted on, through their loading view.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;
                var target_uicodes = new string[0];
                if (ani_info == null || string.IsNullOrWhiteSpace(ani_info.target_uicode)) {   // 如果没有传入目标控件UICODE 则为全部
                    // With no target given, the list comes from the UWP fe_item_dict, and no
                    // storyboards are paused directly in this branch.
                    target_uicodes = AnimationHelper_Uwp.fe_item_dict.Values.Where(a => (a) != null).Select(a => a.uicode).Distinct().ToArray();
                }
                else {
                    if (ani_info != null) {
                        target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                    }
                }

                var filters = StaticTool.ValStr(ani_info?.val_text);     // 排除过滤器
                if (filters.StartsWith("except:")) {
                    filters = filters.Replace("except:", "");
                    var ignors = FileNameHelper.GetFmtName(filters, "", glbinfo).Split(',');
                    if (ignors.Any())
                        target_uicodes = target_uicodes.Except(ignors).ToArray();
                }


                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        // UI不存在了 暂停动画失败日志记录；但是还是继续执行events_after_done；
                        Loger.ev("※※※" + ev_info.id + "事件中，暂停动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        // The lookup uses UI_INST_Uwp, but the follow-up events are dispatched
                        // through UI_INST.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var p_rec = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    var uc_start = p_rec;
                    // Targets that do have a registered animation in fe_ani_dict pass through with
                    // no action in this method.
                    if (!AnimationHelper_Uwp.fe_ani_dict.ContainsKey(uc_start)) {
                        var uitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                        if (UI_INST_Uwp.item_loading_dict.ContainsKey(uitem)) {
                            var loading = UI_INST_Uwp.item_loading_dict[uitem];
                            (loading as ILoading)?.PauseAni();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// 恢复播放动画
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_resume_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Mirrors the pause handler but calls Resume. It reads no except: filter, so val_text
            // has no effect here.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;
                var target_uicodes = new string[0];
                if (ani_info == null || string.IsNullOrWhiteSpace(ani_info.target_uicode)) {   // 如果没有传入目标控件UICODE 则为全部
                    target_uicodes = AnimationHelper.fe_item_dict.Values.Where(a => (a) != null).Select(a => a.uicode).Distinct().ToArray();
                    // In the all-targets case, every stored storyboard is resumed and its
                    // animation_stop_dict entry is reset to false, clearing the flag that pause
                    // and stop set.
                    StaticTool.begin_do_ui(this, () => {
                        foreach (var ani in AnimationHelper.key_storyboard_local_dict.Values) {
                            if (ani == null)
                                continue;
                            ani.Resume();
                            AnimationHelper.animation_stop_dict[ani] = false;
                        }
                    }, 0);
                }
                else {
                    if (ani_info != null) {
                        target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                    }
                }


                // As with pause, events_after_done are only run here for codes that are not
                // registered.
                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        Loger.ev("※※※" + ev_info.id + "事件中，恢复动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var p_rec = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    var uc_start = p_rec;
                    if (AnimationHelper.fe_ani_dict.ContainsKey(uc_start)) {
                        StaticTool.do_ui(Application.Current, () => {
                            try {
                                AnimationHelper.fe_ani_dict[uc_start].Resume(uc_start);
                                Loger.ev(ev_info.id + "事件中，成功恢复了" + tcode + "的动画。");
                            }
                            catch (Exception ex) {
                                // A failure here goes to the grouped API log, using the glbinfo
                                // captured by the lambda, rather than to Loger.error as in the
                                // pause handler.
                                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                            }
                        }, 0);
                    }
                    else {
                        // Without a registered animation, the loading view's animation is resumed
                        // through ILoading.ResumeAni when such a view exists for the item.
                        var uitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                        if (UI_INST.item_loading_dict.ContainsKey(uitem)) {
                            var loading = UI_INST.item_loading_dict[uitem];
                            (loading as ILoading)?.ResumeAni();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// 恢复动画播放（UWP）
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_resume_animation_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // UWP counterpart of the resume handler, with no bulk storyboard resume and no except:
            // filter. Only the loading views of targets lacking an AnimationHelper_Uwp.fe_ani_dict
            // entry are resumed.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;
                var target_uicodes = new string[0];
                if (ani_info == null || string.IsNullOrWhiteSpace(ani_info.target_uicode)) {   // 如果没有传入目标控件UICODE 则为全部
                    target_uicodes = AnimationHelper_Uwp.fe_item_dict.Values.Where(a => (a) != null).Select(a => a.uicode).Distinct().ToArray();
                }
                else {
                    if (ani_info != null) {
                        target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                    }
                }


                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        Loger.ev("※※※" + ev_info.id + "事件中，恢复动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        // Missing UWP targets still fire the follow-ups, dispatched through
                        // UI_INST.
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var p_rec = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    var uc_start = p_rec;
                    if (!AnimationHelper_Uwp.fe_ani_dict.ContainsKey(uc_start)) {
                        var uitem = UI_INST_Uwp.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                        if (UI_INST_Uwp.item_loading_dict.ContainsKey(uitem)) {
                            var loading = UI_INST_Uwp.item_loading_dict[uitem];
                            (loading as ILoading)?.ResumeAni();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        /// <summary>
        /// 停止动画事件；；；会将动画设置为初始状态；
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal bool EVENT_stop_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null) {
            // Differs from pause in that Stop returns an animation to its initial state. The stop
            // flag in animation_stop_dict is set to true both in the all-targets case and for each
            // stopped element.
            try {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) {
                    return false;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                param_info ani_info = ev_info.do_event_param;
                var target_uicodes = new string[0];
                if (ani_info == null || string.IsNullOrWhiteSpace(ani_info.target_uicode)) {   // 如果没有传入目标控件UICODE 则为全部
                    target_uicodes = AnimationHelper.fe_item_dict.Values.Where(a => (a) != null).Select(a => a.uicode).Distinct().ToArray();
                    StaticTool.begin_do_ui(this, () => {
                        foreach (var ani in AnimationHelper.key_storyboard_local_dict.Values) {
                            if (ani == null)
                                continue;
                            // Storyboard.Stop removes the storyboard's effect, so the animated
                            // properties go back to their base values; the flag below records it
                            // as stopped.
                            ani.Stop();
                            AnimationHelper.animation_stop_dict[ani] = true;
                        }
                    }, 0);
                }
                else {
                    if (ani_info != null) {
                        target_uicodes = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo).Split(',');
                    }
                }

                // The same except: exclusion as in the pause handler applies; for example,
                // "except:logo" stops everything but logo when no target is given.
                var filters = StaticTool.ValStr(ani_info?.val_text);     // 排除过滤器
                if (filters.StartsWith("except:")) {
                    filters = filters.Replace("except:", "");
                    var ignors = FileNameHelper.GetFmtName(filters, "", glbinfo).Split(',');
                    if (ignors.Any())
                        target_uicodes = target_uicodes.Except(ignors).ToArray();
                }


                foreach (var tcode in target_uicodes) {
                    // 先检查是否存在这个UI了；
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode)) {
                        Loger.ev("※※※" + ev_info.id + "事件中，停止动画失败，因为动画目标" + tcode + "不存在 ，跳过，但是继续执行它的完成事件events_after_done。");
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                        continue;
                    }

                    var p_rec = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();    // 获取参数对象对应控件对象
                    var uc_start = p_rec;
                    if (AnimationHelper.fe_ani_dict.ContainsKey(uc_start)) {
                        StaticTool.do_ui(Application.Current, () => {
                            try {
                                // After stopping, the element's animation object is flagged true
                                // in animation_stop_dict, keyed by that object rather than by the
                                // element.
                                AnimationHelper.fe_ani_dict[uc_start].Stop(uc_start);
                                Loger.ev(ev_info.id + "事件中，成功停止了" + tcode + "的动画。");
                                AnimationHelper.animation_stop_dict[AnimationHelper.fe_ani_dict[uc_start]] = true;
                            }
                            catch (Exception ex) {
                                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                            }
                        }, 0);
                    }
                    else {
                        // Elements without a registered animation stop their loading view through
                        // ILoading.StopAni when one exists for the item.
                        var uitem = UI_INST.uielement_uiitem_uicode_item[tcode].FirstOrDefault();
                        if (UI_INST.item_loading_dict.ContainsKey(uitem)) {
                            var loading = UI_INST.item_loading_dict[uitem];
                            (loading as ILoading)?.StopAni();
                        }
                    }
                }
                return true;
            }
            catch (Exception ex) {
                // Unhandled failures in the stop handler are logged with the group number and
                // group uid and reported as false.
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        #endregion
    }
}
