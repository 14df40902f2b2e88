/*
 * Turns one prepared photo job into finished image files by launching phomaker.exe and then
 * post-processing what it writes. EVENT_make_pho_result_actualdo_core handles two kinds of call: a
 * merge call (apiname "is-merge-result") that builds the final result and print images, and a
 * layout call that builds one numbered image and then deletes its print file. After each phomaker
 * run the outcome goes to Step_Watch, and a return of 2 from a Success_ call stops the work as a
 * cancelled task. For merge calls the two outputs are checked by TryValidateGeneratedImage and
 * recoloured through AdjustColor. When NeedForegroundImage asks for it, a transparent foreground
 * PNG is also rendered, and then QR codes are added, a blurred thumbnail is saved and the job is
 * handed to BackgroundTaskManager_Ai_2. The whole body sits inside one try, so failures come back
 * as false rather than as exceptions.
 */
using Lib.Model;
using Lib.Trans;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Shapes;
using System.Windows.Threading;
using Forms = System.Windows.Forms;
using Timer = System.Timers.Timer;

namespace PhotoApp
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// paramList must hold key 0 (a scale read at the QR step), key 1 (the PhotoMakerInfo to
        /// render), key 2 (a non-blank string passed to phomaker.exe as its second argument) and
        /// key 3 (a non-blank event string passed as its third). Key 4, print history, is optional.
        /// Setting disable_mask_png_gen skips the whole foreground-image stage. Returns true only
        /// when every step ran and no cancellation was reported.
        /// </summary>
        private bool EVENT_make_pho_result_actualdo_core(do_event_info ev_info, GlobalInfoInst glbinfo, Dictionary<int, object> paramList, bool disable_mask_png_gen = false)
        {
            bool ret;
            try
            {
                bool isMerge = ev_info.do_event_param.apiname == "is-merge-result";
                // Strips the "order:" prefix, parses the rest and subtracts 10. For example
                // "order:12" gives 2, which labels and Step_Watch messages show as image 3 via
                // order + 1. A null order is sent to Step_Watch as index 0.
                int? order = ev_info.do_event_param?.val_text.ValStr().Replace("order:", "").ValInt() - 10;
                // A missing key, a key 1 value that is not a PhotoMakerInfo, or a blank string at
                // key 2 or 3 aborts before anything is rendered, so later steps can rely on all
                // four values.
                if (paramList == null || !paramList.TryGetValue(0, out object itemobj)
                     || !paramList.TryGetValue(1, out object item)
                     || !(item is PhotoMakerInfo item_make_info)
                     || !paramList.TryGetValue(2, out object js) || string.IsNullOrWhiteSpace(js as string)
                     || !paramList.TryGetValue(3, out object eventstr) || string.IsNullOrWhiteSpace(eventstr as string)
                    )
                {
                    Loger.error("EVENT_make_pho_result_actualdo: 合成准备参数不完整，已中止后续制图，避免使用残缺参数继续执行。");
                    return false;
                }
                // When key 4 is absent or holds another type, print_hist stays null and is still
                // passed to PrintPool.SavePrintInfoToHist later.
                paramList.TryGetValue(4, out object print_hist_p);
                var print_hist = print_hist_p as PrintQueueItemInfoHist;//实际打印历史记录
                // Set only on merge calls, and then it is the same object as item_make_info; the
                // QR step reads it through this name.
                PhotoMakerInfo merge_item_2 = null;
                if (isMerge)
                {
                    merge_item_2 = item_make_info;
                }



                // The formatted merge name identifies the task in every Step_Watch report and log
                // line, and names the files saved for merge calls below.
                string filename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                ErrorHelper.CheckWhiteAIMap_BeforeMakePhoResult(filename, item_make_info.view, glbinfo);
                string output = "";//返回的结果

                string exe_file = AppDomain.CurrentDomain.BaseDirectory + "phomaker.exe";
                // The key 2 string fills the same argument slot that the foreground run later
                // fills with the path of a serialized PhotoMakerInfo file.
                string err = js as string;

                string evs = eventstr as string;
                // The fourth argument is only a readable label: a numbered layout label built from
                // order + 1 for layout calls, or a fixed final-print label for merge calls.
                bool is_ok = TryRunPhotoMaker(exe_file, err, evs, !isMerge ? "排版图" + (order + 1) : "最终打印图", out output);
                // Failures go to different Step_Watch entries depending on call kind: merge
                // failures as a print failure, layout failures against their order index.
                if (!is_ok)
                {
                    if (isMerge)
                        Step_Watch.Failed_Phomaker_Print(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成打印图失败：进程返回了失败：" + output);
                    else
                        Step_Watch.Failed_Phomaker_Final_Merge_1To4_File(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), !order.HasValue ? 0 : order.Value, "合成图{0}失败：进程返回了失败".FormatTo(order + 1));

                    Loger.error("※※※" + ev_info.id + "事件中，模板合成失败，跳过。");
                    return false;
                }

                // Step_Watch's Success_ calls return a status, and 2 is handled as the task having
                // been cancelled, so the method logs it and returns false without producing
                // anything further. The same check follows every later Success_ call.
                if (isMerge)
                {
                    if (Step_Watch.Success_Phomaker_Print(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成打印图成功") == 2)
                    {
                        Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                        return false;
                    }
                }
                else
                {
                    if (Step_Watch.Success_Phomaker_Final_Merge_1To4_File(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), !order.HasValue ? 0 : order.Value, item_make_info.small_path, "合成图{0}成功".FormatTo(order + 1)) == 2)
                    {
                        Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                        return false;
                    }
                }

                // is_ok is already true here, so this block runs for every merge call. A reported
                // success is not accepted on its own: small_path and print_path must both exist,
                // be non-empty and decode to a positive-size image.
                if (is_ok & isMerge)
                {
                    bool merge = TryValidateGeneratedImage(item_make_info.small_path, out string mergeMessage);
                    bool mergePrint = TryValidateGeneratedImage(item_make_info.print_path, out string mergePrintMessage);
                    if (!merge || !mergePrint)
                    {
                        string message = "合成进程返回成功但最终输出文件无效："
                            + "merge=" + item_make_info.small_path + "（" + mergeMessage + "），"
                            + "merge-print=" + item_make_info.print_path + "（" + mergePrintMessage + "）";
                        Step_Watch.Failed_Phomaker_Print(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), message);
                        Loger.error(message);
                        return false;
                    }

                    Loger.info("最终合成输出校验成功：业务taskId=" + glbinfo.curr_group_uid.ValStr()
                        + "，merge=" + item_make_info.small_path
                        + "，merge-print=" + item_make_info.print_path);
                }

                // Both of these saves use the merge name and the template view, and they run only
                // after the merge outputs passed validation.
                if (isMerge)
                {
                    VideoUploadHelper_Gif2Video.SavePrtData(filename, item_make_info.view);
                }
                if (isMerge)
                {
                    SignHelper.save_sign_img(filename, item_make_info.view);//签名图片保存
                }





                //print都是1次性的
                if (!isMerge)
                {
                    // Layout calls keep only small_path, so their print output is removed at once.
                    // A deletion error is logged without failing the call.
                    if (File.Exists(item_make_info.print_path))
                    {
                        try
                        {
                            StaticTool.Try_Delete(item_make_info.print_path, 3, 500);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                }

                // While manual mode is active, prepared files from ManualTaskManager overwrite
                // what phomaker.exe just wrote. This happens after validation, so recolouring, QR
                // and the thumbnail then work on those copies.
                if (ManualTaskManager.manual_mode_going)
                {
                    if (isMerge)
                    {
                        File.Copy(ManualTaskManager.manual_file_merge, item_make_info.small_path, true);
                        File.Copy(ManualTaskManager.manual_file_merge_print, item_make_info.print_path, true);
                    }
                    else
                    {
                        File.Copy(ManualTaskManager.manual_file_merge_ai, item_make_info.small_path, true);
                    }
                }




                // Recolouring runs only for merge calls whose two output paths are set and exist.
                // AdjustColor catches its own errors, so it never fails this call.
                if (isMerge && !string.IsNullOrWhiteSpace(item_make_info.print_path) && !string.IsNullOrWhiteSpace(item_make_info.small_path) && File.Exists(item_make_info.print_path) && File.Exists(item_make_info.small_path))
                    AdjustColor(item_make_info, glbinfo);

                // Any exception in this stage is caught below, reported to Step_Watch as a
                // foreground failure, and ends the call with false.
                if (!disable_mask_png_gen)
                {
                    try
                    {
                        //打印过程显示抠图，视频转gif中去掉！单独生产png的文件

                        if (isMerge && NeedForegroundImage(glbinfo, item_make_info))
                        {
                            //生成前景图，只有打印图+前景图，通过这2个图来做抠图效果！
                            PhotoMakerInfo item_make_info_fore = item_make_info.DeepCopy();

                            //生成抠图前景图
                            item_make_info_fore.print_path += "." + Guid.NewGuid().ToString() + ".jpg";
                            // The foreground output swaps the extension of small_path, so
                            // "C:\out\a.jpg" becomes "C:\out\a-fore.png". A path with no dot makes
                            // dot_idx -1 and Substring throws, which the catch below turns into a
                            // failed call. The GUID suffix added to print_path sends this run's
                            // print output to a throwaway file that is deleted after the run.
                            int dot_idx = item_make_info_fore.small_path.LastIndexOf(".");
                            item_make_info_fore.small_path = item_make_info_fore.small_path.Substring(0, dot_idx) + "-fore.png";

                            // All visibility edits below are made on item_make_info_fore's view,
                            // and that edited view is what gets serialized for the foreground run.
                            List<uiitem_base> uilist = StaticTool.SearchObjectsWithAttribute<uiitem_base>(item_make_info_fore.view);
                            // Only the first element tagged "force-add-white-bg" is hidden, if one
                            // exists.
                            uiitem_base ele_force_white = uilist.FirstOrDefault(a => a.ext_1 == "force-add-white-bg");
                            if (ele_force_white != null) ele_force_white.visible = false;

                            // Only layers that are visible and whose uicode starts with
                            // "content-tmplt-32-ai-1-" are processed; inside each, every dynamic
                            // Media element is hidden.
                            List<uiitem_base> ele_layers_list = uilist.Where(a => a.uicode.ValStr().StartsWith("content-tmplt-32-ai-1-")).ToList();
                            foreach (uiitem_base ele_layer in ele_layers_list)
                            {
                                if (!ele_layer.visible) continue;
                                //子层里的所有视频层，还要从子层中排除掉。

                                List<uiitem_base> childlist_this_layer = StaticTool.SearchObjectsWithAttribute<uiitem_base>(ele_layer);
                                List<uiitem_base> childvideo_list = childlist_this_layer.Where(a => a.layer_type == layertype.Media && a.is_dynamic).ToList();
                                foreach (uiitem_base childvideo in childvideo_list)
                                {
                                    childvideo.visible = false;
                                    //从下往上层，如果层里有childsvideo的话

                                    uiitem_base tmp = childvideo;
                                    // Walks from the hidden video up through its ancestors inside
                                    // this layer. At each ancestor below the layer, the entries
                                    // that come before the current node in ele_childs are hidden.
                                    // With parent.ele_childs = [A, B, V, C] and tmp = V,
                                    // index_parent is 2, so A and B are hidden and C stays. The
                                    // loop stops on reaching ele_layer or when no element in
                                    // childlist_this_layer contains tmp.
                                    while (true)//遍历父层，直到父层是content-tmplt-32-ai-1-1-
                                    {
                                        uiitem_base parent = childlist_this_layer.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Contains(tmp));
                                        if (parent != null)
                                        {
                                            if (parent == ele_layer)
                                            {
                                                //已经是顶级了，就完成
                                                break;
                                            }
                                            else
                                            {
                                                int index_parent = parent.ele_childs.IndexOf(tmp);
                                                foreach (uiitem_base left_layer in parent.ele_childs.Take(index_parent))
                                                    left_layer.visible = false;
                                                tmp = parent;
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                }

                            }

                            // The edited copy is written to a GUID-named file under
                            // cache\makedata. That file path and the event "png" are passed to
                            // phomaker.exe in the slots the main run filled with keys 2 and 3.
                            string item_make_info_fore_str = Newtonsoft.Json.JsonConvert.SerializeObject(item_make_info_fore);
                            string fore_param_file = AppDomain.CurrentDomain.BaseDirectory + @"cache\makedata\" + Guid.NewGuid().ToString();
                            FileNameHelper.CheckDir(fore_param_file);
                            File.WriteAllText(fore_param_file, item_make_info_fore_str);
                            string exe_file2 = AppDomain.CurrentDomain.BaseDirectory + "phomaker.exe";

                            string evs_fore = "png";
                            bool fore_ok = TryRunPhotoMaker(exe_file2, fore_param_file, evs_fore, "视频/AR前景图", out output);
                            if (!fore_ok)
                            {
                                Step_Watch.Failed_Phomaker_PrintFore(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成打印图的前景图失败：进程返回了失败:" + output);
                                Loger.error("※※※" + ev_info.id + "事件中，模板合成失败(覆盖层)，跳过。");
                                return false;
                            }


                            // Only the -fore.png small_path is kept; the throwaway print output is
                            // deleted, and errors are logged without failing the call.
                            if (File.Exists(item_make_info_fore.print_path))
                            {
                                try
                                {
                                    StaticTool.Try_Delete(item_make_info_fore.print_path, 3, 500);
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            }
                            // In manual mode a prepared foreground file overwrites the rendered
                            // one.
                            if (ManualTaskManager.manual_mode_going)
                            {
                                File.Copy(ManualTaskManager.manual_file_merge_fore, item_make_info_fore.small_path, true);
                            }

                            //视频模板的，生成一份视频抠图透明png
                            if (Step_Watch.Success_Phomaker_PrintFore(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成打印图成功：" + item_make_info_fore.small_path) == 2)
                            {
                                Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                return false;
                            }


                        }
                        else
                        {
                            // Merge calls that need no foreground still report the foreground step
                            // to Step_Watch as successful, and a cancellation there is still
                            // honoured. Layout calls report nothing at this point.
                            if (isMerge)
                            {
                                Loger.info("当前为普通静态照片任务，跳过仅供视频/AR使用的前景图合成。");
                                if (Step_Watch.Success_Phomaker_PrintFore(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "普通静态照片无需生成视频前景图") == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Step_Watch.Failed_Phomaker_PrintFore(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成打印图的前景图异常：" + ex.Message);
                        Loger.error("生成视频覆盖图失败：" + ex);
                        return false;
                    }
                }



                //如果是视频集和合成任务，需要有等待任务，需要将合成好的照片一直保留到后续的视频图+png合成之后
                if (isMerge)
                {
                    
                    // Check may replace glbinfo through its out parameter, so every later use (QR
                    // save path, thumbnail name, history save) sees the returned instance. A false
                    // from Check ends the call.
                    bool ok=BackgroundTaskManager_Ai_2.Check(ev_info, glbinfo, item_make_info, out glbinfo);
                    if (!ok)
                    {
                        return false;
                    }


                    // Key 0 is read as the scale. The result image is checked with 1 / scale and
                    // the print image with 1.0.
                    double scale = StaticTool.ValDb(itemobj);
                    var uilist_final = StaticTool.SearchObjectsWithAttribute<uiitem_base>(merge_item_2.view);
                    // QR work runs only when the final view has at least one element whose
                    // bg_img_file_type is file_qr. Both checks share the same qrsave path, and any
                    // exception from them fails the call.
                    var has_qr_element = uilist_final.Where(a => a.bg_img_file_type == bg_img_file_type.file_qr).Any();
                    if (has_qr_element)
                    {
                        try
                        {
                            var qrsave = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\{mergename}-QR.PNG", "", glbinfo));
                            Loger.info($"开始检测结果图二维码：{merge_item_2.small_path}");
                            var result_ok = do_check_qr_to_img(merge_item_2, merge_item_2.small_path, qrsave, 1 / scale, 5000);
                            Loger.info($"完成检测结果图二维码：{(result_ok ? "成功" : "未写入")}：{merge_item_2.small_path}");
                            Loger.info($"开始检测打印图二维码：{merge_item_2.print_path}");
                            var print_ok = do_check_qr_to_img(merge_item_2, merge_item_2.print_path, qrsave, 1.0, 3000);
                            Loger.info($"完成检测打印图二维码：{(print_ok ? "成功" : "未写入正式文件，打印前会尝试补回")}：{merge_item_2.print_path}");
                            // Neither check's result stops the call; a false is only logged, and
                            // the step is still reported to Step_Watch as successful.
                            if (Step_Watch.Success_Phomaker_PrintQr(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "打印图附加二维码成功") == 2)
                            {
                                Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                return false;
                            }
                        }
                        catch (Exception exception)
                        {
                            Step_Watch.Failed_Phomaker_PrintQr(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "打印图附加二维码异常：" + exception.Message);
                            Loger.error(exception);
                            return false;
                        }
                    }


                    //保存模糊缩略图
                    var file_src = item_make_info.small_path;
                    // The thumbnail is built from small_path as it stands after any manual copy,
                    // recolouring and QR step.
                    byte[] file_bytes = File.ReadAllBytes(file_src);
                    // Path.Combine with a single element returns that string unchanged, so the
                    // target is the base directory plus the formatted relative path
                    // result_100_{mergename}.jpg.
                    var file_target1 = System.IO.Path.Combine(new string[] { AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\thumb-blur\result_100_{mergename}.jpg", "", glbinfo) });
                    FileNameHelper.CheckDir(file_target1);
                    ImgHelper.GaussianBlur(file_bytes, file_target1, 300, 150);
                    Loger.info("成功存储了模糊缩略图 :" + file_target1);


                    //执行工作，将一些经过逻辑运算的文件，
                    PrintPool.SavePrintInfoToHist(print_hist, glbinfo.curr_photype);
                    // AfterPhotoDone runs last, after the history save, once every output for this
                    // merge is in place.
                    BackgroundTaskManager_Ai_2.AfterPhotoDone(ev_info, glbinfo, item_make_info);

                }

                // Layout calls reach this point after deleting their print output and any
                // manual-mode copy, because every later stage is merge-only.
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_OK, PepeLang.trans("照片合成成功!"));
                Loger.info(ev_info.id + "事件中，模板合成成功。");

                ret = true;
            }
            catch (Exception e1)
            {
                // Any exception not handled by an inner catch, such as a failed File.Copy or
                // ReadAllBytes, is published as an error message and turned into a false result.
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("照片合成异常!") + e1.Message);
                Loger.error("照片合成异常!" + e1);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Decides whether the merged result also needs the transparent foreground PNG. It returns
        /// true as soon as any check finds a sign of video, AR or recording, and also when inputs
        /// are missing or a check throws. So false means every check came back negative.
        /// </summary>
        private static bool NeedForegroundImage(GlobalInfoInst glbinfo, PhotoMakerInfo itemMakeInfo)
        {
            try
            {
                // Missing context is treated as needed, so an incomplete job still gets the
                // foreground image.
                if (glbinfo == null || itemMakeInfo?.view == null)
                {
                    return true;
                }

                // The current style name drives the DataCache and cloud-template lookups below,
                // and an empty name returns true before any of them.
                string curr_style = glbinfo.key_val_dict.Get("curr-ai-style-param-name").ValStr();
                if (string.IsNullOrWhiteSpace(curr_style))
                {
                    return true;
                }

                if (glbinfo.curr_recording_type != RecordingType.None)
                {
                    return true;
                }

                if (glbinfo.CurrVideoGroupDict_Large != null && glbinfo.CurrVideoGroupDict_Large.Count > 0)
                {
                    return true;
                }

                if (glbinfo.curr_photype == pho_type.videolayerscustomize)
                {
                    return true;
                }

                if (glbinfo.SecondAIIsVideo)
                {
                    return true;
                }

                // A downloaded AIGC result whose local path ends in .mp4, .mov or .webm, compared
                // case-insensitively, counts as video.
                if (glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile != null
                    && glbinfo.thead_loop_receive_aigc_reuslt_keys_url_localfile.Values.Any(a => a.ValStr().EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)
                        || a.ValStr().EndsWith(".mov", StringComparison.OrdinalIgnoreCase)
                        || a.ValStr().EndsWith(".webm", StringComparison.OrdinalIgnoreCase)))
                {
                    return true;
                }

                // Style properties are compared as strings: "arsubmit" or "arVideoType" equal to
                // "1", or "arVideoSource" parsing to 2, each return true.
                if (DataCache.get_style_property(curr_style, "arsubmit") == "1")
                {
                    return true;
                }

                if (DataCache.get_style_property(curr_style, "arVideoType") == "1")
                {
                    return true;
                }

                if (DataCache.get_style_property(curr_style, "arVideoSource").ValInt() == 2)
                {
                    return true;
                }

                // A style counts as a cloud video template only when template updates are enabled
                // and its name is a key in layout_videolayers_dict.
                bool cloud_video_style = GlobalInfo.root_enable_update_video_template
                    && Tool.ServerVersionHelper.layout_videolayers_dict != null
                    && Tool.ServerVersionHelper.layout_videolayers_dict.ContainsKey(curr_style);
                if (cloud_video_style)
                {
                    return true;
                }

                // GIF elements only count when GIF-to-video is turned on. A GIF element must be
                // visible and be a media or GIF layer.
                bool gif_to_video_enabled = Tool.CfgHelper.GetCommonSetVal("enable_tmplt_gif_to_video", "") == "1";
                if (gif_to_video_enabled)
                {
                    bool has_video_gif_element = StaticTool.SearchObjectsWithAttribute<uiitem_base>(itemMakeInfo.view)
                        .Any(a => a != null
                            && a.visible
                            && (a.layer_type == layertype.Media || a.layer_type == layertype.Gif)
                            && a.file_path.ValStr().EndsWith(".gif", StringComparison.OrdinalIgnoreCase));
                    if (has_video_gif_element)
                    {
                        return true;
                    }
                }

                // For example, a style with no recording, no large video groups, no video results
                // and no matching style property or GIF element gives false, and the merge skips
                // the foreground render.
                return false;
            }
            catch (Exception ex)
            {
                // A failing check falls back to true, so an error never silently drops the
                // foreground image.
                Loger.error("判断是否需要视频前景图异常，按旧逻辑继续生成：" + ex);
                return true;
            }
        }

        /// <summary>
        /// Checks path, existence, non-zero length and decodability in that order and stops at the
        /// first failure, putting its reason into message. On success message holds size and
        /// length, such as "1200x1800,524288 bytes". An exception gives false with the exception
        /// text.
        /// </summary>
        private static bool TryValidateGeneratedImage(string path, out string message)
        {
            message = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(path))
                {
                    message = "路径为空";
                    return false;
                }

                if (!File.Exists(path))
                {
                    message = "文件不存在";
                    return false;
                }

                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Length <= 0)
                {
                    message = "文件长度为0";
                    return false;
                }

                // A returned size with zero or negative width or height is treated as an
                // undecodable image.
                System.Drawing.Size imgSize = ImgHelper.GetImgSize(path);
                if (imgSize.Width <= 0 || imgSize.Height <= 0)
                {
                    message = "图片无法解码";
                    return false;
                }

                message = imgSize.Width + "x" + imgSize.Height + "," + fileInfo.Length + " bytes";
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Recolours print_path and small_path in place using the colour settings tied to the
        /// current style's print solution. Nothing happens when the style has no print parameters,
        /// when its config file is missing, or when IsNeedProcessByPrtSoluId returns 0 or less.
        /// </summary>
        private void AdjustColor(PhotoMakerInfo item_make_info, GlobalInfoInst glbinfo)
        {
            try
            {
                PrintParamInfo print_param = PrintPool.get_print_param_info(FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo), false);
                if (print_param == null) return;
                string cfg_file_path = WPF调色.ColorSettingsManager.CfgFileByPrtSoluId(print_param.id);
                if (File.Exists(cfg_file_path))
                {
                    //判断是否需要调色
                    bool need_transform = WPF调色.ColorSettingsManager.IsNeedProcessByPrtSoluId(print_param.id) > 0;

                    if (need_transform)
                    {
                        //调用远程动态进行
                        string lib_img_exe = AppDomain.CurrentDomain.BaseDirectory + "Lib.Img.exe";
                        // The extension is everything after the last dot, so "D:\p\a.jpg" gives
                        // "jpg". With no dot, dot_idx is -1 and ext becomes the whole path.
                        int dot_idx = item_make_info.print_path.LastIndexOf(".");
                        string ext = item_make_info.print_path.Substring(dot_idx + 1);
                        // Lib.Img.exe gets input path, config path, output path, extension and
                        // 100, each passed through AddYinhaoLeftRig and joined with spaces. The
                        // same path is given as input and output. 8000 is the last argument to
                        // CallExe_Hide_LogNone.
                        bool ok = ProcessHelper.CallExe_Hide_LogNone(lib_img_exe,
                      string.Join(" ", new object[] {
                      item_make_info.print_path,
                       cfg_file_path,
                       item_make_info.print_path,
                       ext,
                       100,

                      }.Select(ha => ha.ToString().AddYinhaoLeftRig())), 8000);
                        if (!ok)
                        {
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, PepeLang.trans("调色失败") + ":" + item_make_info.print_path.Split('\\').Last());
                            Loger.error("对图像调色失败：" + item_make_info.print_path);
                        }
                        else
                        {
                            Loger.error("对图像调色成功：" + item_make_info.print_path);

                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("调色成功") + ":" + item_make_info.print_path.Split('\\').Last());
                        }

                        // The small image is processed the same way whether or not the print image
                        // succeeded. Each failure only publishes a warning and logs it.
                        dot_idx = item_make_info.small_path.LastIndexOf(".");
                        ext = item_make_info.small_path.Substring(dot_idx + 1);
                        ok = ProcessHelper.CallExe_Hide_LogNone(lib_img_exe,
                      string.Join(" ", new object[] {
                      item_make_info.small_path,
                       cfg_file_path,
                       item_make_info.small_path,
                       ext,
                       100,

                      }.Select(ha => ha.ToString().AddYinhaoLeftRig())), 8000);
                        if (!ok)
                        {
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, PepeLang.trans("调色失败") + ":" + item_make_info.small_path.Split('\\').Last());
                            Loger.error("对图像调色失败：" + item_make_info.small_path);
                        }
                        else
                        {
                            Loger.error("对图像调色成功：" + item_make_info.small_path);

                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("调色成功") + ":" + item_make_info.small_path.Split('\\').Last());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from either run or from the lookups is shown as a warning naming
                // small_path's file name, and the method returns normally.
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, PepeLang.trans("调色异常") + ":" + item_make_info.small_path.Split('\\').Last());
                Loger.error("对图像调色异常：" + ex);
            }

        }
    }
}
