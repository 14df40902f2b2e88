using PhotoApp.Enums;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace PhotoApp
{
    /// <summary>
    /// 事件处理：OnDoEventCommon 按名字分派、但其它文件没有的 EVENT_* 处理方法，以及 MainWindow 其它缺少的成员。
    /// </summary>
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The main window; the same object as winmain.
        /// </summary>
        internal static MainWindow Instance { get { return winmain; } }

        /// <summary>
        /// True while a print started from the AI result is being prepared; cleared once the
        /// print request has been handed over.
        /// </summary>
        internal static bool now_begin_print = false;

        #region 显示与隐藏
        /// <summary>
        /// 显示元素（WPF）
        /// </summary>
        internal bool EVENT_visible(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_visible_wpf(ev_info, glbinfo, true, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// 隐藏元素（WPF）
        /// </summary>
        internal bool EVENT_hide(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_visible_wpf(ev_info, glbinfo, false, MethodBase.GetCurrentMethod());
        }

        private bool set_visible_wpf(do_event_info ev_info, GlobalInfoInst glbinfo, bool visible, MethodBase mb)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, mb, ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                string real_code = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo) ?? "";
                foreach (var code in real_code.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                    var uc_start = UI_INST.try_get_container(UI_INST.uielement_uiitem_uicode_fe[code].FirstOrDefault());
                    UI_INST.uielement_uiitem_uicode_item[code].FirstOrDefault().visible = visible;
                    ev_info.events_after_done_processed = true;
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        uc_start.Visibility = visible ? Visibility.Visible : Visibility.Hidden;
                        // 后续事件要在UI显示/隐藏之后执行
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                    }, 0);
                    Loger.ev(ev_info.id + "事件中，" + (visible ? "显示" : "隐藏") + "目标对象" + code + "成功。");
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// 显示元素（Uwp），与 EVENT_hide_uwp 相对
        /// </summary>
        internal bool EVENT_visible_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                string real_code = FileNameHelper.GetFmtName(FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo) ?? "", "", glbinfo);
                foreach (var code in real_code.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                    var uc_src = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();
                    var uc_start = UI_INST_Uwp.try_get_container(uc_src);
                    var uc_item = UI_INST_Uwp.uielement_uiitem_uicode_item[code].FirstOrDefault();
                    uc_item.visible = true;
                    ev_info.events_after_done_processed = true;
                    StaticTool.begin_do_ui(uc_start, () =>
                    {
                        // A hidden page shown here runs its after-load events, as goto_page_uwp does.
                        bool page_shown = uc_start.Visibility != Windows.UI.Xaml.Visibility.Visible;
                        uc_start.Visibility = Windows.UI.Xaml.Visibility.Visible;
                        UI_INST_Uwp.do_update_visible_by_ref(code);
                        if (page_shown) do_page_events_after_loaded(uc_item);
                        UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
                    });
                    Loger.ev(ev_info.id + "事件中，显示目标对象" + code + "成功。");
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// 页面显示时执行其 events_after_loaded（UC_BG_Uwp 创建页面时跳过它们）：goto_page_uwp 与 EVENT_visible_uwp 每次显示页面时调用。
        /// </summary>
        internal static void do_page_events_after_loaded(uiitem_base page)
        {
            if (page != null && page.is_page && page.events_after_loaded != null && page.events_after_loaded.Any())
                UI_INST.do_events(page.events_after_loaded);
        }
        #endregion

        #region 音频
        /// <summary>
        /// 音频停止（WPF），与 EVENT_audio_play 相对
        /// </summary>
        internal bool EVENT_audio_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var tcode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (UI_INST.audios_uiitem.Values.Any(a => a.uicode == tcode))
                {
                    foreach (var pitem in UI_INST.audios_uiitem.Where(a => a.Value.uicode == tcode).ToList())
                    {
                        pitem.Key.Stop();
                        Loger.ev(ev_info.id + "事件中，成功停止了音频文件播放。");
                    }
                }
                else if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))
                {
                    var uc_start = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();
                    StaticTool.begin_do_ui(uc_start, () =>
                    {
                        MediaElement me = uc_start as MediaElement;
                        if (me == null) me = (uc_start as IViewContainer)?.ContentEle as MediaElement;
                        if (me == null) return;
                        // Stop works only in Manual mode.
                        me.LoadedBehavior = MediaState.Manual;
                        me.Stop();
                        Loger.ev(ev_info.id + "事件中，成功停止了音频文件播放。");
                    });
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }

        /// <summary>
        /// 音频播放（Uwp）：.wav 元素由 UI_INST_Uwp.audios_uiitem 的 SoundPlayer 播放，其它为媒体元素。
        /// </summary>
        internal bool EVENT_audio_play_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return audio_play_stop_uwp(ev_info, glbinfo, true, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// 音频停止（Uwp）
        /// </summary>
        internal bool EVENT_audio_stop_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return audio_play_stop_uwp(ev_info, glbinfo, false, MethodBase.GetCurrentMethod());
        }

        private bool audio_play_stop_uwp(do_event_info ev_info, GlobalInfoInst glbinfo, bool play, MethodBase mb)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, mb, ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                foreach (var tcode in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    var players = UI_INST_Uwp.audios_uiitem.Where(a => a.Value.uicode == tcode).Select(a => a.Key).ToList();
                    if (players.Any())
                    {
                        foreach (var player in players)
                        {
                            if (play) player.Play(); else player.Stop();
                        }
                        Loger.ev(ev_info.id + "事件中，成功" + (play ? "启动" : "停止") + "了音频文件播放：" + tcode);
                        continue;
                    }
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tcode)) continue;
                    var uc_start = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();
                    StaticTool.do_ui(uc_start, () =>
                    {
                        if (uc_start is Windows.UI.Xaml.Controls.MediaPlayerElement mpe)
                        {
                            if (mpe.MediaPlayer == null || mpe.MediaPlayer.PlaybackSession == null) return;
                            if (play) mpe.MediaPlayer.Play(); else mpe.MediaPlayer.Pause();
                        }
                        else
                        {
                            var me = uc_start as Windows.UI.Xaml.Controls.MediaElement ?? (uc_start as IViewContainer)?.ContentEle as Windows.UI.Xaml.Controls.MediaElement;
                            if (me == null) return;
                            if (play) me.Play(); else me.Stop();
                        }
                        Loger.ev(ev_info.id + "事件中，成功" + (play ? "启动" : "停止") + "了音频文件播放：" + tcode);
                    }, 0, 20, 2000);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        #endregion

        #region 点击与事件
        /// <summary>
        /// 停止事件：本事件之后的后续事件不再执行。
        /// </summary>
        internal bool EVENT_event_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
            ev_info.events_after_done_processed = true;
            Loger.ev(ev_info.id + "事件中，停止了后续事件。");
            return true;
        }

        internal bool EVENT_enable_click_false(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_enable_click(ev_info, glbinfo, false, UI_INST.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        internal bool EVENT_enable_click_true(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_enable_click(ev_info, glbinfo, true, UI_INST.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        internal bool EVENT_enable_click_false_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_enable_click(ev_info, glbinfo, false, UI_INST_Uwp.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        internal bool EVENT_enable_click_true_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_enable_click(ev_info, glbinfo, true, UI_INST_Uwp.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// 启用/停用元素的点击：点击处理（do_Uc_MouseLeftButtonDown）读 uiitem_base.enable_click。
        /// </summary>
        private bool set_enable_click(do_event_info ev_info, GlobalInfoInst glbinfo, bool enable, Dictionary<string, List<uiitem_base>> items, MethodBase mb)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, mb, ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                foreach (var code in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!items.ContainsKey(code)) continue;
                    foreach (var item in items[code]) item.enable_click = enable;
                    Loger.ev(ev_info.id + "事件中，" + (enable ? "启用" : "停用") + "了" + code + "的点击。");
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }

        internal bool EVENT_set_item_property(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_item_property(ev_info, glbinfo, UI_INST.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        internal bool EVENT_set_item_property_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return set_item_property(ev_info, glbinfo, UI_INST_Uwp.uielement_uiitem_uicode_item, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// 设置对象属性：目标元素的 uiitem_base 属性 key 设为 val（格式化后）。
        /// </summary>
        private bool set_item_property(do_event_info ev_info, GlobalInfoInst glbinfo, Dictionary<string, List<uiitem_base>> items, MethodBase mb)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, mb, ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var p = ev_info.do_event_param;
                // "col-col-set" and "updateui" (one element without col-col-set): val_uicode, val and
                // val_text are parallel comma lists; element i gets property val[i] = val_text[i], and its view is refreshed.
                if (p.val_api_param == "col-col-set" || p.apiname == "updateui")
                {
                    var codes = FileNameHelper.GetFmtName(p.val_uicode, "", glbinfo).Split(',');
                    var keys = StaticTool.ValStr(p.val).Split(',');
                    var vals = FileNameHelper.GetFmtName(p.val_text, "", glbinfo).Split(',');
                    for (int i = 0; i < codes.Length && i < keys.Length && i < vals.Length; i++)
                    {
                        var pi = typeof(uiitem_base).GetProperty(keys[i]);
                        if (pi == null || !items.ContainsKey(codes[i])) continue;
                        foreach (var item in items[codes[i]]) _ = item.SetPropertyValue_With_UiUpdate(pi, vals[i]);
                    }
                    return true;
                }
                var pinfo = typeof(uiitem_base).GetProperty(p.key);
                if (pinfo == null)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，属性" + p.key + "不存在，跳过。");
                    return true;
                }
                var val = FileNameHelper.GetFmtName(p.val, "", glbinfo);
                foreach (var code in FileNameHelper.GetFmtName(p.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!items.ContainsKey(code)) continue;
                    foreach (var item in items[code]) StaticToolPart.SetPropertyValue(item, pinfo, val);
                    Loger.ev(ev_info.id + "事件中，设置了" + code + "的属性" + p.key + "=" + val);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        #endregion

        #region 拍照与API
        /// <summary>
        /// 拍照环境初始化：清空本组已拍的照片，拍照索引回到起点，重新读取相机列表。
        /// </summary>
        internal bool EVENT_pho_mul_init(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                glbinfo.CurrPhoGroupDict_Large.Clear();
                glbinfo.CurrPhoGroupDict_Small.Clear();
                glbinfo.CurrPhoGroupDict_Beauty_Large.Clear();
                glbinfo.curr_pho_idx = -1;
                // The camera list: USB cameras are enumerated again (the DSLR list is kept by the
                // camera back end as devices connect).
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.USB)
                {
                    VideoCaptureHelper.cmbCameraDevices = WebcamWithOpenCV.CameraDevicesEnumerator.GetAllConnectedCameras();
                    GlobalInfo.curr_camera_lst_usb = VideoCaptureHelper.cmbCameraDevices.Select(a => a.Name).ToList();
                }
                MsgManager.PublishMsgAsyn(PubMsgType.PhoDoneCountChanged, 0);
                Loger.ev(ev_info.id + "事件中，完成了拍照环境初始化。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }

        internal bool EVENT_pho_process_by_api(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return pho_process_by_api(ev_info, glbinfo, MethodBase.GetCurrentMethod());
        }

        internal bool EVENT_pho_process_by_api_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return pho_process_by_api(ev_info, glbinfo, MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// API处理：运行本地程序 apipath（输入图片为 lst_files_for_api，参数为 val_api_param；3D.exe 光栅工具串行执行），
        /// 返回的结果文件存入 key_val_dict[apiname]。
        /// </summary>
        private bool pho_process_by_api(do_event_info ev_info, GlobalInfoInst glbinfo, MethodBase mb)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, mb, ev_info)) return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var p = ev_info.do_event_param;
                if (!process_by_api_serialized(p, FileNameHelper.GetFmtName(p.val_api_param, "", glbinfo), glbinfo, out string rstfile, out string msg))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，API处理失败：" + p.apipath + "," + msg);
                    return false;
                }
                glbinfo.key_val_dict[StaticTool.ValStr(p.apiname)] = rstfile;
                Loger.ev(ev_info.id + "事件中，API处理成功：" + rstfile);
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api($"API-{glbinfo.pho_group_set_filename.curr_pho_group_no}-{glbinfo.curr_group_uid}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                return false;
            }
        }
        #endregion

        #region 窗口与设置
        /// <summary>
        /// 切换窗口状态（全屏/窗口）
        /// </summary>
        internal bool EVENT_win_size_toggle(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
            StaticTool.begin_do_ui(this, () => ToggleBorderStyle());
            return true;
        }

        /// <summary>
        /// 显示相机设置
        /// </summary>
        internal bool EVENT_show_cfg_camera(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
            do_cfg_show(cv_camera_bg, cv_camera);
            return true;
        }

        /// <summary>
        /// 显示方案列表
        /// </summary>
        internal bool EVENT_show_cfg_solu(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
            do_cfg_show(cv_solu_bg, cv_solu);
            return true;
        }

        /// <summary>
        /// 显示系统设置（Page_Set）：val_text 为先打开的页签，val 为 nameof(GlobalInfo.enbale_focus_animation) 时按该设置启用焦点动画。
        /// </summary>
        internal bool EVENT_show_cfg_multi(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
            var slt_tag = ev_info.do_event_param == null ? "" : StaticTool.ValStr(ev_info.do_event_param.val_text);
            var focus_ani = ev_info.do_event_param != null && ev_info.do_event_param.val == nameof(GlobalInfo.enbale_focus_animation) && GlobalInfo.enbale_focus_animation;
            StaticTool.begin_do_ui(this, () =>
            {
                // One settings hub at a time: an open one is replaced by the newly requested tab.
                foreach (var old in pop_common_eles.Where(a => a is Pages.Page_Set).ToList()) pop_common_eles.Remove(old);
                var frm = new Pages.Page_Set(slt_tag, focus_ani);
                pop_common_eles.Add(frm);
                show_pop_common(frm);
            });
            return true;
        }
        #endregion

        #region 设置保存
        /// <summary>
        /// 保存本地相机设置（与 LocalCfg_Load 读的文件、加密方式相同）。
        /// </summary>
        internal bool LocalCfg_Save()
        {
            try
            {
                string file = GlobalInfo.file_localsett_cam;
                FileNameHelper.CheckDir(file);
                File.WriteAllText(file, JsonConvert.SerializeObject(GlobalInfo.curr_localcfg).get_enc_data_str());
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        #endregion

        #region 页面与媒体
        /// <summary>
        /// 把页面的 Uwp 元素放进容器（最上层）并显示。
        /// </summary>
        internal void AddControlUwp(Windows.UI.Xaml.Controls.Panel container, uiitem_base uc)
        {
            if (container == null || uc == null) return;
            if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc.uicode)) return;
            var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc.uicode].FirstOrDefault();
            if (fe == null) return;
            StaticTool.begin_do_ui(container, () =>
            {
                if (container.Children.LastOrDefault() != fe)
                {
                    (fe.Parent as Windows.UI.Xaml.Controls.Panel)?.Children.Remove(fe);
                    container.Children.Add(fe);
                }
                fe.Visibility = Windows.UI.Xaml.Visibility.Visible;
            });
        }

        private static List<Windows.UI.Xaml.Controls.MediaPlayerElement> get_mp4_players(do_event_info ev_info)
        {
            var lst = new List<Windows.UI.Xaml.Controls.MediaPlayerElement>();
            if (ev_info.do_event_param == null) return lst;
            foreach (var code in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", GlobalInfo.Instance).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code))
                    lst.AddRange(UI_INST_Uwp.uielement_uiitem_uicode_fe[code].OfType<Windows.UI.Xaml.Controls.MediaPlayerElement>());
                if (Branch.VideoIdx.mp4file_itemui_dict.ContainsKey(code))
                    lst.Add(Branch.VideoIdx.mp4file_itemui_dict[code]);
            }
            return lst.Where(a => a != null).Distinct().ToList();
        }

        /// <summary>
        /// play-mp4-ready：目标视频回到开头并暂停，等待播放。
        /// </summary>
        private void PrepareMp4ToStart(do_event_info ev_info)
        {
            foreach (var me in get_mp4_players(ev_info))
            {
                StaticTool.begin_do_ui(me, () =>
                {
                    if (me.MediaPlayer == null || me.MediaPlayer.PlaybackSession == null) return;
                    me.MediaPlayer.PlaybackSession.Position = TimeSpan.Zero;
                    me.MediaPlayer.Pause();
                });
            }
        }

        /// <summary>
        /// play-mp4-once：目标视频从头播放一次（不循环）。
        /// </summary>
        private void PlayMp4Once(do_event_info ev_info)
        {
            foreach (var me in get_mp4_players(ev_info))
            {
                StaticTool.begin_do_ui(me, () =>
                {
                    if (me.MediaPlayer == null || me.MediaPlayer.PlaybackSession == null) return;
                    me.MediaPlayer.IsLoopingEnabled = false;
                    me.MediaPlayer.PlaybackSession.Position = TimeSpan.Zero;
                    me.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    me.MediaPlayer.Play();
                });
            }
        }

        /// <summary>
        /// Per target uicode, the run that currently plays a frame sequence; a new run or a clear
        /// cancels the old one.
        /// </summary>
        private static Dictionary<string, CancellationTokenSource> png_serial_cts_dict = new Dictionary<string, CancellationTokenSource>();

        /// <summary>
        /// play-img-serial-once：序列帧播放一次。val 为帧图片目录（按文件名排序的 .png/.jpg），val_text 为每帧毫秒数（缺省 40）；
        /// 目标为 Uwp 的 Image 元素，播放完停在最后一帧。
        /// </summary>
        private void PlayPngSerialOnce(do_event_info ev_info)
        {
            var p = ev_info.do_event_param;
            if (p == null) return;
            var dir = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(p.val, "", GlobalInfo.Instance));
            if (!Directory.Exists(dir)) return;
            var frames = Directory.GetFiles(dir).Where(a => a.ToLower().EndsWith(".png") || a.ToLower().EndsWith(".jpg")).OrderBy(a => a).ToList();
            var ms = StaticTool.ValInt(p.val_text);
            if (ms <= 0) ms = 40;
            foreach (var code in FileNameHelper.GetFmtName(p.target_uicode, "", GlobalInfo.Instance).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();
                var img = fe as Windows.UI.Xaml.Controls.Image ?? (fe as IViewContainer)?.ContentEle as Windows.UI.Xaml.Controls.Image;
                if (img == null) continue;
                var cts = new CancellationTokenSource();
                lock (png_serial_cts_dict)
                {
                    if (png_serial_cts_dict.ContainsKey(code)) png_serial_cts_dict[code].Cancel();
                    png_serial_cts_dict[code] = cts;
                }
                Task.Run(async () =>
                {
                    foreach (var f in frames)
                    {
                        if (cts.IsCancellationRequested) return;
                        StaticTool.begin_do_ui(img, () => { if (!cts.IsCancellationRequested) img.Source = f.ToBitmapImg_Static_Path_uwp(); });
                        await Task.Delay(ms);
                    }
                });
            }
        }

        /// <summary>
        /// play-img-serial-once-clear：停止序列帧并清空图片。
        /// </summary>
        private void PlayPngSerialOnceClear(do_event_info ev_info)
        {
            if (ev_info.do_event_param == null) return;
            foreach (var code in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", GlobalInfo.Instance).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
            {
                lock (png_serial_cts_dict)
                {
                    if (png_serial_cts_dict.ContainsKey(code))
                    {
                        png_serial_cts_dict[code].Cancel();
                        png_serial_cts_dict.Remove(code);
                    }
                }
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].FirstOrDefault();
                var img = fe as Windows.UI.Xaml.Controls.Image ?? (fe as IViewContainer)?.ContentEle as Windows.UI.Xaml.Controls.Image;
                if (img == null) continue;
                StaticTool.begin_do_ui(img, () => { img.Source = null; });
            }
        }
        #endregion
    }
}
