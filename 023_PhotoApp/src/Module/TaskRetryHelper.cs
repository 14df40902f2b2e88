/*
 * Replays a photo-group task that was recorded earlier, under a new group number. AddApiCall
 * appends each API call made for a group to a SQLite history keyed by group number. InitEvent
 * prepares that database and subscribes to "try-task-again"; the handler runs DoTryTaskAgain on a
 * background task and publishes the result. DoTryTaskAgain copies the old group's cached files to
 * names that carry the new number, prepares the task watch, then replays the recorded calls in
 * order. A server AI start either queues an AI retry through WaitAi or finishes the template-edit
 * path through do_templateedit_next. Pay-style and device-pay calls are re-sent with fresh
 * identifiers.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using PhotoApp.Data;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.Models;
using PhotoApp.Tool;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
namespace PhotoApp.Module
{
    /// <summary>
    /// Has no fields. All state it reads and writes lives in GlobalInfo, PhoContextCache,
    /// Step_Watch and the SQLite call history, so callers on any thread share that state.
    /// </summary>
    class TaskRetryHelper
    {
        internal static void InitEvent()
        {
            // If the database cannot be prepared, the error is only logged and the subscription
            // below is still registered.
            try
            {
                ApiCallHistSqliteHelper.EnsureDatabase();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            MsgManager.AddActionToSubscriber("try-task-again", OnTryTaskAgain);
        }

        /// <summary>
        /// ps[0] carries the group number to retry. A missing or blank value is dropped silently
        /// with no message. The work goes to Task.Run so the publisher is not blocked by file
        /// copies and network calls.
        /// </summary>
        private static void OnTryTaskAgain(object[] ps)
        {
            if (ps == null || ps.Length == 0) return;
            String groupno = StaticTool.ValStr(ps[0]);
            if (string.IsNullOrWhiteSpace(groupno)) return;
            // A false return is shown to the user with the reason from DoTryTaskAgain. A thrown
            // exception is only logged, so the user sees no error message in that case.
            Task.Run(() =>
            {
                try
                {
                    String groupno_new_out, msg;
                    bool ok = DoTryTaskAgain(groupno, out groupno_new_out, out msg);
                    if (ok)
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("已重新添加到了新任务：") + groupno_new_out);
                    }
                    else
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("重新添加到新任务失败：") + msg);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        /// <summary>
        /// objects[0] is the method name and objects[1] the group number, and the whole array is
        /// passed on as the call's parameters. With fewer than two items or a blank group number
        /// nothing is recorded. Example: AddApiCall("AddOperateCache_TemplateEditNext", "G1")
        /// records one call for G1 with two string parameters.
        /// </summary>
        internal static void AddApiCall(params string[] objects)
        {
            if (objects == null || objects.Length < 2) return;
            String methodname = StaticTool.ValStr(objects[0]), groupno = StaticTool.ValStr(objects[1]);
            if (string.IsNullOrWhiteSpace(groupno)) return;
            ApiCallHistSqliteHelper.AppendCall(groupno, methodname, objects);
        }
        /// <summary>
        /// Returns false with a reason in msg when the style is blocked, no history exists, the AI
        /// start fails, cached parameters are short, or a replayed API call fails. groupno_new_out
        /// is set before any files are copied, so on a later failure it may name a group whose
        /// files already exist.
        /// </summary>
        internal static bool DoTryTaskAgain(String groupno, out String groupno_new_out, out String msg)
        {
            groupno_new_out = "";
            msg = "";

            // Step_Watch decides which paid styles may not be retried. When it blocks, nothing is
            // copied or created.
            if (ModelsServer.Step_Watch.IsPaidStyleTaskBlockedRetry(groupno))
            {
                msg = "该风格为收费项目，不允许重新尝试。";
                return false;
            }

            // The recorded calls are replayed in stored order. calllst[0].groupno is also used
            // below as the old name when matching files.
            if (!ApiCallHistSqliteHelper.TryGetCalls(groupno, out List<ApiCallInfo> calllst) || calllst == null || calllst.Count == 0)
            {
                msg = "未找到本组缓存，无法重新尝试！" + groupno;
                return false;
            }

            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, PepeLang.trans("准备重新尝试：") + groupno);
            // The new group number comes from the configured date format. The task and group uids
            // are fresh GUIDs. The ticket code is the device code, a hyphen, and a 17-digit local
            // timestamp down to milliseconds.
            String groupno_new = FileNameHelper.GetFmtName(StaticTool.ValStr(GlobalInfo.Instance.pho_group_set_filename.curr_pho_group_dt_fmt)), taskUid = Guid.NewGuid().ToString(), curr_group_uid = Guid.NewGuid().ToString(), curr_paydone_ticketcode = GlobalInfo.DeviceCode + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            groupno_new_out = groupno_new;
            // These subfolders of the cache directory hold the group's files and are copied for
            // the new group.
            List<String> list = new List<string>() { @"init", @"init-cut", @"init-full", @"thumb", @"thumb-blur", @"video\cut", @"video\init" };

            var iscalled_aisuccess = calllst.Any(a => a.methodname == "AddTaskToQueue_Aigc");
            // The "ai" folder is copied only when the history contains a template-edit-next call.
            // do_templateedit_next records that call for the new group, so a retry of a retry also
            // copies it.
            var iscalled_templateedit_next = calllst.Any(a => a.methodname == "AddOperateCache_TemplateEditNext");
            if (iscalled_templateedit_next)
                list.Add(@"ai");

            foreach (var folder in list)
            {
                var dirpath = System.IO.Path.Combine(FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-path}")), folder);
                // A subfolder that does not exist is skipped.
                if (!Directory.Exists(dirpath))
                {

                }
                else
                {
                    // Only the file name after the last backslash is tested for the old group
                    // number. Example: init\G1-1.jpg matches G1 and is copied to init\G2-1.jpg.
                    var filenames = Directory.GetFiles(dirpath).Where(a => a.Split('\\').Last().Contains(calllst[0].groupno)).ToList();
                    foreach (var a in filenames)
                    {
                        var newpath = a.Replace(calllst[0].groupno, groupno_new);
                        FileNameHelper.CheckDir(newpath);
                        // Any existing target is deleted first, because File.Copy without the
                        // overwrite flag throws when the target exists.
                        StaticTool.Try_Delete(newpath);
                        File.Copy(a, newpath);
                    }
                }
            }

            // The task watch for the new group is prepared before any call is replayed, so the
            // progress notifications below have a watch to report to.
            ModelsServer.Step_Watch.PrepareTaskWatchForRetry(groupno, groupno_new, curr_group_uid, taskUid, curr_paydone_ticketcode);

            String taskWatchGroupNo = null, taskWatchTaskUid = null;
            // Starts as true, so a history with no replayable call still reaches CheckFinishAll.
            var do_next = true;
            // Calls without parameters are skipped. Method names other than the three handled here
            // are ignored.
            foreach (var call in calllst)
            {
                var paramlist = call.paramlist;
                if (paramlist == null || paramlist.Length == 0) continue;
                // The new group's state must already be in mergename_global_dict; the
                // DevicePayPush_V2 branch creates it when that call comes earlier in the list. The
                // break means calls recorded after the AI start are not replayed.
                if (call.methodname == "do_ext_start_ai_gen_in_server")
                {
                    var ginfo = GlobalInfo.mergename_global_dict.Values.FirstOrDefault(a => FileNameHelper.GetFmtName("{mergename}", inst: a) == groupno_new);
                    bool needWaitAi;
                    if (!do_ext_start_ai_gen_in_server(ginfo, out needWaitAi))
                    {
                        msg = "do_ext_start_ai_gen_in_server尝试失败！";
                        return false;
                    }
                    // needWaitAi is true only when the StyleTask request succeeded and was not
                    // cancelled. With queued AI elements the group waits for AI results; otherwise
                    // it goes straight to the template-edit finish.
                    if (needWaitAi && ginfo.gc_task_ele_queue_dict != null && ginfo.gc_task_ele_queue_dict.Any())
                    {
                        WaitAi(ginfo, call, groupno, groupno_new);
                    }
                    else
                    {
                        do_templateedit_next(calllst, call, groupno, groupno_new);
                    }
                    break;
                }
                else if (call.methodname == "GetPay_Style_V2")
                {
                    //cam/PayStyle
                    if (paramlist.Length < 9) { msg = "GetPay_Style_V2 缓存参数不完整"; return false; }
                    // The cached parameters are laid out as: [3] old task uid, [4] style id, [5]
                    // JSON list of init files (a JSON null becomes an empty list), [6] and [7]
                    // flags that count as true only for "true" in any case, and [8] an integer.
                    String styleId = paramlist[4]; List<string> initFileList = JsonConvert.DeserializeObject<List<string>>(paramlist[5]) ?? new List<string>();
                    bool default_select = paramlist[6].ToLower() == "true", isBuyInfo = paramlist[7].ToLower() == "true"; int ele = StaticTool.ValInt(paramlist[8]);
                    // The old and new identifiers are recorded on the call object. The request
                    // itself uses only the new group number, group uid and task uid.
                    call.taskUid = paramlist[3];
                    call.groupno_new = groupno_new;
                    call.curr_group_uid_new = curr_group_uid;
                    call.taskUid_new = taskUid;
                    taskWatchGroupNo = groupno_new;
                    taskWatchTaskUid = taskUid;
                    var apiResult = PlatHelper.GetPay_Style_V2(groupno_new, curr_group_uid, taskUid, styleId, initFileList, default_select, isBuyInfo, ele, out String req_post, out String resp_post);
                    do_next = apiResult.Success;
                    if (!do_next)
                    {
                        msg = "GetPay_Style_V2尝试失败！" + apiResult.ErrorMessage;
                        return false;
                    }
                    // The server's ticket code is used when it returns one, otherwise the locally
                    // made one. This code is reported to the watch.
                    var payTicketCode = apiResult.Data?.payTicketCode ?? curr_paydone_ticketcode;
                    ModelsServer.Step_Watch.NotifyTaskWatchRetryApiProgress(
                        groupno_new,
                        payTicketCode,
                        "cam/PayStyle",
                        PepeLang.trans("重试：请求收费套餐成功"),
                        true,
                        req_post,
                        resp_post);
                }
                else if (call.methodname == "DevicePayPush_V2")
                {
                    //cam/ClientPay
                    var ginfotmp = GlobalInfo.mergename_global_dict.Values.FirstOrDefault(a => FileNameHelper.GetFmtName("{mergename}", inst: a) == calllst[0].groupno);
                    // The old group's state is deep copied and serialized. Placeholders are then
                    // resolved against the old instance and the JSON is parsed again, so the new
                    // entry is a separate object from the old one. Its AI queue is then reset, it
                    // gets the new ids, and its error state is cleared. It is stored under the new
                    // group number and the task list is saved. If the old group is not in the
                    // dictionary, no new entry is made.
                    if (ginfotmp != null)
                    {
                        ginfotmp = JsonConvert.DeserializeObject<GlobalInfoInst>(FileNameHelper.GetFmtNameForJsonStringValues(ImgHelper.ToJsonStr(StaticTool.DeepCopy(ginfotmp), Formatting.None, 3), ginfotmp));
                        ServerVersionHelper.do_ext_reset_ai_gc_task_queue(new do_event_info(), ginfotmp);
                        ginfotmp.curr_aigc_taskuid = taskUid;
                        ginfotmp.curr_group_uid = curr_group_uid;
                        ginfotmp.pho_group_set_filename.curr_pho_group_no = groupno_new;
                        ginfotmp.curr_paydone_ticketcode = curr_paydone_ticketcode;
                        ModelsServer.Step_Watch.ResetGinfoErrorStateForRetryClone(ginfotmp);
                        GlobalInfo.mergename_global_dict[groupno_new] = ginfotmp;
                        PlatHelper.save_aigc_task();
                    }
                    // This check runs after the clone, so with short parameters the new group
                    // entry already exists when false is returned.
                    if (paramlist.Length < 7) { msg = "DevicePayPush_V2 缓存参数不完整"; return false; }
                    // The cached parameters are laid out as: [2] pay device type as an integer,
                    // [3] old task uid, [4] pay url, [5] price, [6] QR code.
                    var paydevicetype = (DevicePayType)(StaticTool.ValInt(paramlist[2])); String taskUid_db = paramlist[3], payurl = paramlist[4];
                    double price = StaticTool.ValDb(paramlist[5]); var qrCode = paramlist[6];
                    call.taskUid = taskUid_db;
                    taskWatchGroupNo = groupno_new;
                    taskWatchTaskUid = taskUid;
                    var apiResult = PlatHelper.DevicePayPush_V2(groupno_new, curr_group_uid, paydevicetype, taskUid, curr_paydone_ticketcode, price, qrCode, out String req_post, out String resp_post);
                    do_next = apiResult.Success; if (!do_next) { msg = "DevicePayPush_V2尝试失败！" + apiResult.ErrorMessage; return false; }
                    ModelsServer.Step_Watch.NotifyTaskWatchRetryApiProgress(
                        groupno_new,
                        curr_paydone_ticketcode,
                        "cam/ClientPay",
                        PepeLang.trans("重试：请求单据成功") + curr_paydone_ticketcode,
                        true,
                        req_post,
                        resp_post);
                }

            }
            // Every failing branch above returns early, so this point is reached only when every
            // replayed call succeeded.
            if (do_next)
            {
                ModelsServer.Step_Watch.CheckFinishAll(groupno_new);
            }
            return do_next;
        }

        /// <summary>
        /// Rebuilds the template-edit cache of the new group from the old group's cached JSON in
        /// PhoContextCache, with the old group number replaced. It then prepares the raster event
        /// and QR and records the call. Finally it stores and saves the state and finishes the
        /// group. If the new group has no entry, nothing happens.
        /// </summary>
        private static void do_templateedit_next(List<ApiCallInfo> calllst, ApiCallInfo call, String groupno, string groupno_new)
        {
            var newginfo_tmp = GlobalInfo.mergename_global_dict.Values.FirstOrDefault(a => FileNameHelper.GetFmtName("{mergename}", inst: a) == groupno_new);
            if (newginfo_tmp == null)
            {

            }
            else
            {
                ModelsServer.Step_Watch.ResetGinfoErrorStateForRetryClone(newginfo_tmp);
                newginfo_tmp.ContextProcessState = ContextProcessState.AigcDoing;

                // The old state is read by call.groupno, the group the history was recorded under,
                // not by the retried group's number.
                var oldinfo = JsonConvert.DeserializeObject<GlobalInfoInst>(PhoContextCache.groupno_ginfo_dict_cache[call.groupno]);
                newginfo_tmp.aigccache_ev_makepho = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_makepho, Formatting.None, 3), groupno, groupno_new, newginfo_tmp);
                newginfo_tmp.aigccache_ev_upload = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_upload, Formatting.None, 3), groupno, groupno_new, newginfo_tmp);
                newginfo_tmp.aigccache_ev_3d = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_3d, Formatting.None, 3), groupno, groupno_new, newginfo_tmp);
                // The print parameters are rebuilt slot by slot. Slots 0 and 3 are strings with
                // placeholders resolved and the group number replaced. Slot 1 is a PhotoMakerInfo
                // and slot 2 is the path of a file holding slot 1 as JSON. Slot 4 is a
                // PrintQueueItemInfoHist.
                newginfo_tmp.aigccache_print_param_lst = new Dictionary<int, Object>();
                newginfo_tmp.aigccache_print_param_lst[0] = FileNameHelper.GetFmtName(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[0]), inst: newginfo_tmp).Replace(groupno, groupno_new);
                newginfo_tmp.aigccache_print_param_lst[1] = ReplaceJstrToItemNew<PhotoMakerInfo>(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[1]), groupno, groupno_new, newginfo_tmp);
                var str = JsonConvert.SerializeObject(newginfo_tmp.aigccache_print_param_lst[1]);

                // Each rebuild writes a new GUID-named file under cache\makedata. CheckDir makes
                // sure its folder exists first.
                var path = AppDomain.CurrentDomain.BaseDirectory + "cache\\makedata\\" + Guid.NewGuid().ToString();
                FileNameHelper.CheckDir(path);
                File.WriteAllText(path, str);
                newginfo_tmp.aigccache_print_param_lst[2] = path;
                newginfo_tmp.aigccache_print_param_lst[3] = FileNameHelper.GetFmtName(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[3]), inst: newginfo_tmp).Replace(groupno, groupno_new);
                newginfo_tmp.aigccache_print_param_lst[4] = ReplaceJstrToItemNew<PrintQueueItemInfoHist>(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[4]), groupno, groupno_new, newginfo_tmp);
                do_event_info rasterEvent;
                string rasterPrepareError;
                // A failed raster preparation does not stop the rebuild. The error is kept in
                // key_val_dict and logged, and rasterEvent is still assigned below whatever it
                // holds.
                if (!RasterHelper.PrepareBackgroundRasterEvent(
                    newginfo_tmp,
                    newginfo_tmp.aigccache_ev_3d,
                    newginfo_tmp.aigccache_print_param_lst,
                    out rasterEvent,
                    out rasterPrepareError))
                {
                    newginfo_tmp.key_val_dict["background-raster-prepare-error"] = rasterPrepareError;
                    Loger.error("编辑页后台重试光栅快照准备失败：组号=" + groupno_new + "，" + rasterPrepareError);
                }
                newginfo_tmp.aigccache_ev_3d = rasterEvent;
                newginfo_tmp.key_val_dict["slt-effect-no"] = "1";

                var get_qr = ServerVersionHelper.do_ext_get_ephoto_qr(null, newginfo_tmp);
                get_qr = MainWindow.winmain.EVENT_make_pho_qr(new do_event_info(), newginfo_tmp);

                // Records the template-edit-next call for the new group, so a later retry of it
                // also copies the "ai" folder.
                AddApiCall(new string[] { "AddOperateCache_TemplateEditNext", groupno_new });
                // The dictionaries are updated before the saves start. Both saves run on
                // background tasks that are not awaited, so do_group_finish runs before they
                // complete.
                GlobalInfo.mergename_global_dict[groupno_new] = newginfo_tmp;
                Task.Run(() => PlatHelper.save_aigc_task());
                PhoContextCache.groupno_ginfo_dict_cache[groupno_new] = ImgHelper.ToJsonStr(newginfo_tmp, Formatting.None, 3);
                Task.Run(() => PhoContextCache.groupno_ginfo_dict_cache_save());
                BackgroundTaskManager_TemplateEditNext.do_group_finish(newginfo_tmp);
            }

        }

        /// <summary>
        /// Up to the raster step this is the same rebuild as do_templateedit_next, taken from the
        /// old group's cached JSON. Here the group is then handed to the AI retry queue instead of
        /// finishing.
        /// </summary>
        private static void WaitAi(GlobalInfoInst ginfo, ApiCallInfo call, String groupno, String groupno_new)
        {
            ModelsServer.Step_Watch.ResetGinfoErrorStateForRetryClone(ginfo);
            ginfo.ContextProcessState = ContextProcessState.AigcDoing;

            var oldinfo = JsonConvert.DeserializeObject<GlobalInfoInst>(PhoContextCache.groupno_ginfo_dict_cache[call.groupno]);
            ginfo.aigccache_ev_makepho = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_makepho, Formatting.None, 3), groupno, groupno_new, ginfo);
            ginfo.aigccache_ev_upload = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_upload, Formatting.None, 3), groupno, groupno_new, ginfo);
            ginfo.aigccache_ev_3d = ReplaceJstrToItemNew<do_event_info>(ImgHelper.ToJsonStr(oldinfo.aigccache_ev_3d, Formatting.None, 3), groupno, groupno_new, ginfo);
            ginfo.aigccache_print_param_lst = new Dictionary<int, Object>();
            ginfo.aigccache_print_param_lst[0] = FileNameHelper.GetFmtName(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[0]), inst: ginfo).Replace(groupno, groupno_new);
            ginfo.aigccache_print_param_lst[1] = ReplaceJstrToItemNew<PhotoMakerInfo>(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[1]), groupno, groupno_new, ginfo);
            var str = JsonConvert.SerializeObject(ginfo.aigccache_print_param_lst[1]);

            var path = AppDomain.CurrentDomain.BaseDirectory + "cache\\makedata\\" + Guid.NewGuid().ToString();
            FileNameHelper.CheckDir(path);
            File.WriteAllText(path, str);
            ginfo.aigccache_print_param_lst[2] = path;
            ginfo.aigccache_print_param_lst[3] = FileNameHelper.GetFmtName(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[3]), inst: ginfo).Replace(groupno, groupno_new);
            ginfo.aigccache_print_param_lst[4] = ReplaceJstrToItemNew<PrintQueueItemInfoHist>(StaticTool.ValStr(oldinfo.aigccache_print_param_lst[4]), groupno, groupno_new, ginfo);
            do_event_info rasterEvent;
            string rasterPrepareError;
            if (!RasterHelper.PrepareBackgroundRasterEvent(
                ginfo,
                ginfo.aigccache_ev_3d,
                ginfo.aigccache_print_param_lst,
                out rasterEvent,
                out rasterPrepareError))
            {
                ginfo.key_val_dict["background-raster-prepare-error"] = rasterPrepareError;
                Loger.error("稍后领取重试光栅快照准备失败：组号=" + groupno_new + "，" + rasterPrepareError);
            }
            ginfo.aigccache_ev_3d = rasterEvent;
            // The AI element queue is reset after the rebuild and before the group is queued for
            // the AI retry.
            ServerVersionHelper.do_ext_reset_ai_gc_task_queue(new do_event_info(), ginfo);

            BackgroundTaskManager_Ai_1_Retry.AddTaskToQueue_AigcRetry(ginfo);

        }
        /// <summary>
        /// Plain text replacement changes every occurrence of the old group number in the JSON,
        /// wherever it appears. Placeholders are then resolved against fmtInst when one is given.
        /// Example: "G1\\init\\G1-1.jpg" becomes "G2\\init\\G2-1.jpg" before it is deserialized
        /// into T.
        /// </summary>
        static T ReplaceJstrToItemNew<T>(String jstr, String groupno_old, String groupno_new, GlobalInfoInst fmtInst = null)
        {
            jstr = jstr.Replace(groupno_old, groupno_new);
            if (fmtInst != null) jstr = FileNameHelper.GetFmtNameForJsonStringValues(jstr, fmtInst);
            return JsonConvert.DeserializeObject<T>(jstr);
        }



        /// <summary>
        /// Uploads the group's init files and sends a StyleTask request, but only when QR is
        /// enabled; otherwise it returns true and needWaitAi stays false. It returns false on an
        /// unknown style, a missing file, a failed upload, a cancellation reported by Step_Watch, a
        /// count mismatch, or any exception.
        /// </summary>
        internal static bool do_ext_start_ai_gen_in_server(GlobalInfoInst glbinfo, out bool needWaitAi)
        {
            needWaitAi = false;
            var success = true;
            try
            {
                // The method adds itself to the history under the group's mergename, which is what
                // a later retry of that group replays.
                AddApiCall(new string[] { "do_ext_start_ai_gen_in_server", FileNameHelper.GetFmtName("{mergename}", inst: glbinfo) });
                var aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", inst: glbinfo);
                String error = "";
                success = false;
                try
                {
                    // The style and template lists are read under the empty-string key. No
                    // matching style means false, before any upload.
                    var style = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == aiStyle);
                    if (style == null) return false;
                    var tmplst = GlobalInfo.Instance.curr_print_tmplt_lst[""].Where(a => a.aistyle_id == aiStyle).ToList();

                    if (glbinfo.pho_group_set_filename.qr_enable)
                    {
                        // The target count comes from key_val_dict. A missing or zero value skips
                        // the loop, and the count check below then passes with no images.
                        var target_count = StaticTool.ValInt(StaticTool.Get(glbinfo.key_val_dict, "aitask-target-pho-count-sum"));
                        List<string> imgurllist = new List<string>(), initfilelist = new List<string>();
                        List<int> widthlist = new List<int>(), heightlist = new List<int>();
                        for (var i = 0; i < target_count; i++)
                        {
                            // ipath is always the init JPEG and is used only to read the image
                            // size. vpath is the file actually uploaded. Example: for i = 0 the
                            // init file ends in "-1.jpg", and for a video style (file type "1")
                            // the upload is the cut file ending in "-cut-1.mp4".
                            var ipath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-" + (i + 1) + ".jpg", inst: glbinfo));

                            var vpath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-" + (i + 1) + ".jpg", inst: glbinfo));
                            var isVideo = DataCache.get_styletaskfiletype_by_styleid(aiStyle) == "1";
                            if (isVideo)
                            {
                                vpath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\video\\cut\\{mergename}-cut-" + (i + 1) + ".mp4", inst: glbinfo));
                            }
                            if (!File.Exists(vpath))
                            {
                                Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", inst: glbinfo), i, vpath, "文件不存在", fromrety: true);
                                return false;
                            }
                            // The object key is "INIT-" plus the uploaded file's name. The same
                            // key is collected in initfilelist for the MP4 task list below.
                            var keyurl = ""; var objkey = "INIT-" + vpath.Split('\\').Last();
                            var sdt = DateTime.Now;
                            success = Loop_Upload_Helper.do_qiniu_upload(GlobalInfo.qiniu_a_key, GlobalInfo.qiniu_s_key, GlobalInfo.qiniu_bucket, GlobalInfo.qiniu_uploaddir, GlobalInfo.qiniu_url,
                                vpath, objkey, glbinfo.curr_photype.GetHashCode() == 2, false, 1, 1, 100, out keyurl, out error, false, set_preview: true);
                            var tt = (DateTime.Now - sdt).TotalMilliseconds;
                            if (success)
                            {
                                // A result of 2 from the watch means the group was cancelled, so
                                // the replay stops with false.
                                if (Step_Watch.Success_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", inst: glbinfo), i, vpath, PepeLang.trans("重试：上传成功")) == 2)
                                {
                                    Loger.info(FileNameHelper.GetFmtName("{mergename}", inst: glbinfo) + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功上传文件：") + "INIT-" + vpath.Split('\\').Last());
                            }
                            else
                            {
                                Step_Watch.Failed_UploadInitFile(FileNameHelper.GetFmtName("{mergename}", inst: glbinfo), i, vpath, PepeLang.trans("重试：上传文件失败"), fromrety: true);
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("上传文件失败：") + "INIT-" + vpath.Split('\\').Last());
                            }
                            if (!success) { String eee = vpath.Split('\\').Last(); return false; }
                            initfilelist.Add(objkey);

                            System.Drawing.Size size = new System.Drawing.Size();
                            // The JPEG is opened under the shared file lock and disposed right
                            // away, so the file is not held open.
                            lock (GlobalInfo.FileOperateCommonLock)
                            {
                                var img = System.Drawing.Image.FromFile(ipath);
                                size = img.Size;
                                img.Dispose();
                            }
                            if (success)
                            {
                                imgurllist.Add(keyurl);
                                widthlist.Add(size.Width);
                                heightlist.Add(size.Height);
                            }
                        }
                        // Any shortfall between uploaded images and the target count means
                        // failure. The formatted text is not passed on.
                        if (imgurllist.Count != target_count) { var msg = string.Format("预期{0}张，成功{1}张", target_count, imgurllist.Count); return false; }

                        // The current AI task uid is saved and restored around the empty call, so
                        // the clear does not lose it.
                        var task_uid = glbinfo.curr_aigc_taskuid; ServerVersionHelper.do_ext_empty_aigc_taskuid(null, glbinfo); glbinfo.curr_aigc_taskuid = task_uid;
                        var mergename = FileNameHelper.GetFmtName("{mergename}", inst: glbinfo); var curr_group_uid = glbinfo.curr_group_uid;
                        // One GcTask carries all uploaded URLs with widths and heights in the same
                        // order. The cloth helper chosen by enable_clothv2 then gets the list.
                        List<GcTask> curr_gctasks_to_api = new List<GcTask>() { new GcTask() { aiStyle = StaticTool.ValStr((aiStyle)), imgInitName = mergename, imgUrl = imgurllist.ToArray(), imgWidth = widthlist.ToArray(), imgHeight = heightlist.ToArray() } };
                        if (ChooseClothHelperV2.enable_clothv2())
                            ChooseClothHelperV2.CheckGcTask_Cloth_Ai_1(glbinfo, imgurllist, curr_gctasks_to_api);
                        else
                            ChooseClothHelper.CheckGcTask_Cloth_Ai_1(glbinfo, imgurllist, curr_gctasks_to_api);
                        glbinfo.mergeStyleId = style.mergeStyleId;
                        glbinfo.ImgStyleId = style.ImgStyleId;
                        glbinfo.SecondAIStyleID = Convert.ToInt32(style.aistyle_id);
                        glbinfo.SecondAISucces = false;
                        glbinfo.SecondAIIsFirstResult = false;
                        var st = DateTime.Now;

                        // The request is routed three ways: mergeStyleId 1, another merge style
                        // with a positive ImgStyleId, or everything else. Each way reports to its
                        // own Step_Watch steps.
                        if (style.mergeStyleId == 1)
                        {
                            {
                                success = PlatHelper.StyleTask(mergename, curr_group_uid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out error, out String req_post, out String resp_post);
                                if (success)
                                {
                                    if (Step_Watch.Success_AI_2_StyleTask_Cienttasklist(mergename, PepeLang.trans("重试：请求合成成功")) == 2)
                                    {
                                        Loger.info(mergename + " 任务被取消了，不再继续执行");
                                        return false;
                                    }
                                    needWaitAi = true;
                                }
                                else
                                {
                                    Step_Watch.Failed_AI_2_StyleTask_Cienttasklist(mergename, PepeLang.trans("重试：请求合成失败"));
                                }
                            }
                            var tt = (DateTime.Now - st).TotalMilliseconds;
                            // The image task lookup starts on a background task whether or not
                            // StyleTask succeeded in this branch.
                            Task.Run(() => ServerVersionHelper.GetAIImgTask(curr_gctasks_to_api.FirstOrDefault(), glbinfo));
                        }
                        else if (style.mergeStyleId != 1 && style.ImgStyleId > 0)
                        {
                            glbinfo.SecondAIGroupID = glbinfo.curr_group_uid;
                            // The first queued element is split on '_'. With an empty queue, a
                            // simulated success built from the first uploaded URL is published and
                            // true is returned without any StyleTask request, leaving needWaitAi
                            // false.
                            var id_task = glbinfo.gc_task_ele_queue_dict.FirstOrDefault()?.Split('_');
                            if (id_task == null)
                            {
                                var result = new GcResult
                                {
                                    Images = new List<GcResultItem>
                                {
                                    new GcResultItem
                                    {
                                        ImageUrl = imgurllist.ToArray().FirstOrDefault(),
                                        Audit = 1
                                    }
                                },
                                    ImgUrl = imgurllist.ToArray().FirstOrDefault(),
                                    IsSimulate = true
                                };
                                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info
                                {
                                    do_event = eventtype.event_ext,
                                    event_ext_name = "aigc-server-success",
                                    subscriber_data = new object[] { result, true, glbinfo }
                                });
                                return true;
                            }


                            success = PlatHelper.StyleTask(mergename, curr_group_uid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out error, out String req_post, out String resp_post);
                            if (success)
                            {
                                if (Step_Watch.Success_AI_2_StyleTask_MergeImgAI(mergename, PepeLang.trans("重试：请求合成成功")) == 2)
                                {
                                    Loger.info(mergename + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                                needWaitAi = true;
                            }
                            else
                            {
                                Step_Watch.Failed_AI_2_StyleTask_MergeImgAI(mergename, PepeLang.trans("重试：请求合成失败"));
                            }
                            var tt = (DateTime.Now - st).TotalMilliseconds;
                            glbinfo.SecondAIIsFirstResult = true;
                        }
                        else
                        {
                            success = PlatHelper.StyleTask(mergename, curr_group_uid, glbinfo.curr_paydone_ticketcode, glbinfo.curr_aigc_taskuid, curr_gctasks_to_api, out error, out String req_post, out String resp_post);
                            if (success)
                            {
                                if (Step_Watch.Success_AI_1_StyleTask(mergename, req_post, resp_post, PepeLang.trans("重试：请求合成成功")) == 2)
                                {
                                    Loger.info(mergename + " 任务被取消了，不再继续执行");
                                    return false;
                                }
                                needWaitAi = true;
                            }
                            else
                            {
                                Step_Watch.Failed_AI_1_StyleTask(mergename, req_post, resp_post, PepeLang.trans("重试：请求合成失败"));
                            }

                            var tt = (DateTime.Now - st).TotalMilliseconds;
                        }
                        // This message is published whatever StyleTask returned. A failed request
                        // still ends in false at the check after the catch.
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("请求合成成功"));
                        var lcfg = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);

                        List<string> task_files = new List<string>();
                        // Each task file takes its object key with the extension changed to
                        // ".mp4". Example: "INIT-G1-1.jpg" becomes "INIT-G1-1.mp4".
                        foreach (var file in initfilelist)
                        {
                            var lastdotid = file.LastIndexOf('.');
                            var inames = file.Substring(0, lastdotid);
                            inames += ".mp4";
                            task_files.Add(inames);
                        }
                        var info = new Mp4UploadTaskInfo { epho_num = "", mergename = FileNameHelper.GetFmtName("{mergename}", inst: glbinfo), pho_count_sum = target_count, task_files = task_files };
                        if (glbinfo.Mp4UploadTaskList == null)
                            glbinfo.Mp4UploadTaskList = new List<Mp4UploadTaskInfo>();
                        glbinfo.Mp4UploadTaskList.Add(info);
                    }
                    else
                    {
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions in the upload and request steps keep only their message and leave
                    // success false, so the check below returns false without logging. The outer
                    // catch logs only what fails before this block.
                    error = ex.Message;
                }
                if (!success) return false;
                return success = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                success = false;
            }
            return success;
        }


    }
}
