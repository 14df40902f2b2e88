/*
 * Handles one AI generation result pushed by the platform for a single layout and element slot. It
 * validates the event payload, resolves the shared group state, and downloads or reuses the result
 * file and any extra image layers into the cache folder. It then marks the slot done in the
 * group's task queue and publishes progress messages. It also updates the selection, counter and
 * UI sources. Each exit appends to one in-memory log that is written once. Failures are reported
 * through Step_Watch and a UI error message, and the method returns false; true means the result
 * was stored or was skipped as a duplicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using PhotoApp.Enums;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using Environment = System.Environment;
using File = System.IO.File;
using Path = System.IO.Path;
using Application = System.Windows.Application;
using SysDebug = System.Diagnostics.Debug;
using Convert = System.Convert;
using System.Text;
using PhotoApp.ModelsServer;


namespace PhotoApp.Tool
{
    /// <summary>
    /// ServerVersionHelper 的 AI 效果处理部分（partial class 方式）
    /// 包含 when_aigc_result_come 等 AI 合成结果相关逻辑
    /// </summary>
    public static partial class ServerVersionHelper
    {
        /// <summary>
        /// 响应API返回的AI效果合成结果
        /// </summary>
        static async Task<bool> when_aigc_result_come(System.do_event_info ev_info)
        {
            // Every step appends to this builder, and its text is written to the group log or
            // error log only at the exit taken. It also becomes the diagnostics'
            // InnerExceptionMessage, so one record holds the whole trace.
            var detailedLog = new StringBuilder();
            detailedLog.AppendLine($"========== AI结果接收详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            
            // Declared outside the try so the catch block can still report against the group; if
            // the exception happens before glbinfo is read, both stay empty.
            string curr_group_code = "";
            string curr_group_uid = "";
            
            try
            {
                // Expected layout: element 0 is the GcResult, element 1 is the success flag as
                // text, and element 2 is the GlobalInfoInst that names the merge group.
                object[] subscriber_data = ev_info.subscriber_data;
                if (subscriber_data == null || subscriber_data.Length < 3)
                {
                    // No group is known yet, so the error is reported with an empty group code and
                    // written to the general error log rather than a group log.
                    detailedLog.AppendLine($"[错误] 接收数据无效: subscriber_data=" + (subscriber_data == null ? "null" : $"长度={subscriber_data.Length}"));
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.DataValidationError,
                        ErrorMessage = $"AI结果数据无效：subscriber_data为空或长度不足（需要3个元素，实际{subscriber_data?.Length ?? 0}个）",
                        Severity = ApiErrorType.DataValidationError.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = "接收AI结果失败，数据格式异常，请重试或联系技术支持";
                    Loger.error(detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup("", diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    return false;
                }
                
                GcResult rst = subscriber_data[0] as GcResult;
                // The task uid comes from the payload's GlobalInfoInst and is only logged. The
                // group uid read here is replaced by the one on the resolved glbinfo two steps
                // later.
                string curr_aigc_uid = StaticTool.ValStr((subscriber_data[2] as GlobalInfoInst).curr_aigc_taskuid);
                curr_group_uid = StaticTool.ValStr((subscriber_data[2] as GlobalInfoInst).curr_group_uid);
                // The merge name is the key that ties this result to its GlobalInfo group. Every
                // later cache path and file name is formatted against it, so results from
                // different groups don't share files.
                string mname = FileNameHelper.GetFmtName("{mergename}", "", subscriber_data[2] as GlobalInfoInst);
                var glbinfo = GlobalInfo.GetGlobalInfoByMergeName(mname);
                curr_group_code = glbinfo.pho_group_set_filename.curr_pho_group_no;
                curr_group_uid = glbinfo.curr_group_uid;
                detailedLog.AppendLine($"[入参] GroupCode: {curr_group_code}, GroupUID: {curr_group_uid}");
                detailedLog.AppendLine($"[入参] AIGC_UID: {curr_aigc_uid}");
                detailedLog.AppendLine($"[入参] LstIdx: {rst.LstIdx}, EleIdx: {rst.EleIdx}, ImgUrl: {rst.ImgUrl}");

                // The style id is read from the group's key settings rather than from the result.
                // An empty value is rejected further down, after the success flag has been
                // handled.
                string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", mname);
                detailedLog.AppendLine($"[步骤1] 获取AI风格ID: {aiStyle}");
                
                // Only a flag whose text lowercases to "true" counts as success. For example
                // "True" passes, while "1", "yes" or a null element count as a failure.
                bool is_rst_success = subscriber_data.Length > 1 && StaticTool.ValStr(subscriber_data[1]).ToLower() == "true";
                detailedLog.AppendLine($"[步骤2] 平台返回结果状态: {(is_rst_success ? "成功" : "失败")}");

                // The file extension follows the result URL, ignoring case: ".../x.MP4" gives
                // ".mp4", ".../x.gif" gives ".gif", and anything else, including a null URL, gives
                // ".jpg".
                string tail = ".jpg";
                if ((rst.ImgUrl ?? "").ToLower().EndsWith(".mp4")) tail = ".mp4";
                else if ((rst.ImgUrl ?? "").ToLower().EndsWith(".gif")) tail = ".gif";

                // For style "s1", LstIdx 0, EleIdx 2 and a gif URL this is
                // "AI_{mergename}_s1_0_2.gif" before the merge name placeholder is filled in. It
                // is used only in messages and the success log.
                string mergeRstName = "AI_{mergename}_" + aiStyle + "_" + rst.LstIdx + "_" + rst.EleIdx + tail;
                mergeRstName = FileNameHelper.GetFmtName(mergeRstName, "", mname);

                // A platform-side failure is reported before the style or URL is checked, so even
                // a result with a missing style still reaches the user as an AI failure.
                if (!is_rst_success)
                {
                    // 平台通知剪辑合成失败
                    detailedLog.AppendLine("[错误] 平台通知AI合成失败: " + mergeRstName);
                    // The UI message counts from 1, so LstIdx 0 and EleIdx 2 read as template 1,
                    // element 3.
                    detailedLog.AppendLine($"[错误] LstIdx: {rst.LstIdx}, EleIdx: {rst.EleIdx}");
                    detailedLog.AppendLine($"[错误] 是否首次结果: {glbinfo.isFirstAiGcResult}");
                    
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiProcessFailed,
                        ErrorMessage = $"平台AI合成失败：{mergeRstName}（第{rst.LstIdx + 1}个模板，第{rst.EleIdx + 1}个元素）",
                        Severity = ApiErrorType.AiProcessFailed.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = "AI合成失败：" + mergeRstName + "，平台处理出错，请重试或更换风格";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    
                    // Only the first result of a run that arrives as a failure publishes
                    // "aigc-result-error". Any earlier success also clears the flag, so a later
                    // failure is only reported and logged.
                    if (glbinfo.isFirstAiGcResult)
                    {
                        glbinfo.isFirstAiGcResult = false;
                        MsgManager.PublishMsgToSubscriber_NoWait("aigc-result-error");
                        return false;
                    }
                    return false;
                }
                else
                {
                    // Clearing the flag on success means a failure arriving after any good result
                    // won't raise the "aigc-result-error" notification.
                    glbinfo.isFirstAiGcResult = false;
                }

                // The style id is part of every cache file name and slot key. Without it the
                // result can't be matched, so the image URL is logged as discarded.
                if (string.IsNullOrWhiteSpace(aiStyle))
                {
                    detailedLog.AppendLine("[错误] AI风格ID为空");
                    detailedLog.AppendLine("[错误] 丢弃图片URL: " + rst.ImgUrl);
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiStyleNotFound,
                        ErrorMessage = $"AI风格ID为空，无法处理AI结果（LstIdx={rst.LstIdx}, EleIdx={rst.EleIdx}）",
                        Severity = ApiErrorType.AiStyleNotFound.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = "AI风格配置丢失，无法应用效果，请重新选择风格";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    return false;
                }

                // 检查全局模板列表是否已初始化
                if (GlobalInfo.curr_print_tmplt_lst == null)
                {
                    // The space name in the event selects which template and style lists are used,
                    // so this null check must come before the lookups below.
                    detailedLog.AppendLine("[错误] 全局模板列表为空（curr_print_tmplt_lst == null）");
                    detailedLog.AppendLine("[错误] AI风格ID: " + aiStyle + ", 丢弃图片URL: " + rst.ImgUrl);
                    var diagnostics2 = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.ConfigurationError,
                        ErrorMessage = "全局模板列表未初始化（curr_print_tmplt_lst为null），AI风格=" + aiStyle,
                        Severity = ApiErrorType.ConfigurationError.GetSeverity()
                    };
                    diagnostics2.UserFriendlyMessage = "模板配置丢失，无法应用AI效果，请返回主页重新开始";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics2.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics2);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics2.UserFriendlyMessage));
                    return false;
                }

                // 方法一：根据AI风格和平台传来的模板索引，得到对应的风格和模板基本信息，直接得到下载图片的绝对路径
                uiitem_base aiitem = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a => a.aistyle_id == aiStyle);
                var lst_layout = GlobalInfo.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)].Where(a => a.layout_id == aiitem?.layout_id).ToList();

                // If several styles share the id, FirstOrDefault takes the first one, and only its
                // layout_id is used.
                detailedLog.AppendLine($"[步骤3] 查找AI风格配置: aiStyle={aiStyle}, 结果=" + (aiitem != null ? "找到" : "未找到"));
                detailedLog.AppendLine($"[步骤4] 查找对应模板: 共找到{lst_layout.Count}个模板");
                
                // The log and the error both list every aistyle_id available in the space, so a
                // mismatch between the group setting and the style list can be seen from the log
                // alone.
                if (aiitem == null)
                {
                    detailedLog.AppendLine("[错误] 未找到AI风格配置");
                    detailedLog.AppendLine("[错误] 查找的aiStyle: " + aiStyle + ", 空间名称: " + StaticTool.ValStr(ev_info.space_name));
                    detailedLog.AppendLine("[错误] 可用的AI风格列表: " + string.Join(",", GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].Select(x => x.aistyle_id)));
                    detailedLog.AppendLine("[错误] 丢弃图片URL: " + rst.ImgUrl);
                    
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiStyleNotFound,
                        ErrorMessage = "未找到AI风格配置（aiStyle=" + aiStyle + "），可用风格：" + string.Join(",", GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].Select(x => x.aistyle_id)),
                        Severity = ApiErrorType.AiStyleNotFound.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = "未找到AI风格配置（" + aiStyle + "），请重新选择风格或联系管理员";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    return false;
                }
                
                // Only negative layout indexes are rejected here. The index is used as-is in file
                // names, slot keys and the "ai-result-keyname-" key.
                int idx = rst.LstIdx;
                if (idx < 0)
                {
                    detailedLog.AppendLine($"[错误] LstIdx无效: {idx}（必须>=0）");
                    detailedLog.AppendLine($"[错误] EleIdx: {rst.EleIdx}, 丢弃图片URL: {rst.ImgUrl}");
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.DataValidationError,
                        ErrorMessage = $"接收到的AI结果LstIdx无效（LstIdx={idx}，必须>=0），EleIdx={rst.EleIdx}",
                        Severity = ApiErrorType.DataValidationError.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = "接收到的AI结果数据异常（模板索引无效），请重试或联系技术支持";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    return false;
                }

                detailedLog.AppendLine("[步骤5] 开始处理AI图片下载");
                // Two copies are kept under the cache folder. The "ai" copy is the file the UI and
                // layer data point to, and the "httplocal" copy is the download target named after
                // the same slot.
                var pathlocl = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\ai\\" + "AI_{mergename}_" + aiStyle + "_" + rst.LstIdx + "_" + rst.EleIdx + tail, "", mname));
                var httplocal = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\httplocal\\" + "AI_{mergename}_" + aiStyle + "_" + rst.LstIdx + "_" + rst.EleIdx + tail, "", mname));
                
                detailedLog.AppendLine($"[步骤5.1] 目标本地路径: {pathlocl}");
                detailedLog.AppendLine($"[步骤5.2] HTTP缓存路径: {httplocal}");
                
                // The URL is checked only after the paths are built, so the paths still appear in
                // the log of this failure.
                if (string.IsNullOrWhiteSpace(rst.ImgUrl))
                {
                    detailedLog.AppendLine("[错误] 接收到的图像URL为空");
                    detailedLog.AppendLine($"[错误] LstIdx: {rst.LstIdx}, EleIdx: {rst.EleIdx}");
                    var diagnostics = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.DataValidationError,
                        ErrorMessage = $"AI结果图片URL为空（LstIdx={rst.LstIdx}, EleIdx={rst.EleIdx}）",
                        Severity = ApiErrorType.DataValidationError.GetSeverity()
                    };
                    diagnostics.UserFriendlyMessage = $"AI图片地址缺失（第{rst.LstIdx + 1}个模板，第{rst.EleIdx + 1}个元素），平台数据异常，请重试";
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    diagnostics.InnerExceptionMessage = detailedLog.ToString();
                    Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                    return false;
                }
                
                detailedLog.AppendLine($"[步骤5.3] 图片URL: {rst.ImgUrl}");
                int layout_idx = rst.LstIdx;
                int ele_idx = rst.EleIdx;
                // The slot key has the form style_layout_element, for example "s1_0_2". It must
                // match the entries in gc_task_ele_queue_dict and is also the key for the saved
                // image layers.
                string done_file_name = aiStyle + "_" + layout_idx + "_" + ele_idx;
                // 记录预期的背景图文件名
                string bg_img_file_key = @"{cache-dir-name}\ai\AI_{mergename}_" + aiStyle + "_" + layout_idx + "_" + ele_idx + ".jpg";

                // This guards against overwriting a finished slot. A result whose slot is no
                // longer queued, and whose "ai" file already exists and validates, is logged and
                // answered with true without touching any file.
                bool result_is_expected = glbinfo.gc_task_ele_queue_dict.Contains(done_file_name);
                bool completed_result_is_valid = false;
                if (!result_is_expected && File.Exists(pathlocl))
                {
                    try
                    {
                        // If validation throws, the existing file is treated as invalid and
                        // processing continues, so the late result replaces it.
                        completed_result_is_valid = ImgHelper.ValidateImageFile(pathlocl);
                    }
                    catch (Exception validate_existing_ex)
                    {
                        detailedLog.AppendLine($"[AI result overwrite guard] Failed to validate existing result: {validate_existing_ex.Message}");
                    }
                }
                // A slot that is not queued but has no valid file still goes through the download.
                // The queue mismatch is logged later when the slot is marked done.
                if (!result_is_expected && completed_result_is_valid)
                {
                    detailedLog.AppendLine($"[AI result overwrite guard] Ignore late/duplicate result. Slot={done_file_name}, AIGC_UID={curr_aigc_uid}, Url={rst.ImgUrl}, Existing={pathlocl}");
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                    return true;
                }

                // Values that don't start with "http", which includes "https", are treated as
                // local paths and resolved against the application folder.
                var path_from = rst.ImgUrl;
                if (!path_from.ToLower().StartsWith("http"))
                {
                    path_from = FileNameHelper.absolutePath(path_from);
                }
                
                // The old target is removed first, so the File.Exists checks that follow show
                // whether this attempt produced the file.
                if (File.Exists(pathlocl)) StaticTool.Try_Delete(pathlocl);

                // The group's map links a source URL to a local file already fetched for it. A hit
                // whose file still exists is copied instead of downloaded again, and the httplocal
                // copy is only created if missing.
                if (glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile.ContainsKey(path_from) && File.Exists(glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile[path_from]))
                {
                    string filelocaltmp = glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile[path_from];
                    detailedLog.AppendLine($"[步骤5.4] 本地已有缓存，直接复制: {filelocaltmp}");
                    FileNameHelper.CheckDir(pathlocl);
                    // The cached branch copies the file as-is. It skips the validation,
                    // first-frame extraction and border steps that the download branch runs below.
                    File.Copy(filelocaltmp, pathlocl, true);
                    if (!File.Exists(httplocal))
                    {
                        FileNameHelper.CheckDir(httplocal);
                        File.Copy(filelocaltmp, httplocal, true);
                    }
                }
                else
                {
                    DateTime downloadStartTime = DateTime.Now;
                    detailedLog.AppendLine($"[步骤5.4] 开始从URL下载图片");
                    
                    // 真正的源图地址进行下载，其第一个URL会保存第一次下载的文件，不会重新下载同URL的文件，以保证减少合成文件的缓存
                    bool downloadOk = download_from_url(path_from, httplocal, false, true);  // 拿到的图片本地路径
                    if (downloadOk && File.Exists(httplocal))
                    {
                        FileNameHelper.CheckDir(pathlocl);
                        // Copying into the "ai" path gives the rest of the pipeline its own file,
                        // separate from the download target.
                        File.Copy(httplocal, pathlocl, true);  // 避免多线程访问同一文件报错
                    }
                    
                    // Elapsed time covers both the download and the copy, in milliseconds.
                    double downloadElapsed = (DateTime.Now - downloadStartTime).TotalMilliseconds;
                    detailedLog.AppendLine($"[步骤5.5] 单次下载并复制完成: 耗时={downloadElapsed}ms, 结果=" + (File.Exists(pathlocl) ? "成功" : "失败"));
                    
                    if (File.Exists(pathlocl))
                    {
                        detailedLog.AppendLine("[步骤5.6] 开始验证下载文件的完整性和有效性...");
                        
                        // A file that exists but fails image validation is deleted so it cannot
                        // later pass the overwrite guard as a finished result. The wait step is
                        // also marked failed for this slot.
                        bool fileIsValid = ImgHelper.ValidateImageFile(pathlocl);
                        if (!fileIsValid)
                        {
                            Step_Watch.Failed_WaitAI_1_Result(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), rst.LstIdx, rst.EleIdx, "下载后图片无效：" + pathlocl);
                            detailedLog.AppendLine("[步骤5.7] 文件验证失败，删除无效的下载文件");
                            
                            try
                            {
                                File.Delete(pathlocl);
                                detailedLog.AppendLine($"[步骤5.8] 已删除无效文件: {pathlocl}");
                            }
                            catch (Exception delEx)
                            {
                                // A failed delete is only logged; the result is still reported as
                                // invalid and the method returns false.
                                detailedLog.AppendLine($"[警告] 删除无效文件失败: {delEx}");
                            }
                            
                            var diagnostics = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.DataValidationError,
                                ErrorMessage = $"AI图片下载后验证失败（第{rst.LstIdx + 1}个模板，第{rst.EleIdx + 1}个元素）：图片文件损坏或不完整",
                                Severity = ApiErrorType.DataValidationError.GetSeverity()
                            };
                            diagnostics.UserFriendlyMessage = "AI图片质量异常，可能网络不稳定导致下载不完整，请重试";
                            diagnostics.InnerExceptionMessage = detailedLog.ToString();
                            Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                            Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                            return false;
                        }
                        else
                        {
                            detailedLog.AppendLine("[步骤5.9] 文件验证通过，继续后续处理");
                        }

                        // 将mp4或gif且任务文件类型为1的ai结果转换为首帧jpg图片
                        if ((path_from.ToLower().EndsWith(".mp4") || path_from.ToLower().EndsWith(".gif")) && DataCache.get_styletaskfiletype_by_styleid(aiStyle) == "1")
                        {
                            string bg_img_file_key_fact = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(bg_img_file_key, "", glbinfo));
                            string bg_img_file_key_fact_png = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(bg_img_file_key, "", glbinfo)) + ".png";
                            var frameok = CameraManager.GetFrameFromMp4ByFfmpeg(path_from, bg_img_file_key_fact_png);
                            // The move runs only after a successful extraction. Either step
                            // failing takes the error branch below.
                            if (frameok) frameok = StaticTool.Try_Move_To(bg_img_file_key_fact_png, bg_img_file_key_fact);
                            if (!frameok)
                            {
                                detailedLog.AppendLine("本地文件：" + path_from);
                                detailedLog.AppendLine("提取首帧到：" + bg_img_file_key_fact);
                                var diagnostics = new ApiErrorDiagnostics
                                {
                                    ErrorType = ApiErrorType.DataValidationError,
                                    ErrorMessage = $"将首次ai为视频类型的文件提取首帧时失败，（第{rst.LstIdx + 1}个模板，第{rst.EleIdx + 1}个元素）",
                                    Severity = ApiErrorType.DataValidationError.GetSeverity()
                                };
                                diagnostics.UserFriendlyMessage = "平台返回的视频可能无效，因为无法解析到首帧！";
                                diagnostics.InnerExceptionMessage = detailedLog.ToString();
                                Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                                Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                                return false;
                            }
                        }
                        // 检查合成文件是否有边框，如果没有边框，就和边框文件合成
                        if (path_from.ToLower().Trim().StartsWith("http")) check_add_border_or_not_forai(pathlocl, pathlocl);
                        
                        // Recording the URL here lets a later result with the same URL take the
                        // cached copy branch instead of downloading again.
                        if (StaticTool.ValStr(path_from).ToLower().StartsWith("http")) glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile[path_from] = pathlocl;
                    }
                    else
                    {
                        // No file at the target after the download counts as a download failure.
                        // That covers both a false return and a missing copy.
                        Step_Watch.Failed_WaitAI_1_Result(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), rst.LstIdx, rst.EleIdx, "下载图片失败：" + path_from);
                        detailedLog.AppendLine("[错误] 下载AI图片失败");
                        detailedLog.AppendLine("[错误] 源URL: " + path_from);
                        detailedLog.AppendLine("[错误] 目标路径: " + pathlocl);
                        var diagnostics = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.ApiRequestFailed,
                            ErrorMessage = $"下载AI图片失败（第{rst.LstIdx + 1}个模板，第{rst.EleIdx + 1}个元素），URL={path_from}",
                            Severity = ApiErrorType.ApiRequestFailed.GetSeverity()
                        };
                        // The user message names only the target file name, while the full URL and
                        // target path go into the log.
                        diagnostics.UserFriendlyMessage = "下载AI图片失败（" + Path.GetFileName(pathlocl) + "），请检查网络连接后重试";
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                        diagnostics.InnerExceptionMessage = detailedLog.ToString();
                        Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                        return false;
                    }
                }

                // Layer data is optional. When a usable base layer exists, layer 0 is bound to the
                // main downloaded file, and every other layer is fetched as its own PNG.
                var normalizedImgLayers = AiImageLayer.Normalize(rst.ImgLayer);
                if (AiImageLayer.HasUsableBase(normalizedImgLayers))
                {
                    normalizedImgLayers[0].LocalPath = pathlocl;
                    // A zero or negative size on the base layer is replaced by the real pixel size
                    // of the downloaded file.
                    if (normalizedImgLayers[0].W <= 0 || normalizedImgLayers[0].H <= 0)
                    {
                        var baseLayerSize = ImgHelper.GetImgSize(pathlocl);
                        normalizedImgLayers[0].W = baseLayerSize.Width;
                        normalizedImgLayers[0].H = baseLayerSize.Height;
                    }

                    var renderLayers = new List<AiImageLayer>();
                    renderLayers.Add(normalizedImgLayers[0]);

                    foreach (var layer in normalizedImgLayers.Skip(1))
                    {
                        // Extra layers without an http or https URL are skipped and logged, and
                        // the remaining layers still render.
                        if (string.IsNullOrWhiteSpace(layer.Url) || !layer.Url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                        {
                            detailedLog.AppendLine($"[ImgLayer] 跳过无效分层：index={layer.Index}, url={layer.Url}, size={layer.W}x{layer.H}");
                            continue;
                        }

                        // Layer files add "_layer_" and the layer index to the slot name, for
                        // example "AI_{mergename}_s1_0_2_layer_1.png". This keeps each layer
                        // separate from the main result.
                        string layerFileName = "AI_{mergename}_" + aiStyle + "_" + rst.LstIdx + "_" + rst.EleIdx + "_layer_" + layer.Index + ".png";
                        string layerLocalPath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\ai\\" + layerFileName, "", mname));
                        string layerHttpLocal = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\httplocal\\" + layerFileName, "", mname));

                        if (File.Exists(layerLocalPath)) StaticTool.Try_Delete(layerLocalPath);
                        string cachedLayer;
                        // The same URL-to-file map as the main image is used, so a repeated layer
                        // URL is copied rather than downloaded.
                        if (glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile.TryGetValue(layer.Url, out cachedLayer) && File.Exists(cachedLayer))
                        {
                            FileNameHelper.CheckDir(layerLocalPath);
                            File.Copy(cachedLayer, layerLocalPath, true);
                            if (!File.Exists(layerHttpLocal))
                            {
                                FileNameHelper.CheckDir(layerHttpLocal);
                                File.Copy(cachedLayer, layerHttpLocal, true);
                            }
                        }
                        else
                        {
                            bool layerDownloadOk = download_from_url(layer.Url, layerHttpLocal, false, true);
                            if (layerDownloadOk && File.Exists(layerHttpLocal))
                            {
                                FileNameHelper.CheckDir(layerLocalPath);
                                File.Copy(layerHttpLocal, layerLocalPath, true);
                            }
                        }

                        // Validation runs on both the cached and the downloaded branch. Any one
                        // bad layer makes the whole result fail, and the slot stays in the queue.
                        bool layerValid = File.Exists(layerLocalPath) && ImgHelper.ValidateImageFile(layerLocalPath);
                        if (!layerValid)
                        {
                            detailedLog.AppendLine($"[ImgLayer] 分层下载或校验失败：index={layer.Index}, url={layer.Url}, path={layerLocalPath}");
                            Step_Watch.Failed_WaitAI_1_Result(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), rst.LstIdx, rst.EleIdx, "下载AI分层图片失败：" + layer.Url);
                            Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", detailedLog.ToString());
                            return false;
                        }

                        layer.LocalPath = layerLocalPath;
                        // A missing size is read from the file. If it is still not positive, the
                        // layer cannot be placed and the result fails.
                        if (layer.W <= 0 || layer.H <= 0)
                        {
                            var layerSize = ImgHelper.GetImgSize(layerLocalPath);
                            layer.W = layerSize.Width;
                            layer.H = layerSize.Height;
                        }
                        if (layer.W <= 0 || layer.H <= 0)
                        {
                            detailedLog.AppendLine($"[ImgLayer] 分层尺寸无效：index={layer.Index}, path={layerLocalPath}");
                            return false;
                        }

                        // The map is updated only after a layer passes validation, so a failed
                        // layer URL is not reused.
                        glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile[layer.Url] = layerLocalPath;
                        renderLayers.Add(layer);
                        detailedLog.AppendLine($"[ImgLayer] 分层下载成功：index={layer.Index}, size={layer.W}x{layer.H}, offset={layer.Left},{layer.Top}, path={layerLocalPath}");
                    }

                    // Layers are stored per slot key in the order they passed: the base first,
                    // then each accepted extra layer.
                    glbinfo.SetAiImageLayers(done_file_name, renderLayers);
                    detailedLog.AppendLine($"[ImgLayer] 已保存分层渲染数据：slot={done_file_name}, count={renderLayers.Count}");
                }
                else
                {
                    // Without a usable base layer, null is stored for the slot.
                    glbinfo.SetAiImageLayers(done_file_name, null);
                }

                
                // 标记任务完成
                detailedLog.AppendLine($"[步骤6] 标记任务完成: {done_file_name}");
                // A result for a slot that isn't queued is still accepted. The mismatch is only
                // logged, together with the current queue contents.
                if (!glbinfo.gc_task_ele_queue_dict.Contains(done_file_name))
                {
                    Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", $"AI结果与本地任务队列不匹配：收到={done_file_name}，队列={string.Join("、", glbinfo.gc_task_ele_queue_dict)}");
                }
                glbinfo.gc_task_ele_queue_dict.Remove(done_file_name);
                // This shared key is numbered from 1, so LstIdx 0 writes "ai-result-keyname-1". A
                // later result for the same layout overwrites the earlier slot name.
                GlobalInfo.key_val_dict["ai-result-keyname-" + (rst.LstIdx + 1)] = done_file_name;
                // A return value of 2 from the success step means the task was cancelled. The file
                // and queue changes stay in place, but no notification or UI update follows.
                if (Step_Watch.Success_WaitAI_1_Result(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), rst.LstIdx, rst.EleIdx, "下载图片成功：" + done_file_name) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    return false;
                }
                
                // 统计完成状态
                detailedLog.AppendLine($"[步骤7] 检查本组任务完成状态");
                // A group is complete when no queued slot starts with this style, this layout
                // index and an underscore. The prefix stops style "s1" from counting the slot "s10_0_0".
                bool gc_done_all_in_group = glbinfo.gc_task_ele_queue_dict.Count(a => a.StartsWith(aiStyle + "_" + rst.LstIdx + "_")) == 0;
                detailedLog.AppendLine($"[步骤7.1] 本组是否全部完成: {gc_done_all_in_group}");
                
                // 判断是否本组的已经生成完毕，若是，则进行一些通知操作
                if (gc_done_all_in_group)
                {
                    // The layout is flagged done only when this result empties its last queued
                    // slot. Results still pending for the layout leave the flag untouched.
                    glbinfo.layoutidx_alltaskdone_dict[rst.LstIdx] = true;
                    var lstnumber = rst.LstIdx + 1;
                    // The group-finish message goes out only when this group's task uid equals the
                    // global instance's current one. Results from an older task finish their
                    // layout quietly.
                    if (glbinfo.curr_aigc_taskuid == GlobalInfo.Instance!.curr_aigc_taskuid)
                    {
                        MsgManager.PublishMsgToSubscriber_NoWait("aigc-group-finish-" + lstnumber);
                        detailedLog.AppendLine("发出通知: aigc-group-finish-" + lstnumber);
                    }

                    // 选中第一个有内容模板
                    bool slt_none = (glbinfo.key_val_dict["slt-effect-no"] == "0" || glbinfo.key_val_dict["slt-effect-no"] == "") || StaticTool.ValInt(glbinfo.key_val_dict["slt-effect-no"]) < 0;
                    if (slt_none)
                    {
                        // Selection numbers count from 1. For LstIdx 1 the value is "2", and only
                        // the item-2 hover, arrow and content elements are made visible.
                        int slt_num = layout_idx + 1;
                        glbinfo.key_val_dict["slt-effect-no"] = slt_num.ToString();
                        foreach (var sname in GlobalInfo.ScreenNamePreArr)
                        {
                            // Each screen prefix has four template items. A selection above 4
                            // hides all of them.
                            for (int i = 1; i <= 4; i++)
                            {
                                await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "template-item-1-" + i + "-hover"), p_item_visible, slt_num == i);
                                await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "template-item-1-" + i + "-hover-arr"), p_item_visible, slt_num == i);
                                await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "content-tmplt-32-ai-1-" + i), p_item_visible, slt_num == i);
                            }
                        }
                    }
                }

                // 通知aigc待选列表有变动
                if (!glbinfo.counter_add_val_dict.ContainsKey("aigc-done")) glbinfo.counter_add_val_dict["aigc-done"] = 0;
                // When the counter is zero, the done list is cleared first, so a new count does
                // not inherit layouts from a previous run.
                if (glbinfo.counter_add_val_dict["aigc-done"] == 0) glbinfo.key_val_dict["aigc-done-lst"] = string.Empty;
                glbinfo.key_val_dict["aigc-done-lst"] += "," + rst.LstIdx;
                // The counter holds the number of distinct finished layouts, not results. For
                // example ",0,0,1" gives 2.
                var count_sum_by_lstdistinct = glbinfo.key_val_dict["aigc-done-lst"].Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).Distinct().Count();
                glbinfo.counter_add_val_dict["aigc-done"] = count_sum_by_lstdistinct;
                
                // As with the group-finish message, the count-change notice is only sent for the
                // current task.
                if (glbinfo.curr_aigc_taskuid == GlobalInfo.Instance!.curr_aigc_taskuid) MsgManager.PublishMsgToSubscriber_NoWait("aigc-done-countchange");  // 有新结果了

                // 生成界面可用的图像数据源
                Task.Factory.StartNew(async () => await ServerVersionHelper.UpdateUiSource(glbinfo, rst.LstIdx), TaskCreationOptions.LongRunning);

                // 若设置了aiGc元素有背景或作为底图，则将其更新到UI显示
                detailedLog.AppendLine("[步骤8] 开始更新UI显示");

                // 界面更新力求快速响应
                if (!GlobalInfo.IsUwp)
                {
                    // The UI element map is copied to a list and filtered on this thread before
                    // the UI call. This way the UI-thread work only runs the two update calls.
                    var lsttmp = UI_INST.uielement_uiitem.ToList();
                    var eles_to_updatesource = lsttmp.Where(a => set_use_ai_323_back(aiStyle, a.Value)).Select(a => a.Value).ToList();
                    StaticTool.do_ui(Application.Current, () =>
                    {
                        // The back image is given the ".jpg" slot path, the same key the
                        // first-frame extraction writes to for video results.
                        update_ai_323_back(p_string_2: @"{cache-dir-name}\ai\AI_{mergename}_" + aiStyle + "_" + layout_idx + "_" + ele_idx + ".jpg");
                        update_ai_32_ele(eles_to_updatesource);
                    });
                }
                // uwp的为了流畅看不到加载，必须使用异步的
                else
                {
                    var lsttmp = UI_INST_Uwp.uielement_uiitem.ToList();
                    var eles_to_updatesource = lsttmp.Where(a => set_use_ai_323_back(aiStyle, a.Value)).Select(a => a.Value).ToList();
                    // If no UWP window is open, no UI update is queued. The result is still stored
                    // and logged as a success.
                    if (UI_INST_Uwp.curr_win_uwp != null)
                    {
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            update_ai_323_back(p_string_2: @"{cache-dir-name}\ai\AI_{mergename}_" + aiStyle + "_" + layout_idx + "_" + ele_idx + ".jpg");
                            update_ai_32_ele(eles_to_updatesource);
                        }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    }
                }

                // On success the full step log goes to the group log with the 1-based template and
                // element numbers.
                Loger.info_detail_group_api($"API-{curr_group_code}-{curr_group_uid}", $"AI结果处理成功: 第{layout_idx + 1}个模板，第{ele_idx + 1}个元素，文件={mergeRstName},详细日志：" + detailedLog.ToString());
                return true;
            }
            catch (Exception ex)
            {
                detailedLog.AppendLine($"========== 发生未捕获异常 ==========");
                detailedLog.AppendLine($"[异常] 类型: {ex.GetType().Name}");
                // The exception's full text and stack trace are both logged, along with any inner
                // exception.
                detailedLog.AppendLine($"[异常] 消息: {ex}");
                detailedLog.AppendLine($"[异常] 堆栈: {ex.StackTrace}");
                if (ex.InnerException != null)
                {
                    detailedLog.AppendLine($"[异常] 内部异常: {ex.InnerException}");
                }
                
                var diagnostics = new ApiErrorDiagnostics
                {
                    ErrorType = ApiErrorType.UnknownError,
                    ErrorMessage = "处理AI结果时发生未知异常：" + ex.Message,
                    Severity = ApiErrorType.UnknownError.GetSeverity(),
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message,
                    StackTrace = ex.StackTrace
                };
                if (ex.InnerException != null)
                {
                    // The inner exception message set here is replaced by the full log text a few
                    // lines below, so the diagnostics end up carrying the log.
                    diagnostics.InnerExceptionMessage = ex.InnerException.Message;
                }
                diagnostics.UserFriendlyMessage = "处理AI结果时发生系统异常，请重试或联系技术支持";
                
                // Exceptions go to the general error log, and the group report uses whatever group
                // code was resolved before the failure.
                Loger.error(detailedLog.ToString());
                diagnostics.InnerExceptionMessage = detailedLog.ToString();
                Step_Watch.Report_Error_InGroup(curr_group_code, diagnostics);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(diagnostics.UserFriendlyMessage));
                return false;
            }
        }

    }
}
