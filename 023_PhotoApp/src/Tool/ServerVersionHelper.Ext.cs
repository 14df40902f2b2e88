using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using PhotoApp.Enums;
using PhotoApp.UC;
using PhotoApp.ModelsServer;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The event_ext handlers that EVENT_event_ext (ServerVersionHelper.DownloadAndEventExt.cs) maps by name and no
    /// other piece holds, with the helpers they and their siblings share.
    /// </summary>
    public static partial class ServerVersionHelper
    {
        #region 支付
        /// <summary>
        /// 请求支付条码（page-pay 加载后）：向平台申请带单据的付款码（cam/PayStyle），生成二维码图片，更新金额，
        /// 开始主动查询付款结果；成功后才执行本事件的后续事件（刷新金额、显示二维码）。
        /// val_text：本地存储路径；二维码显示宽度;二维码边距;背景色;前景色。val：当前风格参数名。
        /// </summary>
        internal static bool do_ext_request_pay(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var p = ev_info.do_event_param;
                var ps = StaticTool.ValStr(p?.val_text).Split(';');
                string qr_file = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(ps[0], "", glbinfo));
                int qr_wd = ps.Length > 1 && StaticTool.ValInt(ps[1]) > 0 ? StaticTool.ValInt(ps[1]) : 540;
                int qr_margin = ps.Length > 2 ? StaticTool.ValInt(ps[2]) : 20;
                string qr_bg = ps.Length > 3 && !string.IsNullOrWhiteSpace(ps[3]) ? ps[3] : "255,255,255,255";
                string qr_fore = ps.Length > 4 && !string.IsNullOrWhiteSpace(ps[4]) ? ps[4] : "255,0,0,0";
                string aiStyle = FileNameHelper.GetFmtName(p?.val, "", glbinfo);
                if (string.IsNullOrWhiteSpace(aiStyle)) aiStyle = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");

                // A new pay task: late results of an earlier one are ignored by the socket and the
                // query loop, which compare against curr_pay_taskuid.
                string taskUid = Guid.NewGuid().ToString();
                GlobalInfo.curr_pay_taskuid = taskUid;
                glbinfo.key_val_dict["curr_pay_money"] = "--";
                string mergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                string group_uid = glbinfo.curr_group_uid;
                ev_info.events_after_done_processed = true;

                StaticTool.do_thread_from_pool(() =>
                {
                    var styles = new List<string>() { aiStyle };
                    var result = PlatHelper.GetPay_Style_V2(mergename, group_uid, taskUid, GlobalInfo.get_plat_style_taskname(styles), styles, true, true, (int)glbinfo.curr_photype, out string request_str, out string response_str);
                    if (taskUid != GlobalInfo.curr_pay_taskuid)
                    {
                        Loger.info_detail_group_api("API-" + mergename + "-" + group_uid, "申请付款码完成后，支付任务已改变，放弃：" + taskUid);
                        return;
                    }
                    if (!result.Success || result.Data == null || string.IsNullOrWhiteSpace(result.Data.payQrCode))
                    {
                        Step_Watch.Failed_RequestTickcode(mergename, request_str, response_str, result.Data?.payTicketCode, "cam/PayStyle", result.ErrorMessage);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("向平台请求付款码失败"));
                        StaticTool.begin_do_ui(Application.Current.MainWindow, () =>
                        {
                            MessageBoxExt.Show(PepeLang.trans("向平台请求付款码失败，请稍后重试！") + "\n" + result.ErrorMessage, PepeLang.trans("请求失败"), MessageBoxButton.OK, MessageBoxImage.Hand);
                        });
                        return;
                    }
                    Step_Watch.Success_RequestTickcode(mergename, request_str, response_str, result.Data.payTicketCode, "cam/PayStyle", "请求成功，单据：" + result.Data.payTicketCode);
                    glbinfo.key_val_dict["curr_pay_money"] = result.Data.sumPrice.ToString("0.##");
                    FileNameHelper.CheckDir(qr_file);
                    result.Data.payQrCode.ToQrImg(qr_file, qr_wd, qr_margin, qr_bg, qr_fore);
                    PhotoApp.功能.PayHelper.StartQueryTickket(result.Data.payTicketCode);
                    UI_INST.do_events(ev_info.events_after_done, ev_info.is_asyn);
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
        /// 选风格后（需界面付款时）取本风格的付款信息（不开单据）：金额写入 curr_pay_money。
        /// Item1 为是否成功。
        /// </summary>
        internal static Tuple<bool, PayInfo> GetPayInfo2(MainWindow win)
        {
            var glbinfo = GlobalInfo.Instance;
            try
            {
                string aiStyle = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                var styles = new List<string>() { aiStyle };
                var result = PlatHelper.GetPay_Style_V2(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), glbinfo.curr_group_uid, GlobalInfo.curr_pay_taskuid, GlobalInfo.get_plat_style_taskname(styles), styles, false, true, (int)glbinfo.curr_photype, out string request_str, out string response_str);
                if (!result.Success || result.Data == null)
                {
                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "获取付款信息失败：" + result.ErrorMessage);
                    return new Tuple<bool, PayInfo>(false, null);
                }
                glbinfo.key_val_dict["curr_pay_money"] = result.Data.sumPrice.ToString("0.##");
                return new Tuple<bool, PayInfo>(true, result.Data);
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return new Tuple<bool, PayInfo>(false, null);
            }
        }
        #endregion

        #region AIGC 任务
        /// <summary>
        /// 清空当前AIGC任务标记（ev_info 可为 null）。
        /// </summary>
        internal static bool do_ext_empty_aigc_taskuid(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            glbinfo.curr_aigc_taskuid = string.Empty;
            return true;
        }
        #endregion

        #region 选中状态
        /// <summary>
        /// Clears the selection of the target lists (comma-separated uicodes of GridView/ListView
        /// elements); unknown codes and other element types are skipped.
        /// </summary>
        private static bool clear_list_selection(do_event_info ev_info, GlobalInfoInst glbinfo, string what)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                if (ev_info.do_event_param == null) return false;
                foreach (var code in FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) continue;
                    foreach (var lst in UI_INST_Uwp.uielement_uiitem_uicode_fe[code].OfType<Windows.UI.Xaml.Controls.ListViewBase>())
                    {
                        StaticTool.begin_do_ui(lst, () => { lst.SelectedIndex = -1; });
                    }
                }
                Loger.ev(ev_info.id + "事件中，清除了选中项：" + what);
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        internal static bool do_ext_reset_imgslt(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "imgslt");
        internal static bool do_ext_clear_opt_bg(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "bg");
        internal static bool do_ext_clear_opt_border(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "border");
        internal static bool do_ext_clear_opt_face(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "face");
        internal static bool do_ext_clear_opt_color(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "color");
        internal static bool do_ext_clear_opt_text(do_event_info ev_info, GlobalInfoInst glbinfo = null) => clear_list_selection(ev_info, glbinfo, "text");
        #endregion

        #region 加载动画
        /// <summary>
        /// The loading controls of the target uicodes; with no target, every registered one.
        /// </summary>
        private static List<ILoading> get_loadings(do_event_info ev_info, GlobalInfoInst glbinfo)
        {
            var code_str = ev_info.do_event_param == null ? "" : FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
            if (string.IsNullOrWhiteSpace(code_str))
                return UI_INST_Uwp.item_loading_dict.Values.OfType<ILoading>().ToList();
            var codes = code_str.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            return UI_INST_Uwp.item_loading_dict.Where(a => codes.Contains(a.Key.uicode)).Select(a => a.Value).OfType<ILoading>().ToList();
        }

        /// <summary>
        /// 暂停 loading 动画（无目标时为全部），避免浪费资源。
        /// </summary>
        internal static bool do_ext_pause_loading(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ld in get_loadings(ev_info, glbinfo))
                StaticTool.begin_do_ui(ld as Windows.UI.Xaml.FrameworkElement, () => ld.PauseAni());
            return true;
        }

        /// <summary>
        /// 恢复 loading 动画（无目标时为全部）。
        /// </summary>
        internal static bool do_ext_resume_loading(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ld in get_loadings(ev_info, glbinfo))
                StaticTool.begin_do_ui(ld as Windows.UI.Xaml.FrameworkElement, () => ld.ResumeAni());
            return true;
        }

        /// <summary>
        /// 停止并隐藏 loading 动画（无目标时为全部）。
        /// </summary>
        internal static bool do_ext_loading_hide_animation(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ld in get_loadings(ev_info, glbinfo))
            {
                var fe = ld as Windows.UI.Xaml.FrameworkElement;
                StaticTool.begin_do_ui(fe, () =>
                {
                    ld.StopAni();
                    fe.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                });
            }
            return true;
        }
        #endregion

        #region 打印动画
        /// <summary>
        /// The print animation controls of the target uicodes; with no target, every one.
        /// </summary>
        private static List<UC_PrintAni_Uwp> get_printanis(do_event_info ev_info, GlobalInfoInst glbinfo)
        {
            var code_str = ev_info.do_event_param == null ? "" : FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
            if (string.IsNullOrWhiteSpace(code_str)) return UI_INST_Uwp.item_printani_dict.Values.Where(a => a != null).ToList();
            var codes = code_str.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            return UI_INST_Uwp.item_printani_dict.Where(a => a.Value != null && codes.Contains(a.Key.uicode)).Select(a => a.Value).ToList();
        }

        /// <summary>
        /// 更新打印动画的图片：前景为 val（格式化后的路径，缺省为当前合成结果），背景为 val_text（缺省同前景）。
        /// </summary>
        internal static bool do_ext_update_img_source_print(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            var p = ev_info.do_event_param;
            var front = FileNameHelper.GetFmtName(p?.val, "", glbinfo);
            if (string.IsNullOrWhiteSpace(front)) front = glbinfo.curr_pho_merge_file;
            var back = FileNameHelper.GetFmtName(p?.val_text, "", glbinfo);
            if (string.IsNullOrWhiteSpace(back)) back = front;
            foreach (var ani in get_printanis(ev_info, glbinfo))
            {
                StaticTool.begin_do_ui(ani, () =>
                {
                    ani.set_image(back.ToBitmapImg_Static_Path_uwp(), front.ToBitmapImg_Static_Path_uwp());
                });
            }
            return true;
        }

        /// <summary>
        /// 更新打印动画的边框图：val（格式化后的路径），缺省为所选历史的边框（slt-hst-item-path-border）；为空时去掉边框。
        /// </summary>
        internal static bool do_ext_update_img_source_print_border(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            var border = FileNameHelper.GetFmtName(ev_info.do_event_param?.val, "", glbinfo);
            if (string.IsNullOrWhiteSpace(border)) border = StaticTool.Get(glbinfo.key_val_dict, "slt-hst-item-path-border");
            foreach (var ani in get_printanis(ev_info, glbinfo))
            {
                StaticTool.begin_do_ui(ani, () =>
                {
                    ani.set_image_border(string.IsNullOrWhiteSpace(border) ? null : border.ToBitmapImg_Static_Path_uwp());
                });
            }
            return true;
        }

        /// <summary>
        /// 重置打印动画到开始状态（遮住照片，等待播放）。
        /// </summary>
        internal static bool do_ext_reset_animation_print(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ani in get_printanis(ev_info, glbinfo))
                StaticTool.begin_do_ui(ani, () => ani.set_animation(ani.Width));
            return true;
        }

        /// <summary>
        /// 播放打印动画（从开始状态展开照片）。
        /// </summary>
        internal static bool do_ext_play_animation_print(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ani in get_printanis(ev_info, glbinfo))
                StaticTool.begin_do_ui(ani, () =>
                {
                    ani.set_animation(ani.Width);
                    ani.start_animation();
                });
            return true;
        }

        /// <summary>
        /// 停止打印动画。
        /// </summary>
        internal static bool do_ext_stop_animation_print(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            foreach (var ani in get_printanis(ev_info, glbinfo))
                StaticTool.begin_do_ui(ani, () => ani.stop_animation());
            return true;
        }

        /// <summary>
        /// 按当前风格的打印方案（print_animation）启用或关闭打印动画。
        /// </summary>
        internal static bool do_ext_check_pho_animation_set(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var print_param_info = PrintPool.get_print_param_info(StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name"), false);
                bool enable = print_param_info == null || print_param_info.print_animation;
                foreach (var ani in get_printanis(ev_info, glbinfo))
                    ani.SetAniEnable(enable);
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region 拍照
        /// <summary>
        /// 连拍时前进到下一张：拍照索引加一。
        /// </summary>
        internal static bool do_ext_set_next_pho_idx(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            glbinfo.curr_pho_idx = glbinfo.curr_pho_idx < 0 ? 0 : glbinfo.curr_pho_idx + 1;
            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "下一张拍照索引为：" + glbinfo.curr_pho_idx);
            return true;
        }
        #endregion

        #region 视频录制
        /// <summary>
        /// Asks the camera (its subscriber, CameraManager) to start or stop video recording, the
        /// way EVENT_pho_one_pic asks for a photo.
        /// </summary>
        private static bool publish_video_capture(do_event_info ev_info, GlobalInfoInst glbinfo, PubMsgType msgtype, string what)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            var code = ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode;
            if (ev_info.is_asyn) MsgManager.PublishMsgAsyn(msgtype, code);
            else MsgManager.PublishMsg(msgtype, code);
            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans(what));
            return true;
        }

        internal static bool do_ext_start_recording(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StartCaptureVideo, "启动 视频录制");
        internal static bool do_ext_start_recording_mode(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StartCaptureVideo_Mode, "进入 录制模式");
        internal static bool do_ext_start_recording_record(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StartCaptureVideo_Record, "启动 视频录制");
        internal static bool do_ext_stop_recording(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StopCaptureVideo, "停止 视频录制");
        internal static bool do_ext_stop_recording_record(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StopCaptureVideo_Record, "停止 视频录制");
        internal static bool do_ext_stop_recording_mode(do_event_info ev_info, GlobalInfoInst glbinfo = null) => publish_video_capture(ev_info, glbinfo, PubMsgType.StopCaptureVideo_Mode, "退出 录制模式");

        /// <summary>
        /// Whether the record counter shows the seconds recorded; set by record-counter-enable
        /// (val "false" turns it off).
        /// </summary>
        private static bool record_counter_enabled = true;
        private static DateTime record_counter_begin = DateTime.MinValue;

        /// <summary>
        /// 录制计时开始：每秒把已录制秒数写入 key_val_dict["record-counter"] 并刷新目标文字元素，直到 record-counter-stop。
        /// </summary>
        internal static bool do_ext_record_counter_start(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            do_ext_record_counter_stop(ev_info, glbinfo);
            if (!record_counter_enabled) return true;
            var cts = new System.Threading.CancellationTokenSource();
            _cancellationTokenSource = cts;
            record_counter_begin = DateTime.Now;
            var target = ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode;
            var ginfo = glbinfo;
            timer_task = Task.Run(async () =>
            {
                while (!cts.IsCancellationRequested)
                {
                    ginfo.key_val_dict["record-counter"] = ((int)(DateTime.Now - record_counter_begin).TotalSeconds).ToString();
                    if (!string.IsNullOrWhiteSpace(target))
                        UI_INST.do_events(new do_event_info() { do_event = eventtype.text_update, is_asyn = true, do_event_param = new param_info() { target_uicode = target } });
                    try { await Task.Delay(1000, cts.Token); } catch (TaskCanceledException) { }
                }
            });
            return true;
        }

        /// <summary>
        /// 录制计时停止。
        /// </summary>
        internal static bool do_ext_record_counter_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            var cts = _cancellationTokenSource;
            _cancellationTokenSource = null;
            cts?.Cancel();
            return true;
        }

        /// <summary>
        /// 录制计时启用/停用：val 为 "false" 时停用（并停止正在走的计时）。
        /// </summary>
        internal static bool do_ext_record_counter_enable(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            record_counter_enabled = StaticTool.ValStr(ev_info.do_event_param?.val).ToLower() != "false";
            if (!record_counter_enabled) do_ext_record_counter_stop(ev_info, glbinfo);
            return true;
        }
        #endregion

        #region 预览与照片的显示缩放
        /// <summary>
        /// The display scale that recording uses for the live preview and the photo (the "large"
        /// state). Read from the common setting "video-render-scale" the first time; 1 when unset.
        /// </summary>
        internal static double record_pho_scale
        {
            get
            {
                if (_record_pho_scale <= 0)
                {
                    var v = StaticTool.ValDb(CfgHelper.GetCommonSetVal("video-render-scale"));
                    _record_pho_scale = v > 0 ? v : 1d;
                }
                return _record_pho_scale;
            }
            set { _record_pho_scale = value; }
        }

        /// <summary>
        /// Applies a display scale to the live preview and photo controls of the target uicode,
        /// the way do_ext_video_render_scale_change_to_large does.
        /// </summary>
        private static bool apply_render_scale(do_event_info ev_info, GlobalInfoInst glbinfo, double scale)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                GlobalInfo.VideoRenderTransScale = scale;
                GlobalInfo.PhoRenderTransScale = scale;
                if (ev_info.do_event_param == null || string.IsNullOrWhiteSpace(ev_info.do_event_param.target_uicode)) return true;
                string uc_uicode = ev_info.do_event_param.target_uicode;
                if (!GlobalInfo.IsUwp)
                {
                    var ui = StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho;
                    if (ui != null) Application.Current.Dispatcher.BeginInvoke(new Action(() => ui.set_rotate_scale()));
                }
                else
                {
                    var ui = StaticTool.Get(UI_INST_Uwp.uielement_uiitem_uicode_fe, uc_uicode).FirstOrDefault() as UC.UC_TakePho_Uwp;
                    if (ui != null) StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () => ui.set_rotate_scale(), 0);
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
        /// 录制用的显示缩放改为 val（大于 0 时记下），并应用。
        /// </summary>
        internal static bool do_ext_video_render_scale_change(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            var v = StaticTool.ValDb(ev_info.do_event_param?.val);
            if (v > 0) record_pho_scale = v;
            return apply_render_scale(ev_info, glbinfo, record_pho_scale);
        }

        /// <summary>
        /// 恢复预览与图片的显示缩放比例，取消视频录制的特殊处理。
        /// </summary>
        internal static bool do_ext_video_render_scale_change_to_cancel(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return apply_render_scale(ev_info, glbinfo, 1d);
        }

        /// <summary>
        /// 预览与图片按正常比例显示。
        /// </summary>
        internal static bool do_ext_video_render_scale_change_to_normal(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return apply_render_scale(ev_info, glbinfo, 1d);
        }
        #endregion

        #region 平台资源
        /// <summary>
        /// The local cache path of a platform resource URL: cache-plat\{host}\{path}, with a
        /// hash of the query string added to the name when there is one. Anything that is not an
        /// http(s) URL is already local and comes back unchanged.
        /// </summary>
        internal static string url_plat_to_local_path(string url)
        {
            if (string.IsNullOrWhiteSpace(url)) return url;
            if (!url.Trim().ToLower().StartsWith("http")) return url;
            if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out Uri uri)) return url;
            var rel = Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/').Replace('/', '\\');
            if (string.IsNullOrWhiteSpace(rel)) rel = "index";
            if (!string.IsNullOrEmpty(uri.Query))
                rel = Path.Combine(Path.GetDirectoryName(rel) ?? "", Path.GetFileNameWithoutExtension(rel) + "_" + uri.Query.ToMd5() + Path.GetExtension(rel));
            foreach (var c in Path.GetInvalidPathChars()) rel = rel.Replace(c, '_');
            return AppDomain.CurrentDomain.BaseDirectory + @"cache-plat\" + uri.Host + "\\" + rel;
        }
        #endregion
    }
}
