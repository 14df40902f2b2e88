/*
 * Queues image uploads, restores the identity record an e-photo album needs, and reports the
 * album's uploaded picture URLs to the platform. do_ext_set_upload_item_enable decides which
 * upload slots are active and stores their count on the instance. do_upload_common copies that
 * count into each task it appends to Loop_Upload_Helper's shared lists.
 * do_ext_report_all_qiniu_urls resolves the record through EnsureEphonumInfo, which merges URLs of
 * successful uploads into the record's qiniu_url_lst. It then snapshots that dictionary under the
 * same lock, joins the URLs in slot order, and decides whether this was the last image before
 * finalizing. Records are cached in GlobalInfo.ephonum_info_dict and instances in
 * GlobalInfo.mergename_global_dict, so later calls reuse them.
 */
using Lib.Model;
using Lib.Trans;
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace PhotoApp
{
    /// <summary>
    /// Static helpers only; every piece of state they touch lives in GlobalInfo, PhoContextCache,
    /// DataCache or Loop_Upload_Helper.
    /// </summary>
    class UploadHelper
    {
        /// <summary>
        /// NFC 巡检与图片回切必须依赖的身份合同。
        /// </summary>
        internal static PhotoApp.Models.EphonumInfo EnsureEphonumInfo(string ephonum, string mergeName = null)
        {
            // Lookup order is the cached record, then a live instance in mergename_global_dict,
            // then an instance rebuilt from cached JSON; the first source that yields a result
            // wins.
            try
            {
                // Fast path: a record already cached under this number is returned as is, with no
                // URL merge; a blank ephonum always skips it.
                if (!string.IsNullOrWhiteSpace(ephonum) && GlobalInfo.ephonum_info_dict != null && GlobalInfo.ephonum_info_dict.TryGetValue(ephonum, out var existing))
                {
                    return existing;
                }

                GlobalInfoInst ginfo = null;
                // A live instance is found by mergeName key first, otherwise by scanning for one
                // whose phone number or group uid equals ephonum, so either identifier can be
                // passed.
                if (GlobalInfo.mergename_global_dict != null)
                {
                    if (!string.IsNullOrWhiteSpace(mergeName))
                        GlobalInfo.mergename_global_dict.TryGetValue(mergeName, out ginfo);

                    if (ginfo == null && !string.IsNullOrWhiteSpace(ephonum)) ginfo = GlobalInfo.mergename_global_dict.Values.FirstOrDefault(a => a != null && (a.curr_ephoto_phonumb == ephonum || a.curr_group_uid == ephonum));
                }

                // The JSON cache is consulted only when no live instance matched. When mergeName
                // is given but absent from the cache, the else branch is skipped and no scan by
                // ephonum happens.
                if (ginfo == null && PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache != null)
                {
                    if (!string.IsNullOrWhiteSpace(mergeName) && PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache.TryGetValue(mergeName, out var cachedMergeJson))
                    {
                        ginfo = Newtonsoft.Json.JsonConvert.DeserializeObject<GlobalInfoInst>(cachedMergeJson);
                    }
                    else if (!string.IsNullOrWhiteSpace(ephonum))
                    {
                        // ToArray gives a fixed copy of the values, and entries are deserialized
                        // one by one until the first match on phone number or group uid.
                        foreach (var cachedJson in PhotoApp.Data.PhoContextCache.groupno_ginfo_dict_cache.Values.ToArray())
                        {
                            var candidate = Newtonsoft.Json.JsonConvert.DeserializeObject<GlobalInfoInst>(cachedJson);
                            if (candidate != null && (candidate.curr_ephoto_phonumb == ephonum || candidate.curr_group_uid == ephonum))
                            {
                                ginfo = candidate;
                                break;
                            }
                        }
                    }
                    // An instance rebuilt from the cache is registered under mergeName, or under
                    // its formatted {mergename}, so the next call finds it in the live dictionary.
                    if (ginfo != null)
                    {
                        string mergeKey = !string.IsNullOrWhiteSpace(mergeName) ? mergeName : FileNameHelper.GetFmtName("{mergename}", "", ginfo);
                        GlobalInfo.mergename_global_dict[mergeKey] = ginfo;
                    }
                }

                // The record is built once per instance and stored back on it, so repeated calls
                // share one object and one qiniu_url_lst.
                var info = ginfo?.ephonum_info_snapshot;
                if (info == null && ginfo != null)
                {
                    var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", ginfo);
                    var aiStyleName = GlobalInfo.get_plat_style_taskname(new List<string>() { aiStyle });

                    // EphoNum prefers the argument, then the instance's phone number, then its
                    // group uid. SltEffectIdx turns the 1-based "slt-effect-no" into a 0-based
                    // index, so "3" becomes 2.
                    info = new PhotoApp.Models.EphonumInfo
                    {
                        EphoNum = !string.IsNullOrWhiteSpace(ephonum) ? ephonum : (!string.IsNullOrWhiteSpace(ginfo.curr_ephoto_phonumb) ? ginfo.curr_ephoto_phonumb : ginfo.curr_group_uid),
                        AiStyle = aiStyle,
                        AiStyleName = aiStyleName,
                        SltEffectIdx = StaticTool.ValInt(StaticTool.Get(ginfo.key_val_dict, "slt-effect-no")) - 1,
                        mergename = !string.IsNullOrWhiteSpace(mergeName) ? mergeName : FileNameHelper.GetFmtName("{mergename}", "", ginfo),
                        group_uid_upload = ginfo.curr_group_uid,
                        QR = CfgHelper.url_qr_init + ginfo.curr_group_uid,
                        NfcH5Url = CfgHelper.GetNfcH5AlbumUrl(null, ginfo.curr_group_uid),
                        paydone_ticketcode = ginfo.curr_paydone_ticketcode,
                        pho_type = ginfo.curr_photype,
                        pho_count_sum = StaticTool.ValInt(StaticTool.Get(ginfo.key_val_dict, "aitask-target-pho-count-sum")),
                        recording_type = ginfo.curr_recording_type.GetHashCode(),
                        qiniu_url_lst = new Dictionary<int, string>()
                    };
                    ginfo.ephonum_info_snapshot = info;
                }

                // Without a usable EphoNum the record can't be keyed, and callers treat null as
                // failure.
                if (info == null || string.IsNullOrWhiteSpace(info.EphoNum)) return null;
                // A stored record may lack the dictionary or the album URL, so both are filled in
                // here before use; the URL is derived from QR and group_uid_upload.
                if (info.qiniu_url_lst == null) info.qiniu_url_lst = new Dictionary<int, string>();
                if (string.IsNullOrWhiteSpace(info.NfcH5Url))
                    info.NfcH5Url = CfgHelper.GetNfcH5AlbumUrl(info.QR, info.group_uid_upload);

                var restoredMergeName = StaticTool.ValStr(info.mergename);
                // Successful uploads of this merge group with a result address are copied into the
                // URL dictionary keyed by url_lst_idx. A later upload with the same slot
                // overwrites an earlier one.
                if (Loop_Upload_Helper.curr_tasklst_upload_group != null
                    && Loop_Upload_Helper.curr_tasklst_upload_group.TryGetValue(restoredMergeName, out var uploadGroup)
                    && uploadGroup?.UploadBaseFiles != null)
                {
                    //不用逐张补 URL，直接更新 URL 字典即可
                    foreach (var upload in uploadGroup.UploadBaseFiles.Where(a => a.last_try_status == UploadStatus.Successed && !string.IsNullOrWhiteSpace(a.result_qr)))
                    {
                        // Locks the same dictionary object that do_ext_report_all_qiniu_urls locks
                        // while copying it.
                        lock (info.qiniu_url_lst)
                        {
                            info.qiniu_url_lst[upload.url_lst_idx] = upload.result_qr;
                        }
                    }
                }

                if (GlobalInfo.ephonum_info_dict == null) GlobalInfo.ephonum_info_dict = new Dictionary<string, PhotoApp.Models.EphonumInfo>();
                // Keyed by the record's EphoNum, which can differ from the argument, for example
                // when a group uid was passed in; the next lookup by that number returns early.
                GlobalInfo.ephonum_info_dict[info.EphoNum] = info;
                Loger.info("电子相册身份恢复成功：mergename=" + info.mergename + "，businessTaskId=" + info.group_uid_upload + "，ephonum=" + info.EphoNum + "，已恢复URL数=" + info.qiniu_url_lst.Count);
                return info;
            }
            catch (Exception ex)
            {
                // Every failure is logged and becomes null, so callers only need a null check.
                Loger.error("电子相册身份恢复失败：ephonum=" + ephonum + "，mergename=" + mergeName + "，" + ex);
                return null;
            }
        }

        /// <summary>
        /// 按当前风格的拍照数与AI任务完成情况，设置各上传项是否启用，并统计需上传的数量
        /// </summary>
        internal static bool do_ext_set_upload_item_enable(do_event_info ev_info, GlobalInfoInst glbinfo, Dictionary<string, List<uiitem_base>> aicode_dynamicImg_dict, PropertyInfo p_event_enable)
        {
            try
            {
                // With no instance given, the global instance is used for the style lookup and for
                // storing the count.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var ext_name = ev_info.event_ext_name;

                {
                    //豆包|卡通|4格
                    var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                    var curr_style = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    // The print templates of this AI style come from GlobalInfo.Instance, not from
                    // glbinfo. Their count is the number of AI result slots; ToList never yields
                    // null, so the check below only guards the declaration.
                    var pict_lst = GlobalInfo.Instance.curr_print_tmplt_lst[StaticTool.ValStr(ev_info.space_name)].Where(a => a.aistyle_id == aiStyle).ToList();
                    int picCountTotal = 0;
                    if (pict_lst != null) picCountTotal = pict_lst.Count;

                    // Photo count is the highest take-photo index plus one: indexes 0, 1, 2 give
                    // 3. An empty list makes Max throw, and the method then returns false.
                    int photoCount = StaticTool.Get(aicode_dynamicImg_dict, aiStyle).Max(a => a.takepho_idx) + 1;
                    // Reset before tallying; each enabled slot below adds one, so the count ranges
                    // from 0 to 8.
                    glbinfo.curr_task_upload_count = 0;

                    // Original-photo slot n is enabled only when its platform switch is on and
                    // more than n-1 photos were taken. With photoCount 2, init-1 and init-2 are
                    // enabled, while init-3 and init-4 are off.
                    var bOK = GlobalInfo.plat_upload_init_1;
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-init-1"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_init_2 && photoCount > 1;
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-init-2"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_init_3 && photoCount > 2;
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-init-3"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_init_4 && photoCount > 3;
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-init-4"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    // AI slot n needs its switch, more than n-1 templates, and layout n-1 marked
                    // done; ContainsKey guards the lookup. With 2 templates and {0:true, 1:false},
                    // only aigc-1 is enabled.
                    bOK = GlobalInfo.plat_upload_ai_1 && picCountTotal > 0 && glbinfo.layoutidx_alltaskdone_dict.ContainsKey(0) && StaticTool.Get(glbinfo.layoutidx_alltaskdone_dict, 0);
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-aigc-1"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_ai_2 && picCountTotal > 1 && glbinfo.layoutidx_alltaskdone_dict.ContainsKey(1) && StaticTool.Get(glbinfo.layoutidx_alltaskdone_dict, 1);
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-aigc-2"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_ai_3 && picCountTotal > 2 && glbinfo.layoutidx_alltaskdone_dict.ContainsKey(2) && StaticTool.Get(glbinfo.layoutidx_alltaskdone_dict, 2);
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-aigc-3"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;

                    bOK = GlobalInfo.plat_upload_ai_4 && picCountTotal > 3 && glbinfo.layoutidx_alltaskdone_dict.ContainsKey(3) && StaticTool.Get(glbinfo.layoutidx_alltaskdone_dict, 3);
                    StaticToolPart.SetPropertyValue(StaticTool.Get(MainWindow.solu_id_objectall_dict, "id-ev-aigc-4"), p_event_enable, bOK);
                    if (bOK) glbinfo.curr_task_upload_count++;
                }

                // Returns true even when every slot ends up disabled and the count is 0.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 上报已上传图片的地址，全部图片上传完毕时执行后续处理
        /// </summary>
        internal static bool do_ext_report_all_qiniu_urls(string ephonum, int curr_task_upload_count_p, bool? isLast = null)
        {
            UploadTaskInfoGroup curr_upload_group = null;
            PhotoApp.Models.EphonumInfo epho_info = null;

            try
            {
                // Resolves the record, then replaces ephonum with its canonical EphoNum for the
                // platform call.
                epho_info = EnsureEphonumInfo(ephonum);
                if (epho_info == null)
                {
                    Loger.error("do_ext_report_all_qiniu_urls 发生了错误：无法恢复电子相册业务身份：" + ephonum);
                    return false;
                }
                ephonum = epho_info.EphoNum;

                if (Loop_Upload_Helper.curr_tasklst_upload_group != null
                    && Loop_Upload_Helper.curr_tasklst_upload_group.ContainsKey(epho_info.mergename))
                {
                    curr_upload_group = Loop_Upload_Helper.curr_tasklst_upload_group[epho_info.mergename];
                }

                string url_task_qr = "", dir_task_name = "", dir_task_name_group = "";

                Dictionary<int, string> pic1_pic2_dict;
                // The URLs are copied under the lock and the copy is used from here on, so uploads
                // finishing on other threads can't change it during ordering or counting.
                lock (epho_info.qiniu_url_lst)          //最外层必须加锁，否则会有线程异常
                {
                    pic1_pic2_dict = new Dictionary<int, string>(epho_info.qiniu_url_lst);
                }
                // Slot -1, which do_upload_common gives to "order:-1" merge results, is sorted
                // last. {-1:m, 0:a, 1:b} becomes "a,b,m".
                string pic1_pic2 = string.Join(",", pic1_pic2_dict.OrderBy(a => a.Key == -1 ? int.MaxValue : a.Key).Select(a => a.Value));
                Loger.info("上报电子相册图片路径：" + pic1_pic2);

                // When the caller doesn't say whether this is the last report, the gate compares
                // the expected count with the URLs collected so far.
                if (isLast == null)
                {
                    var expectedImageCount = curr_task_upload_count_p;
                    isLast = PhotoApp.ModelsServer.VideoFinalizationGate.AllExpectedImagesUploaded(expectedImageCount, pic1_pic2_dict);
                    Loger.info("isLast-info: expected=" + expectedImageCount + ", final=" + isLast);
                }

                var isHor = GlobalInfo.plat_is_screen_hor;
                var taskUid = Guid.NewGuid().ToString();
                // The style is looked up in the list stored under the empty key; without a match
                // the report can't continue and returns false.
                var curr_style = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == epho_info.AiStyle);
                if (curr_style == null)
                {
                    Loger.error("文件完成上传后找不到匹配风格，无法继续处理,风格：" + epho_info.AiStyle);
                    return false;
                }

                //客户端生成视频，保存图片就结束任务
                var is_client_imgs = DataCache.IsClienttask.ContainsKey(epho_info.mergename) && DataCache.IsClienttask[epho_info.mergename];
                // Two cases skip the platform call: merge style 1 with client-side images, or any
                // other merge style with an image style above 0. Only the last report finalizes,
                // with an empty local directory.
                if ((curr_style.mergeStyleId == 1 && is_client_imgs) || (curr_style.mergeStyleId != 1 && curr_style.ImgStyleId > 0))
                {
                    if (isLast == true) return PhotoApp.ModelsServer.Step_AfterLastfileUploaded.do_work("", epho_info);
                    return true;
                }

                string developStyleDir = "", localNumDir = "";
                // Returns whether the platform accepted the video task, and passes back the QR
                // address and the directories finalization needs.
                var isVideoTask = PlatHelper.GetEPhotoQr(epho_info.mergename, epho_info.group_uid_upload, isHor, pic1_pic2, ephonum, epho_info.AiStyleName, taskUid, epho_info.AiStyle, epho_info.SltEffectIdx, isLast == true, out url_task_qr, out dir_task_name, out dir_task_name_group, out localNumDir, out developStyleDir);

                Loger.info("上报电子相册图片路径结果：" + isVideoTask + "：" + pic1_pic2);
                // On the last report, the watcher learns the outcome before any finalization runs.
                if (isLast == true)
                {
                    if (isVideoTask) ModelsServer.Step_Watch.Success_EPhotoV2_IsLastTrue(epho_info.mergename, developStyleDir, localNumDir, dir_task_name_group);
                    else ModelsServer.Step_Watch.Failed_EPhotoV2_IsLastTrue(epho_info.mergename, developStyleDir, localNumDir, dir_task_name_group);
                }

                // Only an accepted last report runs finalization; an accepted earlier report just
                // returns true.
                if (isVideoTask)
                {
                    if (isLast == true) return PhotoApp.ModelsServer.Step_AfterLastfileUploaded.do_work(localNumDir, epho_info);
                    else return isVideoTask;
                }

                Loger.error("上报电子相册图片路径失败：" + pic1_pic2);
                return isVideoTask;
            }
            catch (Exception ex)
            {
                // Any exception reports as false, with no finalization.
                Loger.error(ex);
                return false;
            }
            finally
            {
            }
        }
        
        /// <summary>
        ///上传通用，"*.upload"
        /// </summary>
        internal static bool do_upload_common(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                var p = ev_info.do_event_param;
                // Effective precedence: ev_info.ginfo whenever it is set, even over the argument,
                // then the argument, then GlobalInfo.Instance. A ginfo that isn't a GlobalInfoInst
                // falls to GlobalInfo.Instance.
                if (glbinfo == null)
                {
                    if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                    if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                }

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // The shared task list is created lazily before the first append.
                if (Loop_Upload_Helper.curr_tasklst_upload == null) Loop_Upload_Helper.curr_tasklst_upload = new List<UploadTaskInfo>();

                var bOK = false;
                var filenameRule = new List<string>();
                filenameRule.Clear();
                var path_img = StaticTool.ValStr(UI_INST.GetBgImgPath(p.upload_extfile));

                // A missing "-sign.png" image counts as success and nothing is queued; other
                // missing files still go on to the wait below.
                if (path_img.ToLower().EndsWith("-sign.png") && !File.Exists(path_img))
                    return true;

                //生成要上传的文件名
                var fileName = FileNameHelper.GetFmtName(p.upload_target_namefmt, "", glbinfo);
                // Without a name pattern result, the last backslash segment of the local path is
                // used: "D:\out\a.jpg" gives "a.jpg".
                if (string.IsNullOrWhiteSpace(fileName)) fileName = path_img.Split('\\').LastOrDefault();
                var url_lst_idx = 0;
                //图片位置顺序取参数文本中最后一个冒号之后的值

                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val_text) && ev_info.do_event_param.val_text.Contains(":"))
                {
                    // The slot index is the text after the last colon: "order:2" gives 2 and
                    // "order:-1" gives -1; without a colon it stays 0.
                    url_lst_idx = StaticTool.ValInt(ev_info.do_event_param.val_text.Split(':').Last());
                }

                // API parameters are semicolon-separated flags with blanks dropped, as in
                // "report_to_plat;enable_compress:80"; "report_to_plat" must match exactly.
                var api_param_strs = StaticTool.ValStr(ev_info.do_event_param.val_api_param).Split(';').Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
                //创建一个任务 加入当前的任务栈
                UploadTaskInfo task = new UploadTaskInfo
                {
                    id = Guid.NewGuid().ToString(),
                    task_time = DateTime.Now,
                    path_local = path_img,
                    upload_name = fileName,
                    upload_method = UploadMethod.Qiniu,
                    group_name = glbinfo.pho_group_set_filename.curr_pho_group_no.ToString(),
                    is_upload_auto = glbinfo.pho_group_set_upload.sp_upload_auto,
                    is_upload_manual = glbinfo.pho_group_set_upload.sp_upload_manual,
                    result_qr = "",//默认没有完成
                    tag = "qr",
                    ephoto_phonumb = glbinfo.curr_ephoto_phonumb,
                    url_lst_idx = url_lst_idx,
                    need_report_to_plat = api_param_strs.Contains("report_to_plat"),
                    order_text = StaticTool.ValStr(ev_info.do_event_param.val_text),
                    is_merge_result = StaticTool.ValStr(ev_info.do_event_param.val_text).Contains("order:-1"),
                    recording_type = glbinfo.curr_recording_type.GetHashCode(),
                    curr_task_upload_count = glbinfo.curr_task_upload_count,
                    curr_photype = glbinfo.curr_photype.GetHashCode(),
                    group_uid = glbinfo.curr_group_uid,
                    styleuid = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo),
                };

                // Uses the first flag containing "enable_compress"; compression turns on only if
                // the flag starts with it, and the percentage follows the last colon, so
                // "enable_compress:80" gives 80.
                var str_enablecompress = api_param_strs.FirstOrDefault(a => a.Contains("enable_compress"));
                if (!string.IsNullOrWhiteSpace(str_enablecompress))
                {
                    task.enable_compress = str_enablecompress.StartsWith("enable_compress");
                }
                if (task.enable_compress)
                {
                    task.enable_compress_pct = StaticTool.ValInt(str_enablecompress.Split(':').Last());
                }

                //等待图片生成，最大等待时间

                int WAIT_IMAGE_GENERATION_MAX = 30 * 1000;//默认30秒

                // Blocks the calling thread, polling every 200 ms for up to 30 s. Once the file
                // appears it waits another 2 s; on timeout the task is still queued.
                if (WAIT_IMAGE_GENERATION_MAX > 0)
                {
                    var bFlag = false;
                    var dtNow = DateTime.Now;
                    while ((DateTime.Now - dtNow).TotalMilliseconds < WAIT_IMAGE_GENERATION_MAX)
                    {
                        bool bFileOK = File.Exists(path_img);
                        if (bFileOK)
                        {
                            Thread.Sleep(2000);
                            bFlag = true;
                            var tempDiffTime = StaticTool.RoundInt((DateTime.Now - dtNow).TotalMilliseconds);
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "等到了结果文件：" + path_img + ",多等待了毫秒：" + tempDiffTime);
                            break;
                        }
                        Thread.Sleep(200);
                    }
                    if (!bFlag)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "未等到结果文件，已超时：" + path_img);
                    }
                }

                // Cloud config overrides any compression flag. "compress_from_cloud_cfg_result"
                // also matches this test, and it selects the result settings instead of the to-AI
                // settings.
                if (api_param_strs.Any(a => a.Contains("compress_from_cloud_cfg")))//上传后模式与外部文件保持一致
                {
                    var cfg_file = LocalCfgGetter.GetCfg_FileName(glbinfo.file_localsett_filename);
                    var toAiFlag = api_param_strs.Any(a => a.Contains("compress_from_cloud_cfg_result"));
                    if (!toAiFlag)
                    {
                        if (cfg_file.pho_img_impress_enable_toai)
                        {
                            int width = 0;
                            int height = 0;
                            if (File.Exists(path_img))
                            {
                                // Disposing the image releases the file handle that Image.FromFile
                                // holds, before the uploader reads the file.
                                using (var originalImage = Image.FromFile(path_img))
                                {
                                    var size = originalImage.Size;
                                    // The longer side is set to the configured width and the other
                                    // side is scaled to match: 4000x3000 with 1024 gives 1024x768,
                                    // and 3000x4000 gives 768x1024.
                                    if (size.Width >= size.Height)
                                    {
                                        width = (int)cfg_file.width_single_small_toai;
                                        height = StaticTool.RoundInt(((double)size.Height / size.Width) * width);
                                    }
                                    else
                                    {
                                        height = (int)cfg_file.width_single_small_toai;
                                        width = StaticTool.RoundInt(((double)size.Width / size.Height) * height);
                                    }
                                }
                            }
                            else
                            {
                                // With the file missing, width and height stay 0 but compression
                                // is still switched on.
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "文件缺失：" + path_img);
                            }

                            task.enable_compress = true;
                            task.enable_compress_wd = width;
                            task.enable_compress_ht = height;
                            task.enable_compress_pct = cfg_file.pho_img_impress_pct_toai;

                        }
                        else
                        {
                            task.enable_compress = false;
                        }
                    }
                    else
                    {
                        if (cfg_file.pho_img_impress_enable_result)
                        {
                            int width = 0;
                            int height = 0;
                            if (File.Exists(path_img))
                            {
                                using (var originalImage = Image.FromFile(path_img))
                                {
                                    var size = originalImage.Size;
                                    if (size.Width >= size.Height)
                                    {
                                        width = (int)cfg_file.width_single_small_result;
                                        height = StaticTool.RoundInt(((double)size.Height / size.Width) * width);
                                    }
                                    else
                                    {
                                        height = (int)cfg_file.width_single_small_result;
                                        width = StaticTool.RoundInt(((double)size.Width / size.Height) * height);
                                    }
                                }
                            }
                            else
                            {
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "文件缺失：" + path_img);
                            }

                            task.enable_compress = true;
                            task.enable_compress_wd = width;
                            task.enable_compress_ht = height;
                            task.enable_compress_pct = cfg_file.pho_img_impress_pct_result;

                        }
                        else
                        {
                            task.enable_compress = false;
                        }
                    }


                }
                // The task is appended, then added to its watch group, which is the group
                // EnsureEphonumInfo later reads successful URLs from.
                Loop_Upload_Helper.curr_tasklst_upload.Add(task);
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "成功加入了一个qiniu上传任务：" + path_img);

                Loop_Upload_Helper.add_to_watch_group_list(task);

                // Saving the group list is delayed by 1000 ms under one key, so bursts of new
                // tasks lead to fewer saves.
                MsgManager.DelayToDoUtilQuite(1000, "UploadDataListChanged", Loop_Upload_Helper.curr_tasklst_upload_group_save);
                Loger.ev(ev_info.id + "事件中，不需要等待上传结束。");
                bOK = true;
                return bOK;
            }
            catch (Exception ex)
            {
                // An exception before the append leaves no task queued and reports false.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

    }
}
