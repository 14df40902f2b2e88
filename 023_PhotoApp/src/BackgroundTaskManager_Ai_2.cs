/*
 * Runs the second AI pass on a finished photo composite: it submits the composite to the platform,
 * waits for the result, downloads it and publishes an electronic photo. AddTaskToQueue_Aigc
 * snapshots GlobalInfo.Instance into GlobalInfo.mergename_global_dict under the merge name, saves
 * the task and shows the print page early. Check then follows one of two flows. In the client-task
 * flow, GetBGandIMG renders and uploads foreground and background images; in the style flow, the
 * small image is uploaded and a style request is posted. Both poll SecondAIResult on the entry
 * re-read from that dictionary each second, and AfterPhotoDone and do_ext_empty_secondai clear the
 * bookkeeping afterwards.
 */
using Lib.Model;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.Models;
using PhotoApp.Tool;
using PhotoApp.UC;
using PhotoApp.V3_X64_Uwp.ModelsServer;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PhotoApp
{
    /// <summary>
    /// Has no fields of its own. State is read from and written to GlobalInfoInst objects,
    /// GlobalInfo's static dictionaries, the UI registries and BackgroundTaskManager._stream.
    /// </summary>
    public class BackgroundTaskManager_Ai_2
    {
        /// <summary>
        /// Takes everything it queues from GlobalInfo.Instance at the moment of the call. The
        /// snapshot made below, not the live instance, is what the cached events, the merge-name
        /// registry entry and the display events all use.
        /// </summary>
        internal static void AddTaskToQueue_Aigc()
        {
            var curr_secaigroupid = GlobalInfo.Instance.curr_aigc_taskuid;
            var currmergename = FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance);
            // Updates the watch state for the current merge name first, so the status refresh
            // published next already sees the task as picked up.
            Step_Watch_DataHelper.UpdateTaskState_Back_2(FileNameHelper.GetFmtName("{mergename}", "", GlobalInfo.Instance));
            // 任务被后台拉取之后刷新状态
            MsgManager.PublishMsgToSubscriber_NoWait("refresh_taskstatus", null);

            // 给自己加一个白名单，保证自己的结果图能由自己接收
            if (GlobalInfo.Instance.mergeStyleId == 1 && GlobalInfo.Instance.IsClienttask)
            {
                // Check's wait loops test SecondAIGroupIDBackList for this uid. Once the uid is
                // present they stop querying the platform for it and reload the history list once.
                GlobalInfo.Instance.SecondAIGroupIDBackList.Add(GlobalInfo.Instance.SecondAIGroupID);
                curr_secaigroupid = GlobalInfo.Instance.SecondAIGroupID;
            }
            else if (GlobalInfo.Instance.mergeStyleId != 1 && GlobalInfo.Instance.ImgStyleId != 0)
            {
                GlobalInfo.Instance.SecondAIGroupIDBackList.Add(GlobalInfo.Instance.SecondAIGroupID);
                curr_secaigroupid = GlobalInfo.Instance.SecondAIGroupID;
            }
            // 激活上传按钮
            ServerVersionHelper.do_ext_set_upload_item_enable(new do_event_info(), GlobalInfo.Instance);

            // Events are found by id among the template's do_event_info objects. FirstOrDefault
            // yields null for a missing id, and only the api-3d lookup guards against that before
            // copying.
            var uiBase = MainWindow.solu_code_item_dict["img_real_1_next_tmplt-edit"];
            uiBase = StaticTool.DeepCopy(uiBase);
            BackgroundTaskManager.convert_vars_to_static(uiBase);
            var ev_list = StaticTool.SearchObjectsWithAttribute<do_event_info>(uiBase);
            var ev_makpho = StaticTool.DeepCopy(ev_list.FirstOrDefault(a => a.id == "id-ev-make-pho-result-merge"));
            var ev_upload = StaticTool.DeepCopy(ev_list.FirstOrDefault(a => a.id == "id-upload-merge-result"));
            // Print parameters are prepared from the copied make-photo event before the snapshot
            // is built, and are then stored on it as aigccache_print_param_lst.
            var print_param_lst = MainWindow.winmain.EVENT_make_pho_result_prepareparam(ev_makpho, null);
            var ev_api3d_copy = ev_list.FirstOrDefault(a => a.id == "id-ev-api-3d");
            var ev_copy = ev_api3d_copy == null ? null : StaticTool.DeepCopy(ev_api3d_copy);
            // The snapshot is built by serialising a copy of GlobalInfo.Instance to JSON, passing
            // that text through FileNameHelper.GetFmtNameForJsonStringValues and deserialising it.
            // The result is a new GlobalInfoInst object built from the processed text, not a
            // reference to the live instance.
            var ginfo_copy = JsonConvert.DeserializeObject<GlobalInfoInst>(FileNameHelper.GetFmtNameForJsonStringValues(
                ImgHelper.ToJsonStr<GlobalInfoInst>(StaticTool.DeepCopy(GlobalInfo.Instance))));
            ginfo_copy.key_val_dict["{cache-dir-name}"] = FileNameHelper.GetFmtName("{cache-dir-name}"); // 用于保存print_param_lst中的缓存路径
            ginfo_copy.key_val_dict["{cache-dir-path}"] = FileNameHelper.GetFmtName("{cache-dir-path}"); // 用于保存print_param_lst中的缓存路径
            // PrepareBackgroundRasterEvent receives the snapshot, the api-3d event copy (null when
            // the template has no such event) and the print parameters. On failure its error text
            // is stored under background-raster-prepare-error on the snapshot and logged, and
            // processing continues.
            if (!RasterHelper.PrepareBackgroundRasterEvent(ginfo_copy, ev_copy, print_param_lst, out var ginfo_copy_optimized, out var rasterPrepareError))
            {
                ginfo_copy.key_val_dict["background-raster-prepare-error"] = rasterPrepareError;
                Loger.error("二次AI稍后领取光栅快照准备失败：组号=" + currmergename + "，" + rasterPrepareError);
            }
            // ev_copy is replaced by the out value whether or not preparation succeeded. That
            // value is what gets cached as aigccache_ev_3d.
            ev_copy = ginfo_copy_optimized; // 使用优化后的事件
            // The make-photo, upload and 3D events travel with the snapshot together with the
            // print parameters, rather than staying on the live instance.
            ginfo_copy.aigccache_ev_makepho = ev_makpho;
            ginfo_copy.aigccache_ev_upload = ev_upload;
            ginfo_copy.aigccache_ev_3d = ev_copy;
            ginfo_copy.aigccache_print_param_lst = print_param_lst;
            // The snapshot is registered under the merge name, overwriting any earlier entry with
            // that name. Check's wait loops re-read GlobalInfo.mergename_global_dict by the same
            // key every second, so later changes to this entry are what they see.
            GlobalInfo.mergename_global_dict[currmergename] = ginfo_copy;

            // Stored as the string "1". When Check reads this snapshot, its effect index
            // (slt-effect-no minus one) comes out as 0.
            GlobalInfo.mergename_global_dict[currmergename].key_val_dict["slt-effect-no"] = "1";

            #region 任务持久化2
            // Runs only after the snapshot exists. Whatever it clears on GlobalInfo.Instance stays
            // intact on ginfo_copy, which is a separately deserialised object.
            ServerVersionHelper.do_ext_empty_aigc_taskuid(null, GlobalInfo.Instance);
            // 延迟保存AI任务数据，确保任务被持久化
            Task.Delay(500).ContinueWith(_ =>
            {
                try
                {
                    // Runs on the thread pool about 500 ms after the call, and nothing waits for
                    // it, so AddTaskToQueue_Aigc returns before the save happens. A failure is
                    // logged and retried once after a one-second sleep; a second failure is only
                    // logged.
                    PlatHelper.save_aigc_task();
                    Loger.info("AI任务数据保存成功");
                }
                catch (Exception ex)
                {
                    Loger.error($"[P0-1修复] AI任务数据保存失败: {ex}");
                    Loger.error("堆栈: " + ex.StackTrace);
                    // 尝试重试一次
                    try
                    {
                        Thread.Sleep(1000);
                        PlatHelper.save_aigc_task();
                        Loger.info("AI任务数据保存重试成功");
                    }
                    catch (Exception retryEx)
                    {
                        Loger.error($"[P0-1修复] AI任务数据保存重试失败: {retryEx}");
                    }
                }
            });
            #endregion 任务持久化2
            // 刷新历史列表
            UI_INST.do_events(new do_event_info
            {
                do_event = eventtype.event_ext,
                do_event_delay = 50,
                do_event_param = new param_info
                {
                    target_uicode = "hist-lst"
                },
                event_ext_name = "reload_hist_data"
            });
            #region 把此次的结果提前展示出来
            // Every display event below goes directly to MainWindow.winmain with ginfo_copy as its
            // global info. Their results are assigned to r and not inspected.
            bool r;
            // Screen order: point the QR and print-template images at their sources, hide the
            // loading and result containers, show the QR containers and loading indicators, open
            // page_to_print, then resume the loading animation after a one-second delay.
            r = MainWindow.winmain.EVENT_update_img_source_uwp(new do_event_info
            {
                do_event = eventtype.update_img_source,
                is_asyn = false,
                do_event_param = new param_info
                {
                    target_uicode = "curr_qr_printtmplt,s2-curr_qr_printtmplt,print-curr_slt_printtmplt-init,print-curr_slt_printtmplt-init2,"
                },
            }, ginfo_copy);

            // 隐藏加载页面
            r = MainWindow.winmain.EVENT_hide_uwp(new do_event_info()
            {
                do_event = eventtype.hide,
                do_event_param = new param_info
                {
                    target_uicode = "loading-when-qr,s2-loading-when-qr,container_prt_phoresult,container-print-all",
                },
            }, ginfo_copy);
            // 开启二维码页面
            r = MainWindow.winmain.EVENT_visible_uwp(new do_event_info()
            {
                do_event = eventtype.visible,
                do_event_param = new param_info
                {
                    target_uicode = "curr_qr_printtmplt,s2-curr_qr_printtmplt,container_modeback_prt_phoinit,loading-when-aigcdoing,loading-when-prt-init",
                },
            }, ginfo_copy);

            // 打开结果页面
            r = MainWindow.winmain.EVENT_add_page(new do_event_info()
            {
                do_event = eventtype.add_page,
                do_event_param = new param_info
                {
                    target_uicode = "page_to_print"
                },
            }, ginfo_copy);

            // 延迟恢复加载动画，跨过页面跳转动画时长
            r = MainWindow.winmain.EVENT_event_ext_uwp(new do_event_info()
            {
                do_event = eventtype.event_ext,
                do_event_delay = 1000,
                event_name = "延迟于页面打开，防止被暂停所有动画",
                do_event_param = new param_info
                {
                    target_uicode = "loading-when-prt-init"
                },
                event_ext_name = "resume-loading"
            }, ginfo_copy);
            // 额外添加一个任务，来根据打印模板的尺寸，调整背景布的相关尺寸
            Task.Run(() =>
            {
                // Runs off the calling thread. The pixel size of the snapshot's
                // {cache-dir-name}\init\{mergename}-1.jpg feeds set_size_to_scale_baseon_sizeinit
                // for d3-prt-common, and, with false as the last argument, for
                // container_modeback_prt_phoinit. A missing or unreadable image only logs the
                // exception.
                try
                {
                    var path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-1.jpg", "", ginfo_copy));
                    // Only the size is needed, so the image is disposed right after reading it
                    // rather than held open while the scaling calls run.
                    var image = System.Drawing.Image.FromFile(path);
                    var imgSize = image.Size;
                    image.Dispose();
                    foreach (var uiCode in new string[] { "d3-prt-common" })
                    {
                        ServerVersionHelper.set_size_to_scale_baseon_sizeinit(uiCode, imgSize.Width, imgSize.Height);
                    }
                    ServerVersionHelper.set_size_to_scale_baseon_sizeinit("container_modeback_prt_phoinit", imgSize.Width, imgSize.Height, false);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
            #endregion 把此次的结果提前展示出来
        }

        /// <summary>
        /// Runs the second-AI stage for one finished photo. It returns true when the session is not
        /// a second-AI session or when the flow reaches its end; failures, timeouts and
        /// cancellations return false. rstGlbinfo is always set to the GlobalInfoInst in use at
        /// exit, which may be an entry re-read from GlobalInfo.mergename_global_dict while waiting.
        /// </summary>
        internal static bool Check(do_event_info ev_info, GlobalInfoInst glbinfo, PhotoMakerInfo item_make_info, out GlobalInfoInst rstGlbinfo)
        {
            var print_path = item_make_info.print_path;
            var small_path = item_make_info.small_path;
            var curr_print_path = "";
            var curr_secaigroupid = "";

            // Local configuration is read once, under file_localset_lock. Its EnableModeBackground
            // flag steers the child-process message and the back-task button animation;
            // aivideo_download_enable is passed on to the video downloads.
            var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);

            // Same test as IsSecondAi: the client-task flow when mergeStyleId is 1 and
            // IsClienttask holds, the style flow when mergeStyleId is not 1 and ImgStyleId is
            // positive. Sessions matching neither go straight to the final stream messages and
            // return true.
            if ((glbinfo.mergeStyleId == 1 && glbinfo.IsClienttask) ||
                (glbinfo.mergeStyleId != 1 && glbinfo.ImgStyleId > 0))
            {
                // 获取等待结果的时间，单位为秒
                int result_wait_time = glbinfo.SecondAIWaittime / 1000;
                // SecondAIWaittime is in milliseconds and becomes whole seconds by integer
                // division: 120000 gives 120, and 999 gives 0. Zero or negative falls back to 900
                // seconds. The polling loops sleep one second per count, so this is about the wait
                // in seconds.
                if (result_wait_time <= 0)
                    result_wait_time = (int)TimeSpan.FromMinutes(15).TotalSeconds;
                // 透传数据到子程序，告诉子程序接下来需要等AI结果
                try
                {
                    // Tells the child process over BackgroundTaskManager._stream the
                    // EnableModeBackground flag as "True" or "False", then "SecondAIFalse",
                    // written back to back with no separator. The writes are started with
                    // WriteAsync and not awaited. The null-conditional skips them when there is no
                    // stream, and the catch only sees exceptions thrown while a write is being
                    // started.
                    string v = cfginfo.EnableModeBackground.ToString();
                    // 将字符串转换为字节数组
                    byte[] data = Encoding.UTF8.GetBytes(v);
                    // 发送数据到子程序
                    BackgroundTaskManager._stream?.WriteAsync(data, 0, data.Length);

                    // 继续发送第二条指示信息
                    data = Encoding.UTF8.GetBytes("SecondAIFalse");
                    BackgroundTaskManager._stream?.WriteAsync(data, 0, data.Length);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }

                // 把生成出来的这个结果放到背景布底部
                string photoPath = small_path;
                // The small image is read once, and two blurred copies are written from the same
                // bytes. The thumb-blur copy becomes the loading background below; the thumb copy
                // is named {mergename}-ai2.jpg. ReadAllBytes throws if small_path is missing, and
                // nothing in Check catches it.
                byte[] imageBytes = File.ReadAllBytes(photoPath);
                // 一级缓存地址
                string cachePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\thumb-blur\\result_25_{mergename}.jpg", "", glbinfo));
                FileNameHelper.CheckDir(cachePath);
                ImgHelper.GaussianBlur(imageBytes, cachePath, 300, 25);

                // tmp2路径
                var tmpPath2 = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\thumb\\{mergename}-ai2.jpg", "", glbinfo));
                FileNameHelper.CheckDir(tmpPath2);
                ImgHelper.GaussianBlur(imageBytes, tmpPath2, 500, 0);

                // 地址更新到背景布上
                UI_INST.do_events(new List<condition_event_info>()
                 {
                     new condition_event_info {events=new List<do_event_info>{
                         new do_event_info()
                 {
                     do_event=eventtype.update_img_source,
                     do_event_param=new param_info
                     {
                         id="774fa453-ef35-4ea3-b714-ab5e827e1234",
                         target_uicode="pho_loading_imgresult,",
                         val_img_path=cachePath
                     },
                 },
                         new do_event_info()
                 {
                     do_event=eventtype.visible,
                     do_event_param=new param_info
                     {
                         id="774fa453-ef35-4ea3-b714-ab5e827e1234",
                         target_uicode="pho_loading_imgresult",
                     }
                 }
                 ,
                         new do_event_info()
                 {
                     do_event=eventtype.visible,
                     do_event_param=new param_info
                     {
                         id="0cb03c8f-9156-47be-9269-fa60105528c9",
                         target_uicode="d3-prt-common",
                     }
                 }
                     } }
                 });
                // Client-task flow. GetBGandIMG renders the foreground, uploads both images and
                // asks the platform for the second pass. Any failure or cancellation there ends
                // Check with false before any waiting starts.
                if (glbinfo.mergeStyleId == 1 && glbinfo.IsClienttask)
                {
                    string bg_img_url = "";
                    var ret = GetBGandIMG(ev_info, out bg_img_url, glbinfo: glbinfo);

                    if (!ret)
                    {
                        rstGlbinfo = glbinfo;
                        return false;
                    }

                    if (cfginfo.EnableModeBackground)
                    {
                        // 合拼出来照片上传完之后就显示背景任务按钮
                        UI_INST.do_events(new List<condition_event_info>
            {
                new condition_event_info
                {
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            do_event=eventtype.do_animation,
                            do_event_param=new param_info
                            {
                                id = "id-show-btn-backtask",
                                animation_type = ShaderEffectType.dark_eff_color,
                                target_uicode = "container_img_real_1_background-copy-copy",
                            },
                        }
                    }
                }
            });
                    }

                    // timewaitai counts down once per loop pass, while timewaitai_start keeps the
                    // starting value for the timeout message.
                    int timewaitai = result_wait_time;

                    // 开始等待二次ai异步完成
                    curr_print_path = print_path;
                    curr_secaigroupid = glbinfo.SecondAIGroupID;

                    // SecondCheckAI maps this print path to the task uid. AfterPhotoDone later
                    // uses the same print path to find and remove the matching result.
                    glbinfo.SecondCheckAI[curr_print_path] = curr_secaigroupid;
                    var first_ = true;

                    var timewaitai_start = timewaitai;

                    Loger.info("二次ai等待超时时长为秒数为：" + timewaitai.ToString());
                    Loger.info($"二次ai等待任务已固定：path={curr_print_path}, taskUid={curr_secaigroupid}");

                    var curr_mergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                    // Polls once a second until a result whose first argument carries this task
                    // uid appears, or until the count reaches zero. There is no separate
                    // wall-clock cap in this loop, so a SecondAIWaittime of 1,800,000 ms allows
                    // about 1800 passes.
                    while (glbinfo.SecondAIResult.Find(t => t.arguments[0].taskUid == curr_secaigroupid) == null)
                    {
                        Thread.Sleep(1000 * 1);

                        // result会丢，需要全局取，导致需要多次检测
                        if (GlobalInfo.mergename_global_dict.Keys.Contains(curr_mergename))
                            glbinfo = GlobalInfo.mergename_global_dict[curr_mergename];

                        // glbinfo is swapped for the dictionary entry on each pass because, as
                        // noted above, the result can land on the global entry rather than on this
                        // object. While the uid is not yet in the back list, the platform is
                        // queried directly for it.
                        if (glbinfo.SecondAIGroupIDBackList == null || !glbinfo.SecondAIGroupIDBackList.Contains(curr_secaigroupid))
                        {
                            PlatHelper.QueryTask(glbinfo, curr_secaigroupid);
                        }

                        // first_ makes the history reload happen once, the first time the uid
                        // shows up in the back list. If the event call throws, first_ stays true
                        // and the reload is tried again on the next pass.
                        if (glbinfo.SecondAIGroupIDBackList.Contains(curr_secaigroupid) && first_ == true)
                        {
                            try
                            {
                                UI_INST.do_events(new do_event_info
                                {
                                    do_event = eventtype.event_ext,
                                    do_event_delay = 50,
                                    do_event_param = new param_info
                                    {
                                        target_uicode = "hist-lst"
                                    },
                                    event_ext_name = "reload_hist_data"
                                });
                                first_ = false;
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }

                        timewaitai--;
                        if (!(timewaitai > 0))
                        {
                            break;
                        }
                    }

                    // The result is looked up again after the loop. A timeout is therefore
                    // recognised by null, however the loop ended.
                    var result = glbinfo.SecondAIResult.FirstOrDefault(t => t.arguments[0].taskUid == curr_secaigroupid);
                    string hecMergePath = "";

                    if (result == null)
                    {
                        // 报等待超时
                        ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai结果超时，超过了" + timewaitai_start.ToString() + "秒或者15分钟");
                        Loger.error("二次ai合成超时，没有等到结果:" + print_path);
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("二次AI合成超时：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));

                        rstGlbinfo = glbinfo;
                        return false;
                    }
                    else
                    {
                        Loger.info("二次ai合成成功，等到了结果:" + print_path + "," + result.arguments[0].taskUid);
                        // The result URL comes from the first argument's data. A null or blank URL
                        // is reported as a failed wait and ends the flow.
                        hecMergePath = result.arguments[0]?.data?.ImgUrl;

                        if (!string.IsNullOrWhiteSpace(hecMergePath))
                        {
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("二次AI合成成功：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                            // Step_Watch success calls return a status, and 2 is treated as the
                            // task having been cancelled. The same check follows every later step
                            // in both flows.
                            if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "等待二次ai结果成功：" + hecMergePath) == 2)
                            {
                                Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }
                        else
                        {
                            ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai结果失败，收到了空的链接地址");
                            rstGlbinfo = glbinfo;
                            return false;
                        }
                    }

                    if (!string.IsNullOrEmpty(hecMergePath))
                    {
                        // A URL ending in .mp4, in any letter case, is treated as a video and
                        // downloaded to the merge-video twin of print_path, so
                        // ...\merge-print\g1-1.jpg becomes ...\merge-video\g1-1.mp4. Any other URL
                        // is treated as an image and downloaded onto print_path.
                        if (StaticTool.ValStr(hecMergePath).ToLower().EndsWith(".mp4"))
                        {
                            // The merge-video path that download_mp4 writes to is deleted before
                            // downloading, so the File.Exists check afterwards reflects only this
                            // download and never an older file.
                            var mp4_path = System.Text.RegularExpressions.Regex.Replace(print_path.Replace(@"\merge-print\", @"\merge-video\"), ".jpg", ".mp4", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                            StaticTool.Try_Delete(mp4_path, 3, 500);

                            // download_mp4 writes nothing when video download is off and the style
                            // needs no local edit. The existence check then fails, and the step is
                            // reported as a failed download.
                            download_mp4(hecMergePath, cfginfo, glbinfo, print_path);
                            if (File.Exists(mp4_path))
                            {
                                if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, print_path, "下载二次ai结果视频成功：" + hecMergePath) == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "下载二次ai结果视频失败：" + hecMergePath);
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }
                        else
                        {
                            // 加快展示，先删除，这样就可以先检查是否完成了
                            StaticTool.Try_Delete(print_path, 3, 500);

                            // The returned URL replaces hecMergePath. When a border was added and
                            // uploaded, the bordered image's URL is what reaches Step_Watch and
                            // GetEPhotoQr.
                            hecMergePath = DownloadImage_Print_And_Small_WithCheckBorder(glbinfo, hecMergePath, print_path, small_path);

                            if (File.Exists(print_path))
                            {
                                if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, print_path, "下载二次ai结果图成功：" + hecMergePath) == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "下载二次ai结果图失败：" + hecMergePath);
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }

                        // 上传电子照片
                        var aistyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                        // The effect index is the 1-based slt-effect-no minus one, so "1" gives 0
                        // and a value that parses to 0 gives -1.
                        var effectno = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                        var taskname = GlobalInfo.get_plat_style_taskname(new List<string>() { aistyle });

                        // GetEPhotoQr gets the merge name, task uid, screen orientation, result
                        // URL, task name, a fresh GUID, the style and the effect index. Of its
                        // outputs, the link and number go to Step_Watch reporting.
                        if (PlatHelper.GetEPhotoQr(
                                FileNameHelper.GetFmtName("{mergename}", "", glbinfo),
                                    result.arguments[0].taskUid,
                                    GlobalInfo.plat_is_screen_hor,
                                    hecMergePath,
                                    "",
                                    taskname,
                                    Guid.NewGuid().ToString(),
                                    aistyle,
                                    effectno,
                                    true,
                                    out _,
                                    out string qrurl,
                                    out _,
                                    out string philink,
                                    out string phonum
                                )
                                )
                        {
                            if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_Epho_CommitLast(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum, philink, "提交最终电子相册成功") == 2)
                            {
                                Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }
                        else
                        {
                            ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Epho_CommitLast(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum, philink, "提交最终电子相册成失败");
                            rstGlbinfo = glbinfo;
                            return false;
                        }

                        // 等待二次AI整体完成后再继续视频和ar的相关判断
                        var ginfo_wait = glbinfo;
                        // Polls each second for up to 15 minutes until ginfo_wait.SecondAISucces
                        // becomes true, refreshing glbinfo from the dictionary on each pass. The
                        // outcome decides between the Wait2 success and failure reports.
                        if ((ginfo_wait.mergeStyleId == 1 && ginfo_wait.IsClienttask) || (ginfo_wait.mergeStyleId != 1 && ginfo_wait.ImgStyleId > 0))
                        {
                            var wait_start = DateTime.Now;
                            while (!ginfo_wait.SecondAISucces && DateTime.Now - wait_start < TimeSpan.FromMinutes(15))
                            {
                                Thread.Sleep(1000);
                                if (GlobalInfo.mergename_global_dict.Keys.Contains(curr_mergename))
                                    glbinfo = GlobalInfo.mergename_global_dict[curr_mergename];
                            }
                            if (ginfo_wait.SecondAISucces)
                            {
                                if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_Wait2(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum, philink, "等待二次ai结果成功") == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                                // Follow-up work runs on the thread pool with the e-photo record
                                // stored under curr_group_uid. Without that record the step is
                                // reported as failed and Check returns false.
                                if (GlobalInfo.ephonum_info_dict.ContainsKey(glbinfo.curr_group_uid))
                                    Task.Run(() =>
                                    {
                                        Step_AfterLastfileUploaded.do_work("", GlobalInfo.ephonum_info_dict[glbinfo.curr_group_uid]);
                                    });
                                else
                                {
                                    Loger.error("二次ai完成后，未找到相关上下文，无法继续视频和ar的相关判断");
                                    ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Wait2(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum, philink, "二次ai完成后，未找到相关上下文，无法继续视频和ar的相关判断");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Wait2(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum, philink, "等待二次ai结果失败");
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }
                        // Whichever dictionary entry owns this task uid as its SecondAIGroupID is
                        // marked LayoutMergeDone, and the history list is reloaded after that.
                        if (GlobalInfo.mergename_global_dict.Values.FirstOrDefault(t => t.SecondAIGroupID == result?.arguments[0].taskUid) != null)
                        {
                            GlobalInfo.mergename_global_dict.Values.FirstOrDefault(t => t.SecondAIGroupID == result?.arguments[0].taskUid).ContextProcessState = ContextProcessState.LayoutMergeDone;
                        }
                        UI_INST.do_events(new do_event_info
                        {
                            do_event = eventtype.event_ext,
                            do_event_delay = 50,
                            do_event_param = new param_info
                            {
                                target_uicode = "hist-lst"
                            },
                            event_ext_name = "reload_hist_data"
                        });
                    }
                    else
                    {
                        if (FileNameHelper.GetFmtName("{mergename}", "", glbinfo) == FileNameHelper.GetFmtName("{mergename}", "", glbinfo))
                        {
                            UI_INST.do_events(new do_event_info
                            {
                                do_event = eventtype.add_page,
                                do_event_param = new param_info
                                {
                                    target_uicode = "page-default"
                                }
                            });
                        }
                    }
                }
                else if (glbinfo.mergeStyleId != 1 && glbinfo.ImgStyleId > 0)
                {
                    // Style flow. The fast-path marker for this uid is reset here and marked ready
                    // only after the style request succeeds; it gates direct QueryTask calls in
                    // the wait loop. Every return statement in this branch comes after
                    // CompleteForegroundSecondAiFastPath, either directly or through the call that
                    // follows the wait loop.
                    PlatHelper.ResetForegroundSecondAiFastPath(glbinfo.SecondAIGroupID);

                    string qr = "";
                    string ex_str = "";
                    // 上传结果
                    var filetmpname = "INIT-" + (small_path.Split('\\').Last());
                    // Uploads the small image as INIT- plus its file name, so ...\thumb\g1-1.jpg
                    // is stored as INIT-g1-1.jpg. qr receives the public URL that is sent as
                    // imgurl below.
                    var upload_rcd = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                                                     GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, small_path, filetmpname,
                                                     true, false, 1, 1, 100L, out qr, out ex_str, false, false);
                    if (upload_rcd)
                    {
                        if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Upload(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), small_path, qr, "上传成功") == 2)
                        {
                            Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                            rstGlbinfo = glbinfo;
                            PlatHelper.CompleteForegroundSecondAiFastPath(glbinfo.SecondAIGroupID);
                            return false;
                        }
                        var ret_uri2 = "";
                        System.Drawing.Size sz1 = ImgHelper.GetImgSize(small_path);
                        object obj = null;
                        // The e-photo record is fetched with the indexer by curr_ephoto_phonumb,
                        // so a missing key throws out of Check. The style's assetSplit property,
                        // compared in lower case with "true", decides whether part images are
                        // uploaded and attached.
                        var epmodel = GlobalInfo.ephonum_info_dict[glbinfo.curr_ephoto_phonumb];
                        var part_check_ai2 = StaticTool.ValStr(DataCache.get_style_property(epmodel.AiStyle, "assetSplit")).ToLower() == "true";
                        List<string> partimgs = new List<string>();
                        List<string> partimg_types = new List<string>();
                        if (part_check_ai2)
                        {
                            // 获取拆分图
                            get_parts_of_resultimg(glbinfo.curr_ephoto_phonumb, item_make_info, out partimgs, out partimg_types);
                            List<string> chooseclothimgs;
                            List<string> chooseclothimgs_type;
                            ChooseClothHelper.CheckGcTask_Cloth_Ai_2(glbinfo.curr_group_uid, out chooseclothimgs, out chooseclothimgs_type);
                            // Cloth images from ChooseClothHelper are appended after the part
                            // images. URLs and types are added pairwise, so both lists stay
                            // index-aligned for the comma-joined extimg and extimgtype fields.
                            if (chooseclothimgs.Any())
                            {
                                partimgs.AddRange(chooseclothimgs);
                                partimg_types.AddRange(chooseclothimgs_type);
                            }
                        }
                        // id and aistyle both carry SecondAIStyleID. taskuid carries
                        // SecondAIGroupID, the uid the wait loop later matches against result
                        // arguments. width and height are the small image's pixel size.
                        var inputdata = new Dictionary<string, object>
                        {
                            ["id"] = glbinfo.SecondAIStyleID,
                            ["imgurl"] = qr,
                            ["width"] = sz1.Width,
                            ["height"] = sz1.Height,
                            ["taskuid"] = glbinfo.SecondAIGroupID,
                            ["aistyle"] = glbinfo.SecondAIStyleID,
                            ["extimg"] = string.Join(",", partimgs),
                            ["extimgtype"] = string.Join(",", partimg_types)
                        };

                        // extPrompt is added to the payload only when GetCardAuthUuidExtPrompt
                        // returns a non-null string.
                        string extPromptClosed = AuthWebViewHelper.GetCardAuthUuidExtPrompt(glbinfo, "结果图二次AI");
                        if (extPromptClosed != null)
                        {
                            inputdata["extPrompt"] = extPromptClosed;
                        }

                        obj = inputdata;
                        // The task is queried once before posting. The post goes through
                        // PostCommonWithRetry and counts as successful only when the response text
                        // contains "success".
                        PlatHelper.QueryTask(glbinfo, glbinfo.SecondAIGroupID);
                        var postparam = JsonConvert.SerializeObject(obj, Formatting.Indented);
                        Loger.info_detail_group("API-" + PlatHelper.url_Post_device_StyleTaskFinalImg, "准备向平台发送（二次AI接口）：" + postparam);
                        PlatHelper.PostCommonWithRetry(PlatHelper.url_Post_device_StyleTaskFinalImg, postparam, glbinfo.curr_group_uid, out ret_uri2, "StyleTaskFinalImg");
                        if (!ret_uri2.Contains("success"))
                        {
                            // On failure the step is reported and a diagnostics record is logged
                            // and filed for the merge group. The default page is opened, the
                            // friendly message is shown, the AR2 video element is hidden and the
                            // fast-path marker is completed.
                            ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Request(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), postparam, ret_uri2, "StyleTaskFinalImg请求失败");

                            // 错误：AI处理失败（AI类错误）
                            var currentMergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                            var apiError = new ApiErrorDiagnostics
                            {
                                ErrorType = ApiErrorType.ApiRequestFailed,
                                ErrorMessage = $"二次AI风格处理请求失败：StyleID={glbinfo.SecondAIStyleID}, TaskUID={glbinfo.SecondAIGroupID}, MergeName={currentMergename}, Response={ret_uri2}",
                                Severity = ApiErrorType.ApiRequestFailed.GetSeverity(),
                                CallerMethod = "BackgroundTaskManager_Ai_2.Check",
                                ApiUrl = PlatHelper.url_Post_device_StyleTaskFinalImg,
                                RequestBody = postparam,
                                ResponseBody = ret_uri2,
                                UserFriendlyMessage = "二次AI风格处理请求失败，请检查网络或重试！"
                            };
                            Loger.error(apiError.ErrorMessage);
                            Step_Watch.Report_Error_InGroup(currentMergename, apiError);
                            if (currentMergename == FileNameHelper.GetFmtName("{mergename}", "", glbinfo))
                            {
                                UI_INST.do_events(new do_event_info
                                {
                                    do_event = eventtype.add_page,
                                    do_event_param = new param_info
                                    {
                                        target_uicode = "page-default"
                                    }
                                });
                            }
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(apiError.UserFriendlyMessage));
                            UI_INST.do_events(new List<do_event_info>
                            {
                                new do_event_info
                                {
                                    do_event = eventtype.hide,
                                    do_event_param = new param_info
                                    {
                                        target_uicode = "print-curr_slt_printtmplt-ar2-video",
                                    },
                                },
                            });

                            rstGlbinfo = glbinfo;
                            PlatHelper.CompleteForegroundSecondAiFastPath(glbinfo.SecondAIGroupID);
                            return false;
                        }
                        if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Request(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), postparam, ret_uri2, "StyleTaskFinalImg请求成功") == 2)
                        {
                            Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                            rstGlbinfo = glbinfo;
                            PlatHelper.CompleteForegroundSecondAiFastPath(glbinfo.SecondAIGroupID);
                            return false;
                        }
                        UI_INST.do_events(new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // Visibility is set from SecondAIIsVideo as it stood before this
                                // response. The next statement then sets the flag from whether the
                                // raw response contains "isvideo":true. That new value decides
                                // whether the video result is awaited after the e-photo commit.
                                do_event = glbinfo.SecondAIIsVideo ? eventtype.visible : eventtype.hide,
                                do_event_param = new param_info
                                {
                                    target_uicode = "print-curr_slt_printtmplt-ar2-video",
                                },
                            },
                        });
                        glbinfo.SecondAIIsVideo = StaticTool.ValStr(ret_uri2).Contains(@"""isvideo"":true");
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("二次AI请求成功：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                        // From here the wait loop may query the platform directly for this task
                        // uid.
                        PlatHelper.MarkForegroundSecondAiFastPathReady(glbinfo.SecondAIGroupID);

                        curr_print_path = print_path;
                        curr_secaigroupid = glbinfo.SecondAIGroupID;

                        glbinfo.SecondCheckAI[curr_print_path] = curr_secaigroupid;
                        if (cfginfo.EnableModeBackground)
                        {
                            // 合拼出来照片上传完之后就显示背景任务按钮
                            UI_INST.do_events(new List<condition_event_info>
                        {
                            new condition_event_info
                            {
                                events=new List<do_event_info>
                                {
                                    new do_event_info
                                    {
                                        do_event=eventtype.do_animation,
                                        do_event_param=new param_info
                                        {
                                            id = "id-show-btn-backtask",
                                            animation_type = ShaderEffectType.dark_eff_color,
                                            target_uicode = "container_img_real_1_background-copy-copy",
                                        },
                                    }
                                }
                            }
                        });
                        }

                        var first_ = true;

                        var waitAIcount = result_wait_time;
                        Loger.info("二次ai等待超时时长为秒数为：" + waitAIcount.ToString());
                        Loger.info($"二次ai等待任务已固定：path={curr_print_path}, taskUid={curr_secaigroupid}");

                        var dat = DateTime.Now;
                        var currmergename = FileNameHelper.GetFmtName("{mergename}", "", glbinfo);
                        // Ends on whichever comes first: a matching result, 15 minutes of wall
                        // time, or waitAIcount reaching zero. With the 900-count default both
                        // limits are about equal, while a longer configured wait is cut off at 15
                        // minutes.
                        while ((glbinfo.SecondAIResult.Find(t => t.arguments[0].taskUid == curr_secaigroupid) == null) && (DateTime.Now - dat < TimeSpan.FromMinutes(15)))
                        {
                            Thread.Sleep(1000 * 1);

                            // result会丢，需要全局取，导致需要多次检测
                            if (GlobalInfo.mergename_global_dict.Keys.Contains(currmergename))
                                glbinfo = GlobalInfo.mergename_global_dict[currmergename];

                            // 尝试做独立的任务检查
                            if (PlatHelper.IsForegroundSecondAiFastPathReady(curr_secaigroupid) &&
                                (glbinfo.SecondAIGroupIDBackList == null || !glbinfo.SecondAIGroupIDBackList.Contains(curr_secaigroupid)))
                            {
                                PlatHelper.QueryTask(glbinfo, curr_secaigroupid);
                            }

                            if (glbinfo.SecondAIGroupIDBackList.Contains(curr_secaigroupid) && first_ == true)
                            {
                                try
                                {
                                    UI_INST.do_events(new do_event_info
                                    {
                                        do_event = eventtype.event_ext,
                                        do_event_delay = 50,
                                        do_event_param = new param_info
                                        {
                                            target_uicode = "hist-lst"
                                        },
                                        event_ext_name = "reload_hist_data"
                                    });
                                    first_ = false;
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            }
                            waitAIcount--;
                            if (waitAIcount <= 0)
                            {
                                break;
                            }
                        }

                        PhotoApp.Tool.SecondAIResultModel result = glbinfo.SecondAIResult.FirstOrDefault(t => t.arguments[0].taskUid == curr_secaigroupid);

                        // The marker is completed right after the wait, before any result
                        // handling, so the returns below need no further completion call.
                        PlatHelper.CompleteForegroundSecondAiFastPath(curr_secaigroupid);
                        string hecMergePath = "";

                        if (result == null)
                        {
                            // 报等待超时
                            ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai结果超时，超过了" + result_wait_time.ToString() + "秒或者15分钟");
                            Loger.error("二次ai合成超时，，没有等到结果:" + print_path);
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("二次AI合成超时：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));

                            rstGlbinfo = glbinfo;
                            return false;
                        }
                        else
                        {
                            Loger.info("二次ai合成成功，，等到了结果:" + print_path + "," + result.arguments[0].taskUid);
                            hecMergePath = result.arguments[0]?.data?.ImgUrl;

                            if (!string.IsNullOrWhiteSpace(hecMergePath))
                            {
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("二次AI合成成功：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                                if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "等待二次ai结果成功：" + hecMergePath) == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Wait(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai结果失败，收到了空的链接地址");
                                rstGlbinfo = glbinfo;
                                return false;
                            }
                        }

                        if (!string.IsNullOrEmpty(hecMergePath))
                        {
                            if (StaticTool.ValStr(hecMergePath).ToLower().EndsWith(".mp4"))
                            {
                                var mp4_path = System.Text.RegularExpressions.Regex.Replace(print_path.Replace(@"\merge-print\", @"\merge-video\"), ".jpg", ".mp4", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                StaticTool.Try_Delete(mp4_path, 3, 500);

                                download_mp4(hecMergePath, cfginfo, glbinfo, print_path);
                                if (File.Exists(mp4_path))
                                {
                                    if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, print_path, "下载二次ai结果视频成功：" + hecMergePath) == 2)
                                    {
                                        Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                        rstGlbinfo = glbinfo;
                                        return false;
                                    }
                                }
                                else
                                {
                                    ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "下载二次ai结果视频失败：" + hecMergePath);
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                // 加快展示，先删除，这样就可以先检查是否完成了
                                StaticTool.Try_Delete(print_path, 3, 500);

                                hecMergePath = DownloadImage_Print_And_Small_WithCheckBorder(glbinfo, hecMergePath, print_path, small_path);

                                if (File.Exists(print_path))
                                {
                                    if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, print_path, "下载二次ai结果图成功：" + hecMergePath) == 2)
                                    {
                                        Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                        rstGlbinfo = glbinfo;
                                        return false;
                                    }
                                }
                                else
                                {
                                    ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Download(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), hecMergePath, "下载二次ai结果图失败：" + hecMergePath);
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                                if (File.Exists(print_path))
                                {
                                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功下载了二次AI图片：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                                }
                                else
                                {
                                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("下载二次AI图片失败：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                                }
                            }

                            // 上传电子照片
                            var aistyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                            var effectno = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                            var taskname = GlobalInfo.get_plat_style_taskname(new List<string>() { aistyle });

                            if (PlatHelper.GetEPhotoQr(
                                    FileNameHelper.GetFmtName("{mergename}", "", glbinfo),
                                        result.arguments[0].taskUid,
                                        GlobalInfo.plat_is_screen_hor,
                                        hecMergePath,
                                        "",
                                        taskname,
                                        Guid.NewGuid().ToString(),
                                        aistyle,
                                        effectno,
                                        true,
                                        out var photo_url,
                                        out qr,
                                        out ex_str,
                                        out string philink1,
                                        out string phonum1
                                    )
                                )
                            {
                                if (ModelsServer.Step_Watch.Success_AI_2_Mode2_Result_Epho_CommitLast(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum1, philink1, "提交最终电子相册成功") == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                                // 自动视频合成的结果等待及下载
                                if (glbinfo.SecondAIIsVideo)
                                {
                                    curr_print_path = print_path;
                                    curr_secaigroupid = glbinfo.SecondAIGroupID;

                                    try
                                    {
                                        ModelsServer.Step_Watch.ShowTask_AI2_Video(FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                                        WaitAI2_Video(glbinfo, qr, curr_print_path, curr_secaigroupid, FileNameHelper.GetFmtName("{mergename}", "", glbinfo), print_path, small_path, cfginfo, out rstGlbinfo);
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error(ex);
                                        ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_WaitVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai视频结果超时，超过了15分钟");
                                    }
                                }
                                // The e-photo context for curr_group_uid must exist whether or not
                                // a video was awaited; otherwise the step fails and Check returns
                                // false.
                                if (!GlobalInfo.ephonum_info_dict.ContainsKey(glbinfo.curr_group_uid))
                                {
                                    Loger.error("二次ai完成后，未找到相关上下文，无法继续视频和ar的相关判断");
                                    ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_Wait2(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum1, philink1, "二次ai完成后，未找到相关上下文，无法继续视频和ar的相关判断");
                                    rstGlbinfo = glbinfo;
                                    return false;
                                }
                            }
                            else
                            {
                                ModelsServer.Step_Watch.Failed_AI_2_Mode2_Result_Epho_CommitLast(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), phonum1, philink1, "提交最终电子相册成失败");
                                rstGlbinfo = glbinfo;
                                return false;
                            }

                            if (GlobalInfo.mergename_global_dict.Values.FirstOrDefault(t => t.SecondAIGroupID == result?.arguments[0].taskUid) != null)
                            {
                                GlobalInfo.mergename_global_dict.Values.FirstOrDefault(t => t.SecondAIGroupID == result?.arguments[0].taskUid).ContextProcessState = ContextProcessState.LayoutMergeDone;
                            }
                            UI_INST.do_events(new do_event_info
                            {
                                do_event = eventtype.event_ext,
                                do_event_delay = 50,
                                do_event_param = new param_info
                                {
                                    target_uicode = "hist-lst"
                                },
                                event_ext_name = "reload_hist_data"
                            });
                        }
                        else
                        {
                            if (FileNameHelper.GetFmtName("{mergename}", "", glbinfo) == FileNameHelper.GetFmtName("{mergename}", "", glbinfo))
                            {
                                UI_INST.do_events(new do_event_info
                                {
                                    do_event = eventtype.add_page,
                                    do_event_param = new param_info
                                    {
                                        target_uicode = "page-default"
                                    }
                                });
                            }
                        }
                    }
                    else
                    {
                        Step_Watch.Failed_AI_2_Mode2_Result_Upload(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), small_path, "上传失败");
                        rstGlbinfo = glbinfo;
                        PlatHelper.CompleteForegroundSecondAiFastPath(glbinfo.SecondAIGroupID);
                        return false;
                    }
                }
            }
            // Reached only when no earlier return fired, which includes sessions that are not
            // second-AI at all. Sends "SecondAItrue" then "False" to the child process, again
            // without awaiting the writes.
            try
            {
                // 将字符串转换为字节数组
                string secondAI = "SecondAItrue";
                byte[] data = Encoding.UTF8.GetBytes(secondAI);

                // 发送数据到子程序
                BackgroundTaskManager._stream?.WriteAsync(data, 0, data.Length);

                // 继续发送第二条指示信息
                data = Encoding.UTF8.GetBytes("False");
                BackgroundTaskManager._stream?.WriteAsync(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            rstGlbinfo = glbinfo;
            return true;
        }


        /// <summary>
        /// Waits up to 15 minutes for an .mp4 result with the given task uid, downloads it to a
        /// video\ai2 path derived from print_path, and reloads the history list. Returns false
        /// after a Step_Watch failure report when the task vanishes, times out, brings a blank URL
        /// or no file, or is cancelled.
        /// </summary>
        private static bool WaitAI2_Video(
        GlobalInfoInst glbinfo,
        string outphotoNumb,
        string curr_printPath,
        string curr_secondAiTaskUid,
        string curr_mergename,
        string print_path,
        string small_path,
        AppLockInfo cfginfo,
        out GlobalInfoInst rstGlbinfo)
        {

            rstGlbinfo = null;
            // 开始等待AI合成的视频结果出来
            var beforeWait = DateTime.Now;

            // The list is cleared first, so only results that arrive after this call can end the
            // wait. An earlier .mp4 result for the same uid, such as one Check has just
            // downloaded, cannot end it at once.
            glbinfo.SecondAIResult.Clear();
            // result会丢，需要全局取，导致需要多次检测
            while (glbinfo != null && glbinfo.SecondAIResult.Find(t => t.arguments[0].data.ImgUrl.ToLower().EndsWith(".mp4") && t.arguments[0].taskUid == curr_secondAiTaskUid) == null && (DateTime.Now - beforeWait < TimeSpan.FromMinutes(15)))
            {
                Thread.Sleep(1000 * 1);
                // glbinfo is replaced each second by the entry found by merge name. If that lookup
                // returns null, the loop stops and the task is reported as possibly no longer
                // valid.
                glbinfo = GlobalInfo.GetGlobalInfoByMergeName(curr_mergename);

            }

            if (glbinfo == null)
            {
                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_WaitVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "该任务可能已经失效");
                Loger.error("二次ai视频合成异常，该任务可能已经失效:" + print_path);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("该任务可能已经失效：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                rstGlbinfo = glbinfo;
                return false;
            }

            // LastOrDefault takes the most recently added matching .mp4 result.
            var result = glbinfo.SecondAIResult.LastOrDefault(t => t.arguments[0].data.ImgUrl.ToLower().EndsWith(".mp4") && t.arguments[0].taskUid == curr_secondAiTaskUid);

            string video_url = "";

            if (result == null)
            {
                // 报等待超时
                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_WaitVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai视频结果超时，超过了15分钟");
                Loger.error("二次ai视频合成超时，没有等到结果:" + print_path);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("二次ai视频合成超时：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));

                rstGlbinfo = glbinfo;
                return false;
            }
            else
            {
                Loger.info("二次ai视频合成成功，等到了结果:" + print_path + "," + result.arguments[0].taskUid);
                video_url = result.arguments[0]?.data?.ImgUrl;

                if (!string.IsNullOrWhiteSpace(video_url))
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("二次ai视频合成成功：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                    if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_WaitVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai视频结果成功：" + video_url) == 2)
                    {
                        Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                        rstGlbinfo = glbinfo;
                        return false;
                    }
                }
                else
                {
                    ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_WaitVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "等待二次ai视频结果失败，收到了空的链接地址");
                    rstGlbinfo = glbinfo;
                    return false;
                }
            }


            // For example, ...\merge-print\g1-1.jpg becomes ...\video\ai2\g1-1.mp4. download_mp4_2
            // applies its own merge-video and .jpg rewrites to this value, which find nothing to
            // change. It therefore downloads to save_path itself, and the check below tests that
            // file.
            var save_path = print_path.Replace(".jpg", ".mp4").Replace(".JPG", ".mp4").Replace(@"\merge-print\", @"\video\ai2\");
            FileNameHelper.CheckDir(save_path);
            // Deleting first makes the existence check below reflect this download only.
            StaticTool.Try_Delete(save_path, 3, 500);
            // The file is written only when aivideo_download_enable is set. Otherwise the check
            // below fails and the video download is reported as failed.
            download_mp4_2(
                outphotoNumb,
                video_url, cfginfo, glbinfo, save_path);
            if (File.Exists(save_path))
            {
                if (ModelsServer.Step_Watch.Success_AI_2_Mode1_Result_DownloadVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), video_url, save_path, "下载二次ai视频结果视频成功：" + video_url) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    rstGlbinfo = glbinfo;
                    return false;
                }
            }
            else
            {
                ModelsServer.Step_Watch.Failed_AI_2_Mode1_Result_DownloadVideo(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), video_url, "下载二次ai视频结果视频失败：" + video_url);
                rstGlbinfo = glbinfo;
                return false;
            }
            UI_INST.do_events(new do_event_info
            {
                do_event = eventtype.event_ext,
                do_event_delay = 50,
                do_event_param = new param_info
                {
                    target_uicode = "hist-lst"
                },
                event_ext_name = "reload_hist_data"
            });

            return true;

        }


        /// <summary>
        /// Downloads a video result only when AI video download is enabled, or when the album's
        /// style needs local editing. Otherwise nothing is written, and the caller's File.Exists
        /// check on the merge-video path fails.
        /// </summary>
        private static void download_mp4(string resultURL, AppLockInfo cfginfo, GlobalInfoInst glbinfo, string print_path)
        {
            // 下载结果视频，此处需要处理是否下载视频的逻辑，如果是的话则接下来需要处理下载的路径
            var aigcMode = cfginfo.aivideo_download_enable;
            // The e-photo record is fetched with the indexer by curr_ephoto_phonumb, so a missing
            // key throws to Check. Its AiStyle decides, through aivideo_need_local_edit, whether
            // the video is kept even when video download is off.
            var model = GlobalInfo.ephonum_info_dict[glbinfo.curr_ephoto_phonumb];
            var needSaveVideo = PhotoApp.ModelsServer.Step_VideoMaker.aivideo_need_local_edit(model.AiStyle);
            if (aigcMode || needSaveVideo)
            {
                // 替换文件后缀名
                string pt = System.Text.RegularExpressions.Regex.Replace(print_path.Replace(@"\merge-print\", @"\merge-video\"), ".jpg", ".mp4", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                // pt follows the same rewrite Check uses for mp4_path: \merge-print\ becomes
                // \merge-video\, and .jpg becomes .mp4 in any letter case. Check's existence test
                // therefore looks at this file. On success the AR2 video element is pointed at it.
                FileNameHelper.CheckDir(pt);
                DownloadImageAsync(resultURL, pt);
                if (File.Exists(pt))
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功下载了二次AI视频：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                    UI_INST.do_events(new List<do_event_info>()
                    {
                        new do_event_info
                        {
                            do_event = eventtype.update_img_source,
                            do_event_param = new param_info
                            {
                                target_uicode = "print-curr_slt_printtmplt-ar2-video",
                                val_img_path = pt

                            },
                        }
                    });
                }
                else
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("下载二次AI视频失败：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                }
            }
        }

        /// <summary>
        /// Same download and display steps as download_mp4, but gated only on
        /// aivideo_download_enable, with no style lookup.
        /// </summary>
        private static void download_mp4_2(string outphotoNumb, string resultURL, AppLockInfo cfginfo, GlobalInfoInst glbinfo, string print_path)
        {
            // 下载结果视频，此处需要处理是否下载视频的逻辑，如果是的话则接下来需要处理下载的路径
            var aigcMode = cfginfo.aivideo_download_enable;
            if (aigcMode)
            {
                string pt = System.Text.RegularExpressions.Regex.Replace(print_path.Replace(@"\merge-print\", @"\merge-video\"), ".jpg", ".mp4", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                FileNameHelper.CheckDir(pt);
                DownloadImageAsync(resultURL, pt);
                if (File.Exists(pt))
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功下载了二次AI视频：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                    UI_INST.do_events(new List<do_event_info>()
                    {
                        new do_event_info
                        {
                            do_event = eventtype.update_img_source,
                            do_event_param = new param_info
                            {
                                target_uicode = "print-curr_slt_printtmplt-ar2-video",
                                val_img_path = pt

                            },
                        }
                    });
                }
                else
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("下载二次AI视频失败：") + FileNameHelper.GetFmtName("{mergename}", "", glbinfo));
                }
            }
        }


        /// <summary>
        /// Uploads chosen layers of the result view and returns their URLs and type names in
        /// matching order. A layer qualifies when it is visible and has an existing file, and
        /// either its ext_1 is face or color or its uicode is bg-pho-tmplate. Types are renamed,
        /// face to emoji and color to brush, while others keep ext_1. Failed uploads are skipped
        /// silently, and the result is true in every case.
        /// </summary>
        private static bool get_parts_of_resultimg(
            string epho_num,
            PhotoMakerInfo item_make_info,
            out List<string> img_parts,
            out List<string> img_parts_type
        )
        {
            img_parts = new List<string>();
            img_parts_type = new List<string>();

            // 获取结果图中可拆分出来的各部分内容
            var v = item_make_info.view;
            var ui_list_final = StaticTool.SearchObjectsWithAttribute<uiitem_base>(v);
            var ele_list = ui_list_final.Where(a => a.visible == true
                                                    && !string.IsNullOrWhiteSpace(a.file_path)
                                                    && File.Exists(a.file_path) &&
                                                            (StaticTool.ValStr(a.ext_1) == "face" || StaticTool.ValStr(a.ext_1) == "color" || a.uicode == "bg-pho-tmplate")
                                                            ).ToList();

            foreach (var item in ele_list)
            {

                string qr = "";
                string ex_str = "";
                // 上传结果
                var localtype = item.ext_1;
                if (localtype == "face") localtype = "emoji";
                else if (localtype == "color") localtype = "brush";
                // Names look like emoji-<epho_num>-<32 hex digits>.png; the GUID with its dashes
                // removed keeps every upload name distinct.
                var filetmpname = localtype + "-" + epho_num + "-" + Guid.NewGuid().ToString().Replace("-", string.Empty) + ".png";
                var ret = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                                          GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, item.file_path, filetmpname,
                                          true, false, 1, 1, 100L, out qr, out ex_str, false, false);
                if (ret)
                {
                    img_parts.Add(qr);
                    img_parts_type.Add(localtype);
                }
            }
            bool rst = true;
            return rst;
        }

        /// <summary>
        /// Downloads the second-AI image to print_path, optionally overlaying a border first,
        /// copies the image to small_path and returns the URL to treat as the result. The config
        /// key ai2-final-border-force-add-type chooses the border: 1 reads a path stored under
        /// {mergename}-final-border-force-add-imgfile in GlobalInfo.key_val_dict, and 2 uses
        /// cache-cfg\ai2.border.png. Any other value, or a missing border file, downloads straight
        /// to print_path.
        /// </summary>
        private static string DownloadImage_Print_And_Small_WithCheckBorder(GlobalInfoInst ginfo, string resultURL, string print_path, string small_path)
        {
            try
            {
                bool needForceCheck = false;
                var forceAddBorderType = StaticTool.ValInt(CfgHelper.GetCommonSetVal("ai2-final-border-force-add-type", "0"));
                string tempFilePath = "";
                if (forceAddBorderType == 1)
                {
                    var forceAddBorderInfoKey = FileNameHelper.GetFmtName("{mergename}-final-border-force-add-imgfile", "", ginfo);
                    tempFilePath = StaticTool.Get(GlobalInfo.key_val_dict, forceAddBorderInfoKey);
                    needForceCheck = true;
                }
                else if (forceAddBorderType == 2) // 从全局配置得到边框路径
                {
                    tempFilePath = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\ai2.border.png";
                    needForceCheck = true;
                }
                if (needForceCheck && File.Exists(tempFilePath))
                {
                    // 使用Image和Graphics类进行图像处理
                    string tmp_img_path = AppDomain.CurrentDomain.BaseDirectory + "cache" + @"\" + Guid.NewGuid().ToString();
                    FileNameHelper.CheckDir(tmp_img_path);
                    DownloadImageAsync(resultURL, tmp_img_path);
                    bool rs;
                    try
                    {
                        // Reading the bytes into a MemoryStream lets image1 be saved back over
                        // tmp_img_path; Image.FromFile would keep that file locked while the image
                        // is open. The border image is stretched over the whole result, whatever
                        // its own size.
                        using (MemoryStream imageData = new MemoryStream(File.ReadAllBytes(tmp_img_path)))
                        using (System.Drawing.Image image1 = System.Drawing.Image.FromStream(imageData))
                        using (System.Drawing.Image image2 = System.Drawing.Image.FromFile(tempFilePath))
                        using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image1))
                        {
                            // 设置插值算法和平滑模式以提高图像质量
                            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                            // 将第二张图片绘制到第一张图片上
                            g.DrawImage(image2, new System.Drawing.RectangleF(0, 0, image1.Width, image1.Height), new System.Drawing.RectangleF(0, 0, image2.Width, image2.Height), System.Drawing.GraphicsUnit.Pixel);

                            // 将图片保存到输出
                            image1.Save(tmp_img_path);
                        }

                        string filetmpname = "", ex_str2 = "";
                        // 上传图片
                        var filetmpname2 = print_path.Split('\\').Last();
                        // The bordered image is uploaded under print_path's file name, and its URL
                        // replaces resultURL only when the upload succeeds.
                        var upload_rcd2 = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                                                         GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, tmp_img_path, filetmpname2,
                                                         true, false, 1, 1, 100L, out filetmpname, out ex_str2, false, false);
                        if (!upload_rcd2)
                        {
                            Loger.error("二次ai后附加边框的图片上传失败：" + tmp_img_path);
                        }
                        else
                        {
                            // 使用带边框的新图片
                            resultURL = filetmpname;
                        }
                    }
                    catch (Exception ex)
                    {
                        // If drawing or uploading throws, the unbordered download is still moved
                        // to print_path below.
                        Loger.error("二次ai强制边框附加失败，仍然使用原二次ai图。异常信息：" + ex);
                    }

                    // 从缓存移动到打印路径，失败时清理临时文件
                    rs = StaticTool.Try_Move_To(tmp_img_path, print_path, 3, 500);
                    // When the move fails, the temporary file is deleted. Whether the step counts
                    // as done is decided by the caller's existence check on print_path.
                    if (!rs)
                    {
                        Loger.error($"[空白图片优化-3] AI打印图临时文件移动失败: {tmp_img_path} -> {print_path}");
                        try
                        {
                            if (System.IO.File.Exists(tmp_img_path))
                                System.IO.File.Delete(tmp_img_path);
                        }
                        catch (Exception ex)
                        {
                            Loger.error($"[P4-2修复] AI临时文件删除失败: {tmp_img_path}, 错误: {ex}");
                        }
                    }
                    else if (!System.IO.File.Exists(print_path))
                    {
                        Loger.error($"[空白图片优化-3] AI打印图移动成功但目标文件不存在: {print_path}");
                    }
                }
                else
                {
                    DownloadImageAsync(resultURL, print_path);
                }

                // 复制一份作为小图
                if (File.Exists(print_path)) File.Copy(print_path, small_path, overwrite: true);
                // Returns the bordered upload's URL when one was made, otherwise the URL passed
                // in. The catch below returns the value held at the time of the exception.
                return resultURL;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return resultURL;
            }


        }

        /// <summary>
        /// Releases the second-AI bookkeeping for one photo once it is done. Only a result whose
        /// uid is still in the back list leads to an automatic print.
        /// </summary>
        internal static void AfterPhotoDone(do_event_info ev_info, GlobalInfoInst glbinfo, PhotoMakerInfo item_make_info)
        {
            SecondAIResultModel curr_result = null;
            // When Check recorded this print path, the matching result and the path entry are both
            // removed, so neither can be matched again. If no result with that uid is present,
            // Remove gets null and the list is unchanged.
            if (glbinfo.SecondCheckAI.Keys.Contains(item_make_info.print_path))
            {
                curr_result = glbinfo.SecondAIResult.Find(t => t.arguments[0].taskUid == glbinfo.SecondCheckAI[item_make_info.print_path]);
                glbinfo.SecondAIResult.Remove(curr_result);
                glbinfo.SecondCheckAI.Remove(item_make_info.print_path);
            }

            // For a uid still in the back list, the uid is removed and events_after_done is
            // cleared. When AutoPrintCountBackground is positive, a background print is also
            // queued under the small image's name without extension: ...\g1-1.jpg queues g1-1.
            if (glbinfo.SecondAIGroupIDBackList.Contains(curr_result?.arguments[0].taskUid))
            {
                glbinfo.SecondAIGroupIDBackList.Remove(curr_result?.arguments[0].taskUid);
                var cfginfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                if (cfginfo.AutoPrintCountBackground > 0)
                {
                    var filename_noext = Path.GetFileNameWithoutExtension(item_make_info.small_path);
                    BackgroundTaskManager.AddPrintTask(filename_noext);
                }
                ev_info.events_after_done = null;
            }
        }
        /// <summary>
        /// Callers check File.Exists right after this call, so their success paths depend on the
        /// file being in place when it returns.
        /// </summary>
        private static void DownloadImageAsync(string url, string localPath)
        {
            ServerVersionHelper.DownloadFileAsync(url, localPath);
        }

        #region 辅助 ai2 相关的逻辑

        /// <summary>
        /// Resets every second-AI field on the given instance, or on GlobalInfo.Instance when none
        /// is given. Lists and the map are replaced with new empty ones rather than cleared, so
        /// anyone still holding the old collections keeps their contents. Returns false only when
        /// an exception occurs.
        /// </summary>
        internal static bool do_ext_empty_secondai(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                glbinfo.SecondAIGroupID = string.Empty;
                glbinfo.SecondAIGroupIDBackList = new List<string>();
                glbinfo.SecondaiID = 0;
                glbinfo.SecondAIIsFirstResult = false;
                glbinfo.SecondAIResult = new List<SecondAIResultModel>();
                glbinfo.SecondAIStyleID = 0;
                glbinfo.SecondAISucces = false;
                glbinfo.SecondCheckAI = new Dictionary<string, string>();
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        // 合成前景图（AI图按布局渲染）并与背景图一起上传，再向平台提交二次合成请求
        private static bool GetBGandIMG(do_event_info ev_info, out string rsturl, GlobalInfoInst glbinfo = null)
        {
            // Returns true only once the clienttasklist request succeeds; the AI result itself
            // arrives later and is polled for by Check. Every failure and every exception is
            // reported through Step_Watch and yields false.
            rsturl = "";
            try
            {
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                param_info param = ev_info.do_event_param;
                bool isMerge = ev_info.do_event_param.apiname == "is-merge-result";
                var target_uicode = FileNameHelper.GetFmtName(param.target_uicode, "", glbinfo);
                uiitem_base target_ele = null;
                // The target is looked up in UI_INST_Uwp's uicode map whatever GlobalInfo.IsUwp
                // says. A missing uicode is reported as a failed composite.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                {
                    Step_Watch.Failed_AI_2_Mode1_Phomaker(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成失败，因为缺失组件：" + target_uicode);
                    return false;
                }
                else
                    target_ele = UI_INST_Uwp.uielement_uiitem_uicode_item[target_uicode].FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(param.val))
                {
                    // param.val is a colon-separated path of child indexes walked down from the
                    // target. For "0:2" the target becomes its first child, then that child's
                    // third child. An index past the current children is skipped, and the next
                    // index applies to the same element.
                    int[] tmp_int_index_arr = param.val.Split(':').Select(a => StaticTool.ValInt(a)).ToArray();
                    if (tmp_int_index_arr.Length > 0)
                    {
                        var ii = 0;
                        while (true)
                        {
                            if (ii > tmp_int_index_arr.Length - 1)
                                break;
                            // 一次增加一条索引
                            if (target_ele.ele_childs != null && !(tmp_int_index_arr[ii] > target_ele.ele_childs.Count - 1))
                            {
                                var tmp_ele_list = target_ele.ele_childs.ToArray();
                                if (tmp_int_index_arr[ii] > tmp_ele_list.Length - 1) break;
                                target_ele = tmp_ele_list[tmp_int_index_arr[ii]];
                            }
                            ii++;
                        }

                    }
                }
                var src_view = target_ele;
                // 深拷贝(树结构)目标元素
                var json_str = ImgHelper.ToJsonStr(src_view, Formatting.None, 3);
                var v = JsonConvert.DeserializeObject<uiitem_base>(json_str);

                var tmp_dict = new Dictionary<string, uiitem_base>();
                List<uiitem_base> tmp_list = null;
                if (!GlobalInfo.IsUwp)
                {
                    tmp_list = UI_INST.uielement_uiitem.Values.ToList();
                }
                else
                {
                    tmp_list = UI_INST_Uwp.uielement_uiitem.Values.ToList();
                }
                // tmp_dict maps uicode to the live element, taken from UI_INST or UI_INST_Uwp
                // depending on GlobalInfo.IsUwp. A later element with the same uicode overwrites
                // an earlier one.
                foreach (var item in tmp_list)
                    tmp_dict[item.uicode] = item;
                var final_list = new List<uiitem_base>();
                // FindItem flattens the copy in pre-order, parent before children. The AI-layer
                // and background lookups below depend on that order.
                FindItem(v, ref final_list);
                var tmp_type = final_list.First().GetType();
                // Properties come from the first item's runtime type. Only public read-write
                // properties whose type is String, Int32, Int64, Double, Boolean or Single are
                // copied back from the live element with the same uicode.
                var tmp_props = tmp_type.GetProperties();
                var types = new[] { "string", "int32", "int64", "double", "bool", "float", "boolean", "single" };
                foreach (var item in final_list)
                {
                    item.render_type = 0;
                    if (item.ele_childs != null)
                    {
                        // Child image layers with a normal file path are dropped when their
                        // formatted file does not exist; all other children are kept.
                        item.ele_childs = item.ele_childs.Where(a => !(a.layer_type == layertype.Img && a.bg_img_file_type == bg_img_file_type.file_path_normal) ||
                                                                         File.Exists(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(StaticTool.ValStr(a.file_path), "", glbinfo)))).ToList();
                    }
                    if (tmp_dict.ContainsKey(item.uicode) && tmp_dict[item.uicode] != null)
                    {
                        foreach (var item2 in tmp_props)
                        {
                            if (item2.GetSetMethod() == null
                                || item2.GetGetMethod() == null
                                || !types.Contains(item2.PropertyType.Name.ToLower()))
                                continue;
                            item2.SetValue(item, item2.GetValue(tmp_dict[item.uicode]));
                        }
                    }
                    // Print-only overrides: corners are removed where requested, and items hidden
                    // for printing become invisible.
                    if (item.is_remove_corner_when_prt)
                    {
                        item.corner = 0d;
                    }
                    if (item.is_hide_when_prt)
                    {
                        item.visible = false;
                    }
                    #region SDK对应的打印效果页面的部分元素特殊属性处理
                    item.enable_img_decode_scl = false;
                    #endregion SDK对应的打印效果页面的部分元素特殊属性处理
                    // correct_relative_location runs first. Then the relative anchors are cleared
                    // and the init values set to -1, so only the corrected absolute layout
                    // remains.
                    UI_INST.correct_relative_location(item);
                    #region 挪位不挪大小，坐标需要正确，不然会导致实际结果输出周边有白色漏区
                    item.relative_info_left = null;
                    item.relative_info_top = null;
                    item.relative_info_right = null;
                    item.relative_info_bottom = null;
                    item.relative_info_width = null;
                    item.relative_info_height = null;
                    item.left_init = -1;
                    item.top_init = -1;
                    item.width_init = -1;
                    item.height_init = -1;
                    #endregion 挪位不挪大小，坐标需要正确，不然会导致实际结果输出周边有白色漏区
                    // Images whose file type is not a plain path get their resolved path from
                    // GetBgImgPath and are switched to a plain path.
                    if (item.layer_type == layertype.Img && item.bg_img_file_type != bg_img_file_type.file_path_normal)
                    {
                        item.file_path = UI_INST.GetBgImgPath(item);
                        item.bg_img_file_type = bg_img_file_type.file_path_normal;
                    }
                    // Each copied item gets a fresh id and is locked against move, rotate, scale
                    // and delete.
                    item.id = Guid.NewGuid().ToString();

                    item.can_move = false;
                    item.can_rotate = false;
                    item.can_scale = false;
                    item.can_delete = false;

                    // 取消默认文字元素的默认内容
                    if (item.layer_type == layertype.TextInput)
                    {
                        // Text inputs become insert-only vector text. A text still equal to the
                        // default stored for its file_path key is blanked.
                        item.layer_type = layertype.input_vectorlib_onlyinsert;
                        if (UC_TextSelect.default_text_dict.ContainsKey(StaticTool.ValStr(item.file_path)) && item.text == UC_TextSelect.default_text_dict[StaticTool.ValStr(item.file_path)])
                            item.text = "";
                    }
                    item.effect_name = "";
                }

                // 找到AI图所在的布局元素
                var curr_img_path_ele = final_list.Find(t => t.file_path != null && t.file_path.Contains(@"{cache-dir-name}\ai"));
                // The AI layer is the first item whose raw file_path contains {cache-dir-name}\ai.
                // The canvas takes its size from the item just before it in pre-order. If no item
                // matches, or the match is the first item, these lookups throw and the outer catch
                // reports a failed composite.
                var curr_img_path_ele_index = final_list.FindIndex(t => t.file_path != null && t.file_path.Contains(@"{cache-dir-name}\ai"));
                // 拿到AI合成的图
                var tmpCurrAIfile = FileNameHelper.GetFmtName(curr_img_path_ele.file_path, "", glbinfo);
                var bitmap = new BitmapImage(new Uri(tmpCurrAIfile, UriKind.RelativeOrAbsolute));

                // 画布尺寸取AI图前一个元素（背景）的尺寸
                var width = (int)final_list[curr_img_path_ele_index - 1].width;
                var height = (int)final_list[curr_img_path_ele_index - 1].height;

                // AI图在画布上的目标区域
                var rect = new System.Windows.Rect(curr_img_path_ele.left, curr_img_path_ele.top, curr_img_path_ele.width, curr_img_path_ele.height);
                var angle = curr_img_path_ele.render_rotate_angle;
                // Scale and rotation pivot on the AI rectangle's centre: left 100, top 50, width
                // 400 and height 600 give a centre of (300, 350). The group applies the scale
                // before the rotation.
                var center = new System.Windows.Point(rect.X + rect.Width / 2, rect.Y + rect.Height / 2);

                var markDrawing = new DrawingVisual();
                using (DrawingContext dc = markDrawing.RenderOpen())
                {
                    dc.DrawRectangle(Brushes.Transparent, null, new System.Windows.Rect(0, 0, width, height));

                    TransformGroup transform = new TransformGroup();
                    // 水平垂直缩放
                    transform.Children.Add(new ScaleTransform(curr_img_path_ele.render_scale_x, curr_img_path_ele.render_scale_y, center.X, center.Y));
                    // 旋转
                    transform.Children.Add(new RotateTransform(angle, center.X, center.Y));
                    dc.PushTransform(transform);

                    dc.DrawImage(bitmap, rect);
                    dc.Pop();
                }

                // Rendered at 96 DPI, where one WPF unit is one pixel, at the background's width
                // and height, then encoded as PNG so the area around the AI image stays
                // transparent.
                RenderTargetBitmap rt11 = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
                rt11.Render(markDrawing);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(rt11));
                // The foreground path is the AI file path with every "ai" substring replaced by
                // "secondai" and ".jpg" replaced by ".png".
                var fg_print_path = tmpCurrAIfile.Replace("ai", "secondai").Replace(".jpg", ".png");


                // 确保目录存在
                try
                {
                    var dirPath = Path.GetDirectoryName(fg_print_path);
                    if (dirPath != null && !Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                }
                catch (Exception ex)
                {
                    Step_Watch.Failed_AI_2_Mode1_Phomaker(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成发生了异常：" + ex.Message);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("照片合成异常!") + ex.Message);
                    Loger.error("照片合成异常!" + ex);
                    return false;
                }

                // FileMode.Create overwrites any earlier foreground at the same path.
                using (FileStream fs = new FileStream(fg_print_path, FileMode.Create))
                {
                    encoder.Save(fs);
                }


                if (Step_Watch.Success_AI_2_Mode1_Phomaker(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fg_print_path, "合成成功：" + fg_print_path) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    return false;
                }
                // 上传前景图
                string tmp_merge_qr_url = "", ret_uri = "";

                // Both uploads are named INIT- plus the local file name. A failed upload or a
                // blank URL is reported, filed as an upload diagnostic against target_uicode, and
                // shown to the user.
                var filetmpname = "INIT-" + fg_print_path.Split('\\').Last();
                Loger.info($"[二次AI] 开始上传前景图到七牛云: {filetmpname}");
                var bRet = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                                           GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, fg_print_path, filetmpname,
                                           true, false, 1, 1, 100L, out tmp_merge_qr_url, out ret_uri, false, false);
                if (!bRet || string.IsNullOrWhiteSpace(tmp_merge_qr_url))
                {
                    Step_Watch.Failed_AI_2_Mode1_Upload_ForeImg(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fg_print_path, "上传失败：" + fg_print_path);
                    var apiError = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.QiniuUploadFailed,
                        ErrorMessage = $"二次AI前景图上传七牛云失败：{filetmpname}，错误：{ret_uri}",
                        Severity = ApiErrorType.QiniuUploadFailed.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager_Ai_2.GetBGandIMG",
                        ApiUrl = GlobalInfo.qiniu_url,
                        UserFriendlyMessage = "图片上传失败，请检查网络连接后重试！"
                    };
                    Step_Watch.Report_Error_InGroup(target_uicode, apiError);
                    Loger.error(apiError.ErrorMessage);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(apiError.UserFriendlyMessage));
                    return false;
                }
                if (Step_Watch.Success_AI_2_Mode1_Upload_ForeImg(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fg_print_path, tmp_merge_qr_url, "上传成功：" + fg_print_path) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    return false;
                }
                // 上传背景图
                string tmp_bg_url = "", ret_uri_bg = "";
                // The background file belongs to the layout item just before the AI layer, the
                // same item that set the canvas size.
                filetmpname = "INIT-" + final_list[curr_img_path_ele_index - 1].file_path.Split('\\').Last();
                Loger.info($"[二次AI] 开始上传背景图到七牛云: {filetmpname}");
                bRet = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket,
                                       GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url, final_list[curr_img_path_ele_index - 1].file_path, filetmpname,
                                       true, false, 1, 1, 100L, out tmp_bg_url, out ret_uri_bg, false, false);
                if (!bRet || string.IsNullOrWhiteSpace(tmp_bg_url))
                {
                    Step_Watch.Failed_AI_2_Mode1_Upload_BackImg(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fg_print_path, "上传失败：" + fg_print_path);
                    var apiError = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.QiniuUploadFailed,
                        ErrorMessage = $"二次AI背景图上传七牛云失败：{filetmpname}，错误：{ret_uri_bg}",
                        Severity = ApiErrorType.QiniuUploadFailed.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager_Ai_2.GetBGandIMG",
                        ApiUrl = GlobalInfo.qiniu_url,
                        UserFriendlyMessage = "背景图片上传失败，请检查网络连接后重试！"
                    };
                    Step_Watch.Report_Error_InGroup(target_uicode, apiError);
                    Loger.error(apiError.ErrorMessage);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(apiError.UserFriendlyMessage));
                    return false;
                }
                if (Step_Watch.Success_AI_2_Mode1_Upload_BackImg(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), fg_print_path, tmp_bg_url, "上传失败：" + fg_print_path) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    return false;
                }

                var resultstytype = glbinfo.SecondaiID;
                // The request carries SecondaiID as id. Its two arrays pair $fg_img$ with the
                // foreground URL and $bg_img$ with the background URL by position.
                var second_ai_request = new
                {
                    id = resultstytype,
                    image_node_config =
                    new[] { "$fg_img$", "$bg_img$" },
                    image_node_config_value =
                    new[] { tmp_merge_qr_url, tmp_bg_url }
                };

                var ai_ret_json_str = JsonConvert.SerializeObject(second_ai_request, Formatting.Indented);
                string ret_uri2 = "";
                Loger.info_detail_group("API-" + PlatHelper.url_Post_device_clienttasklist, "准备向平台发送（二次AI接口）：" + ai_ret_json_str);
                PlatHelper.PostCommonWithRetry(PlatHelper.url_Post_device_clienttasklist, ai_ret_json_str, glbinfo.curr_group_uid, out ret_uri2, "clienttasklist");
                // Success needs a non-blank response that contains "success".
                if (string.IsNullOrWhiteSpace(ret_uri2) || !ret_uri2.Contains("success"))
                {
                    Step_Watch.Failed_AI_2_Mode1_CallClienttasklist(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), ai_ret_json_str, ret_uri2, "请求二次合成失败：" + fg_print_path);
                    var apiError = new ApiErrorDiagnostics
                    {
                        ErrorType = ApiErrorType.ApiRequestFailed,
                        ErrorMessage = $"二次AI请求平台失败：SecondaiID={glbinfo.SecondaiID}, Response={ret_uri2}",
                        Severity = ApiErrorType.ApiRequestFailed.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager_Ai_2.GetBGandIMG",
                        ApiUrl = PlatHelper.url_Post_device_clienttasklist,
                        RequestBody = ai_ret_json_str,
                        ResponseBody = ret_uri2,
                        UserFriendlyMessage = "二次AI请求失败，请稍后重试或联系客服！"
                    };
                    Step_Watch.Report_Error_InGroup(target_uicode, apiError);
                    Loger.error(apiError.ErrorMessage);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(apiError.UserFriendlyMessage));
                    return false;
                }
                if (Step_Watch.Success_AI_2_Mode1_CallClienttasklist(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), ai_ret_json_str, ret_uri2, "请求二次合成成功：" + fg_print_path) == 2)
                {
                    Loger.info(FileNameHelper.GetFmtName("{mergename}", "", glbinfo) + " 任务被取消了，不再继续执行");
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Step_Watch.Failed_AI_2_Mode1_Phomaker(FileNameHelper.GetFmtName("{mergename}", "", glbinfo), "合成时异常：" + ex.Message);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_Error, PepeLang.trans("照片合成异常!") + ex.Message);
                Loger.error("照片合成异常!" + ex);
                return false;
            }
        }


        /// <summary>
        /// Appends the item and then its descendants depth-first, so rstlst ends up in pre-order.
        /// The list is passed by ref but is only ever appended to.
        /// </summary>
        private static void FindItem(uiitem_base it, ref List<uiitem_base> rstlst)
        {
            rstlst.Add(it);
            if (it.ele_childs != null)
            {
                foreach (var child in it.ele_childs)
                    FindItem(child, ref rstlst);
            }
        }

        /// <summary>
        /// For second-AI sessions whose style JSON contains "delPhotoFrame":true, hides the layers
        /// marked for final removal in the selected layout, plus the bd-pho-tmplate item. Any
        /// exception, such as an unknown style key or a layout index out of range, is logged, and
        /// items already hidden stay hidden.
        /// </summary>
        internal static void RemoveBorder(GlobalInfoInst glbinfo, uiitem_base it)
        {
            try
            {
                // 隐藏边框
                if (!IsSecondAi(glbinfo))
                    return;
                var style = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                if (string.IsNullOrWhiteSpace(style))
                    return;// 无风格时不处理

                var hasdelPhotoFrame = DataCache.StyleId_JsonEle_Dict[style].ToString().Contains(@"""delPhotoFrame"":true");
                if (!hasdelPhotoFrame)
                    return;// 风格显示边框
                // 删除边框
                var ids_to_remove = new List<string>();
                // selno is slt-effect-no minus one and picks the layout from the style's
                // lst_layout. Ids of elements whose finalDel is "1" are collected, and view items
                // whose plat_id matches one of them are hidden.
                var selno = StaticTool.ValInt(FileNameHelper.GetFmtName("{key:slt-effect-no}", "", glbinfo)) - 1;
                var json_ele_str = StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.StyleId_JsonEle_Dict[style], "lst_layout")[selno], "ele_childs");
                for (int i = 0; i < json_ele_str.GetArrayLength(); i++)
                {
                    var ceRescale = StaticTool.GetPropertySafe(json_ele_str[i], "finalDel").ToString() == "1";

                    if (ceRescale)
                    {
                        ids_to_remove.Add(StaticTool.GetPropertySafe(json_ele_str[i], "id").ToString());
                    }
                }
                var ui_list_final = StaticTool.SearchObjectsWithAttribute<uiitem_base>(it).ToList();
                if (ids_to_remove.Any())
                {// 指定删除
                    var items_to_hide = ui_list_final.Where(a => ids_to_remove.Contains(StaticTool.ValStr(a.plat_id))).ToList();
                    foreach (var item1 in items_to_hide)
                        item1.visible = false;
                }
                // 查找整体背景图
                var bg_template_item = ui_list_final.FirstOrDefault(a => a.uicode == "bd-pho-tmplate");
                // bd-pho-tmplate is hidden whenever the style removes frames, even when no element
                // had finalDel set.
                if (bg_template_item != null)
                {
                    bg_template_item.visible = false;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// True for the client-task flow (mergeStyleId 1 with IsClienttask) or the style flow
        /// (mergeStyleId other than 1 with a positive ImgStyleId). For example, mergeStyleId 2 with
        /// ImgStyleId 0 gives false.
        /// </summary>
        internal static bool IsSecondAi(GlobalInfoInst glbinfo)
        {
            return (glbinfo.mergeStyleId == 1 && glbinfo.IsClienttask) || (glbinfo.mergeStyleId != 1 && glbinfo.ImgStyleId > 0);
        }
        #endregion
    }
}
