/*
 * Handles a style-selection event. It resolves the AI style id from the event key, or from a
 * default matched by photo type and menu group number, and checks that the style caches are ready.
 * It then pushes the chosen style's settings into shared state: `key_val_dict`, `GlobalInfo` flags
 * and the per-screen event objects in `MainWindow.solu_id_objectall_dict`. The order is: clear the
 * previous task state, validate, then print/QR flags, layout orientation, recording mode, guide
 * layers and record length, per-screen card lists and photo counts, size types, camera refresh,
 * cloth data, and finally the payment branch. Several steps are queued on the UI thread or the
 * thread pool with delays, so they run after the method has returned. It returns true on success;
 * a validation failure or exception returns false with a diagnostic. A step-by-step trace is
 * always logged.
 */
using PhotoApp.Models;
using System;
using Tool.VMerge;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Windows;
using PhotoApp.Enums;
using Newtonsoft.Json;
using System.IO.Compression;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Diagnostics;
using PhotoApp.ModelsServer;
using Path = System.IO.Path;
using System.Security.RightsManagement;
using Windows.UI.Core;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Windows.System.Threading;
using DirectShowLib;
using System.Windows.Documents;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {

        /// <summary>
        /// 进行选择风格操作,
        /// </summary>
        /// <returns></returns>
        /// 
        internal static bool do_ext_slt_one_aistyle(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // A null `glbinfo` falls back to the shared instance. The group uid and group number
            // are captured here, on entry, so every log line and error report in this call is
            // tagged with the group that was current when selection began, even if later steps
            // change it.
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            var group_uid_when_comein = glbinfo.curr_group_uid;
            var group_code_when_comein = glbinfo.pho_group_set_filename.curr_pho_group_no;
            
            // 【调试日志】记录详细的风格选择流程
            StringBuilder detailedLog = new StringBuilder();
            // `detailedLog` collects one line per step and is written out in the finally block on
            // every exit path. It is also copied into `InnerExceptionMessage` when camera or
            // duration warnings are reported, so those reports carry the trace up to that point.
            detailedLog.AppendLine($"========== 风格选择详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailedLog.AppendLine($"[入参] GroupUID: {group_uid_when_comein}, GroupCode: {group_code_when_comein}");
            detailedLog.AppendLine($"[入参] EventType: {ev_info.event_ext_name}, EventKey: {ev_info.do_event_param?.key}");
            
            // Each validation failure below logs a diagnostic and returns false from inside this
            // try. The catch turns any unexpected exception into an `UnknownError` result, so
            // callers get false rather than an exception.
            try
            {                
                // Runs before any other step, with the same `glbinfo` that the rest of the method
                // reads.
                correct_single_style(glbinfo);
                detailedLog.AppendLine("[步骤1] 开始处理风格选择事件");
                // Resets the photo tag to "normal" on every style selection, before any
                // style-specific values are written.
                glbinfo.key_val_dict["pho-tag"] = "normal";
                
                // 重置任务状态，避免异常任务影响新风格
                detailedLog.AppendLine("[步骤2] 重置任务状态");
                // These resets run before the new style is looked up, so values left by a
                // previously selected style are cleared even when this selection later fails
                // validation and returns false.
                do_ext_empty_aigc_taskuid(null, null);//清空aigc批次号
                BackgroundTaskManager_Ai_2.do_ext_empty_secondai(null, null);
                UI_INST.hide_ele("print-curr_slt_printtmplt-ar2-video");
                CameraSetHelper.canon_native_set_last.Clear();
                
                // Starts at "0". The configured AR-sign photo type replaces it only while
                // `pho_group_set_lock` is non-null.
                glbinfo.key_val_dict["ar_sign_pho_type"] = "0";
                if (GlobalInfo.Instance.pho_group_set_lock != null)
                    glbinfo.key_val_dict["ar_sign_pho_type"] = GlobalInfo.Instance.curr_localcfg.arsign_photo_type.ToString();


                // Each entry of `ScreenNamePreArr` is a prefix. Prepending it to an id selects
                // that screen's copy of an event object, so the same settings are applied to every
                // screen.
                foreach (var name_space_pre in GlobalInfo.ScreenNamePreArr)
                {
                    // Without a local config this block is skipped, and the audio, continue and
                    // auto-start objects keep whatever values they already had.
                    if (GlobalInfo.Instance.curr_localcfg != null)
                    {

                        // The three flags are stored as lowercase text because `bool.ToString()`
                        // yields "True"/"False". Readers of `key_val_dict` therefore see
                        // "true"/"false".
                        GlobalInfo.Instance.key_val_dict["pho_continue"] = GlobalInfo.Instance.curr_localcfg.pho_continue.ToString().ToLower();
                        GlobalInfo.Instance.key_val_dict["pho_audio"] = GlobalInfo.Instance.curr_localcfg.pho_audio.ToString().ToLower();

                        GlobalInfo.Instance.key_val_dict["pho_auto_start"] = GlobalInfo.Instance.curr_localcfg.pho_auto_start.ToString().ToLower();


                        {
                            // The audio-play event follows the `pho_audio` setting. Both `enable`
                            // and `enable_init` are set, so a later reset to the initial state
                            // keeps the configured value. A missing object is skipped.
                            var tmp = StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-audio-ka-play");
                            if (tmp != null)
                            {
                                var a = tmp as do_event_info;
                                a.enable = GlobalInfo.Instance.curr_localcfg.pho_audio;
                                a.enable_init = GlobalInfo.Instance.curr_localcfg.pho_audio;
                            }
                            // Both continue-shooting parameter objects get the same lowercase
                            // `pho_continue` text, so the normal and retake flows behave alike.
                            foreach (var pre in new string[] { "id-param-set-phonext-enable-when-pho", "id-param-set-phonext-enable-when-pho-re" })
                            {
                                var tmp2 = StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + pre);
                                if (tmp2 != null)
                                {
                                    var a = tmp2 as do_event_info;
                                    a.do_event_param.val_text = GlobalInfo.Instance.curr_localcfg.pho_continue.ToString().ToLower();
                                }
                            }

                        }

                        //自动启动
                        {
                            // The page-load auto-start event is enabled or disabled from
                            // `pho_auto_start`, in the same way as the audio event.
                            var tmp = StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-auto-start-pho-when-pageload");
                            if (tmp != null)
                            {
                                var a = tmp as do_event_info;
                                a.enable = GlobalInfo.Instance.curr_localcfg.pho_auto_start;
                                a.enable_init = GlobalInfo.Instance.curr_localcfg.pho_auto_start;
                            }
                        }
                    }

                    {
                        // This id carries no screen prefix, so every pass of the outer loop writes
                        // the same object. It is set only when present, and the count is converted
                        // to text with `ValStr`.
                        var min_cfg_id = "id-p-free-regc-count-max";
                        if (MainWindow.solu_id_objectall_dict.ContainsKey(min_cfg_id))
                        {
                            StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, min_cfg_id), p_param_val, StaticTool.ValStr(GlobalInfo.plat_free_re_cg_count));
                        }

                    }
                }

                // The event key is passed through `GetFmtName`, so it may be a literal style id or
                // a placeholder expanded against `glbinfo`. An empty or blank result triggers the
                // default-style lookup below.
                String aiStyle = FileNameHelper.GetFmtName(ev_info.do_event_param.key, "", glbinfo);
                detailedLog.AppendLine($"[步骤3] 获取AI风格ID: {aiStyle}");
                
                if (string.IsNullOrWhiteSpace(aiStyle))
                {
                    detailedLog.AppendLine($"[步骤3.1] AI风格ID为空，尝试获取默认风格");
                    // The fallback matches a style whose `ext_int_1` equals the hash code of the
                    // current photo type and whose `ext_int_2` equals the group number read from
                    // "{key:left-menu-num}". For example, group 2 with photo type value 1 picks
                    // the first style with `ext_int_1`=1 and `ext_int_2`=2.
                    int curr_groupno = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:left-menu-num}", "", glbinfo));
                    var curr_photype_tmp = glbinfo.curr_photype.GetHashCode();
                    detailedLog.AppendLine($"[步骤3.2] 查找默认风格: GroupNo={curr_groupno}, PhotoType={curr_photype_tmp}");
                    
                    var item = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.ext_int_1 == curr_photype_tmp && a.ext_int_2 == curr_groupno);
                    
                    if (item != null)
                    {
                        aiStyle = item.aistyle_id;
                        // Recording the fallback id under curr-ai-style-param-name lets later
                        // lookups through "{key:curr-ai-style-param-name}", such as the
                        // record-length key and the pay-type check, resolve to this default style.
                        glbinfo.key_val_dict["curr-ai-style-param-name"] = aiStyle;
                        detailedLog.AppendLine($"[步骤3.3] 已找到默认风格: {aiStyle}");
                    }
                    else
                    {
                        // The failure log lists every cached style with its type and group values,
                        // so a maintainer can see why no entry matched.
                        detailedLog.AppendLine($"[错误] 未找到默认AI风格，可用风格列表：{string.Join(",", GlobalInfo.curr_print_style_lst[""].Select(x => $"{x.aistyle_id}(type:{x.ext_int_1},group:{x.ext_int_2})"))}");
                        var errorDiag = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.AiStyleNotFound,
                            ErrorMessage = $"未找到AI风格配置：PhotoType={curr_photype_tmp}, GroupNo={curr_groupno}",
                            Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.AiStyleNotFound)
                        };
                        errorDiag.UserFriendlyMessage = "未找到可用的AI风格，请重新选择拍照类型或联系管理员";
                        
                        LogErrorWithDetails(
                            detailedLog, 
                            group_code_when_comein, 
                            group_uid_when_comein, 
                            errorDiag, 
                            PepeLang.trans(errorDiag.UserFriendlyMessage),
                            PepeLang.trans("风格选择失败"),
                            showMessageBox: true);
                        // Returning here leaves the earlier resets and dictionary writes in place.
                        // Only the style-specific steps after this point are skipped.
                        return false;
                    }
                }

                detailedLog.AppendLine($"[步骤4] 查找AI风格配置: aiStyle={aiStyle}");
                // `aiitem` is assigned only after both cache checks below pass.
                uiitem_base aiitem = null;
                const string styleKeyDefault = "";

                // 检查风格列表是否已准备
                if (GlobalInfo.curr_print_style_lst == null)
                {
                    detailedLog.AppendLine("[错误定位-1] GlobalInfo.curr_print_style_lst 为空");
                    var err = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.ConfigurationError,
                        ErrorMessage = "风格缓存列表未初始化(GlobalInfo.curr_print_style_lst == null)",
                        Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.ConfigurationError)
                    };
                    err.UserFriendlyMessage = "系统配置尚未就绪，请重试或联系客服！";
                    LogErrorWithDetails(detailedLog, group_code_when_comein, group_uid_when_comein, err, PepeLang.trans(err.UserFriendlyMessage), PepeLang.trans("风格选择失败"), showMessageBox: true);
                    return false;
                }

                // 防止curr_print_style_lst[""]为null
                if (!GlobalInfo.curr_print_style_lst.ContainsKey(styleKeyDefault) ||
                    GlobalInfo.curr_print_style_lst[styleKeyDefault] == null)
                {
                    // The log records which group keys the cache does contain, to tell a missing
                    // default group apart from a group whose list is null.
                    var keys = string.Join(",", GlobalInfo.curr_print_style_lst.Keys);
                    detailedLog.AppendLine($"[错误定位-1] 风格缓存缺少默认键或列表为空。ContainsKey(\"\")={GlobalInfo.curr_print_style_lst.ContainsKey(styleKeyDefault)}, Keys={keys}");
                    var err = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.ConfigurationError,
                        ErrorMessage = $"风格缓存列表缺少默认分组(GlobalInfo.curr_print_style_lst[\"\"]不可用)",
                        Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.ConfigurationError)
                    };
                    err.UserFriendlyMessage = "风格数据未准备完成，请稍后重试！";
                    LogErrorWithDetails(detailedLog, group_code_when_comein, group_uid_when_comein, err, PepeLang.trans(err.UserFriendlyMessage), PepeLang.trans("风格选择失败"), showMessageBox: true);
                    return false;
                }

                // 查找AI风格
                List<uiitem_base> curr_slt_style_items_lst = GlobalInfo.curr_print_style_lst[styleKeyDefault];
                detailedLog.AppendLine($"[步骤4.1] 可用风格总数: {curr_slt_style_items_lst.Count}");
                
                // The style is matched by exact `aistyle_id`. If the list holds duplicates, the
                // first one wins.
                aiitem = curr_slt_style_items_lst.FirstOrDefault(a => a.aistyle_id == aiStyle);
                if (aiitem == null)
                {
                    detailedLog.AppendLine($"[错误] AI风格不存在，可用风格列表：{string.Join(",", curr_slt_style_items_lst.Select(x => x.aistyle_id))}");
                    var errorDiag = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiStyleNotFound,
                        ErrorMessage = $"未找到AI风格配置：{aiStyle}",
                        Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.AiStyleNotFound)
                    };
                    // The user-facing text comes from the error type's own message builder, with
                    // the missing style id passed in.
                    errorDiag.UserFriendlyMessage = errorDiag.ErrorType.GetUserFriendlyMessage("", aiStyle);
                    
                    LogErrorWithDetails(
                        detailedLog, 
                        group_code_when_comein, 
                        group_uid_when_comein, 
                        errorDiag, 
                        PepeLang.trans(errorDiag.UserFriendlyMessage),
                        PepeLang.trans("风格选择失败"),
                        showMessageBox: true);
                    return false;
                }

                // The confirmed style is handed to `StopCheckerHelper` as soon as it is known,
                // before the print and QR checks.
                StopCheckerHelper.OnCurrentStyleConfirm(aiitem);
                // Printing counts as enabled only when a current print setting exists and its
                // `print_enable` flag is set. A null setting means no printing.
                bool print_enable = GlobalInfo.pho_group_set_prt_curr != null && GlobalInfo.pho_group_set_prt_curr.print_enable;
                if (GlobalInfo.pho_group_set_filename == null)
                {
                    detailedLog.AppendLine("[错误定位-2] GlobalInfo.pho_group_set_filename 为空，无法读取二维码配置");
                    var err = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.ConfigurationError,
                        ErrorMessage = "二维码配置对象为空(GlobalInfo.pho_group_set_filename == null)",
                        Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.ConfigurationError)
                    };
                    err.UserFriendlyMessage = "系统二维码配置异常，请重试或联系客服！";
                    LogErrorWithDetails(detailedLog, group_code_when_comein, group_uid_when_comein, err, PepeLang.trans(err.UserFriendlyMessage), PepeLang.trans("风格选择失败"), showMessageBox: true);
                    return false;
                }

                var setting = GlobalInfo.pho_group_set_filename;
                // The QR code counts as shown only when it is enabled and not hidden. A hidden but
                // enabled QR code still counts as off for the display mode below.
                bool qr_enable2 = setting.qr_enable && !setting.qr_hide;
                Loger.info($"二维码启用情况：print_enable：{print_enable.ToString()},qr_enable:{setting.qr_enable.ToString()},qr_hide:{setting.qr_hide.ToString()}");

                var s_enableprintqr = "enableprintqr-none";
                // The four cases map to display modes: print on with QR shown gives "all"; print
                // on with QR off or hidden gives "print"; print off with QR shown gives "qr"; both
                // off keeps "none".
                if (print_enable && qr_enable2) s_enableprintqr = "enableprintqr-all";
                else if (print_enable && !qr_enable2) s_enableprintqr = "enableprintqr-print";
                else if (!print_enable && qr_enable2) s_enableprintqr = "enableprintqr-qr";
                GlobalInfo.key_val_dict["enableprintqr"] = s_enableprintqr;

                //根据提供,二维码启用与否,控制上传,更新uitag
                int missingUiCount = 0;
                int faultUiCount = 0;
                foreach (var name_space_pre in GlobalInfo.ScreenNamePreArr)
                {

                    var uiKey = name_space_pre + "id-upload-merge-result";
                    var uiObj = StaticTool.Get(MainWindow.solu_id_objectall_dict, uiKey);

                    if (uiObj == null)
                    {
                        missingUiCount++;
                        detailedLog.AppendLine($"[错误定位-3] 未找到UI元素: {uiKey}，已跳过二维码上传开关设置");
                    }
                    else
                    {
                        try
                        {
                            // The upload event is switched by `setting.qr_enable` alone, not by
                            // the hidden flag, so upload stays on when the QR code is enabled but
                            // hidden.
                            StaticToolPart.SetPropertyValue(uiObj, p_event_enable, setting.qr_enable);
                        }
                        catch (Exception ex)
                        {
                            faultUiCount++;
                            detailedLog.AppendLine($"[错误定位-3] 设置UI元素失败: {uiKey}, 异常: {ex.GetType().Name}, 消息: {ex.Message}");
                        }
                    }

                }

                if (missingUiCount > 0 || faultUiCount > 0)
                {
                    detailedLog.AppendLine($"[步骤4.2] UI开关设置完成，缺失元素数={missingUiCount}, 设置失败数={faultUiCount}");
                }

                // When the style has no print parameters, printing defaults to animation on and
                // white background off.
                var print_param_info = PrintPool.get_print_param_info(aiStyle, false);
                bool enable_prt_ani = true;
                bool enable_prt_whitebg = false;
                if (print_param_info != null)
                {
                    enable_prt_ani = print_param_info.print_animation;
                    enable_prt_whitebg = print_param_info.print_whitebg;
                }

                // Runs on the UI thread after a 1000 ms delay, so it reads `curr_group_uid` at
                // that moment rather than the uid captured on entry. It stores four identical
                // entries for the group.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    UIFollow.inst.followData.list_tmplate_size_type_dic[GlobalInfo.Instance.curr_group_uid] = new List<int> { GlobalInfo.Instance.root_none_image_char_as_blank_or_wait, GlobalInfo.Instance.root_none_image_char_as_blank_or_wait, GlobalInfo.Instance.root_none_image_char_as_blank_or_wait, GlobalInfo.Instance.root_none_image_char_as_blank_or_wait };
                }, 1000);



                // All print layouts belonging to the selected style are collected. The first one
                // decides the orientation below and supplies the template size used for the guide
                // layers and the template size type.
                var lst_layout = GlobalInfo.Instance.curr_print_tmplt_lst[""].Where(a => a.aistyle_id == aiitem.aistyle_id).ToList();

                var s_size_type_show = "v";
                if (lst_layout != null && lst_layout.Any())
                {
                    // Width and height are scaled by 1/100 and rounded before comparison. For
                    // example, 1200x1800 gives 12 and 18, so "v"; 1800x1800 gives "hv"; 1800x1200
                    // gives "h". With no layout the value stays "v".
                    int w_s = StaticTool.RoundInt(lst_layout[0].width / 100);
                    int h_s = StaticTool.RoundInt(lst_layout[0].height / 100);

                    if (w_s < h_s)
                        s_size_type_show = "v";
                    else if (w_s == h_s)
                        s_size_type_show = "hv";
                    else
                        s_size_type_show = "h";
                }
                GlobalInfo.Instance.key_val_dict["slt-effect-size-type"] = s_size_type_show;




                // 初始化AR录制相关的全局变量
                // 避免将AR录制的视频误判为预览视频
                detailedLog.AppendLine("[步骤6] 设置AR录制模式");
                // The recording type is reset to None first, so a value set by the previous style
                // cannot survive when none of the cases below assigns a new one.
                GlobalInfo.Instance.curr_recording_type = RecordingType.None;

                // Recording type by case. AR-sign with arsubmit "1": `ext_arr_1[1]` equal to "ar8"
                // gives `ARSignPreview`, otherwise `ARSignInit`. AR-sign without arsubmit: None.
                // Any other photo type: "ar8" gives `ARPreview` whether or not arsubmit is set,
                // otherwise None.
                if (glbinfo.curr_photype == pho_type.ARSign)
                {
                    //AR视频
                    var arsubmit = DataCache.get_style_property(aiStyle, "arsubmit") == "1";
                    if (arsubmit)
                    {
                        //是不是AR8预览录制
                        if (aiitem != null && aiitem.ext_arr_1 != null && aiitem.ext_arr_1.Length > 1 && aiitem.ext_arr_1[1] == "ar8")
                        {
                            // 预览录制：ARSignPreview
                            GlobalInfo.Instance.curr_recording_type = RecordingType.ARSignPreview;
                            detailedLog.AppendLine("[步骤6完成] AR录制模式：预览录制（AR签）");
                        }
                        else
                        {
                            // 原生录制：绑定真实视频
                            GlobalInfo.Instance.curr_recording_type = RecordingType.ARSignInit;
                            detailedLog.AppendLine("[步骤6完成] AR录制模式：原生录制（AR签）");
                            
                            // 检查相机类型：数字相机或佳能支持原生录制
                            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital || 
                                GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                            {
                                // 检查相机品牌：需要佳能相机
                                if (!GlobalInfo.curr_localcfg.Camera_Live.ToLower().Contains("eos") && !GlobalInfo.curr_localcfg.Camera_Live.ToLower().Contains("canon"))
                                {
                                    detailedLog.AppendLine($"[警告] 当前相机{GlobalInfo.curr_localcfg.Camera_Live}不是佳能相机");

                                    var err = new ApiErrorDiagnostics
                                    {
                                        ErrorType = ApiErrorType.ConfigurationError,
                                        ErrorMessage = $"相机品牌不匹配：当前相机{GlobalInfo.curr_localcfg.Camera_Live}，需要Canon",
                                        Severity = ErrorSeverity.Warning
                                    };
                                    err.UserFriendlyMessage = "该风格为原生录制模式，请选择佳能相机录制！";
                                    err.InnerExceptionMessage = detailedLog.ToString();

                                    // 上报服务器
                                    ModelsServer.Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), err);

                                    // 弹窗提示用户
                                    MessageBoxExt.Show(PepeLang.trans(err.UserFriendlyMessage));
                                }
                            }
                            else
                            {
                                // 提示用户当前相机不支持该功能
                                detailedLog.AppendLine($"[警告] 当前相机类型{GlobalInfo.Curr_Camera_Type}不支持原生录制模式");
                                
                                var err = new ApiErrorDiagnostics
                                {
                                    ErrorType = ApiErrorType.ConfigurationError,
                                    ErrorMessage = $"相机类型不匹配：当前相机{GlobalInfo.Curr_Camera_Type}，需要Digital或CanonNative",
                                    Severity = ErrorSeverity.Warning
                                };
                                err.UserFriendlyMessage = "该风格为原生录制模式，请更换到 数字相机 模式或 佳能原生 模式！";
                                err.InnerExceptionMessage = detailedLog.ToString();
                                
                                // 上报服务器
                                ModelsServer.Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), err);
                                
                                // 弹窗提示用户
                                MessageBoxExt.Show(PepeLang.trans(err.UserFriendlyMessage));
                            }
                        }
                    }
                    else
                    {
                        detailedLog.AppendLine("[步骤6完成] AR录制模式：不录制（AR签全局开关禁用）");
                    }
                }
                else
                {
                    //AR特效录制 视频呈现
                    var arsubmit = DataCache.get_style_property(aiStyle, "arsubmit") == "1";
                    if (arsubmit)
                    {
                        //是不是AR8预览录制
                        if (aiitem != null && aiitem.ext_arr_1 != null && aiitem.ext_arr_1.Length > 1 && aiitem.ext_arr_1[1] == "ar8")
                        {
                            // AR预览录制
                            GlobalInfo.Instance.curr_recording_type = RecordingType.ARPreview;
                            detailedLog.AppendLine("[步骤6完成] AR录制模式：预览录制（非AR签）");
                        }
                        else
                        {
                            // 模板未启用AR录制
                            detailedLog.AppendLine("[步骤6完成] AR录制模式：不录制（模板未启用）");
                        }
                    }
                    else
                    {
                        {
                            // 预览录制
                            if (aiitem != null && aiitem.ext_arr_1 != null && aiitem.ext_arr_1.Length > 1 && aiitem.ext_arr_1[1] == "ar8")
                            {
                                // AR预览录制
                                GlobalInfo.Instance.curr_recording_type = RecordingType.ARPreview;
                                detailedLog.AppendLine("[步骤6完成] AR录制模式：预览录制（非AR签）（非AR）");
                            }
                            else
                            {
                                // 模板未启用AR录制
                                detailedLog.AppendLine("[步骤6完成] AR录制模式：不录制（全局开关禁用）");
                            }
                        }
                    }
                }

                // Both the dictionary text and `curr_slt_aiitem` are updated after the recording
                // decision, so subscribers reading them see the new style's mode.
                GlobalInfo.Instance.key_val_dict["curr_recording_type"] = GlobalInfo.Instance.curr_recording_type.ToString();
                GlobalInfo.curr_slt_aiitem = aiitem;

                // 生成导引图
                if (lst_layout != null && lst_layout.Any() && !layout_videolayers_dict_guide.ContainsKey(aiStyle))
                {
                    // Every `uiitem_base` found by attribute search inside each layout is
                    // flattened into one list, which the guide and source-photo filters below then
                    // split.
                    var videolayers = lst_layout.SelectMany(a => StaticTool.SearchObjectsWithAttribute<uiitem_base>(a)).ToList();
                    var lst_vd_idx = videolayers.Where(a => a.layer_type == layertype.Media && StaticTool.ValStr(a.file_path).StartsWith("{cache-dir-name}")).ToList();
                    //找到每个端口的 video 对应的视频比例图


                    var lst_top = videolayers.Where(a => a.ext_1 == "Img_Guide").GroupBy(a => a.takepho_idx).Select(a => a.First()).ToList();

                    // 采集抠图原图照片列表
                    var lst_beforeqt = videolayers.Where(a => StaticTool.ValStr(a.file_path).StartsWith("{cache-dir-name}\\")).GroupBy(a => a.takepho_idx).Select(a => a.First()).ToList();

                    var template_w = lst_layout[0].width;
                    var template_h = lst_layout[0].height;


                    var layers = new List<VideoLayerActionInfo>();
                    // Layer ids are consecutive strings starting at "1". The live-photo layer
                    // always takes id 1 and covers the full template size for `arsign_video_sec`
                    // seconds.
                    int add = 1;
                    //头覆盖视频
                    layers.Add(new VideoLayerActionInfo
                    {
                        videoInfo = new VideoInfo
                        {
                            ratio = $"1:1",
                            resolution = StaticTool.ValStr(template_h),
                        },
                        id = (add++).ToString(),
                        name = "实时照片",
                        url = "2",
                        url_init = "2",
                        start = 0,
                        end = GlobalInfo.Instance.curr_localcfg.arsign_video_sec,
                        tag = "Img_Guide",
                        property_info = new VideoPropertyInfo
                        {
                            w = template_w,
                            h = template_h,
                        }

                    });


                    // Each guide layer is positioned relative to its source photo, as fractions of
                    // the photo's width and height.
                    foreach (var item_top in lst_top)
                    {
                        var img_bmp = lst_beforeqt.FirstOrDefault(a => a.takepho_idx == item_top.takepho_idx);
                        if (img_bmp == null)
                        {
                            // A guide image with no source photo at the same index is skipped.
                            // Because `add` increments only when a layer is added, ids remain
                            // gap-free.
                            continue;
                        }
                        // Worked example: guide at left 150, top 200, size 250x300 over a photo at
                        // left 100, top 100, size 500x600 gives x 0.1, y about 0.167, w 0.5, h
                        // 0.5.
                        var x = (item_top.left - img_bmp.left) * 1.0 / img_bmp.width;
                        var y = (item_top.top - img_bmp.top) * 1.0 / img_bmp.height;

                        var w = item_top.width * 1.0 / img_bmp.width;
                        var h = item_top.height * 1.0 / img_bmp.height;

                        layers.Add(new VideoLayerActionInfo
                        {
                            videoInfo = new VideoInfo
                            {
                                ratio = $"1:1",
                                resolution = StaticTool.ValStr(template_h),
                            },
                            id = (add++).ToString(),
                            name = "导引图",
                            url = item_top.file_path,
                            url_init = item_top.file_path,
                            start = 0,
                            end = GlobalInfo.Instance.curr_localcfg.arsign_video_sec,
                            takepho_idx = item_top.takepho_idx,
                            tag = "Img_Guide",
                            property_info = new VideoPropertyInfo
                            {
                                x = x,
                                y = y,
                                w = w,
                                h = h,
                            }

                        });

                    }

                    layout_videolayers_dict_guide[aiStyle] = layers;
                }



                // The record length starts from the configured AR-sign seconds. A template video
                // layer or the guide layers may override it below.
                CfgHelper.RecordSecTemp = GlobalInfo.Instance.curr_localcfg.arsign_video_sec;

                // All three video flags are cleared first, so only the current style's layers can
                // turn them back on.
                GlobalInfo.enable_video_template = false;
                GlobalInfo.enable_video_template_forguide = false;
                GlobalInfo.enable_video_cutout = false;

                // The lookups below use the style id as stored under curr-ai-style-param-name, not
                // the local `aiStyle` variable.
                string key = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                // Template video timing applies only when a recording type was chosen and the
                // style's `previewMode` is 1.
                if (GlobalInfo.Instance.curr_recording_type != RecordingType.None && aiitem.previewMode == 1)
                {
                    if (layout_videolayers_dict.ContainsKey(key))
                    {
                        GlobalInfo.enable_video_template = true;
                        var arityt = layout_videolayers_dict[key];
                        // Cutout mode is switched on when any template layer's source URL is
                        // classified as `VideoCutout` by its extension.
                        GlobalInfo.enable_video_cutout = arityt.Any(a => ImgHelper.GetFileTypeByExtension_FromServer(a.url_init) == LayerType.VideoCutout);
                        LayerType ltype = LayerType.None;
                        // The length is taken from the first layer that starts at 0 and ends
                        // after its start.
                        var tgta = arityt.FirstOrDefault(a => a.start == 0 && a.end > a.start && a.type == ltype);
                        if (tgta != null)
                        {
                            // For example, a matching layer with start 0 and end 8.4 sets a record
                            // length of 8 seconds after rounding.
                            CfgHelper.RecordSecTemp = StaticTool.RoundInt(tgta.end - tgta.start);
                        }


                    }

                    // The negated test also catches zero and negative lengths. The problem is
                    // reported, logged and shown as a UI error message, but the method does not
                    // return false.
                    if (!(CfgHelper.RecordSecTemp > 0))
                    {
                        detailedLog.AppendLine($"[错误] AR签视频时长设置无效：{CfgHelper.RecordSecTemp}秒");
                        var err = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.ConfigurationError,
                            ErrorMessage = $"AR签视频时长无效：{CfgHelper.RecordSecTemp}秒",
                            Severity = ErrorSeverity.Warning
                        };
                        err.UserFriendlyMessage = "AR签视频时长设置无效，请检查配置后重试！";
                        err.InnerExceptionMessage = detailedLog.ToString();
                        
                        // 上报服务器
                        ModelsServer.Step_Watch.Report_Error_InGroup(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), err);
                        Loger.info_detail_group_api($"API-{group_code_when_comein}-{group_uid_when_comein}", detailedLog.ToString());
                        
                        MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.UI_Error, PepeLang.trans(err.UserFriendlyMessage) });
                    }
                }

                // 检查是否定义了模板视频
                // 如果模板未定义视频层，使用导引图时长作为默认值
                if (!GlobalInfo.enable_video_template)
                {
                    // Without a template video, the cached guide layers supply the record length
                    // and enable guide-only video. For example, guide layers ending at 5 and 5
                    // give 5 seconds.
                    if (layout_videolayers_dict_guide.ContainsKey(key))
                    {
                        GlobalInfo.enable_video_template_forguide = true;
                        var layers1 = layout_videolayers_dict_guide[key];
                        // 使用导引图的最大结束时间作为视频时长
                        CfgHelper.RecordSecTemp = StaticTool.RoundInt(layers1.Max(a => a.end));
                    }
                }

                if (GlobalInfo.root_enable_update_video_template)
                    MsgManager.PublishMsg(PubMsgType.DoEventCommon, new object[] { "update_video_template" });


                // Card text and key lists are applied only when the style has an entry. Otherwise
                // the UI object and dictionary keep their previous values.
                foreach (var name_space_pre in GlobalInfo.ScreenNamePreArr)
                {
                    if (id_object_insolu_dict.ContainsKey("id-param-card-update-text-lst"))
                    {
                        if (id_param_card_update_text_lst_dict.ContainsKey(aiStyle))
                            StaticToolPart.SetPropertyValue(StaticTool.Get(id_object_insolu_dict, "id-param-card-update-text-lst"), p_param_target_uicode, id_param_card_update_text_lst_dict[aiStyle]);
                    }

                    if (id_param_card_update_text_lst_dict.ContainsKey(aiStyle))
                        GlobalInfo.Instance.key_val_dict["id-param-card-update-text-lst"] = id_param_card_update_text_lst_dict[aiStyle];

                    if (id_object_insolu_dict.ContainsKey("id-param-card-key-lst"))
                    {
                        if (id_param_card_key_lst_dict.ContainsKey(aiStyle))
                            StaticToolPart.SetPropertyValue(StaticTool.Get(id_object_insolu_dict, "id-param-card-key-lst"), p_param_key, id_param_card_key_lst_dict[aiStyle]);
                    }

                    if (id_param_card_key_lst_dict.ContainsKey(aiStyle))
                        GlobalInfo.Instance.key_val_dict["id-param-card-key-lst"] = id_param_card_key_lst_dict[aiStyle];
                }

                //最外层有多少个端口
                foreach (var name_space_pre in GlobalInfo.ScreenNamePreArr)
                {
                    //动态aigc的轮询与轮询次数控制
                    if (aicode_dynamicImg_dict.ContainsKey(aiStyle))
                    {
                        // The number of target photos is the highest `takepho_idx` plus one. For
                        // example, indexes 0, 1 and 2 give 3, which enables init-2 and init-3 and
                        // disables init-4. Init-1 is not touched in this branch.
                        var idx = StaticTool.Get(aicode_dynamicImg_dict, aiStyle).Max(a => a.takepho_idx) + 1;
                        GlobalInfo.Instance.key_val_dict["aitask-target-pho-count-sum"] = (idx).ToString();
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-2"), p_event_enable, idx > 1);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-3"), p_event_enable, idx > 2);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-4"), p_event_enable, idx > 3);

                        MsgManager.PublishMsgToSubscriber_NoWait("pho-countsum-changed");
                    }
                    else
                    {
                        //不定义时从自定义事件获取
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-1"), p_event_enable, false);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-2"), p_event_enable, false);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-3"), p_event_enable, false);
                        StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, name_space_pre + "id-ev-init-4"), p_event_enable, false);
                    }
                }


                var codesTmplate = new string[] { //风格选择页面的,模板 选择控件
                     "curr_slt_printtmplt-graybg",//页面更换需要做的背景
                    "print-curr_slt_printtmplt",//当前模板的通道中收到通知发布
                    "code-imgrst-bg-prt",//打印模式
                     "code-tmplt-item-bg",
                     "template-item-1-1-hover",
                     "template-item-1-2-hover",
                     "template-item-1-3-hover",
                     "template-item-1-4-hover",
                     "curr_slt_printtmplt",//当前模板的通道中收到通知发布

                      //风格AI选择页面的模板和照片组合
                     "tmplt-32-ai-1-1",
                     "tmplt-32-ai-1-2",
                     "tmplt-32-ai-1-3",
                     "tmplt-32-ai-1-4",
                      //拍摄页面的模板预览
                    "bg-white-tmplt-preview-1",
                    "bg-white-tmplt-preview-2",
                    "bg-white-tmplt-preview-3",
                    "bg-white-tmplt-preview-4",
                    //影片编辑画面模板预览 
                   "d3-tmplt-common-1",
                    "d3-tmplt-common-2",
                    "d3-tmplt-common-3",
                    "d3-tmplt-common-4",
                    "d3-tmpltedit-common",


                   
                    //定格打印加载
                    "d3-prt-common",
                    "d3-prt-common-loading",
                    "pho_loading_imgresult",
                    "bg-white-merge-result-bg",
                    "bd-pho-tmplate",
                    "bd-pho-tmplate2",
            };

                if (UIFollow.inst.followData.uicode_templatesize != null && UIFollow.inst.followData.uicode_templatesize.Any())
                {
                    var lst2 = codesTmplate.ToList();
                    lst2.AddRange(UIFollow.inst.followData.uicode_templatesize);
                    codesTmplate = lst2.ToArray();
                }

                var codesPho = new string[] { //用于从模板预览到照片预览的模式
                "real_1_pho_1",
                "real_1_pho_2",
                "real_1_pho_3",
                "real_1_pho_4",
                "d3-pho-common",
                 "d3-record-confirm-vd",
                 "d3-record-confirm-img",
                "confirm-pho-0",
                "confirm-record-video-pho",
                "confirm-record-video",
                //AI的证件照
                "d3-tmplt-common-1-ai",
                "d3-tmplt-common-2-ai",
                "d3-tmplt-common-3-ai",
                "d3-tmplt-common-4-ai",
                "template-item-1-1-hover-ai",
                "template-item-1-2-hover-ai",
                "template-item-1-3-hover-ai",
                "template-item-1-4-hover-ai",
            };

                //切换到拍照画面会出现照相机控件,需要刷新 
                var codesRefreshView_Pho = new string[] { "real_1_pho_1", "real_1_pho_2", "real_1_pho_3", "real_1_pho_4", "d3-pho-common", "video-record-counter", "video-recording-light" };

                //切换到照片预览时需要刷新
                var codesRefreshView_Live = new string[] { "img-video-frame-first", "img-video-frame-first-pho", "img-video-play-arraw", "img-video-play-arraw-pho",
                    "real_1" ,   "confirm-pho-0", "confirm-record-video-pho", "confirm-record-video",
                    GlobalInfo.Screen2Name+ "-img-look-up-text",GlobalInfo.Screen2Name+ "-img-look-up-text-video"
                };


                if (GlobalInfo.enable_screen2)
                {
                    string nameSpacePre = GlobalInfo.Screen2Name + "-";
                    var lst2 = codesTmplate.ToList();
                    lst2.AddRange(codesTmplate.Select(a => nameSpacePre + a));
                    codesTmplate = lst2.ToArray();

                    var lst2_codesPho = codesPho.ToList();
                    lst2_codesPho.AddRange(codesPho.Select(a => nameSpacePre + a));
                    codesPho = lst2_codesPho.ToArray();


                    codesPho = codesPho.ToList().ToArray();

                    //切换到拍照画面会出现照相机控件,需要刷新 
                    var lst4 = codesRefreshView_Pho.ToList();
                    lst4.AddRange(codesRefreshView_Pho.Select(a => nameSpacePre + a));
                    codesRefreshView_Pho = lst4.ToArray();

                    //切换到照片预览时需要刷新
                    var lst5 = codesRefreshView_Live.ToList();
                    lst5.AddRange(codesRefreshView_Live.Select(a => nameSpacePre + a));
                    codesRefreshView_Live = lst5.ToArray();
                }

                // The class-level `curr_slt_aiitem` is set here as well as the `GlobalInfo` field
                // above. The size-type logic below reads this one.
                curr_slt_aiitem = aiitem;

                if (curr_slt_aiitem != null && aicode_dynamicImg_dict.ContainsKey(curr_slt_aiitem.aistyle_id) && StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).Any())
                {
                    // Both size types use the first dynamic image's dimensions for the photo and
                    // the first layout's dimensions for the template, when those exist.
                    double width = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().width;
                    double height = StaticTool.Get(aicode_dynamicImg_dict, curr_slt_aiitem.aistyle_id).First().height;

                    //决定显示的模型
                    double[] v_double_arr = new[] { 3.0 / 4.5, 3.0 / 3, 3.0 / 2 };
                    var sizetype_arr = new[] { "bg-pho-size-type-v", "bg-pho-size-type-hv", "bg-pho-size-type-h" };
                    var scl_wd_ht = width / height;
                    var nearest_ratio = v_double_arr.OrderBy(a => Math.Abs(a - scl_wd_ht)).First();
                    var idx = v_double_arr.ToList().IndexOf(nearest_ratio);
                    var s = sizetype_arr[idx];
                    GlobalInfo.Instance.key_val_dict["bg-pho-size-type"] = s;
                    GlobalInfo.Instance.key_val_dict["pho-size-scale-wh"] = scl_wd_ht.ToString();
                    // The chosen size-type name is also published as a message, so its subscribers
                    // update without polling the dictionary.
                    MsgManager.PublishMsgToSubscriber_NoWait(s);

                    double width2 = 0;
                    double height2 = 0;
                    if (curr_slt_aiitem != null)
                    {

                        if (lst_layout.Any())
                        {
                            width2 = lst_layout[0].width;
                            height2 = lst_layout[0].height;
                        }

                    }
                    {

                        // The template size type is chosen the same way from the layout width and
                        // height, with its own message names and dictionary keys.
                        sizetype_arr = new[] { "bg-template-size-type-v", "bg-template-size-type-hv", "bg-template-size-type-h" };


                        scl_wd_ht = width2 / height2;
                        nearest_ratio = v_double_arr.OrderBy(a => Math.Abs(a - scl_wd_ht)).First();
                        idx = v_double_arr.ToList().IndexOf(nearest_ratio);
                        s = sizetype_arr[idx];
                        GlobalInfo.Instance.key_val_dict["bg-template-size-type"] = s;
                        GlobalInfo.Instance.key_val_dict["template-size-scale-wh"] = scl_wd_ht.ToString();
                        MsgManager.PublishMsgToSubscriber_NoWait(s);
                    }
                }



                // For USB cameras the manual size update is registered to run after the "live"
                // action and is also run once right away. Exceptions are logged under the entry
                // group's tag.
                CameraManager.Add_Action_After_Do("live", () =>
                {
                    if (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.USB)
                    {
                        try
                        {
                            CameraManager.usb_update_size_manual(true);
                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api($"API-{group_code_when_comein}-{group_uid_when_comein}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                        }
                    }
                });

                if (GlobalInfo.Instance.Curr_Camera_Type == Camera_Type.USB)
                {
                    try
                    {
                        CameraManager.usb_update_size_manual(true);
                    }
                    catch (Exception ex)
                    {
                        Loger.info_detail_group_api($"API-{group_code_when_comein}-{group_uid_when_comein}", $"发生了异常：{ex?.ToString()},{ex.StackTrace}");
                    }
                }

                // Cloth data for the style is prepared on a pool thread after 1000 ms, using the
                // V2 helper when `enable_clothv2` reports true.
                if (PhotoApp.ModelsServer.ChooseClothHelperV2.enable_clothv2())
                    StaticTool.do_thread_from_pool(ModelsServer.ChooseClothHelperV2.ready_cloth_data_for_style, 1000);
                else
                    StaticTool.do_thread_from_pool(ModelsServer.ChooseClothHelper.ready_cloth_data_for_style, 1000);


                //刷新一下预览图的图片
                StaticTool.do_thread_from_pool(() =>
                {
                    new Action(() =>
                    {
                        GetPhotoPage_BackgroupdTaskInfo("");
                    }).Invoke();
                }, 500);

                bool multi_layout = lst_layout != null && lst_layout.Count > 1;

                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                }, 1500);

                bool curr_pay_by_ui;

                var taskName = GlobalInfo.get_plat_style_taskname(new string[] { aiStyle });
                var msg = "";
                PayInfo payinfo = null;

                // 检查是否需要付费
                  curr_pay_by_ui = GlobalInfo.plat_price_cg_prt > 0;
                  if (DataCache.get_style_paytype(glbinfo.key_val_dict["curr-ai-style-param-name"]) == 1)
                  {
                      curr_pay_by_ui = false;
                  }
                  GlobalInfo.Instance.key_val_dict["curr_pay_by_ui"] = curr_pay_by_ui ? "true" : "false";
                  PhotoApp.ModelsServer.Step_Watch.InitStylePayPlan(glbinfo);

                // With on-screen payment the default print count is 1 and the maximum is 1 plus
                // the free reprint count; for example, 2 free reprints give a maximum of 3.
                // Otherwise both come from the style's print parameters, when present.
                foreach (var name_space_pre in GlobalInfo.ScreenNamePreArr)
                {
                    {
                        var id2 = name_space_pre + "id-param-printcount-value-default";
                        if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.Instance.key_val_dict, "curr_pay_by_ui")).ToLower() == "true")
                        {
                            StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, id2), p_param_val, 1);
                            GlobalInfo.Instance.curr_print_count_max = 1 + GlobalInfo.plat_free_re_prt_count;
                        }
                        else
                        {
                            if (print_param_info != null)
                            {

                                StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, id2), p_param_val, print_param_info.print_default_count);
                                GlobalInfo.Instance.curr_print_count_max = print_param_info.print_max_count;
                            }
                        }
                    }
                }
                // Without on-screen payment, a new task uid is issued right away. The group uid
                // and number are captured before the background job runs, so the pending job
                // records the group that was current at selection.
                if (curr_pay_by_ui == false)
                {
                    string taskUid = Guid.NewGuid().ToString();

                    var groupuid_before_pay = GlobalInfo.curr_group_uid;
                    var groupuno_before_pay = GlobalInfo.pho_group_set_filename.curr_pho_group_no;
                    
                    // 非付费风格也先设置pendingjob，避免状态不一致
                    StaticTool.do_thread_from_pool(() =>
                    {
                        string taskUid2 = taskUid;
                        List<string> aiStyle2 = new string[] { aiStyle }.ToList();
                        
                        var job = new PendingJob
                        {
                            style = aiStyle2,
                            groupuid = groupuid_before_pay,
                            groupuno = groupuno_before_pay,
                            uiscope = GlobalInfo.CurrShotScreenScope,
                            pay_wait_running = true
                        };
                        
                        // The pending job is registered 500 ms later on a pool thread. The
                        // "pay-sltstyles-success" message is published immediately with the same
                        // task uid, so subscribers may see it before the job exists.
                        StaticTool.AiUpdateByPendingJobTask(taskUid2, job);
                        
                        // AI支付等待状态监控
                        Loger.info($"AI支付等待状态已设置 - TaskId: {taskUid2}, 等待标志: {job.pay_wait_running}");
                    }, 500);

                    GlobalInfo.curr_pay_taskuid = string.Empty;
                    MsgManager.PublishMsgToSubscriber_NoWait("pay-sltstyles-success", new object[] { taskUid });
                }
                else
                {
                    StaticTool.do_thread_from_pool(() =>
                    {
                        // Payment info is fetched on a pool thread. When it fails, the initial
                        // product code and VIP-day values are restored and nothing else happens.
                        // On success the current pay task uid is cleared.
                        var r = GetPayInfo2(MainWindow.winmain);
                        if (!r.Item1)
                        {
                            GlobalInfo.Instance.key_val_dict["product_code_init"] = GlobalInfo.product_code;
                            GlobalInfo.Instance.key_val_dict["vip_day_init"] = ""+GlobalInfo.plat_vip_day;
                            return;
                        }//继续
                        {
                            GlobalInfo.curr_pay_taskuid = string.Empty;

                            StaticTool.begin_do_ui_directly_into_uwpqueue(new Action(() =>
                            {

                            }), 1000);
                        }
                    }, 500);


                }

            // Reached only when every validation passed. Background and UI-thread work queued
            // above may still be pending.
            Loger.info_detail_group_api($"API-{group_code_when_comein}-{group_uid_when_comein}", $"风格选择成功完成: aiStyle={aiStyle}");
            return true;
            }
            catch (Exception e)
            {
                // 【调试日志】异常捕获并记录
                detailedLog.AppendLine("========== 异常信息 ==========");
                detailedLog.AppendLine($"异常类型: {e.GetType().Name}");
                detailedLog.AppendLine($"异常消息: {e}");
                detailedLog.AppendLine($"异常堆栈:\n{e.StackTrace}");
                
                // 构造异常诊断信息
                var errorDiag = new ApiErrorDiagnostics
                {
                    ErrorType = ApiErrorType.UnknownError,
                    ErrorMessage = $"风格选择过程发生未预期异常：{e.Message}",
                    Severity = ApiErrorTypeExtensions.GetSeverity(ApiErrorType.UnknownError)
                };
                errorDiag.UserFriendlyMessage = "系统处理异常，请重试或联系客服！";
                
                LogErrorWithDetails(
                    detailedLog, 
                    group_code_when_comein, 
                    group_uid_when_comein, 
                    errorDiag, 
                    PepeLang.trans(errorDiag.UserFriendlyMessage),
                    PepeLang.trans("系统异常"),
                    showMessageBox: false);
                return false;
            }
            finally
            {
                // The finally block writes the full trace on success, on every early return and
                // after an exception.
                Loger.info(detailedLog);
            }
        }
    }//cls
}
