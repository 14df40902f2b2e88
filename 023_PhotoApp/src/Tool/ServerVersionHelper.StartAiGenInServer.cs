/*
 * Submits an AI generation job to the server for the current photo group. It resolves the AI style
 * for the event's space, refreshes placeholder images and loading masks in the WPF or UWP UI, and
 * uploads each captured photo (or cut video) to Qiniu. It then builds a GcTask list and sends it
 * through PlatHelper.StyleTask along one of three routes chosen by mergeStyleId and ImgStyleId.
 * The group uid captured on entry is compared with glbinfo.curr_group_uid before and after each
 * upload and on failure, so a group switched mid-run ends with false and no error report. Failures
 * are gathered in a StringBuilder trace and passed to LogErrorWithDetails with an
 * ApiErrorDiagnostics; the method returns true only when a task was submitted, a result was
 * simulated, or no AI is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Drawing;
using System.Diagnostics;
using System.Text;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Window = System.Windows.Window;
using Image = System.Drawing.Image;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using VerticalAlignment = System.Windows.VerticalAlignment;
using Rectangle = System.Drawing.Rectangle;
using Cursor = System.Windows.Input.Cursor;
using IList = System.Collections.IList;
using ArrayList = System.Collections.ArrayList;
using ListBox = System.Windows.Controls.ListBox;
using MessageBox = System.Windows.MessageBox;
using Button = System.Windows.Controls.Button;
using Size = System.Drawing.Size;
using SpecialFolder = System.Environment.SpecialFolder;
using PhotoApp.Models;
using Microsoft.Web.WebView2.Core;
using Point = System.Windows.Point;
using Label = System.Windows.Controls.Label;
using System.Windows.Media.Effects;
using OpenCvSharp;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using Windows.UI.Xaml.Media.Imaging;
using Visibility = Windows.UI.Xaml.Visibility;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 服务端版本上传结果处理工具类
    /// </summary>
    public static partial class ServerVersionHelper
    {
       /// <summary>
       /// 执行ai合成
       /// </summary>
       /// <param name="ev_info"></param>
       /// <param name="glbinfo"></param>
       /// <returns></returns>
      internal static bool do_ext_start_ai_gen_in_server(do_event_info ev_info,GlobalInfoInst glbinfo=null)
        {
            // 记录任务执行链路
            PhotoApp.Module.TaskRetryHelper.AddApiCall(new string[] { "do_ext_start_ai_gen_in_server", FileNameHelper.GetFmtName("{mergename}", "", glbinfo) });
            
            // A null glbinfo falls back to the shared GlobalInfo.Instance, and the remaining steps
            // read and write group state on that object.
            if (glbinfo == null) glbinfo = GlobalInfo.Instance;
            // These two values are snapshots taken on entry. The uid is compared with
            // glbinfo.curr_group_uid after slow steps; a mismatch means another group became
            // current meanwhile, and the method then returns false without raising error
            // diagnostics. Both values also form the "API-{code}-{uid}" log channel used
            // throughout, so log lines stay tied to the group that started the run even after the
            // current group changes.
            string curr_group_uid_when_comein = glbinfo.curr_group_uid;
            string curr_group_code_when_comein = glbinfo.pho_group_set_filename.curr_pho_group_no;
            
            // 详细日志记录
            var detailLog = new System.Text.StringBuilder();
            // detailLog builds a step-by-step trace that is handed on only through
            // LogErrorWithDetails on failure paths. On success it is dropped, and routine progress
            // goes to Loger instead.
            detailLog.AppendLine($"========== AI合成详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            detailLog.AppendLine($"[入参] GroupUID: {curr_group_uid_when_comein}, GroupCode: {curr_group_code_when_comein}");
            detailLog.AppendLine($"[入参] EventType: {ev_info.event_ext_name}, SpaceName: {StaticTool.ValStr(ev_info.space_name)}");
            
            // The outer try catches what the inner try does not. That includes exceptions thrown
            // before it, such as in the style correction or format lookups, and exceptions from
            // the failure-reporting code after it, all reported as ApiErrorType.UnknownError.
            try
            {
                // correct_single_style runs before the style parameter is read, so any change it
                // makes to glbinfo is visible to the "{key:curr-ai-style-param-name}" lookup.
                correct_single_style(glbinfo);
                
                var eventType = ev_info.event_ext_name;
                detailLog.AppendLine($"[步骤1] 开始处理事件: {eventType}");
                
                // aiStyle is the style id as a string. It keys the style list and the template
                // list, forms part of the placeholder file names, and is the style sent in the
                // GcTask.
                string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                detailLog.AppendLine($"[步骤2] 获取AI风格ID: {aiStyle}");
                
                // ok is reused by each phase. It first holds the result of the last Qiniu upload,
                // then the StyleTask result, or is set to true when no AI is needed, and only its
                // final value is checked after the inner try. _strTaskID stays empty until a new
                // task uid is generated, which lets the checks after the inner try spot a run that
                // needed AI but never reached task creation.
                bool ok = false;//是否成功提交了 ai合成请求
                bool needAiGc = false;//是否需要处理ai合成
                string _strTaskID = string.Empty;
                string apiMsg = "";

                // Any exception inside this inner try is caught below, which stores its message in
                // apiMsg and leaves ok as it was. The outcome is then decided by the ok, needAiGc
                // and _strTaskID checks after the catch, not by the outer handler.
                try
                {
                    // 获取当前风格定义对象
                    var style = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    detailLog.AppendLine($"[步骤3] 查找AI风格配置: aiStyle={aiStyle}, 结果={(style != null ? "找到" : "未找到")}");
                    
                    // A missing style stops the run before any upload or UI change. The trace
                    // lists every aistyle_id configured for the space, so the mismatch can be read
                    // from the log.
                    if (style == null)
                    {
                        // 记录当前所有可用的AI风格，便于诊断
                        detailLog.AppendLine($"[错误] AI风格不存在，可用风格列表：{string.Join(",", GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].Select(x => x.aistyle_id))}");
                        
                        // 详细错误诊断
                        var error = new ApiErrorDiagnostics
                        {
                            ErrorType = ApiErrorType.AiStyleNotFound,
                            ErrorMessage = "未找到AI风格配置：" + aiStyle,
                            Severity = ApiErrorType.AiStyleNotFound.GetSeverity()
                        };
                        error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", aiStyle);
                        
                        LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error, 
                            PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("AI合成失败"), logToWebView: true);
                        return false;
                    }
                    
                    detailLog.AppendLine($"[步骤3完成] AI风格配置详情: mergeStyleId={style.mergeStyleId}, ImgStyleId={style.ImgStyleId}");
                    
                    // 获取选中的layout元素
                    var lst_layout = GlobalInfo.Instance.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)].Where(a => a.aistyle_id == aiStyle).ToList();
                    detailLog.AppendLine($"[步骤4] 加载模板列表: 共找到{lst_layout.Count}个模板");
                    
                    // 加载占位图 - start
                    detailLog.AppendLine($"[步骤5] 开始处理UI占位图，模板数量: {lst_layout.Count}");
                    // Placeholder pass over each image layer of each template's first page. A
                    // layer either gets a blurred thumbnail copied into the group's ai cache
                    // folder or keeps the init photo path. UI items bound to that path are then
                    // reloaded without cache so they show the file.
                    for (int i = 0; i < lst_layout.Count; i++)
                    {
                        if (lst_layout[i].ele_childs == null) continue;
                        // Only the first child of a template is treated as its page. Templates
                        // without children and pages without elements are skipped.
                        var page = lst_layout[i].ele_childs[0];
                        var eles = page.ele_childs;
                        if (eles == null) continue;
                        for (int j = 0; j < eles.Count; j++)
                        {
                            var ele = eles[j];
                            // Only image layers get placeholders; other layer types are left
                            // untouched.
                            if (ele.layer_type == layertype.Img)
                            {
                                string pathlocal = "";
                                // Layers with a non-empty ext_3 get a blurred copy of the captured
                                // photo. takepho_idx is zero-based while file names are one-based,
                                // so takepho_idx 0 reads the thumb-blur file ending "-1.jpg".
                                // Nothing is copied or refreshed when that source file does not
                                // exist.
                                if (!string.IsNullOrWhiteSpace(ele.ext_3))
                                {
                                    //复制到每组目录下的ai里
                                    var src = @"{cache-dir-name}\thumb-blur\init_20_{mergename}-" + (ele.takepho_idx + 1).ToString() + ".jpg";
                                    src = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(src, "", glbinfo));
                                    FileNameHelper.CheckDir(src);
                                    if (File.Exists(src))
                                    {
                                        // The destination name combines style, template index and
                                        // layer index, so each layer gets its own file. For
                                        // example, style "5", template 0, layer 2 gives
                                        // "AI_{mergename}_5_0_2.jpg" in the ai cache folder.
                                        // pathlocal keeps the unresolved template form because UI
                                        // items are matched on that form below.
                                        pathlocal = @"{cache-dir-name}\ai\AI_{mergename}_" + aiStyle + "_" + i.ToString() + "_" + j.ToString() + ".jpg";
                                        var dest = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(pathlocal, "", glbinfo));
                                        FileNameHelper.CheckDir(dest);
                                        // The copy runs under FileOperateCommonLock, the same lock
                                        // taken when the init photo is opened for its size further
                                        // down. Overwrite is allowed, so a rerun for the same
                                        // group replaces the earlier placeholder.
                                        lock (GlobalInfo.FileOperateCommonLock)
                                        {
                                            File.Copy(src, dest, true);
                                        }

                                        // The WPF path runs its UI work through do_ui on
                                        // Application.Current, while the UWP branch queues it
                                        // through begin_do_ui.
                                        if (!GlobalInfo.IsUwp)
                                        {
                                            // The UI item map is copied into a list and filtered
                                            // here, before the UI call, so the lambda works on a
                                            // fixed list. Items match when their file_path equals
                                            // the unresolved pathlocal, not the absolute dest
                                            // path.
                                            var ui_ele_uiitem = UI_INST.uielement_uiitem.ToList();
                                            var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.file_path == pathlocal).Select(a => a.Value).ToList();
                                            StaticTool.do_ui(Application.Current, () =>
                                            {
                                                try
                                                {
                                                    string msg = "";
                                                    foreach (var item in eles_to_updatesource)
                                                    {
                                                        StaticTool.do_update_imgsource_nocache(item, out msg);
                                                        // After an image is reloaded, each framework element
                                                        // registered under the item's parent ui code is
                                                        // checked. When its data item has children, the
                                                        // element for the first child gets a blur of radius
                                                        // 50. Items without a parent code, or whose parent
                                                        // code has no registered elements, are skipped.
                                                        if (item.parent_uicode == null || !UI_INST.uielement_uiitem_uicode_fe.ContainsKey(item.parent_uicode)) continue;
                                                        foreach (var fe in StaticTool.Get(UI_INST.uielement_uiitem_uicode_fe, item.parent_uicode))
                                                        {
                                                            var p = fe.DataContext as uiitem_base;
                                                            if (p.ele_childs != null && p.ele_childs.Any())
                                                            {
                                                                var shadow = StaticTool.Get(UI_INST.uielement_uiitem_id_fe, p.ele_childs[0].id);
                                                                shadow.Effect = new System.Windows.Media.Effects.BlurEffect { Radius = 50, RenderingBias = RenderingBias.Quality };
                                                            }
                                                        }
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                                                }
                                            });
                                        }
                                        else
                                        {
                                            // The UWP branch only reloads the images, with a null
                                            // GlobalInfoInst, and applies no blur; its work is
                                            // queued on the window's gridContainer.
                                            GlobalInfoInst o = null;
                                            var ui_ele_uiitem = UI_INST_Uwp.uielement_uiitem.ToList();
                                            var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.file_path == pathlocal).Select(a => a.Value).ToList();
                                            StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer,() =>
                                            {
                                                try
                                                {
                                                    foreach (var item in eles_to_updatesource)
                                                    {
                                                        StaticTool.do_update_imgsource_nocache_uwp(item, o);
                                                    }
                                                }
                                                catch (Exception ex)
                                                {
                                                    Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                                                }
                                            });
                                        }
                                    }
                                }
                                
                                else if (aicode_dynamicImg_dict_init.Values.Any(a => a.Contains(ele)))
                                {
                                    // Layers without ext_3 that belong to an initial dynamic-image
                                    // set keep the captured init photo, named by the one-based
                                    // shot index; takepho_idx 1 gives
                                    // "...\init\{mergename}-2.jpg". Nothing is copied here: the
                                    // directory is ensured and the bound items are reloaded.
                                    pathlocal = @"{cache-dir-name}\init\{mergename}-" + (ele.takepho_idx + 1).ToString() + ".jpg";
                                    var dest = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(pathlocal, "", glbinfo));
                                    FileNameHelper.CheckDir(dest);

                                    if (!GlobalInfo.IsUwp)
                                    {
                                        var ui_ele_uiitem = UI_INST.uielement_uiitem.ToList();
                                        var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.file_path == pathlocal).Select(a => a.Value).ToList();
                                        StaticTool.do_ui(Application.Current, () =>
                                        {
                                            try
                                            {
                                                string msg = "";
                                                foreach (var item in eles_to_updatesource)
                                                {
                                                    StaticTool.do_update_imgsource_nocache(item, out msg);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                                            }
                                        });
                                    }
                                    else
                                    {
                                        GlobalInfoInst o = null;
                                        var ui_ele_uiitem = UI_INST_Uwp.uielement_uiitem.ToList();
                                        var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.file_path == pathlocal).Select(a => a.Value).ToList();
                                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp,() =>
                                        {
                                            try
                                            {
                                                string msg = "";
                                                foreach (var item in eles_to_updatesource)
                                                {
                                                    StaticTool.do_update_imgsource_nocache_uwp(item, o);
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                                            }
                                        });
                                    }
                                }
                            }
                        }
                    }
                    
                    // 处理动态图片占位图
                    var items_dynamic_imgs = aicode_dynamicImg_dict_init.SelectMany(a => a.Value).ToList();
                    // Separately from the template scan, every image item found in any initial
                    // dynamic-image set is reloaded too. Items are matched by membership in those
                    // sets rather than by file path.
                    if (!GlobalInfo.IsUwp)
                    {
                        var ui_ele_uiitem = UI_INST.uielement_uiitem.ToList();
                        var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.layer_type == layertype.Img && items_dynamic_imgs.Contains(a.Value)).Select(a => a.Value).ToList();
                        StaticTool.do_ui(Application.Current, () =>
                        {
                            try
                            {
                                string msg = "";
                                foreach (var item in eles_to_updatesource)
                                {
                                    StaticTool.do_update_imgsource_nocache(item, out msg);
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                            }
                        });
                    }
                    else
                    {
                        GlobalInfoInst o = null;
                        var ui_ele_uiitem = UI_INST_Uwp.uielement_uiitem.ToList();
                        var eles_to_updatesource = ui_ele_uiitem.Where(a => a.Value.layer_type == layertype.Img && items_dynamic_imgs.Contains(a.Value)).Select(a => a.Value).ToList();
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp,() =>
                        {
                            try
                            {
                                string msg = "";
                                foreach (var item in eles_to_updatesource)
                                {
                                    StaticTool.do_update_imgsource_nocache_uwp(item, o);
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                            }
                        });
                    }
                    
                    // Sets loading indicators for up to four template slots. Slot i is shown only
                    // when a template exists at that index and layoutidx_aitaskexists_dict marks
                    // it true. For example, two templates with {0: true, 1: false} show slot 0 and
                    // hide slots 1 to 3. Per slot, the "loading-1-(i+1)" item of every screen
                    // prefix in ScreenNamePreArr is toggled. Mask elements whose ext_3 reads
                    // "i:template-loading-mask" get their initial width back when shown, or width
                    // 0 when hidden.
                    if (!GlobalInfo.IsUwp)
                    {
                        // This work is posted with BeginInvoke and not awaited, so the method
                        // moves on to the uploads while the indicators may still be updating.
                        // Exceptions inside it are only logged to the group channel.
                        Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            try
                            {
                                int tmplt_count = 0;
                                if (lst_layout != null) tmplt_count = lst_layout.Count;
                                for (int i = 0; i < 4; i++)
                                {
                                    bool show_loading = (tmplt_count > i && glbinfo.layoutidx_aitaskexists_dict.ContainsKey(i) && glbinfo.layoutidx_aitaskexists_dict[i]);
                                    foreach (var sname in GlobalInfo.ScreenNamePreArr)
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "loading-1-" + (i + 1)), p_item_visible, show_loading, 0);
                                    }
                                    var lst_to_close = UI_INST.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3 == (i.ToString() + ":template-loading-mask")).ToList();
                                    foreach (var item in lst_to_close)
                                    {
                                        if (show_loading) item.Width = (item.DataContext as uiitem_base).width_init;
                                        else item.Width = 0;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                            }
                        }));
                    }
                    else
                    {
                        // The UWP variant runs the same slot logic on gridContainer but looks up
                        // the mask elements in UI_INST_Uwp's element map.
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, async () =>
                        {
                            try
                            {
                                int tmplt_count = 0;
                                if (lst_layout != null) tmplt_count = lst_layout.Count;
                                for (int i = 0; i < 4; i++)
                                {
                                    bool show_loading = (tmplt_count > i && glbinfo.layoutidx_aitaskexists_dict.ContainsKey(i) && glbinfo.layoutidx_aitaskexists_dict[i]);
                                    foreach (var sname in GlobalInfo.ScreenNamePreArr)
                                    {
                                        await UI_INST_Uwp.SetPropertyValue_With_Visible(StaticTool.Get(MainWindow.solu_code_item_dict, sname + "loading-1-" + (i + 1)), p_item_visible, show_loading, 0);
                                    }
                                    var lst_to_close = UI_INST_Uwp.uielement_uiitem_id_fe.Values.Where(a => a.DataContext is uiitem_base && (a.DataContext as uiitem_base).ext_3 == (i.ToString() + ":template-loading-mask")).ToList();
                                    foreach (var item in lst_to_close)
                                    {
                                        if (show_loading) item.Width = (item.DataContext as uiitem_base).width_init;
                                        else item.Width = 0;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                            }
                        });
                    }
                    // 加载占位图 - end

                    //获取webview用户输入
                    AuthWebViewHelper.get_webview_userinput();

                    //当前图片参与ai合成
                    needAiGc = glbinfo.pho_group_set_filename.qr_enable;
                    // needAiGc starts from the group's qr_enable flag. When that flag is false, no
                    // upload or task is made and the method later returns true.
                    detailLog.AppendLine($"[步骤6] 检查是否需要AI合成: needAiGc={needAiGc}");
                    
                    // ===== 关键日志：AI配置检查结果 =====
                    bool hasTemplateAi = DataCache.get_style_needai(style.aistyle_id);
                    // hasResultImageAi uses the same test that later selects the result-image
                    // route (mergeStyleId not 1 and ImgStyleId above 0). needAiGc survives only
                    // when at least one kind of AI is configured. For mergeStyleId 2 and
                    // ImgStyleId 7 without template AI, it stays true and the run continues toward
                    // the second-stage route.
                    bool hasResultImageAi = style.mergeStyleId != 1 && style.ImgStyleId > 0;
                    // 首段AI与结果图二次AI均未配置时，无需AI合成
                    if (needAiGc)
                    {
                        if (!hasTemplateAi && !hasResultImageAi) needAiGc = false;
                    }
                    detailLog.AppendLine($"[步骤6.1] AI配置判定: hasTemplateAi={hasTemplateAi}, " +
                        $"hasResultImageAi={hasResultImageAi}, 最终needAiGc={needAiGc}");
                    
                    // 仅有结果图二次AI、未配置首段AI时继续提交
                    if (needAiGc && hasResultImageAi && !hasTemplateAi)
                    {
                        Loger.info_detail_group_api(
                            $"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}",
                            $"风格{aiStyle}未配置首段AI图层，但配置了结果图二次AI（ImgStyleId={style.ImgStyleId}），继续执行二次AI流程");
                    }
                    
                    // When no AI is needed, Step_Watch hides the task for this merge name. ok is
                    // then set to true in the trailing else, and the method returns true from the
                    // !needAiGc branch after the inner try.
                    if (!needAiGc)
                    {
                        PhotoApp.ModelsServer.Step_Watch.HideTask_NoAigc(FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                    }

                    //AI处理
                    if (needAiGc)
                    {
                        // pho_count_sum, read from key_val_dict, is the number of shots to upload,
                        // taken as files 1 to pho_count_sum. With 0 the loop does not run, the
                        // count check passes with empty lists, and the GcTask is built with empty
                        // arrays.
                        int pho_count_sum = StaticTool.ValInt(StaticTool.Get(glbinfo.key_val_dict, "aitask-target-pho-count-sum"));
                        detailLog.AppendLine($"[步骤7] 开始上传原图，预期数量: {pho_count_sum}张");
                        
                        //上传初始化图，上传到七牛
                        List<string> imgUrlList = new List<string>();
                        List<int> imgWidthList = new List<int>();
                        List<int> imgHeightList = new List<int>();
                        List<string> clothUrlList_All = new List<string>();

                        for (int i = 0; i < pho_count_sum; i++)
                        {
                            // Both paths start as the same init JPEG. Only file_path_cloud is
                            // swapped for the cut MP4, when the style's task file type is "1". The
                            // size read later always comes from file_path_init, so the JPEG has to
                            // be readable even for video tasks.
                            var file_path_init = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\init\{mergename}-" + (i + 1).ToString() + ".jpg", "", glbinfo));
                            var file_path_cloud = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\init\{mergename}-" + (i + 1).ToString() + ".jpg", "", glbinfo));

                            bool isVideoAiTask = DataCache.get_styletaskfiletype_by_styleid(aiStyle) == "1";
                            if (isVideoAiTask)
                            {
                                file_path_cloud = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\video\cut\{mergename}-cut-" + (i + 1).ToString() + ".mp4", "", glbinfo));
                            }
                            
                            detailLog.AppendLine($"[步骤7.{i+1}] 准备上传第{i+1}张图片: {file_path_cloud}");

                            // A missing upload file stops the run at once. Step_Watch records the
                            // failure with auto_retry true, and the error is reported as
                            // ImageFileNotFound with just the file name in the user text.
                            if (!File.Exists(file_path_cloud))
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), i, file_path_cloud, "文件不存在", auto_retry: true);

                                detailLog.AppendLine($"[错误] 文件不存在: {file_path_cloud}");
                                
                                // 详细错误诊断
                                var error = new ApiErrorDiagnostics
                                {
                                    ErrorType = ApiErrorType.ImageFileNotFound,
                                    ErrorMessage = "图片文件不存在：" + file_path_cloud,
                                    Severity = ApiErrorType.ImageFileNotFound.GetSeverity()
                                };
                                error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", Path.GetFileName(file_path_cloud));
                                
                                LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error, 
                                    PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("上传失败"), logToWebView: true);
                                return false;
                            }

                            //检查当前任务是否依旧有效(放弃组任务在这里检查)
                            if (curr_group_uid_when_comein != glbinfo.curr_group_uid)
                            {
                                // This check and the one after the upload bracket the network
                                // call. An abandoned group is caught both before spending an
                                // upload and before recording its result, and Step_Watch gets
                                // auto_retry false because the group is no longer current.
                                PhotoApp.ModelsServer.Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), i, file_path_cloud, "文件已失效，用户可能放弃了本组任务", auto_retry: false);
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "在执行合成任务过程中，检测到 任务ID 从 " + curr_group_uid_when_comein + " 变成了 " + glbinfo.curr_group_uid + "，用户可能放弃了本次合成，因此中断本次任务处理");
                                return false;
                            }

                            //存储拍摄的原图到七牛
                            var url = "";
                            // The object name in the bucket is "INIT-" plus the local file name,
                            // such as "INIT-{mergename}-1.jpg". The same name is kept in
                            // clothUrlList_All and later turned into the MP4 task name.
                            var fname = "INIT-" + file_path_cloud.Split('\\').Last();
                            var startTime = DateTime.Now;
                            
                            detailLog.AppendLine($"[步骤7.{i+1}.1] 开始上传到七牛云: bucket={GlobalInfo.qiniu_bucket}, file={fname}");
                            // Each file gets one upload call with the retry, wait and timeout
                            // values shown. On success, url holds the address that goes into
                            // imgUrlList; on failure, apiMsg holds the text used in the
                            // diagnostics.
                            ok = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket, GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, file_path_cloud, fname, is_gif: glbinfo.curr_photype.GetHashCode() == 2, write_down: false, retry: 1,wait: 1,timeout: 100,out url,out apiMsg);
                            var elapsed = (DateTime.Now - startTime).TotalMilliseconds;
                            
                            detailLog.AppendLine($"[步骤7.{i+1}.2] 上传完成: 结果={(ok ? "成功" : "失败")}, 耗时={elapsed}ms, URL={url}, 错误={apiMsg}");

                            if (ok)
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", PepeLang.trans("成功上传原始图文件：") + file_path_cloud + " 到 " + url);
                            }
                            else
                            {
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", PepeLang.trans("上传原始图文件失败：") + "INIT-" + file_path_cloud + " 到 " + url);
                            }
                            // 上传后再次检查当前任务是否依旧有效（是否放弃任务）
                            if (curr_group_uid_when_comein != glbinfo.curr_group_uid)
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), i, file_path_cloud, "文件已失效，用户可能放弃了本组任务", auto_retry: false);
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "在执行合成任务过程中，检测到 任务ID 从 " + curr_group_uid_when_comein + " 变成了 " + glbinfo.curr_group_uid + "，用户可能放弃了本次合成，因此中断本次任务处理");
                                return false;
                            }

                            if (ok)
                            {
                                var suc_ret = PhotoApp.ModelsServer.Step_Watch.Success_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), i, file_path_cloud,"上传成功");
                                // A return of 2 ends the run with false but without
                                // LogErrorWithDetails, the same kind of exit as the group-uid
                                // checks.
                                if(suc_ret == 2)
                                {
                                    // 任务当前被放弃，则后续逻辑立刻终止
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }

                                MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_OK,
                                    PepeLang.trans("成功上传文件：") + "INIT-" + file_path_cloud.Split('\\').Last());
                            }
                            else
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), i, file_path_cloud, "上传文件失败", auto_retry: true);

                                MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Error,
                                    PepeLang.trans("上传文件失败：") + "INIT-" + file_path_cloud.Split('\\').Last());
                            }

                            // 上传失败时提前返回，不再提交AI任务
                            if (!ok)
                            {
                                // A failed upload ends the whole run, and no task is submitted.
                                // Files uploaded earlier in the loop are not removed here, and the
                                // diagnostics carry apiMsg from the upload call.
                                var bmpName = file_path_cloud.Split('\\').Last();
                                
                                detailLog.AppendLine($"[错误] 第{i+1}张图片上传失败: {bmpName}, 错误信息: {apiMsg}");
                                
                                // 详细错误诊断
                                var error = new ApiErrorDiagnostics
                                {
                                    ErrorType = ApiErrorType.QiniuUploadFailed,
                                    ErrorMessage = $"七牛云上传文件失败：{bmpName}，错误信息：" + apiMsg,
                                    Severity = ApiErrorType.QiniuUploadFailed.GetSeverity()
                                };
                                error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", bmpName);
                                
                                LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error, 
                                    PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("上传失败"), logToWebView: true);
                                return false;
                            }

                            // Only names of uploaded files reach this list, because a failed
                            // upload has already returned above.
                            clothUrlList_All.Add(fname);

                            //读取初始图尺寸
                            Size origSize = new Size();
                            // Image.FromFile keeps the file open until the image is disposed. The
                            // size is therefore read and the image released inside the shared file
                            // lock, and only the size is kept.
                            lock (GlobalInfo.FileOperateCommonLock)
                            {
                                Image origImg = Image.FromFile(file_path_init);
                                origSize = origImg.Size;
                                origImg.Dispose();
                            }

                            // 记录上传成功的图片地址与尺寸
                            if (ok)
                            {
                                // ok is true at this point because a failed upload returned
                                // earlier, so the three lists stay aligned: index k of url, width
                                // and height all describe shot k+1.
                                imgUrlList.Add(url);
                                imgWidthList.Add(origSize.Width);
                                imgHeightList.Add(origSize.Height);
                                
                                detailLog.AppendLine($"[步骤7.{i+1}.3] 记录图片信息: Size={origSize.Width}x{origSize.Height}, URL={url}");
                            }
                        }

                        detailLog.AppendLine($"[步骤8] 上传完成统计: 预期{pho_count_sum}张，实际成功{imgUrlList.Count}张");

                        // 确保上传数量一致
                        if (imgUrlList.Count != pho_count_sum)
                        {
                            // The diagnostics include both counts and the list of URLs that did
                            // upload, so a partial upload can be traced.
                            var countMismatchReason = $"预期{pho_count_sum}张，成功{imgUrlList.Count}张";
                            detailLog.AppendLine($"[错误] 上传数量不匹配: {countMismatchReason}");
                            detailLog.AppendLine($"[错误] 成功的URL列表: {string.Join(", ", imgUrlList)}");

                            // 详细错误诊断
                            var error = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.ImageCountMismatch,
                                ErrorMessage = $"上传图片数量不匹配：预期上传{pho_count_sum}张，实际成功{imgUrlList.Count}张",
                                Severity = ApiErrorType.ImageCountMismatch.GetSeverity()
                            };
                            error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", countMismatchReason);

                            LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error,
                                PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("上传失败"), logToWebView: true);
                            return false;
                        }

                        //清空AI合成使用的任务uid
                        do_ext_empty_aigc_taskuid(null, null);

                        //生成新的AI任务uid
                        glbinfo.curr_aigc_taskuid = Guid.NewGuid().ToString();
                        // A fresh Guid becomes the task uid after the earlier AI task uid is
                        // cleared. From here on _strTaskID is non-empty, so later failures are
                        // judged through ok rather than as a missing TaskUID.
                        _strTaskID = glbinfo.curr_aigc_taskuid;
                        
                        detailLog.AppendLine($"[步骤9] 准备提交AI任务，TaskUID: {_strTaskID}");

                        // 提交生图任务
                        var dog = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                        var groupid = glbinfo.curr_group_uid;
                        // curr_gctasks_to_api is shared state of ServerVersionHelper. It is
                        // replaced with a single GcTask holding the style, the merge name and
                        // parallel arrays of image URLs, widths and heights. The same list is then
                        // passed to the cloth helpers, the card prompt step, StyleTask and, on the
                        // first route, GetAIImgTask.
                        curr_gctasks_to_api = new List<GcTask>
                        {
                            new GcTask { aiStyle = StaticTool.ValStr(aiStyle), imgInitName = dog, imgUrl = imgUrlList.ToArray(), imgWidth = imgWidthList.ToArray(), imgHeight = imgHeightList.ToArray() }
                        };

                        //是否调用选款合成，如果开启了选款，则增加
                        if (PhotoApp.ModelsServer.ChooseClothHelperV2.enable_clothv2()) PhotoApp.ModelsServer.ChooseClothHelperV2.CheckGcTask_Cloth_Ai_1(glbinfo, imgUrlList, curr_gctasks_to_api);
                        else PhotoApp.ModelsServer.ChooseClothHelper.CheckGcTask_Cloth_Ai_1(glbinfo, imgUrlList, curr_gctasks_to_api);

                        // The card auth prompt step runs after the cloth helper and before
                        // StyleTask, receiving the task list tagged "普通首次AI".
                        AuthWebViewHelper.ApplyCardAuthUuidExtPrompt(glbinfo, curr_gctasks_to_api, "普通首次AI");

                        detailLog.AppendLine($"[步骤9.1] 任务参数: aiStyle={aiStyle}, mergename={dog}, 图片数={imgUrlList.Count}");
                        detailLog.AppendLine($"[步骤9.2] 任务配置: mergeStyleId={style.mergeStyleId}, ImgStyleId={style.ImgStyleId}");
                        
                        // The chosen style's ids are stored on glbinfo because the background
                        // notification below reads glbinfo.mergeStyleId and glbinfo.ImgStyleId,
                        // not the local style. SecondAISucces and SecondAIIsFirstResult are reset
                        // for this run.
                        glbinfo.mergeStyleId = style.mergeStyleId;
                        glbinfo.ImgStyleId = style.ImgStyleId;
                        
                        // Convert.ToInt32 needs aistyle_id to be a numeric string; anything else
                        // throws into the inner catch.
                        glbinfo.SecondAIStyleID = Convert.ToInt32(style.aistyle_id);//会话状态
                        glbinfo.SecondAISucces = false;
                        glbinfo.SecondAIIsFirstResult = false;

                        var startTimeAI = DateTime.Now;
                        
                        // 将所有图片参数上传到后台 - start
                        if (style.mergeStyleId == 1)
                        {
                            // Route 1, for mergeStyleId 1. StyleTask is called with its index and
                            // cache outputs discarded, and Step_Watch records the clienttasklist
                            // result. After the result is logged, a Task.Run starts GetAIImgTask
                            // with the first GcTask and glbinfo, whatever ok is, without awaiting
                            // it.
                            detailLog.AppendLine($"[步骤9.3] 调用API: 流程类型=clienttasklist, PayTicket={glbinfo.curr_paydone_ticketcode}");
                            
                            ok = PlatHelper.StyleTask(dog, groupid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out apiMsg, out _, out _ );
                            
                            if (ok)
                            {
                                var suc_ret = PhotoApp.ModelsServer.Step_Watch.Success_AI_2_StyleTask_Cienttasklist(dog, "请求合成成功");
                                if(suc_ret == 2)
                                {
                                    // 任务当前被放弃，则后续逻辑立刻终止
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                            }
                            else
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_AI_2_StyleTask_Cienttasklist(dog, "请求合成失败");
                            }
                            
                            var evs = (DateTime.Now - startTimeAI).TotalMilliseconds;
                            detailLog.AppendLine($"[步骤9.4] API调用完成: 结果={(ok ? "成功" : "失败")}, 耗时={evs}ms, 消息={apiMsg}");

                            // 请求AI图片任务
                            _ = System.Threading.Tasks.Task.Run(() => GetAIImgTask(curr_gctasks_to_api.FirstOrDefault(), glbinfo));
                        }
                        else if (style.mergeStyleId != 1 && style.ImgStyleId > 0)
                        {
                            glbinfo.SecondAIGroupID= glbinfo.curr_group_uid;//用于验证返回后台后，本地组id是不是同个不然丢弃
                            // arrtmp is the first queued entry of gc_task_ele_queue_dict split on
                            // '_'. It is null when the queue has no entry, which selects the
                            // simulated result below.
                            var arrtmp = glbinfo.gc_task_ele_queue_dict.FirstOrDefault()?.Split('_');
                            detailLog.AppendLine($"[步骤9.3] 调用API: 流程类型=结果图AI, arrtmp=" + (arrtmp == null ? "null" : string.Join(",", arrtmp)));
                            
                            if (arrtmp == null)
                            {
                                // ================ 兼容逻辑：结果图AI未配置模板特定风格时，直接使用原图继续流程 ================
                                // 直接返回原图作为合成结果，保持与正常流程相同的返回结构
                                
                                detailLog.AppendLine("[步骤9.4] 使用原图，直接返回成功");
                                // With nothing queued, no request is sent. A GcResult marked
                                // IsSimulate carries the first uploaded URL both as its single
                                // image with Audit 1 and as ImgUrl. It is published asynchronously
                                // as an "aigc-server-success" event together with true and
                                // glbinfo. The method then returns true at once, so the background
                                // notification and MP4 bookkeeping are skipped in this case.
                                var tmpresult = new GcResult()
                                {
                                    Images = new List<GcResultItem>() {
                                        new GcResultItem(){ ImageUrl = imgUrlList.ToArray().FirstOrDefault(), Audit = 1 }
                                    },
                                    ImgUrl = imgUrlList.ToArray().FirstOrDefault(),
                                    IsSimulate = true
                                };
                                MsgManager.PublishMsgAsyn(Enums.PubMsgType.DoEventCommon, new do_event_info
                                {
                                    do_event = eventtype.event_ext,
                                    event_ext_name = "aigc-server-success",
                                    subscriber_data = new object[] { tmpresult,true, glbinfo}
                                });
                                Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "AI合成任务成功完成（使用原图）");
                                return true;
                                // ================ 兼容逻辑结束 ================
                            }

                            // With a queued entry, the task goes through the same StyleTask call,
                            // and Step_Watch records it as a merge-image AI request.
                            ok = PlatHelper.StyleTask(dog, groupid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out apiMsg, out _, out _ );
                            
                            if (ok)
                            {
                                var suc_ret = PhotoApp.ModelsServer.Step_Watch.Success_AI_2_StyleTask_MergeImgAI(dog, "请求合成成功");
                                if(suc_ret == 2)
                                {
                                    // 任务当前被放弃，则后续逻辑立刻终止
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                            }
                            else
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_AI_2_StyleTask_MergeImgAI(dog, "请求合成失败");
                            }
                            
                            var evs = (DateTime.Now - startTimeAI).TotalMilliseconds;
                            detailLog.AppendLine($"[步骤9.4] API调用完成: 结果={(ok ? "成功" : "失败")}, 耗时={evs}ms, 消息={apiMsg}");
                            
                            glbinfo.SecondAIIsFirstResult = true;//标记为结果图AI流程
                        }
                        else
                        {
                            // Route 3 covers every other style. It is the only route that keeps
                            // StyleTask's index and cache-image outputs and passes them to
                            // Step_Watch on both success and failure, and it starts no
                            // GetAIImgTask call.
                            detailLog.AppendLine($"[步骤9.3] 调用API: 流程类型=正常流程, PayTicket={glbinfo.curr_paydone_ticketcode}");
                            
                            //styleid，任务id，支付票据，任务列表
                            ok = PlatHelper.StyleTask(dog, groupid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out apiMsg, out string _strIndexes, out string _strCacheImg );
                            
                            if (ok)
                            {
                                var suc_ret = PhotoApp.ModelsServer.Step_Watch.Success_AI_1_StyleTask(dog, _strIndexes, _strCacheImg, "请求合成成功");
                                if(suc_ret == 2)
                                {
                                    // 任务当前被放弃，则后续逻辑立刻终止
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                            }
                            else
                            {
                                PhotoApp.ModelsServer.Step_Watch.Failed_AI_1_StyleTask(dog, _strIndexes, _strCacheImg, "请求合成失败");
                            }
                            
                            var evs = (DateTime.Now - startTimeAI).TotalMilliseconds;
                            detailLog.AppendLine($"[步骤9.4] API调用完成: 结果={(ok ? "成功" : "失败")}, 耗时={evs}ms, 消息={apiMsg}");
                        }
                        // 将所有图片参数上传到后台 - end

                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_OK, PepeLang.trans("请求合成成功"));

                        //通知后台合成任务
                        var tmpcfgm = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                        // Background mode only. Clienttasklist tasks (mergeStyleId 1 with
                        // IsClienttask) and result-image tasks publish nothing here. Any other
                        // case, including mergeStyleId 1 without IsClienttask, publishes
                        // "aigc-task-stared-success" without waiting, but only when the style has
                        // entries in aicode_dynamicImg_dict_ai.
                        if (tmpcfgm.EnableModeBackground)
                        {
                            if(glbinfo.mergeStyleId==1 && glbinfo.IsClienttask)
                            {
                                //这个if里的为clienttasklist的任务，服务端会主动通知后台
                            }
                            else if (glbinfo.mergeStyleId != 1 && glbinfo.ImgStyleId > 0)
                            {
                                //结果图AI任务，无需在此通知
                            }
                            else if ((style != null)&&(aicode_dynamicImg_dict_ai != null)&&(aicode_dynamicImg_dict_ai.ContainsKey(style.aistyle_id))&&(aicode_dynamicImg_dict_ai[style.aistyle_id].Any()))
                            {
                                // 存在AI动态图时，通知任务已提交
                                MsgManager.PublishMsgToSubscriber_NoWait("aigc-task-stared-success");
                            }
                        }

                        // 记录视频上传任务
                        List<string> mp4_files_list = new List<string>();
                        // Each uploaded object name becomes an MP4 name by replacing everything
                        // from its last dot, so "INIT-{mergename}-1.jpg" becomes
                        // "INIT-{mergename}-1.mp4". The names come from paths ending in .jpg or
                        // .mp4, so a dot is always present.
                        foreach (var file_path_cloud in clothUrlList_All)
                        {
                            int loc= file_path_cloud.LastIndexOf('.');
                            string tmpfile= file_path_cloud.Substring(0, loc);
                            tmpfile += ".mp4";
                            mp4_files_list.Add(tmpfile);
                        }
                        // One Mp4UploadTaskInfo per submitted run is appended to
                        // glbinfo.Mp4UploadTaskList, which is created on first use. Entries from
                        // earlier runs are kept, so the logged count covers the whole list while
                        // the file names listed are only this run's.
                        Mp4UploadTaskInfo upsth = new Mp4UploadTaskInfo() { epho_num = "", mergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo),pho_count_sum = pho_count_sum, task_files= mp4_files_list };
                        if(glbinfo.Mp4UploadTaskList == null)glbinfo.Mp4UploadTaskList=new List<Mp4UploadTaskInfo>();
                        glbinfo.Mp4UploadTaskList.Add(upsth);

                        if (glbinfo.Mp4UploadTaskList.Any<Mp4UploadTaskInfo>())
                        {
                            Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "当前任务的视频合成任务数：" + glbinfo.Mp4UploadTaskList.Count.ToString() + "个，包含：" + string.Join(",", mp4_files_list.ToArray()));
                        }
                    }
                    else ok = true;
                }
                catch (Exception ex)
                {
                    apiMsg = ex.Message;
                    Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", "启动ai合成发生了异常：" + ex.Message + "," + ex.StackTrace);
                }

                // Final decision after the inner try, in order. ok false reports
                // AiTaskSubmitFailed unless the group changed; needAiGc false returns true; an
                // empty _strTaskID reports a missing task uid; otherwise success is logged. A
                // failed StyleTask, or an exception before the first upload finished, lands in the
                // first case with apiMsg as the detail.
                if (!ok)
                {
                    //检查当前任务是否依旧有效（是否放弃任务）
                    if (curr_group_uid_when_comein != glbinfo.curr_group_uid)
                    {
                        Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}",
                            "在执行合成任务过程中，检测到 任务ID 从 " + curr_group_uid_when_comein + " 变成了 " + glbinfo.curr_group_uid + "，用户可能放弃了本次合成，因此中断本次任务处理");
                        return false;
                    }
                    
                    // 记录AI任务执行失败的详细日志
                    detailLog.AppendLine($"[错误] AI任务提交失败: ok=false, 错误消息={apiMsg}");
                    
                    // 详细错误诊断
                    var error = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiTaskSubmitFailed,
                        ErrorMessage = $"AI合成任务提交失败：" + apiMsg,
                        Severity = ApiErrorType.AiTaskSubmitFailed.GetSeverity()
                    };
                    error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", apiMsg);

                    LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error, 
                        PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("合成失败"), logToWebView: true);
                    return false;
                }
                else if (!needAiGc)
                {
                    // 未提交AI任务，但允许继续
                    Loger.info_detail_group_api(
                        $"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}",
                        $"未提交AI任务: aiStyle={aiStyle}，当前风格未配置可执行的首段AI或结果图二次AI");
                    return true;
                }
                else if (string.IsNullOrWhiteSpace(_strTaskID))
                {
                    // Reached when ok is true and AI was needed, yet no task uid exists. An
                    // example is an exception thrown after a successful upload but before the Guid
                    // is assigned, such as Image.FromFile failing on the init JPEG, since ok still
                    // holds the upload result.
                    detailLog.AppendLine("[错误] AI任务被判定为需要提交，但未生成有效TaskUID");
                    
                    var error = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.AiTaskSubmitFailed,
                        ErrorMessage = $"AI合成任务提交失败：未生成有效TaskUID，aiStyle={aiStyle}",
                        Severity = ApiErrorType.AiTaskSubmitFailed.GetSeverity()
                    };
                    error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", "任务编号为空");

                    LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error,
                        PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("合成失败"), logToWebView: true);
                    return false;
                }
                else
                {                    
                    // A successful submission is logged here with its task uid and style, and the
                    // method then falls through to the final return true.
                    Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}", 
                        "AI合成任务提交成功: TaskUID=" + _strTaskID + ", aiStyle=" + aiStyle);
                }
            }
            catch (Exception ex)
            {
                // The outer handler writes the exception's type, full text, stack and inner
                // exception into detailLog. It also logs the exception through Loger.error before
                // the group check, so it is recorded even when the run turns out to be abandoned.
                detailLog.AppendLine($"[异常] 发生未捕获异常: {ex.GetType().Name}");
                detailLog.AppendLine($"[异常] 消息: {ex}");
                detailLog.AppendLine($"[异常] 堆栈: {ex.StackTrace}");
                
                if (ex.InnerException != null)
                {
                    detailLog.AppendLine($"[异常] 内部异常: {ex.InnerException}");
                }

                Loger.error(ex);

                // An abandoned group still returns false without error diagnostics, matching the
                // checks inside the inner block.
                if (curr_group_uid_when_comein != glbinfo.curr_group_uid)
                {
                    Loger.info_detail_group_api($"API-{curr_group_code_when_comein}-{curr_group_uid_when_comein}",
                        "在执行合成任务过程中，检测到 任务ID 从 " + curr_group_uid_when_comein + " 变成了 " + glbinfo.curr_group_uid + "，用户可能放弃了本次合成，因此中断本务处理");
                    return false;
                }

                // 详细异常诊断
                var error = new ApiErrorDiagnostics
                {
                    ErrorType = ApiErrorType.UnknownError,
                    ErrorMessage = "AI合成过程发生未知异常：" + ex.Message,
                    Severity = ApiErrorType.UnknownError.GetSeverity(),
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message,
                    StackTrace = ex.StackTrace
                };
                
                // The UnknownError diagnostics carry the exception type, message and stack; the
                // inner exception message is added only when there is one.
                if (ex.InnerException != null)
                {
                    error.InnerExceptionMessage = ex.InnerException.Message;
                }
                
                error.UserFriendlyMessage = error.ErrorType.GetUserFriendlyMessage("", ex.Message);

                // The trace, the diagnostics and the translated texts go to LogErrorWithDetails
                // with logToWebView true, like every other reported failure in this method.
                LogErrorWithDetails(detailLog, curr_group_code_when_comein, curr_group_uid_when_comein, error, 
                    PepeLang.trans(error.UserFriendlyMessage), PepeLang.trans("系统异常"), logToWebView: true);
                
                return false;
            }

            // Reached only after the success log in the final else above; every other path has
            // already returned.
            return true;
        }
    }
}
